/*
 * Wraps the Office tools ribbon collection base so callers can reach the secRMMRibbon through a
 * typed property instead of a generic lookup.
 */
namespace secRMMExcelWorkbook
{
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
    internal sealed class ThisRibbonCollection : Microsoft.Office.Tools.Ribbon.RibbonCollectionBase
    {
        internal ThisRibbonCollection(Microsoft.Office.Tools.Ribbon.RibbonFactory factory)
            : base(factory)
        {
        }

        internal secRMMExcelWorkbook.secRMMRibbon secRMMRibbon
        {
            get
            {
                // Looks up the ribbon by its type on every read of the property; this class keeps
                // no cached reference.
                return this.GetRibbon<secRMMExcelWorkbook.secRMMRibbon>();
            }
        }
    }
}
