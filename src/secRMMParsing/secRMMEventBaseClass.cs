/*
 * Turns one event-log record (a numeric id, a time, a machine name and message text) into an
 * ordered list of column strings, then renders that list as CSV, XML, HTML table rows or JSON.
 * CreateEventRecord picks a subclass from the id. The constructor stores the raw fields, adds the
 * Event column and splits the message into lines; then AddCommonData adds Time and Computer, and
 * the subclass's AddUnCommonData fills the rest through the Process helpers. Every value goes
 * through AddValue, so a value's list position should equal its 1-based FieldOffset.
 * ProcessProgramData leaves text in a shared field that ProcessAdditionalInfoData later merges
 * into the last column.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Security;
using System.Diagnostics;
using System.Drawing;
using System.IO;

namespace secRMMParsing
{
    /// <summary>
    /// Abstract base for one parsed event. A subclass supplies AddUnCommonData, which appends the
    /// columns after Computer, and SupportsColumn, which picks the columns shown when Output is
    /// asked for only relevant columns.
    /// </summary>
    [Serializable ()]
    public abstract class secRMMEventBaseClass : secRMMEventInterface
    {
        /// <summary>
        /// Column values in FieldOffset order, so the value for offset n sits at index n - 1.
        /// Output, GetHTMLColor and AddValue all rely on this positional layout.
        /// </summary>
        public List<string> ListColumValues
        {
            get { return m_ListColumValues; }
            set { m_ListColumValues = value; }
        }

        /// <summary>
        /// Read-only view of the event id; the same value is also exposed through the public field
        /// m_longInstanceId.
        /// </summary>
        public long longInstanceId
        {
            get { return m_longInstanceId; }
        }

        /// <summary>
        /// Setting this after construction does not change the Time column, because AddCommonData
        /// has already formatted the time into the list.
        /// </summary>
        public DateTime DateTimeGenerated
        {
            get { return m_DateTimeGenerated; }
            set { m_DateTimeGenerated = value; }
        }

        public string stringMachineName
        {
            get { return m_stringMachineName; }
        }

        /// <summary>
        /// After a single-line message has been run through PerformMessageSplit, this returns the
        /// text with the inserted line breaks, not the text that was passed in.
        /// </summary>
        public string stringMessage
        {
            get { return m_stringMessage; }
        }

        /// <summary>
        /// Program details taken from the text after the program name; it stays null until
        /// ProcessProgramData runs, and ProcessAdditionalInfoData reads it, so that call order
        /// matters.
        /// </summary>
        private string m_stringProgramAdditionalInfo = null;
        /// <summary>
        /// Shared by Output and the OutputCsv, OutputXml, OutputHtml and OutputJson helpers, which
        /// append to it; each Output call replaces it with a new empty builder.
        /// </summary>
        private StringBuilder m_StringBuilder = null;

        public long m_longInstanceId;
        protected DateTime m_DateTimeGenerated;
        protected string m_stringMachineName;
        protected string m_stringMessage;
        /// <summary>
        /// The message split into lines, either on '\n' or, for a one-line message, at the keywords
        /// in m_MessageSplitFields; the parsing helpers read specific indexes of this array.
        /// </summary>
        protected string[] m_ArrayOfMessageLines;
        private List<string> m_ListColumValues = new List<string>(5);

        protected const int m_intLineForDevice = 1;
        private const int m_intLineForZipData = 7; //A zero-based line used when parsing Programs that performed Zip operations

        /// <summary>
        /// Separator that ProcessUserData looks for; everything after it becomes the UserSID
        /// column.
        /// </summary>
        private const string m_stringSIDKeyword = ", SID: ";

        private const string m_stringDriveKeyword = "Drive";
        private const string m_stringVolumeKeyword = "Volume";
        private const string m_stringDescriptionKeyword = "Desc";
        private const string m_stringSerialNumberKeyword = "SerialNumber";
        private const string m_stringModelKeyword = "Model";
        private const string m_stringInternalIDKeyword = "InternalID";

        /// <summary>
        /// ProcessFilesData needs both this keyword and the LastWriteTime keyword in the
        /// source-file text; if either is missing, the size and write time columns are left empty.
        /// </summary>
        private const string m_stringSourceFileSizeKeyword = ", Size: ";
        private const string m_stringSourceFileLastWriteTimeKeyword = ", LastWriteTime: ";

        private const string m_stringPIDKeyword = ", PID: ";
        public const string m_stringZipKeyword = "Zip Contents";

        /// <summary>
        /// Drive group is exactly one character, with the colon outside the group, so "Drive: E:,
        /// ..." captures "E". The lazy groups each stop at the next ", Keyword:" separator, and the
        /// last group runs to the end of the text.
        /// </summary>
        private const string m_stringDeviceRegExPatternLogicalDisk = @"^Drive\:\s(.)\:\,\sVolume\:\s(.*?)\,\sDesc\:\s(.*?)\,\sSerialNumber\:\s(.*?)\,\sModel\:\s(.*?)\,\sInternalID\:\s(.*?)$";
        /// <summary>
        /// Tried only when the one-letter form fails; the greedy drive group accepts any drive
        /// text, such as a device name, up to the last ", Volume: " separator.
        /// </summary>
        private const string m_stringDeviceRegExPatternWPD = @"^Drive\:\s(.*)\,\sVolume\:\s(.*?)\,\sDesc\:\s(.*?)\,\sSerialNumber\:\s(.*?)\,\sModel\:\s(.*?)\,\sInternalID\:\s(.*?)$"; 
        /// <summary>
        /// Fallback for text with no InternalID part. When this pattern matches, InternalID becomes
        /// an empty string.
        /// </summary>
        private const string m_stringDeviceRegExPatternPreVersion3_1 = @"^Drive\:\s(.)\:\,\sVolume\:\s(.*?)\,\sDesc\:\s(.*?)\,\sSerialNumber\:\s(.*?)\,\sModel\:\s(.*?)$";

        /// <summary>
        /// Relative file name, so the error log is written to the process's current working
        /// directory.
        /// </summary>
        private const string m_stringParsingErrorLogFile = "secRMMEventBaseClassParsingErrors.txt";

        /// <summary>
        /// Keywords that PerformMessageSplit uses to break a one-line message into lines. Every
        /// entry except the last gets a line break inserted before it; the last entry gets one
        /// after it. Replace is case-sensitive, so "User(s): " and "User: ", or "Property value: "
        /// and "New property value: ", do not match inside each other.
        /// </summary>
        private static readonly string[] m_MessageSplitFields =
        {
            "Authorized Users List: ",
            "Authorized Programs List: ",
            "Authorized Serial Numbers List: ",
            "Authorized Source Directories List: ",
            "Authorized File Extensions List: ",
            "Drive: ",
            "Status: ",
            "Target File: ",
            "Source File(s): ",
            "User(s): ",
            "User: ",
            "Program: ",
            "Action: ",
            "Administrator: ",
            "Property name: ",
            "New property value: ",
            "Property value: ",
            "Previous property value: ",
            "Property set for: ",
            "Additional Event Info: ",
            "Additional SmartPhone Info: ",
            "Additional Mobile Device Info: ",
            "Additional CD/DVD Info: ",
            "Additional Smart Card Info: ",
            "Additional Finger Print Info: ",
            "Additional Azure VC Info: ",
            "Zip Contents:",
            "Zip Contents (",
            ".  Please contact your Administrator to retrieve.",
            "Removable Media Security Application: "
        };  

        /// <summary>
        /// Runs after AddCommonData, so its first AddValue lands at position 4 (FieldOffset.User),
        /// and later values are expected in enum order.
        /// </summary>
        public abstract void AddUnCommonData();

        /// <summary>
        /// Receives the 1-based column index from Output, which equals the FieldOffset value of
        /// that column.
        /// </summary>
        public abstract bool SupportsColumn(int intColumnNumber_in);

        /// <summary>
        /// Factory that builds the subclass for an event id and fills all its columns. An id with
        /// no case returns null, and no columns are built. If anything throws, the record and the
        /// exception message are appended to the error log. The method then returns whatever was
        /// assigned: null if a constructor threw, or a partly filled object if the add steps threw.
        /// </summary>
        public static secRMMEventBaseClass CreateEventRecord(long longId_in, DateTime DateTimeCreated_in, string stringMachineName_in, string stringMessage_in)
        {
            secRMMEventBaseClass SecRMMEventBaseClass = null;

            try
            {
                // Ranges share a subclass: 300-309 become external events, 600-601 licensing
                // events, and 800-814 secRMMEventSafeCopy. Ids such as 310 or 815 fall through and
                // give null.
                switch (longId_in)
                {
                    //External
                    case 300:
                    case 301:
                    case 302:
                    case 303:
                    case 304:
                    case 305:
                    case 306:
                    case 307:
                    case 308:
                    case 309:
                        SecRMMEventBaseClass = new secRMMEventExternal(longId_in, DateTimeCreated_in, stringMachineName_in, stringMessage_in);
                        break;
                    case 400:
                        SecRMMEventBaseClass = new secRMMEventOnline(longId_in, DateTimeCreated_in, stringMachineName_in, stringMessage_in);
                        break;
                    case 401:
                        SecRMMEventBaseClass = new secRMMEventWriteStart(longId_in, DateTimeCreated_in, stringMachineName_in, stringMessage_in);
                        break;
                    case 402:
                        SecRMMEventBaseClass = new secRMMEventWriteCompleted(longId_in, DateTimeCreated_in, stringMachineName_in, stringMessage_in);
                        break;
                    case 403:
                        SecRMMEventBaseClass = new secRMMEventOffline(longId_in, DateTimeCreated_in, stringMachineName_in, stringMessage_in);
                        break;
                    case 500:
                        SecRMMEventBaseClass = new secRMMEventUserAuthorizationFailed(longId_in, DateTimeCreated_in, stringMachineName_in, stringMessage_in);
                        break;
                    case 501:
                        SecRMMEventBaseClass = new secRMMEventProgramAuthorizationFailed(longId_in, DateTimeCreated_in, stringMachineName_in, stringMessage_in);
                        break;
                    case 502:
                        SecRMMEventBaseClass = new secRMMEventSerialNumberAuthorizationFailedWrite(longId_in, DateTimeCreated_in, stringMachineName_in, stringMessage_in);
                        break;
                    case 503:
                        SecRMMEventBaseClass = new secRMMEventUnknownSourceFailed(longId_in, DateTimeCreated_in, stringMachineName_in, stringMessage_in);
                        break;
                    case 504:
                        SecRMMEventBaseClass = new secRMMEventSourceDirectoryAuthorizationFailed(longId_in, DateTimeCreated_in, stringMachineName_in, stringMessage_in);
                        break;
                    case 505:
                        SecRMMEventBaseClass = new secRMMEventSourceFileExtensionAuthorizationFailed(longId_in, DateTimeCreated_in, stringMachineName_in, stringMessage_in);
                        break;
                    case 506:
                        SecRMMEventBaseClass = new secRMMEventInternalIdAuthorizationFailed(longId_in, DateTimeCreated_in, stringMachineName_in, stringMessage_in);
                        break;
                    case 507:
                        SecRMMEventBaseClass = new secRMMEventSerialNumberAuthorizationFailedOnline(longId_in, DateTimeCreated_in, stringMachineName_in, stringMessage_in);
                        break;
                    case 508:
                        SecRMMEventBaseClass = new secRMMEventInternalIdAuthorizationFailedOnline(longId_in, DateTimeCreated_in, stringMachineName_in, stringMessage_in);
                        break;
                    case 509:
                        SecRMMEventBaseClass = new secRMMEventUserIdAuthorizationFailedOnline(longId_in, DateTimeCreated_in, stringMachineName_in, stringMessage_in);
                        break;
                    case 510:
                        SecRMMEventBaseClass = new secRMMEventBlockCdDvdWritesFailedOnline(longId_in, DateTimeCreated_in, stringMachineName_in, stringMessage_in);
                        break;
                    case 511:
                        SecRMMEventBaseClass = new secRMMEventBlockCdDvdWritesFailedWrite(longId_in, DateTimeCreated_in, stringMachineName_in, stringMessage_in);
                        break;
                    case 512:
                        SecRMMEventBaseClass = new secRMMEventAllowBitLockerOnlyAuthorizationFailedOnline(longId_in, DateTimeCreated_in, stringMachineName_in, stringMessage_in);
                        break;
                    case 513:
                        SecRMMEventBaseClass = new secRMMEventAllowBitLockerOnlyAuthorizationFailedWrite(longId_in, DateTimeCreated_in, stringMachineName_in, stringMessage_in);
                        break;
                    case 514:
                        SecRMMEventBaseClass = new secRMMEventBlockProgramsOnDevice(longId_in, DateTimeCreated_in, stringMachineName_in, stringMessage_in);
                        break;
                    case 515:
                        SecRMMEventBaseClass = new secRMMEventAllowRMSFilesOnly(longId_in, DateTimeCreated_in, stringMachineName_in, stringMessage_in);
                        break;
                    // This hexadecimal id is handled by the same class as id 500; GetHTMLColor
                    // also treats it as red.
                    case 0xC00001F4:
                        SecRMMEventBaseClass = new secRMMEventUserAuthorizationFailed(longId_in, DateTimeCreated_in, stringMachineName_in, stringMessage_in);
                        break;
                    //Licensing
                    case 600:
                    case 601:
                        SecRMMEventBaseClass = new secRMMEventLicensing(longId_in, DateTimeCreated_in, stringMachineName_in, stringMessage_in);
                        break;
                    case 700:
                        SecRMMEventBaseClass = new secRMMEventSetProperty(longId_in, DateTimeCreated_in, stringMachineName_in, stringMessage_in);
                        break;
                    case 701:
                        SecRMMEventBaseClass = new secRMMEventConfiguration(longId_in, DateTimeCreated_in, stringMachineName_in, stringMessage_in);
                        break;
                    case 800:
                    case 801:
                    case 802:
                    case 803:
                    case 804:
                    case 805:
                    case 806:
                    case 807:
                    case 808:
                    case 809:
                    case 810:
                    case 811:
                    case 812:
                    case 813:
                    case 814:
                        SecRMMEventBaseClass = new secRMMEventSafeCopy(longId_in, DateTimeCreated_in, stringMachineName_in, stringMessage_in);
                        break;
                    case 900:
                        SecRMMEventBaseClass = new secRMMEventMDMApplicationInstalled(longId_in, DateTimeCreated_in, stringMachineName_in, stringMessage_in);
                        break;
                    case 901:
                        SecRMMEventBaseClass = new secRMMEventMDMApplicationUnInstalled(longId_in, DateTimeCreated_in, stringMachineName_in, stringMessage_in);
                        break;
                }

                if (SecRMMEventBaseClass != null)
                {
                    // Order matters: Time and Computer must be at positions 2 and 3 before the
                    // subclass appends from position 4 onward.
                    SecRMMEventBaseClass.AddCommonData();
                    SecRMMEventBaseClass.AddUnCommonData();
                }

            }
            catch (Exception e)
            {
                // File.AppendText creates the file if it is absent. Each failure writes three
                // lines: the id, time, machine and message joined by '~', then the exception text,
                // then a blank line.
                using (StreamWriter sw = File.AppendText(m_stringParsingErrorLogFile))
                {
                    string logLine = String.Format("{0}~{1}~{2}~{3}", longId_in, DateTimeCreated_in, stringMachineName_in, stringMessage_in);
                    sw.WriteLine(logLine);
                    sw.WriteLine(e.Message);
                    sw.Write("\r\n");
                }
            }

            return SecRMMEventBaseClass;
        }

        /// <summary>
        /// Sets up the raw fields and the message lines that the Process helpers read. The event
        /// name becomes column 1, because the list is empty at this point.
        /// </summary>
        public secRMMEventBaseClass(long longInstanceId_in, DateTime DateTimeGenerated_in, string stringMachineName_in, string stringMessage_in, string stringEventName_in)
        {
            m_longInstanceId = longInstanceId_in;
            m_DateTimeGenerated = DateTimeGenerated_in;
            m_stringMachineName = stringMachineName_in;
            m_stringMessage = stringMessage_in;

            AddValue(stringEventName_in, FieldOffset.Event);

            // A multi-line message splits into lines here; only a message with no '\n' at all goes
            // through the keyword split below.
            m_ArrayOfMessageLines = m_stringMessage.Split('\n');

            if (m_ArrayOfMessageLines.Length == 1)
            {
                // A one-line message has no line structure, so PerformMessageSplit rebuilds lines
                // by inserting breaks at the known field keywords.
                PerformMessageSplit();
            }

            // If message was split by '\n', a '\r' might remain, remove it
            for (int index = 0; index < m_ArrayOfMessageLines.Length; ++index)
            {
                if (m_ArrayOfMessageLines[index].EndsWith("\r"))
                {
                    // Replace removes every '\r' in the line, not only the trailing one found by
                    // EndsWith.
                    m_ArrayOfMessageLines[index] = m_ArrayOfMessageLines[index].Replace("\r", "");
                }
            } 
        }

        /// <summary>
        /// Rewrites m_stringMessage with line breaks around the keywords and rebuilds
        /// m_ArrayOfMessageLines from it. For example, "Drive: E:, ... User: u1" becomes "\nDrive:
        /// E:, ...\nUser: u1", which splits into an empty first line, the drive line and the user
        /// line.
        /// </summary>
        private void PerformMessageSplit()
        {
            // The bound stops one short, because the last keyword is handled differently below.
            for (int index = 0; index < m_MessageSplitFields.Length - 1; ++index)
            {
                m_stringMessage = m_stringMessage.Replace(m_MessageSplitFields[index], "\n" + m_MessageSplitFields[index]);
            }

            // For the last keyword the break goes after it, so the text that follows starts its
            // own line.
            m_stringMessage = m_stringMessage.Replace(m_MessageSplitFields[m_MessageSplitFields.Length - 1], m_MessageSplitFields[m_MessageSplitFields.Length - 1] + "\n");
            m_ArrayOfMessageLines = m_stringMessage.Split('\n');

            for (int index = 0; index < m_ArrayOfMessageLines.Length; ++index)
            {
                // TrimEnd removes the space that came before each inserted break, which keeps the
                // keywords matchable at the line ends.
                m_ArrayOfMessageLines[index] = m_ArrayOfMessageLines[index].TrimEnd();
            }
        }

        /// <summary>
        /// Appends one column and checks that the new count equals the expected 1-based offset. A
        /// mismatch only writes a Debug message and still returns true, so a misordered call shifts
        /// every later column without failing.
        /// </summary>
        protected bool AddValue(string stringValue_in, FieldOffset FieldOffset_in)
        {
            bool blnResult = true;

            ListColumValues.Add(stringValue_in);

            if (m_ListColumValues.Count != (int)FieldOffset_in)
            {
                string stringErrorInfo = "stop at ";
                stringErrorInfo += stringValue_in;
                Debug.Print(stringErrorInfo);
            }

            return blnResult;
        }

        /// <summary>
        /// Adds columns 2 and 3. CreateEventRecord calls it right after construction and before
        /// AddUnCommonData.
        /// </summary>
        public void AddCommonData()
        {
            // The time format is fixed to MM/dd/yyyy HH:mm:ss. OutputJson later parses it back
            // with the same format under the current culture.
            AddValue(String.Format("{0:MM/dd/yyyy HH:mm:ss}", m_DateTimeGenerated).Trim(), FieldOffset.Time);
            AddValue(m_stringMachineName, FieldOffset.Computer);
        }

        protected void ProcessUserData(string stringData_in)
        {
            // Each label is removed wherever it occurs in the text, not only at the start.
            string stringTempData = stringData_in.Replace("User: ", "").Replace("User(s): ", "").Replace("Administrator: ", "");

            string stringSID = null;

            int intStartIndexSID = stringTempData.IndexOf(m_stringSIDKeyword);

            if (intStartIndexSID != -1)
            {
                // Everything after ", SID: " becomes the SID, so the SID must be the last item on
                // the line.
                stringSID = stringTempData.Substring(intStartIndexSID + m_stringSIDKeyword.Length);
                stringTempData = stringTempData.Substring(0, intStartIndexSID);
            }
            else
            {
                stringSID = "";
            }

            int intStartIndexBitLocker = stringTempData.IndexOf("BitLocker");

            if (intStartIndexBitLocker != -1)
            {
                stringTempData = stringTempData.Substring(0, intStartIndexBitLocker);
            }

            int intStartIndexHypervisor = stringTempData.IndexOf("Hypervisor:");

            if (intStartIndexHypervisor != -1)
            {
                stringTempData = stringTempData.Substring(0, intStartIndexHypervisor);
            }

            int intStartIndexDevicemountedon = stringTempData.IndexOf("Device mounted on:");

            if (intStartIndexDevicemountedon != -1)
            {
                stringTempData = stringTempData.Substring(0, intStartIndexDevicemountedon);
            }

            // Compares the untrimmed input, so only the exact text "User(s): " with nothing after
            // it gives "NONE"; any other input, even one that ends up empty after the cuts, adds
            // the remaining text.
            if (stringData_in != "User(s): ")
            {
               AddValue(stringTempData, FieldOffset.User);
            }
            else
            {
               AddValue("NONE", FieldOffset.User);
            }

            AddValue(stringSID, FieldOffset.UserSID);
        }

        /// <summary>
        /// Produces six device columns, Drive through InternalID, by trying three regex layouts
        /// from most to least specific. If none matches, all six columns are empty strings but are
        /// still added, so column positions stay aligned.
        /// </summary>
        protected void ProcessDeviceData(string stringData_in)
        {
            Match vobjTargetMatch = Regex.Match(stringData_in, m_stringDeviceRegExPatternLogicalDisk);
            string stringLogicalDiskDrive = null;
            string stringLogicalDiskVolume = null;
            string stringLogicalDiskDescription = null;
            string stringLogicalDiskSerialNumber = null;
            string stringLogicalDiskModel = null;
            string stringLogicalDiskInternalID = null;

            if (vobjTargetMatch.Success)
            {
                int intIndex = 1;
                stringLogicalDiskDrive = vobjTargetMatch.Groups[intIndex++].ToString();
                stringLogicalDiskVolume = vobjTargetMatch.Groups[intIndex++].ToString();
                if (stringLogicalDiskVolume.Trim().EndsWith(","))
                {
                    //Workaround for when the volume does not exist and the regular expression is srewed up -> Volume: , Desc: Desc2, SerialNumber: 78CA3257, Model: Model1, InternalID: InternalID1
                    stringLogicalDiskVolume = (stringLogicalDiskVolume.Trim()).Substring(0, stringLogicalDiskVolume.Length - 1);
                }
               
                stringLogicalDiskDescription = vobjTargetMatch.Groups[intIndex++].ToString();
                stringLogicalDiskSerialNumber = vobjTargetMatch.Groups[intIndex++].ToString();
                stringLogicalDiskModel = vobjTargetMatch.Groups[intIndex++].ToString();
                stringLogicalDiskInternalID = vobjTargetMatch.Groups[intIndex++].ToString();
            }
            else
            {
                vobjTargetMatch = Regex.Match(stringData_in, m_stringDeviceRegExPatternWPD);

                if (vobjTargetMatch.Success)
                {
                    int intIndex = 1;
                    stringLogicalDiskDrive = vobjTargetMatch.Groups[intIndex++].ToString();
                    stringLogicalDiskVolume = vobjTargetMatch.Groups[intIndex++].ToString();
                    if (stringLogicalDiskVolume.Trim().EndsWith(","))
                    {
                        //Workaround for when the volume does not exist and the regular expression is srewed up -> Volume: , Desc: Desc2, SerialNumber: 78CA3257, Model: Model1, InternalID: InternalID1
                        stringLogicalDiskVolume = (stringLogicalDiskVolume.Trim()).Substring(0, stringLogicalDiskVolume.Length - 1);
                    }

                    stringLogicalDiskDescription = vobjTargetMatch.Groups[intIndex++].ToString();
                    stringLogicalDiskSerialNumber = vobjTargetMatch.Groups[intIndex++].ToString();
                    stringLogicalDiskModel = vobjTargetMatch.Groups[intIndex++].ToString();
                    stringLogicalDiskInternalID = vobjTargetMatch.Groups[intIndex++].ToString();
                }
                else
                {
                    //Backward compatibility
                    vobjTargetMatch = Regex.Match(stringData_in, m_stringDeviceRegExPatternPreVersion3_1);

                    if (vobjTargetMatch.Success)
                    {
                        int intIndex = 1;
                        stringLogicalDiskDrive = vobjTargetMatch.Groups[intIndex++].ToString();
                        stringLogicalDiskVolume = vobjTargetMatch.Groups[intIndex++].ToString();
                        if (stringLogicalDiskVolume.Trim().EndsWith(","))
                        {
                            //Workaround for when the volume does not exist and the regular expression is srewed up -> Volume: , Desc: Desc2, SerialNumber: 78CA3257, Model: Model1
                            stringLogicalDiskVolume = (stringLogicalDiskVolume.Trim()).Substring(0, stringLogicalDiskVolume.Length - 1);
                        }

                        stringLogicalDiskDescription = vobjTargetMatch.Groups[intIndex++].ToString();
                        stringLogicalDiskSerialNumber = vobjTargetMatch.Groups[intIndex++].ToString();
                        stringLogicalDiskModel = vobjTargetMatch.Groups[intIndex++].ToString();
                        stringLogicalDiskInternalID = "";
                    }
                    else
                    {
                        stringLogicalDiskDrive = "";
                        stringLogicalDiskVolume = "";
                        stringLogicalDiskDescription = "";
                        stringLogicalDiskSerialNumber = "";
                        stringLogicalDiskModel = "";
                        stringLogicalDiskInternalID = "";
                    }
                }
            }

            // With the one-letter pattern the colon sits outside the group, so "E" becomes "E:"
            // here. WPD drive text that already ends in ':' is left as it is; empty text stays
            // empty.
            stringLogicalDiskDrive = stringLogicalDiskDrive.Trim();

            if (stringLogicalDiskDrive.Length!=0)
            {
               if (!stringLogicalDiskDrive.EndsWith(":"))
               {
	               stringLogicalDiskDrive += ":";
               }
            }

            if (!String.IsNullOrEmpty(stringLogicalDiskSerialNumber)) 
            { 
                stringLogicalDiskSerialNumber = stringLogicalDiskSerialNumber.Trim();
            }

            AddValue(stringLogicalDiskDrive, FieldOffset.Drive);
            AddValue(stringLogicalDiskVolume, FieldOffset.Volume);
            AddValue(stringLogicalDiskDescription, FieldOffset.DeviceDescription);
            AddValue(stringLogicalDiskSerialNumber, FieldOffset.SerialNumber);
            AddValue(stringLogicalDiskModel, FieldOffset.Model);
            AddValue(stringLogicalDiskInternalID, FieldOffset.InternalID);
        }

        /// <summary>
        /// Produces TargetFile, SourceFile, SourceFileSize and SourceFileLastWrite. For "Source
        /// File(s): C:\a.txt, Size: 10, LastWriteTime: T", the source file is "C:\a.txt", the size
        /// is "10" and the write time is "T".
        /// </summary>
        protected void ProcessFilesData(string stringTargetFile_in, string stringSourceFile_in)
        {
            string stringTempTargetFile = stringTargetFile_in.Replace("Target File: ", "");
            string stringTempsourceFile = stringSourceFile_in.Replace("Source File(s): ", "");

            string stringSourceFileSize = null;
            int intStartIndexSize = stringTempsourceFile.IndexOf(m_stringSourceFileSizeKeyword);

            string stringSourceFileLastWrite = null;
            int intStartIndexLastWrite = stringTempsourceFile.IndexOf(m_stringSourceFileLastWriteTimeKeyword);

            if ((intStartIndexSize != -1) && (intStartIndexLastWrite != -1))
            {
                // The size is the text between the end of ", Size: " and the start of ",
                // LastWriteTime: ", so Size must come before LastWriteTime on the line.
                stringSourceFileSize = stringTempsourceFile.Substring(intStartIndexSize + m_stringSourceFileSizeKeyword.Length, intStartIndexLastWrite - (intStartIndexSize + m_stringSourceFileSizeKeyword.Length));
                stringSourceFileLastWrite = stringTempsourceFile.Substring(intStartIndexLastWrite + m_stringSourceFileLastWriteTimeKeyword.Length);

                // Cuts the source path at the Size keyword, so anything after the path, including
                // the write time, is kept only in its own columns.
                stringTempsourceFile = stringTempsourceFile.Substring(0, intStartIndexSize);
            }
            else
            {
                stringSourceFileSize = "";
                stringSourceFileLastWrite = "";
            }

            AddValue(stringTempTargetFile, FieldOffset.TargetFile);
            AddValue(stringTempsourceFile, FieldOffset.SourceFile);
            AddValue(stringSourceFileSize, FieldOffset.SourceFileSize);
            AddValue(stringSourceFileLastWrite, FieldOffset.SourceFileLastWrite);
        }

        /// <summary>
        /// Produces ProgramName and ProgramPID, and leaves the remaining program text in
        /// m_stringProgramAdditionalInfo. For "Program: C:\app.exe, info, PID: 42", the PID is
        /// "42", the name is "C:\app.exe" and the additional info is "info".
        /// </summary>
        protected void ProcessProgramData(string stringData_in)
        {
            string stringTempData = stringData_in.Replace("Program: ", "");

            string stringPID = null;

            int intStartIndexPID = stringTempData.IndexOf(m_stringPIDKeyword);

            if (intStartIndexPID != -1)
            {
                stringPID = stringTempData.Substring(intStartIndexPID + m_stringPIDKeyword.Length);
                stringTempData = stringTempData.Substring(0, intStartIndexPID);
            }
            else
            {
                stringPID = "";
            }

            // The first ", " after the PID is removed splits the name from the extra info, so a
            // program path that itself holds ", " would be split at that point.
            int intStartIndexProgramInfo = stringTempData.IndexOf(", ");

            if (intStartIndexProgramInfo != -1)
            {
                m_stringProgramAdditionalInfo = stringTempData.Substring(intStartIndexProgramInfo + 2);
                stringTempData = stringTempData.Substring(0, intStartIndexProgramInfo);
            }
            else
            {
                m_stringProgramAdditionalInfo = "";
            }

            // True for ids 401, 402, 500-506, 511, 513 and 515; for these, Zip content lines are
            // appended to the additional program info.
            if (!((m_longInstanceId != 401) && (m_longInstanceId != 402) && (m_longInstanceId != 500) && (m_longInstanceId != 501) && (m_longInstanceId != 502) && (m_longInstanceId != 503) && (m_longInstanceId != 504) && (m_longInstanceId != 505) && 
                (m_longInstanceId != 506) && (m_longInstanceId != 511) && (m_longInstanceId != 513)) || (m_longInstanceId == 515)) 
            {
                if (m_ArrayOfMessageLines.Length - 1 >= m_intLineForZipData)
                {
                    if (m_ArrayOfMessageLines[m_intLineForZipData].IndexOf(m_stringZipKeyword) != -1)
                    {
                        for (int index = m_intLineForZipData; index < m_ArrayOfMessageLines.Length; ++index)
                        {
                            // Each line from the Zip line to the end is added with a '\n' before
                            // it, so the Zip listing keeps its line structure within one column.
                            m_stringProgramAdditionalInfo += "\n" + m_ArrayOfMessageLines[index];
                        }
                    }
                }
            }

            AddValue(stringTempData, FieldOffset.ProgramName);
            AddValue(stringPID, FieldOffset.ProgramPID);
        }

        protected void ProcessMessageData(string stringData_in)
        {
            AddValue(stringData_in, FieldOffset.Message);
        }

        /// <summary>
        /// Adds six columns, PropertyName through PropertyOperationStatus, in enum order, so the
        /// arguments must be given in that same order.
        /// </summary>
        protected void ProcessPropertyAndConfigurationData(string stringPropertyName_in, string stringPropertyAction_in, string stringPropertyValue_in, string stringPreviousPropertyValue_in, string stringPropertyTarget_in, string stringPropertyOperationStatus_in)
        {
            AddValue(stringPropertyName_in, FieldOffset.PropertyName);
            AddValue(stringPropertyAction_in, FieldOffset.PropertyAction);
            AddValue(stringPropertyValue_in, FieldOffset.PropertyValue);
            AddValue(stringPreviousPropertyValue_in, FieldOffset.PreviousPropertyValue);
            AddValue(stringPropertyTarget_in, FieldOffset.ConfigurationTarget);
            AddValue(stringPropertyOperationStatus_in, FieldOffset.PropertyOperationStatus);
        }

        /// <summary>
        /// Collects additional event info starting at a given line. Returns null if the line index
        /// is past the end. If the tag is on that line, the line is kept with the tag removed. Each
        /// later non-empty line is then appended with a leading '\n'. If the tag is not on that
        /// line, the start line is dropped, and the result begins with '\n' when a later non-empty
        /// line follows.
        /// </summary>
        protected string PreProcessAdditionalInfoData(int intLineForAdditionalEventInfo_in, string stringAdditionalEventInfoTag_in)
        {
            string stringResult = null;

            if (intLineForAdditionalEventInfo_in < m_ArrayOfMessageLines.Length)
            {
                //check if info should be on this line, otherwise look in the next ones
                if (m_ArrayOfMessageLines[intLineForAdditionalEventInfo_in].IndexOf(stringAdditionalEventInfoTag_in, StringComparison.CurrentCultureIgnoreCase) != -1)
                {
                    // The tag is found and removed in any casing.
                    stringResult = Regex.Replace(m_ArrayOfMessageLines[intLineForAdditionalEventInfo_in], Regex.Escape(stringAdditionalEventInfoTag_in), "", RegexOptions.IgnoreCase);
                }

                for (int intIndex = intLineForAdditionalEventInfo_in + 1; intIndex < m_ArrayOfMessageLines.Length; ++intIndex)
                {
                    // Empty lines, such as those left by the keyword split, are skipped so they
                    // add no blank lines.
                    if (m_ArrayOfMessageLines[intIndex].Length > 0)
                    {
                        stringResult += "\n";
                        stringResult += m_ArrayOfMessageLines[intIndex];
                    }
                }
            }

            return stringResult;
        }

        /// <summary>
        /// Fills the last column, AdditionalProgramInfo, by merging the program details from
        /// ProcessProgramData with the given text. For program info "info" and data "more", the
        /// result is "info, more". Data already contained in the program info is not added twice.
        /// </summary>
        protected void ProcessAdditionalInfoData(string stringData_in)
        {
            string stringProgramAdditionalInfo = m_stringProgramAdditionalInfo;

            if (stringProgramAdditionalInfo == null)
            {
                stringProgramAdditionalInfo = "";
            }

            if (stringData_in != null)
            {
                // IndexOf of an empty string returns 0, so empty data never gets past this check.
                if (stringProgramAdditionalInfo.IndexOf(stringData_in) == -1)
                {
                    if ((stringProgramAdditionalInfo.Length != 0) && (stringData_in.Length != 0))
                    {
                        stringProgramAdditionalInfo+= ", ";
                    }

                    stringProgramAdditionalInfo += stringData_in;
                }
            }
         
            AddValue(stringProgramAdditionalInfo, FieldOffset.AdditionalProgramInfo);
        }

        /// <summary>
        /// Renders the column list in one format, matched without regard to case; any other format
        /// name gives an empty string. With "OnlyRelevantColumns", each column is kept only if
        /// SupportsColumn accepts its 1-based index; any other column mode outputs all columns.
        /// </summary>
        public string Output(string stringColumns_in, string stringFormat_in)
        {
            int intColumnIndex = 1;
            string stringRootElement = "secRMMEvent";

            bool blnIsCSV = stringFormat_in.Equals("csv", StringComparison.CurrentCultureIgnoreCase);
            bool blnIsXML = stringFormat_in.Equals("xml", StringComparison.CurrentCultureIgnoreCase);
            bool blnIsHTML = stringFormat_in.Equals("html", StringComparison.CurrentCultureIgnoreCase);
            bool blnIsJSON = stringFormat_in.Equals("json", StringComparison.CurrentCultureIgnoreCase);

            m_StringBuilder = new StringBuilder("");
            
            if (blnIsXML)
            {
                string stringClassName = GetClassName();
                // XML wraps the columns in a secRMMEvent element whose class attribute is the
                // runtime subclass name.
                m_StringBuilder.AppendFormat("  <{0} class=\"{1}\">\n", stringRootElement, stringClassName);
            }
            else if (blnIsHTML)
            {
                string stringHTMLColor = GetHTMLColor();
                string stringClassName = GetClassName();

                // HTML output is table rows only: a header row colored by event id, then one
                // name/value row per column, with no enclosing table element.
                m_StringBuilder.AppendFormat("<tr>\n");
                m_StringBuilder.AppendFormat("<th colspan=\"2\" bgcolor=\"{0}\">", stringHTMLColor);
                m_StringBuilder.AppendFormat("{0}", stringClassName);
                m_StringBuilder.AppendFormat("</th>\n");
                m_StringBuilder.AppendFormat("</tr>\n");
            }
            else if (blnIsJSON)
            {
                m_StringBuilder.Append("{");
            }

            foreach (string stringColumnValue in m_ListColumValues)
            {
                bool blnProcessColumn = true;

                if (stringColumns_in.Equals("OnlyRelevantColumns", StringComparison.CurrentCultureIgnoreCase))
                {
                    blnProcessColumn = SupportsColumn(intColumnIndex);
                }

                if (blnProcessColumn)
                    {
                    if (blnIsCSV)
                    {
                        OutputCsv(stringColumnValue);
                    }
                    else if (blnIsXML)
                    {
                        OutputXml(stringColumnValue, intColumnIndex);
                    }
                    else if (blnIsHTML)
                    {
                        OutputHtml(stringColumnValue, intColumnIndex);
                    }
                    else if (blnIsJSON)
                    {
                        OutputJson(stringColumnValue, intColumnIndex);
                    }
                }

                // The index advances for skipped columns too, so it always matches the value's
                // FieldOffset and the right column name.
                intColumnIndex++;
            }

            if (blnIsXML)
            {
                m_StringBuilder.AppendFormat("  </{0}>\n", stringRootElement);
            }
            else if (blnIsHTML)
            {
                //Do nothing
            }
            else if (blnIsJSON)
            {
                // Each JSON pair ends with a comma; this drops the last one before closing the
                // object.
                m_StringBuilder.Length -= 1;
                m_StringBuilder.Append("}");
            }

            return m_StringBuilder.ToString();
        }

        private void OutputCsv(string stringColumnValue_in)
        {
            // Because the builder is empty only before the first value, this puts commas between
            // values. A value holding a comma, quote or line break is quoted, its quotes doubled
            // (RFC 4180), so it stays one CSV field.
            if (m_StringBuilder.Length != 0)
            {
                //Append Comma only if it isn't the first item in the list
                m_StringBuilder.Append(",");
            }

            if (stringColumnValue_in.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) != -1)
            {
                stringColumnValue_in = "\"" + stringColumnValue_in.Replace("\"", "\"\"") + "\"";
            }

            m_StringBuilder.AppendFormat("{0}", stringColumnValue_in);
        }

        /// <summary>
        /// The element name comes from GetColumnName, and the value is escaped with
        /// SecurityElement.Escape for the XML special characters.
        /// </summary>
        private void OutputXml(string stringColumnValue_in, int intColumnIndex_in)
        {
            string stringColumnName = GetColumnName(intColumnIndex_in);
            m_StringBuilder.AppendFormat("    <{0}>{1}</{0}>\n", stringColumnName, SecurityElement.Escape(stringColumnValue_in));
        }

        private void OutputHtml(string stringColumnValue_in, int intColumnIndex_in)
        {
            string stringColumnName = GetColumnName(intColumnIndex_in);
            m_StringBuilder.AppendFormat("<tr><td>{0}</td><td>{1}</td></tr>\n", stringColumnName, SecurityElement.Escape(stringColumnValue_in));
        }

        /// <summary>
        /// Adds one "name":"value", pair. The Time column is converted from local time to UTC when
        /// its text parses; otherwise the stored text is used unchanged.
        /// </summary>
        private void OutputJson(string stringColumnValue_in, int intColumnIndex_in)
        {
            string stringColumnName = GetColumnName(intColumnIndex_in);

            //Avoid using invariant culture as invariant culture output should be semantically the same as English culture
            //(which could be different than the machine culture, when building these events from the Excel shell). So if one
            //country exports the data and pushes it to the other portion of the world. there would be inconsistency in the 
            //format of the dates. So, it might be better to convert to UTC if possible: 

            if (!stringColumnName.Equals("Time", StringComparison.OrdinalIgnoreCase))
            {
                m_StringBuilder.AppendFormat("\"{0}\":\"{1}\",", stringColumnName, EscapeJson(stringColumnValue_in));
            }
            else
            {
                string stringUTCDateTime = ConvertLocalDateTimeToUTCDateTime(stringColumnValue_in);

                if (stringUTCDateTime != null)
                {
                    m_StringBuilder.AppendFormat("\"{0}\":\"{1}\",", stringColumnName, EscapeJson(stringUTCDateTime));
                }
                else // Should never hit here, but ...
                {
                    m_StringBuilder.AppendFormat("\"{0}\":\"{1}\",", stringColumnName, EscapeJson(stringColumnValue_in));
                }
            }
        }

        /// <summary>
        /// Escapes a value for a JSON string: quote and backslash get a backslash, control
        /// characters such as the newlines of zip lines become \u00XX.
        /// </summary>
        private static string EscapeJson(string stringValue_in)
        {
            StringBuilder StringBuilderEscaped = new StringBuilder();

            foreach (char charValue in stringValue_in)
            {
                if ((charValue == '"') || (charValue == '\\'))
                {
                    StringBuilderEscaped.Append('\\');
                }

                if (charValue < ' ')
                {
                    StringBuilderEscaped.AppendFormat("\\u{0:x4}", (int)charValue);
                }
                else
                {
                    StringBuilderEscaped.Append(charValue);
                }
            }

            return StringBuilderEscaped.ToString();
        }

        /// <summary>
        /// Returns null when parsing fails, which OutputJson treats as a signal to output the
        /// original value. Only FormatException is caught.
        /// </summary>
        private string ConvertLocalDateTimeToUTCDateTime(string stringLocalTime_in)
        {
            string stringUTCTime = null;

            try
            {
                // Parses the Time column text with the fixed format AddCommonData wrote it in (its
                // separators are the current culture's) and formats it again with the current
                // culture. If parsing fails, the caller falls back to the local value.
                stringUTCTime = DateTime.ParseExact(stringLocalTime_in, "MM/dd/yyyy HH:mm:ss", CultureInfo.CurrentCulture).ToUniversalTime().ToString();
            }
            catch (FormatException)
            {
                Console.WriteLine("Invalid format.");
            }

            return stringUTCTime;
        }

        /// <summary>
        /// Accepts only columns 1-3 (Event, Time, Computer); a subclass's SupportsColumn can use it
        /// for these shared columns.
        /// </summary>
        protected bool SupportsColumnCommon(int intColumnNumber_in)
        {
            bool blnIsSupported = false;
            FieldOffset Field = (FieldOffset)intColumnNumber_in;

            switch (Field)
            {
                case FieldOffset.Event:
                case FieldOffset.Time:
                case FieldOffset.Computer:
                    blnIsSupported = true;
                    break;
                default:
                    blnIsSupported = false;
                    break;
            }

            return blnIsSupported;
        }

        /// <summary>
        /// Converts a 1-based column index to its output name by casting it to FieldOffset. Indexes
        /// outside 1-25 map to "ERROR". Drive, Volume, SerialNumber, Model and InternalID reuse the
        /// keyword constants.
        /// </summary>
        protected string GetColumnName(int intColumnNumber_in)
        {
            string stringColumnName = null;
            FieldOffset Field = (FieldOffset)intColumnNumber_in;

            switch (Field)
            {
                case FieldOffset.Event:
                    stringColumnName = "Event";
                    break;
                case FieldOffset.Time:
                    stringColumnName = "Time";
                    break;
                case FieldOffset.Computer:
                    stringColumnName = "Computer";
                    break;
                case FieldOffset.User:
                    stringColumnName = "User";
                    break;
                case FieldOffset.UserSID:
                    stringColumnName = "UserSID";
                    break;
                case FieldOffset.Drive:
                    stringColumnName = m_stringDriveKeyword;
                    break;
                case FieldOffset.Volume:
                    stringColumnName = m_stringVolumeKeyword;
                    break;
                case FieldOffset.DeviceDescription:
                    stringColumnName = "DeviceDescription";
                    break;
                case FieldOffset.SerialNumber:
                    stringColumnName = m_stringSerialNumberKeyword;
                    break;
                case FieldOffset.Model:
                    stringColumnName = m_stringModelKeyword;
                    break;
                case FieldOffset.InternalID:
                    stringColumnName = m_stringInternalIDKeyword;
                    break;
                case FieldOffset.TargetFile:
                    stringColumnName = "TargetFile";
                    break;
                case FieldOffset.SourceFile:
                    stringColumnName = "SourceFile";
                    break;
                case FieldOffset.SourceFileSize:
                    stringColumnName = "SourceFileSize";
                    break;
                case FieldOffset.SourceFileLastWrite:
                    stringColumnName = "SourceFileLastWrite";
                    break;
                case FieldOffset.ProgramName:
                    stringColumnName = "ProgramName";
                    break;
                case FieldOffset.ProgramPID:
                    stringColumnName = "ProgramPID";
                    break;
                case FieldOffset.Message:
                    stringColumnName = "Message";
                    break;
                case FieldOffset.PropertyName:
                    stringColumnName = "PropertyName";
                    break;
                case FieldOffset.PropertyAction:
                    stringColumnName = "PropertyAction";
                    break;
                case FieldOffset.PropertyValue:
                    stringColumnName = "PropertyValue";
                    break;
                case FieldOffset.PreviousPropertyValue:
                    stringColumnName = "PreviousPropertyValue";
                    break;
                case FieldOffset.ConfigurationTarget:
                    stringColumnName = "ConfigurationTarget";
                    break;
                case FieldOffset.PropertyOperationStatus:
                    stringColumnName = "PropertyOperationStatus";
                    break;
                case FieldOffset.AdditionalProgramInfo:
                    stringColumnName = "AdditionalProgramInfo";
                    break;
                default:
                    stringColumnName = "ERROR";
                    break;
            }  

            return stringColumnName;
        }

        /// <summary>
        /// Returns the runtime subclass name, not the base class name, so XML and HTML headers show
        /// the specific event type.
        /// </summary>
        public string GetClassName()
        {
           string stringClassName = this.GetType().Name;
            
            return stringClassName;
        }

        /// <summary>
        /// Picks the HTML header color from the event id. Ids with no case, such as 812-814, 900
        /// and 901, stay white. Id 400 is green unless its additional program info reports a failed
        /// mobile-device or BitLocker step, in which case it is red.
        /// </summary>
        protected string GetHTMLColor()
        {
            string stringHTMLColor = null;
            Color Color = Color.White;

            switch (m_longInstanceId)
            {
                case 300:
                case 301:
                case 302:
                case 303:
                case 304:
                case 305:
                case 306:
                case 307:
                case 308:
                case 309:
                    Color = Color.Yellow;
                    break;

                case 400:
                    Color = Color.Green;
                    // Reads column 25, AdditionalProgramInfo, by position. This needs the full set
                    // of 25 columns, or the list index is out of range.
                    string stringMessage = m_ListColumValues[(int)secRMMParsing.secRMMEventBaseClass.FieldOffset.AdditionalProgramInfo - 1];

                    if (stringMessage.Length != 0)
                    {
                        bool blnIsMobileDevicePolicy = (stringMessage.IndexOf("Phone", StringComparison.CurrentCultureIgnoreCase) != -1) || (stringMessage.IndexOf("Mobile Device", StringComparison.CurrentCultureIgnoreCase) != -1);
                        bool blnIsMEMStatus = stringMessage.IndexOf("BitLocker", StringComparison.CurrentCultureIgnoreCase) != -1;
                        bool blnIsCdDvdInfo = stringMessage.IndexOf("CD/DVD Info:", StringComparison.CurrentCultureIgnoreCase) != -1;
                        bool blnIsHypervisorInfo = stringMessage.IndexOf("Hypervisor:", StringComparison.CurrentCultureIgnoreCase) != -1;
                        
                        if (blnIsMobileDevicePolicy)
                        {
                            // Any one of the phrases "NOT PERFORMED", "failed" or "not MDM",
                            // matched without regard to case, turns a mobile-device event red.
                            if ((stringMessage.IndexOf("NOT PERFORMED", StringComparison.CurrentCultureIgnoreCase) != -1) || (stringMessage.IndexOf("failed", StringComparison.CurrentCultureIgnoreCase) != -1) || (stringMessage.IndexOf("not MDM", StringComparison.CurrentCultureIgnoreCase) != -1))
                            {
                                Color = Color.Red;
                            }
                        }
                        else if (blnIsMEMStatus)
                        {
                            // A BitLocker operation that did not report success is a failure.
                            if (stringMessage.IndexOf("succeeded. ", StringComparison.CurrentCultureIgnoreCase) == -1)
                            {
                                Color = Color.Red;
                            }
                        }
                    }
                    break;

                case 401:
                case 402:
                    Color = Color.White;
                    break;

                case 403:
                    Color = Color.Blue;
                    break;

                case 500:
                case 501:
                case 502:
                case 503:
                case 504:
                case 505:
                case 506:
                case 507:
                case 508:
                case 509:
                case 510:
                case 511:
                case 512:
                case 513:
                case 514:
                case 515:
                case 0xC00001F4:
                    Color = Color.Red;
                    break;

                case 600:
                    Color = Color.Yellow;
                    break;

                case 601:
                    Color = Color.Red;
                    break;

                case 700:
                case 701:
                    Color = Color.Yellow;
                    break;

                case 800:
                case 801:
                case 802:
                case 803:
                case 804:
                case 805:
                case 806:
                case 807:
                case 808:
                case 809:
                case 810:
                case 811:
                    // Within 800-811, ids 803, 804 and 809-811 are red; the rest are orange-red.
                    if ((m_longInstanceId == 803) || (m_longInstanceId == 804) || (m_longInstanceId == 809) || (m_longInstanceId == 810) || (m_longInstanceId == 811))
                    {
                        Color = Color.Red;
                    }
                    else
                    {
                        Color = Color.OrangeRed;
                    }
                    break;
                default:
                    break;
            }

            // ColorTranslator.ToHtml turns the chosen Color into the string put into the bgcolor
            // attribute.
            stringHTMLColor = ColorTranslator.ToHtml(Color);

            return stringHTMLColor;
        }

        /// <summary>
        /// Column positions, 1-based: each value is the expected list count after that column's
        /// AddValue, and Output casts its running index back to this type. Inserting or reordering
        /// members shifts every later column's position and name.
        /// </summary>
        public enum FieldOffset
        {
            Event = 1,
            Time,
            Computer,
            User,
            UserSID,
            Drive,
            Volume,
            DeviceDescription,
            SerialNumber,
            Model,
            InternalID,
            TargetFile,
            SourceFile,
            SourceFileSize,
            SourceFileLastWrite,
            ProgramName,
            ProgramPID,
            Message,
            PropertyName,
            PropertyAction,
            PropertyValue,
            PreviousPropertyValue,
            ConfigurationTarget,
            PropertyOperationStatus,
            AdditionalProgramInfo
        };
    }
}
