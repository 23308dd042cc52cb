// Stand-in for the ERP (Rennovel.Framework): its view bases (a view over its view model with the MVVMContext fluent
// binding; an edit window with Save and the contextual actions; a list window with New/Edit/Delete/Refresh and the
// actions) and its generic edit and list views that serve the ERP's own entities, written from the extension's views.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using DevExpress.Mvvm;
using DevExpress.Utils.MVVM;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using DevExpress.XtraBars;
using DevExpress.XtraTab;
using Rennovel.Framework.Business;
using Rennovel.Framework.Business.Command;
using Rennovel.Framework.Commons.XPO;

namespace Rennovel.Framework.View
{
    /// <summary>Pre-loaded data the ERP hands to views (the designer's constructor takes it).</summary>
    public class AppPerfPreLoad { }

    /// <summary>A window over its view model: the document manager's view model (or a new one), the MVVMContext that binds
    /// controls to it (Fluent), InitBindings once when the window loads.</summary>
    public class BaseView<TViewModel> : Form where TViewModel : class
    {
        private bool _bound;

        public BaseView()
        {
            MvvmContext = new MVVMContext { ContainerControl = this };
            object vm = ViewTypes.TakePending() ?? CreateViewModel();
            MvvmContext.SetViewModel(typeof(TViewModel), vm);
            StartPosition = FormStartPosition.CenterScreen;
        }

        public BaseView(AppPerfPreLoad appPerfPreLoad) : this() { }

        protected virtual object CreateViewModel() => ViewModelFactory.CreateInstance(typeof(TViewModel));

        public MVVMContext MvvmContext { get; }
        public MVVMContextFluentAPI<TViewModel> Fluent => MvvmContext.OfType<TViewModel>();
        public MVVMContextFluentAPI<TViewModel> FluentAPI => Fluent;
        public TViewModel ViewModel => MvvmContext.GetViewModel<TViewModel>();
        /// <summary>The one local user and its group (column templates are per user).</summary>
        public int CurrentUserOid => 1;
        public int CurrentUserGroupOid => 1;

        /// <summary>Binds the controls to the view model; called once, when the window loads.</summary>
        protected virtual void InitBindings() { }

        /// <summary>Runs InitBindings now (the window calls it on load; a test may call it without showing the window).</summary>
        public void EnsureBindings()
        {
            if (_bound) return;
            _bound = true;
            InitBindings();
        }

        protected override void OnLoad(EventArgs e)
        {
            EnsureBindings();
            base.OnLoad(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            (ViewModel as IDocumentContent)?.OnDestroy();
        }
    }

    /// <summary>A contextual action shown as a bar button.</summary>
    public class ActionBarItem
    {
        public ActionBarItem(ActionBase action, BarItem barItem) { Action = action; BarItem = barItem; }
        public ActionBase Action { get; }
        public BarItem BarItem { get; }
    }

    /// <summary>Common part of the edit and list windows: a bar (BarManager/Bar of the DevExpress stand-in) with the window's buttons, then the
    /// contextual actions of the view model, updated from their ActionUpdate.</summary>
    public class BaseBarView<TViewModel> : BaseView<TViewModel> where TViewModel : class
    {
        public BaseBarView()
        {
            BarManager = new BarManager { Form = this };
            MainBar = new Bar(BarManager, "MainBar");
        }
        public BaseBarView(AppPerfPreLoad appPerfPreLoad) : this() { }

        public BarManager BarManager { get; }
        public Bar MainBar { get; }
        public List<ActionBarItem> ActionBarItems { get; } = new List<ActionBarItem>();

        protected BarButtonItem AddButton(string caption, Action click)
        {
            var item = new BarButtonItem(BarManager, caption);
            item.ItemClick += (s, e) => click();
            MainBar.AddItem(item);
            return item;
        }

        /// <summary>Adds the view model's contextual actions to the bar.</summary>
        protected void CreateActionButtons()
        {
            if (!(ViewModel is BaseViewModel vm)) return;
            bool first = true;
            foreach (ActionBase action in vm.ContextualActions.OfType<ActionBase>())
            {
                var item = new BarButtonItem(BarManager, action.Text);
                item.ItemClick += (s, e) => { action.Execute(); UpdateAllActions(); };
                action.Updated += (s, e) => { item.Enabled = action.Enabled; item.Visibility = action.Visible ? BarItemVisibility.Always : BarItemVisibility.Never; };
                MainBar.AddItem(item).BeginGroup = first;
                first = false;
                ActionBarItems.Add(new ActionBarItem(action, item));
            }
            UpdateAllActions();
        }

        /// <summary>Asks every action again whether it is enabled and visible.</summary>
        public void UpdateAllActions() { foreach (var a in ActionBarItems) a.Action.Update(); }

        /// <summary>Clicks the action of that text (what a user does; tests too).</summary>
        public void ExecuteAction(string text) => ActionBarItems.First(a => a.Action.Text == text).BarItem.PerformClick();
    }

    /// <summary>The edit window of an entity: Save ("Enregistrer"), Save and close, the contextual actions; the title follows the view model.</summary>
    public class BaseEditView<TViewModel, TEntity> : BaseBarView<TViewModel> where TViewModel : class where TEntity : PXPBaseObject
    {
        public BaseEditView()
        {
            BtnSave = AddButton("Enregistrer", () => Save());
            BtnSaveAndClose = AddButton("Enregistrer et fermer", () => { if (Save()) Close(); });
            BtnPrint = AddButton("Imprimer", () => { }).Links[0]; // the print button's link in the bar (Visible)
            BtnPrint.Visible = false; // the ERP prints its documents from their own screens; no edit view of the stand-in prints
            CreateActionButtons();
            Width = 1000; Height = 650;
        }
        public BaseEditView(AppPerfPreLoad appPerfPreLoad) : this() { }

        public BarButtonItem BtnSave { get; }
        public BarButtonItem BtnSaveAndClose { get; }
        public BarItemLink BtnPrint { get; }

        /// <summary>The entity can no longer be edited: its editors and the save buttons are disabled (the actions stay).</summary>
        protected void RefreshReadOnlyViewState()
        {
            BtnSave.Enabled = BtnSaveAndClose.Enabled = false;
            foreach (Control c in Controls.OfType<Control>().Where(c => c != MainBar.ToolStrip).ToList()) DisableEditors(c);
        }
        private static void DisableEditors(Control c)
        {
            if (c is TextBoxBase || c is ComboBox || c is DateTimePicker || c is NumericUpDown || c is CheckBox || c is DataGridView || c is Button) { c.Enabled = false; return; }
            foreach (Control child in c.Controls) DisableEditors(child);
        }
        public SingleEntityViewModel<TEntity> EntityViewModel => ViewModel as SingleEntityViewModel<TEntity>;

        protected override object CreateViewModel() => ViewModelFactory.CreateSingle(typeof(TViewModel), typeof(TEntity), null, null, null);

        /// <summary>Validates the controls, saves through the view model, updates the title and the actions.</summary>
        public bool Save()
        {
            ValidateChildren();
            bool ok = EntityViewModel?.Save() ?? false;
            if (ok) Text = EntityViewModel.Title?.ToString();
            UpdateAllActions();
            return ok;
        }

        /// <summary>Two-way binding of a control property to an entity member.</summary>
        public void SetEntityBinding<TTarget, TValue>(TTarget target, Expression<Func<TTarget, TValue>> targetProperty, Expression<Func<TViewModel, TValue>> entityProperty)
            where TTarget : class
            => Fluent.SetBinding(target, targetProperty, entityProperty);

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (ViewModel is BaseViewModel vm && vm.Title != null) Text = vm.Title.ToString();
        }
    }

    /// <summary>The list window of an entity type: New/Edit/Delete/Refresh/Duplicate and the contextual actions over a grid
    /// of the entities (double-click edits); tabs added by InitTabs.</summary>
    public class BaseReadOnlyGridView<TViewModel, TEntity> : BaseBarView<TViewModel> where TViewModel : class where TEntity : PXPBaseObject
    {
        public BaseReadOnlyGridView()
        {
            BtnNew = AddButton("Nouveau", () => ListViewModel?.New());
            BtnEdit = AddButton("Modifier", () => ListViewModel?.Edit());
            BtnDelete = AddButton("Supprimer", () => { ListViewModel?.Delete(); RefreshGrid(); });
            BtnRefresh = AddButton("Actualiser", () => { ListViewModel?.RefreshData(); RefreshGrid(); });
            BtnDuplicate = AddButton("Dupliquer", () => ListViewModel?.Duplicate());
            Grid = new DataGridView
            {
                Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect, MultiSelect = true, AutoGenerateColumns = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
            };
            TabControl = new XtraTabControl { Dock = DockStyle.Top, Height = 24 };
            Controls.Add(Grid);
            Controls.Add(TabControl);
            Grid.BringToFront();
            Grid.SelectionChanged += (s, e) => SyncSelection();
            Grid.CellDoubleClick += (s, e) => { if (e.RowIndex >= 0) ListViewModel?.Edit(); };
            // An enum column shows its values' descriptions (the ERP's list gives it the enum's image combo).
            Grid.CellFormatting += (s, e) => { if (e.Value is Enum v) { var edit = new DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox(); edit.AddEnum(v.GetType()); e.Value = edit.GetDisplayText(v); e.FormattingApplied = true; } };
            TabControl.SelectedPageChanged += (s, e) => TabControl_SelectedPageChanged(s, e);
            Width = 1000; Height = 600;
        }
        public BaseReadOnlyGridView(AppPerfPreLoad appPerfPreLoad) : this() { }

        public BarButtonItem BtnNew { get; }
        public BarButtonItem BtnEdit { get; }
        public BarButtonItem BtnDelete { get; }
        public BarButtonItem BtnRefresh { get; }
        public BarButtonItem BtnDuplicate { get; }
        public DataGridView Grid { get; }
        public XtraTabControl TabControl { get; }
        public ListReadOnlyViewModel<TEntity> ListViewModel => ViewModel as ListReadOnlyViewModel<TEntity>;

        /// <summary>Adds the tabs of the list (a derived list adds its own, then calls the base, which adds "Tous").</summary>
        protected virtual void InitTabs() => AddPage(new XtraTabPage { Name = "ListAll", Text = "Tous" });
        protected void AddPage(XtraTabPage page) => TabControl.TabPages.Add(page);
        protected virtual void OnSelectedTabChanged()
        {
            if (IsHandleCreated && TabControl.SelectedTabPage is XtraTabPage page) TabControl_SelectedPageChanged(TabControl, new TabPageChangedEventArgs(null, page));
        }

        /// <summary>A tab was chosen: the "all" tab (ListAll) lists every entity, else the entities of that tab (the view model's FilterValue);
        /// the actions are built again for the tab, the list refreshed.</summary>
        protected virtual void TabControl_SelectedPageChanged(object sender, TabPageChangedEventArgs e)
        {
            if (e.Page?.Name == "ListAll" && ListViewModel != null) ListViewModel.FilterValue = null;
            if (ViewModel is BaseViewModel vm)
            {
                foreach (var a in ActionBarItems) foreach (var link in a.BarItem.Links.ToList()) MainBar.RemoveLink(link);
                ActionBarItems.Clear();
                vm.ResetContextualActions();
                CreateActionButtons();
            }
            ListViewModel?.RefreshData();
            RefreshGrid();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            InitTabs();
            TabControl.Visible = TabControl.TabPages.Count > 1;
            if (ActionBarItems.Count == 0) CreateActionButtons(); // the first tab's selection may have built them already
            if (BtnDuplicate.Visibility != BarItemVisibility.Never) BtnDuplicate.Enabled = ListViewModel?.CanDuplicate() ?? false;
            PopulateColumns();
            RefreshGrid();
            // the list's data read again (an entity saved in the window its New/Edit opened) shows at once
            if (ViewModel is INotifyPropertyChanged changes) changes.PropertyChanged += (s, a) => { if (a.PropertyName == "Entities" && !IsDisposed) RefreshGrid(); };
            if (TabControl.TabPages.Count > 1) OnSelectedTabChanged();
        }

        /// <summary>The entity's members that have a ColumnVisible attribute (else its plain members), in their order, with their display names.</summary>
        protected virtual void PopulateColumns()
        {
            Grid.Columns.Clear();
            foreach (var c in ListColumns.Of(typeof(TEntity)))
                Grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = c.Name, HeaderText = c.Caption, Name = c.Name });
        }

        public void RefreshGrid()
        {
            var list = ListViewModel;
            if (list == null) return;
            Grid.DataSource = null;
            Grid.DataSource = list.Entities;
            UpdateAllActions();
        }

        private void SyncSelection()
        {
            var list = ListViewModel;
            if (list == null || Grid.DataSource == null) return;
            var selected = Grid.SelectedRows.Cast<DataGridViewRow>().Select(r => r.DataBoundItem).OfType<TEntity>().ToList();
            list.FocusedEntity = Grid.CurrentRow?.DataBoundItem as TEntity ?? selected.FirstOrDefault();
            list.Selection = selected;
            if (BtnDuplicate.Visibility != BarItemVisibility.Never) BtnDuplicate.Enabled = list.CanDuplicate();
            UpdateAllActions();
        }
    }

    /// <summary>Columns of a list: members with ColumnVisible (visible) in their order, else the plain members.</summary>
    public static class ListColumns
    {
        public class Column { public string Name; public string Caption; }

        public static List<Column> Of(Type type)
        {
            var props = type.GetProperties().Where(p => p.GetIndexParameters().Length == 0).ToList();
            var visible = props.Select(p => new { p, a = p.GetCustomAttributes(typeof(Commons.Attributes.ColumnVisibleAttribute), true).Cast<Commons.Attributes.ColumnVisibleAttribute>().FirstOrDefault() })
                .Where(x => x.a != null && x.a.IsVisible).OrderBy(x => x.a.Order).Select(x => x.p).ToList();
            if (visible.Count == 0)
                visible = props.Where(p => p.DeclaringType != typeof(object) && IsPlain(p.PropertyType) && p.Name != "Oid" && p.Name != "Notes" && p.DeclaringType.Assembly != typeof(XPObject).Assembly).ToList();
            return visible.Select(p => new Column { Name = p.Name, Caption = Caption(p) }).ToList();
        }

        public static bool IsPlain(Type t)
        {
            t = Nullable.GetUnderlyingType(t) ?? t;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime);
        }

        public static string Caption(System.Reflection.PropertyInfo p)
            => p.GetCustomAttributes(true).Select(a => a.GetType().GetProperty("DisplayName")?.GetValue(a) as string).FirstOrDefault(n => !string.IsNullOrEmpty(n)) ?? p.Name;
    }
}

namespace Rennovel.Framework.View
{
    using Rennovel.Framework.Business.Controllers;

    /// <summary>The ERP's generic edit window of one of its own entities (partner, item, manufacturer…): one editor per
    /// member (text, number, date, check, a list for references and enums; run-time members of extensions too), the
    /// lines of a document or contract in a grid, Save, the contextual actions (the extension's view-model extensions'),
    /// and the extension's view extensions (tabs).</summary>
    public class GenericEditView : BaseBarView<BaseViewModel>
    {
        private readonly Dictionary<string, Control> _editors = new Dictionary<string, Control>();
        private bool _pushing;
        private readonly BarButtonItem _save, _saveAndClose;

        public GenericEditView()
        {
            _save = AddButton("Enregistrer", () => Save());
            _saveAndClose = AddButton("Enregistrer et fermer", () => { if (Save()) Close(); });
            CreateActionButtons();
            Tabs = new DevExpress.XtraTab.XtraTabControl { Dock = DockStyle.Fill };
            Controls.Add(Tabs);
            Tabs.BringToFront();
            Width = 900; Height = 600;
            BuildEditors();
            API.Views.EditViewExtensions.Attach(this);
        }

        public DevExpress.XtraTab.XtraTabControl Tabs { get; }
        /// <summary>The extension's view extensions of this view.</summary>
        public List<API.Views.IEditViewExtension> ViewExtensions { get; } = new List<API.Views.IEditViewExtension>();
        public ISingleEntityViewModel EntityViewModel => ViewModel as ISingleEntityViewModel;
        public PXPBaseObject Entity => EntityViewModel?.EntityObject;
        /// <summary>The editor of a member by name (tests and view extensions find them so).</summary>
        public Control GetEditor(string member) => _editors.TryGetValue(member, out var c) ? c : null;
        /// <summary>The trees of the entity's lines and their detail grids (view extensions get them).</summary>
        public List<Controls.PTreeList> LineTrees { get; } = new List<Controls.PTreeList>();
        public List<DevExpress.XtraVerticalGrid.VGridControl> LineDetails { get; } = new List<DevExpress.XtraVerticalGrid.VGridControl>();

        /// <summary>A button of a view extension in the bar.</summary>
        public BarButtonItem AddExtensionButton(string caption, string name, Action click)
        {
            var item = AddButton(caption, click);
            item.Name = name;
            return item;
        }

        public bool Save()
        {
            ValidateChildren();
            bool ok = EntityViewModel?.Save() ?? false;
            if (ok) Text = ViewModel.Title?.ToString();
            UpdateAllActions();
            return ok;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Text = ViewModel?.Title?.ToString();
        }

        private void BuildEditors()
        {
            if (Entity == null) return;
            var page = new DevExpress.XtraTab.XtraTabPage { Text = "Général", AutoScroll = true };
            Tabs.TabPages.Add(page);
            int y = 10;
            foreach (XPMemberInfo m in Entity.ClassInfo.Members.Where(m => m.IsPersistent || m.MemberType.IsValueType && !m.IsCollection))
            {
                if (m.Name == "Oid" || m.IsCollection || m.Name == "ExtensionValues") continue;
                // A declared member that shows an extension's run-time member (Contract.IsInActiveLeasing…) is that member: shown once.
                if (!(m is XPCustomMemberInfo) && Entity.ClassInfo.Members.Any(r => r is XPCustomMemberInfo && r.Name.EndsWith("_" + m.Name))) continue;
                Control editor = CreateEditor(m);
                if (editor == null) continue;
                page.Controls.Add(new Label { Text = MemberCaption(m), Left = 10, Top = y + 3, Width = 160 });
                editor.Left = 180; editor.Top = y; editor.Width = 300; editor.Name = m.Name;
                page.Controls.Add(editor);
                _editors[m.Name] = editor;
                y += editor.Height + 6;
            }
            foreach (XPMemberInfo m in Entity.ClassInfo.Members.Where(m => m.IsCollection && m.IsAggregated))
            {
                // The lines in a tree (columns: the line's members), the focused line's members in a detail grid under it.
                // A document screen edits its POCO lines (the view model's Lines) and tells the view model the selected line.
                object pocoLines = m.Name == "Lines" ? ViewModel.GetType().GetProperty("Lines")?.GetValue(ViewModel) : null;
                var tree = new Controls.PTreeList { Dock = DockStyle.Fill, Name = m.Name, AllowUserToAddRows = false, ReadOnly = pocoLines == null };
                Type xpoLine = m.CollectionElementType?.ClassType;
                tree.DataSource = pocoLines != null && xpoLine != null && Commons.ReflectionHelper.DynamicPropertyHelper.PocoTypes.ContainsKey(xpoLine)
                    ? new RuntimeLines(pocoLines, Commons.ReflectionHelper.DynamicPropertyHelper.GetRuntimeType(xpoLine)) : pocoLines ?? m.GetValue(Entity);
                tree.PopulateColumns();
                // The user adds a line ("Nouvelle ligne": the ERP tree's new row) and types an item's code in its Item cell (the ERP's item picker).
                if (tree.DataSource is RuntimeLines && ViewModel.GetType().GetProperty("IsSystem")?.GetValue(ViewModel) is false)
                {
                    AddButton("Nouvelle ligne", () => ViewModel.GetType().GetMethod("AddLine", new[] { typeof(Models.Entities.Item) }).Invoke(ViewModel, new object[] { null }));
                    // The description typed in its cell is also the line's plain text (the ERP's description editor writes both).
                    tree.CellValueChanged += (s, e) => { if (e.Column?.FieldName == "Description" && tree.GetDataRecordByNode(e.Node) is Models.Classes.DocumentLinePoco l) l.DescriptionClear = l.Description; };
                    if (tree.Columns.ColumnByFieldName("Item") is DevExpress.XtraTreeList.Columns.TreeListColumn itemColumn)
                        itemColumn.ColumnEdit = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit { DataSource = new XPCollection<Models.Entities.Item>(Entity.Session), DisplayMember = "Code" };
                }
                // Run-time members (the extensions' line members) are captioned by their display names.
                foreach (var c in tree.Columns)
                    if (m.CollectionElementType?.FindMember(c.FieldName)?.FindAttributeInfo(typeof(DevExpress.Xpo.DisplayNameAttribute)) is DevExpress.Xpo.DisplayNameAttribute dn) c.Caption = dn.DisplayName;
                var detail = new DevExpress.XtraVerticalGrid.VGridControl { Dock = DockStyle.Bottom, Height = 150, Name = m.Name + "Detail" };
                object focusedLine = null;
                Action attachDetail = () => { API.Views.EditViewExtensions.AttachLineDetail(this, detail); detail.RefreshRows(); };
                if (pocoLines != null) tree.CurrentCellChanged += (s, e) =>
                {
                    ViewModel.GetType().GetProperty("SelectedLine").SetValue(ViewModel, tree.CurrentRow?.DataBoundItem);
                    // Another line: the line detail's extensions (piano/tune rows) for it.
                    if (tree.CurrentRow?.DataBoundItem != null && tree.CurrentRow.DataBoundItem != focusedLine) attachDetail();
                    focusedLine = tree.CurrentRow?.DataBoundItem;
                };
                // Another document type is another kind of line detail (an intervention's picks a tune): attached again for the focused line.
                if (pocoLines != null) Entity.PropertyChanged += (s, e) => { if (e.PropertyName == "Type" && focusedLine != null) attachDetail(); };
                foreach (var c in tree.Columns) detail.Rows.Add(new DevExpress.XtraVerticalGrid.Rows.EditorRow(c.FieldName));
                tree.FocusedNodeChanged += (s, e) => { detail.DataSource = e.Node == null ? null : new[] { tree.GetDataRecordByNode(e.Node) }; };
                var lines = new DevExpress.XtraTab.XtraTabPage { Text = m.Name == "Lines" ? "Lignes" : m.Name };
                lines.Controls.Add(tree);
                lines.Controls.Add(detail);
                if (xpoLine != null && Models.Entities.DocumentBlobBase.Files.TryGetValue(xpoLine, out var files))
                    foreach (var f in files) { var b = new Button { Text = f.Value + " (PDF)…", Dock = DockStyle.Top, Name = f.Key }; b.Click += (s, e) => AttachFile(m, xpoLine, f.Key, tree); lines.Controls.Add(b); }
                Tabs.TabPages.Add(lines);
                _editors[m.Name] = tree;
                LineTrees.Add(tree);
                LineDetails.Add(detail);
            }
            Entity.PropertyChanged += (s, e) => PushValues();
            PushValues();
            // A screen locked by the ERP or an extension (IsSystem: a document linked to a leasing) opens read-only: editors, line details, no save.
            if (ViewModel.GetType().GetProperty("IsSystem")?.GetValue(ViewModel) is true)
            {
                foreach (Control c in _editors.Values.Concat(LineDetails)) c.Enabled = false;
                _save.Enabled = _saveAndClose.Enabled = false;
            }
        }

        /// <summary>A PDF chosen with a file button becomes (or replaces) the document's file of that technical name.</summary>
        private void AttachFile(XPMemberInfo m, Type blobType, string technicalName, Controls.PTreeList tree)
        {
            var dialog = ViewModel.OpenFileDialogService ?? new OpenFileDialogService();
            dialog.Filter = "PDF (*.pdf)|*.pdf";
            if (!dialog.ShowDialog()) return;
            var files = (IList)m.GetValue(Entity);
            var blob = files.OfType<Models.Entities.DocumentBlobBase>().FirstOrDefault(x => x.TechnicalName == technicalName);
            if (blob == null) { blob = (Models.Entities.DocumentBlobBase)Activator.CreateInstance(blobType, Entity.Session); files.Add(blob); }
            using (var read = dialog.File.OpenRead()) using (var copy = new System.IO.MemoryStream()) { read.CopyTo(copy); blob.Content = copy.ToArray(); }
            blob.Name = dialog.File.Name; blob.TechnicalName = technicalName; blob.Type = Interfaces.Enums.EBlobType.Pdf;
            tree.DataSource = null; tree.DataSource = files;
        }

        private static string MemberCaption(XPMemberInfo m)
        {
            string name = m.Name.Contains("_") ? m.Name.Substring(m.Name.IndexOf('_') + 1) : m.Name;
            var names = new Dictionary<string, string> { { "Code", "Code" }, { "Name", "Nom" }, { "Description", "Description" }, { "Family", "Famille" }, { "Manufacturer", "Fabricant" }, { "Notes", "Notes" }, { "Type", "Type" } };
            return names.TryGetValue(name, out string c) ? c : name;
        }

        private Control CreateEditor(XPMemberInfo m)
        {
            Type t = Nullable.GetUnderlyingType(m.MemberType) ?? m.MemberType;
            Control c;
            if (t == typeof(string)) c = new TextBox { Multiline = m.Name == "Notes" || m.Name == "Description", Height = m.Name == "Notes" || m.Name == "Description" ? 60 : 20 };
            else if (t == typeof(bool)) c = new CheckBox();
            else if (t == typeof(DateTime)) c = new DateTimePicker();
            else if (t == typeof(int) || t == typeof(decimal) || t == typeof(double) || t == typeof(long))
                c = new NumericUpDown { Minimum = -1000000000, Maximum = 1000000000, DecimalPlaces = t == typeof(int) || t == typeof(long) ? 0 : 2 };
            else if (t.IsEnum) { var cb = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }; cb.Items.AddRange(Enum.GetValues(t).Cast<object>().Distinct().ToArray()); c = cb; }
            else if (typeof(PXPBaseObject).IsAssignableFrom(t))
            {
                var cb = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, FormattingEnabled = true };
                cb.Format += (s, e) => e.Value = e.ListItem?.ToString() ?? string.Empty; // an entity without a text (no code yet) shows empty
                cb.Items.Add(string.Empty);
                foreach (object o in new XPCollection(Entity.Session, t)) cb.Items.Add(o);
                c = cb;
            }
            else return null;
            EventHandler pull = (s, e) => Pull(m, c);
            if (c is CheckBox chk) chk.CheckedChanged += pull;
            else if (c is ComboBox combo) combo.SelectedIndexChanged += pull;
            else if (c is NumericUpDown num) num.ValueChanged += pull;
            else if (c is DateTimePicker dtp) dtp.ValueChanged += pull;
            else c.TextChanged += pull;
            return c;
        }

        private void Pull(XPMemberInfo m, Control c)
        {
            if (_pushing) return;
            Type t = Nullable.GetUnderlyingType(m.MemberType) ?? m.MemberType;
            object value = c is CheckBox chk ? chk.Checked
                : c is ComboBox combo ? (combo.SelectedItem as string == string.Empty ? null : combo.SelectedItem)
                : c is NumericUpDown num ? Convert.ChangeType(num.Value, t)
                : c is DateTimePicker dtp ? (object)dtp.Value
                : c.Text;
            Entity.SetMemberValue(m.Name, value);
        }

        private void PushValues()
        {
            _pushing = true;
            try
            {
                foreach (var pair in _editors)
                {
                    XPMemberInfo m = Entity.ClassInfo.FindMember(pair.Key);
                    object v = m.GetValue(Entity);
                    switch (pair.Value)
                    {
                        case CheckBox chk: chk.Checked = v is bool b && b; break;
                        case ComboBox combo:
                            if (v is PXPBaseObject && !combo.Items.Contains(v)) combo.Items.Add(v); // an object made since the view opened (a bank's new leasing partner)
                            combo.SelectedItem = v ?? (object)string.Empty; break;
                        case NumericUpDown num: num.Value = v == null ? 0 : Convert.ToDecimal(v); break;
                        case DateTimePicker dtp: if (v is DateTime d && d >= dtp.MinDate) dtp.Value = d; break;
                        case DataGridView _: break;
                        default: if (pair.Value.Text != (v?.ToString() ?? string.Empty)) pair.Value.Text = v?.ToString() ?? string.Empty; break;
                    }
                }
            }
            finally { _pushing = false; }
        }
    }

    /// <summary>A document's POCO lines as its line tree binds them: the run-time line type's properties (the extensions' line members) are its columns.</summary>
    internal class RuntimeLines : BindingSource
    {
        private readonly Type _lineType;
        public RuntimeLines(object lines, Type lineType) : base(lines, null) { _lineType = lineType; }
        public override PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors) => TypeDescriptor.GetProperties(_lineType);
    }

    /// <summary>The ERP's generic list window of one of its own entity types.</summary>
    public class GenericListView<TEntity> : BaseReadOnlyGridView<EntityListViewModel<TEntity>, TEntity> where TEntity : PXPBaseObject
    {
        public GenericListView() { Text = "Liste : " + ErpTitles.Of(typeof(TEntity)); }
    }
}
