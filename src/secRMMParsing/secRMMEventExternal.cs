using System;
using System.Runtime.Serialization.Formatters.Binary;

namespace secRMMParsing
{
    /// <summary>
    /// Used for external generic event
    /// </summary>
    [Serializable()]
    public class secRMMEventExternal : secRMMEventBaseClass
    {
        #region fields
        public const string m_stringEventName = "EXTERNAL";
        #endregion

        /// <summary>
        /// Used for events that have no device, user or file context; only the Message column is
        /// event-specific.
        /// </summary>
        public secRMMEventExternal(long longInstanceId_in, DateTime DateTimeGenerated_in, string stringMachineName_in, string stringMessage_in)
            :
            base(longInstanceId_in, DateTimeGenerated_in, stringMachineName_in, stringMessage_in, m_stringEventName)
        {
        }

        /// <summary>
        /// Add general data for the generic event
        /// </summary>
        public override void AddUnCommonData()
        {
            // for generic event
            ProcessUserData("SYSTEM");
            ProcessDeviceData("");
            ProcessFilesData("", "");
            ProcessProgramData("");
            // A null or empty result skips ProcessMessageData entirely rather than writing an
            // empty message.
            string stringMessage = GetMessageData();
            if (!string.IsNullOrEmpty(stringMessage))
            {
                stringMessage = stringMessage.Trim();
                ProcessMessageData(stringMessage);
            }
            ProcessPropertyAndConfigurationData("", "", "", "", "", "");
            ProcessAdditionalInfoData("");
        }

        /// <summary>
        /// Gets the complete message from the line array.
        /// First line has to be anyway available per the secRMM message definition.
        /// Concatenates remaining lines if the message is a scan running message
        /// </summary>
        /// <returns>Complete scan message to display in the event list view</returns>
        private string GetMessageData()
        {
            bool blIsScanningMessage = false;
            string stringRetVal = null;
            // Guards only the scan check. The else branch reads index 0, so an empty line array
            // throws there.
            if (m_ArrayOfMessageLines.Length != 0)
            {
                if (m_ArrayOfMessageLines[0].IndexOf("Scanning", StringComparison.InvariantCultureIgnoreCase) != -1)
                {
                    blIsScanningMessage = true;
                }
            }

            if (blIsScanningMessage)
            {
                string stringScanMessage = m_ArrayOfMessageLines[0].Trim();
                // Only the second line is appended, joined by a single space; any later lines are
                // dropped. For example, "Scanning drive" and "E:" become "Scanning drive E:".
                if (!(m_ArrayOfMessageLines.Length < 2))
                {
                    stringScanMessage += " ";
                    stringScanMessage += m_ArrayOfMessageLines[1];
                }
                stringRetVal = stringScanMessage;
            }
            else
            {
                stringRetVal = m_ArrayOfMessageLines[0];
            }

            return stringRetVal;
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
