using System;
using System.Runtime.Serialization.Formatters.Binary;

namespace secRMMParsing
{
    /// <summary>
    /// Used for program authorization failed event
    /// </summary>
    [Serializable()]
    public class secRMMEventProgramAuthorizationFailed : secRMMEventBaseClass
    {
        #region fields

        /// <summary>
        /// These indexes are the same as for internal ID failures; a message shorter than eight
        /// lines throws in AddUnCommonData.
        /// </summary>
        private const int m_intLineForTargetFile = 3; // this is actually the file on the device that the user tried to run
        private const int m_intLineForSourceFile = 4; // this is where the device is from (hostname + mount point)
        private const int m_intLineForUser = 5; // trying to run the program
        private const int m_intLineForProgram = 6; // which is actually the program trying to execute
        private const int m_intLineForAuthorizedProgramsList = 7;

        public const string m_stringEventName = "PROGRAM AUTHORIZATION";
        #endregion

        public secRMMEventProgramAuthorizationFailed(long longInstanceId_in, DateTime DateTimeGenerated_in, string stringMachineName_in,
            string stringMessage_in)
            :
            base(longInstanceId_in, DateTimeGenerated_in, stringMachineName_in, stringMessage_in, m_stringEventName)
        {
        }

        /// <summary>
        /// Add Uncommon data for program authorization failed event
        /// </summary>
        public override void AddUnCommonData()
        {
            ProcessUserData(m_ArrayOfMessageLines[m_intLineForUser]);
            ProcessDeviceData(m_ArrayOfMessageLines[secRMMEventBaseClass.m_intLineForDevice]);
            ProcessFilesData(m_ArrayOfMessageLines[m_intLineForTargetFile], m_ArrayOfMessageLines[m_intLineForSourceFile]);
            ProcessProgramData(m_ArrayOfMessageLines[m_intLineForProgram]);
            // The list of authorized programs is shown in the Message column.
            ProcessMessageData(m_ArrayOfMessageLines[m_intLineForAuthorizedProgramsList]);
            ProcessPropertyAndConfigurationData("", "", "", "", "", "");

            // AdditionalProgramInfo is written empty. Unlike the other program events, it is not
            // among the supported columns here.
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
