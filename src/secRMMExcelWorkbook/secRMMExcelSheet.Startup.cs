using Excel = Microsoft.Office.Interop.Excel;

namespace secRMMExcelWorkbook
{
    public partial class secRMMExcelSheet
    {
        public Microsoft.Office.Tools.Excel.WorksheetBase m_ExcelWorksheet;

        /// <summary>
        /// Sets the sheet up and joins it to the ribbon's events, to Excel's double-click and to the
        /// activation of a sheet, which brings the ribbon in line with the active sheet.
        /// </summary>
        private void Sheet_StartupBase()
        {
            SetupSecRMMWorkSheet();
            Globals.Ribbons.secRMMRibbon.secRMMRibbonEvent += new secRMMRibbonEventHandlerDelegate(secRMMRibbonEventHandlerImpl);
            m_ExcelWorksheet.Application.SheetBeforeDoubleClick += new Excel.AppEvents_SheetBeforeDoubleClickEventHandler(Application_SheetBeforeDoubleClick);
            m_ExcelWorksheet.Application.SheetActivate += new Excel.AppEvents_SheetActivateEventHandler(Application_SheetActivate);
        }

        private void Application_SheetActivate(object Sh)
        {
            if ((Sh as Excel.Worksheet) == m_ExcelWorksheet.InnerObject)
            {
                SetRibbonControlsForActiveSheet();
            }
        }
    }

    public delegate void secRMMRibbonEventHandlerDelegate(object sender, secRMMRibbonEventArgs e);

    /// <summary>
    /// A ribbon click, sent to the secRMM sheet that was active.
    /// </summary>
    public class secRMMRibbonEventArgs : System.EventArgs
    {
        private string m_stringEvent;
        private secRMMExcelSheet m_secRMMExcelSheet;

        public secRMMRibbonEventArgs(string stringEvent_in, secRMMExcelSheet secRMMExcelSheet_in)
        {
            m_stringEvent = stringEvent_in;
            m_secRMMExcelSheet = secRMMExcelSheet_in;
        }

        public string GetEvent()
        {
            return m_stringEvent;
        }

        public secRMMExcelSheet GetActiveSecRMMExcelSheet()
        {
            return m_secRMMExcelSheet;
        }
    }
}
