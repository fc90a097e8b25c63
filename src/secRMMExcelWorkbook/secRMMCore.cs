using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.Windows.Forms;
using System.Threading;
using System.Collections;
using System.Reflection;
using System.IO;
using System.Management;
using CryptographyDll;
using secRMMParsing;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using System.Globalization;
using System.Net;


namespace secRMMExcelWorkbook
{
    public class secRMMCore
    {
        // Properties.
        public string stringCurrentSecRMMDataSourceComputerName   // Computer name.
        {
            get
            {
                return m_stringCurrentSecRMMDataSourceComputerName;
            }

            set
            {
                m_stringCurrentSecRMMDataSourceComputerName = value;
            }
        }

        public string stringCurrentSecRMMDataSourceComputerUserId   // UserId used to connect to the Computer.
        {
            get
            {
                return m_stringCurrentSecRMMDataSourceComputerUserId;
            }

            set
            {
                m_stringCurrentSecRMMDataSourceComputerUserId = value;
            }
        }

        public string stringCurrentSecRMMDataSourceComputerPassword   // Password used to connect to the Computer.
        {
            get
            {
                return m_stringCurrentSecRMMDataSourceComputerPassword;
            }

            set
            {
                m_stringCurrentSecRMMDataSourceComputerPassword = value;
            }
        }

        public string stringEventLogName   // What event log file to read.
        {
            get
            {
                return m_stringEventLogName;
            }

            set
            {
                m_stringEventLogName = value;
            }
        }

        public string stringChartName   // Name of chart: RemovableMediaDashboardChart.  null for no chart.
        {
            get
            {
                return m_stringChartName;
            }

            set
            {
                m_stringChartName = value;
            }
        }

        public SortedList SortedListArchiveFiles   // List of Archive Files, sorted.
        {
            get
            {
                return m_SortedListArchiveFiles;
            }

            set
            {
                m_SortedListArchiveFiles = value;
            }
        }


        public string stringExceptionMessage  // Exception messages returned here.
        {
            get
            {
                return m_stringExceptionMessage;
            }
        }


        // Fields.
        public secRMMEventLogWatcher m_secRMMEventLogWatcher = null;  // Reference to secRMMEventLogWatcher object

        /// <summary>
        /// Both this value and "." are treated as the local machine wherever the computer name is
        /// checked.
        /// </summary>
        public const string m_stringLocalComputerName = "localhost";
        private secRMMExcelSheet m_secRMMExcelSheet;
        private secRMMDdeClient m_secRMMDdeClient = null;   // C# DDE client/server
        private string m_stringCurrentSecRMMDataSourceComputerName = m_stringLocalComputerName;
        private string m_stringCurrentSecRMMDataSourceComputerUserId = "";
        private string m_stringCurrentSecRMMDataSourceComputerPassword = "";
        private string m_stringExceptionMessage;
        private string m_stringEventLogName = "";
        private string m_stringChartName = null;   // Name of chart: RemovableMediaDashboardChart.  null for no chart.
        /// <summary>
        /// When this list is non-null, the 4.0 read path processes these archive files instead of
        /// the named log.
        /// </summary>
        private SortedList m_SortedListArchiveFiles = null;   // List of Archive Files, sorted. null for no Archive Files
        public string m_stringAPIUsed = "";


        /// <summary>
        /// The default log is "secRMM" on the local computer with no credentials, and no archive
        /// files or chart are set.
        /// </summary>
        public secRMMCore(secRMMExcelSheet secRMMExcelSheet_in)
        {
            // Hold reference to this secRMMCore object.
            m_secRMMExcelSheet = secRMMExcelSheet_in;

            // Name of secRMM event log.
            stringEventLogName = "secRMM";   // What event log to read.  Change this if the secRMM event log name is ever changed.
        }


        public bool GetSecRMMEventLogStatic(bool boolProcesssData_in, bool boolSuppressErrors_in)
        {
            bool boolReturnValue = false;

            // Ask about clearing the sheet.
            DialogResult dialogResult = DialogResult.Ignore;
            // Ignore is the default so that a probe-only call, which never asks the user, still
            // passes the Cancel check below.
            if (boolProcesssData_in == true)
            {
                dialogResult = m_secRMMExcelSheet.AskUserAboutClearingWorkSheet();
            }
            // With boolProcesssData_in false the sheet is never touched and no splash is started.
            // The call then only checks that an API can reach the log, and m_stringAPIUsed records
            // which one did.
            if (dialogResult != DialogResult.Cancel)
            {
                // Start splash screen.
                if (boolProcesssData_in == true)
                {
                    ParameterizedThreadStart parameterizedThreadStartSplashScreen = new ParameterizedThreadStart(SplashScreen.ShowSplashScreen);
                    Thread threadSplashScreen = new Thread(parameterizedThreadStartSplashScreen);
                    threadSplashScreen.IsBackground = true;
                    threadSplashScreen.Start(Globals.ThisWorkbook.NativeWindowForExcel);
                }

                // Show file currently being processed.
                SplashScreen.UdpateStatusText("Reading Event Log " + stringEventLogName);

                // Reset string containing exception messages.
                m_stringExceptionMessage = "";

                // Reset string used to hold API that was succesfully used to find system events.
                m_stringAPIUsed = "";


                // Call new .Net 4.0 API for reading events.
                //
                boolReturnValue = this.GetSecRMMEventLogStaticNewAPI(boolProcesssData_in, boolSuppressErrors_in);


                // If not able to use the .Net 4.0 API then try the .Net 2.0 API.
                // 
                if ((boolReturnValue == false) && (this.stringEventLogName == "secRMM"))
                {
                    boolReturnValue = this.GetSecRMMEventLogStaticOldAPI(boolProcesssData_in, boolSuppressErrors_in);


                    // Call WMI to get records (if OldAPI failed) - works on Windows 2000 and Windows 2003
                    if (boolReturnValue == false)
                    {
                        // WMI is the last resort. Its query selects the whole log by Logfile name,
                        // with no date filter.
                        string stringWQLQuery = "SELECT * FROM Win32_NTLogEvent WHERE Logfile = '" + this.m_stringEventLogName + "'";

                        boolReturnValue = this.GetSecRMMEventLogStaticUsingWMI(boolProcesssData_in, boolSuppressErrors_in, stringWQLQuery);
                    }
                }


                // Show message box about exception.
                if ((boolReturnValue == false) && (m_stringExceptionMessage.Length > 0) && (boolSuppressErrors_in == false))
                {
                    // Close splash screen.
                    SplashScreen.CloseSplashScreen();

                    // Exception message.
                    MessageBox.Show(m_stringExceptionMessage);
                }
                else
                {
                    // Pause 2 seconds.
                    Thread.Sleep(2000);

                    // Close splash screen.
                    SplashScreen.CloseSplashScreen();
                }
            }    // end of if (dialogResult != DialogResult.Cancel)

            // Done.
            return boolReturnValue;
        }


        private bool GetSecRMMEventLogStaticNewAPI(bool boolProcessData_in, bool boolSuppressErrors_in)
        {
            bool boolReturnValue = false;
            EventLogSession eventLogSessionCustomCredentials = null;

            try
            {
                // Get EventLogSession in case there are custom credentials.
                eventLogSessionCustomCredentials = GetEventLogSession(boolSuppressErrors_in);


                // Set string containing query.
                string queryString = "*";
                EventLogQuery EventLogQuery = null;


                // Process the secRMM Event Log
                // If we are not also reading for *.etl, build query.
                if (this.SortedListArchiveFiles == null)
                {
                    // Build query.
                    if ((this.stringEventLogName == "secRMM") || (this.stringEventLogName == "secRMMCentral"))
                    {
                        EventLogQuery = new EventLogQuery(this.stringEventLogName, PathType.LogName, queryString);
                    }
                    else
                        if (this.stringEventLogName != null)
                        {
                            EventLogQuery = new EventLogQuery(this.stringEventLogName, PathType.FilePath, queryString);
                        }


                    // Assign credentials, if available.
                    if (eventLogSessionCustomCredentials != null)
                    {
                        EventLogQuery.Session = eventLogSessionCustomCredentials;
                    }


                    // Call function to read the Event Log.
                    ulong ulongRecordCounter = 0;
                    boolReturnValue = this.GetSecRMMEventLogStaticNewAPI2(boolProcessData_in, boolSuppressErrors_in, EventLogQuery, 0, out ulongRecordCounter);
                }
                else
                // Process the Archive, *.etl files
                {
                    boolReturnValue = this.GetSecRMMEventMultipleArchives(boolProcessData_in, boolSuppressErrors_in);
                }
            }
            catch (System.Diagnostics.Eventing.Reader.EventLogNotFoundException eventLogNotFoundException)
            {
                m_stringExceptionMessage = m_stringExceptionMessage + "EventLogQuery API(.Net4.0) EventLogNotFoundException\n" + eventLogNotFoundException.Message + "\n";
            }
            catch (System.Diagnostics.Eventing.Reader.EventLogException eventLogException)
            {
                m_stringExceptionMessage = m_stringExceptionMessage + "EventLogQuery API(.Net4.0) EventLogException\n" + eventLogException.Message + "\n";
            }
            catch (Exception exception)
            {
                m_stringExceptionMessage = m_stringExceptionMessage + "EventLogQuery API(.Net4.0) Exception\n" + exception.Message + "\n";
            }
            finally
            {
                // The session is not needed once the log has been read.
                if (eventLogSessionCustomCredentials != null)
                {
                    eventLogSessionCustomCredentials.Dispose();
                }
            }

            // Done.
            return boolReturnValue;
        }


        private bool GetSecRMMEventMultipleArchives(bool boolProcessData_in, bool boolSuppressErrors_in)
        {
            bool boolReturnValue = false;

            // Get EventLogSession in case there are custom credentials.
            EventLogSession eventLogSessionCustomCredentials = GetEventLogSession(boolSuppressErrors_in);


            // Set string containing query.
            string queryString = "*";
            EventLogQuery EventLogQuery = null;


            // Keep track of record being read.
            ulong ulongRecordCounter = 0;
            // SortedList enumerates its keys in sorted order, so archive files are read in
            // filename order. The record counter carries over from file to file, so the progress
            // numbering keeps rising.
            foreach (DictionaryEntry pair in this.SortedListArchiveFiles)
            {
                // Set current filename.
                if (pair.Key != null)
                {
                    string stringCurrentFilename = pair.Key.ToString();


                    // Build query.
                    EventLogQuery = new EventLogQuery(stringCurrentFilename, PathType.FilePath, queryString);
                    ulong ulongRecordCounterOut = 0;


                    // Assign credentials, if available.
                    if (eventLogSessionCustomCredentials != null)
                    {
                        EventLogQuery.Session = eventLogSessionCustomCredentials;
                    }


                    // Call function to read the Event Log.
                    this.GetSecRMMEventLogStaticNewAPI2(boolProcessData_in, boolSuppressErrors_in, EventLogQuery, ulongRecordCounter, out ulongRecordCounterOut);
                    ulongRecordCounter = ulongRecordCounterOut;
                    // After any file has been attempted, the result is forced to true, so the
                    // result depends only on whether at least one non-null key was present.
                    boolReturnValue = true;

                    // Reset query.
                    EventLogQuery = null;
                }
            }
            if (eventLogSessionCustomCredentials != null)
            {
                eventLogSessionCustomCredentials.Dispose();
            }

            // Done.
            return boolReturnValue;
        }

        /// <summary>
        /// Reads every record from one query and writes each one to the sheet.
        /// ulongRecordCounter_in lets the progress count continue across several archive files, and
        /// the final count is passed back out.
        /// </summary>
        private bool GetSecRMMEventLogStaticNewAPI2(bool boolProcessData_in, bool boolSuppressErrors_in, EventLogQuery EventLogQuery_in, ulong ulongRecordCounter_in, out ulong ulongRecordsProcessed_out)
        {
            bool boolReturnValue = false;

            // EventLogReader object.
            EventLogReader EventLogReader = new EventLogReader(EventLogQuery_in);
            ulong ulongRecordCounter = ulongRecordCounter_in;


            if (EventLogReader != null)
            {
                // First read a record.
                EventRecord eventRecord = EventLogReader.ReadEvent();

                // Let the calling function know the we were successful.
                boolReturnValue = true;

                // Let the calling function know what API to use next time.
                m_stringAPIUsed = "EventLogQuery API(.Net4.0)";

                // If process data then go thru all entries.
                if (boolProcessData_in == true)
                {
                    int intResultCode = 0;
                    DateTime DateTimeCreated = DateTime.Now;
                    string stringMachineName = null;
                    string stringMessage = null;
                    int ret = 0;

                    // Read entries.
                    while (eventRecord != null)
                    {
                        // Show file currently being processed.
                        ulongRecordCounter++;
                        SplashScreen.UdpateStatusText("Processing Event Log " + ulongRecordCounter.ToString());

                        // Read event details.
                        intResultCode = eventRecord.Id;

                        // Skip records written when the user cancels the splash screen.
                        if (intResultCode == (int)secRMMParsing.secRMMEventIdMap.SECRMM_EVENT_ID_CANCEL_REQUEST)
                        {
                            // Read next record.
                            eventRecord = EventLogReader.ReadEvent();
                            continue;
                        }


                        // TimeCreated is nullable, and the cast throws InvalidOperationException
                        // if a record has no time. The caller's catch then ends the read.
                        DateTimeCreated = (DateTime)eventRecord.TimeCreated;
                        stringMachineName = eventRecord.MachineName;
                        stringMessage = eventRecord.FormatDescription();


                        // Hack for bug when message file cannot be found.
                        if (stringMessage == null)
                        {
                            switch (intResultCode)
                            {
                                case (int)secRMMParsing.secRMMEventIdMap.SECRMM_EVENT_ID_TRIAL_MODE:
                                    stringMessage = "Removable Media Security: This software (secRMM) is running in trial mode.  Please obtain a valid license from Privoria Technologies.";
                                    break;

                                case (int)secRMMParsing.secRMMEventIdMap.SECRMM_EVENT_ID_LICENSE_FAILURE:
                                    stringMessage = "Removable Media Security: This software (secRMM) is not licensed for this computer.  Please obtain a valid license from Privoria Technologies.";
                                    break;
                                default:
                                    stringMessage = eventRecord.Properties[0].Value.ToString();
                                    break;
                            }
                        }


                        // Process record.
                        ret = ProcessEventRecord(intResultCode, DateTimeCreated, stringMachineName, stringMessage);
                        // -2 from ProcessEventRecord means a null reference was hit while building
                        // a row, which usually means secRMM is missing on that computer. Reading
                        // stops then rather than repeating the same error for every record.
                        if (ret == -2)
                        {
                            break;
                        }

                        // Read record.
                        eventRecord = EventLogReader.ReadEvent();
                    }    // end of while (eventRecord != null)

                    // Show end of file currently being processed.
                    SplashScreen.UdpateStatusText("Processed " + ulongRecordCounter.ToString() + " Event Log records.");

                }    // end of if (boolProcessData_in == true)

                EventLogReader.Dispose();
            }


            // Done.
            ulongRecordsProcessed_out = ulongRecordCounter;
            return boolReturnValue;
        }


        private bool GetSecRMMEventLogStaticOldAPI(bool boolProcessData_in, bool boolSuppressErrors_in)
        {
            bool boolReturnValue = false;

            // Read secRMM event log.
            try
            {
                // Get EventLog object.
                System.Diagnostics.EventLog EventLog = null;

                // Both "localhost" and "." count as the local machine, and the same test appears
                // in GetEventLogSession. Any other name is opened as a remote log.
                if ((m_stringCurrentSecRMMDataSourceComputerName != m_stringLocalComputerName) && (m_stringCurrentSecRMMDataSourceComputerName != "."))
                {
                    EventLog = new System.Diagnostics.EventLog(this.stringEventLogName, m_stringCurrentSecRMMDataSourceComputerName);
                }
                else
                {
                    EventLog = new System.Diagnostics.EventLog(this.stringEventLogName);
                }

                // Do not process data?
                if (boolProcessData_in == false)
                {
                    // The probe touches the first entry's fields so that the remote log is
                    // actually read; merely creating the EventLog object would not do that.
                    EventLogEntryCollection EventLogEntryCollection = EventLog.Entries;
                    if (EventLogEntryCollection.Count > 0)
                    {
                        long longInstanceId = EventLogEntryCollection[0].InstanceId;
                        DateTime DateTimeGenerated = EventLogEntryCollection[0].TimeGenerated;
                        string stringMachineName = EventLogEntryCollection[0].MachineName;
                        string stringMessage = EventLogEntryCollection[0].Message;


                    }

                    // Let the calling function know that we were successful.
                    boolReturnValue = true;

                    // Let the calling function know what API to use next time.
                    m_stringAPIUsed = "EventLogEntryCollection API(.Net2.0)";
                }

                else   // else do process data and fill the spreadsheet with data as well as chart if necessary.
                {
                    // Ste up LINQ query.
                    var query =
                        from l_EventLogEntry in EventLog.Entries.Cast<EventLogEntry>()
                        select new
                        {
                            InstanceId = l_EventLogEntry.InstanceId,
                            TimeGenerated = l_EventLogEntry.TimeGenerated,
                            MachineName = l_EventLogEntry.MachineName,
                            Message = l_EventLogEntry.Message
                        };


                    // Queue up LINQ results and then process using Enumerate.
                    int intCounter = 0;
                    DateTime DateTimeCreated = DateTime.Now;
                    string stringMachineName = null;
                    string stringMessage = null;
                    long longResultCode = 0;

                    foreach (var item in query)
                    {
                        intCounter++;

                        // Show file currently being processed.
                        SplashScreen.UdpateStatusText("Processing Event Log " + intCounter);

                        // Read event details.
                        longResultCode = item.InstanceId;


                        // Skip records written when the user has cancelled.
                        if (longResultCode == (int)secRMMParsing.secRMMEventIdMap.SECRMM_EVENT_ID_CANCEL_REQUEST)
                        {
                            continue;
                        }


                        DateTimeCreated = item.TimeGenerated;
                        stringMachineName = item.MachineName;
                        stringMessage = item.Message;


                        // Process record.
                        ProcessEventRecord(longResultCode, DateTimeCreated, stringMachineName, stringMessage);

                    }   // end of foreach (var item in query)


                    // Done reading.
                    SplashScreen.UdpateStatusText("Processed " + intCounter + " Event Log records.");

                    // Let the calling function know that we were successful.
                    boolReturnValue = true;

                }    // end of else do process data
            }
            catch (Exception exception)
            {
                m_stringExceptionMessage = m_stringExceptionMessage + "EventLogEntryCollection API(.Net2.0) Exception\n" + exception.Message + "\n";
            }

            // Done.
            return boolReturnValue;
        }

        private bool GetSecRMMEventLogStaticUsingWMI(bool boolProcessData_in, bool boolSuppressErrors_in, string stringWQLQuery_in)
        {
            bool boolReturnValue = false;

            try
            {
                // Connect to the secRMM event log using WMI.
                String stringScope = "\\\\" + m_stringCurrentSecRMMDataSourceComputerName + "\\root\\cimv2";

                ObjectQuery ObjectQuery;
                ConnectionOptions ConnectionOptions = null;

                // Credentials are attached for any remote computer, and for the local one when a
                // user id is given. A local connection with no user id uses the current identity.
                if ((m_stringCurrentSecRMMDataSourceComputerName != m_stringLocalComputerName) ||
                    (m_stringCurrentSecRMMDataSourceComputerUserId.Length > 0))
                {
                    ConnectionOptions = new ConnectionOptions();
                    ConnectionOptions.Username = this.m_stringCurrentSecRMMDataSourceComputerUserId;
                    ConnectionOptions.Password = this.m_stringCurrentSecRMMDataSourceComputerPassword;
                    ConnectionOptions.Authentication = AuthenticationLevel.Default;   // Could also be Connect.
                    ConnectionOptions.Impersonation = ImpersonationLevel.Impersonate;
                }

                ManagementScope ManagementScope = new ManagementScope(stringScope, ConnectionOptions);
                ManagementScope.Options.EnablePrivileges = true;   // This is required in order for WMI to show values correctly in date-time fields for .Net 2.0.

                // Get entries from secRMM event log.
                ObjectQuery = new ObjectQuery(stringWQLQuery_in);


                // Run query.
                ManagementObjectSearcher ManagementObjectSearcher = new ManagementObjectSearcher(ManagementScope, ObjectQuery);
                ManagementObjectCollection ManagementObjectCollection = ManagementObjectSearcher.Get();

                // Read the collection.
                if (ManagementObjectCollection != null)
                {
                    int intCounter = 0;

                    foreach (ManagementObject ManagementObject in ManagementObjectCollection)
                    {
                        // EventCode is read through Convert.ToInt32. Missing TimeGenerated,
                        // ComputerName or Message values throw on ToString, and the whole WMI read
                        // then fails.
                        long longEventCode = Convert.ToInt32(ManagementObject.Properties["EventCode"].Value);
                        DateTime DateTimeCreated = ManagementDateTimeConverter.ToDateTime(ManagementObject.Properties["TimeGenerated"].Value.ToString());
                        string stringComputerName = ManagementObject.Properties["ComputerName"].Value.ToString();
                        string stringMessage = ManagementObject.Properties["Message"].Value.ToString();

                        // One record was succesfully read.
                        boolReturnValue = true;

                        // Let the calling function know what API to use next time.
                        m_stringAPIUsed = "WMI Win32_NTLogEvent";


                        // Process data?
                        if (boolProcessData_in == true)
                        {
                            // Show file currently being processed.
                            intCounter++;
                            SplashScreen.UdpateStatusText("Processing Event Log " + intCounter);


                            if (longEventCode != (int)secRMMParsing.secRMMEventIdMap.SECRMM_EVENT_ID_CANCEL_REQUEST)
                            {
                                // Pass new data to excel.
                                ProcessEventRecord(longEventCode, DateTimeCreated, stringComputerName, stringMessage);
                            }
                        }

                        // else we are dumping the record just so that the connection is established with the *.evt file.
                        else
                        {
                            break;
                        }
                    }


                    // Show that we are done.
                    if (boolProcessData_in == true)
                    {
                        SplashScreen.UdpateStatusText("Processed " + intCounter + " Event Log records.");
                    }
                }    // end of if (ManagementObjectCollection != null)

                // The result is true whenever the query ran without an exception, even if no rows
                // came back.
                boolReturnValue = true;
            }
            catch (Exception exception)
            {
                m_stringExceptionMessage = m_stringExceptionMessage + "WMI Exception\n" + exception.Message + "\n";
            }

            // Done.
            return boolReturnValue;
        }


        public bool GetSecRMMEventLogStaticUsingFilter()
        {
            bool boolReturnValue = false;

            // Get date-time range using a popup form.
            secRMMGetExistingDataFilteredForm secRMMGetExistingDataFilteredForm = new secRMMGetExistingDataFilteredForm();
            if (secRMMGetExistingDataFilteredForm.ShowDialog() == DialogResult.OK)
            {
                DateTime DateTimeFrom = secRMMGetExistingDataFilteredForm.dateTimePickerFrom.Value;
                DateTime DateTimeTo = secRMMGetExistingDataFilteredForm.dateTimePickerTo.Value;


                // Ask about clearing the sheet.
                if (m_secRMMExcelSheet.AskUserAboutClearingWorkSheet() != DialogResult.Cancel)
                {
                    // Start splash screen.
                    this.StartSplashScreenThread();

                    // Show file currently being processed.
                    SplashScreen.UdpateStatusText("Reading Event Log " + stringEventLogName);

                    // Reset string containing exception messages.
                    m_stringExceptionMessage = "";


                    // Call new .Net 4.0 API for reading events.
                    //
                    boolReturnValue = this.GetSecRMMEventLogStaticNewAPIWithFilter(DateTimeFrom, DateTimeTo);


                    // If not able to use the .Net 4.0 API then try the .Net 2.0 API.
                    // 
                    if ((boolReturnValue == false) && (this.stringEventLogName == "secRMM"))
                    {
                        boolReturnValue = this.GetSecRMMEventLogStaticOldAPIWithFilter(DateTimeFrom, DateTimeTo);


                        // Call WMI to get records (if OldAPI failed) - works on Windows 2000 and Windows 2003
                        if (boolReturnValue == false)
                        {
                            // The WMI filter uses TimeWritten with DMTF date strings, both ends
                            // inclusive. This differs from the event-log paths, which compare
                            // TimeCreated or TimeGenerated.
                            string stringWQLQuery = "SELECT * FROM Win32_NTLogEvent WHERE (Logfile = '" + this.m_stringEventLogName + "') AND (TimeWritten >= '" + ManagementDateTimeConverter.ToDmtfDateTime(DateTimeFrom) + "') AND (TimeWritten <= '" + ManagementDateTimeConverter.ToDmtfDateTime(DateTimeTo) + "')";

                            // Errors are not suppressed here, because the filtered read is always
                            // started directly by the user.
                            boolReturnValue = this.GetSecRMMEventLogStaticUsingWMI(true, false, stringWQLQuery);
                        }
                    }


                    // Show message box about exception.
                    if ((boolReturnValue == false) && (m_stringExceptionMessage.Length > 0))
                    {
                        // Close splash screen.
                        SplashScreen.CloseSplashScreen();

                        // Exception message.
                        MessageBox.Show(m_stringExceptionMessage);
                    }
                    else
                    {
                        // Pause 2 seconds.
                        Thread.Sleep(2000);

                        // Close splash screen.
                        SplashScreen.CloseSplashScreen();
                    }
                }    // end of if (AskUserAboutClearingWorkSheet() != DialogResult.Cancel)
            }

            // Done.
            return boolReturnValue;
        }


        private bool GetSecRMMEventLogStaticNewAPIWithFilter(DateTime DateTimeFrom_in, DateTime DateTimeTo_in)
        {
            bool boolReturnValue = false;


            // Set string containing query.
            string stringDateTimeFrom = DateTimeFrom_in.ToUniversalTime().ToString("u").Replace(" ", "T").Replace("Z", ".000000000Z");
            string stringDateTimeTo = DateTimeTo_in.ToUniversalTime().ToString("u").Replace(" ", "T").Replace("Z", ".999999999Z");
            // This XPath selects events whose creation time lies between the two bounds, with both
            // ends inclusive. Both bounds are in UTC because SystemTime is stored in UTC.
            string queryString = "*[System[TimeCreated[@SystemTime>='" + stringDateTimeFrom + "' and @SystemTime<='" + stringDateTimeTo + "']]]";

            // Get EventLogSession in case there are custom credentials.
            EventLogSession eventLogSessionCustomCredentials = null;
            EventLogReader EventLogReader = null;

            // Read secRMM event log.
            try
            {
                // Set query.
                EventLogQuery EventLogQuery = new EventLogQuery(this.stringEventLogName, PathType.LogName, queryString);


                // Assign credentials, if available.
                eventLogSessionCustomCredentials = GetEventLogSession(false);
                if (eventLogSessionCustomCredentials != null)
                {
                    EventLogQuery.Session = eventLogSessionCustomCredentials;
                }


                // Read records.
                EventLogReader = new EventLogReader(EventLogQuery);


                // Read entries.
                int intCounter = 0;
                EventRecord eventRecord = EventLogReader.ReadEvent();
                while (eventRecord != null)
                {
                    // Read event details.
                    DateTime DateTimeCreated = (DateTime)eventRecord.TimeCreated;

                    // Show file currently being processed.
                    intCounter++;
                    SplashScreen.UdpateStatusText("Processing Event Log " + intCounter.ToString());

                    // Event Log record found.
                    //
                    int intResultCode = eventRecord.Id;

                    // Ignore when user clicks Cancel button.
                    if (intResultCode == (int)secRMMParsing.secRMMEventIdMap.SECRMM_EVENT_ID_CANCEL_REQUEST)
                    {
                        // Read record.
                        eventRecord = EventLogReader.ReadEvent();
                        continue;
                    }


                    string stringMessage = eventRecord.FormatDescription();
                    if (stringMessage == null)
                    {
                        stringMessage = eventRecord.Properties[0].Value.ToString();
                    }


                    // Process record.
                    ProcessEventRecord(eventRecord.Id, DateTimeCreated, eventRecord.MachineName, stringMessage);


                    // Read record.
                    eventRecord = EventLogReader.ReadEvent();
                }

                // Show file currently being processed.
                SplashScreen.UdpateStatusText("Processed " + intCounter.ToString() + " Event Log records.");

                // Let the calling function know that we were successful.
                boolReturnValue = true;

            }
            catch (System.Diagnostics.Eventing.Reader.EventLogNotFoundException eventLogNotFoundException)
            {
                m_stringExceptionMessage = m_stringExceptionMessage + "EventLogQuery API(.Net4.0) EventLogNotFoundException\n" + eventLogNotFoundException.Message + "\n";
            }
            catch (Exception exception)
            {
                m_stringExceptionMessage = m_stringExceptionMessage + "EventLogQuery API(.Net4.0) Exception\n" + exception.Message + "\n";
            }
            finally
            {
                // Reader and session are not needed once the log has been read.
                if (EventLogReader != null)
                {
                    EventLogReader.Dispose();
                }
                if (eventLogSessionCustomCredentials != null)
                {
                    eventLogSessionCustomCredentials.Dispose();
                }
            }


            // Done.
            return boolReturnValue;
        }


        private bool GetSecRMMEventLogStaticOldAPIWithFilter(DateTime DateTimeFrom_in, DateTime DateTimeTo_in)
        {
            bool boolReturnValue = false;

            // Read secRMM event log.
            try
            {
                // Get EventLog object.
                System.Diagnostics.EventLog EventLog = new System.Diagnostics.EventLog();


                // Log to get.
                EventLog.Log = this.stringEventLogName;

                // Another computer's log is read there, as in GetSecRMMEventLogStaticOldAPI.
                if ((m_stringCurrentSecRMMDataSourceComputerName != m_stringLocalComputerName) && (m_stringCurrentSecRMMDataSourceComputerName != "."))
                {
                    EventLog.MachineName = m_stringCurrentSecRMMDataSourceComputerName;
                }


                // Ste up LINQ query.
                var query =
                    from l_EventLogEntry in EventLog.Entries.Cast<EventLogEntry>()
                    where (l_EventLogEntry.TimeGenerated >= DateTimeFrom_in) && (l_EventLogEntry.TimeGenerated <= DateTimeTo_in)
                    orderby l_EventLogEntry.Source
                    select new
                    {
                        InstanceId = l_EventLogEntry.InstanceId,
                        TimeGenerated = l_EventLogEntry.TimeGenerated,
                        MachineName = l_EventLogEntry.MachineName,
                        Message = l_EventLogEntry.Message
                    };


                // Process LINQ readings.
                int intCounter = 0;
                DateTime DateTimeCreated = DateTime.Now;
                string stringMachineName = null;
                string stringMessage = null;
                long longResultCode = 0;

                foreach (var item in query)
                {
                    intCounter++;

                    // Show file currently being processed.
                    SplashScreen.UdpateStatusText("Processing Event Log " + intCounter);

                    // Read event details.
                    longResultCode = item.InstanceId;


                    // Skip records written when the user has cancelled.
                    if (longResultCode == (int)secRMMParsing.secRMMEventIdMap.SECRMM_EVENT_ID_CANCEL_REQUEST)
                    {
                        continue;
                    }


                    DateTimeCreated = item.TimeGenerated;
                    stringMachineName = item.MachineName;
                    stringMessage = item.Message;


                    // Process record.
                    ProcessEventRecord(longResultCode, DateTimeCreated, stringMachineName, stringMessage);

                }   // end of foreach (var item in query)

                // Done reading.
                SplashScreen.UdpateStatusText("Processed " + intCounter + " Event Log records.");


                // Let the calling function know that we were successful.
                boolReturnValue = true;
            }
            catch (Exception exception)
            {
                m_stringExceptionMessage = m_stringExceptionMessage + "EventLogEntryCollection API(.Net2.0) Exception\n" + exception.Message + "\n";
            }

            // Done.
            return boolReturnValue;
        }

        /// <summary>
        /// Data is always processed and errors always shown, whatever the arguments. The method
        /// itself always returns false.
        /// </summary>
        public bool GetSCCMStatusMessagesUsingFilter(bool boolProcesssData_in, bool boolSuppressErrors_in)
        {
            bool boolReturnValue = false;

            // Get date-time range using a popup form.
            secRMMGetExistingDataFilteredForm secRMMGetExistingDataFilteredForm = new secRMMGetExistingDataFilteredForm();
            if (secRMMGetExistingDataFilteredForm.ShowDialog() == DialogResult.OK)
            {
                DateTime DateTimeFrom = secRMMGetExistingDataFilteredForm.dateTimePickerFrom.Value;
                DateTime DateTimeTo = secRMMGetExistingDataFilteredForm.dateTimePickerTo.Value;


                // Get messages.
                this.GetSCCMStatusMessages(true, false, DateTimeFrom, DateTimeTo);
            }

            // Done.
            return boolReturnValue;
        }

        public bool GetSCCMStatusMessages(bool boolProcesssData_in, bool boolSuppressErrors_in, DateTime DateTimeFrom_in, DateTime DateTimeTo_in)
        {
            bool boolReturnValue = false;

            // Ask about clearing the sheet.
            DialogResult dialogResult = DialogResult.Ignore;
            if (boolProcesssData_in == true)
            {
                dialogResult = m_secRMMExcelSheet.AskUserAboutClearingWorkSheet();
            }
            if (dialogResult != DialogResult.Cancel)
            {
                // Start splash screen.
                if (boolProcesssData_in == true)
                {
                    ParameterizedThreadStart parameterizedThreadStartSplashScreen = new ParameterizedThreadStart(SplashScreen.ShowSplashScreen);
                    Thread threadSplashScreen = new Thread(parameterizedThreadStartSplashScreen);
                    threadSplashScreen.IsBackground = true;
                    threadSplashScreen.Start(Globals.ThisWorkbook.NativeWindowForExcel);
                }

                // Show file currently being processed.
                SplashScreen.UdpateStatusText("Reading SCCM Status Messages");

                // Reset string containing exception messages.
                m_stringExceptionMessage = "";


                // Reset string used to hold API that was succesfully used to find system events.
                m_stringAPIUsed = "";


                ManagementClass managementClassSccmRsopProvider = null;
                ManagementBaseObject managementBaseObjectinputParams = null;

                // Set up management scope "root\CIMV2\secRMM"
                try
                {
                    // Set up management scope.
                    string strNameSpace = "\\\\.\\root\\CIMV2\\secRMM";
                    ConnectionOptions conn = new ConnectionOptions();
                    ManagementScope managementScopeSccmRsopProvider = new ManagementScope(strNameSpace, conn);
                    managementScopeSccmRsopProvider.Connect();

                    // Get WMI provider object "secRMMWMIProvider".
                    ManagementPath managementPathSccmRsopProvider = new ManagementPath("secRMMWMIProvider");
                    ObjectGetOptions objectGetOptionsSccmRsopProvider = new ObjectGetOptions();

                    managementClassSccmRsopProvider = new ManagementClass(managementScopeSccmRsopProvider, managementPathSccmRsopProvider, objectGetOptionsSccmRsopProvider);
                    managementBaseObjectinputParams = managementClassSccmRsopProvider.GetMethodParameters("GetProperty");
                }
                catch (ManagementException managementException)
                {
                    m_stringExceptionMessage = managementException.Message;
                    managementBaseObjectinputParams = null;
                }
                catch (Exception exception)
                {
                    m_stringExceptionMessage = exception.Message;
                    managementBaseObjectinputParams = null;
                }


                string stringPropertyValue = null;
                if (managementBaseObjectinputParams != null)
                {
                    // Read the SCCM connection property from the secRMM WMI provider.
                    try
                    {
                        managementBaseObjectinputParams["booleanResolveVariables"] = false;
                        managementBaseObjectinputParams["strPropertyName"] = "SCCMConnection";
                        managementBaseObjectinputParams["strUserSID"] = "";

                        ManagementBaseObject managementBaseObjectoutputParams = managementClassSccmRsopProvider.InvokeMethod("GetProperty", managementBaseObjectinputParams, null);
                        stringPropertyValue = (string)managementBaseObjectoutputParams["ReturnValue"];
                    }
                    catch (ManagementException managementException)
                    {
                        m_stringExceptionMessage = managementException.Message;
                        stringPropertyValue = null;
                    }
                    catch (Exception exception)
                    {
                        m_stringExceptionMessage = exception.Message;
                        stringPropertyValue = null;
                    }
                }


                // Split value read into 3 components: stringSCCMSiteServer, stringSCCMSUsername, stringSCCMPassword
                string stringMachineName = null;
                string stringSCCMSUsername = null;
                string stringSCCMPassword = null;
                if (!string.IsNullOrEmpty(stringPropertyValue))
                {
                    // The stored connection value is newline separated: line 0 is the site server,
                    // line 1 the user name and line 2 the encrypted password. Any part that is
                    // missing or empty stays null.
                    string[] stringSCCMConnectionArray = stringPropertyValue.Split(new string[] { "\n" }, StringSplitOptions.None );
                    int intIndex = 0;
                    if (stringSCCMConnectionArray.Length > 0)
                    {
                        // SCCM site server cannot be empty.
                        if (!string.IsNullOrEmpty(stringSCCMConnectionArray[intIndex]))
                        {
                            stringMachineName = stringSCCMConnectionArray[intIndex];
                        }
                    }
                    intIndex++;


                    if (stringSCCMConnectionArray.Length > 1)
                    {
                        if (!string.IsNullOrEmpty(stringSCCMConnectionArray[intIndex]))
                        {
                            stringSCCMSUsername = stringSCCMConnectionArray[intIndex];
                        }
                    }
                    intIndex++;


                    // Username and encrypted password must both be available.
                    if (stringSCCMConnectionArray.Length > 2)
                    {
                        if (!string.IsNullOrEmpty(stringSCCMConnectionArray[intIndex]))
                        {
                            // Decrypt password.
                            try
                            {
                            // The location must be set before Decrypt runs, because the
                            // cryptography wrapper may rely on it to find its files. It is
                            // computed only once per process.
                            if (ClickOnceLocation.stringClickOnceLocation == null)
                            {
                                ClickOnceLocation.stringClickOnceLocation = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
                            }


                                stringSCCMPassword = Decrypt(stringSCCMConnectionArray[intIndex]);
                            }
                            catch (Exception exception)
                            {
                                m_stringExceptionMessage = exception.Message;
                                stringSCCMPassword = null;
                            }
                        }
                    }
                }




                // Create a connection to the SCCM server.
                WqlConnectionManager wqlConnection = null;
                // A connection is attempted only when a site server is given and a password was
                // decrypted, so a value with fewer than three lines never connects to the server.
                if ((stringSCCMPassword != null) && (stringMachineName != null))
                {
                    try
                    {
                        SmsNamedValuesDictionary namedValues = new SmsNamedValuesDictionary();
                        wqlConnection = new WqlConnectionManager(namedValues);

                        // Connect as currently logged in user or as custom defined.
                        if (Dns.GetHostName().ToUpper() == stringMachineName.ToUpper())
                        {
                            wqlConnection.Connect(stringMachineName);
                        }
                        else
                        {
                            wqlConnection.Connect(stringMachineName, stringSCCMSUsername, stringSCCMPassword);
                        }
                    }
                    catch (SmsException smsException)
                    {
                        m_stringExceptionMessage = "Failed to Connect SCCM. Error: " + smsException.Message;
                        wqlConnection = null;
                    }
                    catch (UnauthorizedAccessException unauthorizedAccessException)
                    {
                        m_stringExceptionMessage = "Failed to authenticate to SCCM. Error:" + unauthorizedAccessException.Message;
                        wqlConnection = null;
                    }
                }



                if (wqlConnection != null)
                {
                    // Query SCCM for status messages by joining 3 tables in the SCCM database.
                    try
                    {
                        // Only messages whose Component is "secRMM" are selected. A date range,
                        // when given, is appended as an extra AND clause.
                        string stringQueryWMI = "SELECT b.MessageID, b.Time, b.MachineName, c.insstrvalue, c.RecordID, c.InsStrIndex,  d.attributevalue FROM SMS_StatusMessage b JOIN SMS_StatMsgInsStrings c ON b.RecordID = c.RecordID JOIN SMS_StatMsgAttributes d ON c.RecordID = d.RecordID WHERE b.Component = \"secRMM\"";


                        // Build a new query to be run on SCCM, filtered by timestamps.
                        if ((DateTimeFrom_in != DateTime.MaxValue) && (DateTimeTo_in != DateTime.MinValue))
                        {
                            // Convert SCCM dates to invariant.
                            string stringDateTimeFrom = DateTimeFrom_in.ToUniversalTime().ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
                            // Date and time are written and parsed back in the invariant culture,
                            // whatever the user's culture. Seconds are dropped here, so the range
                            // has minute resolution.
                            string stringTimeFrom = DateTimeFrom_in.ToUniversalTime().ToString("HH:mm", CultureInfo.InvariantCulture);
                            string stringDateTimeFromInvariant = string.Format("{0} {1}", stringDateTimeFrom, stringTimeFrom);


                            // Convert SCCM dates to invariant.
                            string stringDateTimeTo = DateTimeTo_in.ToUniversalTime().ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
                            string stringTimeTo = DateTimeTo_in.ToUniversalTime().ToString("HH:mm", CultureInfo.InvariantCulture);
                            string stringDateTimeToInvariant = string.Format("{0} {1}", stringDateTimeTo, stringTimeTo);


                            // Parse invariant dates so that they are .Net compatible.
                            DateTime DateTimeFrom = DateTime.Parse(stringDateTimeFromInvariant, CultureInfo.InvariantCulture);
                            // The re-parsed value is rendered as "yyyy-MM-dd HH:mm:ss:fff" for
                            // comparison against b.Time. Because the time was truncated to
                            // minutes, the milliseconds always come out as 000.
                            string stringDateTimeFromQueryParameter = DateTimeFrom.ToString("yyyy-MM-dd HH:mm:ss:fff");


                            DateTime DateTimeTo = DateTime.Parse(stringDateTimeToInvariant, CultureInfo.InvariantCulture);
                            string stringDateTimeToQueryParameter = DateTimeTo.ToString("yyyy-MM-dd HH:mm:ss:fff");


                            // Set up date-time range in WMI query string.
                            stringQueryWMI = stringQueryWMI + " and ((b.Time >= '" + stringDateTimeFromQueryParameter + "') and (b.Time <= '" + stringDateTimeToQueryParameter + "'))";
                        }


                        // Run query.
                        int intCounter = 0;
                        IResultObject Results = wqlConnection.QueryProcessor.ExecuteQuery(stringQueryWMI);


                        // Save results in dictionary keyed by RecordID.
                        Dictionary<ulong, SCCMStatusMessageClass> Dictionary = new Dictionary<ulong, SCCMStatusMessageClass>();


                        foreach (IResultObject Result in Results)
                        {
                            intCounter++;
                            SplashScreen.UdpateStatusText("Processing SCCM Status Message " + intCounter.ToString());


                            // Get each table in the query.
                            ManagementBaseObject managementBaseObjectStatusMessage = (ManagementBaseObject)Result["b"].ObjectValue;
                            ManagementBaseObject managementBaseObjectInsString = (ManagementBaseObject)Result["c"].ObjectValue;


                            try
                            {
                                // Table b on SCCM status messages.
                                ulong ulongRecordID = Convert.ToUInt64(managementBaseObjectInsString["RecordID"]);
                                long longMessageID = Convert.ToInt64(managementBaseObjectStatusMessage["MessageID"]);
                                DateTime DateTime = ManagementDateTimeConverter.ToDateTime((string)managementBaseObjectStatusMessage["Time"]);
                                string stringStatusMessageMachineName = (string)managementBaseObjectStatusMessage["MachineName"];


                                // Table c on SCCM status messages.
                                string stringInsstrvalue = (string)managementBaseObjectInsString["insstrvalue"];
                                uint uintInsStrIndex = Convert.ToUInt32(managementBaseObjectInsString["InsStrIndex"]);



                                // Queue up each message by index in StatusMessageParameters array.
                                SCCMStatusMessageClass SCCMStatusMessageClass = null;
                                // The first row seen for a RecordID supplies the message id, time
                                // and machine name. Later rows for the same record only add their
                                // insertion string.
                                if (!Dictionary.ContainsKey(ulongRecordID))
                                {
                                    SCCMStatusMessageClass = new SCCMStatusMessageClass(longMessageID, DateTime, stringStatusMessageMachineName);
                                    Dictionary.Add(ulongRecordID, SCCMStatusMessageClass);
                                }
                                else
                                {
                                    SCCMStatusMessageClass = Dictionary[ulongRecordID];
                                }
                                if (SCCMStatusMessageClass != null)
                                {
                                    SCCMStatusMessageClass.AppendToMessage(uintInsStrIndex, stringInsstrvalue);
                                }
                            }
                            catch (Exception exception)
                            {
                                // Any failure on a row abandons the rest of the result set.
                                // Because the message is now non-empty, the dictionary below is
                                // not written to the sheet at all.
                                m_stringExceptionMessage = "Failed to process status message: " + exception.Message;
                                break;
                            }


                            // Each result object is disposed as soon as its values have been
                            // copied into the dictionary. The collection itself is disposed after
                            // the loop.
                            Result.Dispose();
                        }    // end of foreach (IResultObject Result in Results)

                        Results.Dispose();


                        // Process dictionary containing status messages.
                        if (m_stringExceptionMessage.Length == 0)
                        {
                            foreach (KeyValuePair<ulong, SCCMStatusMessageClass> Item in Dictionary)
                            {
                                // Join up message into one long string.
                                string stringMessage = string.Join((string)null, Item.Value.Message);


                                // Process record.
                                ProcessEventRecord(Item.Value.longMessageID, Item.Value.DateTimeGenerated, Item.Value.MachineName, stringMessage);
                            }
                        }


                        // No more records to process.
                        SplashScreen.UdpateStatusText("Processed " + intCounter + " SCCM Status Messages.");


                        // Let the calling function know that we were successful.
                        boolReturnValue = true;
                    }
                    catch (SmsException smsException)
                    {
                        m_stringExceptionMessage = "Failed to read status message: " + smsException.Message;
                    }
                    wqlConnection.Dispose();
                }   // end of  if (wqlConnection != null)
            }    // end of if (dialogResult != DialogResult.Cancel)


            // Show message box about exception.
            if ((dialogResult != DialogResult.Cancel) && (boolReturnValue == false) && !string.IsNullOrEmpty(m_stringExceptionMessage) && (boolSuppressErrors_in == false))
            {
                // Close splash screen.
                SplashScreen.CloseSplashScreen();

                // Exception message.
                MessageBox.Show(m_stringExceptionMessage);
            }
            else
            {
                // Pause 2 seconds.
                Thread.Sleep(2000);

                // Close splash screen.
                SplashScreen.CloseSplashScreen();
            }

            // Done.
            return boolReturnValue;
        }

        private string Decrypt(string stringEncryptedData_in)
        {
            string stringReturnValue = null;

            // Class reference to decrypt.
            CryptographyDll.CryptographyDllWrapper cryptographyDllWrapper = new CryptographyDll.CryptographyDllWrapper();
            // The wrapper's Decrypt may throw, and the caller catches that and leaves the password
            // null.
            if (cryptographyDllWrapper != null)
            {
                // Decrypt.
                stringReturnValue = cryptographyDllWrapper.Decrypt(stringEncryptedData_in);
            }

            // Done.
            return stringReturnValue;
        }




        /// <summary>
        /// The result here is always false. Success or failure is shown only through the message
        /// box inside GetAzureLogData.
        /// </summary>
        public bool GetAzureLogUsingFilter(bool boolProcesssData_in, bool boolSuppressErrors_in)
        {
            bool boolReturnValue = false;

            // Let app.config file habe access to dlls.
            if (ClickOnceLocation.stringClickOnceLocation == null)
            {
                ClickOnceLocation.stringClickOnceLocation = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
            }


            // Get date-time range using a popup form.
            secRMMGetDataFromAzureLog secRMMGetDataFromAzureLog = new secRMMGetDataFromAzureLog();
            if (secRMMGetDataFromAzureLog.ShowDialog() == DialogResult.OK)
            {
                // Log-In info.
                string stringAzureTenantId = secRMMGetDataFromAzureLog.textBoxAzureTenantId.Text;
                string stringAzureLogAnalyticsWorkspaceId = secRMMGetDataFromAzureLog.textBoxAzureLogAnalyticsWorkspaceId.Text;


                // Entra app info.
                string stringAzureEntraAppId = secRMMGetDataFromAzureLog.textBoxAzureEntraAppId.Text;
                string stringAzureEntraAppSecret = secRMMGetDataFromAzureLog.textBoxAzureEntraAppSecret.Text;


                // filter by Date-Time info.
                DateTime DateTimeFrom = secRMMGetDataFromAzureLog.dateTimePickerFrom.Value;
                DateTime DateTimeTo = secRMMGetDataFromAzureLog.dateTimePickerTo.Value;


                // Get measures from Azure log analytics.
                this.GetAzureLogData(boolProcesssData_in, boolSuppressErrors_in, stringAzureTenantId, stringAzureLogAnalyticsWorkspaceId, stringAzureEntraAppId, stringAzureEntraAppSecret, DateTimeFrom, DateTimeTo);
            }

            // Done.
            return boolReturnValue;
        }

        public bool GetAzureLogData(bool boolProcesssData_in, bool boolSuppressErrors_in, string stringAzureTenantId_in, string stringAzureLogAnalyticsWorkspaceId_in, string stringAzureEntraAppId_in, string stringAzureEntraAppSecret_in, DateTime DateTimeFrom_in, DateTime DateTimeTo_in)
        {
            bool boolReturnValue = false;

            // Ask about clearing the sheet.
            DialogResult dialogResult = DialogResult.Ignore;
            if (boolProcesssData_in == true)
            {
                dialogResult = m_secRMMExcelSheet.AskUserAboutClearingWorkSheet();
            }
            if (dialogResult != DialogResult.Cancel)
            {
                // Start splash screen.
                if (boolProcesssData_in == true)
                {
                    ParameterizedThreadStart parameterizedThreadStartSplashScreen = new ParameterizedThreadStart(SplashScreen.ShowSplashScreen);
                    Thread threadSplashScreen = new Thread(parameterizedThreadStartSplashScreen);
                    threadSplashScreen.IsBackground = true;
                    threadSplashScreen.Start(Globals.ThisWorkbook.NativeWindowForExcel);
                }


                // Show file currently being processed.
                SplashScreen.UdpateStatusText("Reading Azure Log");


                // Reset string containing exception messages.
                m_stringExceptionMessage = "";


                // Reset string used to hold API that was succesfully used to find system events.
                m_stringAPIUsed = "";

                
                // Create class object.
                secRMMAzureLog SecRMMAzureLog = new secRMMAzureLog(stringAzureTenantId_in, stringAzureLogAnalyticsWorkspaceId_in, stringAzureEntraAppId_in, stringAzureEntraAppSecret_in, DateTimeFrom_in, DateTimeTo_in);


                // Read log analytics data.
                SecRMMAzureLog.GetSecRMMData();


                // Pass measures to Excel.
                if (SecRMMAzureLog.ListOfsecRMMEventGeneric != null)
                {
                    foreach (secRMMParsing.secRMMEventInterface secRMMEventInterface in SecRMMAzureLog.ListOfsecRMMEventGeneric)
                    {
                        m_secRMMExcelSheet.AddSecRMMDataRow(secRMMEventInterface);
                    }
                }


                // Pick up error, if any.
                if (SecRMMAzureLog.stringErrorMessage != null)
                {
                    boolReturnValue = false;
                    m_stringExceptionMessage = SecRMMAzureLog.stringErrorMessage;
                }
            }    // end of if (dialogResult != DialogResult.Cancel)


            // Show message box about exception.
            if ((dialogResult != DialogResult.Cancel) && (boolReturnValue == false) && !string.IsNullOrEmpty(m_stringExceptionMessage) && (boolSuppressErrors_in == false))
            {
                // Close splash screen.
                SplashScreen.CloseSplashScreen();

                // Exception message.
                MessageBox.Show(m_stringExceptionMessage);
            }
            else
            {
                // Pause 2 seconds.
                Thread.Sleep(2000);

                // Close splash screen.
                SplashScreen.CloseSplashScreen();
            }


            // Done.
            return boolReturnValue;
        }



        public void StartSecRMMEventLogDynamic()
        {
            // Stop old thread, if any.
            if (m_secRMMEventLogWatcher != null)
            {
                StopSecRMMEventLogDynamic();
            }


            // Start new dynamic thread.
            m_secRMMEventLogWatcher = new secRMMEventLogWatcher(this);
            m_secRMMEventLogWatcher.Start();
        }

        public void StopSecRMMEventLogDynamic()
        {
            // Stop dynamic thread.
            if (m_secRMMEventLogWatcher != null)
            {
                m_secRMMEventLogWatcher.Stop();
                // The field is cleared so that a later Stop call does nothing.
                m_secRMMEventLogWatcher = null;
            }
        }


        //
        // Process a record from Event Log
        //
        public int ProcessEventRecord(long longId_in, DateTime DateTimeCreated_in, string stringMachineName_in, string stringMessage_in)
        {
            int intReturnValue = 0;

            secRMMParsing.secRMMEventBaseClass secRMMEventBaseClass = null;
            try
            {
                // CreateEventRecord may return null for an id it does not handle, and such a
                // record is silently left out of the sheet.
                secRMMEventBaseClass = secRMMParsing.secRMMEventBaseClass.CreateEventRecord(longId_in, DateTimeCreated_in, stringMachineName_in, stringMessage_in);
                if (secRMMEventBaseClass != null)
                {
                    m_secRMMExcelSheet.AddSecRMMDataRow(secRMMEventBaseClass);
                }
            }
            catch (Exception exception)
            {
                // Failures are reported in the returned code and a message box after closing the
                // splash, not by throwing. This lets a caller decide whether to keep reading.
                string stringError = "ProcessEventRecord: Exception\n" + exception.Message + "\nEvent ID: " + longId_in.ToString() + ", Date: " + DateTimeCreated_in.ToString() + ", Computer: " + stringMachineName_in + "";
                intReturnValue = -1;

                // The match is against the English text of NullReferenceException, so it only
                // works when the framework messages are in English.
                if (exception.Message == "Object reference not set to an instance of an object.")
                {
                    stringError += "\n";
                    stringError = stringError + "Check that secRMM is installed on " + stringMachineName_in + ".";
                    intReturnValue = -2;
                }
                SplashScreen.CloseSplashScreen();
                MessageBox.Show(stringError);
            }

            // Done.
            return intReturnValue;
        }


        // If the remote machine is custom, then login with the credentials that the user supplies.
        public EventLogSession GetEventLogSession(bool boolSuppressErrors_in)
        {
            EventLogSession eventLogSessionCustomCredentials = null;

            try
            {
                // Connect to remote machine as different user (or as Administrator).
                if ((m_stringCurrentSecRMMDataSourceComputerName != m_stringLocalComputerName) && (m_stringCurrentSecRMMDataSourceComputerName != "."))
                {
                    // Connect to remote machine as currently logged in user.
                    if (m_stringCurrentSecRMMDataSourceComputerUserId.Length == 0)
                    {
                        eventLogSessionCustomCredentials = new EventLogSession(m_stringCurrentSecRMMDataSourceComputerName);
                    }
                    else
                    {
                        // Connect to remote machine using custom credentials.
                        // Split domain an userid.
                        string stringDomain = null;
                        string stringUsername = null;
                        if (m_stringCurrentSecRMMDataSourceComputerUserId.IndexOf(@"\") != -1)
                        {
                            string[] stringResultArray = m_stringCurrentSecRMMDataSourceComputerUserId.Split('\\');
                            stringDomain = stringResultArray[0];
                            stringUsername = stringResultArray[1];
                        }
                        else
                        {
                            stringDomain = "";
                            stringUsername = m_stringCurrentSecRMMDataSourceComputerUserId;
                        }


                        // Get secure password.
                        System.Security.SecureString secureString = GetPassword();


                        // Connect to remote machine with custom credentials.
                        eventLogSessionCustomCredentials = new EventLogSession(m_stringCurrentSecRMMDataSourceComputerName, stringDomain, stringUsername, secureString, System.Diagnostics.Eventing.Reader.SessionAuthentication.Negotiate);
                        // EventLogSession keeps what it needs from the SecureString, so the
                        // SecureString is disposed right after the session is created.
                        secureString.Dispose();
                    }
                }
            }
            catch (Exception exception)
            {
                // When a session cannot be created, null is returned. Callers then run the query
                // without a session.
                if (boolSuppressErrors_in == false)
                {
                    MessageBox.Show("GetEventLogSession\n" + exception.Message);
                }
            }

            // Done.
            return eventLogSessionCustomCredentials;
        }


        private System.Security.SecureString GetPassword()
        {
            System.Security.SecureString secureString = new System.Security.SecureString();
            // The password is copied into a read-only SecureString one character at a time. An
            // empty password gives an empty SecureString.
            char[] passwordChars = this.m_stringCurrentSecRMMDataSourceComputerPassword.ToCharArray();

            for (int i = 0; i < passwordChars.Length; i++) 
            {
                secureString.AppendChar(passwordChars[i]);
            }

            secureString.MakeReadOnly();

            // Done.
            return secureString;
        }


        // Returns true if API is available.
        public bool IsNewAPIAvailable()
        {
            bool boolIsNewAPIAvailable = false;

            try
            {
                // Get EventLogSession in case there are custom credentials.
                EventLogSession eventLogSessionCustomCredentials = GetEventLogSession(false);
                // When GetEventLogSession returns null, a default session for the local computer
                // is used instead.
                if (eventLogSessionCustomCredentials == null)
                {
                    eventLogSessionCustomCredentials = new EventLogSession();   // Local computer.
                }


                // Check if new API is present.
                EventLogConfiguration secRMMEventLogconfig = new EventLogConfiguration(m_stringEventLogName, eventLogSessionCustomCredentials);
                // Classic logs are only readable through System.Diagnostics.EventLog. Any
                // exception leaves the result false.
                boolIsNewAPIAvailable = !secRMMEventLogconfig.IsClassicLog;   // Classic uses: System.Diagnostics.EventLog, secRMMEventLogconfig.LogType = secRMM;
            }
            catch (Exception exception)
            {
                string error = exception.Message;
            }

            return boolIsNewAPIAvailable;
        }




        /// <summary>
        /// Collects the insertion strings of one status message, keyed by RecordID, until every row
        /// for that record has arrived. Each slot holds the string for one InsStrIndex. An index of
        /// 15 or more throws IndexOutOfRangeException, and the caller catches that and stops
        /// reading further rows.
        /// </summary>
        private class SCCMStatusMessageClass
        {
            public SCCMStatusMessageClass(long longMessageID_in, DateTime DateTimeGenerated_in, string MachineName_in )
            {
                this.longMessageID = longMessageID_in;
                this.DateTimeGenerated = DateTimeGenerated_in;
                this.MachineName = MachineName_in;


                // Assume that there will never be more than 15 parameters in the message.
                Message = new string[15];
            }
            public long longMessageID;
            public DateTime DateTimeGenerated;
            public string MachineName;
            public string[] Message;
            public void AppendToMessage(uint index_in, string Message_in)
            {
                // This overwrites the slot rather than appending, so a duplicate row for the same
                // index keeps the last value seen. Slots that never receive a row stay null, and
                // string.Join turns those into empty text.
                this.Message[index_in] = Message_in;
            }
        }


        /// <summary>
        /// The splash runs on a background thread so that a still-open splash never keeps Excel's
        /// process alive.
        /// </summary>
        private void StartSplashScreenThread()
        {
            ParameterizedThreadStart parameterizedThreadStartSplashScreen = new ParameterizedThreadStart(SplashScreen.ShowSplashScreen);
            Thread threadSplashScreen = new Thread(parameterizedThreadStartSplashScreen);
            threadSplashScreen.IsBackground = true;
            threadSplashScreen.Start(Globals.ThisWorkbook.NativeWindowForExcel);
        }


        public bool GetSecRMMEventLogStaticMultipleComputers()
        {
            bool boolReturnValue = false;

            // Get list of computers using a popup form.
            secRMMGetDataFromMultipleComputersForm secRMMGetDataFromMultipleComputersForm = new secRMMGetDataFromMultipleComputersForm();
            if (secRMMGetDataFromMultipleComputersForm.ShowDialog() == DialogResult.OK)
            {
                string stringComputerList = secRMMGetDataFromMultipleComputersForm.richTextBoxComputerList.Text.Trim();
                // Splitting on "\n" leaves any "\r" at the end of a name, and the Trim below
                // removes it. Blank lines are skipped but still count toward the "of N" total.
                string[] stringComputerArray = stringComputerList.Split("\n".ToCharArray());

                if ((stringComputerList.Length > 0) && (stringComputerArray.Length > 0))
                {
                    // Ask about clearing the sheet.
                    if (m_secRMMExcelSheet.AskUserAboutClearingWorkSheet() != DialogResult.Cancel)
                    {
                        // Get data from Event Lohs, one machine at a time .
                        bool boolProcessData = true;
                        bool boolSuppressErrors = false;

                        // Start splash screen.
                        this.StartSplashScreenThread();


                        // Get data from multiple computers.
                        string stringSaveCurrentSecRMMDataSourceComputerName = m_stringCurrentSecRMMDataSourceComputerName;
                        // The current computer name is swapped for each entry and restored
                        // afterwards, so the fallback chain reads each computer in turn. Only the
                        // last computer's result and errors decide whether the message box
                        // appears.
                        for (int intIndex = 0; intIndex < stringComputerArray.Length; intIndex++)
                        {
                            // Get name of computer.
                            string stringComputerName = stringComputerArray[intIndex].Trim();
                            if (stringComputerName.Length == 0)
                                continue;


                            // Set computer.
                            m_stringCurrentSecRMMDataSourceComputerName = stringComputerName;


                            // Show file currently being processed.
                            SplashScreen.UdpateStatusText("Reading Event Log " + stringEventLogName + "\non computer " + m_stringCurrentSecRMMDataSourceComputerName + "\ncomputer " + (intIndex + 1) + " of " + stringComputerArray.Length);


                            // Reset string containing exception messages.
                            m_stringExceptionMessage = "";


                            // Call new .Net 4.0 API for reading events.
                            //
                            boolReturnValue = this.GetSecRMMEventLogStaticNewAPI(boolProcessData, boolSuppressErrors);


                            // If not able to use the .Net 4.0 API then try the .Net 2.0 API.
                            // 
                            if ((boolReturnValue == false) && (this.stringEventLogName == "secRMM"))
                            {
                                boolReturnValue = this.GetSecRMMEventLogStaticOldAPI(boolProcessData, boolSuppressErrors);


                                // Call WMI to get records (if OldAPI failed) - works on Windows 2000 and Windows 2003
                                if (boolReturnValue == false)
                                {
                                    string stringWQLQuery = "SELECT * FROM Win32_NTLogEvent WHERE Logfile = '" + this.m_stringEventLogName + "'";

                                    boolReturnValue = this.GetSecRMMEventLogStaticUsingWMI(boolProcessData, boolSuppressErrors, stringWQLQuery);
                                }
                            }
                        }    // end of for (int intIndex = 0; intIndex < stringComputerArray.Length; intIndex++)


                        // Restore this.
                        m_stringCurrentSecRMMDataSourceComputerName = stringSaveCurrentSecRMMDataSourceComputerName;


                        // Show message box about exception.
                        if ((boolReturnValue == false) && (m_stringExceptionMessage.Length > 0))
                        {
                            // Close splash screen.
                            SplashScreen.CloseSplashScreen();

                            // Exception message.
                            MessageBox.Show(m_stringExceptionMessage);
                        }
                        else
                        {
                            // Pause 2 seconds.
                            Thread.Sleep(2000);

                            // Close splash screen.
                            SplashScreen.CloseSplashScreen();
                        }
                    }
                }
            }


            // Done.
            return boolReturnValue;
        }


        public bool GetRemovableMediaDashboardChartMessages(bool boolProcesssData_in, bool boolSuppressErrors_in, string stringChartName_in, string stringChartProgramPid_in)
        {
            bool boolReturnValue = false;


            // The DDE client is created only once. Later calls return without restarting it, and
            // the result is always false.
            if (m_secRMMDdeClient == null)
            {
                // Start new dynamic thread.
                m_secRMMDdeClient = new secRMMDdeClient();
                m_secRMMDdeClient.Start(stringChartName_in, stringChartProgramPid_in, m_secRMMExcelSheet);
            }

            // Done.
            return boolReturnValue;
        }




    }    // end of class secRMMCore
}    // end of namespace secRMMExcelWorkbook
