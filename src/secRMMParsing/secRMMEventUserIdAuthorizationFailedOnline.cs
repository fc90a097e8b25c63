using System;
using System.Text.RegularExpressions;

namespace secRMMParsing
{
    [Serializable()]
    public class secRMMEventUserIdAuthorizationFailedOnline : secRMMEventBaseClass
	{
		/// <summary>
		/// The user line has no length check, so a message with fewer than four lines throws
		/// IndexOutOfRangeException.
		/// </summary>
		private const int m_intLineForUser = 3;
		/// <summary>
		/// This line is optional. It is read only when the message has five or more lines.
		/// </summary>
		private const int m_intLineForAdditionalEventInfo = 4;

		//changing these strings requires corresponding changes in secRMM.cpp for the sake of localization
		public const string m_stringEventName = @"USER AUTHORIZATION";
		private const string m_stringAdditionalEventInfoTag = @"Additional Event Info: ";
		
		public secRMMEventUserIdAuthorizationFailedOnline(long longInstanceId_in,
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
		    // This stays "" when the line is missing or lacks the tag, and is passed on in that
		    // form.
		    string stringAdditionalEventInfo = "";

			ProcessUserData(m_ArrayOfMessageLines[m_intLineForUser]);

			ProcessDeviceData(m_ArrayOfMessageLines[secRMMEventBaseClass.m_intLineForDevice]);

			ProcessFilesData("", "");

			ProcessProgramData("");

			ProcessMessageData("");

			ProcessPropertyAndConfigurationData("", "", "", "", "", "");

			// For example, a message of exactly four lines fails this test (4 >= 5), so no
			// additional info is recorded.
			if (m_ArrayOfMessageLines.Length >= m_intLineForAdditionalEventInfo + 1)
			{
				// The search is done in the current culture without regard to case. The
				// Regex.Replace inside then removes the tag in whatever casing it was found.
				if (m_ArrayOfMessageLines[m_intLineForAdditionalEventInfo].IndexOf(m_stringAdditionalEventInfoTag, StringComparison.CurrentCultureIgnoreCase) != -1)
				{
					// The tag is removed in any casing, as the test above finds it.
					stringAdditionalEventInfo = Regex.Replace(m_ArrayOfMessageLines[m_intLineForAdditionalEventInfo], Regex.Escape(m_stringAdditionalEventInfoTag), "", RegexOptions.IgnoreCase);
				}
			}

			ProcessAdditionalInfoData(stringAdditionalEventInfo);
		}

		public override bool SupportsColumn(int intColumnNumber_in)
		{
		  bool boolRetVal = true;

		  bool boolBaseClassSupportsColumn = SupportsColumnCommon(intColumnNumber_in);
		  // The listed cases fall through to true. TargetFile, Message and every other unlisted
		  // column take SupportsColumnCommon's answer.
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

			 case (int)FieldOffset.AdditionalProgramInfo:
				  
				  {
					 boolRetVal = true; 
				  }
				break;
		  }

		  return boolRetVal;
		}

	}//public class secRMMEventUserIdAuthorizationFailedOnline : secRMMEventBaseClass
}//namespace secRMMParsing
