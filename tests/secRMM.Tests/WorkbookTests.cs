/*
 * Drives a started Host by sending it text commands through Execute, such as "show" and "click
 * <control>", and checks what comes back. The rendered sheet is read back as lines, and ribbon
 * controls are read by reflection to check their labels and their Checked and Enabled state. Tests
 * that read log data first call ClearLog and WriteEvent, then click a button and count the rows.
 * Answering runs a click while a second delegate answers the message box it raises, and can
 * capture that box's text.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ExcelHost;
using Microsoft.Office.Tools.Ribbon;
using Xunit;
using static secRMM.Tests.TestSupport;

namespace secRMM.Tests
{
    // The workbook's start and its jobs on this computer's log, through the host example as Excel runs it.
    public class WorkbookTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so every test starts from its
        /// own Host.
        /// </summary>
        readonly Host m_Host = Host.Start(null);

        T Control<T>(string name)
        {
            // Reads the first ribbon's field by name, public or not. A missing name gives a null
            // FieldInfo, so GetValue throws; a field of another type fails the cast.
            RibbonBase ribbon = m_Host.Workbook.Ribbons[0];
            return (T)ribbon.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(ribbon);
        }

        string[] Shown() { return m_Host.Execute("show").Split('\n').Select(l => l.TrimEnd('\r')).ToArray(); }

        [Fact]
        public void Start_sets_up_the_sheet_and_the_ribbon()
        {
            string[] shown = Shown();

            Assert.Equal("sheet secRMM: Connected to localhost, event log secRMM", shown[0]);
            // 25 cells means 24 '|' separators in the header.
            Assert.Equal(25, shown[1].Split('|').Length);
            // The header sits on sheet row 2, so data rows start at 3. Each line gives the row
            // number, then the colour in brackets, then the cells.
            Assert.StartsWith("2 [rgbWhite] Event | Time | Computer", shown[1]);
            Assert.Equal("secRMM", Control<RibbonTab>("tabSecRMM").Label);
            Assert.Equal("secRMM Excel AddIn", Control<RibbonGroup>("groupExcelAddIn").Label);
            Assert.Equal("secRMM", Control<RibbonCheckBox>("checkBoxThisComputerOnly").Label);
            Assert.Equal("secRMMCentral", Control<RibbonCheckBox>("checkBoxMultipleComputers").Label);
        }

        [Fact]
        public void Data_source_boxes_are_radio_buttons_that_set_the_title()
        {
            // The data-source boxes act as a group: ticking one unticks the rest.
            m_Host.Execute("click checkBoxMultipleComputers");
            Assert.Equal("sheet secRMM: Connected to localhost, event log secRMMCentral", Shown()[0]);
            Assert.False(Control<RibbonCheckBox>("checkBoxThisComputerOnly").Checked);

            m_Host.Execute("click checkBoxSCCM");
            Assert.Equal("sheet secRMM: Connected to SCCM Status Messages", Shown()[0]);
            Assert.False(Control<RibbonCheckBox>("checkBoxMultipleComputers").Checked);
            // SCCM as the source disables checkBoxReceiveNewEvents.
            Assert.False(Control<RibbonCheckBox>("checkBoxReceiveNewEvents").Enabled);

            m_Host.Execute("click checkBoxThisComputerOnly");
            Assert.Equal("sheet secRMM: Connected to localhost, event log secRMM", Shown()[0]);
            Assert.False(Control<RibbonCheckBox>("checkBoxSCCM").Checked);
        }

        [Fact]
        public void Get_existing_data_reads_the_log_into_coloured_rows_and_asks_before_clearing()
        {
            ClearLog();
            WriteEvent(400, "getdata");
            WriteEvent(501, "getdata");

            m_Host.Execute("click buttonGetExistingData");
            string[] rows = Rows(m_Host);
            Assert.Equal(2, rows.Length);
            Assert.StartsWith("3 [rgbGreen] ONLINE |", rows[0]);
            Assert.StartsWith("4 [rgbRed] PROGRAM AUTHORIZATION |", rows[1]);
            Assert.Contains("TEST\\getdata", rows[0]);

            string question = null;
            // Answering No keeps the earlier two rows and adds two more, giving 4. Yes clears
            // first, leaving 2. Cancel leaves the sheet as it was.
            Answering(() => m_Host.Execute("click buttonGetExistingData"), () => question = AnswerMessageBox(DialogResult.No));
            Assert.StartsWith("Would you like to clear the worksheet first?", question);
            Assert.Equal(4, Rows(m_Host).Length);

            Answering(() => m_Host.Execute("click buttonGetExistingData"), () => AnswerMessageBox(DialogResult.Yes));
            Assert.Equal(2, Rows(m_Host).Length);

            Answering(() => m_Host.Execute("click buttonGetExistingData"), () => AnswerMessageBox(DialogResult.Cancel));
            Assert.Equal(2, Rows(m_Host).Length);

            m_Host.Execute("click buttonClearWorksheet");
            Assert.Empty(Rows(m_Host));
        }

        [Fact]
        public void Filters_hide_the_rows_and_columns_of_other_events()
        {
            ClearLog();
            WriteEvent(400, "filter");
            WriteEvent(402, "filter");
            WriteEvent(501, "filter");
            m_Host.Execute("click buttonGetExistingData");

            m_Host.Execute("click checkBoxFilterOnlineOffline");
            // Takes the event name from the first cell. For "3 [rgbGreen] ONLINE |", ']' is at 11,
            // so the text from 13 is "ONLINE ", and Trim gives "ONLINE".
            Assert.Equal(new[] { "ONLINE" }, Rows(m_Host).Select(r => r.Split('|')[0].Substring(r.IndexOf(']') + 2).Trim()));
            Assert.False(Control<RibbonCheckBox>("checkBoxFilterAll").Checked);

            m_Host.Execute("click checkBoxFilterAuthorizationFailures");
            // Ticked filters add up: online plus authorization failures shows two of the three
            // rows.
            Assert.Equal(2, Rows(m_Host).Length);

            m_Host.Execute("click checkBoxFilterDetailLevelSimple");
            // The simple detail level drops the User SID column from the header.
            Assert.DoesNotContain("User SID", Shown()[1]);
            Assert.False(Control<RibbonCheckBox>("checkBoxFilterDetailLevelDetailed").Checked);

            m_Host.Execute("click checkBoxFilterAll");
            m_Host.Execute("click checkBoxFilterDetailLevelDetailed");
            Assert.Equal(3, Rows(m_Host).Length);
            Assert.Contains("User SID", Shown()[1]);
        }

        [Fact]
        public void Get_existing_data_keeps_the_ticked_filter()
        {
            ClearLog();
            WriteEvent(400, "keepfilter");
            WriteEvent(402, "keepfilter");

            // The filter is ticked before reading, and the rows read in still obey it, so one of
            // the two events shows.
            m_Host.Execute("click checkBoxFilterWrites");
            m_Host.Execute("click buttonGetExistingData");
            Assert.Contains("] WRITE COMPLETED |", Assert.Single(Rows(m_Host)));
        }

        [Fact]
        public void About_names_the_workbook()
        {
            string about = null;
            // Called with no argument, AnswerMessageBox just returns the box's text.
            Answering(() => m_Host.Execute("click buttonAbout"), () => about = AnswerMessageBox());
            Assert.Contains("Workbook: ", about);
            Assert.Contains("secRMMExcelWorkbook.xlsx", about);
        }
    }
}
