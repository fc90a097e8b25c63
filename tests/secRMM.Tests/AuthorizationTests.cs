/*
 * Drives the secRMM authorization dialogs end to end through the host's ribbon clicks, and checks
 * both what they show and what they write to the property file. The constructor copies the shipped
 * property file to a temp path and points SECRMM_WMI_PROPERTIES at that copy, so each test's saves
 * land in a file that Dispose deletes. Click runs the host command on the test thread while a
 * background thread plays the user. That thread waits for forms by name, runs control actions on
 * the UI thread through Do, Find and ClickRow, and reads results back with GridValue. An exception
 * on that thread, or a form left visible, is stored in m_Exception and fails the test after the
 * click returns.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ExcelHost;
using Xunit;
using static secRMM.Tests.TestSupport;

namespace secRMM.Tests
{
    // The Authorization jobs, through the host example's ribbon clicks. Dialogs are answered from another thread;
    // each test works on a fresh copy of the WMI stand-in's property file.
    public class AuthorizationTests : IDisposable
    {
        /// <summary>
        /// A temp file created for each test instance. It receives the copied property file and is
        /// deleted in Dispose.
        /// </summary>
        private readonly string m_stringPropertyFile = Path.GetTempFileName();
        private readonly Host m_Host;
        /// <summary>
        /// Written by the user thread in Click and read by the test thread after Join. The catch
        /// records the user part's own exception first, and the left-open check only fills it when
        /// it is still empty.
        /// </summary>
        private Exception m_Exception;

        public AuthorizationTests()
        {
            // Overwrite is true because GetTempFileName has already created the file empty.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "secRMMWMIProvider.properties"), m_stringPropertyFile, true);
            // Set before Host.Start, so the host is started with the variable already pointing at
            // this test's copy.
            Environment.SetEnvironmentVariable("SECRMM_WMI_PROPERTIES", m_stringPropertyFile);
            m_Host = Host.Start(new string[0]);
        }

        public void Dispose()
        {
            // Cleared before the file is deleted, so nothing started later is pointed at a path
            // that no longer exists.
            Environment.SetEnvironmentVariable("SECRMM_WMI_PROPERTIES", null);
            File.Delete(m_stringPropertyFile);
        }

        // Runs the user's part on another thread while the click shows its dialogs.
        private void Click(string stringControl, Action actionUser)
        {
            // A background thread, so a user part stuck waiting does not keep the process alive
            // after Join gives up.
            Thread thread = new Thread(() =>
            {
                // The exception is kept instead of ending the thread, and Assert.Null reports it
                // once the click has returned.
                try { actionUser(); }
                catch (Exception exception) { m_Exception = exception; }
                // Closes what is left open (e.g. an unexpected message box) so the click returns.
                Thread.Sleep(300);
                // ToArray takes a snapshot because closing forms changes OpenForms. Reverse closes
                // the most recently opened form (for example a message box) before the form it
                // sits over.
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(x => x.Visible).Reverse().ToArray())
                {
                    m_Exception = m_Exception ?? new Exception(form.GetType().Name + " '" + form.Text + "' was left open");
                    // Close must run on the form's UI thread, so it goes through Invoke.
                    form.Invoke((Action)form.Close);
                }
            }) { IsBackground = true };
            thread.Start();
            // This call returns only once every dialog the click opened has been closed, either by
            // the user part or by the cleanup above.
            m_Host.Execute("click " + stringControl);
            // The user part gets at most 30 seconds before the test fails.
            Assert.True(thread.Join(30000), "the user's part did not finish");
            Assert.Null(m_Exception);
        }

        private static void WaitClosed(Form form)
        {
            // Polls at most 200 times at 100 ms, which is about 20 seconds, until the form is
            // disposed or hidden.
            for (int i = 0; i < 200 && !form.IsDisposed && form.Visible; i++) { Thread.Sleep(100); }
            // Lets the caller of ShowDialog go on first.
            Thread.Sleep(500);
        }

        private static T Find<T>(Form form, string stringName) where T : Control
        {
            // Searches nested containers as well. Indexing [0] throws when no control has the
            // name, and Click records that exception.
            return (T)form.Controls.Find(stringName, true)[0];
        }

        /// <summary>
        /// Invoke blocks the user thread until the action has run on the form's UI thread.
        /// </summary>
        private static void Do(Form form, Action action) { form.Invoke(action); }

        // Clicks the grid row of the named setting; the editor it opens is answered by the caller.
        private static void ClickRow(Form formAuthorization, string stringName)
        {
            // BeginInvoke does not wait, so the user thread is not held while the editor opened by
            // the click is shown.
            formAuthorization.BeginInvoke((Action)(() =>
            {
                DataGridView grid = Find<DataGridView>(formAuthorization, "dataGridView1");
                // First throws when no row has the name in column 0.
                DataGridViewRow row = grid.Rows.Cast<DataGridViewRow>().First(x => (string)x.Cells[0].Value == stringName);
                // OnCellClick is protected, so reflection calls it with column 0 and the row's
                // index, raising CellClick as a real click would.
                typeof(DataGridView).GetMethod("OnCellClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { new DataGridViewCellEventArgs(0, row.Index) });
            }));
        }

        private static string GridValue(Form formAuthorization, string stringName)
        {
            // Column 0 holds the setting's name and column 1 holds the value the grid shows.
            return (string)formAuthorization.Invoke((Func<string>)(() => (string)Find<DataGridView>(formAuthorization, "dataGridView1").Rows
                .Cast<DataGridViewRow>().First(x => (string)x.Cells[0].Value == stringName).Cells[1].Value));
        }

        [Fact]
        public void AuthorizationShowsThisComputersSettings()
        {
            // boolDebug starts true, so the assertion fails if the user part never gets to read
            // it.
            string stringCDROM = null, stringFloppy = null;
            bool boolDebug = true;
            Click("buttonAuthorization", () =>
            {
                Form form = WaitForm("secRMMAuthorizationForm");
                stringCDROM = GridValue(form, "MonitorCDROMAndDVD");
                stringFloppy = GridValue(form, "MonitorFloppyDrive");
                // True only when some row's name is DebugSecRMM. The test expects no such row.
                boolDebug = (bool)form.Invoke((Func<bool>)(() => Find<DataGridView>(form, "dataGridView1").Rows.Cast<DataGridViewRow>().Any(x => (string)x.Cells[0].Value == "DebugSecRMM")));
                Do(form, () => form.Close());
            });
            Assert.Equal("on", stringCDROM);
            Assert.Equal("", stringFloppy);
            Assert.False(boolDebug);
        }

        [Fact]
        public void SwitchEditorSavesAndGridShowsIt()
        {
            string stringGrid = null;
            Click("buttonAuthorization", () =>
            {
                Form form = WaitForm("secRMMAuthorizationForm");
                ClickRow(form, "MonitorFloppyDrive");
                Form formEditor = WaitForm("FormForCheckBoxSecRMMProperties");
                // Ticks the box and presses OK in one UI call. The file is then expected to hold
                // MonitorFloppyDrive~-1.
                Do(formEditor, () => { Find<CheckBox>(formEditor, "checkBoxSecRMMPropertyValue").Checked = true; Find<Button>(formEditor, "buttonOK").PerformClick(); });
                // The grid is read only after the editor has closed, so the row already shows the
                // saved value.
                WaitClosed(formEditor);
                stringGrid = GridValue(form, "MonitorFloppyDrive");
                Do(form, () => form.Close());
            });
            Assert.Equal("on", stringGrid);
            Assert.Contains("MonitorFloppyDrive~-1", File.ReadAllLines(m_stringPropertyFile));
        }

        [Fact]
        public void ListEditorRefusesUnfilledTokenThenSavesPickedUser()
        {
            string stringRefused = null, stringGrid = null;
            Click("buttonAuthorization", () =>
            {
                Form form = WaitForm("secRMMAuthorizationForm");
                ClickRow(form, "AllowedUsers");
                Form formEditor = WaitForm("FormForTextBoxSecRMMProperties");
                // A token whose '?' is not filled in, which the editor refuses with a message box.
                Do(formEditor, () => Find<TextBox>(formEditor, "textBoxSecRMMPropertyValue").Text = "<AD:Group:?>");
                // BeginInvoke, because OK shows a modal message box that AnswerMessageBox then
                // answers.
                formEditor.BeginInvoke((Action)(() => Find<Button>(formEditor, "buttonOK").PerformClick()));
                stringRefused = AnswerMessageBox();
                // Mono closes a modal form whose DialogResult was set by its OK button even though the click handler
                // sets it back to None; the refused value is not saved either way, and the user opens the editor again.
                Thread.Sleep(500);
                // If the editor is gone, the row is clicked again, so the rest of the steps work
                // whichever way the form behaved.
                if (formEditor.IsDisposed || !formEditor.Visible)
                {
                    ClickRow(form, "AllowedUsers");
                    formEditor = WaitForm("FormForTextBoxSecRMMProperties");
                }
                // The user picker puts a local account in place of the selected entry only (not of "bin" in "sbin");
                // the advanced editor drops the repeated entry.
                Do(formEditor, () => { TextBox textBox = Find<TextBox>(formEditor, "textBoxSecRMMPropertyValue"); textBox.Text = "bin;sbin"; textBox.Select(0, 3); });
                // The helper opens the user picker modally, so it is clicked without waiting.
                formEditor.BeginInvoke((Action)(() => Find<Button>(formEditor, "buttonDialogHelper").PerformClick()));
                Form formPicker = WaitForm("Select Users");
                // Picking "root" turns "bin;sbin" into "localhost\root;sbin".
                Do(formPicker, () => { ListBox list = Find<ListBox>(formPicker, "listBoxUsers"); list.SelectedItem = "root"; Find<Button>(formPicker, "buttonOK").PerformClick(); });
                WaitClosed(formPicker);
                // Appends the same entry again, giving "localhost\root;sbin;localhost\root". After
                // the advanced editor's OK, the expected result is "localhost\root;sbin".
                Do(formEditor, () => Find<TextBox>(formEditor, "textBoxSecRMMPropertyValue").Text += ";localhost\\root");
                formEditor.BeginInvoke((Action)(() => Find<Button>(formEditor, "buttonAdvancedEditor").PerformClick()));
                Form formAdvanced = WaitForm("FormForAdvancedEditor");
                Do(formAdvanced, () => Find<Button>(formAdvanced, "buttonOK").PerformClick());
                WaitClosed(formAdvanced);
                Do(formEditor, () => Find<Button>(formEditor, "buttonOK").PerformClick());
                WaitClosed(formEditor);
                stringGrid = GridValue(form, "AllowedUsers");
                Do(form, () => form.Close());
            });
            Assert.Equal("Please replace the '?' with a property name.", stringRefused);
            Assert.Equal("localhost\\root;sbin", stringGrid);
            Assert.Contains("AllowedUsers~localhost\\root;sbin", File.ReadAllLines(m_stringPropertyFile));
        }

        [Fact]
        public void PickedUserNamesAreTrimmed()
        {
            // The type is loaded by assembly-qualified name and ParseUsers is private, so both are
            // reached by reflection.
            Type type = Type.GetType("secRMMExcelWorkbook.SecRMMGetUserData, secRMMExcelWorkbook");
            object objectUsers = type.GetMethod("ParseUsers", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Activator.CreateInstance(type), new object[] { "bob; jane@corp", ";", false, "PC1" });
            // Expected trace: the first entry loses its leading space and is prefixed with the
            // computer name "PC1\". The second keeps only the part before '@'.
            Assert.Equal("PC1\\bob;jane", objectUsers);
        }

        // Opens the list editor of the setting with the text in it and its first characters selected.
        private static Form EditorWithSelection(Form formAuthorization, string stringName, string stringText, int intSelected)
        {
            // The caller owns the returned editor and must close it.
            ClickRow(formAuthorization, stringName);
            Form formEditor = WaitForm("FormForTextBoxSecRMMProperties");
            Do(formEditor, () => { TextBox textBox = Find<TextBox>(formEditor, "textBoxSecRMMPropertyValue"); textBox.Text = stringText; textBox.Select(0, intSelected); });
            return formEditor;
        }

        private static string EditorText(Form formEditor)
        {
            return (string)formEditor.Invoke((Func<string>)(() => Find<TextBox>(formEditor, "textBoxSecRMMPropertyValue").Text));
        }

        [Fact]
        public void ProgramPickerReplacesSelectionAndFailedSaveKeepsGrid()
        {
            string stringPicked = null, stringFailed = null, stringGrid = null;
            Click("buttonAuthorization", () =>
            {
                Form form = WaitForm("secRMMAuthorizationForm");
                // Selects "sh", the first two characters, so the picked path replaces only that
                // entry.
                Form formEditor = EditorWithSelection(form, "AllowedPrograms", "sh;/bin/bash", 2);
                // The user's Open dialog starts in /bin (not in the folder it last saw, which may be gone).
                Do(formEditor, () => ((OpenFileDialog)formEditor.GetType().GetField("openFileDialog1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(formEditor)).InitialDirectory = "/bin");
                formEditor.BeginInvoke((Action)(() => Find<Button>(formEditor, "buttonDialogHelper").PerformClick()));
                Form formOpen = WaitForm("Open");
                Do(formOpen, () =>
                {
                    // The file-name box is found as the ComboBox whose top is closest to the "File
                    // name:" label.
                    Label label = formOpen.Controls.OfType<Label>().First(x => x.Text == "File name:");
                    formOpen.Controls.OfType<ComboBox>().OrderBy(x => Math.Abs(x.Top - label.Top)).First().Text = "/bin/sh";
                    formOpen.Controls.OfType<Button>().First(x => x.Text == "Open").PerformClick();
                });
                WaitClosed(formOpen);
                // Expected "/bin/sh;/bin/bash": the selected "sh" is replaced by the picked path.
                stringPicked = EditorText(formEditor);
                // The agent cannot store the setting while its file is held.
                using (new FileStream(m_stringPropertyFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // OK is pressed while this test holds the file open for reading with only read
                    // sharing, and the message box it shows is answered inside the using block.
                    formEditor.BeginInvoke((Action)(() => Find<Button>(formEditor, "buttonOK").PerformClick()));
                    stringFailed = AnswerMessageBox();
                }
                // Mono closes the modal form anyway (see above); elsewhere it stays open for another try.
                Thread.Sleep(500);
                // Cancel is pressed only if the editor is still open, so WaitClosed below returns
                // either way.
                if (!formEditor.IsDisposed && formEditor.Visible)
                    Do(formEditor, () => Find<Button>(formEditor, "buttonCancel").PerformClick());
                WaitClosed(formEditor);
                // The grid keeps its old empty value, and the file still has the line
                // "AllowedPrograms~".
                stringGrid = GridValue(form, "AllowedPrograms");
                Do(form, () => form.Close());
            });
            Assert.Equal("/bin/sh;/bin/bash", stringPicked);
            Assert.Equal("Failed.", stringFailed);
            Assert.Equal("", stringGrid);
            Assert.Contains("AllowedPrograms~", File.ReadAllLines(m_stringPropertyFile));
        }

        [Fact]
        public void DirectoryPickerReplacesOnlyTheSelection()
        {
            string stringPicked = null;
            Click("buttonAuthorization", () =>
            {
                Form form = WaitForm("secRMMAuthorizationForm");
                // Selects "tmp", the first three characters. The picked "/tmp" replaces it with a
                // trailing backslash, giving "/tmp\;/var/tmp\".
                Form formEditor = EditorWithSelection(form, "AllowedDirectories", "tmp;/var/tmp\\", 3);
                // The user browses to /tmp.
                Do(formEditor, () => ((FolderBrowserDialog)formEditor.GetType().GetField("folderBrowserDialog1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(formEditor)).SelectedPath = "/tmp");
                formEditor.BeginInvoke((Action)(() => Find<Button>(formEditor, "buttonDialogHelper").PerformClick()));
                Form formBrowse = WaitForm("Browse For Folder");
                Do(formBrowse, () => formBrowse.Controls.OfType<Button>().First(x => x.Text == "OK").PerformClick());
                WaitClosed(formBrowse);
                stringPicked = EditorText(formEditor);
                // Cancel closes the editor; this test checks only the editor's text.
                Do(formEditor, () => Find<Button>(formEditor, "buttonCancel").PerformClick());
                WaitClosed(formEditor);
                Do(form, () => form.Close());
            });
            Assert.Equal("/tmp\\;/var/tmp\\", stringPicked);
        }

        [Fact]
        public void SnmpEditorSendsTestTrapAndSavesRecord()
        {
            string stringSent = null;
            Click("buttonAuthorization", () =>
            {
                Form form = WaitForm("secRMMAuthorizationForm");
                ClickRow(form, "SNMP");
                Form formSnmp = WaitForm("FormForSecRMMSNMP");
                Do(formSnmp, () => { Find<CheckBox>(formSnmp, "checkBoxEnableSecRMMSNMP").Checked = true; Find<TextBox>(formSnmp, "textBoxTrapDestination").Text = "manager1"; });
                // Apply runs before the test trap is sent.
                Do(formSnmp, () => Find<Button>(formSnmp, "buttonApply").PerformClick());
                // BeginInvoke, because sending the test trap shows a message box that the next
                // line answers.
                formSnmp.BeginInvoke((Action)(() => Find<Button>(formSnmp, "buttonSendTestTrap").PerformClick()));
                stringSent = AnswerMessageBox();
                Do(formSnmp, () => Find<Button>(formSnmp, "buttonOK").PerformClick());
                WaitClosed(formSnmp);
                Do(form, () => form.Close());
            });
            Assert.Equal("Test trap sent to manager1", stringSent);
            // Besides the message box, the Application event log must hold an entry ending in "
            // sent to manager1", and the file a line "\tmanager1".
            Assert.Contains(new EventLog("Application").Entries.Cast<EventLogEntry>(), x => x.Message.EndsWith(" sent to manager1"));
            Assert.Contains("\tmanager1", File.ReadAllLines(m_stringPropertyFile));
        }

        [Fact]
        public void VersionCannotBeModified()
        {
            string stringMessage = null;
            Click("buttonAuthorization", () =>
            {
                Form form = WaitForm("secRMMAuthorizationForm");
                // Clicking this row shows a message box instead of an editor. ClickRow does not
                // wait, so the box can be answered here.
                ClickRow(form, "Version");
                stringMessage = AnswerMessageBox();
                Do(form, () => form.Close());
            });
            Assert.Equal("Version cannot be modified.", stringMessage);
        }

        [Fact]
        public void DeviceTrackerStartsFromInstallFolder()
        {
            string stringStarted = null;
            int intPid = 0;
            Click("buttonAuthorization", () =>
            {
                Form form = WaitForm("secRMMAuthorizationForm");
                // The menu item is found through the MenuStrip's own Items, because it is not in
                // the form's Controls.
                form.BeginInvoke((Action)(() => ((ToolStripMenuItem)Find<MenuStrip>(form, "menuStrip1").Items.Find("deviceTrackerToolStripMenuItem", true)[0]).PerformClick()));
                // Polls at most 100 times at 100 ms, which is about 10 seconds, for the tracker
                // process to appear.
                for (int i = 0; i < 100 && stringStarted == null; i++)
                {
                    Thread.Sleep(100);
                    // Scans /proc for a command line naming the tracker. Directories that are not
                    // processes, or processes that end during the read, throw and count as no
                    // match.
                    string stringProc = Directory.GetDirectories("/proc").FirstOrDefault(x => { try { return File.ReadAllText(x + "/cmdline").Contains("secRMMDeviceTracker.exe"); } catch { return false; } });
                    // The directory name under /proc is the process id, which is kept so the
                    // process can be killed afterwards.
                    if (stringProc != null) { stringStarted = File.ReadAllText(stringProc + "/cmdline"); intPid = int.Parse(Path.GetFileName(stringProc)); }
                }
                Do(form, () => form.Close());
            });
            Assert.NotNull(stringStarted);
            // Kills the tracker that the click started.
            Process.GetProcessById(intPid).Kill();
        }

        [Fact]
        public void UnreachableComputerAsksForLoginAndCancelEnds()
        {
            Click("buttonDataSourceAdvanced", () =>
            {
                Form form = WaitForm("secRMMDataSourceComputerForm");
                // The first click makes the remote computer "otherpc" the data source, and the
                // next click then uses it.
                Do(form, () => { Find<RadioButton>(form, "radioButtonRemoteComputer").Checked = true; Find<TextBox>(form, "textBoxRemoteComputer").Text = "otherpc"; Find<Button>(form, "buttonOK").PerformClick(); });
            });
            string stringLoginText = null;
            Click("buttonAuthorization", () =>
            {
                Form form = WaitForm("Login");
                // Joins the text of every top-level control of the Login form, so the error
                // message can be searched.
                stringLoginText = (string)form.Invoke((Func<string>)(() => string.Join(" ", form.Controls.Cast<Control>().Select(x => x.Text))));
                Do(form, () => Find<Button>(form, "buttonCancel").PerformClick());
            });
            Assert.Contains("The RPC server is unavailable", stringLoginText);
            // After Cancel on Login, no authorization form may remain open.
            Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), x => x.GetType().Name == "secRMMAuthorizationForm");
        }
    }
}
