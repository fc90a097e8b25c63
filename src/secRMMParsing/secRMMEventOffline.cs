using System;
using System.Runtime.Serialization.Formatters.Binary;

namespace secRMMParsing
{
    /// <summary>
    /// Used for offline event (remove of volume from a machine OR volume being disabled/not authorized)
    /// </summary>
    [Serializable()]
    public class secRMMEventOffline : secRMMEventBaseClass
    {
        #region fields
        /// <summary>
        /// The event carries only device and user columns; there is no additional info line for
        /// offline events.
        /// </summary>
        private const int m_intLineForUser = 3;
        
        public const string m_stringEventName = "OFFLINE";
        #endregion

        public secRMMEventOffline(long longInstanceId_in, DateTime DateTimeGenerated_in, string stringMachineName_in,
            string stringMessage_in)
            :
            base(longInstanceId_in, DateTimeGenerated_in, stringMachineName_in, stringMessage_in, m_stringEventName)
        {
        }

        /// <summary>
        /// Add uncommon data for offline event
        /// </summary>
        public override void AddUnCommonData()
        {
            // for offline event
            ProcessUserData(m_ArrayOfMessageLines[m_intLineForUser]);
            ProcessDeviceData(m_ArrayOfMessageLines[secRMMEventBaseClass.m_intLineForDevice]);
            ProcessFilesData("", "");
            ProcessProgramData("");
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
