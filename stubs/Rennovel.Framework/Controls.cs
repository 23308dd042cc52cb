// Stand-in for the ERP (Rennovel.Framework): its controls (the P… controls over the DevExpress stand-in's controls, the
// lookup field with its add/edit buttons, the grid with its bar, the notes control, the document-line tree) and the
// binding helper, written from the extension's views, tabs (RopeTab, PianoTab), view extensions and screens (pianos,
// tuners, tunes, piano locations, leasing); and the background XPView loader of lookups.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTab;
using Rennovel.Framework.Business;
using Rennovel.Framework.Commons.CustomEventArgs;

namespace Rennovel.Framework.Controls
{
    public class PXtraUserControl : XtraUserControl { }
    public class PXtraScrollableControl : XtraScrollableControl
    {
        public PXtraScrollableControl() { AutoScroll = true; }
        public PXtraScrollableControl(IContainer container) : this() { container?.Add(this); }
    }
    public class PLabelControl : LabelControl { }
    public class PTextEdit : TextEdit { }
    public class PSpinEdit : SpinEdit { }
    public class PDateEdit : DateEdit { }
    public class PCheckEdit : CheckEdit { }
    public class PLookUpEdit : LookUpEdit { }
    public class PImageComboBoxEdit : ImageComboBoxEdit { }
    public class PPanelControl : PanelControl { }
    public class PGroupControl : GroupControl { }
    public class PSimpleButton : SimpleButton
    {
        /// <summary>The bar manager whose shortcuts the button shares (none in the stand-in).</summary>
        public object Manager { get; set; }
    }
    public class PSvgImageCollection : DevExpress.Utils.SvgImageCollection { }
    public class PBarManager : BarManager
    {
        public PBarManager() { }
        public PBarManager(IContainer container) : base(container) { }
    }
    public class PXtraTabControl : XtraTabControl
    {
        public PXtraTabControl() { }
        public PXtraTabControl(IContainer container) { container?.Add(this); }
    }
    public class PRepositoryItemRichTextEdit : DevExpress.XtraRichEdit.Repository.RepositoryItemRichTextEdit { }

    /// <summary>A tab page that an extension adds to an ERP view, placed before the page named BeforeTabName.</summary>
    public class PXtraTabPage : XtraTabPage
    {
        public PXtraTabPage() { }
        public PXtraTabPage(string name, string text) { Name = name; Text = text; }
        public string BeforeTabName { get; set; }
    }

    /// <summary>The ERP's tree of document lines (the generic edit view shows a document's lines in it).</summary>
    public class PTreeList : DevExpress.XtraTreeList.TreeList
    {
        /// <summary>A lookup cell (its column edits with a RepositoryItemLookUpField) shows the lookup's cell menu on a right click.</summary>
        public PTreeList()
        {
            CellMouseUp += (s, e) =>
            {
                if (e.Button != MouseButtons.Right || e.RowIndex < 0 || e.ColumnIndex < 0) return;
                CurrentCell = Rows[e.RowIndex].Cells[e.ColumnIndex];
                FocusedLookUp?.GetCellMenu(CurrentCell).Show(this, PointToClient(MousePosition));
            };
        }

        private RepositoryItemLookUpField FocusedLookUp => FocusedColumn?.ColumnEdit as RepositoryItemLookUpField;

        /// <summary>The tree is read-only for the user (a document that can no longer change).</summary>
        public bool IsMarkedAsDisabled { get; private set; }
        /// <summary>Raised when the tree's editability changes: handlers list the columns that keep their state.</summary>
        public event EventHandler<Controls.CustomEventArgs.CustomEditableChangedEventArgs> CustomEditableChanged;

        /// <summary>Makes the columns read-only (or editable again), except those the handlers of CustomEditableChanged keep.</summary>
        public void MarkAsDisabled(bool disabled)
        {
            IsMarkedAsDisabled = disabled;
            var e = new Controls.CustomEventArgs.CustomEditableChangedEventArgs();
            CustomEditableChanged?.Invoke(this, e);
            foreach (var c in Columns.Where(c => !e.TreeColumnsNotToHandle.Contains(c))) c.OptionsColumn.AllowEdit = !disabled;
        }
    }

    public static class ControlHelper
    {
        /// <summary>The background of a cell or editor that cannot be edited.</summary>
        public static Color ReadOnlyBackgroundColor => SystemColors.Control;
    }

    /// <summary>A button of a lookup field (add, edit): Click runs what is bound to it.</summary>
    public class LookUpFieldButton : SimpleButton
    {
        internal Action BeforeClick;
        public LookUpFieldButton(string text) { Text = text; Width = 24; TabStop = false; }
        protected override void OnClick(EventArgs e) { BeforeClick?.Invoke(); base.OnClick(e); }
    }

    /// <summary>The lookup's edit button: Click runs what is bound to it (the ERP opens the selected entity).</summary>
    public class LookUpEditButton : DevExpress.XtraEditors.Controls.EditorButton
    {
        public LookUpEditButton() : base(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "Modifier") { }
        public event EventHandler Click;
        public void PerformClick() { if (Enabled) Click?.Invoke(this, EventArgs.Empty); }
    }

    public class EditPressedEventArgs : EventArgs { public EditPressedEventArgs(object editingValue) { EditingValue = editingValue; } public object EditingValue { get; } }

    /// <summary>Settings of a lookup field: the rows (an XPView of DataSourceType) come from MethodReloadXPView(CritOperator,
    /// SelectedTemplateOid), the view model's Generate… method, which answers through an event that sets DataSource.</summary>
    public class RepositoryItemLookUpField : RepositoryItemLookUpEdit
    {
        private readonly ContextMenuStrip _menu = new ContextMenuStrip();
        private DataGridViewCell _cell;
        private object _reloadedFor;

        /// <summary>In a grid cell, the lookup's buttons are in the cell's menu: "Nouveau…" raises AddPressed, "Modifier…" EditPressed
        /// with the cell's value, "Sélectionner…" (when handled) SelectPressed with the rows picked in the list.</summary>
        public RepositoryItemLookUpField()
        {
            var add = _menu.Items.Add("Nouveau…", null, (s, e) => RaiseAddPressed(_cell?.DataGridView));
            var edit = _menu.Items.Add("Modifier…", null, (s, e) => RaiseEditPressed(_cell?.DataGridView, _cell?.Value));
            var select = _menu.Items.Add("Sélectionner…", null, (s, e) =>
            {
                List<object> picked = PickRows();
                if (picked.Count > 0) SelectPressed?.Invoke(_cell?.DataGridView, new Grid.SelectPressedEventArgs(picked));
            });
            _menu.Opening += (s, e) =>
            {
                select.Enabled = _cell?.ReadOnly == false;
                add.Enabled = AllowAddValue && select.Enabled;
                edit.Enabled = !ForceDisableEditButton && _cell?.Value != null && !(_cell.Value is int i && i <= 0);
                select.Visible = SelectPressed != null;
            };
        }

        public override ContextMenuStrip GetCellMenu(DataGridViewCell cell)
        {
            _cell = cell;
            return _menu;
        }

        /// <summary>The list's rows in a window where the user picks several (Ctrl, Shift): their values (ValueMember).</summary>
        private List<object> PickRows()
        {
            PropertyDescriptorCollection fields = (DataSource as ITypedList)?.GetItemProperties(null);
            object Get(object row, string member) => fields?.Find(member, true)?.GetValue(row) ?? (string.IsNullOrEmpty(member) ? row : null);
            List<object> rows = ((DataSource as System.Collections.IEnumerable) ?? new object[0]).Cast<object>().ToList();
            var list = new ListBox { Dock = DockStyle.Fill, SelectionMode = SelectionMode.MultiExtended };
            list.Items.AddRange(rows.Select(r => Convert.ToString(Get(r, DisplayMember))).ToArray());
            var ok = new Button { Text = "Sélectionner", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            using (var form = new Form { Text = "Sélectionner", Width = 300, Height = 400, StartPosition = FormStartPosition.CenterParent, AcceptButton = ok })
            {
                form.Controls.Add(list);
                form.Controls.Add(ok);
                return form.ShowDialog() != DialogResult.OK ? new List<object>() : list.SelectedIndices.Cast<int>().Select(i => Get(rows[i], ValueMember)).ToList();
            }
        }

        public Type DataSourceType { get; set; }
        public bool AllowAddValue { get; set; } = true;
        public bool ForceDisableEditButton { get; set; }
        public string ControlKey { get; set; }
        public CriteriaOperator CritOperator { get; set; }
        public int? SelectedTemplateOid { get; set; }
        public BaseViewModel ViewModel { get; set; }
        public Action<CriteriaOperator, int?> MethodReloadXPView { get; set; }
        public LookUpEditButton EditButton { get; } = new LookUpEditButton();
        public event EventHandler AddPressed;
        public event EventHandler<EditPressedEventArgs> EditPressed;
        /// <summary>The user asks for several rows (the leasing lines' contracts).</summary>
        public event EventHandler<Grid.SelectPressedEventArgs> SelectPressed;

        /// <summary>Keeps the method and loads the rows now.</summary>
        public void SetMethodReloadXPViewAndLoadData(Action<CriteriaOperator, int?> method)
        {
            MethodReloadXPView = method;
            method?.Invoke(CritOperator, SelectedTemplateOid);
        }

        /// <summary>The field may be emptied.</summary>
        public void AllowNull() => AllowNullInput = DevExpress.Utils.DefaultBoolean.True;

        /// <summary>Loads the rows again (the list changed: an entry was added).</summary>
        public void ReloadData()
        {
            if (MethodReloadXPView != null) MethodReloadXPView(CritOperator, SelectedTemplateOid);
            else { (DataSource as XPView)?.Reload(); ForceRefresh(); }
        }

        /// <summary>A value not among the rows (an entry just created) loads the rows again, once for that value.</summary>
        public override string GetDisplayText(object value)
        {
            if (value != null && !(value is int i && i <= 0) && !Equals(value, _reloadedFor) && DataSource != null && GetDataSourceRowByKeyValue(value) == null)
            {
                _reloadedFor = value;
                ReloadData();
            }
            return base.GetDisplayText(value);
        }

        public void RaiseAddPressed(object sender) => AddPressed?.Invoke(sender, EventArgs.Empty);
        public void RaiseEditPressed(object sender, object value) => EditPressed?.Invoke(sender, new EditPressedEventArgs(value));
    }

    /// <summary>The ERP's lookup: a list of rows with, at its right, an add button ("+") and an edit button ("…") that the
    /// view binds on OnFirstPopup (raised the first time the list opens or a button is used). A value that is not among
    /// the rows (an entry just created) loads the rows again.</summary>
    public class LookUpField : LookUpEdit
    {
        private bool _popped;

        public LookUpField()
        {
            BtnAdd = new LookUpFieldButton("+") { Name = "BtnAdd", BeforeClick = EnsureFirstPopup };
            BtnEdit = new LookUpFieldButton("…") { Name = "BtnEdit", BeforeClick = EnsureFirstPopup };
            BtnAdd.Click += (s, e) => Properties.RaiseAddPressed(this);
            BtnEdit.Click += (s, e) => Properties.RaiseEditPressed(this, EditValue);
            Properties.EditButton.Click += (s, e) => Properties.RaiseEditPressed(this, EditValue);
        }

        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemLookUpField();
        public new RepositoryItemLookUpField Properties => (RepositoryItemLookUpField)GetProperties();
        public LookUpFieldButton BtnAdd { get; }
        public LookUpFieldButton BtnEdit { get; }
        public bool IsInCustomizationMode { get; set; }
        public event EventHandler OnFirstPopup;

        private void EnsureFirstPopup()
        {
            if (_popped) return;
            _popped = true;
            OnFirstPopup?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnDropDown(EventArgs e) { EnsureFirstPopup(); base.OnDropDown(e); }

        /// <summary>A transparent colour (a locked field) shows the parent's colour (the list box has no transparency).</summary>
        public override Color BackColor
        {
            get => base.BackColor;
            set => base.BackColor = value.A < 255 ? Parent?.BackColor ?? SystemColors.Control : value;
        }

        public override object EditValue
        {
            get => base.EditValue;
            set
            {
                if (value != null && !(value is int i && i <= 0) && Properties.DataSource != null && !Items.Cast<object>().Any(o => Equals(ValueOf(o), value)))
                    Properties.ReloadData();
                base.EditValue = value is int n && n <= 0 ? null : value;
            }
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            foreach (var b in new[] { BtnAdd, BtnEdit })
            {
                b.Parent?.Controls.Remove(b);
                if (Parent != null) Parent.Controls.Add(b);
            }
            if (Parent != null) Parent.Layout += (s, a) => PlaceButtons();
            PlaceButtons();
        }
        protected override void OnLocationChanged(EventArgs e) { base.OnLocationChanged(e); PlaceButtons(); }
        protected override void OnSizeChanged(EventArgs e) { base.OnSizeChanged(e); PlaceButtons(); }
        /// <summary>The buttons take the right end of the field's bounds.</summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
            => base.SetBoundsCore(x, y, (specified & BoundsSpecified.Width) != 0 && width > 100 ? width - 50 : width, height, specified);
        protected override void OnVisibleChanged(EventArgs e) { base.OnVisibleChanged(e); BtnAdd.Visible = BtnEdit.Visible = Visible; }
        protected override void OnEnabledChanged(EventArgs e) { base.OnEnabledChanged(e); BtnAdd.Visible = Enabled && Properties.AllowAddValue; }

        private void PlaceButtons()
        {
            BtnAdd.SetBounds(Right + 1, Top - 1, 24, Math.Max(Height + 2, 24));
            BtnEdit.SetBounds(Right + 26, Top - 1, 24, Math.Max(Height + 2, 24));
        }
    }
}

namespace Rennovel.Framework.Controls.UserControls
{
    using DevExpress.XtraRichEdit;

    /// <summary>The ERP's notes box: a rich text editor (RichControl.RtfText holds the notes).</summary>
    public class NotesControl : XtraUserControl
    {
        public NotesControl() { RichControl = new RichEditControl { Dock = DockStyle.Fill, Name = "RichControl" }; Controls.Add(RichControl); }
        public RichEditControl RichControl { get; }
    }
}

namespace Rennovel.Framework.Controls
{
    using System.Collections;
    using DevExpress.Xpo;
    using DevExpress.Xpo.Metadata;
    using Rennovel.Framework.Commons.XPO;

    /// <summary>The ERP's grid: given entities of its template's class, it shows them as rows of an XPView (ViewRecord),
    /// except for a collection view model's entities (its rows stay the entities); PopulateColumns(type) shows the type's
    /// ColumnVisible members with their display names.</summary>
    public class PGridControl : DevExpress.XtraGrid.GridControl
    {
        private object _raw;
        private object _templateViewModel;
        public PGridControl() { MainView = new DevExpress.XtraGrid.Views.Grid.GridView(); }
        /// <summary>Several rows may be selected.</summary>
        public bool ForceMultiSelect { get => ((DevExpress.XtraGrid.Views.Grid.GridView)MainView).OptionsSelection.MultiSelect; set => ((DevExpress.XtraGrid.Views.Grid.GridView)MainView).OptionsSelection.MultiSelect = value; }
        public XPClassInfo TemplateClassInfo { get; set; }
        /// <summary>The list view model whose entities the grid shows.</summary>
        public object TemplateViewModel { get => _templateViewModel; set { _templateViewModel = value; if (_raw != null) DataSource = _raw; } }

        /// <summary>Rows stay the entities bound unless the grid serves a list view model (a detail collection's grid keeps entities).</summary>
        private bool ShowsEntities()
        {
            if (TemplateViewModel == null) return true;
            for (Type t = TemplateViewModel.GetType(); t != null; t = t.BaseType)
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Business.CollectionViewModel<>)) return true;
            return false;
        }

        /// <summary>Reads back the value set (its rows may be shown through a view of the template's columns).</summary>
        public new object DataSource
        {
            get => _raw ?? base.DataSource;
            set
            {
                _raw = value;
                // a template grid's columns are its class's listed columns (display names), not every member of the rows
                if (TemplateClassInfo != null && value != null && ((DevExpress.XtraGrid.Views.Base.ColumnView)MainView).Columns.Count == 0) PopulateColumns(TemplateClassInfo.ClassType);
                var entities = (value as IEnumerable)?.OfType<PXPBaseObject>().ToList();
                if (TemplateClassInfo == null || ShowsEntities() || entities == null || entities.Count == 0 && !(value is IList)) { base.DataSource = value; return; }
                Session session = entities.FirstOrDefault()?.Session ?? new PUnitOfWork();
                var view = Business.Controllers.Helper.GeneralViewModelHelper.CreateXPView(session, TemplateClassInfo.ClassType,
                    new InOperator("Oid", entities.Select(e => (object)e.Oid).ToArray()));
                base.DataSource = view;
            }
        }

        public void PopulateColumns(Type type)
        {
            var view = (DevExpress.XtraGrid.Views.Base.ColumnView)MainView;
            view.PopulateColumns(type);
            var shown = Rennovel.Framework.View.ListColumns.Of(type);
            foreach (var c in view.Columns)
            {
                int at = shown.FindIndex(x => x.Name == c.FieldName);
                c.Visible = at >= 0;
                if (at >= 0) { c.VisibleIndex = at; c.Caption = shown[at].Caption; }
            }
        }
    }
}

namespace Rennovel.Framework.Controls.Grid
{
    using DevExpress.XtraGrid.Views.Base;

    public class TemplateBarManagerEventArgs : EventArgs
    {
        public TemplateBarManagerEventArgs(int templateOid) { TemplateOid = templateOid; }
        public int TemplateOid { get; }
    }

    /// <summary>The column templates of a grid: the stand-in has one, the default (1), whose columns are the class's plain members.</summary>
    public class TemplateBarManager
    {
        public event EventHandler<TemplateBarManagerEventArgs> SelectedTemplateChanged;
        /// <summary>Selects the default template (when its grid is first shown).</summary>
        internal void SelectDefault() => SelectedTemplateChanged?.Invoke(this, new TemplateBarManagerEventArgs(1));
    }

    public static class GridHelper
    {
        /// <summary>The rows of the view's selection that are T (else the focused row).</summary>
        public static List<T> GetSelectedEntities<T>(ColumnView view) where T : class
        {
            var rows = view.GetSelectedRows().Select(view.GetRow).OfType<T>().ToList();
            if (rows.Count == 0 && view.GetFocusedRow() is T focused) rows.Add(focused);
            return rows;
        }
    }
}

namespace Rennovel.Framework.Controls.UserControls.Grid
{
    using DevExpress.XtraGrid.Views.Grid;
    using Rennovel.Framework.Controls.Grid;

    /// <summary>The bar of a GridWithBar: add, edit, delete, refresh, close, and its templates.</summary>
    public class GridToolBar
    {
        public GridToolBar()
        {
            Bar = new Bar();
            foreach (var b in new[] { BtnAdd, BtnEdit, BtnDelete, BtnRefresh, BtnClose }) Bar.AddItem(b);
        }
        public Bar Bar { get; }
        public BarButtonItem BtnAdd { get; } = new BarButtonItem { Caption = "Nouveau" };
        public BarButtonItem BtnEdit { get; } = new BarButtonItem { Caption = "Modifier" };
        public BarButtonItem BtnDelete { get; } = new BarButtonItem { Caption = "Supprimer" };
        public BarButtonItem BtnRefresh { get; } = new BarButtonItem { Caption = "Actualiser" };
        public BarButtonItem BtnClose { get; } = new BarButtonItem { Caption = "Fermer" };
        public TemplateBarManager TemplateBarManager { get; } = new TemplateBarManager();
        /// <summary>Hides the column-template buttons (the stand-in shows none).</summary>
        public void HideOnlyTemplateButtons() { }
    }

    /// <summary>A grid with its bar, over a list view model of the template's class.</summary>
    public class GridWithBar : PXtraUserControl
    {
        public GridWithBar()
        {
            Grid = new PGridControl { Dock = DockStyle.Fill, Name = "Grid" };
            Controls.Add(Grid);
            ToolBar.Bar.ToolStrip.Dock = DockStyle.Top;
            Controls.Add(ToolBar.Bar.ToolStrip);
        }
        public PGridControl Grid { get; }
        public GridView View => (GridView)Grid.MainView;
        public GridToolBar ToolBar { get; } = new GridToolBar();
        /// <summary>Title of the grid's exports.</summary>
        public string ExportText { get; set; }
        public object TemplateViewModel { get; private set; }
        public bool CanDisplayInfoBar { get; set; }
        public int SelectedTemplateOid { get; set; }
        public bool ShouldSetControlKeyManually { get; set; }

        public void SetTemplateInfos(XPClassInfo classInfo, int userOid, int groupOid, bool isLookup) => Grid.TemplateClassInfo = classInfo;
        public void SetTemplateViewModel(object listViewModel) => TemplateViewModel = Grid.TemplateViewModel = listViewModel;

        /// <summary>When the grid is first shown, its default template is selected and its list view model reads its entities (EntitiesLoaded).</summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            ToolBar.TemplateBarManager.SelectDefault();
            TemplateViewModel?.GetType().GetMethod("RefreshData", Type.EmptyTypes)?.Invoke(TemplateViewModel, null);
        }
    }
}

namespace Rennovel.Framework.API.DevX.Extensions { internal static class NamespaceMarker { } }

namespace Rennovel.Framework.Controls.Controls.CustomEventArgs
{
    public class CustomEditableChangedEventArgs : EventArgs
    {
        public List<DevExpress.XtraTreeList.Columns.TreeListColumn> TreeColumnsNotToHandle { get; } = new List<DevExpress.XtraTreeList.Columns.TreeListColumn>();
    }
}

namespace Rennovel.Framework.Controls.UserControls.Listings { internal static class NamespaceMarker { } }
namespace Rennovel.Framework.Commons.Helpers { internal static class NamespaceMarker { } }

namespace Rennovel.Framework.Controls.Tools
{
    public static class BindingTools
    {
        /// <summary>Binds a property of the control to a member of the binding source's object.</summary>
        public static Binding SetBinding<TControl, TValue, TSource>(this Control owner, TControl control, Expression<Func<TControl, TValue>> controlProperty,
            Expression<Func<TSource, TValue>> sourceMember, BindingSource source, bool formattingEnabled, DataSourceUpdateMode updateMode) where TControl : Control
        {
            string property = MemberName(controlProperty.Body), member = MemberName(sourceMember.Body);
            Binding old = control.DataBindings[property];
            if (old != null) control.DataBindings.Remove(old);
            bool onValidation = updateMode == DataSourceUpdateMode.OnValidation;
            Binding binding = control.DataBindings.Add(property, source, member, formattingEnabled, onValidation ? DataSourceUpdateMode.Never : updateMode);
            // Validation writes the control's value only when it changed (is not the object's): an unchanged one is not set again.
            if (onValidation) control.Validating += (s, e) =>
            {
                if (binding.Control == null || !(source.Current is object o)) return;
                object now = TypeDescriptor.GetProperties(control)[property].GetValue(control), held = TypeDescriptor.GetProperties(o)[member].GetValue(o);
                if (Convert.ToString(now) != Convert.ToString(held)) binding.WriteValue();
            };
            // As with a binding source: any change the object reports refreshes all its bindings (a member set without its own notice too).
            if (source.Current is INotifyPropertyChanged notifier)
                notifier.PropertyChanged += (s, e) => { if (binding.Control != null) binding.ReadValue(); };
            return binding;
        }

        private static string MemberName(Expression e)
            => e is UnaryExpression u ? MemberName(u.Operand) : e is MemberExpression m ? m.Member.Name : throw new ArgumentException(e.ToString());
    }
}

namespace Rennovel.Framework.Business.XPO
{
    /// <summary>Builds the rows of an entity type for a lookup; XpViewLoaded gives them (a handler added later gets them at once).</summary>
    public class XpoViewTool
    {
        private XPView _view;
        private Commons.Delegates.XPViewGenerated _loaded;
        public event Commons.Delegates.XPViewGenerated XpViewLoaded
        {
            add { _loaded += value; if (_view != null) value(this, new XPViewGeneratedEventArgs(_view)); }
            remove { _loaded -= value; }
        }
        public void GenerateXPView(Type type, CriteriaOperator criteria = null, int? templateOid = null, object parameter = null)
        {
            _view = Rennovel.Framework.Business.Controllers.Helper.GeneralViewModelHelper.CreateXPView(new Commons.XPO.PUnitOfWork(), type, criteria);
            _loaded?.Invoke(this, new XPViewGeneratedEventArgs(_view));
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

namespace Rennovel.Framework.API.Entities
{
    public abstract partial class EntityExtension
    {
        /// <summary>Set by a view once it has given a new entity its default values.</summary>
        public bool InitializeDefaultValue { get; set; }
    }
}

// Namespaces that the screens import and whose types the ERP's other controls would hold.
namespace Rennovel.Framework.API.PXAF { internal static class NamespaceMarker { } }
namespace Rennovel.Framework.Commons.Exceptions { internal static class NamespaceMarker { } }
namespace Rennovel.Framework.Controls.Mvvm { internal static class ControlsNamespaceMarker { } }
namespace Rennovel.Framework.Controls.Enums { internal static class ControlsNamespaceMarker { } }
namespace Rennovel.Framework.Commons.Helpers.Common { internal static class ControlsNamespaceMarker { } }
namespace Rennovel.Framework.Commons.Helpers.XtraGrid { internal static class ControlsNamespaceMarker { } }
namespace Rennovel.Framework.Commons.Interfaces { internal static class ControlsNamespaceMarker { } }
namespace Rennovel.Framework.Commons.Resources { internal static class ControlsNamespaceMarker { } }
namespace Rennovel.Framework.Models.Common { internal static class ControlsNamespaceMarker { } }
namespace Rennovel.Framework.Business.ViewModels.DataEntities { internal static class ControlsNamespaceMarker { } }
