// Stand-in for the Windows event-log reader API (System.Diagnostics.Eventing.Reader, wevtapi), which Mono lacks.
// It hands on to Mono's classic file-backed EventLog store (MONO_EVENTLOG_TYPE=local:<folder>):
//  - PathType.LogName reads new System.Diagnostics.EventLog(name).Entries; a log that does not exist throws
//    EventLogNotFoundException. The Id is the plain event id (low 16 bits of the entry's InstanceId, as on Windows).
//  - A session for this machine (null, "localhost", ".", Environment.MachineName, Dns.GetHostName()) reads the
//    local store; any other computer throws EventLogException "The RPC server is unavailable." when it is read.
//  - Queries: "*" (or empty) reads all; "*[System[TimeCreated[@SystemTime>='<UTC>Z' and @SystemTime<='<UTC>Z']]]"
//    keeps the events inside the range; any other query throws EventLogException.
//  - PathType.FilePath reads an archive file in this stand-in's own plain text format (real .evtx/.evt files
//    are binary and not read here). Archive format, UTF-8, one event a line, four tab-separated fields:
//        <event id> TAB <UTC time, yyyy-MM-ddTHH:mm:ss.fffZ> TAB <machine name> TAB <message>
//    In the message a backslash is written "\\", a newline "\n", a carriage return "\r", a tab "\t".
//    Empty lines and lines starting with '#' are skipped. The agent stand-in (secRMMAgent export) writes such files.
//  - EventLogWatcher polls the store twice a second.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Text.RegularExpressions;
using System.Threading;

namespace System.Diagnostics.Eventing.Reader
{
    public enum PathType { LogName = 1, FilePath = 2 }

    public enum SessionAuthentication { Default = 0, Negotiate = 1 }

    public class EventLogException : Exception
    {
        public EventLogException(string message) : base(message) { }
    }

    public class EventLogNotFoundException : EventLogException
    {
        public EventLogNotFoundException(string message) : base(message) { }
    }

    public class EventLogSession : IDisposable
    {
        internal readonly string m_stringComputer;

        public EventLogSession() { }
        public EventLogSession(string path) { m_stringComputer = path; }
        public EventLogSession(string path, string domain, string user, SecureString password, SessionAuthentication logOnType) { m_stringComputer = path; }
        public void Dispose() { }

        // Throws as an unreachable remote computer does on Windows; this machine's names read the local store.
        internal static void CheckReachable(EventLogSession session)
        {
            string c = session == null ? null : session.m_stringComputer;
            if (string.IsNullOrEmpty(c) || c == "." || string.Equals(c, "localhost", StringComparison.OrdinalIgnoreCase)
                || string.Equals(c, Environment.MachineName, StringComparison.OrdinalIgnoreCase)
                || string.Equals(c, Net.Dns.GetHostName(), StringComparison.OrdinalIgnoreCase))
                return;
            throw new EventLogException("The RPC server is unavailable.");
        }
    }

    public class EventLogQuery
    {
        internal readonly string m_stringPath;
        internal readonly PathType m_PathType;
        internal readonly string m_stringQuery;

        public EventLogQuery(string path, PathType pathType, string query)
        {
            m_stringPath = path;
            m_PathType = pathType;
            m_stringQuery = query;
        }

        public EventLogSession Session { get; set; }

        // All records the query selects, oldest first.
        internal List<EventRecord> ReadAll()
        {
            EventLogSession.CheckReachable(Session);
            List<EventRecord> list = m_PathType == PathType.FilePath ? ReadArchive(m_stringPath) : ReadLog(m_stringPath, 0);
            if (string.IsNullOrEmpty(m_stringQuery) || m_stringQuery == "*")
                return list;
            Match m = Regex.Match(m_stringQuery, @"^\*\[System\[TimeCreated\[@SystemTime>='([^']+)' and @SystemTime<='([^']+)'\]\]\]$");
            if (!m.Success)
                throw new EventLogException("The specified query is invalid.");
            DateTime from = ParseUtc(m.Groups[1].Value), to = ParseUtc(m.Groups[2].Value);
            return list.Where(r => r.TimeCreated.Value.ToUniversalTime() >= from && r.TimeCreated.Value.ToUniversalTime() <= to).ToList();
        }

        private static DateTime ParseUtc(string s)
        {
            // XPath times carry up to 9 fraction digits; DateTime parses 7.
            Match m = Regex.Match(s, @"^([^.Z]+)(\.\d{1,7})?\d*Z$");
            if (!m.Success)
                throw new EventLogException("The specified query is invalid.");
            return DateTime.ParseExact(m.Groups[1].Value + (m.Groups[2].Success ? m.Groups[2].Value : ".0"), "yyyy-MM-ddTHH:mm:ss.FFFFFFF",
                CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        }

        // Entries of a log in Mono's store, from index intFirst (0-based) on.
        internal static List<EventRecord> ReadLog(string stringLogName, int intFirst)
        {
            if (string.IsNullOrEmpty(stringLogName) || !EventLog.Exists(stringLogName))
                throw new EventLogNotFoundException("The specified channel could not be found. Check channel configuration.");
            List<EventRecord> list = new List<EventRecord>();
            using (EventLog eventLog = new EventLog(stringLogName))
            {
                EventLogEntryCollection entries = eventLog.Entries;
                for (int i = intFirst; i < entries.Count; i++)
                {
                    EventLogEntry e = entries[i];
                    list.Add(new EventRecord((int)(e.InstanceId & 0xFFFF), DateTime.SpecifyKind(e.TimeGenerated, DateTimeKind.Local),
                        e.MachineName, e.Message, e.ReplacementStrings));
                }
            }
            return list;
        }

        internal static int CountLog(string stringLogName)
        {
            using (EventLog eventLog = new EventLog(stringLogName))
                return eventLog.Entries.Count;
        }

        private static List<EventRecord> ReadArchive(string stringFile)
        {
            if (!File.Exists(stringFile))
                throw new EventLogNotFoundException("The system cannot find the file specified.");
            List<EventRecord> list = new List<EventRecord>();
            foreach (string line in File.ReadAllLines(stringFile))
            {
                if (line.Length == 0 || line[0] == '#')
                    continue;
                string[] f = line.Split(new char[] { '\t' }, 4);
                if (f.Length != 4)
                    throw new EventLogException("The event log file is corrupted.");
                string stringMessage = Regex.Unescape(f[3]);
                DateTime t = DateTime.ParseExact(f[1], "yyyy-MM-ddTHH:mm:ss.FFFFFFFZ", CultureInfo.InvariantCulture,
                    DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal).ToLocalTime();
                list.Add(new EventRecord(int.Parse(f[0], CultureInfo.InvariantCulture), t, f[2], stringMessage, new string[] { stringMessage }));
            }
            return list;
        }
    }

    public class EventProperty
    {
        internal EventProperty(object value) { Value = value; }
        public object Value { get; private set; }
    }

    public class EventRecord
    {
        private readonly string m_stringMessage;

        internal EventRecord(int id, DateTime timeCreated, string machineName, string message, string[] properties)
        {
            Id = id;
            TimeCreated = timeCreated;
            MachineName = machineName;
            m_stringMessage = message;
            Properties = (properties ?? new string[0]).Select(p => new EventProperty(p)).ToList();
        }

        public int Id { get; private set; }
        public DateTime? TimeCreated { get; private set; }
        public string MachineName { get; private set; }
        public IList<EventProperty> Properties { get; private set; }
        public string FormatDescription() { return m_stringMessage; }
    }

    public class EventLogReader : IDisposable
    {
        private readonly List<EventRecord> m_ListRecords;
        private int m_intNext;

        public EventLogReader(EventLogQuery eventQuery)
        {
            if (eventQuery == null)
                throw new ArgumentNullException("eventQuery");
            m_ListRecords = eventQuery.ReadAll();
        }

        // Next record, or null at the end.
        public EventRecord ReadEvent()
        {
            return m_intNext < m_ListRecords.Count ? m_ListRecords[m_intNext++] : null;
        }

        public void Dispose() { m_intNext = m_ListRecords.Count; }
    }

    public class EventLogConfiguration
    {
        public EventLogConfiguration(string logName, EventLogSession session)
        {
            EventLogSession.CheckReachable(session);
            if (string.IsNullOrEmpty(logName) || !EventLog.Exists(logName))
                throw new EventLogNotFoundException("The specified channel could not be found. Check channel configuration.");
        }

        // Every log of Mono's store is a classic (EventLog API) log.
        public bool IsClassicLog { get { return true; } }
    }

    public sealed class EventRecordWrittenEventArgs : EventArgs
    {
        internal EventRecordWrittenEventArgs(EventRecord record) { EventRecord = record; }
        public EventRecord EventRecord { get; private set; }
    }

    // Reports events written to the query's log after Enabled is set (a LogName query only, as on Windows).
    public class EventLogWatcher : IDisposable
    {
        private readonly EventLogQuery m_EventLogQuery;
        private Timer m_Timer;
        private int m_intSeen;

        public EventLogWatcher(EventLogQuery eventQuery)
        {
            m_EventLogQuery = eventQuery;
        }

        public event EventHandler<EventRecordWrittenEventArgs> EventRecordWritten;

        public bool Enabled
        {
            get { return m_Timer != null; }
            set
            {
                if (value && m_Timer == null)
                {
                    EventLogSession.CheckReachable(m_EventLogQuery.Session);
                    m_intSeen = EventLogQuery.ReadLog(m_EventLogQuery.m_stringPath, 0).Count;
                    m_Timer = new Timer(Poll, null, 500, 500);
                }
                else if (!value && m_Timer != null)
                {
                    m_Timer.Dispose();
                    m_Timer = null;
                }
            }
        }

        private void Poll(object state)
        {
            if (!Monitor.TryEnter(this))
                return;
            try
            {
                int intCount = EventLogQuery.CountLog(m_EventLogQuery.m_stringPath);
                if (intCount < m_intSeen)
                    m_intSeen = 0;   // the log was cleared
                if (intCount <= m_intSeen)
                    return;
                List<EventRecord> list = EventLogQuery.ReadLog(m_EventLogQuery.m_stringPath, m_intSeen);
                m_intSeen += list.Count;
                foreach (EventRecord record in list)
                {
                    EventHandler<EventRecordWrittenEventArgs> handler = EventRecordWritten;
                    if (handler != null && m_Timer != null)
                        handler(this, new EventRecordWrittenEventArgs(record));
                }
            }
            catch (Exception)
            {
                // The store could not be read now; the next poll tries again.
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        public void Dispose() { Enabled = false; }
    }
}
