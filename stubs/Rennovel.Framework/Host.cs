// Stand-in for the ERP (Rennovel.Framework): the extension host. At start it finds, in the extension's assembly,
// the classes that implement the ERP's extension interfaces and calls each where the ERP would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using DevExpress.Xpo;
using Rennovel.Framework.API.Entities;
using Rennovel.Framework.API.Extensions.Interfaces;
using Rennovel.Framework.API.Extensions.Interfaces.Parameters;
using Rennovel.Framework.API.Extensions.ViewModels.Interfaces;
using Rennovel.Framework.API.Extensions.Menus.Interfaces;
using Rennovel.Framework.Business.Menu;
using Rennovel.Framework.Business.Menu.MenuItems;
using Rennovel.Framework.Business.Parameters;
using Rennovel.Framework.Navigation;
using Rennovel.Framework.Interfaces.Interfaces.Menu;
using Rennovel.Framework.Commons.Logs;
using Rennovel.Framework.Commons.Security.Features;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Models.Entities;
using Rennovel.Framework.View;
using Rennovel.Framework.View.Documents;
using Rennovel.Framework.Business;

namespace Rennovel.Framework.Business.AppGescom
{
    /// <summary>The ERP's running state is Rennovel.Framework.Models.Entities.AppGescom (the extension reaches it from both namespaces).</summary>
    internal static class NamespaceMarker { }
}

namespace Rennovel.Framework.Models.Entities
{
    /// <summary>The running ERP: its version, the loaded extension, its parameters and rights.</summary>
    public static partial class AppGescom
    {
        public static int CoreVersion { get; set; } = 70;
        public static Assembly Extension { get; internal set; }
        public static IParameterExtension ExtensionParameters { get; internal set; }
        /// <summary>The extension's application entry, once loaded.</summary>
        internal static IApiAppExtension App { get; set; }
        public static List<FeatureBase> Features { get; } = new List<FeatureBase>();
        public static Dictionary<string, FeatureData> FeatureData { get; } = new Dictionary<string, FeatureData>();
        /// <summary>The one local user has every right.</summary>
        public static bool HasRights(string featureCode, Business.EPermissionDocumentAction action) => true;
    }
}

namespace Rennovel.Framework.Business.Parameters
{
    /// <summary>The extension's company parameters, kept in the company parameter entity by property name.</summary>
    public static class ExtensionParameterStore
    {
        /// <summary>Reads the company parameters of the extension from the store (name=value by property).</summary>
        public static void Load(IParameterExtension parameters)
        {
            using (var uow = new PUnitOfWork())
            {
                string values = uow.FindObject<CompanyParameter>(null)?.ExtensionValues;
                object target = parameters.CompanyParameterExtension;
                if (string.IsNullOrEmpty(values) || target == null) return;
                foreach (string pair in values.Split('\n'))
                {
                    int i = pair.IndexOf('=');
                    if (i <= 0) continue;
                    PropertyInfo property = target.GetType().GetProperty(pair.Substring(0, i));
                    if (property != null && property.CanWrite)
                        property.SetValue(target, Convert.ChangeType(pair.Substring(i + 1), property.PropertyType, CultureInfo.InvariantCulture));
                }
            }
        }

        /// <summary>Writes the company parameters of the extension to the store.</summary>
        public static void Save(IParameterExtension parameters, Session session) => Save(parameters?.CompanyParameterExtension, session);

        /// <summary>Writes a company parameter object of the extension to the store.</summary>
        public static void Save(object source, Session session)
        {
            if (source == null) return;
            CompanyParameter company = session.FindObject<CompanyParameter>(null) ?? new CompanyParameter(session);
            company.ExtensionValues = string.Join("\n", source.GetType().GetProperties()
                .Where(p => p.CanRead && p.CanWrite && (p.PropertyType.IsPrimitive || p.PropertyType == typeof(string) || p.PropertyType == typeof(decimal)))
                .Select(p => p.Name + "=" + Convert.ToString(p.GetValue(source), CultureInfo.InvariantCulture)));
        }

    }
}

namespace Rennovel.Framework.Getway
{

    public static class ExtensionHost
    {
        private static readonly Dictionary<Type, Type> ExtensionInterfaces = new Dictionary<Type, Type>
        {
            { typeof(IItemExtension), typeof(Item) }, { typeof(IPartnerExtension), typeof(Partner) },
            { typeof(IManufacturerExtension), typeof(Manufacturer) }, { typeof(IBankExtension), typeof(Bank) },
            { typeof(IContractExtension), typeof(Contract) }, { typeof(IContractLineExtension), typeof(ContractLineXpo) },
            { typeof(ISalesDocumentExtension), typeof(SalesDocument) }, { typeof(ISalesDocumentLineExtension), typeof(SalesDocumentLineXpo) },
            { typeof(IPurchaseDocumentExtension), typeof(PurchaseDocument) }, { typeof(IPurchaseDocumentLineExtension), typeof(PurchaseDocumentLineXpo) },
            { typeof(IStockDocumentExtension), typeof(StockDocument) }, { typeof(IStockDocumentLineExtension), typeof(StockDocumentLineXpo) },
            { typeof(IReportRepositoryExtension), typeof(ReportRepository) },
        };

        /// <summary>Entity type → the extension classes of that entity.</summary>
        public static Dictionary<Type, List<Type>> EntityExtensions { get; } = new Dictionary<Type, List<Type>>();

        /// <summary>The extension's classes that implement T (public, concrete, with a parameterless constructor).</summary>
        public static IEnumerable<Type> Find<T>() => AppGescom.Extension == null ? Enumerable.Empty<Type>()
            : AppGescom.Extension.GetTypes().Where(t => typeof(T).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters);

        public static IEnumerable<T> Create<T>() => Find<T>().Where(t => t.GetConstructor(Type.EmptyTypes) != null).Select(t => (T)Activator.CreateInstance(t));

        /// <summary>The extension objects of an entity, created for it.</summary>
        public static IEnumerable<EntityExtension> CreateExtensions(PXPBaseObject entity)
        {
            foreach (var pair in EntityExtensions.Where(p => p.Key.IsInstanceOfType(entity)))
                foreach (Type type in pair.Value.Where(t => typeof(EntityExtension).IsAssignableFrom(t)))
                {
                    var extension = (EntityExtension)Activator.CreateInstance(type, true);
                    extension.Entity = entity;
                    yield return extension;
                }
        }

        /// <summary>Starts the ERP with the extension: loads it if the ERP's version is high enough, and returns the main window.</summary>
        public static MainView Start(Assembly extension)
        {
            AppGescom.Extension = null;
            AppGescom.App = null;
            EntityExtensions.Clear();
            AppGescom.Features.Clear();
            AppGescom.FeatureData.Clear();
            Business.Reports.ReportsHelper.CreateDefaultReports();
            System.Windows.Forms.Application.ThreadException -= OnUiException; // an action's error is shown, the ERP goes on
            System.Windows.Forms.Application.ThreadException += OnUiException;
            if (extension != null && CanLoad(extension)) Load(extension);
            return CreateMainView();
        }

        private static void OnUiException(object sender, System.Threading.ThreadExceptionEventArgs e) => AppGescom.ExceptionService.ShowAndLog(e.Exception.Message, e.Exception);

        public static bool CanLoad(Assembly extension)
        {
            foreach (Type type in extension.GetTypes().Where(t => typeof(IApiUpdateExtension).IsAssignableFrom(t) && !t.IsAbstract))
            {
                var update = (IApiUpdateExtension)Activator.CreateInstance(type);
                if (update.CoreMinimalVersion > AppGescom.CoreVersion)
                {
                    LogHelper.Error($"L'extension {extension.GetName().Name} demande la version {update.CoreMinimalVersion} du logiciel ({AppGescom.CoreVersion}) : elle n'est pas chargée.");
                    return false;
                }
            }
            return true;
        }

        private static void Load(Assembly extension)
        {
            AppGescom.Extension = extension;

            // Entity extensions and the extension's own entities add their run-time members before any data is used.
            foreach (Type type in Find<IEntityExtension>())
            {
                if (API.Extensions.ViewModels.ViewExtensionHost.IsScreenExtension(type)) continue;
                foreach (var pair in ExtensionInterfaces.Where(p => p.Key.IsAssignableFrom(type)))
                {
                    if (!EntityExtensions.TryGetValue(pair.Value, out var list)) EntityExtensions[pair.Value] = list = new List<Type>();
                    list.Add(type);
                }
                var instance = typeof(EntityExtension).IsAssignableFrom(type)
                    ? (IEntityExtension)Activator.CreateInstance(type, true)
                    : (IEntityExtension)FormatterServices.GetUninitializedObject(type);
                instance.SetupNewProperties();
            }

            using (var uow = new PUnitOfWork())
            {
                CompanyParameter company = uow.FindObject<CompanyParameter>(null);
                if (company == null)
                {
                    // A new company profile: the extension's Setup runs inside its transaction.
                    TransactionHandler.BeginTransaction(uow);
                    company = new CompanyParameter(uow);
                    foreach (IApiCreateProfileViewModel profile in Create<IApiCreateProfileViewModel>()) profile.Setup(uow, null);
                    TransactionHandler.EndTransaction(uow, true);
                }
            }

            IApiAppExtension app = Create<IApiAppExtension>().FirstOrDefault();
            IParameterExtension parameters = Create<IParameterExtension>().FirstOrDefault();
            if (parameters != null) ExtensionParameterStore.Load(parameters);
            AppGescom.ExtensionParameters = parameters;
            AppGescom.App = app;
            if (app != null)
            {
                if (parameters != null)
                {
                    app.SetDefaultValueToParameters(parameters);
                    using (var uow = new PUnitOfWork()) { app.SetDefaultValueToUserParameters(parameters, uow); uow.CommitChanges(); } // the local user's
                    app.SetParameterExtension(parameters);
                }
                using (var uow = new PUnitOfWork()) app.Initialize(uow);
                app.Start();
            }

            foreach (IRightsExtension rights in Create<IRightsExtension>())
                AppGescom.Features.AddRange(rights.GetExtensionFeatures("EXT", AppGescom.FeatureData));
        }

        private static MainView CreateMainView()
        {
            MenuHelper.MenuItems.Clear();
            MenuExtensionHelper.ExtensionMenus.Clear();
            var data = new MenuItemGroup(1, "mnuData", "Données");
            var treatments = new MenuItemGroup(2, "mnuTreatments", "Traitements");
            foreach (var group in new[] { data, treatments }) MenuHelper.MenuItems[group.Name] = group;
            void Add(MenuItemGroup group, MenuItemBase item) { group.AddItem(item); MenuHelper.MenuItems[item.Name] = item; }
            // The ERP's own screens that the extension's jobs need, in a menu of their own ("Gestion"), served by the
            // generic list views (document type "<Entity>ListView"); the contracts under Traitements › Contrats.
            var erp = new MenuItemGroup(3, "mnuErp", "Gestion");
            MenuHelper.MenuItems[erp.Name] = erp;
            var erpScreens = new List<(MenuItemGroup group, string menu, string caption, string view)>
            {
                (erp, "mnuErpPartners", "Partenaires", "PartnerListView"), (erp, "mnuErpItems", "Articles", "ItemListView"),
                (erp, "mnuErpItemFamilies", "Familles d'articles", "ItemFamilyListView"), (erp, "mnuErpManufacturers", "Fabricants", "ManufacturerListView"),
                (erp, "mnuErpBanks", "Banques", "BankListView"), (erp, "mnuErpSales", "Documents de vente", "SalesDocumentListView"),
                (erp, "mnuErpPurchases", "Documents d'achat", "PurchaseDocumentListView"), (erp, "mnuErpStocks", "Documents de stock", "StockDocumentListView"),
                (erp, "mnuErpParameters", "Paramètres société", "CompanyParameterView"),
                (erp, "mnuErpReports", "Liste des rapports", "ReportListView"),
                (treatments, "mnuTreatmentContracts", "Contrats", "ContractListView"),
            };
            int id = 10;
            Add(data, new MenuItemSimpleButton(id++, "mnuDataMisc", "Divers"));
            foreach (var s in erpScreens) Add(s.group, new MenuItemSimpleButton(id++, s.menu, s.caption));

            foreach (IMenuExtension menu in Create<IMenuExtension>()) menu.Populate();
            var view = new MainView();
            FrameworkServices.MessageBoxService = new MessageBoxService();
            FrameworkServices.ValidationService = new MessageBoxValidationService();
            FrameworkServices.OpenFileDialogService = new OpenFileDialogService();
            FrameworkServices.DocumentManagerService = new DocumentManagerService { MainView = view };
            FrameworkServices.ModalDocumentManagerService = new DocumentManagerService(true) { MainView = view };
            // A module's window is titled by the module.
            MainView.ShowModule = (main, module) => { var doc = FrameworkServices.DocumentManagerService.CreateDocument(module.DocumentType, null, null, null); doc.Title = module.ModuleTitle; doc.Show(); };
            foreach (var s in erpScreens)
            {
                view.ViewModel.Modules.Add(new MainModuleDescription(s.caption, s.view, "ERP"));
                view.BindCommand(s.menu, s.caption);
            }
            view.BuildMenu(new[] { data, treatments, erp });
            foreach (IModuleExtension module in Create<IModuleExtension>()) module.Bind(view);
            // The ERP closes: it stops the extension, which is then no longer loaded.
            view.FormClosed += (s, e) => { if (AppGescom.App?.Stop() == true) AppGescom.Extension = null; };
            return view;
        }
    }
}
