using System;
using System.Text.RegularExpressions;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace secRMMParsing
{
    /// <summary>
    /// Used for online failed to write to CD/DVD event
    /// </summary>
    [Serializable()]
    public class secRMMEventBlockCdDvdWritesFailedOnline : secRMMEventBaseClass
    {

        #region fields
        /// <summary>
        /// Message lines are indexed from zero; the user is on the fourth line, right after the
        /// device line whose index comes from the base class.
        /// </summary>
        private const int m_intLineForUser = 3;
        private const int m_intLineForAdditionalEventInfo = 4;

        public const string m_stringEventName = "BLOCK CD/DVD WRITES ACTIVE";
        private const string m_stringAdditionalEventInfoTag = "Additional Event Info: ";

        #endregion

        /// <summary>
        /// The event name is fixed, so this online variant and the write variant below both report
        /// "BLOCK CD/DVD WRITES ACTIVE" in the Event column.
        /// </summary>
        public secRMMEventBlockCdDvdWritesFailedOnline(long longInstanceId_in, DateTime DateTimeGenerated_in, string stringMachineName_in,
            string stringMessage_in)
            :
            base(longInstanceId_in, DateTimeGenerated_in, stringMachineName_in, stringMessage_in, m_stringEventName)
        {
        }

        /// <summary>
        ///  Adds uncommon data for CD/DVD write failure event
        /// </summary>
        public override void AddUnCommonData()
        {
            // Stays empty when the message has no fifth line or that line lacks the tag, so the
            // column is still written, just blank.
            string stringAdditionalInfo = "";

            // Index 3 is read without a length check, so a message shorter than four lines throws
            // here.
            ProcessUserData(m_ArrayOfMessageLines[m_intLineForUser]);
            ProcessDeviceData(m_ArrayOfMessageLines[secRMMEventBaseClass.m_intLineForDevice]);
            // Unused column groups are still passed empty strings so every column slot gets a
            // value for this row.
            ProcessFilesData("", "");
            ProcessProgramData("");
            ProcessMessageData("");
            ProcessPropertyAndConfigurationData("", "", "", "", "", "");

            // additional event info
            if ((m_ArrayOfMessageLines.Length >= 5))
            {
                // The tag is searched and removed in any casing.
                if ((m_ArrayOfMessageLines[m_intLineForAdditionalEventInfo].IndexOf(m_stringAdditionalEventInfoTag, StringComparison.CurrentCultureIgnoreCase) != -1))
                {
                    stringAdditionalInfo = Regex.Replace(m_ArrayOfMessageLines[m_intLineForAdditionalEventInfo], Regex.Escape(m_stringAdditionalEventInfoTag), "", RegexOptions.IgnoreCase);
                }
            }
            ProcessAdditionalInfoData(stringAdditionalInfo);
        }

        /// <summary>
        /// Checks if the particular column is supported by this type of event
        /// </summary>
        /// <param name="intColumnNumber_in">Column to check for support by this event type</param>
        /// <returns>True if column is supported by event type</returns>
        public override bool SupportsColumn(int intColumnNumber_in)
        {
            bool blRetVal = true;

            bool blIsExist = SupportsColumnCommon(intColumnNumber_in);

            // if not a common column item check if this item specifically applies to this type of event
            if (!blIsExist)
            {
                // Only reached for columns the base class does not already treat as common to all
                // events.
                switch ((secRMMEventBaseClass.FieldOffset)intColumnNumber_in)
                {
                    case secRMMEventBaseClass.FieldOffset.User:
                    case secRMMEventBaseClass.FieldOffset.UserSID:
                    case secRMMEventBaseClass.FieldOffset.Drive:
                    case secRMMEventBaseClass.FieldOffset.Volume:
                    case secRMMEventBaseClass.FieldOffset.DeviceDescription:
                    case secRMMEventBaseClass.FieldOffset.InternalID:
                    case secRMMEventBaseClass.FieldOffset.SerialNumber:
                    case secRMMEventBaseClass.FieldOffset.Model:
                    case secRMMEventBaseClass.FieldOffset.AdditionalProgramInfo:
                        blRetVal = true;
                        break;
                    default:
                        blRetVal = false;
                        break;
                }
            }

            return blRetVal;
        }

    }

    /// <summary>
    /// For block burn operation
    /// </summary>
    [Serializable()]
    public class secRMMEventBlockCdDvdWritesFailedWrite : secRMMEventBaseClass
    {

        #region fields
        /// <summary>
        /// Lines 3 to 7 must all exist; AddUnCommonData indexes each of them with no length check.
        /// </summary>
        private const int m_intLineForTargetFile = 3; // fully qualified destination path of file being burnt
        private const int m_intLineForSourceFile = 4; // fully qualified source path of file to burn (File that was being requested to burn)
        private const int m_intLineForUser = 5; // user that is trying to run the program
        private const int m_intLineForProgram = 6; // program that is trying to do the write
        private const int m_intLineForAuthorizedSerialNumbersList = 7;

        public const string m_stringEventName = "BLOCK CD/DVD WRITES ACTIVE";
        /// <summary>
        /// Declared but never read by this class; AdditionalProgramInfo is always written empty
        /// here.
        /// </summary>
        private const string m_stringAdditionalEventInfoTag = "Additional CD/DVD Info: ";
        #endregion

        public secRMMEventBlockCdDvdWritesFailedWrite(long longInstanceId_in, DateTime DateTimeGenerated_in, string stringMachineName_in,
            string stringMessage_in)
            :
            base(longInstanceId_in, DateTimeGenerated_in, stringMachineName_in, stringMessage_in, m_stringEventName)
        {
        }

        /// <summary>
        ///  Adds uncommon data for burn failure event
        /// </summary>
        public override void AddUnCommonData()
        {
            ProcessUserData(m_ArrayOfMessageLines[m_intLineForUser]);
            ProcessDeviceData(m_ArrayOfMessageLines[secRMMEventBaseClass.m_intLineForDevice]);
            // Target comes before source, matching the parameter order of ProcessFilesData.
            ProcessFilesData(m_ArrayOfMessageLines[m_intLineForTargetFile], m_ArrayOfMessageLines[m_intLineForSourceFile]);
            ProcessProgramData(m_ArrayOfMessageLines[m_intLineForProgram]);
            // The list of authorized serial numbers is shown in the Message column, even though
            // SupportsColumn does not list Message for this event.
            ProcessMessageData(m_ArrayOfMessageLines[m_intLineForAuthorizedSerialNumbersList]);
            ProcessPropertyAndConfigurationData("", "", "", "", "", "");
            ProcessAdditionalInfoData("");
        }

        /// <summary>
        /// Checks if the particular column is supported by this type of event
        /// </summary>
        /// <param name="intColumnNumber_in">Column to check for support by this event type</param>
        /// <returns>True if column is supported by event type</returns>
        public override bool SupportsColumn(int intColumnNumber_in)
        {
            bool blRetVal = true;

            bool blIsExist = SupportsColumnCommon(intColumnNumber_in);

            // if not a common column item check if this item specifically applies to this type of event
            if (!blIsExist)
            {
                switch ((secRMMEventBaseClass.FieldOffset)intColumnNumber_in)
                {
                    case secRMMEventBaseClass.FieldOffset.User:
                    case secRMMEventBaseClass.FieldOffset.UserSID:
                    case secRMMEventBaseClass.FieldOffset.Drive:
                    case secRMMEventBaseClass.FieldOffset.Volume:
                    case secRMMEventBaseClass.FieldOffset.DeviceDescription:
                    case secRMMEventBaseClass.FieldOffset.InternalID:
                    case secRMMEventBaseClass.FieldOffset.SerialNumber:
                    case secRMMEventBaseClass.FieldOffset.Model:
                    case secRMMEventBaseClass.FieldOffset.TargetFile:
                    case secRMMEventBaseClass.FieldOffset.SourceFile:
                    case secRMMEventBaseClass.FieldOffset.SourceFileSize:
                    case secRMMEventBaseClass.FieldOffset.SourceFileLastWrite:
                    case secRMMEventBaseClass.FieldOffset.ProgramName:
                    case secRMMEventBaseClass.FieldOffset.ProgramPID:
                    case secRMMEventBaseClass.FieldOffset.AdditionalProgramInfo:
                        blRetVal = true;
                        break;
                    default:
                        blRetVal = false;
                        break;
                }
            }

            return blRetVal;
        }

    }
}
