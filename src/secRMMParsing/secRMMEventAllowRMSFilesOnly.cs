/*
 * Maps a logged event message, already split into lines, onto display fields: target and source
 * file, user, device, program and message each come from a fixed line index. AddUnCommonData feeds
 * them to the base class's Process methods and passes empty strings for configuration and
 * additional info. SupportsColumn lets SupportsColumnCommon decide first and otherwise accepts a
 * fixed set of columns. The line layout and column set match
 * secRMMEventAllowBitLockerOnlyAuthorizationFailedWrite; only the event name given to the base
 * constructor differs.
 */
using System;

namespace secRMMParsing
{
    [Serializable]
    public class secRMMEventAllowRMSFilesOnly : secRMMEventBaseClass
    {
        #region class constants
        // offsets into arrays
        const int m_intLineForTargetFile = 3;
        const int m_intLineForSourceFile = 4;
        const int m_intLineForUser = 5;
        const int m_intLineForProgram = 6;
        const int m_intLineForMessageData = 7;

        // constant for event name
        public const string m_stringEventName = "ALLOW RMS FILES ONLY ACTIVE";

        // constants for parsing event
        const string m_stringAdditionalEventInfoTag = "Additional Event Info: ";
        #endregion

        #region object construction
        //*********************************************************************
        // object constructor
        //*********************************************************************
        public secRMMEventAllowRMSFilesOnly(long longInstanceId_in, DateTime DateTimeGenerated_in, string stringMachineName_in, string stringMessage_in) :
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
            ProcessUserData(m_ArrayOfMessageLines[m_intLineForUser]);
            ProcessDeviceData(m_ArrayOfMessageLines[secRMMEventBaseClass.m_intLineForDevice]);

            ProcessFilesData(m_ArrayOfMessageLines[m_intLineForTargetFile], m_ArrayOfMessageLines[m_intLineForSourceFile]);
            ProcessProgramData(m_ArrayOfMessageLines[m_intLineForProgram]);
            ProcessMessageData(m_ArrayOfMessageLines[m_intLineForMessageData]);

            // Configuration and additional info are passed as empty strings, so neither is taken
            // from this message.
            ProcessPropertyAndConfigurationData("", "", "", "", "", "");
            ProcessAdditionalInfoData("");
        }

        //*********************************************************************
        // returns if this column is supported for an event of this type
        //*********************************************************************
        public override bool SupportsColumn(int intColumnNumber_in)
        {
            bool boolReturn = true;

            // A column that SupportsColumnCommon accepts returns true without the switch.
            if (SupportsColumnCommon(intColumnNumber_in) == false)
            {
                FieldOffset eFieldOffset = (FieldOffset)intColumnNumber_in;
                // Example: the int for FieldOffset.ProgramName gives true, while any value outside
                // the five cases gives false.
                switch (eFieldOffset)
                {
                    case FieldOffset.User:
                    case FieldOffset.TargetFile:
                    case FieldOffset.SourceFile:
                    case FieldOffset.ProgramName:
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
