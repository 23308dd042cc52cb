// Stand-in for the ERP (Rennovel.Framework): the leasing screen's controls beyond Controls.cs: the file button that holds a PDF
// (IBlobEntity) and the grid helpers (selected rows, the rows a lookup's SelectPressed gives).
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
    public class SelectPressedEventArgs : EventArgs
    {
        public SelectPressedEventArgs(List<object> selectedObjects) { SelectedObjects = selectedObjects; }
        public List<object> SelectedObjects { get; }
    }

    public static class ColumnViewExtensions
    {
        public static IEnumerable<T> GetSelectedEntities<T>(this ColumnView view) => view.GetSelectedRows().Select(view.GetRow).OfType<T>();
    }
}
