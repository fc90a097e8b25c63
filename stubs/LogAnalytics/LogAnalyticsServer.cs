// Stand-in for the Azure Log Analytics query service (POST /v1/workspaces/{id}/query, v1 "tables/columns/rows"
// JSON), which can't be reached here. It serves the rows of the secRMM_CL table from a tab-separated file (first
// line: column names, TimeGenerated an ISO UTC time) on a loopback address, answering only the query form
// "<table> | where TimeGenerated between (datetime(a) .. datetime(b))" with the rows whose time lies in [a, b].
// Usage: mono LogAnalytics.exe [port] [data file]   (defaults 8787 and secRMM_CL.tsv next to the exe)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace LogAnalyticsStandIn
{
    public class LogAnalyticsServer
    {
        const string TableName = "secRMM_CL";
        static readonly Regex s_regexPath = new Regex(@"^/v1/workspaces/([^/]+)/query$");
        static readonly Regex s_regexQuery = new Regex(@"""query""\s*:\s*""\s*(\w+)\s*\|\s*where\s+TimeGenerated\s+between\s*\(\s*datetime\(([^)]*)\)\s*\.\.\s*datetime\(([^)]*)\)\s*\)\s*""");

        readonly HttpListener m_HttpListener = new HttpListener();
        readonly string m_stringDataFile;

        public LogAnalyticsServer(int intPort, string stringDataFile)
        {
            m_stringDataFile = stringDataFile;
            Address = "http://127.0.0.1:" + intPort;
            m_HttpListener.Prefixes.Add(Address + "/");
        }

        public string Address { get; private set; }

        public void Start()
        {
            m_HttpListener.Start();
            m_HttpListener.BeginGetContext(OnRequest, null);
        }

        public void Stop()
        {
            m_HttpListener.Close();
        }

        void OnRequest(IAsyncResult asyncResult)
        {
            HttpListenerContext l_HttpListenerContext;
            try
            {
                l_HttpListenerContext = m_HttpListener.EndGetContext(asyncResult);
                m_HttpListener.BeginGetContext(OnRequest, null);
            }
            catch (Exception) { return; }   // stopped

            int l_intStatus = 200;
            string l_stringBody;
            try
            {
                l_stringBody = Answer(l_HttpListenerContext.Request, out l_intStatus);
            }
            catch (Exception e)
            {
                l_intStatus = 500;
                l_stringBody = Error("InternalServerError", e.Message);
            }
            byte[] l_Bytes = Encoding.UTF8.GetBytes(l_stringBody);
            HttpListenerResponse l_HttpListenerResponse = l_HttpListenerContext.Response;
            l_HttpListenerResponse.StatusCode = l_intStatus;
            l_HttpListenerResponse.ContentType = "application/json; charset=utf-8";
            l_HttpListenerResponse.ContentLength64 = l_Bytes.Length;
            l_HttpListenerResponse.OutputStream.Write(l_Bytes, 0, l_Bytes.Length);
            l_HttpListenerResponse.Close();
        }

        string Answer(HttpListenerRequest request, out int intStatus)
        {
            intStatus = 404;
            if (request.HttpMethod != "POST" || !s_regexPath.IsMatch(request.Url.AbsolutePath))
                return Error("PathNotFoundError", "The requested path does not exist");

            string l_stringAuthorization = request.Headers["Authorization"];
            intStatus = 401;
            if (l_stringAuthorization == null || !l_stringAuthorization.StartsWith("Bearer ") || l_stringAuthorization.Trim().Length == "Bearer".Length)
                return Error("AuthorizationRequiredError", "Valid authentication was not provided");

            string l_stringRequest;
            using (StreamReader l_StreamReader = new StreamReader(request.InputStream, Encoding.UTF8))
                l_stringRequest = l_StreamReader.ReadToEnd();

            intStatus = 400;
            Match l_Match = s_regexQuery.Match(l_stringRequest);
            DateTime l_DateTimeFrom, l_DateTimeTo;
            if (!l_Match.Success)
                return Error("BadArgumentError", "The request had some invalid properties (only '<table> | where TimeGenerated between (datetime(..) .. datetime(..))' is understood here)");
            if (l_Match.Groups[1].Value != TableName)
                return Error("SemanticError", "'" + l_Match.Groups[1].Value + "': failed to resolve table or column expression");
            if (!ParseTime(l_Match.Groups[2].Value, out l_DateTimeFrom) || !ParseTime(l_Match.Groups[3].Value, out l_DateTimeTo))
                return Error("SyntaxError", "A recognition error occurred in the query: datetime literal");

            string[] l_AstringLines = File.ReadAllLines(m_stringDataFile).Where(l => l.Trim().Length > 0).ToArray();
            string[] l_AstringColumns = l_AstringLines[0].Split('\t');
            int l_intTimeColumn = Array.IndexOf(l_AstringColumns, "TimeGenerated");

            StringBuilder l_StringBuilder = new StringBuilder("{\"tables\":[{\"name\":\"PrimaryResult\",\"columns\":[");
            l_StringBuilder.Append(string.Join(",", l_AstringColumns.Select(c => "{\"name\":" + Quote(c) + ",\"type\":\"" + (c == "TimeGenerated" ? "datetime" : "string") + "\"}")));
            l_StringBuilder.Append("],\"rows\":[");
            List<string> l_ListRows = new List<string>();
            foreach (string l_stringLine in l_AstringLines.Skip(1))
            {
                string[] l_AstringValues = l_stringLine.Split('\t');
                DateTime l_DateTime;
                if (ParseTime(l_AstringValues[l_intTimeColumn], out l_DateTime) && l_DateTime >= l_DateTimeFrom && l_DateTime <= l_DateTimeTo)
                    l_ListRows.Add("[" + string.Join(",", l_AstringColumns.Select((c, i) => Quote(i < l_AstringValues.Length ? l_AstringValues[i] : ""))) + "]");
            }
            l_StringBuilder.Append(string.Join(",", l_ListRows)).Append("]}]}");
            intStatus = 200;
            return l_StringBuilder.ToString();
        }

        // KQL datetime literals and TimeGenerated are UTC.
        static bool ParseTime(string stringTime, out DateTime DateTimeValue)
        {
            return DateTime.TryParse(stringTime.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out DateTimeValue);
        }

        static string Error(string stringCode, string stringMessage)
        {
            return "{\"error\":{\"message\":" + Quote(stringMessage) + ",\"code\":" + Quote(stringCode) + "}}";
        }

        static string Quote(string stringValue)
        {
            return "\"" + stringValue.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        static void Main(string[] args)
        {
            int l_intPort = args.Length > 0 ? int.Parse(args[0]) : 8787;
            string l_stringDataFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "secRMM_CL.tsv");
            LogAnalyticsServer l_LogAnalyticsServer = new LogAnalyticsServer(l_intPort, l_stringDataFile);
            l_LogAnalyticsServer.Start();
            Console.WriteLine("Log Analytics stand-in on {0} serving {1}; press Enter to stop.", l_LogAnalyticsServer.Address, l_stringDataFile);
            if (Console.ReadLine() == null) System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);   // no console: run until killed
            l_LogAnalyticsServer.Stop();
        }
    }
}
