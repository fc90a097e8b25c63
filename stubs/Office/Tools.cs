// Stand-in for the Office tools runtime's Excel host items (Microsoft.Office.Tools.Excel): the workbook and sheet
// host items a workbook customization derives from, and the factory that maps interop sheets to them.
// RunStartup/RunShutdown are the host's side (Excel opening and closing the workbook).
using System;
using System.Collections.Generic;
using XL = Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Ribbon;

namespace Microsoft.Office.Tools.Excel
{
    /// <summary>A sheet host item, as GetVstoObject returns it.</summary>
    public interface Worksheet
    {
        object Tag { get; set; }
    }

    public class ApplicationFactory
    {
        internal readonly List<WorksheetBase> m_listWorksheets = new List<WorksheetBase>();
        private readonly Dictionary<XL.Worksheet, Worksheet> m_dictionaryHostItems = new Dictionary<XL.Worksheet, Worksheet>();
        private readonly RibbonFactory m_ribbonFactory = new RibbonFactory();

        internal void Register(XL.Worksheet worksheet, WorksheetBase hostItem)
        {
            m_listWorksheets.Add(hostItem);
            m_dictionaryHostItems[worksheet] = hostItem;
        }

        public Worksheet GetVstoObject(XL.Worksheet worksheet)
        {
            if (worksheet == null)
                return null;
            Worksheet hostItem;
            if (!m_dictionaryHostItems.TryGetValue(worksheet, out hostItem))
            {
                // A sheet with no registered host item gets a bare object that holds nothing but
                // Tag. It is kept, so later calls for the same interop sheet return it with its
                // Tag. A real host item also carries the full worksheet members.
                hostItem = new PlainWorksheet();
                m_dictionaryHostItems[worksheet] = hostItem;
            }
            return hostItem;
        }

        public RibbonFactory GetRibbonFactory()
        {
            return m_ribbonFactory;
        }

        private class PlainWorksheet : Worksheet
        {
            public object Tag { get; set; }
        }
    }

    public abstract class WorkbookBase
    {
        private readonly ApplicationFactory m_factory;
        private readonly XL.Workbook m_workbook;

        protected WorkbookBase(ApplicationFactory factory, XL.Workbook workbook)
        {
            m_factory = factory;
            m_workbook = workbook;
            Ribbons = new RibbonBase[0];
        }

        public XL.Application Application { get { return m_workbook.Application; } }
        public XL.Sheets Sheets { get { return m_workbook.Sheets; } }
        public string FullName { get { return m_workbook.FullName; } }
        public string Name { get { return m_workbook.Name; } }
        public string Path { get { return m_workbook.Path; } }
        public XL.Workbook InnerObject { get { return m_workbook; } }
        public RibbonBase[] Ribbons { get; private set; }
        public event EventHandler Startup;
        public event EventHandler Shutdown;

        protected virtual RibbonBase[] CreateRibbonObjects()
        {
            return new RibbonBase[0];
        }

        /// <summary>Host side: Excel opens the workbook (ribbons made, sheets started, workbook started, ribbons loaded).</summary>
        public void RunStartup()
        {
            Ribbons = CreateRibbonObjects() ?? new RibbonBase[0];
            foreach (WorksheetBase worksheet in m_factory.m_listWorksheets.ToArray())
                worksheet.RunStartup();
            if (Startup != null)
                Startup(this, EventArgs.Empty);
            foreach (RibbonBase ribbon in Ribbons)
                ribbon.RaiseLoad();
        }

        /// <summary>Host side: Excel closes the workbook.</summary>
        public void RunShutdown()
        {
            foreach (WorksheetBase worksheet in m_factory.m_listWorksheets.ToArray())
                worksheet.RunShutdown();
            if (Shutdown != null)
                Shutdown(this, EventArgs.Empty);
        }
    }

    public abstract class WorksheetBase : Worksheet
    {
        private readonly XL.Worksheet m_worksheet;

        protected WorksheetBase(ApplicationFactory factory, XL.Worksheet worksheet)
        {
            m_worksheet = worksheet;
            factory.Register(worksheet, this);
        }

        public string Name { get { return m_worksheet.Name; } set { m_worksheet.Name = value; } }
        public object Tag { get; set; }
        public XL.Range.Accessor Range { get { return m_worksheet.Range; } }
        public XL.Range Cells { get { return m_worksheet.Cells; } }
        public XL.Range Columns { get { return m_worksheet.Columns; } }
        public XL.Range Rows { get { return m_worksheet.Rows; } }
        public XL.Application Application { get { return m_worksheet.Application; } }
        public XL.PageSetup PageSetup { get { return m_worksheet.PageSetup; } }
        public XL.Worksheet InnerObject { get { return m_worksheet; } }
        public event EventHandler Startup;
        public event EventHandler Shutdown;

        public void RunStartup()
        {
            if (Startup != null)
                Startup(this, EventArgs.Empty);
        }

        public void RunShutdown()
        {
            if (Shutdown != null)
                Shutdown(this, EventArgs.Empty);
        }
    }
}
