using System;
using System.Text.RegularExpressions;
using System.Runtime.Serialization.Formatters.Binary;

namespace secRMMParsing
{
    /// <summary>
    /// Used for online failed Internal ID authorization device event
    /// </summary>
    [Serializable()]
    public class secRMMEventInternalIdAuthorizationFailedOnline : secRMMEventBaseClass
    {

        #region fields
        /// <summary>
        /// Same layout as the online CD/DVD event: user at index 3, optional "Additional Event
        /// Info: " at index 4.
        /// </summary>
        private const int m_intLineForUser = 3;
        private const int m_intLineForAdditionalEventInfo = 4;

        public const string m_stringEventName = "INTERNAL ID AUTHORIZATION";
        private const string m_stringAdditionalEventInfoTag = "Additional Event Info: ";

        #endregion


        public secRMMEventInternalIdAuthorizationFailedOnline(long longInstanceId_in, DateTime DateTimeGenerated_in, string stringMachineName_in,
            string stringMessage_in)
            :
            base(longInstanceId_in, DateTimeGenerated_in, stringMachineName_in, stringMessage_in, m_stringEventName)
        {
        }

        /// <summary>
        ///  Adds uncommon data for online internal ID authorization event
        /// </summary>
        public override void AddUnCommonData()
        {
            string stringAdditionalInfo = "";

            ProcessUserData(m_ArrayOfMessageLines[m_intLineForUser]);
            ProcessDeviceData(m_ArrayOfMessageLines[secRMMEventBaseClass.m_intLineForDevice]);
            ProcessFilesData("", "");
            ProcessProgramData("");
            ProcessMessageData("");
            ProcessPropertyAndConfigurationData("", "", "", "", "", "");

            // additional event info
            if ((m_ArrayOfMessageLines.Length >= 5))
            {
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
    /// online only, as offline the remove device comes as the event
    /// </summary>
    [Serializable()]
    public class secRMMEventInternalIdAuthorizationFailed : secRMMEventBaseClass
    {

        #region fields
        /// <summary>
        /// The file, source, user, program and list lines sit at indexes 3 to 7, the same layout as
        /// program authorization failures.
        /// </summary>
        private const int m_intLineForTargetFile = 3; // this is actually the file on the device that the user tried to run
        private const int m_intLineForSourceFile = 4; // this is where the device is from (hostname + mount point)
        private const int m_intLineForUser = 5; // trying to run the program
        private const int m_intLineForProgram = 6; // which is actually the program trying to execute
        private const int m_intLineForAuthorizedInternalIdsList = 7;

        /// <summary>
        /// Shares its event name with the online variant, so both appear as the same event type in
        /// the report.
        /// </summary>
        public const string m_stringEventName = "INTERNAL ID AUTHORIZATION";
        #endregion

        public secRMMEventInternalIdAuthorizationFailed(long longInstanceId_in, DateTime DateTimeGenerated_in, string stringMachineName_in,
            string stringMessage_in)
            :
            base(longInstanceId_in, DateTimeGenerated_in, stringMachineName_in, stringMessage_in, m_stringEventName)
        {
        }

        /// <summary>
        /// Add uncommon data for internal ID authorization failed event
        /// </summary>
        public override void AddUnCommonData()
        {
            ProcessUserData(m_ArrayOfMessageLines[m_intLineForUser]);
            ProcessDeviceData(m_ArrayOfMessageLines[secRMMEventBaseClass.m_intLineForDevice]);
            ProcessFilesData(m_ArrayOfMessageLines[m_intLineForTargetFile], m_ArrayOfMessageLines[m_intLineForSourceFile]);
            ProcessProgramData(m_ArrayOfMessageLines[m_intLineForProgram]);
            // The authorized internal IDs list fills the Message column.
            ProcessMessageData(m_ArrayOfMessageLines[m_intLineForAuthorizedInternalIdsList]);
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
                    case secRMMEventBaseClass.FieldOffset.Message:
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
