/*
 * Checks the workbook's Chart job in the host. It covers the message shown when the sheet is
 * empty, the round trip of chosen charts through the hidden ChartsSettings sheet, and the cells
 * and chart objects that GetCharts2 writes to the Charts sheet. Sheet reaches the workbook's own
 * secRMMExcelSheet through the private static Globals.Sheet1 and its private m_secRMMExcelSheet
 * field, so the tests call the object the ribbon itself uses.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ExcelHost;
using secRMMExcelWorkbook;
using Excel = Microsoft.Office.Interop.Excel;
using Xunit;
using static secRMM.Tests.TestSupport;

namespace secRMM.Tests
{
    // The Chart jobs on the Excel stand-in. The chart window itself is WPF, which Mono lacks: the saved
    // choices and the Charts sheet are tried through the sheet's own methods that the window's OK leads to.
    public class ChartTests
    {
        /// <summary>
        /// A fresh host for every test instance.
        /// </summary>
        private readonly Host m_Host = Host.Start(new string[0]);

        private static secRMMExcelSheet Sheet()
        {
            object sheet1 = Type.GetType("secRMMExcelWorkbook.Globals, secRMMExcelWorkbook").GetProperty("Sheet1", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            return (secRMMExcelSheet)sheet1.GetType().GetField("m_secRMMExcelSheet", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sheet1);
        }

        private Excel.Worksheet Worksheet(string stringName)
        {
            // Single throws when no sheet, or more than one sheet, has the name.
            return m_Host.Workbook.Sheets.Cast<Excel.Worksheet>().Single(x => x.Name == stringName);
        }

        [Fact]
        public void Chart_with_an_empty_sheet_asks_for_data_first()
        {
            string stringText = null;
            // The click runs while the message box it shows is answered and its text kept.
            Answering(() => m_Host.Execute("click buttonChart"), () => stringText = AnswerMessageBox());
            Assert.Equal("Please get some secRMM data first.\n", stringText);
        }

        [Fact]
        public void Chosen_charts_are_saved_to_the_hidden_settings_sheet_and_read_back()
        {
            secRMMExcelSheet sheet = Sheet();
            Excel.Worksheet worksheetData = m_Host.Application.ActiveSheet;
            // A first save comes before the one that is checked, so the second save must replace
            // the stored settings rather than add a second sheet.
            sheet.SaveUsersSettings(new ObservableCollection<Chart> { new Chart(true, "Events", Excel.XlChartType.xl3DColumn) });
            ObservableCollection<Chart> collectionSaved = new ObservableCollection<Chart>
            {
                new Chart(false, "Events", Excel.XlChartType.xl3DColumn),
                new Chart(true, "Users", Excel.XlChartType.xlPie)
            };
            sheet.SaveUsersSettings(collectionSaved);

            ObservableCollection<Chart> collectionRead = new ObservableCollection<Chart>();
            // GetUsersSettings fills the given collection and returns true when settings were
            // found.
            Assert.True(sheet.GetUsersSettings(collectionRead));
            // Name, selection and chart type are compared per chart, in the saved order.
            Assert.Equal(collectionSaved.Select(x => x.m_stringName + x.m_boolSelected + x.m_XlChartType), collectionRead.Select(x => x.m_stringName + x.m_boolSelected + x.m_XlChartType));
            Assert.Equal(Excel.XlSheetVisibility.xlSheetHidden, Worksheet("ChartsSettings").Visible);
            Assert.Single(m_Host.Workbook.Sheets.Cast<Excel.Worksheet>(), x => x.Name == "ChartsSettings");
            // Saving must leave the data sheet active and alerts switched on.
            Assert.Same(worksheetData, m_Host.Application.ActiveSheet);
            Assert.True(m_Host.Application.DisplayAlerts);
        }

        [Fact]
        public void Charts_sheet_gets_one_chart_per_selected_chart_with_its_counts()
        {
            Chart chartEvents = new Chart(true, "Events", Excel.XlChartType.xl3DColumn);
            chartEvents.m_OrderedDictionaryOfOccurrances = new SortedDictionary<string, int> { { "OFFLINE", 2 }, { "ONLINE", 3 }, { "WRITE COMPLETED", 1 } };
            // Not selected, so it gets no columns, and Devices follows Events directly in columns
            // C and D.
            Chart chartUsers = new Chart(false, "Users", Excel.XlChartType.xl3DColumn);
            Chart chartDevices = new Chart(true, "Devices", Excel.XlChartType.xlPie);
            chartDevices.m_OrderedDictionaryOfOccurrances = new SortedDictionary<string, int> { { "USB1", 6 } };
            // GetCharts2 is private, so it is called by reflection.
            typeof(secRMMExcelSheet).GetMethod("GetCharts2", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Sheet(), new object[] { new ObservableCollection<Chart> { chartEvents, chartUsers, chartDevices } });

            Excel.Worksheet worksheetCharts = Worksheet("Charts");
            // Each selected chart takes two columns: its name in row 1, then from row 2 one row
            // per key in sorted order, with the count read back as a double.
            Assert.Equal(new object[] { "Events", "OFFLINE", 2.0, "ONLINE", 3.0, "WRITE COMPLETED", 1.0, "Devices", "USB1", 6.0 },
                new object[] { worksheetCharts.Cells[1, 1].Value, worksheetCharts.Cells[2, 1].Value, worksheetCharts.Cells[2, 2].Value,
                    worksheetCharts.Cells[3, 1].Value, worksheetCharts.Cells[3, 2].Value, worksheetCharts.Cells[4, 1].Value, worksheetCharts.Cells[4, 2].Value,
                    worksheetCharts.Cells[1, 3].Value, worksheetCharts.Cells[2, 3].Value, worksheetCharts.Cells[2, 4].Value });
            Excel.ChartObject[] charts = ((Excel.ChartObjects)worksheetCharts.ChartObjects(Type.Missing)).Cast<Excel.ChartObject>().ToArray();
            // Each source range covers only the key and count rows, for example $A$2:$B$4 for
            // Events' three keys. Devices is placed at Left 501, Top 0.
            Assert.Equal(new[] { "Events $A$2:$B$4 xl3DColumn 0 0", "Devices $C$2:$D$2 xlPie 501 0" },
                charts.Select(x => x.Name + " " + x.Chart.SourceRange.Address + " " + x.Chart.ChartType + " " + x.Left + " " + x.Top));
            Assert.Equal(new[] { "Events", "Devices" }, charts.Select(x => x.Chart.Title));
        }
    }
}
