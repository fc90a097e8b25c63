// Stand-in for System.Management (WMI), only the members the workbook calls. It serves this computer only:
// root\cimv2 with Win32_NTLogEvent over Mono's EventLog store (MONO_EVENTLOG_TYPE=local:<folder>), and the agent's
// provider class secRMMWMIProvider in root\CIMV2\secRMM over a plain property file (name~value lines; a line
// starting with a tab continues the value above on a new line). The file is secRMMWMIProvider.properties beside
// this assembly, or the file named by SECRMM_WMI_PROPERTIES; without it the namespace root\CIMV2\secRMM is missing.
// Any other computer cannot be reached.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace System.Management
{
    public enum AuthenticationLevel { Default = 0 }
    public enum ImpersonationLevel { Default = 0, Impersonate = 3 }

    public class ManagementException : Exception
    {
        public ManagementException(string message) : base(message) { }
    }

    public class ConnectionOptions
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public AuthenticationLevel Authentication { get; set; }
        public ImpersonationLevel Impersonation { get; set; }
        public bool EnablePrivileges { get; set; }
    }

    public class ObjectGetOptions { }
    public class PutOptions { }
    public class InvokeMethodOptions { }

    public class ManagementPath
    {
        public string Path;
        public ManagementPath(string path) { Path = path; }
    }

    public class ObjectQuery
    {
        public string QueryString;
        public ObjectQuery(string query) { QueryString = query; }
    }

    public class ManagementScope
    {
        private string m_stringPath;
        private ConnectionOptions m_ConnectionOptions;

        public ManagementScope(string path, ConnectionOptions options)
        {
            m_stringPath = path;
            m_ConnectionOptions = options ?? new ConnectionOptions();
        }

        public ConnectionOptions Options { get { return m_ConnectionOptions; } }

        // The namespace part of \\server\namespace, after checking that the server is this computer
        // and the namespace exists.
        internal string NamespaceName
        {
            get
            {
                Match match = Regex.Match(m_stringPath, @"^\\\\([^\\]+)\\(.+)$");
                string stringServer = match.Groups[1].Value;
                if (!match.Success || !(stringServer == "." || string.Equals(stringServer, "localhost", StringComparison.OrdinalIgnoreCase) ||
                                        string.Equals(stringServer, Environment.MachineName, StringComparison.OrdinalIgnoreCase)))
                {
                    throw new COMException("The RPC server is unavailable. (Exception from HRESULT: 0x800706BA)", unchecked((int)0x800706BA));
                }
                string stringNamespace = match.Groups[2].Value.ToLowerInvariant();
                if (stringNamespace == @"root\cimv2" || (stringNamespace == @"root\cimv2\secrmm" && File.Exists(SecRMMWMIProvider.PropertyFile)))
                {
                    return stringNamespace;
                }
                throw new ManagementException("Invalid namespace ");
            }
        }

        public void Connect()
        {
            // Only the path is checked. The options, Username and Password included, are never
            // used, whereas System.Management rejects user credentials on a local connection.
            string stringNamespace = NamespaceName;
        }
    }

    public class PropertyData
    {
        public string Name;
        public object Value { get; set; }
        public bool IsArray { get { return Value is Array; } }
    }

    public class PropertyDataCollection : IEnumerable
    {
        private Dictionary<string, PropertyData> m_Dictionary = new Dictionary<string, PropertyData>(StringComparer.OrdinalIgnoreCase);

        internal PropertyDataCollection(IEnumerable<string> names)
        {
            foreach (string name in names) { m_Dictionary[name] = new PropertyData { Name = name }; }
        }

        public PropertyData this[string name]
        {
            get
            {
                PropertyData propertyData;
                if (!m_Dictionary.TryGetValue(name, out propertyData)) { throw new ManagementException("Not found "); }
                return propertyData;
            }
        }

        public IEnumerator GetEnumerator() { return m_Dictionary.Values.GetEnumerator(); }
    }

    public class ManagementBaseObject
    {
        private PropertyDataCollection m_Properties;

        // Made by the other stand-ins (e.g. query results) with the property names the object has.
        public ManagementBaseObject(params string[] names) { m_Properties = new PropertyDataCollection(names); }

        public PropertyDataCollection Properties { get { return m_Properties; } }

        public object this[string name]
        {
            get { return m_Properties[name].Value; }
            set { m_Properties[name].Value = value; }
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        public ManagementObject(params string[] names) : base(names) { }

        /// <summary>
        /// Writes nothing and never fails; in System.Management, Put stores the instance in WMI.
        /// </summary>
        public void Put(PutOptions options) { }
    }

    public class ManagementClass : ManagementObject
    {
        private ManagementScope m_ManagementScope;
        private ManagementPath m_ManagementPath;

        public ManagementClass(ManagementScope scope, ManagementPath path, ObjectGetOptions options)
        {
            m_ManagementScope = scope;
            m_ManagementPath = path;
        }

        public void Get()
        {
            if (m_ManagementScope.NamespaceName != @"root\cimv2\secrmm" || m_ManagementPath.Path != "secRMMWMIProvider")
            {
                throw new ManagementException("Not found ");
            }
        }

        public ManagementObject CreateInstance()
        {
            Get();
            // The instance has no properties at all, so reading or setting any name on it throws
            // Not found. System.Management returns an instance carrying the class's properties.
            return new ManagementObject();
        }

        public ManagementBaseObject GetMethodParameters(string methodName)
        {
            Get();
            return SecRMMWMIProvider.GetMethodParameters(methodName);
        }

        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options)
        {
            Get();
            return SecRMMWMIProvider.InvokeMethod(methodName, inParameters);
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private List<ManagementObject> m_List;
        internal ManagementObjectCollection(List<ManagementObject> list) { m_List = list; }
        public IEnumerator GetEnumerator() { return m_List.GetEnumerator(); }
    }

    public class ManagementObjectSearcher
    {
        private ManagementScope m_ManagementScope;
        private ObjectQuery m_ObjectQuery;

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            m_ManagementScope = scope;
            m_ObjectQuery = query;
        }

        // Only Win32_NTLogEvent by Logfile, optionally with a TimeWritten range (DMTF strings, both ends inclusive).
        public ManagementObjectCollection Get()
        {
            string stringNamespace = m_ManagementScope.NamespaceName;
            Match match = Regex.Match(m_ObjectQuery.QueryString, @"^SELECT \* FROM Win32_NTLogEvent WHERE \(?Logfile = '([^']*)'\)?" +
                                      @"(?: AND \(TimeWritten >= '([^']*)'\) AND \(TimeWritten <= '([^']*)'\))?$", RegexOptions.IgnoreCase);
            if (stringNamespace != @"root\cimv2" || !match.Success)
            {
                throw new ManagementException("Invalid query ");
            }
            List<ManagementObject> list = new List<ManagementObject>();
            string stringLog = match.Groups[1].Value;
            if (EventLog.Exists(stringLog))
            {
                foreach (EventLogEntry entry in new EventLog(stringLog).Entries)
                {
                    if (match.Groups[2].Success && (entry.TimeWritten < ManagementDateTimeConverter.ToDateTime(match.Groups[2].Value) ||
                                                    entry.TimeWritten > ManagementDateTimeConverter.ToDateTime(match.Groups[3].Value)))
                    {
                        continue;
                    }
                    // Only these six of Win32_NTLogEvent's properties exist here. Reading another
                    // one, such as SourceName, throws Not found.
                    ManagementObject managementObject = new ManagementObject("Logfile", "EventCode", "TimeGenerated", "TimeWritten", "ComputerName", "Message");
                    managementObject["Logfile"] = stringLog;
                    managementObject["EventCode"] = (ushort)(entry.InstanceId & 0xFFFF);
                    managementObject["TimeGenerated"] = ManagementDateTimeConverter.ToDmtfDateTime(entry.TimeGenerated);
                    managementObject["TimeWritten"] = ManagementDateTimeConverter.ToDmtfDateTime(entry.TimeWritten);
                    managementObject["ComputerName"] = entry.MachineName;
                    managementObject["Message"] = entry.Message;
                    list.Add(managementObject);
                }
            }
            return new ManagementObjectCollection(list);
        }
    }

    public static class ManagementDateTimeConverter
    {
        // yyyyMMddHHmmss.ffffff followed by the offset from UTC in minutes, e.g. 20240131235959.000000+060.
        public static string ToDmtfDateTime(DateTime date)
        {
            DateTime dateTimeLocal = date.Kind == DateTimeKind.Utc ? date.ToLocalTime() : date;
            int intOffset = (int)TimeZone.CurrentTimeZone.GetUtcOffset(dateTimeLocal).TotalMinutes;
            return dateTimeLocal.ToString("yyyyMMddHHmmss.ffffff", CultureInfo.InvariantCulture) + (intOffset < 0 ? "-" : "+") + Math.Abs(intOffset).ToString("000");
        }

        public static DateTime ToDateTime(string dmtfDate)
        {
            DateTime dateTime = DateTime.ParseExact(dmtfDate.Substring(0, 21), "yyyyMMddHHmmss.ffffff", CultureInfo.InvariantCulture);
            int intOffset = int.Parse(dmtfDate.Substring(21), CultureInfo.InvariantCulture);
            return DateTime.SpecifyKind(dateTime.AddMinutes(-intOffset), DateTimeKind.Utc).ToLocalTime();
        }
    }
}
