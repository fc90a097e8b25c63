// The workbook's start code, which the Office tools generate for a workbook project (ThisWorkbook.Designer.cs
// and Globals): the workbook host item, its sheet host item and the ribbon, created when Excel opens the workbook.
using System;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Excel;
using Microsoft.Office.Tools.Ribbon;

namespace secRMMExcelWorkbook
{
    internal sealed partial class Globals
    {
        private Globals()
        {
        }

        internal static ThisWorkbook ThisWorkbook { get; private set; }

        internal static Sheet1 Sheet1 { get; private set; }

        internal static ApplicationFactory Factory { get; private set; }

        internal static ThisRibbonCollection Ribbons { get; private set; }

        internal static void Initialize(ApplicationFactory factory, ThisWorkbook thisWorkbook, Excel.Workbook workbook)
        {
            Factory = factory;
            ThisWorkbook = thisWorkbook;
            Ribbons = new ThisRibbonCollection(factory.GetRibbonFactory());
            Sheet1 = new Sheet1(factory, (Excel.Worksheet)workbook.Sheets[1]);
        }
    }

    public sealed partial class ThisWorkbook : WorkbookBase
    {
        internal ThisWorkbook(ApplicationFactory factory, Excel.Workbook workbook)
            : base(factory, workbook)
        {
            Globals.Initialize(factory, this, workbook);
        }

        protected override RibbonBase[] CreateRibbonObjects()
        {
            return new RibbonBase[] { new secRMMRibbon() };
        }

        /// <summary>
        /// Excel's main window, the owner of the splash screen.
        /// </summary>
        public IWin32Window NativeWindowForExcel
        {
            get
            {
                if (Application.Hwnd == 0)
                {
                    return null;
                }
                NativeWindow nativeWindow = new NativeWindow();
                nativeWindow.AssignHandle(new IntPtr(Application.Hwnd));
                return nativeWindow;
            }
        }

        /// <summary>
        /// Closes Excel, as the dashboard's chart workbook does when its conversation ends.
        /// </summary>
        public static void QuitExcel()
        {
            Globals.ThisWorkbook.Application.Quit();
        }
    }

    /// <summary>
    /// The workbook's sheet: it shows the secRMM events.
    /// </summary>
    public sealed partial class Sheet1 : WorksheetBase
    {
        private secRMMExcelSheet m_secRMMExcelSheet = null;

        internal Sheet1(ApplicationFactory factory, Excel.Worksheet worksheet)
            : base(factory, worksheet)
        {
            this.Startup += new EventHandler(Sheet1_Startup);
            this.Shutdown += new EventHandler(Sheet1_Shutdown);
        }

        /// <summary>
        /// The dashboard starts Excel with its chart name, window title and process id; otherwise the
        /// sheet starts on this computer's secRMM log.
        /// </summary>
        private void Sheet1_Startup(object sender, EventArgs e)
        {
            m_secRMMExcelSheet = new secRMMExcelSheet(this);
            string[] arrayArguments = Application.CommandLineArgs;
            if (arrayArguments != null && arrayArguments.Length >= 3)
            {
                m_secRMMExcelSheet.Sheet_Startup(arrayArguments[0], arrayArguments[1], arrayArguments[2]);
            }
            else
            {
                m_secRMMExcelSheet.Sheet_Startup();
            }
        }

        private void Sheet1_Shutdown(object sender, EventArgs e)
        {
            m_secRMMExcelSheet.Sheet_Shutdown();
        }
    }
}
