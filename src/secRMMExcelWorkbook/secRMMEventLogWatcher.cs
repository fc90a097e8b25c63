using System;
using System.Diagnostics.Eventing.Reader;
using System.Windows.Forms;

namespace secRMMExcelWorkbook
{
    //
    // Receives new events of the current Event Log on the current computer and hands each one to
    // secRMMCore.ProcessEventRecord, which adds it to the sheet.
    //
    public class secRMMEventLogWatcher
    {
        private secRMMCore m_secRMMCore = null;
        private EventLogWatcher m_EventLogWatcher = null;


        public secRMMEventLogWatcher(secRMMCore secRMMCore_in)
        {
            m_secRMMCore = secRMMCore_in;
        }


        public void Start()
        {
            try
            {
                // Watch with the .Net 4.0 API (it reads classic logs too), with custom credentials if available.
                EventLogQuery EventLogQuery = new EventLogQuery(m_secRMMCore.stringEventLogName, PathType.LogName, "*");
                EventLogQuery.Session = m_secRMMCore.GetEventLogSession(false);
                m_EventLogWatcher = new EventLogWatcher(EventLogQuery);
                m_EventLogWatcher.EventRecordWritten += new EventHandler<EventRecordWrittenEventArgs>(EventLogWatcher_EventRecordWritten);
                m_EventLogWatcher.Enabled = true;
            }
            catch (Exception exception)
            {
                MessageBox.Show("secRMMEventLogWatcher\n" + exception.Message);
            }
        }


        public void Stop()
        {
            if (m_EventLogWatcher != null)
            {
                m_EventLogWatcher.Enabled = false;
                m_EventLogWatcher.Dispose();
                m_EventLogWatcher = null;
            }
        }


        private void EventLogWatcher_EventRecordWritten(object sender, EventRecordWrittenEventArgs e)
        {
            EventRecord eventRecord = e.EventRecord;

            // Skip records written when the user cancels the splash screen.
            if (eventRecord.Id == (int)secRMMParsing.secRMMEventIdMap.SECRMM_EVENT_ID_CANCEL_REQUEST)
            {
                return;
            }

            string stringMessage = eventRecord.FormatDescription();
            if (stringMessage == null)
            {
                stringMessage = eventRecord.Properties[0].Value.ToString();
            }
            m_secRMMCore.ProcessEventRecord(eventRecord.Id, (DateTime)eventRecord.TimeCreated, eventRecord.MachineName, stringMessage);
        }
    }
}
