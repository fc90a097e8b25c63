/*
 * Parses an application-uninstalled event message the same way the installed event does, differing
 * only in the event name. It takes the device from the base line index, the hash at index 3 for
 * the source file slot, the user at index 4, and optional additional info at index 5 prepared by
 * PreProcessAdditionalInfoData with its tag. Target file, program, message and property slots are
 * filled with empty strings, and SupportsColumn adds 15 event columns to the common set.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;

namespace secRMMParsing
{
    /// <summary>
    /// Event for MDM application unstalleld
    /// </summary>
    [Serializable()]
    public class secRMMEventMDMApplicationUnInstalled : secRMMEventBaseClass
    {

        #region fields
        /// <summary>
        /// Same line layout as the installed event, so a change to this message format has to be
        /// made in both classes.
        /// </summary>
        private const int m_intLineForSourceFile = 3; // source file hash
        private const int m_intLineForUser = 4;
        private const int m_intLineForAdditionalEventInfo = 5;

        /// <summary>
        /// Distinguishes this row from APP INSTALLED; it is the only value passed to the base
        /// constructor that differs between the two.
        /// </summary>
        public const string m_stringEventName = "APP UNINSTALLED";
        
        private const string m_stringAdditionalEventInfoTag = "Additional Event Info: ";
        #endregion

        public secRMMEventMDMApplicationUnInstalled(long longInstanceId_in, DateTime DateTimeGenerated_in, string stringMachineName_in,
            string stringMessage_in)
            :
            base(longInstanceId_in, DateTimeGenerated_in, stringMachineName_in, stringMessage_in, m_stringEventName)
        {
        }

        /// <summary>
        /// Add uncommon event data
        /// </summary>
        public override void AddUnCommonData()
        {
            string stringAdditionalInfo = "";
            // No bounds check: fewer than five lines, or too few to reach m_intLineForDevice,
            // throws IndexOutOfRangeException before any of these Process calls runs.
            ProcessUserData(m_ArrayOfMessageLines[m_intLineForUser]);
            ProcessDeviceData(m_ArrayOfMessageLines[secRMMEventBaseClass.m_intLineForDevice]);
            // The hash line goes in the second slot, the source slot; the first slot, the target
            // slot, stays empty.
            ProcessFilesData("", m_ArrayOfMessageLines[m_intLineForSourceFile]);
            ProcessProgramData("");
            ProcessMessageData("");
            ProcessPropertyAndConfigurationData("", "", "", "", "", "");

            // The index and tag are handed over instead of the line text, so index 5 is not read
            // directly here.
            stringAdditionalInfo = PreProcessAdditionalInfoData(m_intLineForAdditionalEventInfo, m_stringAdditionalEventInfoTag);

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
                // A column that is neither in this list nor common returns false, whatever int is
                // cast.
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
