using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.Diagnostics;

namespace secRMMParsing
{
    /// <summary>
    /// Used for online event (insert of a volume)
    /// </summary>
    [Serializable()]
    public class secRMMEventOnline : secRMMEventBaseClass
    {
        #region fields

        /// <summary>
        /// Index 4 onward is treated as one run of additional info, which can contain several
        /// tagged sections.
        /// </summary>
        private const int m_intLineForUser = 3;
        private const int m_intLineForAdditionalInfo = 4; // for additional information passed from server
        public const string m_stringEventName = "ONLINE";
        public const string m_stringAdditionalSmartPhoneInfoPrefix = "Additional SmartPhone Info:";
        public const string m_stringAdditionalMobileDeviceInfoPrefix = "Additional Mobile Device Info: ";
        public const string m_stringAdditionalCdDvdInfoPrefix = "Additional CD/DVD Info:";
        public const string m_stringAdditionalSmartCardInfoPrefix = "Additional Smart Card Info:";
        public const string m_stringAdditionalFingerPrintInfoPrefix = "Additional Finger Print Info:";
        /// <summary>
        /// The label text differs from the constant's name; matching uses the text as written.
        /// </summary>
        public const string m_stringAdditionalQrCodeInfoPrefix = "Additional Azure VC Info:";
        public const string m_stringAdditionalMobileDeviceIntuneMarker = "//===Intune Data===";
        public const string m_stringAdditionalBitLockerInfo = "BitLocker";
        public const string m_stringAdditionalHypervisorPrefix = "Hypervisor:";
        public const string m_stringAdditionalDeviceMountedOnPrefix = "Device mounted on:";
        #endregion

        public secRMMEventOnline(long longInstanceId_in, DateTime DateTimeGenerated_in, string stringMachineName_in,
            string stringMessage_in)
            :
            base(longInstanceId_in, DateTimeGenerated_in, stringMachineName_in, stringMessage_in, m_stringEventName)
        {
        }

        /// <summary>
        /// Add uncommon data for online event
        /// </summary>
        public override void AddUnCommonData()
        {
            string stringAdditionalInfo = "";
            
            ProcessUserData(m_ArrayOfMessageLines[m_intLineForUser]);
            ProcessDeviceData(m_ArrayOfMessageLines[secRMMEventBaseClass.m_intLineForDevice]);
            ProcessFilesData("", "");
            ProcessProgramData("");
            ProcessMessageData("");
            ProcessPropertyAndConfigurationData("", "", "", "", "", "");

            // additional information such as active directory groups for machine
            // assumption -- server will pass 1 line for additional info, we can append all other lines passed in (they are most likely part of the 1 line)
            if (!(m_ArrayOfMessageLines.Length < (m_intLineForAdditionalInfo + 1)))
            {
                string stringTemp = "";

                // Lines are concatenated with no separator, so a section split across lines is
                // joined back together.
                for (int j = m_intLineForAdditionalInfo; j <= (m_ArrayOfMessageLines.Length - 1); j++)
                {
                    stringTemp = stringTemp + m_ArrayOfMessageLines[j];
                }

                // Only the first occurrence of each prefix is found. A prefix that appears twice
                // is handled at its first position only.
                string[] stringArrayOfPrefix = new string[]
                {
                    m_stringAdditionalSmartPhoneInfoPrefix,
                    m_stringAdditionalMobileDeviceInfoPrefix,
                    m_stringAdditionalCdDvdInfoPrefix,
                    m_stringAdditionalSmartCardInfoPrefix,
                    m_stringAdditionalFingerPrintInfoPrefix,
                    m_stringAdditionalQrCodeInfoPrefix,
                    m_stringAdditionalMobileDeviceIntuneMarker,
                    m_stringAdditionalBitLockerInfo,
                    m_stringAdditionalHypervisorPrefix,
                    m_stringAdditionalDeviceMountedOnPrefix
                };

                int[] intIndexArray = new int[stringArrayOfPrefix.Length];
                int intIndexArrayElementsFound = 0;

                SortedDictionary<int, string> sortedAdditionalInfoInMessage = new SortedDictionary<int, string>();
                for (int i = 0; i < stringArrayOfPrefix.Length; i++)
                {
                    intIndexArray[i] = stringTemp.IndexOf(stringArrayOfPrefix[i], StringComparison.CurrentCultureIgnoreCase);
                    if (intIndexArray[i] != -1)
                    {
                        intIndexArrayElementsFound++;
                        // Keyed by position so that sections come out in message order. Two
                        // prefixes at the same index would throw on Add.
                        sortedAdditionalInfoInMessage.Add(intIndexArray[i], stringArrayOfPrefix[i]);
                    }
                }

                // build sorted list of prefixes found in the message
                int[] intIndexFoundArray = new int[sortedAdditionalInfoInMessage.Count];
                sortedAdditionalInfoInMessage.Keys.CopyTo(intIndexFoundArray, 0);
                string[] stringFoundPrefixesArray = new string[sortedAdditionalInfoInMessage.Count];
                sortedAdditionalInfoInMessage.Values.CopyTo(stringFoundPrefixesArray, 0);

                // build a dictionary of prefix and values
                Dictionary<string, string> additionaInfoDictionary = new Dictionary<string, string>();

                for (int i = 0; i < intIndexFoundArray.Length; i++)
                {
                    string additionalInfoValue;

                    if (i < (intIndexFoundArray.Length - 1))
                    {
                        // Each section runs from its prefix up to the next found prefix. With
                        // prefixes at 0 and 25, the first section is characters 0 to 24.
                        int intSectionLength = intIndexFoundArray[i + 1] - intIndexFoundArray[i];
                        additionalInfoValue = stringTemp.Substring(intIndexFoundArray[i], intSectionLength);
                    }
                    else
                    {
                        additionalInfoValue = stringTemp.Substring(intIndexFoundArray[i]);
                    }

                    // The result is not kept, so the prefix stays in the value: the row colour
                    // looks for it there ("Phone", "Mobile Device", "BitLocker").
                    additionalInfoValue.Replace(stringFoundPrefixesArray[i], "");

                    additionaInfoDictionary.Add(stringFoundPrefixesArray[i], additionalInfoValue);
                }

                // In case , stringAdditionalMobileDeviceIntuneMarker can appear either at start or in the end of the addition info
                // Process entries other than Intune marker followed by intune info and before additional info.
                foreach (KeyValuePair<string, string> kvp in additionaInfoDictionary)
                {
                    // empty value similar to found in the event viewer - skip
                    if (kvp.Value.Trim().Length == 0)
                    {
                        continue;
                    }
                    // intune info goes at the end
                    if (kvp.Key == m_stringAdditionalMobileDeviceIntuneMarker)
                    {
                        continue;
                    }

                    // Sections are separated by a newline, but no extra newline is added when the
                    // text already ends with one.
                    if (stringAdditionalInfo.Length > 0)
                    {
                        if (!stringAdditionalInfo.EndsWith("\n"))
                        {
                            stringAdditionalInfo += "\n";
                        }
                    }
                    stringAdditionalInfo += kvp.Value;
                }

                // Append Intune Info at the end, data delimited by ','
                foreach (KeyValuePair<string, string> kvp in additionaInfoDictionary)
                {
                    // empty value similar to found in the event viewer - skip
                    if (kvp.Value.Trim().Length == 0)
                    {
                        continue;
                    }

                    // intune info found
                    if (kvp.Key == m_stringAdditionalMobileDeviceIntuneMarker)
                    {
                        if (stringAdditionalInfo.Length > 0)
                        {
                            if (!stringAdditionalInfo.EndsWith("\n"))
                            {
                                stringAdditionalInfo += "\n";
                            }
                        }
                        // Intune data is comma-delimited. Each non-empty token goes on its own
                        // line, and the marker text stays in the first token.
                        string[] stringToken = kvp.Value.Split(new char[] { ',' });
                        foreach (string stringToSet in stringToken)
                        {
                            if (stringToSet.Length > 0)
                            {
                                if (stringAdditionalInfo.Length > 0)
                                {
                                    if (!stringAdditionalInfo.EndsWith("\n"))
                                    {
                                        stringAdditionalInfo += "\n";
                                    }
                                }
                                stringAdditionalInfo += stringToSet;
                            }
                        }
                    }
                }

            }

            // BitLocker text on the user line replaces all additional info gathered above; it is
            // not appended to it.
            int intIndexOfBitLockerInfo = m_ArrayOfMessageLines[m_intLineForUser].IndexOf(m_stringAdditionalBitLockerInfo, StringComparison.CurrentCultureIgnoreCase);
            if (intIndexOfBitLockerInfo != -1)
            {
                stringAdditionalInfo = m_ArrayOfMessageLines[m_intLineForUser].Substring(intIndexOfBitLockerInfo);
            }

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
