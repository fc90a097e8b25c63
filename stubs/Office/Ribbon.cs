// Stand-in for the Office tools ribbon runtime (Microsoft.Office.Tools.Ribbon): ribbon controls that hold their
// Label/Checked/Enabled state; PerformClick/RaiseLoad are the host's side (a user's click, Office loading the ribbon).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Tools.Ribbon
{
    public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);
    public delegate void RibbonUIEventHandler(object sender, RibbonUIEventArgs e);

    public class RibbonControlEventArgs : EventArgs
    {
        public RibbonControlEventArgs(RibbonControl control) { Control = control; }
        public RibbonControl Control { get; private set; }
    }

    public class RibbonUIEventArgs : EventArgs
    {
    }

    public class RibbonFactory
    {
        internal readonly List<RibbonBase> m_listRibbons = new List<RibbonBase>();

        public IList<RibbonBase> Ribbons { get { return m_listRibbons; } }
        public RibbonTab CreateRibbonTab() { return new RibbonTab(); }
        public RibbonGroup CreateRibbonGroup() { return new RibbonGroup(); }
        public RibbonCheckBox CreateRibbonCheckBox() { return new RibbonCheckBox(); }
        public RibbonButton CreateRibbonButton() { return new RibbonButton(); }
    }

    public class RibbonBase : IDisposable
    {
        private readonly RibbonFactory m_factory;
        private readonly RibbonUIState m_ribbonUI = new RibbonUIState();

        protected RibbonBase(RibbonFactory factory)
        {
            m_factory = factory;
            Tabs = new List<RibbonTab>();
            factory.m_listRibbons.Add(this);
        }

        public RibbonFactory Factory { get { return m_factory; } }
        public string Name { get; set; }
        public string RibbonType { get; set; }
        public IList<RibbonTab> Tabs { get; private set; }
        public Microsoft.Office.Core.IRibbonUI RibbonUI { get { return m_ribbonUI; } }
        /// <summary>The tab the code last activated through RibbonUI.ActivateTabMso.</summary>
        public string ActiveTabMso { get { return m_ribbonUI.m_stringActiveTab; } }
        public event RibbonUIEventHandler Load;

        /// <summary>Host side: Office has loaded the ribbon.</summary>
        public void RaiseLoad()
        {
            if (Load != null)
                Load(this, new RibbonUIEventArgs());
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private class RibbonUIState : Microsoft.Office.Core.IRibbonUI
        {
            internal string m_stringActiveTab;
            /// <summary>
            /// Only records the ID for ActiveTabMso to report; in Office this call switches the
            /// ribbon to the built-in tab with that ID.
            /// </summary>
            public void ActivateTabMso(string ControlID) { m_stringActiveTab = ControlID; }
        }
    }

    public class RibbonCollectionBase
    {
        private readonly RibbonFactory m_factory;

        protected RibbonCollectionBase(RibbonFactory factory)
        {
            m_factory = factory;
        }

        protected T GetRibbon<T>() where T : RibbonBase
        {
            return m_factory.m_listRibbons.OfType<T>().FirstOrDefault();
        }
    }

    public class RibbonComponent
    {
        public string Name { get; set; }
        public string Label { get; set; }
    }

    public class RibbonTab : RibbonComponent
    {
        public RibbonTab() { Groups = new List<RibbonGroup>(); }
        public IList<RibbonGroup> Groups { get; private set; }
    }

    public class RibbonGroup : RibbonComponent
    {
        public RibbonGroup() { Items = new List<RibbonControl>(); }
        public IList<RibbonControl> Items { get; private set; }
    }

    public class RibbonControl : RibbonComponent
    {
        public RibbonControl() { Enabled = true; }
        public bool Enabled { get; set; }
        public event RibbonControlEventHandler Click;

        /// <summary>Host side: a user's click. A disabled control takes no clicks.</summary>
        public virtual void PerformClick()
        {
            if (Enabled && Click != null)
                Click(this, new RibbonControlEventArgs(this));
        }
    }

    public class RibbonCheckBox : RibbonControl
    {
        public bool Checked { get; set; }

        public override void PerformClick()
        {
            if (!Enabled)
                return;
            Checked = !Checked;
            base.PerformClick();
        }
    }

    public class RibbonButton : RibbonControl
    {
        public string OfficeImageId { get; set; }
        public bool ShowImage { get; set; }
    }
}
