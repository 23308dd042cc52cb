// Stand-in for the ERP (Rennovel.Framework): the tab page of a list (the leasing list's status tabs); declared as in the
// extensions area's Controls.cs.
using DevExpress.XtraTab;

namespace Rennovel.Framework.Controls
{
    /// <summary>A tab page that an extension adds to an ERP edit view, placed before the page named BeforeTabName.</summary>
    public class PXtraTabPage : XtraTabPage
    {
        public PXtraTabPage() { }
        public PXtraTabPage(string name, string text) { Name = name; Text = text; }
        public string BeforeTabName { get; set; }
    }
}
