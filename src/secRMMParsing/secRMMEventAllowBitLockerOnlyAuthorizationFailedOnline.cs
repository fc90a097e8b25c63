/*
 * Turns one logged event message, already split into lines, into display fields for an event that
 * carries a user, a device and optional additional information. AddUnCommonData reads fixed line
 * positions and passes each to the base class's Process methods. It passes empty strings for the
 * files, program, message and configuration data this event lacks. SupportsColumn decides per
 * column number, trying SupportsColumnCommon first.
 */
using System;
using System.Text.RegularExpressions;

namespace secRMMParsing
{
    [Serializable]
    public class secRMMEventAllowBitLockerOnlyAuthorizationFailedOnline : secRMMEventBaseClass
    {
        #region class constants
        // offsets into arrays
        const int m_intLineForUser = 3;
        const int m_intLineForAdditionalEventInfo = 4;

        // constant for event name
        public const string m_stringEventName = "ALLOW BITLOCKER ONLY ACTIVE";

        // constants for parsing event
        const string m_stringAdditionalEventInfoTag = "Additional Event Info: ";
        #endregion

        #region object construction
        //*********************************************************************
        // object constructor
        //*********************************************************************
        public secRMMEventAllowBitLockerOnlyAuthorizationFailedOnline(long longInstanceId_in, DateTime DateTimeGenerated_in, string stringMachineName_in, string stringMessage_in) :
            base(longInstanceId_in, DateTimeGenerated_in, stringMachineName_in, stringMessage_in, m_stringEventName)
        {
        }
        #endregion

        #region supported event display
        //*********************************************************************
        // called to supply data specific to this object.  Only called once
        //*********************************************************************
        public override void AddUnCommonData()
        {
            string stringAdditionalEventInfo = "";

            // These two reads have no length check, so the message needs at least four lines and
            // must reach m_intLineForDevice, or indexing throws.
            ProcessUserData(m_ArrayOfMessageLines[m_intLineForUser]);
            ProcessDeviceData(m_ArrayOfMessageLines[secRMMEventBaseClass.m_intLineForDevice]);

            ProcessFilesData("", "");
            ProcessProgramData("");
            ProcessMessageData("");

            ProcessPropertyAndConfigurationData("", "", "", "", "", "");

            if (m_ArrayOfMessageLines.Length >= 5)
            {
                // Example: "ADDITIONAL EVENT INFO: USB key" matches ignoring case and becomes "USB
                // key"; Regex.Escape makes the tag match literally, and every occurrence in the
                // line is removed.
                if (!(m_ArrayOfMessageLines[m_intLineForAdditionalEventInfo].IndexOf(m_stringAdditionalEventInfoTag, StringComparison.CurrentCultureIgnoreCase) == -1))
                {
                    // The tag is removed in any casing, as the test above finds it.
                    stringAdditionalEventInfo = Regex.Replace(m_ArrayOfMessageLines[m_intLineForAdditionalEventInfo], Regex.Escape(m_stringAdditionalEventInfoTag), "", RegexOptions.IgnoreCase);
                }
            }
            ProcessAdditionalInfoData(stringAdditionalEventInfo);
        }

        //*********************************************************************
        // returns if this column is supported for an event of this type
        //*********************************************************************
        public override bool SupportsColumn(int intColumnNumber_in)
        {
            bool boolReturn = true;

            // Columns the common check accepts return true without reaching the switch.
            if (SupportsColumnCommon(intColumnNumber_in) == false)
            {
                FieldOffset eFieldOffset = (FieldOffset)intColumnNumber_in;
                // An int that names no FieldOffset member falls to default and gives false.
                switch (eFieldOffset)
                {
                    case FieldOffset.User:
                    case FieldOffset.AdditionalProgramInfo:
                        boolReturn = true;
                        break;
                    default:
                        boolReturn = false;
                        break;
                }
            }
            return boolReturn;
        }
        #endregion
    }
}
