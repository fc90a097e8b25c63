// Stand-in for the configuration-manager admin-console SDK's WQL engine (namespace
// Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine): connects to this machine only and answers the
// status-message query from a plain data file, ConfigMgr.txt beside this assembly or the file named by CONFIGMGR_DATA:
//   user=<user name>            (the user and password Connect(server, user, password) accepts)
//   password=<password>
//   <RecordID>|<MessageID>|<Component>|<Time, UTC, yyyy-MM-dd HH:mm:ss>|<MachineName>|<insertion string 0>|<insertion string 1>|...
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Management;
using System.Net;
using System.Text.RegularExpressions;

namespace Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine
{
    public class WqlConnectionManager : IDisposable
    {
        private WqlQueryProcessor m_QueryProcessor = null;

        public WqlConnectionManager(SmsNamedValuesDictionary namedValues_in)
        {
        }

        public WqlQueryProcessor QueryProcessor { get { return m_QueryProcessor; } }

        public void Dispose() { m_QueryProcessor = null; }

        /// <summary>Connects as the current user; only this machine can be reached.</summary>
        public void Connect(string stringServer_in)
        {
            if (!IsThisMachine(stringServer_in))
            {
                throw new SmsException("The SMS Provider on " + stringServer_in + " cannot be reached.");
            }
            // No provider is contacted here: queries run over the data file's lines, and a missing
            // file gives no lines, so every valid query then returns no rows.
            m_QueryProcessor = new WqlQueryProcessor(ReadDataFile());
        }

        /// <summary>Connects with a user and password, which must match the data file's.</summary>
        public void Connect(string stringServer_in, string stringUserName_in, string stringPassword_in)
        {
            if (!IsThisMachine(stringServer_in))
            {
                throw new SmsException("The SMS Provider on " + stringServer_in + " cannot be reached.");
            }
            string[] stringLines = ReadDataFile();
            // Credentials are checked only against the data file's user= and password= lines, each
            // matched on its own, not by any Windows sign-in.
            if (!Array.Exists(stringLines, s => s == "user=" + stringUserName_in) || !Array.Exists(stringLines, s => s == "password=" + stringPassword_in))
            {
                throw new UnauthorizedAccessException("Access is denied for " + stringUserName_in + ".");
            }
            m_QueryProcessor = new WqlQueryProcessor(stringLines);
        }

        private static bool IsThisMachine(string stringServer_in)
        {
            string stringServer = stringServer_in.ToUpper();
            return stringServer == Dns.GetHostName().ToUpper() || stringServer == "LOCALHOST" || stringServer == "127.0.0.1" || stringServer == ".";
        }

        private static string[] ReadDataFile()
        {
            string stringPath = Environment.GetEnvironmentVariable("CONFIGMGR_DATA") ?? Path.Combine(Path.GetDirectoryName(typeof(WqlConnectionManager).Assembly.Location), "ConfigMgr.txt");
            return File.Exists(stringPath) ? File.ReadAllLines(stringPath) : new string[0];
        }
    }

    public class WqlQueryProcessor
    {
        private string[] m_stringDataLines;

        internal WqlQueryProcessor(string[] stringDataLines_in)
        {
            m_stringDataLines = stringDataLines_in;
        }

        /// <summary>
        /// Runs the status-message join: one row per insertion string of each message of the query's component
        /// (b.Component = "..."), inside the query's time range (b.Time &gt;= '...' / b.Time &lt;= '...') when it has one.
        /// </summary>
        public IResultObject ExecuteQuery(string stringQuery_in)
        {
            Match matchComponent = Regex.Match(stringQuery_in, "b\\.Component\\s*=\\s*\"([^\"]*)\"", RegexOptions.IgnoreCase);
            // The real engine hands WQL to the provider; this stub reads only a FROM
            // SMS_StatusMessage b query with a b.Component = "..." test and throws SmsException
            // for anything else.
            if (!Regex.IsMatch(stringQuery_in, "FROM\\s+SMS_StatusMessage\\s+b\\s", RegexOptions.IgnoreCase) || !matchComponent.Success)
            {
                throw new SmsException("Invalid query: " + stringQuery_in);
            }
            DateTime DateTimeFrom = QueryTime(stringQuery_in, ">=", DateTime.MinValue);
            DateTime DateTimeTo = QueryTime(stringQuery_in, "<=", DateTime.MaxValue);

            List<IResultObject> listRows = new List<IResultObject>();
            foreach (string stringLine in m_stringDataLines)
            {
                string[] stringFields = stringLine.Split('|');
                if (stringFields.Length < 6)
                {
                    continue;
                }
                DateTime DateTimeMessage = DateTime.ParseExact(stringFields[3], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                if (stringFields[2] != matchComponent.Groups[1].Value || DateTimeMessage < DateTimeFrom || DateTimeMessage > DateTimeTo)
                {
                    continue;
                }
                for (int intIndex = 5; intIndex < stringFields.Length; intIndex++)
                {
                    Dictionary<string, object> dictionaryB = new Dictionary<string, object>();
                    dictionaryB["MessageID"] = uint.Parse(stringFields[1]);
                    dictionaryB["Time"] = DateTimeMessage.ToString("yyyyMMddHHmmss.ffffff", CultureInfo.InvariantCulture) + "+000";
                    dictionaryB["MachineName"] = stringFields[4];
                    Dictionary<string, object> dictionaryC = new Dictionary<string, object>();
                    dictionaryC["RecordID"] = ulong.Parse(stringFields[0]);
                    dictionaryC["insstrvalue"] = stringFields[intIndex];
                    dictionaryC["InsStrIndex"] = (uint)(intIndex - 5);
                    Dictionary<string, IResultObject> dictionaryRow = new Dictionary<string, IResultObject>();
                    dictionaryRow["b"] = new ResultObject(CreateObject(dictionaryB), null);
                    dictionaryRow["c"] = new ResultObject(CreateObject(dictionaryC), null);
                    listRows.Add(new ResultObject(dictionaryRow, null));
                }
            }
            return new ResultObject(null, listRows);
        }

        private static DateTime QueryTime(string stringQuery_in, string stringOperator_in, DateTime DateTimeDefault_in)
        {
            Match match = Regex.Match(stringQuery_in, "b\\.Time\\s*" + stringOperator_in + "\\s*'([^']*)'", RegexOptions.IgnoreCase);
            return match.Success ? DateTime.ParseExact(match.Groups[1].Value, "yyyy-MM-dd HH:mm:ss:fff", CultureInfo.InvariantCulture) : DateTimeDefault_in;
        }

        private static ManagementBaseObject CreateObject(Dictionary<string, object> dictionaryProperties_in)
        {
            ManagementBaseObject managementBaseObject = new ManagementBaseObject(new List<string>(dictionaryProperties_in.Keys).ToArray());
            foreach (KeyValuePair<string, object> Item in dictionaryProperties_in)
            {
                managementBaseObject[Item.Key] = Item.Value;
            }
            return managementBaseObject;
        }
    }

    /// <summary>A result set (rows), a row (classes by alias) or one class's object.</summary>
    internal class ResultObject : IResultObject
    {
        private object m_objectValue;
        private List<IResultObject> m_listRows;

        internal ResultObject(object objectValue_in, List<IResultObject> listRows_in)
        {
            m_objectValue = objectValue_in;
            m_listRows = listRows_in ?? new List<IResultObject>();
        }

        public IResultObject this[string stringAlias_in] { get { return ((Dictionary<string, IResultObject>)m_objectValue)[stringAlias_in]; } }

        public object ObjectValue { get { return m_objectValue; } }

        public IEnumerator GetEnumerator() { return m_listRows.GetEnumerator(); }

        public void Dispose() { }
    }
}
