// Stand-in for the ERP (Rennovel.Framework): its services (message box, validation "show and log", open-file dialog: real
// WinForms dialogs) and its document manager, which opens views by name: the extension's own view classes by class name,
// the ERP's screens by entity ("PartnerEditView", "ItemListView"…) through its generic edit and list views.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Mvvm;
using Rennovel.Framework.Business.Controllers;
using Rennovel.Framework.Business.Controllers.Singles;
using Rennovel.Framework.Commons.Logs;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Models.Entities;

namespace Rennovel.Framework.Business
{
    public class MessageBoxService : IMessageBoxService
    {
        public MessageResult ShowMessage(string messageBoxText, string caption, MessageButton button, MessageIcon icon, MessageResult defaultResult)
        {
            var buttons = button == MessageButton.OK ? MessageBoxButtons.OK : button == MessageButton.OKCancel ? MessageBoxButtons.OKCancel
                : button == MessageButton.YesNo ? MessageBoxButtons.YesNo : MessageBoxButtons.YesNoCancel;
            var boxIcon = icon == MessageIcon.Error ? MessageBoxIcon.Error : icon == MessageIcon.Warning ? MessageBoxIcon.Warning
                : icon == MessageIcon.Question ? MessageBoxIcon.Question : icon == MessageIcon.Information ? MessageBoxIcon.Information : MessageBoxIcon.None;
            switch (MessageBox.Show(messageBoxText, caption, buttons, boxIcon))
            {
                case DialogResult.OK: return MessageResult.OK;
                case DialogResult.Yes: return MessageResult.Yes;
                case DialogResult.No: return MessageResult.No;
                case DialogResult.Cancel: return MessageResult.Cancel;
                default: return MessageResult.None;
            }
        }
    }

    public class MessageBoxValidationService : IValidationService
    {
        public void ShowAndLog(string message)
        {
            LogHelper.Entries.Add(message);
            MessageBox.Show(message, "Gescom", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }

    public class OpenFileDialogService : IOpenFileDialogService
    {
        private readonly List<IFileInfo> _files = new List<IFileInfo>();
        public string Filter { get; set; }
        public string Title { get; set; }
        public bool Multiselect { get; set; }
        public IFileInfo File => _files.FirstOrDefault();
        public IEnumerable<IFileInfo> Files => _files;

        public bool ShowDialog(Action<CancelEventArgs> fileOK = null, string directoryName = null)
        {
            using (var dialog = new OpenFileDialog { Filter = Filter ?? string.Empty, Title = Title ?? string.Empty, Multiselect = Multiselect, InitialDirectory = directoryName ?? string.Empty })
            {
                if (dialog.ShowDialog() != DialogResult.OK) return false;
                _files.Clear();
                _files.AddRange(dialog.FileNames.Select(f => (IFileInfo)new FileInfoWrapper(f)));
                return true;
            }
        }

        private class FileInfoWrapper : IFileInfo
        {
            private readonly FileInfo _info;
            public FileInfoWrapper(string path) { _info = new FileInfo(path); }
            public string Name => _info.Name;
            public string DirectoryName => _info.DirectoryName;
            public long Length => _info.Length;
            public bool Exists => _info.Exists;
            public Stream OpenRead() => _info.OpenRead();
        }
    }

    /// <summary>An opened (or about to open) view: its view model (Content) and, when views are made, its window.</summary>
    public class ViewDocument : IDocument, IDocumentOwner
    {
        private readonly DocumentManagerService _owner;
        private object _title;
        internal ViewDocument(DocumentManagerService owner, string documentType, object viewModel, Form view)
        {
            _owner = owner; DocumentType = documentType; Content = viewModel; View = view;
            if (viewModel is IDocumentContent content) content.DocumentOwner = this;
            if (view != null) view.FormClosed += (s, e) => { IsClosed = true; _owner.Remove(this); };
        }
        public string DocumentType { get; }
        public object Id { get; set; }
        public object Title { get => _title ?? (Content as BaseViewModel)?.Title ?? (Content as IDocumentContent)?.Title; set => _title = value; }
        public object Content { get; }
        public Form View { get; }
        public bool DestroyOnClose { get; set; } = true;
        public bool IsShown { get; private set; }
        public bool IsClosed { get; private set; }

        public void Show()
        {
            IsShown = true;
            if (View == null) return;
            if (Title != null) View.Text = Title.ToString();
            if (_owner.IsModal) { View.StartPosition = FormStartPosition.CenterParent; View.ShowDialog(); return; }
            if (_owner.MainView != null && !_owner.MainView.IsDisposed) View.MdiParent = _owner.MainView;
            View.Show();
        }
        public void Hide() => View?.Hide();
        public void Close(bool force = true)
        {
            IsClosed = true;
            _owner.Remove(this);
            if (View != null && !View.IsDisposed) View.Close();
        }
        void IDocumentOwner.Close(IDocumentContent documentContent, bool force) => Close(force);
    }

    /// <summary>The ERP's document manager. CreateDocument(documentType, viewModel, parameter, parent) finds the view:
    /// the extension's class named documentType, else an ERP screen "&lt;Entity&gt;EditView" / "&lt;Entity&gt;ListView"
    /// served by the generic views. The view model is made first (for an edit view: its entity, new or by key, in a
    /// new unit of work; the parameter set after), then the view over it. With CreateViews false no window is made
    /// (tests drive the view models alone).</summary>
    public class DocumentManagerService : IDocumentManagerService
    {
        private readonly List<IDocument> _documents = new List<IDocument>();
        public DocumentManagerService(bool isModal = false) { IsModal = isModal; }
        public bool IsModal { get; }
        public bool CreateViews { get; set; } = true;
        public Form MainView { get; set; }
        public IDocument ActiveDocument { get; set; }
        public IEnumerable<IDocument> Documents => _documents;
        internal void Remove(IDocument document) { _documents.Remove(document); if (ActiveDocument == document) ActiveDocument = _documents.LastOrDefault(); }

        /// <summary>ERP screens by name: "&lt;Entity&gt;EditView" and "&lt;Entity&gt;ListView" for these entities.</summary>
        public static List<Type> ErpEntityTypes { get; } = new List<Type>
        {
            typeof(Partner), typeof(Item), typeof(Manufacturer), typeof(ItemFamily), typeof(Bank), typeof(Contract),
            typeof(SalesDocument), typeof(PurchaseDocument), typeof(StockDocument),
        };

        /// <summary>The view models of the ERP's document and contract screens (Documents.ViewModels.cs).</summary>
        public static Dictionary<Type, Type> DocumentViewModels { get; } = new Dictionary<Type, Type>
        {
            { typeof(SalesDocument), typeof(Controllers.Singles.BaseViewModels.BaseSalesDocumentViewModel) },
            { typeof(PurchaseDocument), typeof(Controllers.Singles.BaseViewModels.BasePurchaseDocumentViewModel) },
            { typeof(StockDocument), typeof(Controllers.Singles.BaseViewModels.BaseStockDocumentViewModel) },
            { typeof(Contract), typeof(Controllers.ContractViewModel) },
        };

        /// <summary>The ERP's own view-model class for an entity type.</summary>
        public static Type GetErpViewModelType(Type entityType)
            => entityType == typeof(Item) ? typeof(ItemViewModel) : entityType == typeof(Partner) ? typeof(PartnerViewModel)
             : entityType == typeof(Manufacturer) ? typeof(ManufacturerViewModel) : entityType == typeof(ItemFamily) ? typeof(ItemFamilyViewModel)
             : DocumentViewModels.TryGetValue(entityType, out Type documentViewModel) ? documentViewModel
             : typeof(EntityViewModel<>).Assembly.GetTypes().FirstOrDefault(t => t.Name == entityType.Name + "ViewModel" && typeof(EntityViewModel<>).MakeGenericType(entityType).IsAssignableFrom(t))
               ?? typeof(EntityViewModel<>).MakeGenericType(entityType);

        /// <summary>The extension's view model of an entity type (its own entities shown by a generic view when their view is not there).</summary>
        public static Type FindExtensionViewModel(Type openBase, Type entityType)
            => Models.Entities.AppGescom.Extension?.GetTypes().FirstOrDefault(t => !t.IsAbstract && t.BaseType != null && t.BaseType.IsGenericType
                   && t.BaseType.GetGenericTypeDefinition() == openBase && t.BaseType.GetGenericArguments()[0] == entityType);

        /// <summary>The ERP's other screens by name (report list, report viewer).</summary>
        public static Dictionary<string, Type> ErpViews { get; } = new Dictionary<string, Type> { { "ReportListView", typeof(View.ReportListView) } };

        public static Type FindExtensionView(string name)
            => Models.Entities.AppGescom.Extension?.GetTypes().FirstOrDefault(t => t.Name == name && !t.IsAbstract && typeof(Control).IsAssignableFrom(t))
            ?? typeof(DocumentManagerService).Assembly.GetType("Rennovel.Framework.View." + name)
            ?? (ErpViews.TryGetValue(name, out Type erpView) ? erpView : null);

        public IDocument CreateDocument(string documentType, object viewModel, object parameter, object parentViewModel)
            => documentType == "ReportViewer" && parameter is DevExpress.XtraReports.UI.XtraReport report ? ActiveDocument = new View.Reports.ReportViewerDocument(report)
             : CreateEntityDocument(documentType, null, null, viewModel, parameter, parentViewModel);

        /// <summary>Opens documentType; for an edit view, the entity of that key (null: a new one). entityType: when the view does not say.</summary>
        public IDocument CreateEntityDocument(string documentType, Type entityType, int? key, object viewModel, object parameter, object parentViewModel)
        {
            Type viewType = documentType == null ? null : FindExtensionView(documentType);
            bool isList = false;
            Type namedViewModel = null;
            if (viewType == null)
            {
                string entityName = documentType == null ? null
                    : documentType.EndsWith("EditView") ? documentType.Substring(0, documentType.Length - 8)
                    : documentType.EndsWith("ListView") ? documentType.Substring(0, documentType.Length - 8) : null;
                isList = documentType != null && documentType.EndsWith("ListView");
                entityType = entityType ?? ErpEntityTypes.FirstOrDefault(t => t.Name == entityName)
                    ?? Models.Entities.AppGescom.Extension?.GetTypes().FirstOrDefault(t => t.Name == entityName && typeof(PXPBaseObject).IsAssignableFrom(t));
                // A dialog of the extension whose view is not in the build yet: its view model "<documentType>ViewModel", in a generic view.
                namedViewModel = entityType != null || documentType == null ? null : Models.Entities.AppGescom.Extension?.GetTypes().FirstOrDefault(t => t.Name == documentType + "ViewModel" && typeof(BaseViewModel).IsAssignableFrom(t));
                if (entityType == null && namedViewModel == null) throw new ArgumentException("Vue inconnue : " + documentType);
            }

            Type viewModelType = namedViewModel ?? (viewType == null
                ? (isList ? FindExtensionViewModel(typeof(ListReadOnlyViewModel<>), entityType) ?? typeof(EntityListViewModel<>).MakeGenericType(entityType)
                          : FindExtensionViewModel(typeof(SingleEntityViewModel<>), entityType) ?? GetErpViewModelType(entityType))
                : ViewTypes.GetViewModelType(viewType));
            Type viewEntityType = viewType == null ? entityType : ViewTypes.GetEntityType(viewType) ?? entityType;

            // An edit view opened with a saved entity as its parameter opens that entity.
            if (key == null && parameter is PXPBaseObject opened && opened.Oid > 0 && viewEntityType != null && viewEntityType.IsInstanceOfType(opened)) { key = opened.Oid; parameter = null; }
            if (viewModel == null && viewModelType != null)
            {
                bool single = viewEntityType != null && viewModelType.GetInterface(nameof(ISingleEntityViewModel)) != null;
                if (single) viewModel = ViewModelFactory.CreateSingle(viewModelType, viewEntityType, key, null, parentViewModel);
                else
                {
                    viewModel = ViewModelFactory.CreateInstance(viewModelType);
                    if (viewModel is BaseViewModel b) b.ParentViewModel = parentViewModel;
                }
                if (viewModel is ISingleEntityViewModel s) s.EnsureLoaded();
                if (parameter != null && viewModel is ISupportParameter p) p.Parameter = parameter;
            }
            else if (viewModel is ISupportParameter p && parameter != null) p.Parameter = parameter;

            Form view = null;
            if (CreateViews)
            {
                using (ViewTypes.Pending(viewModel))
                    view = viewType != null ? (Form)Activator.CreateInstance(viewType)
                         : isList ? (Form)Activator.CreateInstance(typeof(View.GenericListView<>).MakeGenericType(entityType))
                         : new View.GenericEditView();
            }
            var document = new ViewDocument(this, documentType, viewModel, view);
            _documents.Add(document);
            ActiveDocument = document;
            return document;
        }
    }

    /// <summary>Opening an entity's edit view from a view model.</summary>
    public static class EntityDocumentManagerServiceExtensions
    {
        public static string GetEditViewName(Type entityType) => entityType.Name + "EditView";

        private static IDocument Create(IDocumentManagerService service, Type entityType, int? key, object parent, object parameter, string viewName)
        {
            string name = viewName ?? GetEditViewName(entityType);
            if (service is DocumentManagerService erp) return erp.CreateEntityDocument(name, entityType, key, null, parameter, parent);
            return service.CreateDocument(name, null, key.HasValue ? (object)key.Value : parameter, parent);
        }

        /// <summary>Opens and shows the edit view of a new T; the document's Content is its view model.</summary>
        public static IDocument ShowNewEntityDocument<T>(this IDocumentManagerService service, object parentViewModel, object parameter = null, string viewName = null)
        {
            IDocument doc = Create(service, typeof(T), null, parentViewModel, parameter, viewName);
            doc.Show();
            return doc;
        }

        /// <summary>Opens and shows the edit view of the T of that key.</summary>
        public static IDocument ShowExistingEntityDocument<T, TKey>(this IDocumentManagerService service, object parentViewModel, TKey key, string viewName = null)
        {
            IDocument doc = Create(service, typeof(T), Convert.ToInt32(key), parentViewModel, null, viewName);
            doc.Show();
            return doc;
        }
    }
}

namespace Rennovel.Framework.Business
{
    /// <summary>What a view class says about its view model: the TViewModel/TEntity of its generic ERP base, and the view model
    /// the document manager hands to the view being constructed.</summary>
    public static class ViewTypes
    {
        [ThreadStatic] private static object _pending;

        public static Type GetViewModelType(Type viewType) => GenericArgument(viewType, 0, a => typeof(BaseViewModel).IsAssignableFrom(a) || a.GetInterface(nameof(ISupportParameter)) != null);
        public static Type GetEntityType(Type viewType) => GenericArgument(viewType, 1, a => typeof(PXPBaseObject).IsAssignableFrom(a));

        private static Type GenericArgument(Type viewType, int index, Func<Type, bool> fits)
        {
            for (Type b = viewType; b != null; b = b.BaseType)
                if (b.IsGenericType && b.Assembly == typeof(ViewTypes).Assembly)
                {
                    Type[] args = b.GetGenericArguments();
                    if (args.Length > index && fits(args[index])) return args[index];
                }
            return null;
        }

        /// <summary>The view model waiting for the view under construction (taken once).</summary>
        public static object TakePending() { object vm = _pending; _pending = null; return vm; }

        public static IDisposable Pending(object viewModel) { _pending = viewModel; return new Reset(); }
        private class Reset : IDisposable { public void Dispose() => _pending = null; }
    }
}
