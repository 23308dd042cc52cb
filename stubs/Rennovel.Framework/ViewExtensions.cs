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
                view.Activated += (s, e) => ext.Activated();
                view.Shown += (s, e) => ext.OnShown();
                result.Add(ext);
            }
            if (view.Tabs.TabPages.Count > 0) view.Tabs.SelectedTabPage = view.Tabs.TabPages.FirstOrDefault(p => p.PageVisible);
            view.ViewExtensions.AddRange(result);
            return result;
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
