using System;
using System.Runtime.Serialization.Formatters.Binary;

namespace secRMMParsing
{
    /// <summary>
    /// Used for online blocking (of execution of programs) to remove device event
    /// Can also be used for offline blocking
    /// </summary>
    [Serializable()]
    public class secRMMEventBlockProgramsOnDevice : secRMMEventBaseClass
    {

        #region fields
        /// <summary>
        /// The user is at index 3 and the program at index 4, so a message needs at least five
        /// lines.
        /// </summary>
        private const int m_intLineForUser = 3;
        private const int m_intLineForProgram = 4; // which is actually the program trying to execute

        public const string m_stringEventNameProgram = "BLOCK PROGRAMS ON DEVICE ACTIVE";
        public const string m_stringEventNameMacro = "BLOCK MACROS ON DEVICE ACTIVE";
        #endregion

        /// <summary>
        /// Any message containing the macro event name, in any case, is labelled as a macro block;
        /// everything else falls back to the program name.
        /// </summary>
        private static string GetEventName(string stringMessage_in)
        {
            string stringRetVal = null;
            // Throws on a null message, and it runs before the base constructor because it is
            // evaluated as a constructor argument.
            if (stringMessage_in.IndexOf(m_stringEventNameMacro, StringComparison.CurrentCultureIgnoreCase) == -1)
            {
                stringRetVal = m_stringEventNameProgram;
            }
            else
            {
                stringRetVal = m_stringEventNameMacro;
            }

            return stringRetVal;
        }

        public secRMMEventBlockProgramsOnDevice(long longInstanceId_in, DateTime DateTimeGenerated_in, string stringMachineName_in,
        string stringMessage_in)
            :
            base(longInstanceId_in, DateTimeGenerated_in, stringMachineName_in, stringMessage_in, GetEventName(stringMessage_in))
        {
        }


        /// <summary>
        /// The device line index is shared with the other device events through the base class
        /// constant.
        /// </summary>
        public override void AddUnCommonData()
        {
            ProcessUserData(m_ArrayOfMessageLines[m_intLineForUser]);
            ProcessDeviceData(m_ArrayOfMessageLines[secRMMEventBaseClass.m_intLineForDevice]);
            ProcessFilesData("", "");
            ProcessProgramData(m_ArrayOfMessageLines[m_intLineForProgram]);
            ProcessMessageData("");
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
                    case secRMMEventBaseClass.FieldOffset.ProgramName:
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
