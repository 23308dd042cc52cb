/*
 * Builds the grid for the lines of a leasing. It has one visible ContractOid column edited through
 * RepositoryLookupFieldContract, which is set up with DisplayMember Code and ValueMember Oid, and
 * it allows multi-row selection. A top bar holds the insert and delete buttons. Grid, view, lookup
 * item and buttons are exposed read-only, so owning code binds the data, fills the lookup and
 * handles the clicks; this control wires no events itself.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using Rennovel.Framework.Controls;

namespace Rennovel.Gescom.RenriBex.Controls
{
    /// <summary>
    /// Grille des lignes d'un leasing : un contrat par ligne, choisi dans la liste des contrats (RepositoryLookupFieldContract)
    /// </summary>
    public class LeasingGrid : XtraUserControl
    {
        public LeasingGrid()
        {
            RepositoryLookupFieldContract = new RepositoryItemLookUpField { DisplayMember = "Code", ValueMember = "Oid", AllowAddValue = true };
            Grid = new GridControl { Dock = DockStyle.Fill };
            View = (GridView)Grid.MainView;
            View.OptionsSelection.MultiSelect = true;
            var colContract = View.Columns.AddVisible("ContractOid", "Contrat");
            colContract.ColumnEdit = RepositoryLookupFieldContract;

            BtnInsertLine = new SimpleButton { Text = "Insérer une ligne", Dock = DockStyle.Left, Width = 120 };
            BtnDeleteLines = new SimpleButton { Text = "Supprimer les lignes", Dock = DockStyle.Left, Width = 140 };
            var bar = new PanelControl { Dock = DockStyle.Top, Height = 28 };
            bar.Controls.Add(BtnDeleteLines);
            bar.Controls.Add(BtnInsertLine);

            // The grid is added before the bar, so the bar is docked first and takes the top 28
            // pixels while the filled grid gets the rest. In the same way, BtnInsertLine, added
            // last, sits leftmost.
            Controls.Add(Grid);
            Controls.Add(bar);
        }

        public GridControl Grid { get; }
        public GridView View { get; }
        public RepositoryItemLookUpField RepositoryLookupFieldContract { get; }
        public SimpleButton BtnInsertLine { get; }
        public SimpleButton BtnDeleteLines { get; }
    }
}
