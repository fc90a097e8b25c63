/*
 * Turns a configuration change event message into a row. The user line and the action,
 * configuration name and status lines are read by fixed index, each stripped of its label, and
 * handed to the base class's Process methods. Device, file, program and message values are passed
 * as empty strings. An optional sixth line carries additional event info, and SupportsColumn tells
 * callers which columns this event type fills beyond the common ones.
 */
using System;

namespace secRMMParsing
{
    /// <summary>
    /// Object representation of a configuration change event
    /// </summary>
    [Serializable()]
    public class secRMMEventConfiguration : secRMMEventBaseClass
    {

        #region fields
        /// <summary>
        /// Indices into m_ArrayOfMessageLines. Indices 1 to 4 are read with no length check, so a
        /// message split into fewer than five lines throws IndexOutOfRangeException in
        /// AddUnCommonData.
        /// </summary>
        private const int m_intLineForUser = 1;
        private const int m_intLineForConfigurationAction = 2;
        private const int m_intLineForConfigurationName = 3;
        private int m_intLineForConfigurationStatus = 4;
        private int m_intLineForAdditionalEventInfo = 5;

        public const string m_stringEventName = "Configuration change";

        private const string m_stringConfigurationNameKeyword = "Configuration name: ";
        /// <summary>
        /// Keywords are removed with String.Replace, which is case-sensitive and removes every
        /// occurrence, not only a leading one; for example "Status: Done" becomes "Done", while
        /// "status: Done" is left unchanged.
        /// </summary>
        private const string m_stringConfigurationActionKeyword = "Action: secRMM Configuration ";
        private const string m_stringConfigurationOperationStatusKeyword = "Status: ";
        private const string m_stringAdditionalEventInfoTag = "Additional Event Info: ";
        #endregion

        public secRMMEventConfiguration(long longInstanceId_in, DateTime DateTimeGenerated_in, string stringMachineName_in,
            string stringMessage_in)
            :
            base(longInstanceId_in, DateTimeGenerated_in, stringMachineName_in, stringMessage_in, m_stringEventName)
        {
        }

        /// <summary>
        ///  Adds uncommon data for configuration change event
        /// </summary>
        public override void AddUnCommonData()
        {
            // The calls run in the same order the other event classes here use: user, device,
            // files, program, message, property and configuration, then additional info.
            ProcessUserData(m_ArrayOfMessageLines[m_intLineForUser]);
            ProcessDeviceData("");
            ProcessFilesData("", "");
            ProcessProgramData("");
            ProcessMessageData("");
            ProcessConfigurationData();

            // additional event info
            if (!(this.m_ArrayOfMessageLines.Length < (this.m_intLineForAdditionalEventInfo + 1)))
            {
                // Runs only when the array reaches index 5, that is six or more lines; with fewer
                // lines, ProcessAdditionalInfoData is not called at all for this event.
                ProcessAdditionalInfoData(m_ArrayOfMessageLines[m_intLineForAdditionalEventInfo].Replace(m_stringAdditionalEventInfoTag, ""));
            }
        }

        /// <summary>
        /// Process the configuration specific data
        /// </summary>
        private void ProcessConfigurationData()
        {
            string stringConfigurationName = m_ArrayOfMessageLines[m_intLineForConfigurationName].Replace(m_stringConfigurationNameKeyword, "");
            string stringConfiguationAction = m_ArrayOfMessageLines[m_intLineForConfigurationAction].Replace(m_stringConfigurationActionKeyword, "");
            string stringConfigurationOperationStatus = this.m_ArrayOfMessageLines[this.m_intLineForConfigurationStatus].Replace(m_stringConfigurationOperationStatusKeyword, "");

            // The action goes in the second slot, the name in the fifth and the status in the
            // sixth; the other three slots stay empty.
            ProcessPropertyAndConfigurationData("", stringConfiguationAction, "", "", stringConfigurationName, stringConfigurationOperationStatus);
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
                // The int is cast to FieldOffset without a range check, so any value not listed
                // here, including one outside the enum, yields false.
                switch ((secRMMEventBaseClass.FieldOffset)intColumnNumber_in)
                {
                    case secRMMEventBaseClass.FieldOffset.User:
                    case secRMMEventBaseClass.FieldOffset.UserSID:
                    case secRMMEventBaseClass.FieldOffset.PropertyName:
                    case secRMMEventBaseClass.FieldOffset.PropertyAction:
                    case secRMMEventBaseClass.FieldOffset.PropertyValue:
                    case secRMMEventBaseClass.FieldOffset.PreviousPropertyValue:
                    case secRMMEventBaseClass.FieldOffset.ConfigurationTarget:
                    case secRMMEventBaseClass.FieldOffset.PropertyOperationStatus:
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
