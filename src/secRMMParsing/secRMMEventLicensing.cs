using System;
using System.Runtime.Serialization.Formatters.Binary;

namespace secRMMParsing
{
    /// <summary>
    /// Used for licensing generic event
    /// </summary>
    [Serializable()]
    public class secRMMEventLicensing : secRMMEventBaseClass
    {
        #region fields
        public const string m_stringEventName = "LICENSING";
        #endregion

        /// <summary>
        /// The message is taken verbatim from line 0; the user is hardcoded as SYSTEM because
        /// licensing notices have no user context.
        /// </summary>
        public secRMMEventLicensing(long longInstanceId_in, DateTime DateTimeGenerated_in, string stringMachineName_in,
            string stringMessage_in)
            :
            base(longInstanceId_in, DateTimeGenerated_in, stringMachineName_in, stringMessage_in, m_stringEventName)
        {
        }

        /// <summary>
        /// Adds the uncommon data for licensing event
        /// </summary>
        public override void AddUnCommonData()
        {
            // for licensing event
            ProcessUserData("SYSTEM");
            ProcessDeviceData("");
            ProcessFilesData("", "");
            ProcessProgramData("");
            // Line 0 is read without a length check, so an empty line array throws here.
            ProcessMessageData(m_ArrayOfMessageLines[0]);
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
                    case secRMMEventBaseClass.FieldOffset.Message:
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
