using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace secRMM.Tests
{
    /// <summary>
    /// The dashboard's chart workbook: the stand-in dashboard and the host example run as their own
    /// processes, as the dashboard starts Excel with its chart name, window title and pid on the
    /// command line (the workbook reads them from its process's command line).
    /// </summary>
    public class DashboardTests
    {

        static Process Run(string exe, string arguments, BlockingCollection<string> lines)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe) + "\" " + arguments)
            { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory };
            Process process = Process.Start(info);
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lines.Add(e.Data); };
            process.BeginOutputReadLine();
            return process;
        }

        static string WaitFor(BlockingCollection<string> lines, string start)
        {
            string line;
            while (lines.TryTake(out line, 30000))
                if (line.StartsWith(start)) return line;
            throw new TimeoutException("no line starting with " + start);
        }

        [Fact]
        public void Chart_workbook_shows_the_advised_events_and_closes_with_the_conversation()
        {
            string marker = "dde" + Guid.NewGuid().ToString("N").Substring(0, 6);
            TestSupport.WriteEvent(400, marker);
            TestSupport.WriteEvent(403, marker);

            BlockingCollection<string> dashboardLines = new BlockingCollection<string>(), hostLines = new BlockingCollection<string>();
            Process dashboard = Run("Dashboard.exe", "\"Write Completed\"", dashboardLines);
            Process host = null;
            try
            {
                string pid = WaitFor(dashboardLines, "pid ").Split(' ')[1];
                host = Run("ExcelHost.exe", "\"Write Completed\" \"Removable Media Dashboard - Write Completed\" " + pid, hostLines);
                WaitFor(dashboardLines, "advise " + pid + "Write Completed");
                dashboard.StandardInput.WriteLine("send");
                WaitFor(dashboardLines, "sent ");

                string shown = "";
                for (int i = 0; i < 100 && shown.Split('\n').Count(l => l.Contains(marker)) < 2; i++)
                {
                    System.Threading.Thread.Sleep(200);
                    host.StandardInput.WriteLine("show");
                    shown = "";
                    for (string line = WaitFor(hostLines, ""); line != "ok"; line = WaitFor(hostLines, "")) shown += line + "\n";
                }
                Assert.Contains("sheet", shown);
                Assert.Contains("Write Completed:Removable Media Dashboard - Write Completed", shown);
                Assert.Contains(shown.Split('\n'), l => l.Contains(" [rgbGreen] ONLINE |") && l.Contains(marker));
                Assert.Contains(shown.Split('\n'), l => l.Contains(" [rgbBlue] OFFLINE |") && l.Contains(marker));

                dashboard.StandardInput.WriteLine("quit");
                Assert.True(host.WaitForExit(20000), "the host did not end with the conversation: " + string.Join("/", hostLines) + " " + string.Join("/", dashboardLines));
            }
            finally
            {
                if (host != null && !host.HasExited) host.Kill();
                if (!dashboard.HasExited) dashboard.Kill();
            }
        }
    }
}
