// Stand-in for the ERP (Rennovel.Framework): the ERP's own controls that the extension's screens are made of (the P… editors,
// LookUpField, GridWithBar, NotesControl), over the DevExpress stand-in's controls; and the background XPView loader of lookups.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;

namespace Rennovel.Framework.Controls
{
    public class PLabelControl : LabelControl { }
    public class PTextEdit : TextEdit { }
    public class PCheckEdit : CheckEdit { }
    public class PDateEdit : DateEdit { }
    public class PGroupControl : GroupControl { }
    public class PPanelControl : PanelControl { }
    public class PSvgImageCollection : DevExpress.Utils.SvgImageCollection { }

    public class PSimpleButton : SimpleButton
    {
        /// <summary>The bar manager whose shortcuts the button shares (none in the stand-in).</summary>
        public object Manager { get; set; }
    }

    public class PXtraScrollableControl : XtraScrollableControl
    {
        public PXtraScrollableControl(IContainer container) { }
    }

    public class PXtraTabControl : DevExpress.XtraTab.XtraTabControl
    {
        public PXtraTabControl(IContainer container) { }
    }

    /// <summary>The lookup's settings: its rows (an XPView of DataSourceType), the method that reloads them, the add/edit buttons.</summary>
    public class RepositoryItemLookUpField : RepositoryItemLookUpEdit
    {
        public Type DataSourceType { get; set; }
        public bool AllowAddValue { get; set; }
        public string ControlKey { get; set; }
        public CriteriaOperator CritOperator { get; set; }
        public bool ForceDisableEditButton { get; set; }
        public object ViewModel { get; set; }
        /// <summary>Loads the rows: (criteria of the lookup, column template) → the view model raises its XPView event.</summary>
        public Action<CriteriaOperator, int?> MethodReloadXPView { get; set; }
        /// <summary>The button that edits the chosen row (shown beside the field).</summary>
        public SimpleButton EditButton { get; } = new SimpleButton { Text = "…", Width = 24 };

        public void SetMethodReloadXPViewAndLoadData(Action<CriteriaOperator, int?> method)
        {
            MethodReloadXPView = method;
            method?.Invoke(CritOperator, null);
        }
    }

    /// <summary>A lookup of the ERP: a LookUpEdit with an add, an edit and an open button beside it; OnFirstPopup is raised once,
    /// when the list or one of the buttons is first used (the ERP binds the buttons then).</summary>
    public class LookUpField : LookUpEdit
    {
        private bool _popped;
        public LookUpField()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true); // a locked field shows the form's background
            foreach (var b in new[] { BtnAdd, BtnEdit, Properties.EditButton }) b.MouseDown += (s, e) => RaiseFirstPopup();
        }
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemLookUpField();
        public new RepositoryItemLookUpField Properties => (RepositoryItemLookUpField)GetProperties();
        public SimpleButton BtnAdd { get; } = new SimpleButton { Text = "+", Width = 24 };
        public SimpleButton BtnEdit { get; } = new SimpleButton { Text = "✎", Width = 24 };
        public bool IsInCustomizationMode { get; set; }
        public event EventHandler OnFirstPopup;

        public void RaiseFirstPopup()
        {
            if (_popped) return;
            _popped = true;
            OnFirstPopup?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnDropDown(EventArgs e)
        {
            RaiseFirstPopup();
            Properties.RaisePopup(this);
            base.OnDropDown(e);
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            int x = Right + 2;
            foreach (var b in new[] { BtnAdd, BtnEdit, Properties.EditButton })
            {
                b.Parent = Parent; b.Top = Top; b.Height = Height; b.Left = x; x += b.Width + 2;
            }
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            BtnAdd.Enabled = Enabled && Properties.AllowAddValue;
        }
    }
}

namespace Rennovel.Framework.Controls.Controls.Graphical
{
    /// <summary>An e-mail address editor (its button writes to the address).</summary>
    public class PButtonEditMail : ButtonEdit
    {
        public PButtonEditMail()
        {
            ButtonClick += (s, e) => { if (!string.IsNullOrWhiteSpace(Text)) try { System.Diagnostics.Process.Start("mailto:" + Text); } catch (Exception) { } };
        }
    }
}

namespace Rennovel.Framework.Controls.UserControls
{
    /// <summary>Notes in rich text.</summary>
    public class NotesControl : XtraUserControl
    {
        public NotesControl() { Controls.Add(RichControl); }
        public DevExpress.XtraRichEdit.RichEditControl RichControl { get; } = new DevExpress.XtraRichEdit.RichEditControl { Dock = DockStyle.Fill, Name = "RichControl" };
    }
}

namespace Rennovel.Framework.Controls.UserControls.Grid
{
    /// <summary>The buttons above a detail grid.</summary>
    public class GridToolBar : ToolStrip
    {
        public GridToolBar() { Items.AddRange(new ToolStripItem[] { BtnAdd, BtnEdit, BtnDelete, BtnRefresh }); }
        public ToolStripButton BtnAdd { get; } = new ToolStripButton("Ajouter");
        public ToolStripButton BtnEdit { get; } = new ToolStripButton("Modifier");
        public ToolStripButton BtnDelete { get; } = new ToolStripButton("Supprimer");
        public ToolStripButton BtnRefresh { get; } = new ToolStripButton("Actualiser");
    }

    /// <summary>A detail grid with its tool bar; the columns are the entity's visible members (ColumnVisible).</summary>
    public class GridWithBar : XtraUserControl
    {
        public GridWithBar()
        {
            Grid.MainView = View;
            Grid.Dock = DockStyle.Fill; ToolBar.Dock = DockStyle.Top;
            Controls.Add(Grid); Controls.Add(ToolBar);
        }
        public GridControl Grid { get; } = new GridControl();
        public GridView View { get; } = new GridView();
        public GridToolBar ToolBar { get; } = new GridToolBar();
        public string ExportText { get; set; }
        public bool CanDisplayInfoBar { get; set; }
        public int SelectedTemplateOid { get; set; }
        public bool ShouldSetControlKeyManually { get; set; }

        /// <summary>The entity type of the rows, the user and his group (column templates): the columns of the entity.</summary>
        public void SetTemplateInfos(XPClassInfo classInfo, int userOid, int userGroupOid, bool isEditable)
        {
            View.OptionsBehavior.Editable = isEditable;
            View.Columns.Clear();
            foreach (var c in Rennovel.Framework.View.ListColumns.Of(classInfo.ClassType)) View.Columns.AddVisible(c.Name, c.Caption);
        }
    }
}

namespace Rennovel.Framework.Controls.Grid
{
    public static class GridViewExtensions
    {
        /// <summary>The selected rows of the grid as entities.</summary>
        public static IEnumerable<T> GetSelectedEntities<T>(this GridView view) => view.GetSelectedRows().Select(view.GetRow).OfType<T>().ToList();
    }
}

namespace Rennovel.Framework.Business.XPO
{
    using Rennovel.Framework.Commons.CustomEventArgs;
    using Rennovel.Framework.Commons.Delegates;

    /// <summary>Loads the rows of a lookup (an XPView of a type) "in the background": a handler added after the load gets them at once.</summary>
    public class XpoViewTool
    {
        private XPView _view;
        private XPViewGenerated _loaded;

        public event XPViewGenerated XpViewLoaded
        {
            add { _loaded += value; if (_view != null) value(this, new XPViewGeneratedEventArgs(_view)); }
            remove { _loaded -= value; }
        }

        public void GenerateXPView(Type type, CriteriaOperator criteria = null)
        {
            _view = Controllers.Helper.GeneralViewModelHelper.CreateXPView(new Rennovel.Framework.Commons.XPO.PUnitOfWork(), type, criteria);
            _loaded?.Invoke(this, new XPViewGeneratedEventArgs(_view));
        }
    }
}

// Namespaces that the screens import and whose types the ERP's other controls would hold.
namespace Rennovel.Framework.Controls.Mvvm { internal static class ControlsNamespaceMarker { } }
namespace Rennovel.Framework.Controls.Enums { internal static class ControlsNamespaceMarker { } }
namespace Rennovel.Framework.Commons.Helpers.Common { internal static class ControlsNamespaceMarker { } }
namespace Rennovel.Framework.Commons.Helpers.XtraGrid { internal static class ControlsNamespaceMarker { } }
namespace Rennovel.Framework.Commons.Interfaces { internal static class ControlsNamespaceMarker { } }
namespace Rennovel.Framework.Commons.Resources { internal static class ControlsNamespaceMarker { } }
namespace Rennovel.Framework.Models.Common { internal static class ControlsNamespaceMarker { } }
namespace Rennovel.Framework.Business.ViewModels.DataEntities { internal static class ControlsNamespaceMarker { } }
