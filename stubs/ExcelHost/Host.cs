// The host example: stands in for Excel opening the workbook. It makes the in-memory Excel with one workbook,
// runs the workbook's own start class as Excel would (sheet startup, workbook startup, ribbon load), and runs
// typed commands: click <ribbon control field name>, doubleclick <row>, show, quit.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Excel = Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Excel;
using Microsoft.Office.Tools.Ribbon;

namespace ExcelHost
{
    public class Host
    {
        public const string WorkbookFileName = "secRMMExcelWorkbook.xlsx";
        public const string InstallKeyName = @"SOFTWARE\Microsoft\MMC\SnapIns\FX:{4bbd4ebc-d808-4efc-b0a6-83c62e4ac931}";
        public const string StartClassName = "secRMMExcelWorkbook.ThisWorkbook, secRMMExcelWorkbook";

        /// <summary>Excel's own command-line arguments.</summary>
        public static string[] ExcelArgs { get; private set; }

        public Excel.Application Application { get; private set; }
        public WorkbookBase Workbook { get; private set; }

        /// <summary>Opens the workbook in a new Excel whose main window is hwnd.</summary>
        public static Host Start(string[] excelArgs, int hwnd = 0)
        {
            ExcelArgs = excelArgs ?? new string[0];
            // The install folder that the management console's setup records (its programs and native library
            // are here, beside the workbook).
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(InstallKeyName))
                key.SetValue("ApplicationBase", AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/'));
            Host host = new Host();
            host.Application = new Excel.Application { Hwnd = hwnd, CommandLineArgs = ExcelArgs };
            Excel.Workbook workbook = host.Application.Workbooks.Add(Path.Combine(Directory.GetCurrentDirectory(), WorkbookFileName));
            ApplicationFactory factory = new ApplicationFactory();
            host.Workbook = (WorkbookBase)Activator.CreateInstance(Type.GetType(StartClassName, true),
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { factory, workbook }, null);
            host.Workbook.RunStartup();
            return host;
        }

        /// <summary>Runs one command and returns what it printed.</summary>
        public string Execute(string commandLine)
        {
            string[] words = (commandLine ?? "").Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            string argument = words.Length > 1 ? words[1].Trim() : "";
            switch (words.Length == 0 ? "" : words[0].ToLowerInvariant())
            {
                case "click":
                    return Click(argument);
                case "doubleclick":
                    Excel.Worksheet sheet = Application.ActiveSheet;
                    bool cancel = Application.RaiseSheetBeforeDoubleClick(sheet, sheet.Range["A" + int.Parse(argument)]);
                    return "cancel " + cancel;
                case "show":
                    return Show();
                case "quit":
                    ShutDown();
                    return "shut down";
                case "":
                    return "";
                default:
                    return "unknown command: " + commandLine + " (click <control>, doubleclick <row>, show, quit)";
            }
        }

        /// <summary>Excel closes the workbook (once).</summary>
        public void ShutDown()
        {
            if (m_boolShutDown)
                return;
            m_boolShutDown = true;
            Workbook.RunShutdown();
        }

        private bool m_boolShutDown = false;

        private string Click(string controlName)
        {
            foreach (RibbonBase ribbon in Workbook.Ribbons)
            {
                FieldInfo field = ribbon.GetType().GetField(controlName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                RibbonControl control = field == null ? null : field.GetValue(ribbon) as RibbonControl;
                if (control != null)
                {
                    if (!control.Enabled)
                        return controlName + " is disabled";
                    control.PerformClick();
                    RibbonCheckBox checkBox = control as RibbonCheckBox;
                    return controlName + (checkBox != null ? " checked " + checkBox.Checked : " clicked");
                }
            }
            return "no ribbon control " + controlName;
        }

        /// <summary>The active sheet's name and title, then its visible rows: number, colour of A, visible cell texts.</summary>
        private string Show()
        {
            Excel.Worksheet sheet = Application.ActiveSheet;
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("sheet " + sheet.Name + ": " + sheet.Range["A1"].Text);
            int lastColumn = 0, lastRow = 0;
            for (int row = 1; row <= lastRow + 1 && row <= 100000; row++)
                for (int column = 1; column <= Math.Max(lastColumn + 1, 30); column++)
                    if (sheet.Cells[row, column].Value2 != null)
                    {
                        lastRow = Math.Max(lastRow, row);
                        lastColumn = Math.Max(lastColumn, column);
                    }
            int[] columns = Enumerable.Range(1, lastColumn).Where(c => !sheet.Columns[c].Hidden).ToArray();
            for (int row = 2; row <= lastRow; row++)
            {
                if (sheet.Rows[row].Hidden)
                    continue;
                Excel.XlRgbColor color = (Excel.XlRgbColor)sheet.Cells[row, 1].Interior.Color;
                sb.AppendLine(row + " [" + color + "] " + string.Join(" | ", columns.Select(c => (string)sheet.Cells[row, c].Text)));
            }
            return sb.ToString().TrimEnd();
        }
    }
}
