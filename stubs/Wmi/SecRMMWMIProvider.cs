// Stand-in for the endpoint agent's WMI provider class secRMMWMIProvider (namespace root\CIMV2\secRMM): its static
// methods GetProperties, GetProperty, SetProperty and WriteToNTEventLog over the property file (see Management.cs).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace System.Management
{
    internal static class SecRMMWMIProvider
    {
        internal static string PropertyFile
        {
            get
            {
                return Environment.GetEnvironmentVariable("SECRMM_WMI_PROPERTIES")
                    ?? Path.Combine(Path.GetDirectoryName(typeof(SecRMMWMIProvider).Assembly.Location), "secRMMWMIProvider.properties");
            }
        }

        internal static ManagementBaseObject GetMethodParameters(string methodName)
        {
            switch (methodName)
            {
                case "GetProperties": return new ManagementBaseObject("booleanReadFromDisk");
                case "GetProperty": return new ManagementBaseObject("strPropertyName", "booleanResolveVariables", "strUserSID");
                case "SetProperty": return new ManagementBaseObject("strPropertyName", "strPropertyValue", "strAdditionalData");
                case "WriteToNTEventLog": return new ManagementBaseObject("uint32Log", "uint32Type", "strMessage");
            }
            throw new ManagementException("Method not found ");
        }

        internal static ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters)
        {
            List<KeyValuePair<string, string>> listProperties = Read();
            switch (methodName)
            {
                case "GetProperties":
                    ManagementBaseObject outGetProperties = new ManagementBaseObject("objectScriptingDictionary", "ReturnValue");
                    outGetProperties["objectScriptingDictionary"] = listProperties.Select(x => x.Key + "~" + x.Value).ToArray();
                    outGetProperties["ReturnValue"] = (uint)listProperties.Count;
                    return outGetProperties;
                case "GetProperty":
                    ManagementBaseObject outGetProperty = new ManagementBaseObject("ReturnValue");
                    outGetProperty["ReturnValue"] = listProperties.Where(x => x.Key == (string)inParameters["strPropertyName"]).Select(x => x.Value).FirstOrDefault();
                    return outGetProperty;
                case "SetProperty":
                    // A null value removes the setting.
                    string stringName = (string)inParameters["strPropertyName"];
                    string stringValue = (string)inParameters["strPropertyValue"];
                    int intIndex = listProperties.FindIndex(x => x.Key == stringName);
                    if (intIndex >= 0) { listProperties.RemoveAt(intIndex); } else { intIndex = listProperties.Count; }
                    if (stringValue != null) { listProperties.Insert(intIndex, new KeyValuePair<string, string>(stringName, stringValue)); }
                    // A property file that cannot be written (e.g. held open by another program) is left as
                    // it is, and the method returns a failure status, as the provider does.
                    ManagementBaseObject outSetProperty = new ManagementBaseObject("ReturnValue");
                    try
                    {
                        using (FileStream stream = new FileStream(PropertyFile, FileMode.Open, FileAccess.Write, FileShare.Read))
                        using (StreamWriter writer = new StreamWriter(stream))
                        {
                            stream.SetLength(0);
                            foreach (KeyValuePair<string, string> property in listProperties) { writer.WriteLine(property.Key + "~" + property.Value.Replace("\n", "\n\t")); }
                        }
                        outSetProperty["ReturnValue"] = 0u;
                    }
                    catch (IOException exception) { outSetProperty["ReturnValue"] = (uint)exception.HResult; }
                    return outSetProperty;
                default:
                    // WriteToNTEventLog: log 3 is the Application log; the type is an EventLogEntryType value.
                    string stringLog = Convert.ToUInt32(inParameters["uint32Log"]) == 3 ? "Application" : "secRMM";
                    if (!EventLog.SourceExists("secRMMWMIProvider")) { EventLog.CreateEventSource("secRMMWMIProvider", stringLog); }
                    new EventLog(stringLog, ".", "secRMMWMIProvider").WriteEntry((string)inParameters["strMessage"], (EventLogEntryType)Convert.ToUInt32(inParameters["uint32Type"]));
                    ManagementBaseObject outWrite = new ManagementBaseObject("ReturnValue");
                    outWrite["ReturnValue"] = 0u;
                    return outWrite;
            }
        }

        private static List<KeyValuePair<string, string>> Read()
        {
            List<KeyValuePair<string, string>> listProperties = new List<KeyValuePair<string, string>>();
            foreach (string stringLine in File.ReadAllLines(PropertyFile))
            {
                if (stringLine.StartsWith("\t") && listProperties.Count > 0)
                {
                    KeyValuePair<string, string> last = listProperties[listProperties.Count - 1];
                    listProperties[listProperties.Count - 1] = new KeyValuePair<string, string>(last.Key, last.Value + "\n" + stringLine.Substring(1));
                }
                else if (stringLine.Contains("~"))
                {
                    int intTilde = stringLine.IndexOf('~');
                    listProperties.Add(new KeyValuePair<string, string>(stringLine.Substring(0, intTilde), stringLine.Substring(intTilde + 1)));
                }
            }
            return listProperties;
        }
    }
}
