// Stand-in for the ERP (Rennovel.Framework): the P… controls of the leasing screen (the plain ones declared as in the extensions
// area's Controls.cs), the lookup field (a lookup over an XPView that its view model reloads, with add / edit buttons),
// the file button that holds a PDF (IBlobEntity) and the grid helpers (selected rows, select / edit pressed).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data.Filtering;
using DevExpress.Mvvm;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraTab;
using Rennovel.Framework.Controls.Grid;
using Rennovel.Framework.Interfaces.Enums;
using Rennovel.Framework.Interfaces.Interfaces.Model;

namespace Rennovel.Framework.Controls
{
    public class PPanelControl : PanelControl { }
    public class PDateEdit : DateEdit { }
    public class PXtraTabControl : XtraTabControl
    {
        public PXtraTabControl() { }
        public PXtraTabControl(System.ComponentModel.IContainer container) { container?.Add(this); }
    }

    /// <summary>A lookup's settings: its rows come from MethodReloadXPView(CritOperator, SelectedTemplateOid), which the view model
    /// answers by setting DataSource; AddPressed / EditPressed / SelectPressed when the user asks for a new, the edited or several rows.</summary>
    public class RepositoryItemLookUpField : RepositoryItemLookUpEdit
    {
        public bool AllowAddValue { get; set; }
        public DefaultBoolean AllowNullInput { get; set; }
        public string ControlKey { get; set; }
        public CriteriaOperator CritOperator { get; set; }
        public bool ForceDisableEditButton { get; set; }
        public Action<CriteriaOperator, int?> MethodReloadXPView { get; set; }
        public int? SelectedTemplateOid { get; set; }
        public object ViewModel { get; set; }
        public Type DataSourceType { get; set; }
        /// <summary>The button that opens the selected row's screen.</summary>
        public SimpleButton EditButton { get; } = new SimpleButton { Text = "…", Width = 24 };
        public event EventHandler AddPressed;
        public event EditPressedEventHandler EditPressed;
        public event SelectPressedEventHandler SelectPressed;

        public void SetMethodReloadXPViewAndLoadData(Action<CriteriaOperator, int?> method)
        {
            MethodReloadXPView = method;
            method?.Invoke(CritOperator, SelectedTemplateOid);
        }
        public void RaiseAddPressed() => AddPressed?.Invoke(this, EventArgs.Empty);
        public void RaiseEditPressed(object value) => EditPressed?.Invoke(this, new EditPressedEventArgs(value));
        public void RaiseSelectPressed(List<object> keys) => SelectPressed?.Invoke(this, new SelectPressedEventArgs(keys));
    }

    /// <summary>A lookup of an entity by its Oid, with its add (+) and edit (…) buttons beside it; OnFirstPopup before its first drop-down.</summary>
    public class LookUpField : LookUpEdit
    {
        private bool _popped;
        public LookUpField()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true); // a locked field shows the form's background
            BtnEdit = Properties.EditButton;
            BtnAdd = new SimpleButton { Text = "+", Width = 24 };
        }
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemLookUpField();
        public new RepositoryItemLookUpField Properties => (RepositoryItemLookUpField)GetProperties();
        public SimpleButton BtnAdd { get; }
        public SimpleButton BtnEdit { get; }
        public bool IsInCustomizationMode { get; set; }
        public event EventHandler OnFirstPopup;

        protected override void OnDropDown(EventArgs e)
        {
            if (!_popped) { _popped = true; OnFirstPopup?.Invoke(this, EventArgs.Empty); }
            base.OnDropDown(e);
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (Parent == null) return;
            foreach (var b in new[] { BtnAdd, BtnEdit })
            {
                b.Height = Height;
                Parent.Controls.Add(b);
            }
            PlaceButtons();
        }
        protected override void OnLocationChanged(EventArgs e) { base.OnLocationChanged(e); PlaceButtons(); }
        protected override void OnSizeChanged(EventArgs e) { base.OnSizeChanged(e); PlaceButtons(); }
        protected override void OnEnabledChanged(EventArgs e) { base.OnEnabledChanged(e); BtnAdd.Visible = BtnEdit.Visible = Enabled; }
        private void PlaceButtons()
        {
            BtnEdit.Location = new System.Drawing.Point(Right + 2, Top);
            BtnAdd.Location = new System.Drawing.Point(Right + 28, Top);
        }
    }
}

namespace Rennovel.Framework.Controls.Controls.Graphical
{
    /// <summary>A file button: its button picks a file (OpenFileDialogService) whose content, name and type go into BlobEntity; shows the file's name.</summary>
    public class PButtonEditEmbeddedDocument : ButtonEdit
    {
        private IBlobEntity _blob;
        public PButtonEditEmbeddedDocument() { ReadOnly = true; ButtonClick += (s, e) => PickFile(); }
        public IOpenFileDialogService OpenFileDialogService { get; set; }
        public IBlobEntity BlobEntity
        {
            get => _blob;
            set
            {
                if (_blob != null) _blob.PropertyChanged -= Blob_PropertyChanged;
                _blob = value;
                if (_blob != null) _blob.PropertyChanged += Blob_PropertyChanged;
                Text = _blob?.Name;
            }
        }
        private void Blob_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) => Text = _blob?.Name;

        /// <summary>What the button does: the chosen file into BlobEntity (as a PDF).</summary>
        public void PickFile()
        {
            if (BlobEntity == null || OpenFileDialogService == null || !OpenFileDialogService.ShowDialog()) return;
            using (Stream s = OpenFileDialogService.File.OpenRead())
            using (var m = new MemoryStream())
            {
                s.CopyTo(m);
                BlobEntity.Content = m.ToArray();
            }
            BlobEntity.Name = OpenFileDialogService.File.Name;
            BlobEntity.BlobType = EBlobType.Pdf;
        }
    }
}

namespace Rennovel.Framework.Controls.Grid
{
    public class EditPressedEventArgs : EventArgs
    {
        public EditPressedEventArgs(object editingValue) { EditingValue = editingValue; }
        public object EditingValue { get; }
    }
    public delegate void EditPressedEventHandler(object sender, EditPressedEventArgs e);

    public class SelectPressedEventArgs : EventArgs
    {
        public SelectPressedEventArgs(List<object> selectedObjects) { SelectedObjects = selectedObjects; }
        public List<object> SelectedObjects { get; }
    }
    public delegate void SelectPressedEventHandler(object sender, SelectPressedEventArgs e);

    public static class ColumnViewExtensions
    {
        public static IEnumerable<T> GetSelectedEntities<T>(this ColumnView view) => view.GetSelectedRows().Select(view.GetRow).OfType<T>();
    }
}
