/*
 * Exercises the workbook's reading options through a started Host: reading from a named computer,
 * reading a date range, reading a list of computers, and the row viewer opened by a double-click.
 * Each test writes events tagged with a new marker, so rows from other writes to the same log are
 * told apart, starts its own Host and quits it in finally. ClickAnswering fills dialogs from a
 * second thread through the form's Invoke. Rows are found by parsing the text that the host's show
 * command returns, where a line starts with its row number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ExcelHost;
using secRMMExcelWorkbook;
using Xunit;
using static secRMM.Tests.TestSupport;

namespace secRMM.Tests
{
    // Reading options (another computer, a date range, several computers) and the row viewer, each
    // through the host example's ribbon clicks. Dialogs are answered from another thread as a user would.
    public class ReadingOptionsTests
    {
        // Runs a ribbon click whose dialog the user fills and confirms with OK.
        static void ClickAnswering<T>(Host host, string control, Action<T> fill) where T : Form
        {
            // The click blocks this thread while its dialog is open, so filling and confirming
            // have to happen on the other thread.
            Answering(() => host.Execute("click " + control), () =>
            {
                // WaitForm polls the open forms for up to 30 s and throws if none of type T shows.
                T form = (T)WaitForm(f => f is T);
                // Controls are changed on the form's own thread; OK is pressed last so the values
                // are set before the form closes.
                form.Invoke(new Action(() => { fill(form); ((Button)form.Controls.Find("buttonOK", true)[0]).PerformClick(); }));
            });
        }

        // Data rows of "show" that hold the text: their row numbers.
        static List<int> Rows(Host host, string text)
        {
            // Skips the title line; the number before the first space of each remaining line is
            // its row number. An empty text matches every line.
            return host.Execute("show").Split('\n').Skip(1).Where(l => l.Contains(text)).Select(l => int.Parse(l.Split(' ')[0])).ToList();
        }

        static string Title(Host host)
        {
            // The first line of show is the sheet title, which names the data source.
            return host.Execute("show").Split('\n')[0];
        }

        [Fact]
        public void DataSourceAdvanced_AnotherComputerThenUnknownThenThisComputer()
        {
            // Eight hex digits of a new Guid, so this test's rows differ from any already in the
            // log.
            string marker = "adv" + Guid.NewGuid().ToString("N").Substring(0, 8);
            WriteEvent(400, marker);
            // Started after the write, so the event is already in the store when read.
            Host host = Host.Start(null);
            try
            {
                // Another computer (this machine by its name) with user and password: source, title, and the read goes there.
                ClickAnswering<secRMMDataSourceComputerForm>(host, "buttonDataSourceAdvanced", d =>
                {
                    ((RadioButton)d.Controls.Find("radioButtonRemoteComputer", true)[0]).Checked = true;
                    // The machine's own name, so the "remote" read finds the event just written.
                    d.textBoxRemoteComputer.Text = Environment.MachineName;
                    d.textBoxRemoteComputerUserId.Text = "TEST\\admin";
                    d.maskedTextBoxRemoteComputerPassword.Text = "secret";
                });
                // The title names the chosen computer once OK is pressed, before any read.
                Assert.Contains("Connected to " + Environment.MachineName, Title(host));
                host.Execute("click buttonGetExistingData");
                // Exactly one row: the marker event, read once.
                Assert.Single(Rows(host, marker));

                // An unknown computer: the code's error message, no crash, no rows. Read on secRMMCentral: the
                // classic-log fallback tried for secRMM is Mono's own EventLog, which reads this machine's store
                // whatever computer it is given.
                host.Execute("click buttonClearWorksheet");
                host.Execute("click checkBoxMultipleComputers");
                ClickAnswering<secRMMDataSourceComputerForm>(host, "buttonDataSourceAdvanced", d => d.textBoxRemoteComputer.Text = "nosuchcomputer");
                Assert.Contains("nosuchcomputer", Title(host));
                string message = null;
                Answering(() => host.Execute("click buttonGetExistingData"), () => message = AnswerMessageBox());
                // The read of an unknown computer ends in this message box text, not an exception.
                Assert.Contains("The RPC server is unavailable.", message);
                Assert.Empty(Rows(host, marker));

                // This computer again.
                ClickAnswering<secRMMDataSourceComputerForm>(host, "buttonDataSourceAdvanced", d => d.radioButtonLocalComputer.Checked = true);
                // Switching back to this computer changes the title to localhost.
                Assert.Contains("Connected to localhost", Title(host));
            }
            finally
            {
                host.Execute("quit");
            }
        }

        [Fact]
        public void GetExistingDataFiltered_OnlyEventsInsideTheRange()
        {
            string marker = "flt" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // Written 1.5 s before from is taken, so its time lies outside the range.
            WriteEvent(400, marker + "old");
            Thread.Sleep(1500);
            DateTime from = DateTime.Now;
            WriteEvent(400, marker + "new");
            Host host = Host.Start(null);
            try
            {
                ClickAnswering<secRMMGetExistingDataFilteredForm>(host, "buttonGetExistingDataFiltered", d =>
                {
                    d.dateTimePickerFrom.Value = from;
                    // The range runs one hour from the moment before the new event was written.
                    d.dateTimePickerTo.Value = from.AddHours(1);
                });
                // One row for the new event and none for the old, so the range filtered on event
                // time.
                Assert.Single(Rows(host, marker + "new"));
                Assert.Empty(Rows(host, marker + "old"));
            }
            finally
            {
                host.Execute("quit");
            }
        }

        [Fact]
        public void GetExistingDataBatch_UnreachableComputerDoesNotStopTheOthers()
        {
            string marker = "bat" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // Written to the secRMMCentral log, not the default one.
            WriteEvent(400, marker, "secRMMCentral");
            Host host = Host.Start(null);
            try
            {
                // secRMMCentral, for the reason given in the test above.
                host.Execute("click checkBoxMultipleComputers");
                ClickAnswering<secRMMGetDataFromMultipleComputersForm>(host, "buttonGetExistingDataBatch",
                    d => d.richTextBoxComputerList.Text = "nosuchcomputer\n" + Environment.MachineName);
                Assert.Single(Rows(host, marker));
            }
            finally
            {
                host.Execute("quit");
            }
        }

        [Fact]
        public void DoubleClickRow_ViewerShowsRowAndStepsOverHiddenRows()
        {
            string marker = "vw" + Guid.NewGuid().ToString("N").Substring(0, 8);
            WriteEvent(400, marker);
            // 402 takes the write layout, so this event is neither online nor offline.
            WriteEvent(402, marker);
            WriteEvent(403, marker);
            Host host = Host.Start(null);
            try
            {
                host.Execute("click buttonGetExistingData");
                List<int> rows = Rows(host, marker);
                Assert.Equal(3, rows.Count);
                // Online/Offline hides the write row between them.
                host.Execute("click checkBoxFilterOnlineOffline");
                // The filter hides the 402 row and keeps the other two with their row numbers.
                Assert.Equal(new[] { rows[0], rows[2] }, Rows(host, marker));
                // All visible rows, whatever their text, since other events in the log may sit
                // between the marker rows.
                List<int> visible = Rows(host, "");

                host.Execute("doubleclick " + rows[0]);
                secRMMEventViewerForm viewer = Application.OpenForms.OfType<secRMMEventViewerForm>().Single();
                DataGridView grid = (DataGridView)viewer.Controls.Find("dataGridView1", true)[0];
                // Reads a named property's value from the list the viewer's grid is bound to.
                Func<string, string> value = name => ((List<SecRMMProperty>)grid.DataSource).First(p => p.Name == name).Value;
                Assert.Equal("ONLINE", value("Event"));
                Assert.Contains(marker, value("User"));

                ((Button)viewer.Controls.Find("buttonDown", true)[0]).PerformClick();
                // Down moves to the next visible row number, passing over the hidden 402 row.
                Assert.Equal("secRMM Event Viewer: row " + visible[visible.IndexOf(rows[0]) + 1], viewer.Text);
                // Only when that next visible row is the marker's 403 row is its event name
                // checked.
                if (visible[visible.IndexOf(rows[0]) + 1] == rows[2])
                    Assert.Equal("OFFLINE", value("Event"));
                ((Button)viewer.Controls.Find("buttonUp", true)[0]).PerformClick();
                // Up comes back to the first marker row.
                Assert.Equal("secRMM Event Viewer: row " + rows[0], viewer.Text);
                viewer.Close();

                // Title and header rows open nothing.
                host.Execute("doubleclick 1");
                host.Execute("doubleclick 2");
                Assert.Empty(Application.OpenForms.OfType<secRMMEventViewerForm>());
            }
            finally
            {
                host.Execute("quit");
            }
        }
    }
}
