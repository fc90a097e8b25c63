/*
 * Holds events of unrecognised type whose column values are supplied whole by the caller through
 * Fill, rather than parsed from the message text. The constructor passes GENERIC as the event
 * name, AddUnCommonData adds nothing, and SupportsColumn accepts every column. Fill then rebuilds
 * the row by calling AddValue once per column, 25 calls in all, in FieldOffset order from Event to
 * AdditionalProgramInfo. The row therefore gets its content from Fill.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;

namespace secRMMParsing
{
    /// <summary>
    /// Used for unknown events
    /// </summary>
    [Serializable()]
    public class secRMMEventGeneric : secRMMEventBaseClass
    {

        #region fields

        /// <summary>
        /// Passed to the base constructor; after Fill, the row's first column holds
        /// stringEventName_in instead.
        /// </summary>
        public const string m_stringEventName = "GENERIC";
        #endregion

        public secRMMEventGeneric(long longInstanceId_in, DateTime DateTimeGenerated_in, string stringMachineName_in, string stringMessage_in)
            :
            base(longInstanceId_in, DateTimeGenerated_in, stringMachineName_in, stringMessage_in, m_stringEventName)
        {
        }

        /// <summary>
        /// Nothing to parse: the row comes whole through Fill.
        /// </summary>
        public override void AddUnCommonData()
        {
        }

        /// <summary>
        /// An unknown event may carry any column.
        /// </summary>
        public override bool SupportsColumn(int intColumnNumber_in)
        {
            // Accepts any int, even one outside FieldOffset, and never consults
            // SupportsColumnCommon.
            return true;
        }


        /// <summary>
        /// Fill the event data sent by the server rather than parsing the message
        /// </summary>
        public void Fill(
            string stringEventName_in,
            string stringTime_in,
            string stringComputer_in,
            string stringUser_in,
            string stringUserSID_in,
            string stringDrive_in,
            string stringVolume_in,
            string stringDeviceDescription_in,
            string stringSerialNumber_in,
            string stringModel_in,
            string stringInternalID_in,
            string stringTargetFile_in,
            string stringSourceFile_in,
            string stringSourceFileSize_in,
            string stringSourceFileLastWrite_in,
            string stringProgramName_in,
            string stringProgramPID_in,
            string stringMessage,
            string stringPropertyName_in,
            string stringPropertyAction_in,
            string stringPropertyValue_in,
            string stringPreviousPropertyValue_in,
            string stringConfigurationTarget_in,
            string stringPropertyOperationStatus_in,
            string stringAdditionalProgramInfo_in

            )
        {

            // Removes the first column value added by the base constructor, the event name, so
            // that the AddValue calls rebuild the row from the supplied values.
            ListColumValues.RemoveAt(0);
            // The caller's event name takes the freed first slot, so the row shows that name
            // rather than GENERIC.
            AddValue(stringEventName_in, secRMMEventBaseClass.FieldOffset.Event);
            // Time is written as the given string; it is not derived from the DateTime passed to
            // the constructor.
            AddValue(stringTime_in, secRMMEventBaseClass.FieldOffset.Time);
            AddValue(stringComputer_in, secRMMEventBaseClass.FieldOffset.Computer);
            AddValue(stringUser_in, secRMMEventBaseClass.FieldOffset.User);
            AddValue(stringUserSID_in, secRMMEventBaseClass.FieldOffset.UserSID);
            AddValue(stringDrive_in, secRMMEventBaseClass.FieldOffset.Drive);
            AddValue(stringVolume_in, secRMMEventBaseClass.FieldOffset.Volume);
            AddValue(stringDeviceDescription_in, secRMMEventBaseClass.FieldOffset.DeviceDescription);
            // Every parameter is a string, so the compiler cannot catch two arguments swapped at a
            // call site. Each value's column comes only from the FieldOffset named in its AddValue
            // call.
            AddValue(stringSerialNumber_in, secRMMEventBaseClass.FieldOffset.SerialNumber);
            AddValue(stringModel_in, secRMMEventBaseClass.FieldOffset.Model);
            AddValue(stringInternalID_in, secRMMEventBaseClass.FieldOffset.InternalID);
            AddValue(stringTargetFile_in, secRMMEventBaseClass.FieldOffset.TargetFile);
            AddValue(stringSourceFile_in, secRMMEventBaseClass.FieldOffset.SourceFile);
            AddValue(stringSourceFileSize_in, secRMMEventBaseClass.FieldOffset.SourceFileSize);
            AddValue(stringSourceFileLastWrite_in, secRMMEventBaseClass.FieldOffset.SourceFileLastWrite);
            AddValue(stringProgramName_in, secRMMEventBaseClass.FieldOffset.ProgramName);
            AddValue(stringProgramPID_in, secRMMEventBaseClass.FieldOffset.ProgramPID);
            // Message is stored as given; no trimming or joining of lines happens here, unlike the
            // external event type.
            AddValue(stringMessage, secRMMEventBaseClass.FieldOffset.Message);
            AddValue(stringPropertyName_in, secRMMEventBaseClass.FieldOffset.PropertyName);
            AddValue(stringPropertyAction_in, secRMMEventBaseClass.FieldOffset.PropertyAction);
            AddValue(stringPropertyValue_in, secRMMEventBaseClass.FieldOffset.PropertyValue);
            AddValue(stringPreviousPropertyValue_in, secRMMEventBaseClass.FieldOffset.PreviousPropertyValue);
            AddValue(stringConfigurationTarget_in, secRMMEventBaseClass.FieldOffset.ConfigurationTarget);
            AddValue(stringPropertyOperationStatus_in, secRMMEventBaseClass.FieldOffset.PropertyOperationStatus);
            // AdditionalProgramInfo is the last of the 25 values; a new column needs both a new
            // parameter and a new AddValue call here.
            AddValue(stringAdditionalProgramInfo_in, secRMMEventBaseClass.FieldOffset.AdditionalProgramInfo);
        }

    }
}
