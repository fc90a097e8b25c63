/*
 * Talks to the secRMM WMI provider in the root\CIMV2\secRMM namespace on the local or a named
 * computer. ConnectToSecRMMWMINamespace connects once, optionally retrying with credentials from a
 * Login dialog. It caches the scope, the secRMMWMIProvider class and a stored instance, and the
 * other public methods call it first before invoking a provider method on that class.
 * GetSecRMMProperties parses the provider's "name~value" strings into a sorted dictionary and maps
 * flag values to "on" or "". FillInMissingProperties then pads or trims the key set. One object
 * keeps its connection for its whole lifetime.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Net.NetworkInformation;

using System.Windows.Forms;
using AdminUI.WqlQueryEngine;


namespace secRMMExcelWorkbook
{
    public class SecRMMWMI
    {
        /// <summary>
        /// Gates reconnecting. It is set once Connect succeeds and reset if the later class setup
        /// fails, so the next call tries again.
        /// </summary>
        private bool m_boolConnectedToWMI = false;
        /// <summary>
        /// An empty or null password leaves the connection options without one.
        /// </summary>
        private string m_stringCurrentSecRMMDataSourceComputerPassword = "";
        /// <summary>
        /// Text of the last Connect error. It is shown in the Login dialog and compared against the
        /// invalid-namespace message.
        /// </summary>
        private string m_stringWMIConnectErrorMessage = null;

        /// <summary>
        /// Created on each first-connect attempt and updated by the Login dialog, so retries reuse
        /// the latest credentials.
        /// </summary>
        private ConnectionOptions m_ConnectionOptions;
        private ManagementScope m_ManagementScope;
        private ManagementPath m_ManagementPath;
        private ObjectGetOptions m_ObjectGetOptions;
        /// <summary>
        /// Bound provider class that every InvokeMethod call goes through, so a successful connect
        /// must set it first.
        /// </summary>
        private ManagementClass m_ManagementClass;
        private ManagementObject m_ManagementObject;

        private string m_stringCurrentSecRMMDataSourceComputerName;
        private string m_stringCurrentSecRMMDataSourceComputerUserId;
        /// <summary>
        /// Replaced with a new empty dictionary at the start of every GetSecRMMProperties call, and
        /// null before the first call.
        /// </summary>
        private SortedDictionary<string, string> m_OrderedDictionaryOfProperties;

        /// <summary>
        /// Only stores the target and credentials; no connection is made until the first operation.
        /// </summary>
        public SecRMMWMI(string stringSecRMMDataSourceComputerName_in, string stringSecRMMDataSourceComputerUserId_in, string stringSecRMMDataSourceComputerPassword_in)
        {
            m_stringCurrentSecRMMDataSourceComputerName = stringSecRMMDataSourceComputerName_in;
            m_stringCurrentSecRMMDataSourceComputerUserId = stringSecRMMDataSourceComputerUserId_in;
            m_stringCurrentSecRMMDataSourceComputerPassword = stringSecRMMDataSourceComputerPassword_in;
        }

        public SortedDictionary<string, string> OrderedDictionaryOfProperties
        {
            get { return m_OrderedDictionaryOfProperties; }
        }

        /// <summary>
        /// Returns true when connected, either now or by an earlier call. With prompting, a failed
        /// connect opens the Login dialog and retries with the entered credentials until it
        /// succeeds or the dialog is cancelled. Without prompting, one attempt is made. Example: an
        /// empty or null computer name and no user give \\.\root\CIMV2\secRMM with the current
        /// user's credentials.
        /// </summary>
        public bool ConnectToSecRMMWMINamespace(bool boolPromptForLogin_in)
        {
            bool boolReturn = false;

            if (!m_boolConnectedToWMI)
            {
                try
                {
                    m_ConnectionOptions = new ConnectionOptions();

                    string stringWMIPath = "\\\\";
                    if (m_stringCurrentSecRMMDataSourceComputerName == string.Empty || m_stringCurrentSecRMMDataSourceComputerName == null)
                    {
                        stringWMIPath += ".";
                    }
                    else
                    {
                        stringWMIPath += m_stringCurrentSecRMMDataSourceComputerName;
                    }

                    // An empty or null user leaves the ConnectionOptions default in place.
                    if (m_stringCurrentSecRMMDataSourceComputerUserId != string.Empty && m_stringCurrentSecRMMDataSourceComputerUserId != null)
                    {
                        m_ConnectionOptions.Username = m_stringCurrentSecRMMDataSourceComputerUserId;
                    }
                    if (m_stringCurrentSecRMMDataSourceComputerPassword != string.Empty && m_stringCurrentSecRMMDataSourceComputerPassword != null)
                    {
                        m_ConnectionOptions.Password = m_stringCurrentSecRMMDataSourceComputerPassword;
                    }
                    stringWMIPath += @"\root\CIMV2\secRMM";

                    while (!m_boolConnectedToWMI)
                    {
                        // A fresh scope is built on each pass, so credentials changed by the Login
                        // dialog take effect.
                        m_ManagementScope = new ManagementScope(stringWMIPath, m_ConnectionOptions);

                        // The cursor is reset on both the success and the failure path.
                        Cursor.Current = Cursors.WaitCursor;
                        try
                        {
                            m_ManagementScope.Connect();
                            Cursor.Current = Cursors.Default;

                            m_boolConnectedToWMI = true;
                            break;
                        }
                        catch (Exception exception)
                        {
                            Cursor.Current = Cursors.Default;

                            m_stringWMIConnectErrorMessage = exception.Message;
                        }

                        if (boolPromptForLogin_in)
                        {
                            if (!m_boolConnectedToWMI)
                            {
                                // A missing-namespace error, spelled with or without a trailing
                                // space, ends the retries with a message instead of asking for
                                // credentials.
                                if ((m_stringWMIConnectErrorMessage == "Invalid namespace ") ||
                                    (m_stringWMIConnectErrorMessage == "Invalid namespace"))
                                {
                                    MessageBox.Show("secRMM does not appear to be installed.");
                                    break;
                                }

                                // Login shows the last error. OK loops back with the entered user
                                // name and password; Cancel leaves the loop unconnected.
                                using (Login login = new Login(m_stringWMIConnectErrorMessage))
                                {
                                    if (login.ShowDialog() == DialogResult.OK)
                                    {
                                        m_ConnectionOptions.Username = login.UserName;
                                        m_ConnectionOptions.Password = login.Password;
                                        m_ManagementScope = null;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Without prompting, a single failed attempt ends the loop.
                            if (!m_boolConnectedToWMI)
                            {
                                break;
                            }

                        }
                    }
                    if (m_boolConnectedToWMI)
                    {
                        // After connecting, the provider class is fetched, and a new instance is
                        // created and written with Put. An exception in these steps lands in the
                        // catch below.
                        m_ManagementPath = new ManagementPath("secRMMWMIProvider");
                        m_ObjectGetOptions = new ObjectGetOptions();

                        m_ManagementClass = new ManagementClass(m_ManagementScope, m_ManagementPath, m_ObjectGetOptions);
                        m_ManagementClass.Get();

                        m_ManagementObject = m_ManagementClass.CreateInstance();

                        PutOptions putOptions = new PutOptions();
                        m_ManagementObject.Put(putOptions);

                        boolReturn = true;
                    }
                }
                catch (Exception exception)
                {
                    // Not connected until the provider's instance is set up; the next call tries again.
                    m_boolConnectedToWMI = false;
                    MessageBox.Show(exception.Message);
                }
            }
            else
            {
                // Already connected: nothing is re-created.
                boolReturn = true;
            }
            return boolReturn;
        }

 
        /// <summary>
        /// Returns the provider's ReturnValue. It returns 0 when the output lacks a non-null string
        /// array, or when the connection fails with prompting allowed. Without prompting, a failed
        /// connection throws. The dictionary is reset before connecting, so a failed call leaves it
        /// empty.
        /// </summary>
        public uint GetSecRMMProperties(bool boolPromptForLogin_in)
        {
            uint uint32Return = 0;

            m_OrderedDictionaryOfProperties = new SortedDictionary<string, string>();

            if (ConnectToSecRMMWMINamespace(boolPromptForLogin_in))
            {
                string stringMethodName = "GetProperties";
                // Provider methods are invoked on the class object, not on the stored instance.
                ManagementBaseObject managementBaseObjectInParameters = m_ManagementClass.GetMethodParameters(stringMethodName);
                ManagementBaseObject managementBaseObjectOutParameters;

                // Set up the input parameters
                managementBaseObjectInParameters["booleanReadFromDisk"] = false;

                // Set up to receive the results
                InvokeMethodOptions invokeMethodOptionsResults = new InvokeMethodOptions();

                // Execute the method and obtain the return values.
                managementBaseObjectOutParameters = m_ManagementClass.InvokeMethod(stringMethodName, managementBaseObjectInParameters, invokeMethodOptionsResults);
                
                // ReturnValue is read only when objectScriptingDictionary is present, is an array
                // and is non-null.
                if (managementBaseObjectOutParameters.Properties["objectScriptingDictionary"] != null)
                {
                    if (managementBaseObjectOutParameters.Properties["objectScriptingDictionary"].IsArray)
                    {
                        if (managementBaseObjectOutParameters.Properties["objectScriptingDictionary"].Value != null)
                        {
                            // The unbox to uint requires the provider to return an unsigned 32-bit
                            // value.
                            uint32Return = (uint)managementBaseObjectOutParameters.Properties["ReturnValue"].Value;
                            foreach (string stringKeyValuePair in (System.Array)managementBaseObjectOutParameters.Properties["objectScriptingDictionary"].Value)
                            {
                                // Each entry has the form name~value, and "~/~" is first folded
                                // into a single '~'. Entries that do not split into exactly two
                                // parts are skipped. Example: "LogWriteDetails~-1" gives name
                                // LogWriteDetails and value "-1", while "A~B~C" is dropped.
                                string[] stringSplitter = stringKeyValuePair.Replace("~/~", "~").Split(new char[] { '~' });
                                if (stringSplitter.Length == 2)
                                {
                                    string stringName = stringSplitter[0];
                                    string stringValue = stringSplitter[1];

                                    // Convert some settings value between -1 and "on"
                                    if ((stringName == "MonitorCDROMAndDVD")
                                      || (stringName == "BlockCDROMAndDVDWrites")
                                      || (stringName == "BlockProgramsOnDevice")
                                      || (stringName == "MonitorFloppyDrive")
                                      || (stringName == "LogWriteDetails")
                                      || (stringName == "LogSecurityEventsAsFailures")
                                      || (stringName == "FailWriteIfSourceFileUnknown")
                                      || (stringName == "PreApproveSafeCopy")
                                      || (stringName == "RequireSmartPhoneLogin")
                                      || (stringName == "AllowBitLockerOnly")
                                      || (stringName == "ScanDevice")
                                      || (stringName == "DebugSecRMM")
                                      || (stringName == "SlowComputer")
                                         )
                                    {
                                        // For these flags "-1" becomes "on", and any other value,
                                        // "0" included, becomes an empty string.
                                        if (stringValue == "-1")
                                        {
                                            stringValue = "on";
                                        }
                                        else
                                        {
                                            stringValue = "";
                                        }
                                    }

                                    // Add throws on a name that is already present, which aborts
                                    // the whole call.
                                    m_OrderedDictionaryOfProperties.Add(stringName, stringValue);
                                }
                            }
                        }
                    }
                }
                // Runs only after a successful connection and pads whatever was parsed.
                FillInMissingProperties();
            }
            else
            {
                if (!boolPromptForLogin_in)
                {
                    throw new System.Exception("Could not connect to WMI");
                }
            }
            return uint32Return;
        }

        /// <summary>
        /// Asks the provider for one property by name without prompting for login, and returns null
        /// when no connection can be made. The ReturnValue is cast to string, so it must be a
        /// string or null.
        /// </summary>
        public string GetSecRMMProperty(string stringPropertyName_in)
        {
            string stringReturn = null;

            if (ConnectToSecRMMWMINamespace(false))
            {
                string stringMethodName = "GetProperty";
                ManagementBaseObject managementBaseObjectInParameters = m_ManagementClass.GetMethodParameters(stringMethodName);
                ManagementBaseObject managementBaseObjectOutParameters;

                // Set up the input parameters
                managementBaseObjectInParameters["strPropertyName"] = stringPropertyName_in;

                // Set up to receive the results
                InvokeMethodOptions invokeMethodOptionsResults = new InvokeMethodOptions();

                // Execute the method and obtain the return values.
                managementBaseObjectOutParameters = m_ManagementClass.InvokeMethod(stringMethodName, managementBaseObjectInParameters, invokeMethodOptionsResults);

                stringReturn = (string)managementBaseObjectOutParameters.Properties["ReturnValue"].Value;
            }
            return stringReturn;
        }

        /// <summary>
        /// Adds an empty value for each expected setting the provider did not return, so consumers
        /// see a fixed key set. It also removes DebugSecRMM and SlowComputer when present, so
        /// neither appears in the result.
        /// </summary>
        private void FillInMissingProperties()
        {
            // Fill in properties that do not exist
            if (!m_OrderedDictionaryOfProperties.ContainsKey("MonitorCDROMAndDVD"))
            {
                m_OrderedDictionaryOfProperties.Add("MonitorCDROMAndDVD", "");
            }

            if (!m_OrderedDictionaryOfProperties.ContainsKey("BlockCDROMAndDVDWrites"))
            {
                m_OrderedDictionaryOfProperties.Add("BlockCDROMAndDVDWrites", "");
            }
            if (!m_OrderedDictionaryOfProperties.ContainsKey("BlockProgramsOnDevice"))
            {
                m_OrderedDictionaryOfProperties.Add("BlockProgramsOnDevice", "");
            }

            if (!m_OrderedDictionaryOfProperties.ContainsKey("MonitorFloppyDrive"))
            {
                m_OrderedDictionaryOfProperties.Add("MonitorFloppyDrive", "");
            }
            if (!m_OrderedDictionaryOfProperties.ContainsKey("LogWriteDetails"))
            {
                m_OrderedDictionaryOfProperties.Add("LogWriteDetails", "");
            }
            if (!m_OrderedDictionaryOfProperties.ContainsKey("LogSecurityEventsAsFailures"))
            {
                m_OrderedDictionaryOfProperties.Add("LogSecurityEventsAsFailures", "");
            }
            if (!m_OrderedDictionaryOfProperties.ContainsKey("AllowedUsers"))
            {
                m_OrderedDictionaryOfProperties.Add("AllowedUsers", "");
            }
            if (!m_OrderedDictionaryOfProperties.ContainsKey("AllowedPrograms"))
            {
                m_OrderedDictionaryOfProperties.Add("AllowedPrograms", "");
            }
            if (!m_OrderedDictionaryOfProperties.ContainsKey("AllowedSerialNumbers"))
            {
                m_OrderedDictionaryOfProperties.Add("AllowedSerialNumbers", "");
            }
            if (!m_OrderedDictionaryOfProperties.ContainsKey("AllowedDirectories"))
            {
                m_OrderedDictionaryOfProperties.Add("AllowedDirectories", "");
            }
            if (!m_OrderedDictionaryOfProperties.ContainsKey("AllowedFileExtensions"))
            {
                m_OrderedDictionaryOfProperties.Add("AllowedFileExtensions", "");
            }
            if (!m_OrderedDictionaryOfProperties.ContainsKey("FailWriteIfSourceFileUnknown"))
            {
                m_OrderedDictionaryOfProperties.Add("FailWriteIfSourceFileUnknown", "");
            }
            if (!m_OrderedDictionaryOfProperties.ContainsKey("SCCMConnection"))
            {
                m_OrderedDictionaryOfProperties.Add("SCCMConnection", "");
            }
            if (!m_OrderedDictionaryOfProperties.ContainsKey("SNMP"))
            {
                m_OrderedDictionaryOfProperties.Add("SNMP", "");
            }
            if (!m_OrderedDictionaryOfProperties.ContainsKey("PreApproveSafeCopy"))
            {
                m_OrderedDictionaryOfProperties.Add("PreApproveSafeCopy", "");
            }
            if (!m_OrderedDictionaryOfProperties.ContainsKey("RequireSmartPhoneLogin"))
            {
                m_OrderedDictionaryOfProperties.Add("RequireSmartPhoneLogin", "");
            }
            if (!m_OrderedDictionaryOfProperties.ContainsKey("AllowedInternalIds"))
            {
                m_OrderedDictionaryOfProperties.Add("AllowedInternalIds", "");
            }
            if (!m_OrderedDictionaryOfProperties.ContainsKey("AllowBitLockerOnly"))
            {
                m_OrderedDictionaryOfProperties.Add("AllowBitLockerOnly", "");
            }
            if (!m_OrderedDictionaryOfProperties.ContainsKey("ScanDevice"))
            {
                m_OrderedDictionaryOfProperties.Add("ScanDevice", "");
            }
            if (!m_OrderedDictionaryOfProperties.ContainsKey("EnableRMS"))
            {
                m_OrderedDictionaryOfProperties.Add("EnableRMS", "");
            }
            if (!m_OrderedDictionaryOfProperties.ContainsKey("DebugSecRMM"))
            {
            }
            else
            {
                m_OrderedDictionaryOfProperties.Remove("DebugSecRMM");
            }
            if (!m_OrderedDictionaryOfProperties.ContainsKey("SlowComputer"))
            {
            }
            else
            {
                m_OrderedDictionaryOfProperties.Remove("SlowComputer");
            }
        }

        /// <summary>
        /// Writes one setting through the provider's SetProperty. Prompting is allowed, so a failed
        /// connect can open the Login dialog. The result is the provider's ReturnValue, or 0 when
        /// no connection was made.
        /// </summary>
        public uint SetSecRMMProperty(string stringSecRMMPropertyName_in, string stringSecRMMPropertyValue_in)
        {
            uint uint32Return = 0;

            if (ConnectToSecRMMWMINamespace(true))
            {
                string stringMethodName = "SetProperty";

                ManagementBaseObject managementBaseObjectInParameters = m_ManagementClass.GetMethodParameters(stringMethodName);
                ManagementBaseObject managementBaseObjectOutParameters;

                // Set up the input parameters
                managementBaseObjectInParameters["strPropertyName"]= stringSecRMMPropertyName_in;
                managementBaseObjectInParameters["strPropertyValue"]=stringSecRMMPropertyValue_in;

                // The calling process's full command line is sent along with every change.
                managementBaseObjectInParameters["strAdditionalData"] = System.Environment.CommandLine;

                // Set up to receive the results
                InvokeMethodOptions invokeMethodOptionsResults = new InvokeMethodOptions();

                // Execute the method and obtain the return values.
                managementBaseObjectOutParameters = m_ManagementClass.InvokeMethod(stringMethodName, managementBaseObjectInParameters, invokeMethodOptionsResults);

                uint32Return = (uint)managementBaseObjectOutParameters.Properties["ReturnValue"].Value;

            }
            return uint32Return;
        }

        /// <summary>
        /// Sends the text to the provider's WriteToNTEventLog method without prompting for login.
        /// Nothing is sent when the connection fails, and the provider's output is not read.
        /// </summary>
        public string TestSNMPTrap(string stringTestSNMPTrapText_in)
        {
            string stringReturn = null;

            if (ConnectToSecRMMWMINamespace(false))
            {
                string stringMethodName = "WriteToNTEventLog";
                ManagementBaseObject managementBaseObjectInParameters = m_ManagementClass.GetMethodParameters(stringMethodName);

                // Set up the input parameters

                // Application log has to be selected since SNMP is configured to send traps on application log
                managementBaseObjectInParameters["uint32Log"] = "3";
                // Both numeric arguments are passed to the provider as strings.
                managementBaseObjectInParameters["uint32Type"] = "4";
                managementBaseObjectInParameters["strMessage"] = stringTestSNMPTrapText_in;

                // Set up to receive the results
                InvokeMethodOptions invokeMethodOptionsResults = new InvokeMethodOptions();

                // Execute the method.
                m_ManagementClass.InvokeMethod(stringMethodName, managementBaseObjectInParameters, invokeMethodOptionsResults);
            }
            return stringReturn;
        }

    }
}
