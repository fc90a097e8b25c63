/*
 * Turns one logged event message, already split into lines, into display fields for an event that
 * carries target and source files, a user, a device, a program and a message line. AddUnCommonData
 * reads each field from a fixed line index and hands it to the base class's Process methods. It
 * passes empty strings for configuration and additional info. SupportsColumn decides per column
 * number, with SupportsColumnCommon first and then a fixed list.
 */
using System;

namespace secRMMParsing
{
    [Serializable]
    public class secRMMEventAllowBitLockerOnlyAuthorizationFailedWrite : secRMMEventBaseClass
    {
        #region class constants
        // offsets into arrays
        const int m_intLineForTargetFile = 3;
        const int m_intLineForSourceFile = 4;
        const int m_intLineForUser = 5;
        const int m_intLineForProgram = 6;
        const int m_intLineForMessageData = 7;

        // constant for event name
        public const string m_stringEventName = "ALLOW BITLOCKER ONLY ACTIVE";

        // constants for parsing event
        const string m_stringAdditionalEventInfoTag = "Additional Event Info: ";
        #endregion

        #region object construction
        //*********************************************************************
        // object constructor
        //*********************************************************************
        public secRMMEventAllowBitLockerOnlyAuthorizationFailedWrite(long longInstanceId_in, DateTime DateTimeGenerated_in, string stringMachineName_in, string stringMessage_in) :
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

            // The six empty strings mean no property or configuration values come from this
            // message.
            ProcessPropertyAndConfigurationData("", "", "", "", "", "");
            // Additional info is always empty here, unlike the online event, which takes it from a
            // tagged line.
            ProcessAdditionalInfoData("");
        }

        //*********************************************************************
        // returns if this column is supported for an event of this type
        //*********************************************************************
        public override bool SupportsColumn(int intColumnNumber_in)
        {
            bool boolReturn = true;

            // Columns the common check accepts return true at once; only the others go through the
            // switch.
            if (SupportsColumnCommon(intColumnNumber_in) == false)
            {
                FieldOffset eFieldOffset = (FieldOffset)intColumnNumber_in;
                // Only these five columns are added to the common set; any other int, including
                // one naming no member, falls to default and yields false.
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
