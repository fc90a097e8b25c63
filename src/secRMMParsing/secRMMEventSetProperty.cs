using System;

namespace secRMMParsing
{
    [Serializable()]
    public class secRMMEventSetProperty : secRMMEventBaseClass
	{
		private const int m_intLineForUser = 1;
		private const int m_intLineForPropertyAction = 2;
		private const int m_intLineForPropertyName = 3;
		private const int m_intLineForPropertyValue = 4;
		/// <summary>
		/// These positions are instance fields, not constants, because ProcessPropertyData shifts
		/// them per action; calling it twice on one instance shifts them again.
		/// </summary>
		private int m_intLineForPreviousPropertyValue = 5;
		private int m_intLineForPropertySetFor = 6;
		private int m_intLineForPropertyOperationStatus = 7;
		private int m_intLineForAdditionalEventInfo = 8;

		//changing these strings requires corresponding changes in secRMM.cpp for the sake of localization
		public const string m_stringEventName = @"Property change";
		private const string m_stringPropertyNameKeyword = @"Property name: ";
		private const string m_stringPropertyActionKeyword = @"Action: secRMM Property ";
		private const string m_stringPropertyNewPropertyValueKeyword = @"New property value: ";
		private const string m_stringPropertyPropertyValueKeyword = @"Property value: ";
		private const string m_stringPropertyPreviousPropertyValueKeyword = @"Previous property value: ";

		private const string m_stringPropertySetFor = @"Property set for: ";
		private const string m_stringPropertyOperationStatusKeyword = @"Status: ";
		private const string m_stringAdditionalEventInfoTag = @"Additional Event Info: ";

		public secRMMEventSetProperty(long longInstanceId_in,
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
			ProcessUserData(m_ArrayOfMessageLines[m_intLineForUser]);

			ProcessDeviceData("");

			ProcessFilesData("", "");

			ProcessProgramData("");

			ProcessMessageData("");

			// This call must come before the additional-info check below, because it moves
			// m_intLineForAdditionalEventInfo.
			ProcessPropertyData();

			// Additional info is optional; its position is only final after ProcessPropertyData
			// has shifted it.
			if (m_ArrayOfMessageLines.Length >= m_intLineForAdditionalEventInfo + 1)
			{
				// String.Replace is case-sensitive here, so a tag in different casing stays in the
				// text. A line without the tag is passed through unchanged.
				ProcessAdditionalInfoData(m_ArrayOfMessageLines[m_intLineForAdditionalEventInfo].Replace(m_stringAdditionalEventInfoTag, ""));
			}
		}

        // This function will process all possible message lines for property data
		private void ProcessPropertyData()
		{
		    // Replace removes each keyword wherever it appears in the line, not just at the start.
		    // What is left of the action line must exactly match one of the cases below.
		    string stringPropertyName = m_ArrayOfMessageLines[m_intLineForPropertyName].Replace(m_stringPropertyNameKeyword, "");
		    string stringPropertyAction = m_ArrayOfMessageLines[m_intLineForPropertyAction].Replace(m_stringPropertyActionKeyword, "");
		    string stringPropertyValue = null;
		    string stringPreviousPropertyValue = "";
		    string stringPropertySetFor = "";
		    string stringPropertyOperationStatus = "";

		    switch (stringPropertyAction)
		    {
		        case "changed":
		            {
		                stringPropertyValue = m_ArrayOfMessageLines[m_intLineForPropertyValue];
		                break;
		            }

		        case "unchanged":
		            {
		                stringPropertyValue = m_ArrayOfMessageLines[m_intLineForPropertyValue];
		                m_intLineForPropertyOperationStatus--;
		                m_intLineForPropertySetFor--;
		                m_intLineForAdditionalEventInfo--;
		                break;
		            }

		        case "created":
		            {
		                stringPropertyValue = m_ArrayOfMessageLines[m_intLineForPropertyValue];
		                m_intLineForPropertyOperationStatus--;
		                m_intLineForPropertySetFor--;
		                m_intLineForAdditionalEventInfo--;
		                break;
		            }

		        case "cleared":
		            {
		                m_intLineForPreviousPropertyValue--;
		                m_intLineForPropertyOperationStatus--;
		                m_intLineForPropertySetFor--;
		                m_intLineForAdditionalEventInfo--;
		                break;
		            }

		        // An action text that is not recognized also takes this two-line move, and no
		        // value is read.
		        case "unchanged, cleared":
		        default:
		            {
		                m_intLineForPropertyOperationStatus -= 2;
		                m_intLineForPropertySetFor -= 2;
		                m_intLineForAdditionalEventInfo -= 2;
		                break;
		            }
		    }

		    // stringPropertyValue is still null only on the "cleared" and default paths, which
		    // leave it as "".
		    if (stringPropertyValue != null)
		    {
		        // The "New property value: " prefix is removed first. The match is case-sensitive,
		        // so "Property value: " cannot also match inside it.
		        stringPropertyValue = stringPropertyValue.Replace(m_stringPropertyNewPropertyValueKeyword, "").Replace(m_stringPropertyPropertyValueKeyword, "");
		    }
		    else
		    {
		        stringPropertyValue = "";
		    }

		    switch (stringPropertyAction)
		    {
		        case "changed":
		        case "cleared":
		            {
		                stringPreviousPropertyValue = m_ArrayOfMessageLines[m_intLineForPreviousPropertyValue].Replace(m_stringPropertyPreviousPropertyValueKeyword, "");
		                break;
		            }
		    }

		    // These use the indexes after the move, and the reads are unguarded. A message that
		    // ends before the status line throws IndexOutOfRangeException.
		    stringPropertySetFor = m_ArrayOfMessageLines[m_intLineForPropertySetFor].Replace(m_stringPropertySetFor, "");
		    stringPropertyOperationStatus = m_ArrayOfMessageLines[m_intLineForPropertyOperationStatus].Replace(m_stringPropertyOperationStatusKeyword, "");
		    
		    ProcessPropertyAndConfigurationData(stringPropertyName,
		        stringPropertyAction,
		        stringPropertyValue,
		        stringPreviousPropertyValue,
		        stringPropertySetFor,
		        stringPropertyOperationStatus);
		}

		public override bool SupportsColumn(int intColumnNumber_in)
		{
		  bool boolRetVal = true;

		  bool boolBaseClassSupportsColumn = SupportsColumnCommon(intColumnNumber_in);
		  // The property-related columns listed here are forced to true. Every other column takes
		  // the base's common answer.
		  switch (intColumnNumber_in)
		  {
		    default:
		      {
		        boolRetVal = boolBaseClassSupportsColumn;
		      }
		      break;

			 case (int)FieldOffset.User:

			 case (int)FieldOffset.UserSID:

			 case (int)FieldOffset.PropertyAction:

			 case (int)FieldOffset.PropertyName:
				  
			 case (int)FieldOffset.PropertyValue:
				  
			 case (int)FieldOffset.PreviousPropertyValue:
				  
			 case (int)FieldOffset.ConfigurationTarget:

			 case (int)FieldOffset.PropertyOperationStatus:

				  {
					 boolRetVal = true; 
				  }
				break;
		  }

		  return boolRetVal;
		}

	}//public class secRMMEventSetProperty : secRMMEventBaseClass
}//namespace secRMMParsing
