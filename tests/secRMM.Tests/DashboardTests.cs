/*
 * Runs the dashboard program and the host as child mono processes and talks to each through
 * redirected standard input and output. Run collects each process's output lines in a blocking
 * queue. WaitFor takes lines from a queue until one starts with the wanted prefix and drops the
 * rest, so a line passed over cannot be found by a later wait. Start launches the dashboard, hands
 * its pid to the host, and waits for the advise and ready lines. Execute sends one command and
 * gathers lines until "ok", and Dispose kills whatever is still running.
 */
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
    public class DashboardTests : IDisposable
    {
        readonly BlockingCollection<string> m_DashboardLines = new BlockingCollection<string>(), m_HostLines = new BlockingCollection<string>();
        Process m_Dashboard, m_Host;

        static Process Run(string exe, string arguments, BlockingCollection<string> lines)
        {
            // The executable's path is quoted so that a base directory containing spaces stays one
            // argument.
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe) + "\" " + arguments)
            { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory };
            Process process = Process.Start(info);
            // The handler is attached before BeginOutputReadLine. A null Data marks the end of the
            // stream and is not queued.
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lines.Add(e.Data); };
            process.BeginOutputReadLine();
            return process;
        }

        static string WaitFor(BlockingCollection<string> lines, string start)
        {
            string line;
            // Each take waits at most 30 seconds. Lines that do not match are dropped.
            while (lines.TryTake(out line, 30000))
                if (line.StartsWith(start)) return line;
            throw new TimeoutException("no line starting with " + start);
        }

        // The dashboard serves the chart, then starts the workbook, which connects and asks to be advised.
        void Start()
        {
            m_Dashboard = Run("Dashboard.exe", "\"Write Completed\"", m_DashboardLines);
            // The line reads "pid <number>", and the second word is passed to the host.
            string pid = WaitFor(m_DashboardLines, "pid ").Split(' ')[1];
            m_Host = Run("ExcelHost.exe", "\"Write Completed\" \"Removable Media Dashboard - Write Completed\" " + pid, m_HostLines);
            // The advise line carries the pid directly followed by the chart name.
            WaitFor(m_DashboardLines, "advise " + pid + "Write Completed");
            WaitFor(m_HostLines, "ready");
        }

        // What the host answers to one command.
        string Execute(string command)
        {
            m_Host.StandardInput.WriteLine(command);
            string output = "";
            // An empty prefix matches any line. Every line before "ok" belongs to this command's
            // answer.
            for (string line = WaitFor(m_HostLines, ""); line != "ok"; line = WaitFor(m_HostLines, "")) output += line + "\n";
            return output;
        }

        public void Dispose()
        {
            foreach (Process process in new[] { m_Host, m_Dashboard })
                if (process != null && !process.HasExited) process.Kill();
        }

        [Fact]
        public void Chart_workbook_shows_the_advised_events_and_closes_with_the_conversation()
        {
            // Six random hex characters that tell this run's events apart from older entries in
            // the log.
            string marker = "dde" + Guid.NewGuid().ToString("N").Substring(0, 6);
            TestSupport.WriteEvent(400, marker);
            TestSupport.WriteEvent(403, marker);

            Start();
            m_Dashboard.StandardInput.WriteLine("send");
            WaitFor(m_DashboardLines, "sent ");

            string shown = "";
            // Polls at most 100 times at 200 ms until two rows with the marker are shown.
            for (int i = 0; i < 100 && shown.Split('\n').Count(l => l.Contains(marker)) < 2; i++)
            {
                System.Threading.Thread.Sleep(200);
                shown = Execute("show");
            }
            Assert.Contains("sheet", shown);
            Assert.Contains("Write Completed:Removable Media Dashboard - Write Completed", shown);
            Assert.Contains(shown.Split('\n'), l => l.Contains(" [rgbGreen] ONLINE |") && l.Contains(marker));
            Assert.Contains(shown.Split('\n'), l => l.Contains(" [rgbBlue] OFFLINE |") && l.Contains(marker));

            m_Dashboard.StandardInput.WriteLine("quit");
            // The host must exit on its own once the dashboard quits. On failure, the message
            // lists the lines still queued from both processes.
            Assert.True(m_Host.WaitForExit(20000), "the host did not end with the conversation: " + string.Join("/", m_HostLines) + " " + string.Join("/", m_DashboardLines));
        }

        [Fact]
        public void A_data_source_click_keeps_the_dashboard_title()
        {
            Start();

            // Clicking a data source must keep the dashboard's chart title on the sheet.
            Assert.Equal("checkBoxSCCM checked True\n", Execute("click checkBoxSCCM"));
            Assert.StartsWith("sheet secRMM: Connected to Removable Media Dashboard, Chart: Write Completed: Write Completed\n", Execute("show"));
        }
    }
}
