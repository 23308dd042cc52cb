// Stand-in for the ERP (Rennovel.Framework): the bases of the extension's additions to the ERP's screens (view extensions
// of the ERP's edit views: tabs, bindings, shown/activated) and the ERP part that finds and calls them (taken over from
// the issue-6 branch; its parameter-screen and profile parts stay there).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using Rennovel.Framework.API.Extensions.Interfaces.Parameters;
using Rennovel.Framework.Business.Parameters;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Models.Entities;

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
                var ext = (IEditViewExtension)Activator.CreateInstance(t, vmExt, view.MvvmContext);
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
                result.Add(ext);
            }
            if (view.Tabs.TabPages.Count > 0) view.Tabs.SelectedTabPage = view.Tabs.TabPages.FirstOrDefault(p => p.PageVisible);
            view.ViewExtensions.AddRange(result);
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
