// Stand-in for the secRMM endpoint agent: writes secRMM events into the event log through Mono's file-backed
// EventLog store (MONO_EVENTLOG_TYPE=local:<folder>), the store the workbook reads, and exports a log to an
// archive file in the plain text format the event-log reader stand-in reads (see stubs/EventLogReader).
//   secRMMAgent write <id> <message text...> [--log <name>]   (source "secRMMAgent", log "secRMM" by default)
//   secRMMAgent export <file> [log]
// The message text is what the parsing library reads, in lines, e.g. for 400 (ONLINE) from bash:
//   secRMMAgent write 400 $'Removable Media Security Application: device online\r\nDrive: E:, Volume: STICK, Desc: USB Disk,
//     SerialNumber: 1234, Model: Kingston\r\nStatus: online\r\nUser: CONTOSO\\bob, SID: S-1-5-21-7'  (one line in the shell)
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

static class Agent
{
    static int Main(string[] args)
    {
        if (args.Length >= 3 && args[0] == "write")
        {
            int i = Array.IndexOf(args, "--log");
            string stringLog = i > 0 && i + 1 < args.Length ? args[i + 1] : "secRMM";
            string stringSource = stringLog == "secRMM" ? "secRMMAgent" : "secRMMAgent " + stringLog;
            if (!EventLog.SourceExists(stringSource))
                EventLog.CreateEventSource(stringSource, stringLog);
            string stringMessage = string.Join(" ", args.Skip(2).Take((i > 0 ? i : args.Length) - 2));
            EventLog.WriteEntry(stringSource, stringMessage, EventLogEntryType.Information, int.Parse(args[1]));
            return 0;
        }
        if (args.Length >= 2 && args[0] == "export")
        {
            // One event a line: id TAB UTC time TAB machine TAB message (backslash, newline, CR, tab escaped).
            using (EventLog eventLog = new EventLog(args.Length > 2 ? args[2] : "secRMM"))
                File.WriteAllLines(args[1], eventLog.Entries.Cast<EventLogEntry>().Select(e => (e.InstanceId & 0xFFFF) + "\t"
                    + e.TimeGenerated.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture) + "\t" + e.MachineName + "\t"
                    + e.Message.Replace("\\", "\\\\").Replace("\r", "\\r").Replace("\n", "\\n").Replace("\t", "\\t")));
            return 0;
        }
        Console.Error.WriteLine("usage: secRMMAgent write <id> <message text> [--log <name>] | secRMMAgent export <file> [log]");
        return 1;
    }
}
