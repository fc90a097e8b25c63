using System;

namespace secRMMParsing
{
    [Serializable()]
    public class secRMMEventUnknownSourceFailed : secRMMEventBaseClass
	{
		private const int m_intLineForTargetFile = 3;
		private const int m_intLineForSourceFile = 4;
		private const int m_intLineForUser = 5;
		private const int m_intLineForProgram = 6;

		//changing these strings requires corresponding changes in secRMM.cpp for the sake of localization
		public const string m_stringEventName = @"UNKNOWN SOURCE";

		public secRMMEventUnknownSourceFailed(long longInstanceId_in,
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
			// These reads have no length check. A message shorter than six lines throws
			// IndexOutOfRangeException.
			ProcessUserData(m_ArrayOfMessageLines[m_intLineForUser]);

			ProcessDeviceData(m_ArrayOfMessageLines[secRMMEventBaseClass.m_intLineForDevice]);

			ProcessFilesData(m_ArrayOfMessageLines[m_intLineForTargetFile],
				m_ArrayOfMessageLines[m_intLineForSourceFile]);

			// For example, a six-line message has indexes 0 to 5, so 6 < 6 is false and the
			// program field becomes "".
			if (m_intLineForProgram < m_ArrayOfMessageLines.Length)
			{
				ProcessProgramData(m_ArrayOfMessageLines[m_intLineForProgram]);
			}
			else
			{
				ProcessProgramData("");
			}

			// No line here gives message text, so the Message column is filled with an empty
			// string.
			ProcessMessageData("");
			
			ProcessPropertyAndConfigurationData("", "", "", "", "", "");

			ProcessAdditionalInfoData("");
		}

		public override bool SupportsColumn(int intColumnNumber_in)
		{
		  bool boolRetVal = true;

		  bool boolBaseClassSupportsColumn = SupportsColumnCommon(intColumnNumber_in);
		  // The listed cases fall through to true. Any other column uses SupportsColumnCommon's
		  // result.
		  switch (intColumnNumber_in)
		  {
		    default:
		      {
		        boolRetVal = boolBaseClassSupportsColumn;
		      }
		      break;

			 case (int)FieldOffset.User:

			 case (int)FieldOffset.UserSID:

			 case (int)FieldOffset.Drive:

			 case (int)FieldOffset.DeviceDescription:

			 case (int)FieldOffset.SerialNumber:

			 case (int)FieldOffset.Model:

			 case (int)FieldOffset.ProgramName:

			 case (int)FieldOffset.SourceFile:

			 case (int)FieldOffset.TargetFile:
				  
			 case (int)FieldOffset.Message:
				  
			 case (int)FieldOffset.AdditionalProgramInfo:

				  {
					 boolRetVal = true; 
				  }
				break;
		  }

		  return boolRetVal;
		}

	}//public class secRMMEventUnknownSourceFailed : secRMMEventBaseClass
}//namespace secRMMParsing
