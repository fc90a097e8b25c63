using System;

namespace secRMMParsing
{
    [Serializable()]
    public class secRMMEventUserAuthorizationFailed : secRMMEventBaseClass
	{
		private const int m_intLineForTargetFile = 3;
		private const int m_intLineForSourceFile = 4;
		private const int m_intLineForUser = 5;
		private const int m_intLineForProgram = 6;
		private const int m_intLineForAuthorizedUsersList = 7;

		//changing these strings requires corresponding changes in secRMM.cpp for the sake of localization
		public const string m_stringEventName = @"USER AUTHORIZATION";

		public secRMMEventUserAuthorizationFailed(long longInstanceId_in,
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
			// Every index is unguarded, so a short message throws IndexOutOfRangeException from
			// AddUnCommonData.
			ProcessUserData(m_ArrayOfMessageLines[m_intLineForUser]);

			ProcessDeviceData(m_ArrayOfMessageLines[secRMMEventBaseClass.m_intLineForDevice]);

			ProcessFilesData(m_ArrayOfMessageLines[m_intLineForTargetFile],
				m_ArrayOfMessageLines[m_intLineForSourceFile]);

			ProcessProgramData(m_ArrayOfMessageLines[m_intLineForProgram]);

			// The authorized-user list line goes into the Message column as it stands.
			ProcessMessageData(m_ArrayOfMessageLines[m_intLineForAuthorizedUsersList]);

			ProcessPropertyAndConfigurationData("", "", "", "", "", "");

			ProcessAdditionalInfoData("");
		}

		public override bool SupportsColumn(int intColumnNumber_in)
		{
		  bool boolRetVal = true;

		  bool boolBaseClassSupportsColumn = SupportsColumnCommon(intColumnNumber_in);
		  // Listed columns fall through to true. Unlisted columns take the base's common answer.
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

	}//public class secRMMEventUserAuthorizationFailed : secRMMEventBaseClass
}//namespace secRMMParsing
