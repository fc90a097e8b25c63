using System;

namespace secRMMParsing
{
    /// <summary>
    /// Parses a SAFECOPY event, whose message carries the text on line 1, the user on line 2 and
    /// the program on line 3; every line is optional.
    /// </summary>
    [Serializable()]
    public class secRMMEventSafeCopy : secRMMEventBaseClass
	{
		private const int m_intLineForMessage = 1;
		private const int m_intLineForUser = 2;
		private const int m_intLineForProgram = 3;

		//changing these strings requires corresponding changes in secRMM.cpp for the sake of localization
		public const string m_stringEventName = @"SAFECOPY";

		public secRMMEventSafeCopy(long longInstanceId_in,
			DateTime DateTimeGenerated_in,
			string stringMachineName_in,
			string stringMessage_in) : base(longInstanceId_in,
                                            DateTimeGenerated_in,
                                            stringMachineName_in,
                                            stringMessage_in,
                                            m_stringEventName)
		{
		}

		//this function parses out the uncommon parts of the event message
		override public void AddUnCommonData()
		{
			// Each line is read only when the array is long enough to hold it, so a short message
			// yields empty fields instead of an index exception.
			if (m_ArrayOfMessageLines.Length >= 3)
			{
				ProcessUserData(m_ArrayOfMessageLines[m_intLineForUser]);
			}
			else
			{
				ProcessUserData("");
			}

			// Device, file, property and additional info are always passed empty so every field is
			// reset for this event kind.
			ProcessDeviceData("");

			ProcessFilesData("", "");

			if (m_ArrayOfMessageLines.Length >= 4)
			{
				ProcessProgramData(m_ArrayOfMessageLines[m_intLineForProgram]);
			}
			else
			{
				ProcessProgramData("");
			}

			// With fewer than two lines the message field is not set at all, unlike the other
			// fields, which fall back to an empty string.
			if (m_ArrayOfMessageLines.Length >= 2)
			{
				ProcessMessageData(m_ArrayOfMessageLines[m_intLineForMessage]);
			}

			ProcessPropertyAndConfigurationData("", "", "", "", "", "");

			ProcessAdditionalInfoData("");
		}

		//this function returns true if the grid column to which it applies is supported
		public override bool SupportsColumn(int intColumnNumber_in)
		{
		  bool boolRetVal = true;

		  bool boolBaseClassSupportsColumn = SupportsColumnCommon(intColumnNumber_in);
		  switch (intColumnNumber_in)
		  {
			  default:
				  {
					boolRetVal = boolBaseClassSupportsColumn;
				  }
				break;

			 // Message is reported even when the base class would not report it.
			 case (int)FieldOffset.Message:
				  
				  {
					 boolRetVal = true; 
				  }
				break;
		  }

		  return boolRetVal;
		}

	}//public class secRMMEventSafeCopy : secRMMEventBaseClass
}//namespace secRMMParsing
