/*
 * Queries a Log Analytics workspace for secRMM_CL records between two times and turns each
 * returned row into a secRMMParsing.secRMMEventGeneric in ListOfsecRMMEventGeneric. Callers pass
 * tenant, workspace, application id and secret plus the time range to the constructor, then call
 * GetSecRMMData. That call authenticates through secRMMAzureAuthentication.AzureAuthentication,
 * posts a Kusto query with a bearer token, deserializes the JSON reply twice and fills the list.
 * Failures are reported through stringErrorMessage and negative return codes, not through
 * exceptions. The nested data-contract classes mirror the reply twice: once as tables of named
 * rows, and once as tables of ordered string lists, which ParseRowData copies position by position
 * into the named fields. Test runs the connection check on a worker thread while a WPF wait cursor
 * is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.DirectoryServices;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.IO;
using Excel = Microsoft.Office.Interop.Excel;

namespace secRMMExcelWorkbook
{
    /// <summary>
    /// Provides ThisApplication Class consumption for Excel's RTD Macros
    /// </summary>
    public class secRMMAzureLog
    {
        public String stringTenantId
        {
            get { return m_stringTenantId; }
            set { m_stringTenantId = value; }
        }

        public String stringWorkspaceId
        {
            get { return m_stringWorkspaceId; }
            set { m_stringWorkspaceId = value; }
        }

        public String stringApplicationId
        {
            get { return m_stringApplicationId; }
            set { m_stringApplicationId = value; }
        }

        public String stringApplicationSecret
        {
            get { return m_stringApplicationSecret; }
            set { m_stringApplicationSecret = value; }
        }

        public DateTime DateTimeFrom
        {
            get { return m_DateTimeFrom; }
            set { m_DateTimeFrom = value; }
        }

        public DateTime DateTimeTo
        {
            get { return m_DateTimeTo; }
            set { m_DateTimeTo = value; }
        }

        /// <summary>
        /// Once true, CheckConnection never authenticates again for this object; it stays false
        /// after a failed attempt, so the next call retries.
        /// </summary>
        public bool m_boolConnected
        {
            get { return _boolConnected; }
            set { _boolConnected = value; }
        }

        /// <summary>
        /// Counts the Connect calls made by CheckConnection, whether they succeeded or not.
        /// </summary>
        public int m_intConnectionAttempts
        {
            get { return _intConnectionAttempts; }
            set { _intConnectionAttempts = value; }
        }

        /// <summary>
        /// Written by Connect on failure and by GetSecRMMDataHttp; GetSecRMMDataHttp clears it
        /// before each query, so it only describes the latest attempt.
        /// </summary>
        public String stringErrorMessage
        {
            get { return m_stringErrorMessage; }
            set { m_stringErrorMessage = value; }
        }
        /// <summary>
        /// The same list object is cleared and refilled on each successful GetSecRMMData, so a
        /// reference held by a caller sees the new contents.
        /// </summary>
        public List<secRMMParsing.secRMMEventGeneric> ListOfsecRMMEventGeneric
        {
            get { return m_ListOfsecRMMEventGeneric; }
            set { m_ListOfsecRMMEventGeneric = value; }
        }

        private String m_stringFunctionName = "LogAnalytics";      // used to determine which function is getting the login credentials (to save credentials across functions)
        /// <summary>
        /// Passed unchanged to the authentication call as its redirect URI.
        /// </summary>
        private String m_stringRedirectURI = "http://localhost";
        private String m_stringTenantId = null;
        private String m_stringWorkspaceId = null;
        private String m_stringApplicationId = null;
        private String m_stringApplicationSecret = null;
        private DateTime m_DateTimeFrom = DateTime.MinValue;
        private DateTime m_DateTimeTo = DateTime.MaxValue;
        private bool _boolConnected = false;
        private int _intConnectionAttempts = 0;
        private String m_stringErrorMessage = null;
        /// <summary>
        /// Raw reply text, kept because ParseRowData reads the same text a second time.
        /// </summary>
        private String m_stringJSONAzureLogAnalyticsData = null;

        /// <summary>
        /// Reset to null at the start of GetSecRMMData; it stays null when the query or its parsing
        /// fails, which GetSecRMMData reports as -2.
        /// </summary>
        private AzureLogAnalyticsData m_AzureLogAnalyticsData = null;
        /// <summary>
        /// Used as the row index inside ParseRowData and reset for each table, so afterwards it
        /// holds the row count of the last table only.
        /// </summary>
        public int m_intRecordsRetrievedCount = 0;
        private const String m_stringSecRMMAzureLogClassName = "secRMMAzureLog.";

        private List<secRMMParsing.secRMMEventGeneric> m_ListOfsecRMMEventGeneric = null;

        /// <summary>
        /// Version segment placed between the service root and /workspaces in the query URL.
        /// </summary>
        public const string m_stringAPIVersion = "v1";

        /// <summary>
        /// Custom-log table named at the head of the Kusto query.
        /// </summary>
        private const string m_stringLogName = "secRMM_CL";

        /// <summary>
        /// Constructor
        ///     used to pass in the Azure tenant, Log Analytics workspace, application id/secret and the time range
        ///         which are then used in subsequent call to GetSecRMMData
        ///         which place the data in ListOfsecRMMEventGeneric
        /// </summary>
        /// <param name="stringTenantId_in"></param>
        /// <param name="stringWorkspaceId_in"></param>
        /// <param name="stringApplicationId_in"></param>
        /// <param name="stringApplicationSecret_in"></param>
        /// <param name="DateTimeFrom_in"></param>
        /// <param name="DateTimeTo_in"></param>
        public secRMMAzureLog(String stringTenantId_in, String stringWorkspaceId_in, String stringApplicationId_in, String stringApplicationSecret_in,
                              DateTime DateTimeFrom_in, DateTime DateTimeTo_in)
        {
            // Nothing is validated here; the values are read only when Connect and
            // GetSecRMMDataHttp run.
            m_stringTenantId = stringTenantId_in;
            m_stringWorkspaceId = stringWorkspaceId_in;
            m_stringApplicationId = stringApplicationId_in;
            m_stringApplicationSecret = stringApplicationSecret_in;
            m_DateTimeFrom = DateTimeFrom_in;
            m_DateTimeTo = DateTimeTo_in;
        }

        /*
         * Connect
         *      get a token
         */
        private bool Connect()
        {
            bool l_boolReturnCode = false;

            String l_stringFunctionName = m_stringFunctionName;
            String l_stringRedirectURI = m_stringRedirectURI;

            String l_stringTenantId = m_stringTenantId;
            String l_stringClientId = m_stringApplicationId;
            String l_stringResourceURI = "N/A";
            String l_stringClientSecret = m_stringApplicationSecret;

            // Authenticates with the application id and secret; only a success flag comes back,
            // and GetSecRMMDataHttp later asks the same class for the token.
            l_boolReturnCode = secRMMAzureAuthentication.AzureAuthentication.RequestAccessUsingApplicationSecret(l_stringFunctionName, l_stringTenantId, l_stringClientId, l_stringResourceURI, l_stringClientSecret, l_stringRedirectURI);

            if (!l_boolReturnCode)
            {
                // The message starts with the class-name constant, followed by the authentication
                // class's own error text.
                m_stringErrorMessage = String.Format("{0}: Error occured when connecting: {1}",
                    m_stringSecRMMAzureLogClassName,
                    secRMMAzureAuthentication.AzureAuthentication.m_stringErrorMessage);
            }

            return l_boolReturnCode;
        }

        /*
         * CheckConnection
         *      used in Excel RTD Macro Calls Start via the ThisApplication Class
         */
        private bool CheckConnection()
        {
            // Connect is attempted only while not connected; each attempt, successful or not,
            // increments the attempt counter.
            if (m_boolConnected == false)
            {
                m_boolConnected = Connect();
                m_intConnectionAttempts++;
            }
            return m_boolConnected;
        }

        /*
         * GetSecRMMData
         *   called by Excel's RTD Macros:
         *      Calls CheckConnection (to make sure we are connected to the Azure Log Analytics Service)
         *      Calls GetSecRMMDataHttp
         */
        public int GetSecRMMData()
        {
            // Returns 0 when the list was rebuilt, -1 when authentication failed, and -2 when the
            // query or its parsing failed; stringErrorMessage holds the detail for both negative
            // codes.
            int l_intReturnCode = 0;

            // Cleared first so data left from an earlier call is never processed again after a
            // failed query.
            m_AzureLogAnalyticsData = null;

            CheckConnection();
            if (m_boolConnected)
            {
                GetSecRMMDataHttp();

                if (m_AzureLogAnalyticsData != null)
                {
                    // Runs outside any try block, so a date that Convert.ToDateTime rejects
                    // propagates to the caller of GetSecRMMData.
                    ProcessAzureLogAnalyticsData();
                }
                else
                {
                    l_intReturnCode = -2;
                }
            }
            else
            {
                l_intReturnCode = -1;
            }
            return l_intReturnCode;
        }

        /*
         * GetSecRMMDataHttp
         */
        public void GetSecRMMDataHttp()
        {
            // A token for the Log Analytics resource is fetched on every query rather than stored
            // in this object.
            String l_stringBearerToken = secRMMAzureAuthentication.AzureAuthentication.GetAccessToken(secRMMAzureAuthentication.AzureAuthentication.GetResourceLogAnalyticsURI());

            /*

                POST   https://api1.loganalytics.io/v1/workspaces/workspace-id/query

                Expect request to contain the following parameters:

                query - A dictionary containing the query definition including the Kusto query (see Body parameters).
                timespan - The timespan over which to query data. This is an ISO8601 time period value. This timespan is applied in addition to any that are specified in the query expression.

            */

            String l_stringAzureLogAnalyticsQuery = String.Format("{0}/{1}/workspaces/{2}/query",
                                                                    secRMMAzureAuthentication.AzureAuthentication.GetResourceLogAnalyticsURIV2(),
                                                                    m_stringAPIVersion,
                                                                    m_stringWorkspaceId);

            // Log Analytics times are UTC; the picked times are local.
            String l_stringFromDateTime = m_DateTimeFrom.ToUniversalTime().ToString("MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            // Both ends use month/day/four-digit-year and 24-hour time with the invariant culture,
            // so the text does not depend on the machine's regional settings.
            String l_stringToDateTime = m_DateTimeTo.ToUniversalTime().ToString("MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);

            // The braces are added outside String.Format because literal braces inside the format
            // string would be read as placeholders; the resulting body is {"query": "secRMM_CL |
            // where TimeGenerated between (datetime(from) .. datetime(to))"}.
            String l_stringQuery = @"""query"":  ""{0} | where TimeGenerated between (datetime({1}) .. datetime({2}))""";
            String l_stringJSONQuery = "{" + String.Format(l_stringQuery, m_stringLogName, l_stringFromDateTime, l_stringToDateTime) + "}";

            // Cleared here so the check after the send step only reacts to failures from this
            // call.
            m_stringErrorMessage = null;
            String l_stringResponse = string.Empty;

            HttpWebRequest l_HttpWebRequest = null;
            try
            {
                // This first step only sends the body; the reply is read in the second try block,
                // and only if sending raised no error.
                l_HttpWebRequest = (HttpWebRequest)WebRequest.Create(l_stringAzureLogAnalyticsQuery);
                l_HttpWebRequest.Method = "POST";
                l_HttpWebRequest.Headers.Add("Authorization", String.Format(System.Globalization.CultureInfo.InvariantCulture, "Bearer {0}", l_stringBearerToken));

                // ContentLength must equal the number of bytes written to the request stream, so
                // it is taken from this array.
                Byte[] l_ByteArrayJSONQuery = Encoding.ASCII.GetBytes(l_stringJSONQuery);

                l_HttpWebRequest.ContentType = "application/json";
                l_HttpWebRequest.ContentLength = l_ByteArrayJSONQuery.Length;

                using (Stream l_streamrequest = l_HttpWebRequest.GetRequestStream())
                {
                    l_streamrequest.Write(l_ByteArrayJSONQuery, 0, l_ByteArrayJSONQuery.Length);
                }
            }
            catch (WebException E)
            {
                // When the service answered with an error status, its response body becomes the
                // error message; otherwise the exception text is used.
                if (E.Response != null)
                {
                    using (Stream l_Stream = E.Response.GetResponseStream())
                    using (StreamReader l_StreamReader = new StreamReader(l_Stream))
                    {
                        m_stringErrorMessage = l_StreamReader.ReadToEnd();
                    }
                }
                else
                {
                    m_stringErrorMessage = E.Message;
                }
            }
            catch (Exception E)
            {
                m_stringErrorMessage = E.Message;
            }

            if (m_stringErrorMessage == null && l_HttpWebRequest != null)
            {
                try
                {
                    // GetResponse throws a WebException for an error status, which lands in the
                    // handler below.
                    HttpWebResponse response = (HttpWebResponse)l_HttpWebRequest.GetResponse();
                    using (StreamReader l_StreamReader = new StreamReader(response.GetResponseStream()))
                    {
                        m_stringJSONAzureLogAnalyticsData = l_StreamReader.ReadToEnd();

                        // The first deserialization gives the table structure and the row objects;
                        // their named fields are filled afterwards by ParseRowData.
                        MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(m_stringJSONAzureLogAnalyticsData));
                        DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(secRMMAzureLog.AzureLogAnalyticsData));
                        m_AzureLogAnalyticsData = (secRMMAzureLog.AzureLogAnalyticsData)jsonSerializer.ReadObject(ms);
                        ms.Close();

                        // Must follow the deserialization above, because it writes into
                        // m_AzureLogAnalyticsData using m_stringJSONAzureLogAnalyticsData.
                        ParseRowData();
                    }
                    response.Close();
                    response.Dispose();
                }
                catch (WebException E)
                {
                    if (E.Response != null)
                    {
                        using (Stream l_Stream = E.Response.GetResponseStream())
                        using (StreamReader l_StreamReader = new StreamReader(l_Stream))
                        {
                            m_stringErrorMessage = l_StreamReader.ReadToEnd();
                        }
                    }
                    else
                    {
                        m_stringErrorMessage = E.Message;
                    }
                }
                catch (Exception E)
                {
                    // Rows that could not be parsed are not passed on.
                    m_AzureLogAnalyticsData = null;
                    // This also catches failures from ParseRowData, such as a row with fewer
                    // values than it reads, which then surfaces as -2.
                    m_stringErrorMessage = E.Message;
                }
            }
        }

        /*
         * ParseRowData
         *     Used to parse out the Row data value pairs data out into
         *       within the rows member of the AzureLogAnalyticsData instance m_AzureLogAnalyticsData
         */

        private void ParseRowData()
        {
            // A reply with no "rows" key leaves the row objects as the first deserialization
            // produced them.
            int l_intPositionInRowsOfData = m_stringJSONAzureLogAnalyticsData.IndexOf("\"rows\":");
            if (l_intPositionInRowsOfData == -1) return;

            // Each row is a JSON array of column values; the JSON reader takes it apart, so a value may
            // hold commas, brackets, quotes or backslashes.
            AzureLogAnalyticsRowValuesData l_AzureLogAnalyticsRowValuesData;
            // The same text is read a second time under a contract in which each row is a list of
            // strings in column order.
            using (MemoryStream l_MemoryStream = new MemoryStream(Encoding.UTF8.GetBytes(m_stringJSONAzureLogAnalyticsData)))
            {
                l_AzureLogAnalyticsRowValuesData = (AzureLogAnalyticsRowValuesData)new DataContractJsonSerializer(typeof(AzureLogAnalyticsRowValuesData)).ReadObject(l_MemoryStream);
            }

            // Table i, row j of m_AzureLogAnalyticsData is paired with tables[i].rows[j] of the
            // value view, so both views must list tables and rows in the same order.
            int l_intTable = 0;
            foreach (var l_AzureLogAnalyticsTablesData in m_AzureLogAnalyticsData.tables)
            {
                m_intRecordsRetrievedCount = 0;
                foreach (var l_stringRowsData in l_AzureLogAnalyticsTablesData.rows)
                {
                    // An index past the end of the value view throws; GetSecRMMDataHttp catches it
                    // and discards the data.
                    String[] l_AstringrowData = l_AzureLogAnalyticsRowValuesData.tables[l_intTable].rows[m_intRecordsRetrievedCount].ToArray();
                    int l_introwDatacount = 0;

                    // Values are taken by position, not by column name: 7 standard columns, then
                    // 24 secRMM columns, then Type and _ResourceId, 33 in all. A shorter row
                    // throws, and any extra values are ignored.
                    l_stringRowsData.TenantId = l_AstringrowData[l_introwDatacount++];
                    l_stringRowsData.SourceSystem = l_AstringrowData[l_introwDatacount++];
                    l_stringRowsData.MG = l_AstringrowData[l_introwDatacount++];
                    l_stringRowsData.ManagementGroupName = l_AstringrowData[l_introwDatacount++];
                    l_stringRowsData.TimeGenerated = l_AstringrowData[l_introwDatacount++];
                    l_stringRowsData.Computer = l_AstringrowData[l_introwDatacount++];
                    l_stringRowsData.RawData = l_AstringrowData[l_introwDatacount++];

                    l_stringRowsData.Event_s = l_AstringrowData[l_introwDatacount++];
                    l_stringRowsData.Time_s = l_AstringrowData[l_introwDatacount++];
                    l_stringRowsData.User_s = l_AstringrowData[l_introwDatacount++];
                    l_stringRowsData.UserSID_s = l_AstringrowData[l_introwDatacount++];
                    l_stringRowsData.Drive_s = l_AstringrowData[l_introwDatacount++];
                    l_stringRowsData.Volume_s = l_AstringrowData[l_introwDatacount++];
                    l_stringRowsData.DeviceDescription_s = l_AstringrowData[l_introwDatacount++];
                    l_stringRowsData.SerialNumber_s = l_AstringrowData[l_introwDatacount++];
                    l_stringRowsData.Model_s = l_AstringrowData[l_introwDatacount++];
                    l_stringRowsData.InternalID_s = l_AstringrowData[l_introwDatacount++];
                    l_stringRowsData.TargetFile_s = l_AstringrowData[l_introwDatacount++];
                    l_stringRowsData.SourceFile_s = l_AstringrowData[l_introwDatacount++];
                    l_stringRowsData.SourceFileSize_s = l_AstringrowData[l_introwDatacount++];
                    l_stringRowsData.SourceFileLastWrite_s = l_AstringrowData[l_introwDatacount++];
                    l_stringRowsData.ProgramName_s = l_AstringrowData[l_introwDatacount++];
                    l_stringRowsData.ProgramPID_s = l_AstringrowData[l_introwDatacount++];
                    l_stringRowsData.Message = l_AstringrowData[l_introwDatacount++];
                    l_stringRowsData.PropertyName_s = l_AstringrowData[l_introwDatacount++];
                    l_stringRowsData.PropertyAction_s = l_AstringrowData[l_introwDatacount++];
                    l_stringRowsData.PropertyValue_s = l_AstringrowData[l_introwDatacount++];
                    l_stringRowsData.PreviousPropertyValue_s = l_AstringrowData[l_introwDatacount++];
                    l_stringRowsData.ConfigurationTarget_s = l_AstringrowData[l_introwDatacount++];
                    l_stringRowsData.PropertyOperationStatus_s = l_AstringrowData[l_introwDatacount++];
                    l_stringRowsData.AdditionalProgramInfo_s = l_AstringrowData[l_introwDatacount++];
                    l_stringRowsData.Type = l_AstringrowData[l_introwDatacount++];
                    l_stringRowsData._ResourceId = l_AstringrowData[l_introwDatacount++];

                    m_intRecordsRetrievedCount++;
                }
                l_intTable++;
            }
        }

        /*
         * ProcessAzureLogAnalyticsData
         */
        private void ProcessAzureLogAnalyticsData()
        {
            // The list object is created once and then reused, so callers holding it keep a valid
            // reference.
            if (m_ListOfsecRMMEventGeneric == null)
            {
                m_ListOfsecRMMEventGeneric = new List<secRMMParsing.secRMMEventGeneric>();
            }
            else
            {
                m_ListOfsecRMMEventGeneric.Clear();
            }

            foreach (var l_AzureLogAnalyticsTablesData in m_AzureLogAnalyticsData.tables)
            {
                foreach (var l_stringRowsData in l_AzureLogAnalyticsTablesData.rows)
                {
                    // Time_s is used unless it is exactly empty, in which case TimeGenerated is
                    // used; for example, a row with Time_s "" is dated by its TimeGenerated text.
                    DateTime l_DateTime = Convert.ToDateTime(l_stringRowsData.Time_s != "" ? l_stringRowsData.Time_s : l_stringRowsData.TimeGenerated, System.Globalization.CultureInfo.InvariantCulture);

                    // Computer and Message go both to the constructor and again into Fill.
                    secRMMParsing.secRMMEventGeneric l_secRMMEventGeneric = new secRMMParsing.secRMMEventGeneric(0, l_DateTime,
                        l_stringRowsData.Computer, l_stringRowsData.Message);

                    // Arguments are positional and must follow Fill's parameter order: the 24
                    // secRMM fields in column order, with Computer inserted third.
                    l_secRMMEventGeneric.Fill(

                        l_stringRowsData.Event_s,
                        l_stringRowsData.Time_s,
                        l_stringRowsData.Computer,
                        l_stringRowsData.User_s,
                        l_stringRowsData.UserSID_s,
                        l_stringRowsData.Drive_s,
                        l_stringRowsData.Volume_s,
                        l_stringRowsData.DeviceDescription_s,
                        l_stringRowsData.SerialNumber_s,
                        l_stringRowsData.Model_s,
                        l_stringRowsData.InternalID_s,
                        l_stringRowsData.TargetFile_s,
                        l_stringRowsData.SourceFile_s,
                        l_stringRowsData.SourceFileSize_s,
                        l_stringRowsData.SourceFileLastWrite_s,
                        l_stringRowsData.ProgramName_s,
                        l_stringRowsData.ProgramPID_s,
                        l_stringRowsData.Message,
                        l_stringRowsData.PropertyName_s,
                        l_stringRowsData.PropertyAction_s,
                        l_stringRowsData.PropertyValue_s,
                        l_stringRowsData.PreviousPropertyValue_s,
                        l_stringRowsData.ConfigurationTarget_s,
                        l_stringRowsData.PropertyOperationStatus_s,
                        l_stringRowsData.AdditionalProgramInfo_s
                        );

                    m_ListOfsecRMMEventGeneric.Add(l_secRMMEventGeneric);
                }
            }
        }

        /*
         * MouseWait
         */
        protected void MouseWait()
        {
            // Invoke waits until the WPF dispatcher has set the wait cursor; this needs
            // System.Windows.Application.Current to exist.
            Action l_Action = delegate
            {
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            };
            System.Windows.Application.Current.Dispatcher.Invoke(l_Action);
        }

        /*
         * MouseNormal
         */
        protected void MouseNormal()
        {
            Action l_Action = delegate
            {
                System.Windows.Input.Mouse.OverrideCursor = null;
            };
            // BeginInvoke only queues the reset, so this returns before the cursor is back to
            // normal.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(l_Action);
        }

        /// <summary>
        /// Runs the given check on a new thread and joins it, so the caller blocks until it
        /// finishes; the result comes back through the captured local.
        /// </summary>
        public bool TestInternal(Func<bool> CheckConnection_in)
        {
            bool l_boolReturnCode = false;
            try
            {
                MouseWait();
                System.Threading.Thread l_ThreadObject = 
                    new System.Threading.Thread(() => { l_boolReturnCode = CheckConnection_in(); } );
                l_ThreadObject.Start();
                l_ThreadObject.Join();
            }
            finally
            {
                MouseNormal();
            }
            return l_boolReturnCode;
        }
        public bool Test()
        {
            bool l_boolReturnCode = false;
            try
            {
                MouseWait();
                // The wait cursor is set here and again inside TestInternal, and both finally
                // blocks queue a reset.
                l_boolReturnCode = TestInternal(new Func<bool>(this.CheckConnection));
            }
            finally
            {
                MouseNormal();
            }
            return l_boolReturnCode;
        }

        /*
         * columns information
         */
        [DataContract]
        public class ColumnsData
        {
            /// <summary>
            /// Name and type of one reply column.
            /// </summary>
            [DataMember]
            public String name { get; set; }

            [DataMember]
            public String type { get; set; }
        };

        /// <summary>
        /// Named fields of one reply row; ParseRowData assigns them by position, and
        /// ProcessAzureLogAnalyticsData reads them.
        /// </summary>
        [DataContract]
        public class RowsData
        {
            [DataMember]
            public String TenantId { get; set; }
            [DataMember]
            public String SourceSystem { get; set; }
            [DataMember]
            public String MG { get; set; }
            [DataMember]
            public String ManagementGroupName { get; set; }
            [DataMember]
            public String TimeGenerated { get; set; }
            [DataMember]
            public String Computer { get; set; }
            [DataMember]
            public String RawData { get; set; }
            [DataMember]
            public String SerialNumber_g { get; set; }

            [DataMember]
            public String Event_s { get; set; }
            [DataMember]
            public String Time_s { get; set; }
            [DataMember]
            public String User_s { get; set; }
            [DataMember]
            public String UserSID_s { get; set; }
            [DataMember]
            public String Drive_s { get; set; }
            [DataMember]
            public String Volume_s { get; set; }
            [DataMember]
            public String DeviceDescription_s { get; set; }
            [DataMember]
            public String SerialNumber_s { get; set; }
            [DataMember]
            public String Model_s { get; set; }
            [DataMember]
            public String InternalID_s { get; set; }
            [DataMember]
            public String TargetFile_s { get; set; }
            [DataMember]
            public String SourceFile_s { get; set; }
            [DataMember]
            public String SourceFileSize_s { get; set; }
            [DataMember]
            public String SourceFileLastWrite_s { get; set; }
            [DataMember]
            public String ProgramName_s { get; set; }
            [DataMember]
            public String ProgramPID_s { get; set; }
            [DataMember]
            public String Message { get; set; }
            [DataMember]
            public String PropertyName_s { get; set; }
            [DataMember]
            public String PropertyAction_s { get; set; }
            [DataMember]
            public String PropertyValue_s { get; set; }
            [DataMember]
            public String PreviousPropertyValue_s { get; set; }
            [DataMember]
            public String ConfigurationTarget_s { get; set; }
            [DataMember]
            public String PropertyOperationStatus_s { get; set; }
            [DataMember]
            public String AdditionalProgramInfo_s { get; set; }
            [DataMember]
            public String Type { get; set; }
            [DataMember]
            public String _ResourceId { get; set; }
        };

        [DataContract]
        public class AzureLogAnalyticsTablesData
        {
            [DataMember]
            public String name { get; set; }

            [DataMember]
            public List<ColumnsData> columns = null;

            /// <summary>
            /// The number of entries here sets how many rows ParseRowData and
            /// ProcessAzureLogAnalyticsData walk in each table.
            /// </summary>
            [DataMember]
            public List<RowsData> rows = null;
        };

        [DataContract]
        public class AzureLogAnalyticsData
        {
            /// <summary>
            /// Top-level reply member: one entry per result table.
            /// </summary>
            [DataMember]
            public List<AzureLogAnalyticsTablesData> tables = null;
        };

        /*
         * the same tables with each row's column values in order (read by ParseRowData)
         */
        [DataContract]
        public class AzureLogAnalyticsRowValuesData
        {
            [DataMember]
            public List<AzureLogAnalyticsTableRowValuesData> tables = null;
        };

        [DataContract]
        public class AzureLogAnalyticsTableRowValuesData
        {
            /// <summary>
            /// One inner list per row, holding that row's column values in column order.
            /// </summary>
            [DataMember]
            public List<List<String>> rows = null;
        };
    }
}
