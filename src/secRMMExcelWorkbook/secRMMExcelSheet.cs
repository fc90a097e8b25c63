/*
 * Wraps one Excel worksheet as an event view. It keeps a merged title in row 1, a fixed 25-column
 * header in row 2 and data rows from row 3, and turns ribbon commands into loads, filters, sorts
 * and charts. Events reach the sheet through AddSecRMMDataRow, which colours column A by event
 * kind and writes the row at intCurrentRow. That row cursor is shared with the range, clear, sort
 * and chart code. SetTitle keeps the core's data source, the title text and the ribbon check boxes
 * in step, and the title text then steers which loader a ribbon click uses.
 */
using System.Data.SqlTypes;
using System.Collections;
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;
using System.Collections.Generic;
using System.Management;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Microsoft.Win32;
using System.IO;
using System.Security.Principal;
using System.Reflection;

namespace secRMMExcelWorkbook
{
    public partial class secRMMExcelSheet
    {
        /// <summary>
        /// Base sheet name. SetupSecRMMWorkSheet appends a counter to it (1, 2, ...) when Excel
        /// refuses the name because another sheet already has it.
        /// </summary>
        public const string m_stringProductName = "secRMM";
        /// <summary>
        /// These log names are compared with m_secRMMCore.stringEventLogName to decide which
        /// data-source check box is ticked and which loader the Get Existing Data buttons call.
        /// </summary>
        public const string m_stringEventLogNameSingle = "secRMM";
        public const string m_stringEventLogNameMultiple = "secRMMCentral";
        public const string m_stringEventLogNameSCCM = "SCCM Status Messages";
        /// <summary>
        /// Only ever passed as the last SetTitle argument. SetTitle does not store the text: a
        /// non-null value alone switches the title to the Azure wording and clears the core's log
        /// name and archive list.
        /// </summary>
        public const string m_stringEventLogAzureLog = "Azure Log";
        /// <summary>
        /// "@" is Excel's Text number format. It is applied to the whole Serial Number column so
        /// serials made of digits, or with leading zeros, stay text instead of being turned into
        /// numbers.
        /// </summary>
        public const string m_stringRemovableMediaSerialNumberFormat = "@";

        /// <summary>
        /// A .NET pattern used when GetExcelRowAsList turns a cell date into a string; "tt" gives
        /// AM or PM. The next constant is the same layout in Excel number-format syntax, where
        /// AM/PM plays that role; it is applied to the Time column.
        /// </summary>
        private const string m_stringDateTimeDisplayFormat = "MM/dd/yyyy hh:mm:ss tt";
        private const string m_stringDateTimeDisplayFormatExcel = "MM/dd/yyyy hh:mm:ss AM/PM";
        /// <summary>
        /// The name actually given to the sheet. After a failed rename it becomes the product name
        /// plus a counter, and later calls start from that value.
        /// </summary>
        private string m_stringSecRMMSheetName = m_stringProductName;

        /// <summary>
        /// Zero-based index into m_ArrayHeaderColumns: 0 Event, 1 Time, 2 Computer, ... 8 Serial
        /// Number. GetExcelRowAsList uses it to drop Serial Number properties with empty text, so
        /// it must move if the header order changes.
        /// </summary>
        private int m_intSerialNumberColumnIndex = 8;

        /// <summary>
        /// Header texts for row 2, one for each column from A to Y. Entry i must describe the same
        /// column as m_ArrayHeaderColumnsByLetter[i] and the i-th value a parsed event supplies,
        /// because rows are written and read back purely by position.
        /// </summary>
        private string[] m_ArrayHeaderColumns = new string[] {  "Event",
                                                "Time",
                                                "Computer",
                                                "User",
                                                "User SID",
                                                "Drive",
                                                "Volume",
                                                "Device Description",
                                                "Serial Number",
                                                "Model",
                                                "Internal Id",
                                                "Target File",
                                                "Source File",
                                                "Source File Size",
                                                "Source File Last Write",
                                                "Program Name",
                                                "Program PID",
                                                "Message",
                                                "Property Name",
                                                "Action",
                                                "Property Value",
                                                "Previous Property Value",
                                                "Configuration Target",
                                                "Property Operation Status",
                                                "Additional Info"};

        /// <summary>
        /// Whole-column addresses. The code takes character [0] of these strings as the column
        /// letter, so this scheme only holds while every column is a single letter, A to Z.
        /// </summary>
        public const string m_stringEventColumn = "A:A";
        public const string m_stringTimeColumn = "B:B";
        public const string m_stringComputerColumn = "C:C";
        public const string m_stringUserColumn = "D:D";
        private const string m_stringUserSIDColumn = "E:E";
        private const string m_stringDriveColumn = "F:F";
        private const string m_stringVolumeColumn = "G:G";
        private const string m_stringDeviceDescriptionColumn = "H:H";
        public const string m_stringSerialNumberColumn = "I:I";
        private const string m_stringModelColumn = "J:J";
        private const string m_stringInternalIDColumn = "K:K";
        private const string m_stringTargetFileColumn = "L:L";
        private const string m_stringSourceFileColumn = "M:M";
        private const string m_stringSourceFileSizeColumn = "N:N";
        private const string m_stringSourceFileLastWriteColumn = "O:O";
        private const string m_stringProgramNameColumn = "P:P";
        private const string m_stringProgramPIDColumn = "Q:Q";
        private const string m_stringMessageColumn = "R:R";
        private const string m_stringPropertyNameColumn = "S:S";
        private const string m_stringPropertyActionColumn = "T:T";
        private const string m_stringPropertyValueColumn = "U:U";
        private const string m_stringPreviousPropertyValueColumn = "V:V";
        private const string m_stringPropertyTargetColumn = "W:W";
        private const string m_stringPropertyOperationsStatusColumn = "X:X";
        private const string m_stringAdditionalProgramInfoColumn = "Y:Y";

        /// <summary>
        /// Same order as m_ArrayHeaderColumns; entry i is Excel column number i + 1. Its first and
        /// last entries give the A and Y bounds used for every row range, and
        /// GetColumnNumberFromColumnLetter searches it by exact string.
        /// </summary>
        private string[] m_ArrayHeaderColumnsByLetter = new string[] {m_stringEventColumn,
                                               m_stringTimeColumn,
                                               m_stringComputerColumn,
                                               m_stringUserColumn,
                                               m_stringUserSIDColumn,
                                               m_stringDriveColumn,
                                               m_stringVolumeColumn,
                                               m_stringDeviceDescriptionColumn,
                                               m_stringSerialNumberColumn,
                                               m_stringModelColumn,
                                               m_stringInternalIDColumn,
                                               m_stringTargetFileColumn,
                                               m_stringSourceFileColumn,
                                               m_stringSourceFileSizeColumn,
                                               m_stringSourceFileLastWriteColumn,
                                               m_stringProgramNameColumn,
                                               m_stringProgramPIDColumn,
                                               m_stringMessageColumn,
                                               m_stringPropertyNameColumn,
                                               m_stringPropertyActionColumn,
                                               m_stringPropertyValueColumn,
                                               m_stringPreviousPropertyValueColumn, 
                                               m_stringPropertyTargetColumn,
                                               m_stringPropertyOperationsStatusColumn,
                                               m_stringAdditionalProgramInfoColumn};

        /// <summary>
        /// Row 1 is the merged title, row 2 the headers, and data starts at row 3. The value is
        /// kept as a string, so most uses convert it with Convert.ToInt32 and then add or subtract
        /// 1.
        /// </summary>
        public const string m_stringHeaderRow = "2";
        /// <summary>
        /// Set by the constructor from the last letter entry: "Y:Y"[0] gives "Y".
        /// </summary>
        private string m_stringLastColumnLetter = null;

        /// <summary>
        /// Anchored at A2, so row index 1 of this range is the header row. Excel range indexing is
        /// relative to the top-left cell and may run past the range's own size, which lets
        /// AddSecRMMDataRow write any later row through it.
        /// </summary>
        private Excel.Range m_ExcelRangeContent = null;
        /// <summary>
        /// The merged A1:Y1 cell built by SetupTitle. Both SetTitle overloads write into it, so
        /// neither can run before SetupTitle.
        /// </summary>
        private Excel.Range m_ExcelRangeTitle = null;

        /// <summary>
        /// Text last written to the title by the six-argument SetTitle. The ribbon handler compares
        /// it with the exact string "Connected to Azure Log" to pick a loader, so that wording and
        /// those comparisons must change together.
        /// </summary>
        public String m_stringWorkSheetTitle;

        /// <summary>
        /// Created by the constructor with a reference back to this sheet. It holds the data source
        /// computer, credentials, log name, archive list and live watcher that SetTitle and the
        /// ribbon handler change.
        /// </summary>
        private secRMMCore m_secRMMCore = null;

        /// <summary>
        /// Event names from the last non-empty ApplyFilter call, plus the "Event" entry it appends;
        /// null when no filter is active. SetRibbonControlsForActiveSheet reads it to tick the
        /// filter check boxes.
        /// </summary>
        private List<string> m_ListOfActiveFilters = null;

        /// <summary>
        /// Folder of the last archive file picked. It is null until the first pick, and until then
        /// the dialog starts at the drive root.
        /// </summary>
        private string m_stringGetArchiveFileFromUserLastPath = null;

        /// <summary>
        /// Hidden worksheet that stores one column per chart: the name in row 1, the selected flag
        /// in row 2 and the chart type number in row 3.
        /// </summary>
        private const string m_stringChartSettingsWorksheetName = "ChartsSettings";
        /// <summary>
        /// "chartname:windowtitle", built by SetupTitle. ReformatDdeTitle turns it into title text
        /// whenever the core has a chart name.
        /// </summary>
        public string m_stringDdeTitle = null;

        /// <summary>
        /// Simple assembly name that ResolveEventHandler answers for. Sheet_Startup also uses it as
        /// the file name, adding ".dll".
        /// </summary>
        private const string m_string_SecRMMRemovableMediaChartsDDE_AssemblyName = "NDde";
        /// <summary>
        /// Full path of that assembly file once Sheet_Startup has run with a process id; otherwise
        /// null. With null, File.Exists is false and the resolve handler returns null.
        /// </summary>
        private string m_stringAssemblyLocation = null;

        /// <summary>
        /// Simple makes ApplyFilter hide a fixed set of detail columns. Detailed leaves them, and
        /// for some filters shows them again.
        /// </summary>
        public enum m_enumFilterDetailLevel
        {
            Simple,
            Detailed,
        };

        /// <summary>
        /// Sheet row where the next event will be written. A value equal to header row + 1 (3)
        /// means there are no data rows; AskUserAboutClearingWorkSheet and buttonChart_Click test
        /// exactly that.
        /// </summary>
        private int m_intCurrentRow = 0;
        public int intCurrentRow
        {
            get
            {
                return m_intCurrentRow;
            }
            set
            {
                m_intCurrentRow = value;
            }
        }

        /// <summary>
        /// Sheet name at construction time. It is kept after SetupSecRMMWorkSheet renames the
        /// sheet, so the double-click handler can still tell its own sheet from others.
        /// </summary>
        private string m_stringOriginalSheetName = null;
        public string stringOriginalSheetName
        {
            get
            {
                return m_stringOriginalSheetName;
            }
        }

        /// <summary>
        /// Detailed until the ribbon sets FilterDetailLevel. ApplyFilter reads it, and
        /// SetRibbonControlsForActiveSheet mirrors it into the ribbon.
        /// </summary>
        private m_enumFilterDetailLevel m_FilterDetailLevel = m_enumFilterDetailLevel.Detailed;
        public m_enumFilterDetailLevel FilterDetailLevel
        {
            get
            {
                return m_FilterDetailLevel;
            }
            set
            {
                m_FilterDetailLevel = value;
            }
        }


        /// <summary>
        /// Binds the wrapper to one VSTO worksheet. The last column letter is derived first. The
        /// worksheet is then tagged so Excel events can be traced back to this object. The core is
        /// created last, receiving this instance with its worksheet already assigned.
        /// </summary>
        public secRMMExcelSheet(
            Microsoft.Office.Tools.Excel.WorksheetBase WorksheetBase_in)
        {
            // The last letter entry "Y:Y" gives "Y", the right edge of every row range.
            m_stringLastColumnLetter = m_ArrayHeaderColumnsByLetter[m_ArrayHeaderColumnsByLetter.Length-1][0].ToString();

            m_ExcelWorksheet = WorksheetBase_in;
            // Captured before any rename by SetupSecRMMWorkSheet, so it keeps the name the sheet
            // had when it was wrapped.
            m_stringOriginalSheetName = m_ExcelWorksheet.Name;

            // So we can get the spreadsheet when an Excel event is raised.
            m_ExcelWorksheet.Tag = this;
            
            m_secRMMCore = new secRMMCore(this);
        }


        /// <summary>
        /// Chart variant of startup. It builds the title with the chart name and window title. When
        /// a process id is given, it also works out where the NDde assembly lives relative to that
        /// process, hooks assembly resolution to that file, and asks the core for the chart's data.
        /// </summary>
        public void Sheet_Startup(
            string stringChartName_in,
            string stringWindowTitle_in,
            string stringChartProgramPid_in)
        {
            // The base startup runs first. The title comes next because SetupTitle uses
            // m_secRMMCore and records the chart name before the content range is built.
            Sheet_StartupBase();
            SetupTitle(stringChartName_in, stringWindowTitle_in);

            // The content range starts at the header cell A2 and its far end follows
            // intCurrentRow. AddSecRMMDataRow indexes past that end, so for writing rows only the
            // A2 anchor matters.
            m_ExcelRangeContent = m_ExcelWorksheet.Range[m_ArrayHeaderColumnsByLetter[0][0].ToString() + "2", m_stringLastColumnLetter + intCurrentRow.ToString()];

            // A null process id means there is no chart process; the sheet then behaves like the
            // plain Sheet_Startup.
            if (stringChartProgramPid_in != null)
            {
                // Int32.Parse throws on non-numeric text, and Process.GetProcessById throws when
                // no running process has that id. Neither is caught here, so the caller sees the
                // exception.
                Int32 pid = Int32.Parse(stringChartProgramPid_in);
                Process proc = Process.GetProcessById(pid);
                // MainModule.FileName is the full path of the process's executable; its folder is
                // the default place to look for the assembly.
                ProcessModule procMain = proc.MainModule;
                // A null main module leaves m_stringAssemblyLocation null, so the resolve handler
                // never finds a file to load.
                if (procMain != null)
                {
                    string fileName = procMain.FileName;
                    m_stringAssemblyLocation = Path.GetDirectoryName(fileName);
                    // Case-insensitive test for a build layout. When the process runs from under
                    // AdminConsole\bin, the folder one level up is searched recursively and the
                    // first NDde.dll found wins. For example, a process in
                    // ...\AdminConsole\bin\Release starts the search at ...\AdminConsole\bin.
                    if (m_stringAssemblyLocation.IndexOf(@"AdminConsole\bin", StringComparison.InvariantCultureIgnoreCase) !=
                        -1)
                    {
                        string stringEntryPath = System.IO.Directory.GetParent(m_stringAssemblyLocation).FullName;
                        string[] files = Directory.GetFiles(stringEntryPath,
                                                "NDde.dll",
                                                SearchOption.AllDirectories);
                        // With no match, the process's own folder is kept.
                        if (files.Length > 0)
                        {
                            m_stringAssemblyLocation = Path.GetDirectoryName(files[0]);
                        }
                    }

                    // Turns the chosen folder into the full file path: folder + "\" + "NDde" +
                    // ".dll".
                    m_stringAssemblyLocation = String.Format(@"{0}\{1}.dll", m_stringAssemblyLocation, m_string_SecRMMRemovableMediaChartsDDE_AssemblyName);
                }

                // Removing the handler before adding it keeps exactly one subscription even if
                // startup runs twice on the same instance. Removing a handler that was never added
                // does nothing.
                AppDomain.CurrentDomain.AssemblyResolve -= ResolveEventHandler;
                AppDomain.CurrentDomain.AssemblyResolve += ResolveEventHandler;

                // Runs only after the resolver is registered, so a request for the NDde assembly
                // made from here on can be answered from m_stringAssemblyLocation.
                m_secRMMCore.GetRemovableMediaDashboardChartMessages(
                    true,
                    false,
                    stringChartName_in,
                    stringChartProgramPid_in);
            }


        }

        /// <summary>
        /// AssemblyResolve hook; the runtime calls it when normal probing fails. Only the simple
        /// name before the first comma is compared, e.g. "NDde, Version=..., Culture=neutral" gives
        /// "NDde". Any other name, a missing file or a failed load returns null, so the runtime
        /// reports its usual load error.
        /// </summary>
        public System.Reflection.Assembly ResolveEventHandler(object sender, ResolveEventArgs ResolveEventArgs_in)
        {
            System.Reflection.Assembly foundAssembly = null;

            string[] arrayAssemblyNameParts = ResolveEventArgs_in.Name.Split(new char[] { ',' });
            string stringAssemblyName = arrayAssemblyNameParts[0];
            if (!String.IsNullOrEmpty(stringAssemblyName) &&
                stringAssemblyName == m_string_SecRMMRemovableMediaChartsDDE_AssemblyName &&
                foundAssembly == null)
            {
                if (File.Exists(m_stringAssemblyLocation))
                {
                    try
                    {
                        foundAssembly = Assembly.LoadFile(m_stringAssemblyLocation);
                    }
                    catch (Exception)
                    {
                        foundAssembly = null;
                    }
                }
            }

            return foundAssembly;
        }

        /// <summary>
        /// Plain startup without chart data. The title shows the core's current source, and the
        /// content range is anchored at A2 as in the chart variant.
        /// </summary>
        public void Sheet_Startup()
        {
            Sheet_StartupBase();
            SetupTitle(null, null);

            m_ExcelRangeContent = m_ExcelWorksheet.Range[m_ArrayHeaderColumnsByLetter[0][0].ToString() + "2", m_stringLastColumnLetter + intCurrentRow.ToString()];
        }

        /// <summary>
        /// Stops the core's live event watching so no more rows arrive once the sheet shuts down.
        /// </summary>
        public void Sheet_Shutdown()
        {
            m_secRMMCore.StopSecRMMEventLogDynamic();
        }

        /// <summary>
        /// Prepares the sheet for event rows. It writes the header row, finds where existing data
        /// ends, formats the Time and Serial Number columns, gives the sheet a unique name and
        /// freezes the top rows. AddSecRMMDataRow later writes through the range and row cursor set
        /// here.
        /// </summary>
        public void SetupSecRMMWorkSheet()
        {
            // A2:Y2, exactly the 25 header cells that the array assignment below fills left to
            // right.
            m_ExcelRangeContent = m_ExcelWorksheet.Range[m_ArrayHeaderColumnsByLetter[0][0].ToString() + "2",  m_stringLastColumnLetter + "2"];

            // Cells[1,1] of a range anchored at A2 is A2 itself, so the whole header row becomes
            // bold.
            m_ExcelRangeContent.Cells[1, 1].EntireRow.Font.Bold = true;

            // Put in all the column headers.
            m_ExcelRangeContent.Value2 = this.m_ArrayHeaderColumns;

            // The cursor starts at the first data row, 3, and the scan moves it past each
            // consecutive non-empty cell in column A. Example: A3 to A7 filled and A8 empty gives
            // intCurrentRow 8, so new events are appended after rows already in a saved workbook.
            intCurrentRow = Convert.ToInt32(m_stringHeaderRow) + 1;
            // Find the last line with data
            Excel.Range excelRangeEventColumn = m_ExcelWorksheet.Range[m_stringEventColumn];
            int intExcelRangeCellCount = 0;
            foreach (Excel.Range excelRangeCell in excelRangeEventColumn.Cells)
            {
                // The counter is bumped before the comparison. Cells 1 to intCurrentRow - 1 are
                // skipped, so the first cell tested is row intCurrentRow.
                if (++intExcelRangeCellCount < intCurrentRow)
                    continue;

                string stringExcelRangeCellValue = Convert.ToString(excelRangeCell.get_Value(Type.Missing));
                // The first empty cell ends the scan, so data below a gap in column A is not
                // counted and would be overwritten by new rows.
                if (!string.IsNullOrEmpty(stringExcelRangeCellValue))
                {
                    intCurrentRow++;
                }
                else
                {
                    break;
                }
            }

            // Fitting and formats come after the scan so they cover rows that were already
            // present.
            AutoFitColumns();
            m_ExcelWorksheet.Range[m_stringTimeColumn].NumberFormat = m_stringDateTimeDisplayFormatExcel;
            m_ExcelWorksheet.Range[m_stringSerialNumberColumn].NumberFormat = m_stringRemovableMediaSerialNumberFormat;

            // Excel throws when a name is already used by another sheet. Each failure retries with
            // the product name plus the loop counter (1, 2, ...) until one is accepted. The loop
            // has no upper bound, and the accepted name stays in m_stringSecRMMSheetName.
            bool boolNameAssigned = false;
            for (int i = 1; boolNameAssigned == false; ++i)
            {
                try
                {
                    m_ExcelWorksheet.Name = m_stringSecRMMSheetName;
                    boolNameAssigned = true;
                }
                catch (Exception ex)
                {
                    string stringMessage = ex.Message;
                    m_stringSecRMMSheetName = m_stringProductName + i.ToString();
                }
            }

            // FreezePanes acts on the application's active window, so this applies to whichever
            // sheet is showing at the time.
            SetupFreezePanes();
        }

        /// <summary>
        /// Freezes rows 1 and 2 (title and headers) and no columns, so both stay visible while the
        /// data scrolls.
        /// </summary>
        private void SetupFreezePanes()
        {            
            Excel.Window activeWindow = m_ExcelWorksheet.Application.ActiveWindow;
            activeWindow.SplitColumn = 0;
            // A row split of 2 puts rows 1 and 2 above the split line that FreezePanes then locks.
            activeWindow.SplitRow = Convert.ToInt32(m_stringHeaderRow);

            try
            {
                // Setting FreezePanes can throw in some window states. The handler retries once
                // with the window in normal state, then maximizes it again. A second failure is
                // ignored, so freezing is best effort.
                activeWindow.FreezePanes = true;

            }
            catch (Exception)
            {
                #region 816664 problem workaround
                try
                {
                    activeWindow.WindowState = Excel.XlWindowState.xlNormal;
                    activeWindow.FreezePanes = true;
                    activeWindow.WindowState = Excel.XlWindowState.xlMaximized;//make sure the size won't change
                }
                catch (Exception)
                {
                    return;
                }
                #endregion problem workaround
                return;
            }
        }

        /// <summary>
        /// Puts page-header pictures from an images folder beside the active workbook into the
        /// print setup. Each image is applied only if its file exists; a missing file leaves that
        /// side of the header unchanged.
        /// </summary>
        private void SetupSecRMMWorkSheetHeader()
        {
            string stringApplicationActiveWorkbookPath = m_ExcelWorksheet.Application.ActiveWorkbook.Path;
            string stringPathImageHeaderLeft = stringApplicationActiveWorkbookPath + @"\images\HeaderLogoLeft.PNG";
            string stringPathImageHeaderRight = stringApplicationActiveWorkbookPath + @"\images\HeaderLogoRight.jpg";
            if (System.IO.File.Exists(stringPathImageHeaderLeft) == true)
            {
                m_ExcelWorksheet.PageSetup.LeftHeaderPicture.Filename = stringPathImageHeaderLeft;
            }
            if (System.IO.File.Exists(stringPathImageHeaderRight) == true)
            {
                m_ExcelWorksheet.PageSetup.RightHeaderPicture.Filename = stringPathImageHeaderRight;
            }
        }

        /// <summary>
        /// Styles row 1 as a merged A1:Y1 title band with white bold text on a vertical
        /// red-to-theme-colour gradient. It records the chart identity when both chart arguments
        /// are given, then fills in the text through SetTitle.
        /// </summary>
        private void SetupTitle(string stringChartName_in,
            string stringWindowTitle_in)
        {
            // The row is header row minus 1, which is 1, and the columns come from the first and
            // last letter entries, giving "A1:Y1".
            m_ExcelRangeTitle = m_ExcelWorksheet.Range[
                m_ArrayHeaderColumnsByLetter[0][0].ToString() + Convert.ToString(Convert.ToInt32(m_stringHeaderRow) - 1) + ":" +
                m_ArrayHeaderColumnsByLetter[m_ArrayHeaderColumnsByLetter.Length - 1][0].ToString() + Convert.ToString(Convert.ToInt32(m_stringHeaderRow) - 1)];

            // After merging, A1 holds the text for the whole band.
            m_ExcelRangeTitle.Merge();
            m_ExcelRangeTitle.HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
            m_ExcelRangeTitle.VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;

            m_ExcelRangeTitle.Font.Color = Excel.XlRgbColor.rgbWhite;
            m_ExcelRangeTitle.Font.Bold = true;
            m_ExcelRangeTitle.Interior.Pattern = Excel.XlPattern.xlPatternLinearGradient;

            ((Excel.LinearGradient)m_ExcelRangeTitle.Interior.Gradient).Degree = 90;
            ((Excel.LinearGradient)m_ExcelRangeTitle.Interior.Gradient).ColorStops.Clear();
            ((Excel.LinearGradient)m_ExcelRangeTitle.Interior.Gradient).ColorStops.Add(0).Color = Excel.XlRgbColor.rgbRed;
            ((Excel.LinearGradient)m_ExcelRangeTitle.Interior.Gradient).ColorStops.Add(1).ThemeColor =
                Convert.ToInt32(Excel.XlThemeColor.xlThemeColorLight2);

            // Both values are needed. If either is missing, the core's chart name and
            // m_stringDdeTitle keep whatever they held before.
            if (!String.IsNullOrEmpty(stringChartName_in) &&
                !String.IsNullOrEmpty(stringWindowTitle_in))
            {
                // SetTitle checks the core's stringChartName first, so setting it here makes the
                // dashboard wording win over every other title.
                m_secRMMCore.stringChartName = stringChartName_in;
                m_stringDdeTitle = String.Format(
                    "{0}:{1}",
                    stringChartName_in,
                    stringWindowTitle_in);
            }

            // Passes the core's own computer and log name back in. The source therefore stays the
            // same, but a non-null log name still clears the core's archive list, and the title
            // and ribbon are rebuilt.
            SetTitle(m_secRMMCore.stringCurrentSecRMMDataSourceComputerName,
                    m_secRMMCore.stringEventLogName,
                    null,
                    m_stringDdeTitle,
                    null,
                    null);
        }

        /// <summary>
        /// Fits the columns to the header and data rows, A2 to Y{intCurrentRow}. The next line then
        /// forces every one of those rows to height 15, so multi-line cells do not make rows grow.
        /// </summary>
        public void AutoFitColumns()
        {
            m_ExcelWorksheet.Range[m_ArrayHeaderColumnsByLetter[0][0].ToString() + "2", m_stringLastColumnLetter + intCurrentRow.ToString()].Columns.AutoFit();

            // Set all the row height to 15
            m_ExcelWorksheet.Range[m_ArrayHeaderColumnsByLetter[0][0].ToString() + "2", m_stringLastColumnLetter + intCurrentRow.ToString()].Rows.RowHeight = 15;
        }

        /// <summary>
        /// Copies this sheet's state into the shared ribbon so it matches the active sheet. The
        /// data-source boxes follow the core's log name, the live-events box follows whether a
        /// watcher exists, the filter boxes follow m_ListOfActiveFilters, and the two detail-level
        /// boxes follow FilterDetailLevel.
        /// </summary>
        public void SetRibbonControlsForActiveSheet()
        {
            string stringEventLogType = null;

            // The single-computer and multiple-computer logs leave the live-events box enabled;
            // the m_stringEventLogNameSCCM log disables it.
            if (m_secRMMCore.stringEventLogName == m_stringEventLogNameSingle)
            {
                Globals.Ribbons.secRMMRibbon.checkBoxThisComputerOnly.Checked = true;
                Globals.Ribbons.secRMMRibbon.checkBoxMultipleComputers.Checked = false;
                Globals.Ribbons.secRMMRibbon.checkBoxArchive.Checked = false;
                Globals.Ribbons.secRMMRibbon.checkBoxSCCM.Checked = false;
                Globals.Ribbons.secRMMRibbon.checkBoxReceiveNewEvents.Enabled = true;
            }
            else if (m_secRMMCore.stringEventLogName == m_stringEventLogNameMultiple)
            {
                Globals.Ribbons.secRMMRibbon.checkBoxThisComputerOnly.Checked = false;
                Globals.Ribbons.secRMMRibbon.checkBoxMultipleComputers.Checked = true;
                Globals.Ribbons.secRMMRibbon.checkBoxArchive.Checked = false;
                Globals.Ribbons.secRMMRibbon.checkBoxSCCM.Checked = false;
                Globals.Ribbons.secRMMRibbon.checkBoxReceiveNewEvents.Enabled = true;
            }
            else if (m_secRMMCore.stringEventLogName == m_stringEventLogNameSCCM)
            {
                Globals.Ribbons.secRMMRibbon.checkBoxThisComputerOnly.Checked = false;
                Globals.Ribbons.secRMMRibbon.checkBoxMultipleComputers.Checked = false;
                Globals.Ribbons.secRMMRibbon.checkBoxArchive.Checked = false;
                Globals.Ribbons.secRMMRibbon.checkBoxSCCM.Checked = true;
                Globals.Ribbons.secRMMRibbon.checkBoxReceiveNewEvents.Enabled = false;
            }
            else
            {
                // Any other log name counts as an archive only if a file by that name exists. When
                // the name is null, as after picking several archive files or the Azure log, none
                // of the source boxes are touched.
                if (File.Exists(m_secRMMCore.stringEventLogName))
                {
                    // An archive file cannot deliver new events, so the live-events box is both
                    // unticked and disabled.
                    Globals.Ribbons.secRMMRibbon.checkBoxArchive.Checked = true;
                    Globals.Ribbons.secRMMRibbon.checkBoxThisComputerOnly.Checked = false;
                    Globals.Ribbons.secRMMRibbon.checkBoxMultipleComputers.Checked = false;
                    Globals.Ribbons.secRMMRibbon.checkBoxReceiveNewEvents.Checked = false;
                    Globals.Ribbons.secRMMRibbon.checkBoxReceiveNewEvents.Enabled = false;
                    stringEventLogType = m_secRMMCore.stringEventLogName;
                }
            }

            // Runs after the source branches, so a running watcher re-ticks the live-events box
            // even after the archive branch unticked it.
            if (m_secRMMCore.m_secRMMEventLogWatcher != null)
            {
                Globals.Ribbons.secRMMRibbon.checkBoxReceiveNewEvents.Checked = true;
            }
            else
            {
                Globals.Ribbons.secRMMRibbon.checkBoxReceiveNewEvents.Checked = false;
            }

            // All four filter boxes are cleared first, so a filter dropped since the last call
            // does not stay ticked.
            Globals.Ribbons.secRMMRibbon.checkBoxFilterOnlineOffline.Checked = false;
            Globals.Ribbons.secRMMRibbon.checkBoxFilterWrites.Checked = false;
            Globals.Ribbons.secRMMRibbon.checkBoxFilterAuthorizationFailures.Checked = false;
            Globals.Ribbons.secRMMRibbon.checkBoxFilterAdministation.Checked = false;

            if (m_ListOfActiveFilters != null)
            {
                // Maps each active event name to its ribbon box. Names without a case, such as the
                // "Event" entry ApplyFilter appends, change nothing.
                foreach (string oParsingName in m_ListOfActiveFilters)
                {
                    switch (oParsingName)
                    {
                        case "ONLINE":
                        case "OFFLINE":
                            Globals.Ribbons.secRMMRibbon.checkBoxFilterOnlineOffline.Checked = true;
                            break;

                        case "WRITE COMPLETED":
                        case "WRITE STARTED":
                            Globals.Ribbons.secRMMRibbon.checkBoxFilterWrites.Checked = true;
                            break;

                        case "PROGRAM AUTHORIZATION":
                        case "SERIAL # AUTHORIZATION":
                        case "UNKNOWN SOURCE":
                        case "USER AUTHORIZATION":
                        case "SOURCE DIRECTORY AUTHORIZATION":
                        case "SOURCE FILE EXTENSION AUTHORIZATION":
                        case "BLOCK CD/DVD WRITES ACTIVE":
                        case "ALLOW BITLOCKER ONLY ACTIVE":
                            Globals.Ribbons.secRMMRibbon.checkBoxFilterAuthorizationFailures.Checked = true;
                            break;

                        case "Property change":
                            Globals.Ribbons.secRMMRibbon.checkBoxFilterAdministation.Checked = true;
                            break;
                    } // end of switch (oParsingName)
                } // end of foreach (string oParsingName in m_ListOfActiveFilters)
            }

            if (this.FilterDetailLevel == m_enumFilterDetailLevel.Detailed)
            {
                Globals.Ribbons.secRMMRibbon.checkBoxFilterDetailLevelDetailed.Checked = true;
            }
            else
            {
                Globals.Ribbons.secRMMRibbon.checkBoxFilterDetailLevelDetailed.Checked = false;
            }
            // The Simple box is always the opposite of the Detailed box.
            Globals.Ribbons.secRMMRibbon.checkBoxFilterDetailLevelSimple.Checked = !Globals.Ribbons.secRMMRibbon.checkBoxFilterDetailLevelDetailed.Checked;
        }

        /// <summary>
        /// Asks only when data rows exist. On an empty sheet it returns No without a prompt, the
        /// same value as a user choosing to append. Yes clears the sheet before returning, and
        /// Cancel is returned unchanged for the caller to act on.
        /// </summary>
        public DialogResult AskUserAboutClearingWorkSheet()
        {
            DialogResult result = System.Windows.Forms.DialogResult.No;

            // Header row + 1 = 3: the cursor is still on the first data row, so nothing has been
            // written.
            if (intCurrentRow != Convert.ToInt32(m_stringHeaderRow) + 1)
            {
                result = System.Windows.Forms.MessageBox.Show("Would you like to clear the worksheet first?\nSelecting no will append the new data.",
                        "secRMM",
                            MessageBoxButtons.YesNoCancel);

                if (result == DialogResult.Yes)
                {
                    ClearWorkSheet();
                }
            }

            return result;
        }

        /// <summary>
        /// Empties data rows 3 to intCurrentRow, restores the column formats and moves the cursor
        /// back to row 3, so the next event overwrites from the top.
        /// </summary>
        public void ClearWorkSheet()
        {
            string stringStartOfData = Convert.ToString(Convert.ToInt32(m_stringHeaderRow) + 1);

            // Merged cells in the last column over those rows are split before Clear runs over the
            // full A-to-Y block.
            m_ExcelWorksheet.Range[m_stringLastColumnLetter + stringStartOfData, m_stringLastColumnLetter + intCurrentRow.ToString()].UnMerge();
            // Range.Clear removes formats as well as values, which is why the Time and Serial
            // Number column formats are set again below.
            m_ExcelWorksheet.Range[m_ArrayHeaderColumnsByLetter[0][0].ToString() + stringStartOfData, m_stringLastColumnLetter + intCurrentRow.ToString()].Clear();

            m_ExcelWorksheet.Range[m_stringTimeColumn].NumberFormat = m_stringDateTimeDisplayFormatExcel;
            m_ExcelWorksheet.Range[m_stringSerialNumberColumn].NumberFormat = m_stringRemovableMediaSerialNumberFormat;

            intCurrentRow = Convert.ToInt32(stringStartOfData);
            // Selecting A3 shows the user where the next row will go.
            m_ExcelWorksheet.Cells[intCurrentRow, 1].Select();
        }

        /// <summary>
        /// Opens the event viewer for the double-clicked row. Each wrapper handling this event
        /// checks that the clicked sheet's tag is a wrapper with its own original name, so only one
        /// of them reacts.
        /// </summary>
        public void Application_SheetBeforeDoubleClick(object Sh,
            Excel.Range Target,
            ref bool Cancel)
        {
            if (Sh is Excel.Worksheet)
            {
                Excel.Worksheet worksheet = (Excel.Worksheet)Sh;
                Microsoft.Office.Tools.Excel.Worksheet worksheetOffice = null;

                // Some wierdness where if you delete a sheet, it will still be in the collection thisApplication.Sheets and will not be a Globals.Factory object
                try
                {
                    // GetVstoObject can throw for a sheet that was deleted but is still in the
                    // sheets collection. That case leaves worksheetOffice null and is ignored.
                    worksheetOffice = Globals.Factory.GetVstoObject(worksheet);
                }
                catch (Exception)
                {
                }

                // If it's null we don't need to do anything as it's not one of ours
                if (worksheetOffice != null)
                {
                    // Skip all the others or we'll be here all day as it were
                    if (worksheetOffice.Tag != null)
                    {
                        if (worksheetOffice.Tag is secRMMExcelSheet)
                        {
                            // Make sure this sheet is the one the user right clicked on, not all of our sheets
                            if (((secRMMExcelSheet)worksheetOffice.Tag).stringOriginalSheetName == this.stringOriginalSheetName)
                            {
                                // true marks the initial call, so the row is read without moving
                                // the selection.
                                List<SecRMMProperty> ListSecRMMProperty =
                                        GetExcelRowAsList(Target.Row, true);
                                if (ListSecRMMProperty != null &&
                                    ListSecRMMProperty.Count > 0)
                                {
                                    // Shown non-modal, so the workbook stays usable while the
                                    // viewer is open. It receives the row number and this wrapper.
                                    secRMMEventViewerForm
                                        secRMMEventViewerForm = new secRMMEventViewerForm(
                                        ListSecRMMProperty, Target.Row, this);
                                    secRMMEventViewerForm.Show();
                                }
                                // Setting Cancel stops Excel's default in-cell editing for this
                                // double-click. It is set even when the row yields no properties,
                                // as for the title and header rows.
                                Cancel = true;
                            }
                        }
                    }
                }
            } // end of if (Sh is Excel.Worksheet)
        } // end of public void Application_SheetBeforeDoubleClick(object Sh, Excel.Range Target, ref bool Cancel)

        /// <summary>
        /// Hidden is true for rows hidden by an AutoFilter as well as rows hidden by hand. The
        /// range covers A to Y of that row, but EntireRow asks about the whole row.
        /// </summary>
        public bool IsRowHidden(int intRow_in)
        {
            Excel.Range ExcelRangeActiveRow =
                m_ExcelWorksheet.Range[m_ArrayHeaderColumnsByLetter[0][0].ToString() + intRow_in.ToString(),
                m_stringLastColumnLetter + intRow_in.ToString()];

            return ExcelRangeActiveRow.EntireRow.Hidden;
        }

        /// <summary>
        /// Only column A is checked. A row counts as populated when that cell holds a value whose
        /// text is non-empty.
        /// </summary>
        public bool IsRowPopulated(int intRow_in)
        {
            bool boolReturn = false;

            // Value2 is null for an empty cell.
            Object objectExcelRangeActiveRowFirstCellValue = m_ExcelWorksheet.Cells[intRow_in, 1].Value2;
            if (objectExcelRangeActiveRowFirstCellValue != null)
            {
                if (objectExcelRangeActiveRowFirstCellValue.ToString().Length > 0)
                {
                    boolReturn = true;
                }
            }

            return boolReturn;
        }

        /// <summary>
        /// Returns column A's fill colour, which AddSecRMMDataRow sets from the event kind. The
        /// title and header rows give white without reading the sheet.
        /// </summary>
        public Excel.XlRgbColor GetExcelRowColor(int intRow_in)
        {
            Excel.XlRgbColor oColor = Excel.XlRgbColor.rgbWhite;

            if (intRow_in > Convert.ToInt64(m_stringHeaderRow))
            {
                oColor =
                (Excel.XlRgbColor)m_ExcelWorksheet.Cells[intRow_in, 1].Interior.Color;
            }

            return oColor;
        } // end of Excel.XlRgbColor GetExcelRowColor(int intRow_in)
        
        /// <summary>
        /// Reads one sheet row back into name/value pairs for the event viewer. Columns hidden by
        /// the current filter are skipped, so the viewer shows the same fields as the filtered
        /// sheet. Returns null for the title and header rows, and an empty list when every visible
        /// cell is empty.
        /// </summary>
        public List<SecRMMProperty> GetExcelRowAsList(int intRow_in, bool boolInitialCall_in)
        {
            List<SecRMMProperty> ListSecRMMProperty = null;

            if (intRow_in > Convert.ToInt64(m_stringHeaderRow))
            {
                // The length is only an initial capacity; the list can end up shorter, or longer
                // when merged cells are split into lines.
                ListSecRMMProperty = new List<SecRMMProperty>(m_ArrayHeaderColumns.Length);

                // i indexes the parallel name and letter arrays from 0; j is the matching 1-based
                // Excel column number.
                for (int i = 0, j = 1; i < m_ArrayHeaderColumns.Length; i++, j++)
                {
                    if (!m_ExcelWorksheet.Columns[m_ArrayHeaderColumnsByLetter[i]].EntireColumn.Hidden)
                    {
                        // Value2 returns raw cell values; date cells come back as numbers rather
                        // than DateTime.
                        Object oExcelRangeContentEntireRowValue = m_ExcelWorksheet.Cells[intRow_in, j].Value2;

                        // Excel keeps a merged block's value only in its top-left cell, so for an
                        // empty merged cell the value is taken from MergeArea[1,1].
                        if ((oExcelRangeContentEntireRowValue != null) ||
                            (oExcelRangeContentEntireRowValue == null && m_ExcelWorksheet.Cells[intRow_in, j].MergeCells == true))
                        {
                            if (oExcelRangeContentEntireRowValue == null &&
                                m_ExcelWorksheet.Cells[intRow_in, j].MergeCells == true)
                            {
                                oExcelRangeContentEntireRowValue = m_ExcelWorksheet.Cells[intRow_in, j].MergeArea[1, 1].Value;
                            }

                            if (oExcelRangeContentEntireRowValue != null)
                            {
                                SecRMMProperty SecRMMProperty = new SecRMMProperty();
                                SecRMMProperty.Name = m_ArrayHeaderColumns[i];

                                // Time and Source File Last Write are matched by 1-based column
                                // number through the FieldOffset enum, so those enum values must
                                // equal the columns' positions.
                                if (j == (int)secRMMParsing.secRMMEventBaseClass.FieldOffset.Time ||
                                    j == (int)secRMMParsing.secRMMEventBaseClass.FieldOffset.SourceFileLastWrite)
                                {
                                    DateTime dtValue = DateTime.Now;

                                    // Value2 gives dates as OLE Automation serial numbers: the
                                    // whole part counts days and the fraction is the time of day,
                                    // so a value ending in .5 becomes 12:00:00 PM. Text is parsed
                                    // instead, and if parsing fails TryParse sets dtValue to
                                    // DateTime.MinValue, not the current time.
                                    if (oExcelRangeContentEntireRowValue is double)
                                    {
                                        dtValue = DateTime.FromOADate((double)oExcelRangeContentEntireRowValue);
                                    }
                                    else
                                    {
                                        DateTime.TryParse((string)oExcelRangeContentEntireRowValue, out dtValue);
                                    }

                                    // Dates reach the viewer in m_stringDateTimeDisplayFormat
                                    // whatever format the cell shows.
                                    SecRMMProperty.Value = dtValue.ToString(m_stringDateTimeDisplayFormat);
                                }
                                else
                                {
                                    // Merged cells, and text containing "Zip Contents", are split
                                    // at each newline into one property per non-empty line. Only
                                    // the first line carries the column name; later lines get an
                                    // empty name. Example: "a\n\nb" in Message gives ("Message",
                                    // "a") and ("", "b").
                                    if (m_ExcelWorksheet.Cells[intRow_in, j].MergeCells == true ||
                                        (oExcelRangeContentEntireRowValue.ToString().IndexOf("Zip Contents") != -1))
                                    {
                                        // this must be a hash lookup, break it up one per row
                                        string[] stringArrayLines = oExcelRangeContentEntireRowValue.ToString().Split(new char[] {'\n'});
                                        // Stays false until the first non-empty line has taken the
                                        // column name; empty lines neither add a property nor use
                                        // up the name.
                                        bool boolFirst = false;
                                        for (int intLine = 0; intLine < stringArrayLines.Length; intLine++)
                                        {
                                            if (stringArrayLines[intLine] != null &&
                                                stringArrayLines[intLine].Length != 0)
                                            {
                                                SecRMMProperty secRMMProperty = new SecRMMProperty();
                                                if (!boolFirst)
                                                {
                                                    secRMMProperty.Name = m_ArrayHeaderColumns[i];
                                                    boolFirst = true;
                                                }
                                                else
                                                {
                                                    secRMMProperty.Name = "";
                                                }
                                                secRMMProperty.Value = stringArrayLines[intLine];
                                                ListSecRMMProperty.Add(secRMMProperty);
                                                SecRMMProperty = null;
                                                continue;
                                            }
                                            SecRMMProperty = null;
                                        } // end of for (int intLine = 0; intLine < stringArrayLines.Length; intLine++)
                                    }
                                    else
                                    {
                                        // Any other value is shown in its plain ToString form.
                                        SecRMMProperty.Value = oExcelRangeContentEntireRowValue.ToString();
                                    }
                                }

                                // Null here means the lines were already added one by one above,
                                // so nothing more is added for this column.
                                if (SecRMMProperty != null)
                                {
                                    bool boolAdd = true;

                                    // A Serial Number property with empty text is dropped. Values
                                    // split into lines above skip this check.
                                    if (SecRMMProperty.Name == m_ArrayHeaderColumns[m_intSerialNumberColumnIndex])
                                    {
                                        if (SecRMMProperty.Value.Length == 0)
                                        {
                                            boolAdd = false;
                                        }
                                    }

                                    if (boolAdd)
                                    {
                                        ListSecRMMProperty.Add(SecRMMProperty);
                                    }
                                } // end of if (SecRMMProperty != null)
                            }
                        } // end of if (oExcelRangeContentEntireRowValue != null)
                    }
                } // end of for (int i = 0, j = 1; i < m_ArrayHeaderColumns.Length; i++, j++)
            } // end of if (intRow_in > Convert.ToInt64(m_stringHeaderRow))

            if (ListSecRMMProperty != null &&
                ListSecRMMProperty.Count > 0)
            {
                // Calls with boolInitialCall_in false also select column A of the row. The
                // double-click handler passes true and leaves the selection where it is.
                if (!boolInitialCall_in)
                {
                    m_ExcelWorksheet.Cells[intRow_in, 1].Select();
                }
            }

            return ListSecRMMProperty;
        } // end of public List<SecRMMProperty> GetExcelRowAsList(int intRow_in, bool boolInitialCall_in)
        
        /// <summary>
        /// Handles the ribbon's commands for this sheet. It acts only when this wrapper belongs to
        /// the active sheet, and an event string with no matching case is ignored.
        /// </summary>
        private void secRMMRibbonEventHandlerImpl(object sender,
                                                        secRMMRibbonEventArgs e)
        {
            secRMMExcelSheet activeSecRMMExcelSheet = e.GetActiveSecRMMExcelSheet();
            if (activeSecRMMExcelSheet != null)
            {
                if (activeSecRMMExcelSheet == this)
                {
                    switch (e.GetEvent())
                    {
                        // The source check boxes only retarget the core and refresh the title and
                        // ribbon; no rows are loaded until a Get Existing Data button is used.
                        case "secRMMRibbon.checkBoxThisComputerOnly_Checked":
                            SetTitle(null,
                                    m_stringEventLogNameSingle,
                                    null,
                                    null,
                                    null,
                                    null);
                            break;

                        case "secRMMRibbon.checkBoxMultipleComputers_Checked":
                            SetTitle(null, 
                                    m_stringEventLogNameMultiple,
                                    null,
                                    null,
                                    null,
                                    null);
                            break;

                        case "secRMMRibbon.checkBoxArchive_Checked":
                            // SetTitle runs only if the user picks an existing file; a cancelled
                            // dialog leaves the source unchanged.
                            GetArchiveFileFromUser();
                            break;

                        case "secRMMRibbon.checkBoxSCCM_Checked":
                            SetTitle(null, m_stringEventLogNameSCCM, null, null, null, null);
                            break;

                        // SetTitle with only the last argument clears the core's log name and
                        // archive list and sets the title to "Connected to Azure Log". Rows are
                        // then loaded, fitted, filtered and sorted by time.
                        case "secRMMRibbon.checkBoxAzureLog_Checked":
                            SetTitle(null,
                                null, 
                                null, 
                                null,
                                null,
                                m_stringEventLogAzureLog);
                            m_secRMMCore.GetAzureLogUsingFilter(true, false);
                            AutoFitColumns();
                            // Filter this
                            Globals.Ribbons.secRMMRibbon.ProcessFilterRequest();
                            SortWorkSheet(m_stringTimeColumn);
                            break;

                        case "secRMMRibbon.buttonDataSourceAdvanced_Click":
                            DisplaySecRMMDataSourceComputerForm();
                            break;

                        case "secRMMRibbon.buttonGetExistingData_Click":
                            // The core's log name is checked first and the title text second, so
                            // anything that is neither the m_stringEventLogNameSCCM log nor titled
                            // "Connected to Azure Log" goes to GetSecRMMEventLogStatic.
                            if (m_secRMMCore.stringEventLogName == m_stringEventLogNameSCCM)
                            {
                                m_secRMMCore.GetSCCMStatusMessages(
                                    true,
                                    false,
                                    DateTime.MaxValue,
                                    DateTime.MinValue);
                            }
                            else if (m_stringWorkSheetTitle == "Connected to Azure Log")
                            {
                                m_secRMMCore.GetAzureLogUsingFilter(true, false);
                            }
                            else
                            {
                                m_secRMMCore.GetSecRMMEventLogStatic(
                                        true,
                                        false);
                            }
                            
                            // Columns are fitted after loading so the new widths count.
                            // SetAdvancedFilter applies an AutoFilter on column A without criteria
                            // over the new rows before the ribbon's filter is applied again.
                            AutoFitColumns();
                            // Filter this
                            SetAdvancedFilter();
                            Globals.Ribbons.secRMMRibbon.ProcessFilterRequest();

                            break;

                        // Same routing as the unfiltered button, but through the filtered loaders
                        // and without SetAdvancedFilter first.
                        case "secRMMRibbon.buttonGetExistingDataFiltered_Click":
                            if (m_secRMMCore.stringEventLogName == m_stringEventLogNameSCCM)
                            {
                                m_secRMMCore.GetSCCMStatusMessagesUsingFilter(
                                    true,
                                    false);
                            }
                            else if (m_stringWorkSheetTitle == "Connected to Azure Log")
                            {
                                m_secRMMCore.GetAzureLogUsingFilter(true, false);
                            }
                            else
                            {
                                m_secRMMCore.GetSecRMMEventLogStaticUsingFilter();
                            }
                            
                            AutoFitColumns();
                            // Filter this
                            Globals.Ribbons.secRMMRibbon.ProcessFilterRequest();
                            break;
                        
                        // Unfreezing shares the start path with ticking live events. The filter is
                        // applied again because newly received rows may need hiding.
                        case "secRMMRibbon.checkBoxReceiveNewEvents_Checked":
                        case "secRMMRibbon.buttonFreeze_Click.UnFreeze":
                            m_secRMMCore.StartSecRMMEventLogDynamic();
                            // Filter this - new events might qualify
                            Globals.Ribbons.secRMMRibbon.ProcessFilterRequest();
                            break;

                        // Freezing shares the stop path with unticking live events; rows already
                        // on the sheet stay.
                        case "secRMMRibbon.checkBoxReceiveNewEvents_UnChecked":
                        case "secRMMRibbon.buttonFreeze_Click.Freeze":
                            m_secRMMCore.StopSecRMMEventLogDynamic();
                            break;

                        case "secRMMRibbon.buttonClearWorksheet_Click":
                            ClearWorkSheet();
                            break;
                        case "secRMMRibbon.buttonAuthorization_Click":
                            ShowSecRMMProperties();
                            break;

                        // Sets the ribbon itself before loading: only the multiple-computers box
                        // stays ticked and live events are disabled. Rows are then loaded, fitted,
                        // filtered and sorted by time. SetTitle is not called, so the core's log
                        // name and the title are not changed here.
                        case "secRMMRibbon.buttonGetExistingDataMultipleComputers_Click":
                            Globals.Ribbons.secRMMRibbon.checkBoxThisComputerOnly.Checked = false;
                            Globals.Ribbons.secRMMRibbon.checkBoxMultipleComputers.Checked = true;
                            Globals.Ribbons.secRMMRibbon.checkBoxArchive.Checked = false;
                            Globals.Ribbons.secRMMRibbon.checkBoxSCCM.Checked = false;
                            Globals.Ribbons.secRMMRibbon.checkBoxAzureLog.Checked = false;
                            Globals.Ribbons.secRMMRibbon.checkBoxReceiveNewEvents.Enabled = false;

                            m_secRMMCore.GetSecRMMEventLogStaticMultipleComputers();
                            
                            AutoFitColumns();
                            // Filter this
                            Globals.Ribbons.secRMMRibbon.ProcessFilterRequest();
                            SortWorkSheet(m_stringTimeColumn);
                            break;

                        // Charts need data rows, which buttonChart_Click checks first.
                        case "secRMMRibbon.buttonChart_Click":
                            buttonChart_Click();
                            break;
                    } // end of switch (e.GetEvent())
                }
            }
        } // end of private void secRMMRibbonEventHandlerImpl(object sender, secRMMRibbonEventArgs e)

        #region  Parse Messages for EventLog
        
        /// <summary>
        /// Works out the colour for an ONLINE event from its additional-info text. Green is the
        /// default. Phone or mobile-device text turns red when it contains "NOT PERFORMED",
        /// "failed", "not MDM" or "A forced unmount occurred". Otherwise, BitLocker text turns red
        /// unless it contains "succeeded. ", period and space included. All searches ignore case
        /// under the current culture.
        /// </summary>
        private Excel.XlRgbColor ProcessOnlineEvent(List<string> ListColumValues_in)
        {
            Excel.XlRgbColor oleColor = Excel.XlRgbColor.rgbGreen;
            if (ListColumValues_in != null)
            {
                // Index 24 is the Additional Info position, read before AddSecRMMDataRow moves
                // that value. A null list or empty text stays green.
                string stringAdditionalIfno = ListColumValues_in[24];
                if (stringAdditionalIfno.Length > 0)
                {
                    // Look for the phone error messages
                    bool boolPhone =
                        stringAdditionalIfno.IndexOf("Phone", StringComparison.CurrentCultureIgnoreCase) != -1 ||
                        stringAdditionalIfno.IndexOf("Mobile Device",StringComparison.CurrentCultureIgnoreCase) != -1;
                    
                    bool boolBitLocker = 
                        stringAdditionalIfno.IndexOf("BitLocker", StringComparison.CurrentCultureIgnoreCase) != -1;
                    
                    bool boolCdDvd = 
                        stringAdditionalIfno.IndexOf("CD/DVD Info:", StringComparison.CurrentCultureIgnoreCase) != -1;
                    
                    bool boolHypervisor =
                        stringAdditionalIfno.IndexOf("Hypervisor:", StringComparison.CurrentCultureIgnoreCase) != -1;

                    if (boolPhone)
                    {
                        if (stringAdditionalIfno.IndexOf("NOT PERFORMED", StringComparison.CurrentCultureIgnoreCase) != -1
                                || stringAdditionalIfno.IndexOf("failed", StringComparison.CurrentCultureIgnoreCase) != -1
                                || stringAdditionalIfno.IndexOf("not MDM", StringComparison.CurrentCultureIgnoreCase) != -1
                                || stringAdditionalIfno.IndexOf("A forced unmount occurred", StringComparison.CurrentCultureIgnoreCase) != -1
                            )
                        {
                            oleColor = Excel.XlRgbColor.rgbRed;
                        }
                    }
                    else if (boolBitLocker)
                    {
                        if (stringAdditionalIfno.IndexOf("succeeded. ", StringComparison.CurrentCultureIgnoreCase) == -1)
                        {
                            oleColor = Excel.XlRgbColor.rgbRed;
                        }
                    }
                }
            }

            return oleColor;
        }

        /// <summary>
        /// Appends one parsed event at intCurrentRow. It colours column A by event id (or, for
        /// generic events, by event name), writes the values left to right from column A, then
        /// moves the cursor down. A null event only shows a message: nothing is written and the
        /// cursor stays.
        /// </summary>
        public int AddSecRMMDataRow(secRMMParsing.secRMMEventInterface secRMMEventInterface_in)
        {
            if (secRMMEventInterface_in != null)
            {
                int intExcelRowCounter = 1;
                // Converts the sheet row into an index relative to the A2-anchored content range.
                // Row 3 gives 3 - 2 + 1 = 2, which is sheet row 3 again.
                int intexcelRowIndex = intCurrentRow - Convert.ToInt32(m_stringHeaderRow) + 1;

                // White is kept for any id or generic name that no case below recolours.
                Excel.XlRgbColor oleColor = Excel.XlRgbColor.rgbWhite;

                Int64 l_longInstanceId = ((secRMMParsing.secRMMEventBaseClass)secRMMEventInterface_in).m_longInstanceId;
                List<string> ListColumValues = secRMMEventInterface_in.ListColumValues;

                // Ids 300 to 309 are yellow and 400 is decided by ProcessOnlineEvent. 401 and 402
                // are white, 403 blue, and 500 to 515 plus the 0xC00001F4 id are red. 600 is
                // yellow, 601 red, 700 and 701 yellow. 800 to 814 are orange or red, 900 cadet
                // blue and 901 dark khaki.
                switch (l_longInstanceId)
                {
                    case 300:
                    case 301:
                    case 302:
                    case 303:
                    case 304:
                    case 305:
                    case 306:
                    case 307:
                    case 308:
                    case 309:
                        oleColor = Excel.XlRgbColor.rgbYellow;
                        break;
                    case 400:
                        oleColor = ProcessOnlineEvent(ListColumValues);
                        break;
                    case 401:
                        oleColor = Excel.XlRgbColor.rgbWhite;
                        break;
                    case 402:
                        oleColor = Excel.XlRgbColor.rgbWhite;
                        break;
                    case 403:
                        oleColor = Excel.XlRgbColor.rgbBlue;
                        break;
                    case 500:
                    case 0xC00001F4:
                        oleColor = Excel.XlRgbColor.rgbRed;
                        break;
                    case 501:
                        oleColor = Excel.XlRgbColor.rgbRed;
                        break;
                    case 502:
                        oleColor = Excel.XlRgbColor.rgbRed;
                        break;
                    case 503:
                        oleColor = Excel.XlRgbColor.rgbRed;
                        break;
                    case 504:
                        oleColor = Excel.XlRgbColor.rgbRed;
                        break;
                    case 505:
                        oleColor = Excel.XlRgbColor.rgbRed;
                        break;
                    case 506:
                        oleColor = Excel.XlRgbColor.rgbRed;
                        break;
                    case 507:
                    case 508:
                    case 509:
                    case 510:
                    case 511:
                    case 512:
                    case 513:
                    case 514:
                    case 515:
                        oleColor = Excel.XlRgbColor.rgbRed;
                        break;
                    case 600:
                        oleColor = Excel.XlRgbColor.rgbYellow;
                        break;
                    case 601:
                        oleColor = Excel.XlRgbColor.rgbRed;
                        break;
                    case 700:
                        oleColor = Excel.XlRgbColor.rgbYellow;
                        break;
                    case 701:
                        oleColor = Excel.XlRgbColor.rgbYellow;
                        break;

                    case 800:
                    case 801:
                    case 802:
                    case 803:
                    case 804:
                    case 805:
                    case 806:
                    case 807:
                    case 808:
                    case 809:
                    case 810:
                    case 811:
                    case 812:
                    case 813:
                    case 814:
                        // Within 800 to 814, the seven ids 803, 804 and 809 to 813 are red; the
                        // other eight are dark orange.
                        if (l_longInstanceId == 803 ||
                            l_longInstanceId == 804 ||
                            l_longInstanceId == 809 ||
                            l_longInstanceId == 810 ||
                            l_longInstanceId == 811 ||
                            l_longInstanceId == 812 ||
                            l_longInstanceId == 813)
                        {
                            oleColor = Excel.XlRgbColor.rgbRed;
                        }
                        else
                        {
                            oleColor = Excel.XlRgbColor.rgbDarkOrange;
                        }
                        break;
                    case 900:
                        oleColor = Excel.XlRgbColor.rgbCadetBlue;
                        break;

                    case 901:
                        oleColor = Excel.XlRgbColor.rgbDarkKhaki;
                        break;

                    // For any other id, generic events are coloured by the event name in their
                    // first value, and a name without a case stays white. A non-generic event
                    // shows a message box, but its row is still written in white.
                    default:
                        if (secRMMEventInterface_in is secRMMParsing.secRMMEventGeneric)
                        {
                            switch (((secRMMParsing.secRMMEventGeneric)secRMMEventInterface_in).ListColumValues[0])
                            {
                                case "ONLINE":
                                    oleColor = ProcessOnlineEvent(ListColumValues);
                                    break;
                                case "OFFLINE":
                                    oleColor = Excel.XlRgbColor.rgbBlue;
                                    break;
                                case "WRITE STARTED":
                                    oleColor = Excel.XlRgbColor.rgbWhite;
                                    break;
                                case "WRITE COMPLETED":
                                    oleColor = Excel.XlRgbColor.rgbWhite;
                                    break;
                                case "USER AUTHORIZATION":
                                case "PROGRAM AUTHORIZATION":
                                case "SERIAL # AUTHORIZATION":
                                case "UNKNOWN SOURCE":
                                case "SOURCE DIRECTORY AUTHORIZATION":
                                case "SOURCE FILE EXTENSION AUTHORIZATION":
                                case "INTERNAL ID AUTHORIZATION":
                                case "BLOCK CD/DVD WRITES ACTIVE":
                                case "ALLOW BITLOCKER ONLY ACTIVE":
                                case "BLOCK PROGRAMS ON DEVICE ACTIVE":
                                case "ALLOW RMS FILES ONLY ACTIVE":
                                    oleColor = Excel.XlRgbColor.rgbRed;
                                    break;
                                case "LICENSING":
                                case "EXTERNAL":
                                case "Property change":
                                case "Configuration change":
                                    oleColor = Excel.XlRgbColor.rgbYellow;
                                    break;
                                case "SAFECOPY":
                                    oleColor = Excel.XlRgbColor.rgbDarkOrange;
                                    break;
                                case "APP INSTALLED":
                                    oleColor = Excel.XlRgbColor.rgbCadetBlue;
                                    break;
                                case "APP UNINSTALLED":
                                    oleColor = Excel.XlRgbColor.rgbDarkKhaki;
                                    break;
                            }
                        }
                        else
                        {
                            System.Windows.Forms.MessageBox.Show(
                                String.Format("secRMMExcelWorkbook.secRMMExcelSheet.AddSecRMMDataRow:l_longInstanceId {0} is not a valid event id.",
                            l_longInstanceId));
                        }
                        break;
                } // end of switch (l_longInstanceId)

                // Only column A is coloured; GetExcelRowColor reads the colour back from there.
                m_ExcelRangeContent[intexcelRowIndex, intExcelRowCounter].Interior.Color = oleColor;

                // Index 24 is the additional info. With exactly 25 values, removing it and adding
                // it back leaves the list as it was. With 26 values, the 26th value moves into
                // column Y and the additional info into column Z. Lists of 24 or fewer are written
                // unchanged.
                int intAdditionalColumnNumber = 24;
                string stringAdditionalColumn = "";
                if (ListColumValues.Count >= intAdditionalColumnNumber+1)
                {
                    stringAdditionalColumn = ListColumValues[intAdditionalColumnNumber];
                    // Move the additional info column to the bottom of the list
                    ListColumValues.RemoveAt(intAdditionalColumnNumber);
                    ListColumValues.Add(stringAdditionalColumn);
                }

                int i;

                // One cell per value, starting at column A. The number of values, not the 25
                // headers, decides how far right the row goes.
                for (i = 0; i < ListColumValues.Count; i++)
                {
                    m_ExcelRangeContent[intexcelRowIndex, intExcelRowCounter++] = ListColumValues[i];
                }

                intExcelRowCounter--;

                // In live mode (receive-new-events ticked), every row refits the columns. Loads
                // started from the ribbon are fitted once afterwards by the ribbon handler.
                if (intCurrentRow >= Convert.ToInt32(m_stringHeaderRow) + 1 && 
                    Globals.Ribbons.secRMMRibbon.checkBoxReceiveNewEvents.Checked)
                {
                    AutoFitColumns();
                }

                // Moving the cursor last keeps intCurrentRow on the next empty row; for example
                // the first event moves it from 3 to 4.
                intCurrentRow++;
                System.Diagnostics.Trace.WriteLine(
                    String.Format("secRMMExcelSheet intCurrentRow={0}",
                    intCurrentRow));

            }
            else
            {
                System.Windows.Forms.MessageBox.Show(
                    "secRMMExcelWorkbook.secRMMExcelSheet.AddSecRMMDataRow:secRMMEventInterface_in == null");
            }
            return 0;
        } // end of public int AddSecRMMDataRow()

        #endregion Parse Messages for EventLog

        /// <summary>
        /// Applies an event-name AutoFilter to column A and shows a set of columns suited to the
        /// chosen events. An empty list removes the criteria, shows every column and clears the
        /// stored filter. The detail-level block at the end runs in both cases.
        /// </summary>
        public void ApplyFilter(List<string> List_in)
        {
            if (List_in.Count == 0)
            {
                // AutoFilter on field 1 with no criteria shows every row for column A over A2 to
                // Y{intCurrentRow}.
                m_ExcelWorksheet.Range[m_ArrayHeaderColumnsByLetter[0][0].ToString() + "2:" +
                    m_stringLastColumnLetter + intCurrentRow.ToString(), Type.Missing].AutoFilter(1, 
                    Type.Missing,
                    Excel.XlAutoFilterOperator.xlAnd,
                    Type.Missing, 
                    true);
                // "A:Y" unhides all 25 columns at once.
                m_ExcelWorksheet.Range[m_ArrayHeaderColumnsByLetter[0][0].ToString() + ":" + m_stringLastColumnLetter, Type.Missing].EntireColumn.Hidden = false;
                // null makes SetRibbonControlsForActiveSheet leave every filter box unticked.
                m_ListOfActiveFilters = null;
            }
            else
            {
                // The list is stored by reference, so the "Event" added next also lands in the
                // caller's List_in, and every List_in.Count test below includes it.
                m_ListOfActiveFilters = List_in;
                bool boolFilterApplied = false;
                // "Event" is the column A header text; it is kept among the allowed values next to
                // the chosen event names.
                m_ListOfActiveFilters.Add("Event");
                string stringRangeStart = m_ArrayHeaderColumnsByLetter[0][0].ToString() + Convert.ToString(Convert.ToInt32(m_stringHeaderRow));
                m_ExcelWorksheet.Range[stringRangeStart, Type.Missing].Select();
                // AutoFilter on the single cell A2 applies to the block of data around it.
                // xlFilterValues with an array shows only rows whose column A equals one of the
                // listed names.
                m_ExcelWorksheet.Range[stringRangeStart, Type.Missing].AutoFilter(1, m_ListOfActiveFilters.ToArray(), Excel.XlAutoFilterOperator.xlFilterValues, Type.Missing, true);

                // Property Change
                if (List_in.Count == 1 &&
                    List_in[0] == "Property change")
                {
                    // Time also
                    m_ExcelWorksheet.Range[m_stringDriveColumn, Type.Missing].EntireColumn.Hidden = true;
                    m_ExcelWorksheet.Range[m_stringVolumeColumn, Type.Missing].EntireColumn.Hidden = true;
                    m_ExcelWorksheet.Range[m_stringDeviceDescriptionColumn, Type.Missing].EntireColumn.Hidden = true;
                    m_ExcelWorksheet.Range[m_stringSerialNumberColumn, Type.Missing].EntireColumn.Hidden = true;
                    m_ExcelWorksheet.Range[m_stringModelColumn, Type.Missing].EntireColumn.Hidden = true;
                    m_ExcelWorksheet.Range[m_stringInternalIDColumn, Type.Missing].EntireColumn.Hidden = true;
                    m_ExcelWorksheet.Range[m_stringTargetFileColumn, Type.Missing].EntireColumn.Hidden = true;
                    m_ExcelWorksheet.Range[m_stringSourceFileColumn, Type.Missing].EntireColumn.Hidden = true;
                    m_ExcelWorksheet.Range[m_stringSourceFileSizeColumn, Type.Missing].EntireColumn.Hidden = true;
                    m_ExcelWorksheet.Range[m_stringSourceFileLastWriteColumn, Type.Missing].EntireColumn.Hidden = true;
                    m_ExcelWorksheet.Range[m_stringProgramNameColumn, Type.Missing].EntireColumn.Hidden = true;
                    m_ExcelWorksheet.Range[m_stringProgramPIDColumn, Type.Missing].EntireColumn.Hidden = true;
                    m_ExcelWorksheet.Range[m_stringMessageColumn, Type.Missing].EntireColumn.Hidden = true;
                    m_ExcelWorksheet.Range[m_stringAdditionalProgramInfoColumn, Type.Missing].EntireColumn.Hidden = true;
                    boolFilterApplied = true;
                }
                else if (List_in.Count == 2)
                {
                    // Get any volumes that are read or write enabled
                    if (List_in[0] == "ONLINE")
                    {
                        // For ONLINE, the device and volume columns stay as they are. The user
                        // SID, file, program, message and property columns are hidden, and the
                        // additional-info column is shown.
                        m_ExcelWorksheet.Range[m_stringUserSIDColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringTargetFileColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringSourceFileColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringSourceFileSizeColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringSourceFileLastWriteColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringProgramNameColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringProgramPIDColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringMessageColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringPropertyNameColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringPropertyActionColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringPropertyValueColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringPreviousPropertyValueColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringPropertyOperationsStatusColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringAdditionalProgramInfoColumn, Type.Missing].EntireColumn.Hidden = false;
                        boolFilterApplied = true;
                    }
                    else if (List_in[0] == "WRITE COMPLETED")
                    {
                        // Write completed or oneshoted
                        m_ExcelWorksheet.Range[m_stringMessageColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringPropertyNameColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringPropertyActionColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringPropertyValueColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringPreviousPropertyValueColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringPropertyOperationsStatusColumn, Type.Missing].EntireColumn.Hidden = true;
                        boolFilterApplied = true;
                    }
                    else if (List_in[0] == "SAFECOPY")
                    {
                        // For SAFECOPY, every column except Message is hidden or left alone.
                        // Event, Time, Computer, User and Configuration Target are not touched, so
                        // they keep their earlier state.
                        m_ExcelWorksheet.Range[m_stringUserSIDColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringDriveColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringVolumeColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringDeviceDescriptionColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringSerialNumberColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringModelColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringInternalIDColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringTargetFileColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringSourceFileColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringSourceFileSizeColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringSourceFileLastWriteColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringProgramNameColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringProgramPIDColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringMessageColumn, Type.Missing].EntireColumn.Hidden = false;
                        m_ExcelWorksheet.Range[m_stringPropertyNameColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringPropertyActionColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringPropertyValueColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringPreviousPropertyValueColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringPropertyOperationsStatusColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringAdditionalProgramInfoColumn, Type.Missing].EntireColumn.Hidden = true;
                        boolFilterApplied = true;
                    }
                }
                else if (List_in.Count == 4)
                {
                    // PROGRAM AUTHORIZATION hides only the property-change columns.
                    if (List_in[0] == "PROGRAM AUTHORIZATION")
                    {
                        m_ExcelWorksheet.Range[m_stringPropertyNameColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringPropertyActionColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringPropertyValueColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringPreviousPropertyValueColumn, Type.Missing].EntireColumn.Hidden = true;
                        m_ExcelWorksheet.Range[m_stringPropertyOperationsStatusColumn, Type.Missing].EntireColumn.Hidden = true;
                        boolFilterApplied = true;
                    }
                }
                
                // When no branch matched, every column from A to Y is shown again so columns
                // hidden by an earlier filter do not stay hidden.
                if (boolFilterApplied == false)
                {
                    // Force the column to display
                    m_ExcelWorksheet.Range["A:" + m_stringLastColumnLetter, Type.Missing].EntireColumn.Hidden = false;
                }
            }


            // Simple mode hides the detail columns whatever filter was chosen. The Computer column
            // is hidden only while the this-computer-only box is ticked.
            if (m_FilterDetailLevel == m_enumFilterDetailLevel.Simple)
            {
                if (Globals.Ribbons.secRMMRibbon.checkBoxThisComputerOnly.Checked)
                {
                    m_ExcelWorksheet.Range[m_stringComputerColumn, Type.Missing].EntireColumn.Hidden = true;
                }
                else
                {
                    m_ExcelWorksheet.Range[m_stringComputerColumn, Type.Missing].EntireColumn.Hidden = false;
                }
                m_ExcelWorksheet.Range[m_stringUserSIDColumn, Type.Missing].EntireColumn.Hidden = true;
                m_ExcelWorksheet.Range[m_stringDriveColumn, Type.Missing].EntireColumn.Hidden = true;
                m_ExcelWorksheet.Range[m_stringVolumeColumn, Type.Missing].EntireColumn.Hidden = true;
                m_ExcelWorksheet.Range[m_stringTargetFileColumn, Type.Missing].EntireColumn.Hidden = true;
                m_ExcelWorksheet.Range[m_stringSourceFileSizeColumn, Type.Missing].EntireColumn.Hidden = true;
                m_ExcelWorksheet.Range[m_stringSourceFileLastWriteColumn, Type.Missing].EntireColumn.Hidden = true;
                m_ExcelWorksheet.Range[m_stringProgramNameColumn, Type.Missing].EntireColumn.Hidden = true;
                m_ExcelWorksheet.Range[m_stringProgramPIDColumn, Type.Missing].EntireColumn.Hidden = true;
                m_ExcelWorksheet.Range[m_stringAdditionalProgramInfoColumn, Type.Missing].EntireColumn.Hidden = true;
            }
            else
            {
                // Property Change
                if (List_in.Count == 1 &&
                    List_in[0] == "Property change")
                {
                    // Time also
                    m_ExcelWorksheet.Range[m_stringComputerColumn, Type.Missing].EntireColumn.Hidden = false;
                    m_ExcelWorksheet.Range[m_stringUserSIDColumn, Type.Missing].EntireColumn.Hidden = false;
                }
                else if (List_in.Count == 2)
                {
                    // Get any volumes that are read or write enabled
                    if (List_in[0] == "ONLINE")
                    {
                        // In Detailed mode, ONLINE shows Drive and Volume again, which a Simple
                        // pass may have hidden.
                        m_ExcelWorksheet.Range[m_stringDriveColumn, Type.Missing].EntireColumn.Hidden = false;
                        m_ExcelWorksheet.Range[m_stringVolumeColumn, Type.Missing].EntireColumn.Hidden = false;
                    }
                    else if (List_in[0] == "WRITE COMPLETED")
                    {
                        // In Detailed mode, WRITE COMPLETED shows again every column Simple mode
                        // hides except Computer, plus Message.
                        m_ExcelWorksheet.Range[m_stringUserSIDColumn, Type.Missing].EntireColumn.Hidden = false;
                        m_ExcelWorksheet.Range[m_stringDriveColumn, Type.Missing].EntireColumn.Hidden = false;
                        m_ExcelWorksheet.Range[m_stringVolumeColumn, Type.Missing].EntireColumn.Hidden = false;
                        m_ExcelWorksheet.Range[m_stringTargetFileColumn, Type.Missing].EntireColumn.Hidden = false;
                        m_ExcelWorksheet.Range[m_stringSourceFileSizeColumn, Type.Missing].EntireColumn.Hidden = false;
                        m_ExcelWorksheet.Range[m_stringSourceFileLastWriteColumn, Type.Missing].EntireColumn.Hidden = false;
                        m_ExcelWorksheet.Range[m_stringProgramNameColumn, Type.Missing].EntireColumn.Hidden = false;
                        m_ExcelWorksheet.Range[m_stringProgramPIDColumn, Type.Missing].EntireColumn.Hidden = false;
                        m_ExcelWorksheet.Range[m_stringAdditionalProgramInfoColumn, Type.Missing].EntireColumn.Hidden = false;
                        m_ExcelWorksheet.Range[m_stringMessageColumn, Type.Missing].EntireColumn.Hidden = false;
                    }
                }
                else if (List_in.Count == 4)
                {
                    if (List_in[0] == "PROGRAM AUTHORIZATION")
                    {
                        // PROGRAM AUTHORIZATION gets the same Detailed column set as WRITE
                        // COMPLETED.
                        m_ExcelWorksheet.Range[m_stringUserSIDColumn, Type.Missing].EntireColumn.Hidden = false;
                        m_ExcelWorksheet.Range[m_stringDriveColumn, Type.Missing].EntireColumn.Hidden = false;
                        m_ExcelWorksheet.Range[m_stringVolumeColumn, Type.Missing].EntireColumn.Hidden = false;
                        m_ExcelWorksheet.Range[m_stringTargetFileColumn, Type.Missing].EntireColumn.Hidden = false;
                        m_ExcelWorksheet.Range[m_stringSourceFileSizeColumn, Type.Missing].EntireColumn.Hidden = false;
                        m_ExcelWorksheet.Range[m_stringSourceFileLastWriteColumn, Type.Missing].EntireColumn.Hidden = false;
                        m_ExcelWorksheet.Range[m_stringProgramNameColumn, Type.Missing].EntireColumn.Hidden = false;
                        m_ExcelWorksheet.Range[m_stringProgramPIDColumn, Type.Missing].EntireColumn.Hidden = false;
                        m_ExcelWorksheet.Range[m_stringAdditionalProgramInfoColumn, Type.Missing].EntireColumn.Hidden = false;
                        m_ExcelWorksheet.Range[m_stringMessageColumn, Type.Missing].EntireColumn.Hidden = false;
                    }
                }
            }
        }

        /// <summary>
        /// Lets the user pick one or more event-log archive files and points the core at them
        /// through SetTitle. Cancelling, or a first selection that does not exist, changes nothing.
        /// </summary>
        private void GetArchiveFileFromUser()
        {
            Microsoft.Office.Core.FileDialog dlg = Globals.ThisWorkbook.Application.get_FileDialog(Microsoft.Office.Core.MsoFileDialogType.msoFileDialogOpen);

            if (m_stringGetArchiveFileFromUserLastPath == null)
            {
                // Without an earlier pick, the dialog starts at the root of drive C; later it
                // opens in the folder of the last pick.
                dlg.InitialFileName = "C:\\";
            }
            else
            {
                dlg.InitialFileName = m_stringGetArchiveFileFromUserLastPath;
            }
            // The Office file dialog object is shared by the application and can still hold
            // filters from an earlier use, so they are cleared before adding this list.
            dlg.Filters.Clear();
            dlg.Filters.Add("All files (*.*)", "*.*");
            dlg.Filters.Add("evtx files (*.evtx)", "*.evtx");
            dlg.Filters.Add("evt files (*.evt)", "*.evt");
            // FilterIndex is 1-based, so 2 preselects the *.evtx filter added second.
            dlg.FilterIndex = 2;
            dlg.AllowMultiSelect = true;
            // Show returns 0 when the dialog is cancelled. SelectedItems is 1-based, so Item(1) is
            // the first selected path.
            int result = dlg.Show();
            if (result != 0)
            {
                string stringArchiveFile = dlg.SelectedItems.Item(1);
                if (File.Exists(stringArchiveFile))
                {
                    // Only the first item is checked for existence; its folder is remembered for
                    // the next dialog.
                    m_stringGetArchiveFileFromUserLastPath = Path.GetDirectoryName(stringArchiveFile);
                    if (dlg.SelectedItems.Count > 1)
                    {
                        // SortedList keys the paths and orders them with the default comparer, so
                        // GetByIndex(0) in SetTitle returns the first path in that order, not the
                        // first one clicked.
                        SortedList SortedListMostRecentArchiveFiles =
                            new SortedList(dlg.SelectedItems.Count);
                        foreach (string stringSelectedArchiveFile in dlg.SelectedItems)
                        {
                            SortedListMostRecentArchiveFiles.
                                Add(stringSelectedArchiveFile, stringSelectedArchiveFile);
                        }

                        // SetTitle clears the core's log name and stores this list as the source.
                        SetTitle(null, null,
                                null,
                                null,
                                SortedListMostRecentArchiveFiles,
                                null);
                    }
                    else
                    {
                        // A single path becomes the core's log name.
                        // SetRibbonControlsForActiveSheet then treats it as an archive because a
                        // file with that name exists.
                        SetTitle(null, null,
                                stringArchiveFile,
                                null,
                                null,
                                null);
                    }
                } 
            }
        } // end of  private void GetArchiveFileFromUser()

        /// <summary>
        /// Shows the data-source dialog seeded with the core's current computer and credentials,
        /// and copies any changed values back into the core. The watcher and title are refreshed
        /// only when something changed, and existing rows are not reloaded.
        /// </summary>
        private void DisplaySecRMMDataSourceComputerForm()
        {
            secRMMDataSourceComputerForm
                DialogsecRMMDataSourceComputerForm =
                new secRMMDataSourceComputerForm(
                m_secRMMCore.stringCurrentSecRMMDataSourceComputerName,
                m_secRMMCore.stringCurrentSecRMMDataSourceComputerUserId,
                m_secRMMCore.stringCurrentSecRMMDataSourceComputerPassword);

            // Only OK applies changes; any other result just disposes the form.
            if (DialogsecRMMDataSourceComputerForm.ShowDialog() ==
                DialogResult.OK)
            {
                bool boolRefreshSheet = false;

                if (DialogsecRMMDataSourceComputerForm.radioButtonLocalComputer.Checked)
                {
                    // Choosing the local computer resets to "localhost" with empty credentials,
                    // but only if the source was not already "localhost".
                    if (m_secRMMCore.stringCurrentSecRMMDataSourceComputerName != "localhost")
                    {
                        m_secRMMCore.stringCurrentSecRMMDataSourceComputerName = "localhost";
                        m_secRMMCore.stringCurrentSecRMMDataSourceComputerUserId = "";
                        m_secRMMCore.stringCurrentSecRMMDataSourceComputerPassword = "";
                        boolRefreshSheet = true;
                    }
                }
                else
                {
                    string stringComputerName =
                        DialogsecRMMDataSourceComputerForm.textBoxRemoteComputer.Text;
                    string stringUserId =
                        DialogsecRMMDataSourceComputerForm.textBoxRemoteComputerUserId.Text;
                    string stringPassword =
                        DialogsecRMMDataSourceComputerForm.maskedTextBoxRemoteComputerPassword.Text;

                    // Each remote field is compared on its own, so changing only the password
                    // still counts as a change.
                    if (m_secRMMCore.stringCurrentSecRMMDataSourceComputerName != stringComputerName)
                    {
                        m_secRMMCore.stringCurrentSecRMMDataSourceComputerName = stringComputerName;
                        boolRefreshSheet = true;
                    }
                    if (m_secRMMCore.stringCurrentSecRMMDataSourceComputerUserId != stringUserId)
                    {
                        m_secRMMCore.stringCurrentSecRMMDataSourceComputerUserId = stringUserId;
                        boolRefreshSheet = true;
                    }
                    if (m_secRMMCore.stringCurrentSecRMMDataSourceComputerPassword != stringPassword)
                    {
                        m_secRMMCore.stringCurrentSecRMMDataSourceComputerPassword = stringPassword;
                        boolRefreshSheet = true;
                    }
                }
                
                if (boolRefreshSheet) // true if we must refresh
                {
                    // A running watcher is stopped and started again so that it follows the new
                    // source.
                    if (Globals.Ribbons.secRMMRibbon.checkBoxReceiveNewEvents.Checked == true)
                    {
                        m_secRMMCore.StopSecRMMEventLogDynamic();
                        m_secRMMCore.StartSecRMMEventLogDynamic();
                    }
                    // Only the computer argument is passed, so the log name and any archive list
                    // stay as they were.
                    SetTitle(m_secRMMCore.stringCurrentSecRMMDataSourceComputerName,
                    null,
                    null,
                    null,
                    null,
                    null);
                }
            }

            // Forms shown with ShowDialog are not disposed when they close, so the form is
            // disposed here.
            DialogsecRMMDataSourceComputerForm.Dispose();
        } // end of private void DisplaySecRMMDataSourceComputerForm()

        /// <summary>
        /// Opens the authorization form for the core's current computer and credentials.
        /// </summary>
        private void ShowSecRMMProperties()
        {
            secRMMAuthorizationForm DialogsecRMMAuthorizationForm = new secRMMAuthorizationForm(
                m_secRMMCore.stringCurrentSecRMMDataSourceComputerName,
                m_secRMMCore.stringCurrentSecRMMDataSourceComputerUserId,
                m_secRMMCore.stringCurrentSecRMMDataSourceComputerPassword);

            // The dialog is shown only when GetsecRMMProperties returns non-zero. Its result is
            // not used, and the form is disposed either way.
            if (DialogsecRMMAuthorizationForm.GetsecRMMProperties() != 0)
            {
                if (DialogsecRMMAuthorizationForm.ShowDialog() == DialogResult.OK)
                {
                }
            }

            DialogsecRMMAuthorizationForm.Dispose();
        }

        /// <summary>
        /// Builds the chart title from "chartname:windowtitle". The dashboard prefix is removed
        /// from the window title and "Chart: " is put in front. Example: "Totals:Removable Media
        /// Dashboard - Writes" gives "Chart: Totals: Writes". Text with no colon is only given the
        /// prefix.
        /// </summary>
        private string ReformatDdeTitle(string stringDdeTitle_in)
        {
            // < enum_value > : Removable Media Dashboard - Write Completed/Oneshotted Info < /enum_value >
            string stringDdeTitle = null;

            // Splits at every colon, so colons inside the window title produce extra parts.
            string[] arrayTitleParts = stringDdeTitle_in.Split(new char[] { ':' });
            if (arrayTitleParts.Length >= 2)
            {
                string stringSecondHalf = null;
                // The longer form ending in " -" is tried first so the dash does not remain. If
                // the second part contains neither form, or nothing else, the text becomes "Not
                // connected to data source.".
                if (arrayTitleParts[1].IndexOf("Removable Media Dashboard -") != -1)
                {
                    stringSecondHalf = arrayTitleParts[1].Replace("Removable Media Dashboard -", "").Trim();
                }
                else if (arrayTitleParts[1].IndexOf("Removable Media Dashboard") != -1)
                {
                    stringSecondHalf = arrayTitleParts[1].Replace("Removable Media Dashboard", "").Trim();
                }
                if (!String.IsNullOrEmpty(stringSecondHalf))
                {
                    stringDdeTitle = String.Format("{0}: {1}",
                        arrayTitleParts[0], stringSecondHalf);

                    // Parts after the second were split out of the window title; they are joined
                    // back with ":".
                    for (int intIndex = 2; intIndex < arrayTitleParts.Length; ++intIndex)
                    {
                        stringDdeTitle += ":";
                        stringDdeTitle += arrayTitleParts[intIndex];
                    }
                }
                else
                {
                    stringDdeTitle = String.Format("{0}: {1}",
                        arrayTitleParts[0],
                        "Not connected to data source.");
                }
            }
            else
            {
                stringDdeTitle = stringDdeTitle_in;
            }

            // Every result gets the prefix, including one passed through unchanged.
            stringDdeTitle = "Chart: " + stringDdeTitle;
            return stringDdeTitle;
        }

        /// <summary>
        /// Central switch for the data source and title. Non-null arguments are applied in order,
        /// and later ones win. A log name or single archive file becomes the core's log name; a
        /// list of archive files or the Azure argument clears it. The title text is then chosen,
        /// written to the merged title cell, and the ribbon is synced.
        /// </summary>
        private void SetTitle(
            string stringComputer_in,
            string stringEventLogName_in,
            string stringArchiveFileName_in,
            string stringDdeTitle_in,
            SortedList SortedListArchiveFiles_in,
            string stringAzureLog_in)
        {
            // A null argument leaves the matching core setting unchanged.
            if (stringComputer_in != null)
            {
                m_secRMMCore.stringCurrentSecRMMDataSourceComputerName = stringComputer_in;
            }

            if (stringEventLogName_in != null)
            {
                m_secRMMCore.stringEventLogName = stringEventLogName_in;
                // A single source replaces any earlier set of archive files.
                m_secRMMCore.SortedListArchiveFiles = null;
            }

            if (stringArchiveFileName_in != null)
            {
                m_secRMMCore.stringEventLogName = stringArchiveFileName_in;
                m_secRMMCore.SortedListArchiveFiles = null;
            }

            // A chart title clears only the archive list; the log name is kept.
            if (stringDdeTitle_in != null)
            {
                m_secRMMCore.SortedListArchiveFiles = null;
            }

            if (SortedListArchiveFiles_in != null)
            {
                m_secRMMCore.stringEventLogName = null;
                m_secRMMCore.SortedListArchiveFiles = SortedListArchiveFiles_in;
            }

            if (stringAzureLog_in != null)
            {
                m_secRMMCore.stringEventLogName = null;
                m_secRMMCore.SortedListArchiveFiles = null;
            }

            // Without an archive argument, the title follows the source. A chart name comes first,
            // then Azure. Any log other than m_stringEventLogNameSCCM gives "Connected to
            // <computer>, event log <name>". That log gives "Connected to" plus its name.
            if (stringArchiveFileName_in == null &&
                SortedListArchiveFiles_in == null)
            {
                if (m_secRMMCore.stringChartName != null)
                {
                    // An explicit chart title argument takes priority over the stored
                    // m_stringDdeTitle.
                    string stringDdeTitle = ReformatDdeTitle(stringDdeTitle_in ?? m_stringDdeTitle);
                    m_stringWorkSheetTitle =
                            "Connected to Removable Media Dashboard, " +
                            stringDdeTitle;
                }
                else  if (stringAzureLog_in != null)
                {
                    // The ribbon handler compares with this exact text to pick the Azure loader.
                    m_stringWorkSheetTitle =
                        "Connected to Azure Log";
                }
                else if (m_secRMMCore.stringEventLogName != m_stringEventLogNameSCCM)
                {
                    // For example, computer "localhost" gives "Connected to localhost, event log "
                    // followed by the core's log name.
                    m_stringWorkSheetTitle =
                        "Connected to " +
                        m_secRMMCore.stringCurrentSecRMMDataSourceComputerName +
                        ", event log " +
                        m_secRMMCore.stringEventLogName;
                }
                else
                {
                    m_stringWorkSheetTitle =
                        "Connected to " +
                        m_secRMMCore.stringEventLogName;
                }
            }
            else
            {
                if (stringArchiveFileName_in != null)
                {
                    m_stringWorkSheetTitle =
                    "Connected to archive file " + stringArchiveFileName_in;
                }

                // Example: three files picked in one folder give "3 archive files from" followed
                // by that folder, which is taken from the first sorted path.
                if (SortedListArchiveFiles_in != null)
                {
                    string stringPath =
                        Path.GetDirectoryName((string)SortedListArchiveFiles_in.GetByIndex(0));
                    m_stringWorkSheetTitle = String.Format("{0} archive files from {1}",
                        SortedListArchiveFiles_in.Count, stringPath);
                }
            }

            // Written before the ribbon sync. The sync reads the core state set above, not this
            // text.
            m_ExcelRangeTitle.Value2 = m_stringWorkSheetTitle;
            SetRibbonControlsForActiveSheet();
        } // end of private void SetTitle(...)

        /// <summary>
        /// Overwrites only the visible title. m_stringWorkSheetTitle keeps its old value, so loader
        /// choice by title text is not affected.
        /// </summary>
        public void SetTitle(string stringTitle_in)
        {
            m_ExcelRangeTitle.Value2 = stringTitle_in;
        }

        /// <summary>
        /// Applies an AutoFilter over A2 to Y{intCurrentRow} on column A with no criteria, which
        /// shows every row, then selects A2.
        /// </summary>
        private void SetAdvancedFilter()
        {
            m_ExcelWorksheet.Range[
                m_ArrayHeaderColumnsByLetter[0][0].ToString() + "2:" +
                m_stringLastColumnLetter + intCurrentRow.ToString(), Type.Missing].AutoFilter(1, Type.Missing, Excel.XlAutoFilterOperator.xlFilterValues, Type.Missing, true);
            m_ExcelWorksheet.Range[m_ArrayHeaderColumnsByLetter[0][0].ToString() + "2", Type.Missing].Select();
        }

        /// <summary>
        /// This returns null if the key or value is missing or on any other failure. The key is
        /// read from the local machine's registry hive.
        /// </summary>
        public static string GetSecRMMBaseInstallationDirectory()
        {
            string stringSecRMMInstallationDirectory = null;

            try
            {
                string stringSecRMMSnapInsRegistryKeyName = @"SOFTWARE\Microsoft\MMC\SnapIns\FX:{4bbd4ebc-d808-4efc-b0a6-83c62e4ac931}";
                string stringSecRMMSnapInsRegistryValueName = @"ApplicationBase";
                Microsoft.Win32.RegistryKey oRegistryKeyLocalMachine =
                                    Microsoft.Win32.Registry.LocalMachine;

                // OpenSubKey returns null for a missing key; calling GetValue on that null throws,
                // and the catch leaves the result null. A missing value makes GetValue return null
                // directly.
                using (Microsoft.Win32.RegistryKey oRegistryKeySecRMMSnapIns =
                                    oRegistryKeyLocalMachine.OpenSubKey(stringSecRMMSnapInsRegistryKeyName))
                {
                    stringSecRMMInstallationDirectory =
                                    (string)oRegistryKeySecRMMSnapIns.GetValue(stringSecRMMSnapInsRegistryValueName);
                }
            }
            catch(Exception ex)
            {
                string stringError = ex.Message;
            }

            return stringSecRMMInstallationDirectory;
        }

        /// <summary>
        /// Sorts data rows 3 to intCurrentRow in ascending order by the given column, passed as a
        /// whole-column address such as "B:B". Whole A-to-Y rows move together. The title and
        /// header rows lie outside the range, so no header guess is needed.
        /// </summary>
        public void SortWorkSheet(string stringColumnName_in)
        {
            // For example, "B:B" gives 2. That is also the column's position inside a range
            // starting at column A, which is how Columns[intColumnNumber] picks the key.
            int intColumnNumber = GetColumnNumberFromColumnLetter(stringColumnName_in);

            String stringTopRow = Convert.ToString(Convert.ToInt32(m_stringHeaderRow) + 1);
            dynamic excelRangeData = m_ExcelWorksheet.Range[m_ArrayHeaderColumnsByLetter[0][0].ToString() + stringTopRow, m_stringLastColumnLetter + intCurrentRow.ToString()];
            // Only the first key is used; the other key slots are Type.Missing, and xlNo says the
            // range has no header row.
            excelRangeData.Sort(
                    excelRangeData.Columns[intColumnNumber],
                    Excel.XlSortOrder.xlAscending, Type.Missing, Type.Missing, Excel.XlSortOrder.xlAscending, Type.Missing, Excel.XlSortOrder.xlAscending,
                    Excel.XlYesNoGuess.xlNo,
                    Type.Missing, Type.Missing, Excel.XlSortOrientation.xlSortColumns,
                    Excel.XlSortMethod.xlPinYin,
                    Excel.XlSortDataOption.xlSortNormal, 
                    Excel.XlSortDataOption.xlSortNormal, 
                    Excel.XlSortDataOption.xlSortNormal);
        }

        /// <summary>
        /// Returns the 1-based column number for a whole-column address, e.g. "B:B" gives 2.
        /// Matching is exact, so a bare "B" is not found. An unknown address runs past the array
        /// and returns its length plus one, 26.
        /// </summary>
        public int GetColumnNumberFromColumnLetter(string stringColumnLetter_in)
        {
            int intColumnNumber = 0;

            for (; intColumnNumber < m_ArrayHeaderColumnsByLetter.Length; intColumnNumber++)
            {
                if (stringColumnLetter_in == m_ArrayHeaderColumnsByLetter[intColumnNumber])
                {
                    break;
                }
            }

            return intColumnNumber + 1;
        }

        /// <summary>
        /// Charts need at least one data row; on an empty sheet the user gets a prompt instead.
        /// </summary>
        private void buttonChart_Click()
        {
            if (intCurrentRow != Convert.ToInt32(m_stringHeaderRow) + 1)
            {
                GetCharts();
            }
            else
            {
                MessageBox.Show("Please get some secRMM data first.\n",
                        "secRMM",
                            MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Shows the chart window for the time span taken from the sheet, pre-filled with choices
        /// saved in the hidden settings sheet. On OK it saves the new choices and draws the charts.
        /// Any exception is shown in a message box, and the method then returns false.
        /// </summary>
        private bool GetCharts()
        {
            bool boolReturn = false;

            try
            {
                DateTime dateTimeStart;
                DateTime dateTimeEnd;

                GetDateTimeStartAndEndFromWorkSheet(out dateTimeStart, out dateTimeEnd);
                ObservableCollection<Chart> 
                    ObservableCollectionCharts =
                new ObservableCollection<Chart>();

                GetUsersSettings(ObservableCollectionCharts);
                // An empty saved set is passed on as null rather than as an empty collection.
                if (ObservableCollectionCharts.Count == 0)
                {
                    ObservableCollectionCharts = null;
                }

                WindowControlCharts
                    oWindowControlCharts =
                        new WindowControlCharts(this, ObservableCollectionCharts, dateTimeStart, dateTimeEnd);
                
                bool? boolDialogResult =
                    oWindowControlCharts.ShowDialog();
                // ShowDialog returns a nullable bool; only an explicit true counts as OK.
                if (boolDialogResult == true)
                {
                    // Choices are saved before drawing, so they are kept even if drawing fails.
                    SaveUsersSettings(oWindowControlCharts.m_ObservableCollectionCharts);
                    boolReturn = GetCharts2(oWindowControlCharts.m_ObservableCollectionCharts);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            return boolReturn;
        } // end of private bool GetCharts()

        /// <summary>
        /// Replaces any "Charts" sheet with a new one at the end of the workbook. For each selected
        /// chart it writes the data into two columns and places a 500-by-300 chart on the sheet,
        /// two charts per row.
        /// </summary>
        private bool GetCharts2(
            ObservableCollection<Chart> ObservableCollectionCharts_in)
        {
            bool boolReturn = false;

            string stringTempWorkSheet = "Charts";
            foreach (Excel.Worksheet worksheetExisting in
                        Globals.ThisWorkbook.Sheets)
            {
                if (worksheetExisting.Name == stringTempWorkSheet)
                {
                    // DisplayAlerts is turned off so Delete does not ask the user to confirm, and
                    // turned back on right after.
                    Globals.ThisWorkbook.Application.DisplayAlerts = false;
                    worksheetExisting.Delete();
                    Globals.ThisWorkbook.Application.DisplayAlerts = true;
                    break;
                }
            }

            Excel.Sheets sheets = Globals.ThisWorkbook.Application.Worksheets;

            // Adding a sheet makes it the active sheet, which is why ActiveSheet is read next to
            // get it.
            sheets.Add(After: sheets[sheets.Count]);
            Excel.Worksheet worksheetAdded =
                Globals.ThisWorkbook.Application.ActiveSheet;

            if (worksheetAdded != null)
            {
                worksheetAdded.Name = stringTempWorkSheet;
                Excel.ChartObjects xlCharts =
                            (Excel.ChartObjects)worksheetAdded.ChartObjects(Type.Missing);

                // Each chart uses two columns, labels then counts: row 1 holds the name and the
                // data starts at row 2.
                int intExcelColumn = 1;

                int intChartRowPosition = 0;
                int intChartColumnPosition = 0;
                int intChartSymmetry = 0;

                foreach (Chart oChart in ObservableCollectionCharts_in)
                {
                    // Unselected charts use no columns and no position.
                    if (oChart.m_boolSelected)
                    {
                        // The chart name goes in row 1, then one row per occurrence from row 2:
                        // the key in the left column and the count in the right.
                        int intExcelRow = 1;

                        // Set the title of the chart
                        worksheetAdded.Cells[intExcelRow, intExcelColumn].Value =
                            oChart.m_stringName;
                        intExcelRow++;

                        // Get the range
                        string stringChartRowValueColumnLetter = ColumnIndexToColumnLetter(intExcelColumn);
                        string stringChartColumnValueColumnLetter = ColumnIndexToColumnLetter(intExcelColumn + 1);
                        // The left column is text so keys that look like numbers or dates stay as
                        // written; the count column shows negative values in red.
                        worksheetAdded.Range[stringChartRowValueColumnLetter + ":" + stringChartRowValueColumnLetter].NumberFormat = "@"; //Text
                        worksheetAdded.Range[stringChartColumnValueColumnLetter + ":" + stringChartColumnValueColumnLetter].NumberFormat = "0;[Red]0"; // Negative numbers red

                        foreach (KeyValuePair<string, int> oColumnChartOccurrance in oChart.m_OrderedDictionaryOfOccurrances)
                        {
                            worksheetAdded.Cells[intExcelRow, intExcelColumn].Value =
                                oColumnChartOccurrance.Key;
                            worksheetAdded.Cells[intExcelRow, intExcelColumn + 1].Value =
                                oColumnChartOccurrance.Value;

                            intExcelRow++;
                        }

                        string stringChartColumnRangeStart = stringChartRowValueColumnLetter + "2";
                        // The data range runs from row 2 to the last written row; for example,
                        // three occurrences in columns A and B give A2:B4.
                        string stringChartColumnRangeEnd = stringChartColumnValueColumnLetter + Convert.ToString(intExcelRow - 1);

                        Excel.Range excelRange = worksheetAdded.Range[stringChartColumnRangeStart, stringChartColumnRangeEnd];

                        // Even-numbered charts go at the left edge and odd ones at 501 points.
                        // After each odd chart the next row starts 301 points lower, leaving a
                        // 1-point gap. Charts 0 and 1 share the top row, and chart 2 starts at
                        // left 0, top 301.
                        if (intChartSymmetry % 2 == 0)
                        {
                            intChartColumnPosition = 0;
                        }
                        else
                        {
                            intChartColumnPosition = 501;
                        }

                        // Arguments are left, top, width and height in points.
                        Excel.ChartObject chartObject =
                                xlCharts.Add(intChartColumnPosition, intChartRowPosition, 500, 300);
                        // Free floating: the chart is not moved or resized with the cells beneath
                        // it.
                        chartObject.Placement = Excel.XlPlacement.xlFreeFloating;
                        chartObject.Name = oChart.m_stringName;
                        Excel.Chart chart = chartObject.Chart;

                        chart.SetSourceData(excelRange, Type.Missing);
                        chart.ChartType = oChart.m_XlChartType;

                        // Here ChartWizard mainly sets the title to the chart's name; the other
                        // arguments are left missing.
                        chart.ChartWizard(
                            excelRange, // Source
                            Type.Missing, // gallery
                            Type.Missing, // format
                            Type.Missing, // plot by
                            Type.Missing, // categorylabels
                            Type.Missing, // series labels
                            Type.Missing, // has Legend
                            oChart.m_stringName, // Title
                            Type.Missing, // X Title
                            Type.Missing, // Y Title
                            Type.Missing); // Extra title

                        // Each chart takes two sheet columns, so the next chart's data starts two
                        // columns to the right: A and B, then C and D.
                        intExcelColumn += 2;

                        if (intChartSymmetry % 2 != 0)
                        {
                            intChartRowPosition += 301;
                        }
                        intChartSymmetry++;
                    }
                } // foreach (Chart oChart in ObservableCollectionCharts_in)
            } // if (worksheetAdded != null)

            return boolReturn;
        } // private bool GetCharts2(ObservableCollection<Chart> ObservableCollectionCharts_in)

        /// <summary>
        /// Converts a 1-based column number to Excel letters in bijective base 26, which has no
        /// zero digit. 1 gives A and 26 gives Z. 27 gives AA: the first pass has mod 0, giving A
        /// with div 1, and the second pass gives another A. 28 gives AB. Zero or a negative number
        /// gives an empty string.
        /// </summary>
        private static string ColumnIndexToColumnLetter(int colIndex)
        {
            int div = colIndex;
            string colLetter = String.Empty;
            int mod = 0;

            while (div > 0)
            {
                mod = (div - 1) % 26;
                colLetter = (char)(65 + mod) + colLetter;
                div = (div - mod) / 26;
            }
            return colLetter;
        }

        /// <summary>
        /// Reads a row's Time cell as displayed text and parses it with the current culture. An
        /// empty cell leaves the current time. Unparseable text makes DateTime.Parse throw, and
        /// GetCharts catches that.
        /// </summary>
        private void GetDateTimeFromWorkSheet(
            int intRow_in,
            out DateTime DateTime_out)
        {
            DateTime_out = DateTime.Now;

            int intColumn = GetColumnNumberFromColumnLetter(m_stringTimeColumn);
            Excel.Range excelRange = m_ExcelWorksheet.Cells[intRow_in, intColumn] as Excel.Range;
            if (excelRange != null)
            {
                string stringValue = (string)excelRange.Text;
                if (!string.IsNullOrEmpty(stringValue))
                {
                    DateTime_out = DateTime.Parse(stringValue);
                }
            }
        } // end of private void GetDateTimeFromWorkSheet(

        /// <summary>
        /// The start comes from the first data row (3) and the end from the last written row,
        /// intCurrentRow - 1; with intCurrentRow 10 these are rows 3 and 9. Both are taken in row
        /// order, so they are the earliest and latest times only when the rows are sorted by time.
        /// </summary>
        private void GetDateTimeStartAndEndFromWorkSheet
            (out DateTime DateTimeStart_out,
            out DateTime DateTimeEnd_out)
        {
            DateTimeStart_out = DateTime.Now.AddDays(-7.0);
            DateTimeEnd_out = DateTime.Now;
            int intStartingRow = Convert.ToInt32(m_stringHeaderRow) + 1;
            GetDateTimeFromWorkSheet(intStartingRow, out DateTimeStart_out);
            GetDateTimeFromWorkSheet(m_intCurrentRow-1, out DateTimeEnd_out);
        }

        /// <summary>
        /// Reads chart choices from the hidden settings sheet, column by column from the left,
        /// until a column has an empty name. Each column holds a name in row 1, the selected flag
        /// in row 2 and the chart type number in row 3. Returns true whenever the settings sheet
        /// exists, even if it holds no chart, and selects the originally active sheet again.
        /// </summary>
        public bool GetUsersSettings(ObservableCollection<Chart> ObservableCollectionCharts_in)
        {
            bool boolReturn = false;
            Excel.Worksheet worksheetCurrent =
                Globals.ThisWorkbook.Application.ActiveSheet;

            Excel.Worksheet worksheetUser = null;

            foreach (Excel.Worksheet worksheetExisting in
                                    Globals.ThisWorkbook.Sheets)
            {
                if (worksheetExisting.Name == m_stringChartSettingsWorksheetName)
                {
                    worksheetUser = worksheetExisting;
                    break;
                }
            }

            if (worksheetUser != null)
            {
                int intExcelColumn = 1;
                bool boolReadDone = false;
                string stringChartName = null;

                while (!boolReadDone)
                {
                    int intExcelRow = 1;
                    stringChartName = worksheetUser.Cells[intExcelRow, intExcelColumn].Value;
                    if (!string.IsNullOrEmpty(stringChartName))
                    {
                        intExcelRow++;
                        // The flag and chart type are cast straight from the cells, so they must
                        // hold what SaveUsersSettings wrote there.
                        bool boolSelected = worksheetUser.Cells[intExcelRow, intExcelColumn].Value;
                        intExcelRow++;
                        Excel.XlChartType xlChartType = (Excel.XlChartType)worksheetUser.Cells[intExcelRow, intExcelColumn].Value;

                        ObservableCollectionCharts_in.Add(new Chart(boolSelected, stringChartName, xlChartType));
                    }
                    else
                    {
                        boolReadDone = true;
                        break;
                    }

                    intExcelColumn++;
                }

                boolReturn = true;
            }

            // Selecting the original sheet again puts back the sheet the user was on.
            worksheetCurrent.Select(Type.Missing);

            return boolReturn;
        } // end of public bool GetUsersSettings

        /// <summary>
        /// Rewrites the hidden settings sheet from scratch in the layout GetUsersSettings reads,
        /// writing every chart whether selected or not. The previously active sheet is selected
        /// again at the end, because adding a sheet activates the new one.
        /// </summary>
        public bool SaveUsersSettings(ObservableCollection<Chart> ObservableCollectionCharts_in)
        {
            bool boolReturn = false;

            foreach (Excel.Worksheet worksheetExisting in
                                    Globals.ThisWorkbook.Sheets)
            {
                if (worksheetExisting.Name == m_stringChartSettingsWorksheetName)
                {
                    Globals.ThisWorkbook.Application.DisplayAlerts = false;
                    worksheetExisting.Delete();
                    Globals.ThisWorkbook.Application.DisplayAlerts = true;
                    break;
                }
            }

            // Captured before the Add below, which makes the new sheet active.
            Excel.Worksheet worksheetCurrent =
                Globals.ThisWorkbook.Application.ActiveSheet;
            Excel.Sheets sheets = Globals.ThisWorkbook.Application.Worksheets;

            sheets.Add(After: sheets[sheets.Count]);
            Excel.Worksheet worksheetAdded =
                Globals.ThisWorkbook.Application.ActiveSheet;

            if (worksheetAdded != null)
            {
                worksheetAdded.Name = m_stringChartSettingsWorksheetName;
                // Hidden rather than deleted, so the settings stay in the workbook without showing
                // a sheet tab.
                worksheetAdded.Visible =
                    Excel.XlSheetVisibility.xlSheetHidden;

                int intExcelColumn = 1;
                foreach (Chart oChart in ObservableCollectionCharts_in)
                {
                    int intExcelRow = 1;

                    // Set the title of the chart
                    worksheetAdded.Cells[intExcelRow, intExcelColumn].Value =
                        oChart.m_stringName;
                    intExcelRow++;

                    worksheetAdded.Cells[intExcelRow, intExcelColumn].Value =
                        oChart.m_boolSelected;
                    intExcelRow++;

                    // The chart type enum is stored as its number, which GetUsersSettings casts
                    // back.
                    worksheetAdded.Cells[intExcelRow, intExcelColumn].Value =
                        oChart.m_XlChartType;

                    intExcelColumn++;
                }

                boolReturn = true;
            } // if (worksheetAdded != null)

            worksheetCurrent.Select(Type.Missing);

            return boolReturn;
        } // end of public bool SaveUsersSettings
    }
}
