// Stand-in for the ERP (Rennovel.Framework): the bases of the extension's additions to the ERP's screens (view extensions
// of the ERP's edit views: tabs, bindings, line tree/detail hooks, bar buttons; parameter screen, profile creation) and the
// ERP parts that find and call them (issues 6 and 3).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using Rennovel.Framework.API.Extensions.Interfaces.Parameters;
using Rennovel.Framework.Business.Parameters;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Models.Entities;

namespace Rennovel.Framework.API.Extensions.ViewModels.Interfaces
{
    /// <summary>What the ERP tells an extension about the company profile it is creating.</summary>
    public interface IProfileCreationData { }

    /// <summary>The extension's part of a new company profile: called by the ERP inside the profile's transaction.</summary>
    public interface IApiCreateProfileViewModel
    {
        void Setup(UnitOfWork uow, IProfileCreationData profileData);
    }
}

namespace Rennovel.Framework.API.Extensions.Parameters
{
    /// <summary>Marks the extension's addition to the ERP's parameter screen.</summary>
    public interface IParameterExtension { }
}

namespace Rennovel.Framework.API.Extensions.ViewModels
{
    /// <summary>What the ERP's parameter screen calls on the extension's parameter additions.</summary>
    public interface IParameterViewModelExtension
    {
        void SaveParameters();
    }

    /// <summary>Base of the extension's additions to the ERP's parameter screen of TEntity (CompanyParameter).</summary>
    public abstract class ParameterViewModelExtension<TEntity> : IParameterViewModelExtension where TEntity : PXPBaseObject
    {
        /// <summary>The parameter screen's unit of work.</summary>
        public PUnitOfWork UnitOfWork { get; internal set; }
        public TEntity Entity { get; internal set; }
        /// <summary>Called by the ERP when the parameters are saved.</summary>
        public virtual void SaveParameters() { }
    }
}

namespace Rennovel.Framework.API.Extensions.ViewModels
{
    using DevExpress.Utils.MVVM;
    using DevExpress.XtraEditors.DXErrorProvider;
    using Rennovel.Framework.API.Entities;
    using Rennovel.Framework.Business;

    // The view-model extensions of an entity also name the entity's extension interface (IItemExtension…): the ERP
    // does not treat them as entity extensions (ViewExtensionHost.IsScreenExtension), the members are answered here.
    public abstract partial class SingleViewModelExtension<TEntity> : IEntityExtension
    {
        /// <summary>The edit view's MVVM context, set when the ERP's view opens with its view extensions.</summary>
        public MVVMContext MvvmContext { get; set; }
        public IValidationService ValidationService => ViewModel?.ValidationService;
        PXPBaseObject IEntityExtension.Entity { get => ViewModel?.Entity; set { } }
        void IEntityExtension.Clone(in PXPBaseObject instanceSource, PXPBaseObject instanceTarget) { }
        void IEntityExtension.SetupNewProperties() { }
    }

    public abstract partial class ListReadOnlyViewModelExtension<TEntity> : IEntityExtension
    {
        PXPBaseObject IEntityExtension.Entity { get => ViewModel?.FocusedEntity; set { } }
        void IEntityExtension.Clone(in PXPBaseObject instanceSource, PXPBaseObject instanceTarget) { }
        void IEntityExtension.SetupNewProperties() { }
    }

    public static class ScreenExtensionHelpers
    {
        /// <summary>Shows the message with its kind (information, warning, error) and logs it.</summary>
        public static void ShowAndLog(this IValidationService service, string message, ErrorType type) => service.ShowAndLog(message);
    }

    /// <summary>Which classes of the extension are additions to the ERP's screens.</summary>
    public static class ViewExtensionHost
    {
        public static bool IsScreenExtension(Type type)
            => typeof(ISingleViewModelExtension).IsAssignableFrom(type) || typeof(IListReadOnlyViewModelExtension).IsAssignableFrom(type)
            || typeof(API.Views.IEditViewExtension).IsAssignableFrom(type);
    }
}

namespace Rennovel.Framework.Business.XPO
{
    public static class XpoToolParameters
    {
        /// <summary>Stores an extension parameter (for a user, else for the company): the company parameter objects of the
        /// extension go to the company parameters (ExtensionParameterStore), read back at the next start.</summary>
        public static void CreateExtensionParameter(this XpoTool tool, string name, object value, Session session, object user)
        {
            if (user == null && value is ICompanyParameterExtension company) ExtensionParameterStore.Save(company, session);
        }
    }
}

namespace Rennovel.Framework.Business.Controllers
{
    using Rennovel.Framework.API.Extensions.ViewModels;

    /// <summary>The ERP's company parameter screen: saves the company parameters, then the extension's parameter additions.</summary>
    public class CompanyParameterViewModel : SingleEntityViewModel<CompanyParameter>
    {
        protected CompanyParameterViewModel(CompanyParameter entity) : base(entity) { }

        /// <summary>The company parameters in a new unit of work.</summary>
        public static CompanyParameterViewModel Create()
        {
            var uow = new PUnitOfWork();
            return new CompanyParameterViewModel(uow.FindObject<CompanyParameter>(null) ?? new CompanyParameter(uow));
        }

        /// <summary>A copy of the extension's parameter object (GetExtensionParameterObject): the screen edits its company parameters.</summary>
        private readonly IParameterExtension _edited = (Models.Entities.AppGescom.App?.GetExtensionParameterObject() as ICloneable)?.Clone() as IParameterExtension;

        /// <summary>The extension's company parameters that the screen edits.</summary>
        public object ExtensionParameters => _edited?.CompanyParameterExtension;

        public List<IParameterViewModelExtension> ParameterExtensions { get; } = Getway.ExtensionHost.Find<IParameterViewModelExtension>()
            .Where(t => typeof(ParameterViewModelExtension<CompanyParameter>).IsAssignableFrom(t))
            .Select(t => (IParameterViewModelExtension)Activator.CreateInstance(t)).ToList();

        protected override bool SaveCore()
        {
            if (!base.SaveCore()) return false;
            // The edited copy is applied (a copy of it: the screen goes on editing its own), then the extension saves its parameters.
            if ((_edited as ICloneable)?.Clone() is IParameterExtension applied)
            {
                Models.Entities.AppGescom.App.SetParameterExtension(applied);
                Models.Entities.AppGescom.ExtensionParameters = applied;
            }
            foreach (ParameterViewModelExtension<CompanyParameter> e in ParameterExtensions)
            {
                e.UnitOfWork = UnitOfWork;
                e.Entity = Entity;
                e.SaveParameters();
            }
            return true;
        }
    }
}

namespace Rennovel.Framework.API.Views
{
    using System.Windows.Forms;
    using DevExpress.Utils.MVVM;
    using DevExpress.XtraTab;
    using Rennovel.Framework.API.Entities;
    using Rennovel.Framework.Business;
    using Rennovel.Framework.Controls;
    using Rennovel.Framework.View;

    /// <summary>What the ERP's edit view calls on the extension's view extensions.</summary>
    public interface IEditViewExtension
    {
        void CreateTabs(List<object> tabs);
        void CreateBindings();
        void Activated();
        void OnShown();
        void OnPopulateColumns(List<TemplateColumnTreeInfo> columns);
        void HandleTreeEvent(DevExpress.XtraTreeList.TreeList treeList);
        List<Classes.AddButtonData> ButtonsToAdd { get; }
    }

    /// <summary>A column of the view's line tree, as the ERP gives it to view extensions (OnPopulateColumns).</summary>
    public class TemplateColumnTreeInfo
    {
        public TemplateColumnTreeInfo(DevExpress.XtraTreeList.Columns.TreeListColumn column) { TreeListColumn = column; }
        public DevExpress.XtraTreeList.Columns.TreeListColumn TreeListColumn { get; }
    }

    /// <summary>Base of the extension's additions to an ERP edit view, over the view-model extension TViewModelExtension
    /// of the view's view model: made by the ERP when the view opens (tabs, then bindings), told when it is shown and activated.</summary>
    public abstract class EditViewExtension<TViewModelExtension> : IEditViewExtension, IEntityExtension where TViewModelExtension : class
    {
        protected EditViewExtension() { }
        protected EditViewExtension(TViewModelExtension ext, MVVMContext context)
        {
            ViewModelExtension = ext;
            MvvmContext = context;
            ext?.GetType().GetProperty("MvvmContext")?.SetValue(ext, context);
        }

        public TViewModelExtension ViewModelExtension { get; }
        public MVVMContext MvvmContext { get; }
        /// <summary>Adds the extension's tab pages (PXtraTabPage) to the list.</summary>
        public virtual void CreateTabs(List<object> tabs) { }
        public virtual void CreateBindings() { }
        public virtual void Activated() { }
        public virtual void OnShown() { }
        /// <summary>The columns of the view's line tree are made: the extension may set their editors.</summary>
        public virtual void OnPopulateColumns(List<TemplateColumnTreeInfo> columns) { }
        /// <summary>The view's line tree, to subscribe its events.</summary>
        public virtual void HandleTreeEvent(DevExpress.XtraTreeList.TreeList treeList) { }
        /// <summary>Buttons that the view adds to its bar (each runs its ActionToExecute).</summary>
        public List<Classes.AddButtonData> ButtonsToAdd { get; } = new List<Classes.AddButtonData>();

        PXPBaseObject IEntityExtension.Entity { get => null; set { } }
        void IEntityExtension.Clone(in PXPBaseObject instanceSource, PXPBaseObject instanceTarget) { }
        void IEntityExtension.SetupNewProperties() { }
    }

    /// <summary>Finds the extension's view extensions of an ERP edit view and calls them.</summary>
    public static class EditViewExtensions
    {
        /// <summary>The name the ERP gives the first page of an entity's edit view (extension tabs go before it).</summary>
        public static readonly Dictionary<Type, (string Name, string Text)> FirstPages = new Dictionary<Type, (string, string)>
        {
            { typeof(Item), ("tabDetail", "Détail") }, { typeof(Partner), (Extensions.Views.PartnerEditViewExtension<object>.TabCoordonnes, "Coordonnées") },
        };

        private static Type ViewModelExtensionType(Type t)
        {
            for (Type b = t.BaseType; b != null; b = b.BaseType)
                if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(EditViewExtension<>)) return b.GetGenericArguments()[0];
            return null;
        }

        public static List<IEditViewExtension> Attach(GenericEditView view)
        {
            var result = new List<IEditViewExtension>();
            PXPBaseObject entity = view.Entity;
            if (entity == null || Models.Entities.AppGescom.Extension == null) return result;
            if (FirstPages.TryGetValue(entity.GetType(), out var first) && view.Tabs.TabPages.Count > 0) { view.Tabs.TabPages[0].Name = first.Name; view.Tabs.TabPages[0].Text = first.Text; }
            var vmExtensions = ((IEnumerable)view.EntityViewModel.GetType().GetProperty("Extensions").GetValue(view.EntityViewModel)).Cast<object>().ToList();
            foreach (Type t in Models.Entities.AppGescom.Extension.GetTypes().Where(t => !t.IsAbstract && typeof(IEditViewExtension).IsAssignableFrom(t)))
            {
                object vmExt = vmExtensions.FirstOrDefault(e => ViewModelExtensionType(t)?.IsInstanceOfType(e) == true);
                if (vmExt == null) continue;
                // The view extension binds to its view-model extension: a context of its own over it.
                var context = new MVVMContext { ContainerControl = view };
                context.SetViewModel(vmExt.GetType(), vmExt);
                var ext = (IEditViewExtension)Activator.CreateInstance(t, vmExt, context);
                var tabs = new List<object>();
                ext.CreateTabs(tabs);
                foreach (XtraTabPage page in tabs.OfType<XtraTabPage>())
                {
                    string before = (page as PXtraTabPage)?.BeforeTabName;
                    XtraTabPage next = before == null ? null : view.Tabs.TabPages[before];
                    if (next != null) view.Tabs.TabPages.Insert(view.Tabs.TabPages.IndexOf(next), page); else view.Tabs.TabPages.Add(page);
                }
                ext.CreateBindings();
                AttachLines(view, ext);
                view.Activated += (s, e) => ext.Activated();
                view.Shown += (s, e) => ext.OnShown();
                if (ext is Extensions.Views.IPartnerEditViewExtension partnerView && entity is Partner partner)
                    partner.Changed += (s, e) => { if (e.PropertyName == nameof(Partner.Type)) partnerView.OnPartnerTypeChanged(partner.Type != Rennovel.Framework.Interfaces.Enums.EPartnerType.Supplier); };
                result.Add(ext);
            }
            // The view opens on the ERP's own first page, the extension's pages before it.
            if (view.Tabs.TabPages.Count > 0) view.Tabs.SelectedTabPage = view.Tabs.TabPages[first.Name] ?? view.Tabs.TabPages.FirstOrDefault(p => p.PageVisible);
            view.ViewExtensions.AddRange(result);
            return result;
        }

        /// <summary>A document line is focused: the detail screen's view model of that line ("Détail de la ligne") gets the
        /// extension's line-detail view extensions over the view's detail grid (their OnRowsPopulated sets the rows' editors).</summary>
        public static List<IEditViewExtension> AttachLineDetail(GenericEditView view, DevExpress.XtraVerticalGrid.VGridControl detail)
        {
            var result = new List<IEditViewExtension>();
            if (!(view.ViewModel?.GetType().GetMethod("ShowLineDetail")?.Invoke(view.ViewModel, null) is Business.Controllers.DetailLineViewModel lineVm)) return result;
            foreach (Type t in Models.Entities.AppGescom.Extension.GetTypes().Where(t => !t.IsAbstract && typeof(Extensions.Views.IDetailLineViewExtension).IsAssignableFrom(t)))
            {
                object vmExt = lineVm.Extensions.FirstOrDefault(e => ViewModelExtensionType(t)?.IsInstanceOfType(e) == true);
                if (vmExt == null) continue;
                var context = new MVVMContext { ContainerControl = view };
                context.SetViewModel(vmExt.GetType(), vmExt);
                var ext = (IEditViewExtension)Activator.CreateInstance(t, vmExt, context);
                ((Extensions.Views.IDetailLineViewExtension)ext).OnRowsPopulated(detail.Rows.OfType<DevExpress.XtraVerticalGrid.Rows.EditorRow>().ToList());
                result.Add(ext);
            }
            return result;
        }

        /// <summary>The line trees (tree events, then columns), the line detail rows and the extension's bar buttons.</summary>
        private static void AttachLines(GenericEditView view, IEditViewExtension ext)
        {
            foreach (PTreeList tree in view.LineTrees)
            {
                ext.HandleTreeEvent(tree);
                ext.OnPopulateColumns(tree.Columns.Select(c => new TemplateColumnTreeInfo(c)).ToList());
            }
            if (ext is Extensions.Views.IDetailLineViewExtension detail)
                foreach (var grid in view.LineDetails)
                    detail.OnRowsPopulated(grid.Rows.OfType<DevExpress.XtraVerticalGrid.Rows.EditorRow>().ToList());
            foreach (var data in ext.ButtonsToAdd) view.AddExtensionButton(data.Caption, data.Name, () => data.ActionToExecute?.Invoke());
        }
    }
}

namespace Rennovel.Framework.API.Extensions.Views
{
    using DevExpress.Utils.MVVM;
    using Rennovel.Framework.API.Views;

    public interface IPartnerEditViewExtension { void OnPartnerTypeChanged(bool isNotSupplier); }

    /// <summary>Base of the extension's additions to the ERP's partner edit view.</summary>
    public abstract class PartnerEditViewExtension<TViewModelExtension> : EditViewExtension<TViewModelExtension>, IPartnerEditViewExtension where TViewModelExtension : class
    {
        public const string TabCoordonnes = "tabCoordonnees";
        protected PartnerEditViewExtension() { }
        protected PartnerEditViewExtension(TViewModelExtension ext, MVVMContext context) : base(ext, context) { }
        /// <summary>The name of the partner view's "Coordonnées" page.</summary>
        public string TabCoordonnesName => TabCoordonnes;
        /// <summary>The partner's type changed (isNotSupplier: it is not a supplier).</summary>
        public virtual void OnPartnerTypeChanged(bool isNotSupplier) { }
    }
}

namespace Rennovel.Framework.Business
{
    using DevExpress.Xpo;

    public abstract partial class ListReadOnlyViewModel<TEntity>
    {
        /// <summary>The grid's column template (the stand-in keeps none).</summary>
        public int SelectedTemplateOid { get; set; }
        /// <summary>The grid's focused row: focuses its entity.</summary>
        public ViewRecord FocusedRecord { get => _focusedRecord; set { _focusedRecord = value; FocusedEntity = EntityOf(value); } }
        private ViewRecord _focusedRecord;
        /// <summary>The grid's selected rows: selects their entities.</summary>
        public IEnumerable<ViewRecord> SelectedRecords { get => _selectedRecords; set { _selectedRecords = value ?? Enumerable.Empty<ViewRecord>(); Selection = _selectedRecords.Select(EntityOf).Where(e => e != null).ToList(); } }
        private IEnumerable<ViewRecord> _selectedRecords = Enumerable.Empty<ViewRecord>();
        private TEntity EntityOf(ViewRecord record) => record?.GetObject() is PXPBaseObject o ? Entities.FirstOrDefault(e => e.Oid == o.Oid) : null;
    }

    /// <summary>A list view model's entities; Reload reads them again.</summary>
    internal class EntityList<T> : System.ComponentModel.BindingList<T>
    {
        private readonly Action _reload;
        public EntityList(IList<T> entities, Action reload) : base(entities) { _reload = reload; }
        public void Reload() => _reload();
    }

    public static class EntityListExtensions
    {
        /// <summary>Reads the list's entities again (for its selected column template).</summary>
        public static void Reload<T>(this IList<T> entities) => (entities as EntityList<T>)?.Reload();
    }
}

namespace Rennovel.Framework.View
{
    using System.Windows.Forms;
    using Rennovel.Framework.Business.Controllers;

    /// <summary>The ERP's company parameter screen (menu Gestion › Paramètres société): the extension's company
    /// parameters in a property grid, saved with "Enregistrer".</summary>
    public class CompanyParameterView : BaseBarView<CompanyParameterViewModel>
    {
        public CompanyParameterView()
        {
            Text = "Paramètres société";
            AddButton("Enregistrer", () => Save());
            Grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = ViewModel?.ExtensionParameters, ToolbarVisible = false };
            Controls.Add(Grid);
            Grid.BringToFront();
            Width = 500; Height = 300;
        }

        public PropertyGrid Grid { get; }
        public bool Save() { ValidateChildren(); return ViewModel.Save(); }
    }
}

namespace Rennovel.Framework.API.Extensions.Views
{
    using DevExpress.Utils.MVVM;
    using DevExpress.XtraVerticalGrid.Rows;
    using Rennovel.Framework.API.Views;

    public interface IDetailLineViewExtension { void OnRowsPopulated(List<EditorRow> rows); }

    /// <summary>Base of the extension's additions to the ERP's contract edit view.</summary>
    public abstract class ContractEditViewExtension<TViewModelExtension> : EditViewExtension<TViewModelExtension> where TViewModelExtension : class
    {
        protected ContractEditViewExtension() { }
        protected ContractEditViewExtension(TViewModelExtension ext, MVVMContext context) : base(ext, context) { }
    }

    /// <summary>Base of the extension's additions to the ERP's line detail (the rows of the focused document line).</summary>
    public abstract class DetaiLLineViewExtension<TViewModelExtension> : EditViewExtension<TViewModelExtension>, IDetailLineViewExtension where TViewModelExtension : class
    {
        protected DetaiLLineViewExtension() { }
        protected DetaiLLineViewExtension(TViewModelExtension ext, MVVMContext context) : base(ext, context) { }
        /// <summary>The detail's rows are made: the extension may set their editors.</summary>
        public virtual void OnRowsPopulated(List<EditorRow> rows) { }
    }
}

namespace Rennovel.Framework.API.Classes
{
    /// <summary>A button that a view extension adds to the view's bar.</summary>
    public class AddButtonData
    {
        public AddButtonData(string caption, string name) { Caption = caption; Name = name; }
        public string Caption { get; }
        public string Name { get; }
        public Action ActionToExecute { get; set; }
    }
}

namespace Rennovel.Framework.Business.XPO
{
    public static class XpoToolEditorRows
    {
        /// <summary>The row handle of the member (name with or without the extension prefix) among (row handle, field name), else -1.</summary>
        public static int GetEditorRow(this XpoTool tool, List<Tuple<int, string>> rows, string name)
            => rows.FirstOrDefault(r => r.Item2 == name || r.Item2.EndsWith("_" + name))?.Item1 ?? -1;
    }
}
