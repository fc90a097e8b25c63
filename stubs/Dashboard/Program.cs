// Stand-in for the management console's Removable Media Dashboard, as far as it talks to the
// workbook: a DDE server "RemovableMediaDdeServer" serving the topic <own pid><chart name>.
// Usage: mono Dashboard.exe <chart name>; then type "send" to advise the events of the agent's
// event log "secRMM" not sent yet (one parsed, binary serialized event per advise), and "quit"
// (or end the input) to end the conversation and exit.
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Dashboard
{
    class DashboardDdeServer : NDde.Server.DdeServer
    {
        public DashboardDdeServer(string topic) : base("RemovableMediaDdeServer", topic) { }

        protected override string OnRequest(string item)
        {
            // "AssemblyLocation": the dashboard's chart control library, beside the dashboard.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "secRMMRemovableMediaChartsUserControl.dll");
        }

        protected override void OnStartAdvise(string item)
        {
            Console.WriteLine("advise " + item);
        }
    }

    static class Program
    {
        static int Main(string[] args)
        {
            string l_stringTopic = Process.GetCurrentProcess().Id + args[0];
            DashboardDdeServer l_DdeServer = new DashboardDdeServer(l_stringTopic);
            l_DdeServer.Register();
            Console.WriteLine("pid {0} topic {1}", Process.GetCurrentProcess().Id, l_stringTopic);

            int l_intSent = 0;
            string l_stringLine;
            while ((l_stringLine = Console.ReadLine()) != null && l_stringLine.Trim() != "quit")
            {
                if (l_stringLine.Trim() != "send") continue;
                EventLogEntryCollection l_Entries = new EventLog("secRMM").Entries;
                for (; l_intSent < l_Entries.Count; ++l_intSent)
                {
                    EventLogEntry l_Entry = l_Entries[l_intSent];
                    secRMMParsing.secRMMEventBaseClass l_Event = secRMMParsing.secRMMEventBaseClass.CreateEventRecord(l_Entry.InstanceId, l_Entry.TimeGenerated, l_Entry.MachineName, l_Entry.Message);
                    if (l_Event == null) continue;
                    MemoryStream l_MemoryStream = new MemoryStream();
                    new BinaryFormatter().Serialize(l_MemoryStream, l_Event);
                    l_DdeServer.Advise(l_stringTopic, l_MemoryStream.ToArray());
                }
                Console.WriteLine("sent {0}", l_intSent);
            }
            l_DdeServer.Disconnect();
            Console.WriteLine("disconnected");
            return 0;
        }
    }
}
