/*
 * Checks what starting the extension through TestHost does to the store and to the ERP. Start
 * creates the system item families and the default counters, and a second start with freshStore
 * false must neither duplicate the families nor overwrite saved counters. Start also adds run-time
 * members, stored under the extension's prefix, and inserts menus bound to their modules. It
 * registers the rights and refuses to load on a lower core version.
 */
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using Rennovel.Framework.Business.AppGescom;
using Rennovel.Framework.Navigation;
using Rennovel.Framework.Business.Menu.MenuItems;
using Rennovel.Framework.Business.Extensions;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Getway;
using Rennovel.Framework.Business.Parameters;
using Rennovel.Framework.Models.Entities;
using Rennovel.Gescom.RenriBex.Models;
using Rennovel.Gescom.RenriBex.Models.NewEntities;
using Xunit;

namespace Rennovel.Gescom.RenriBex.Tests
{
    public class StartTests
    {
        /// <summary>
        /// The seven item family codes the extension must create, compared regardless of order.
        /// </summary>
        private static readonly string[] Families = { "BanChai", "Occ", "PiaAcou", "PiaNum", "Locations", "Acces", "Cordes" };

        [Fact]
        public void Start_CreatesTheItemFamiliesOnce()
        {
            TestHost.Start().Dispose();
            // Restarting on the same store must not add the families a second time; comparing the
            // exact list catches duplicates.
            TestHost.Start(freshStore: false).Dispose();
            using (var uow = new PUnitOfWork())
            {
                var codes = new XPCollection<ItemFamily>(uow).Select(f => f.Code).ToList();
                Assert.Equal(Families.OrderBy(c => c), codes.OrderBy(c => c));
                // Every created family is flagged as system.
                Assert.All(new XPCollection<ItemFamily>(uow), f => Assert.True(f.IsSystem));
            }
        }

        [Fact]
        public void Start_GivesTheCountersTheirDefaultsOnlyWhenEmpty()
        {
            TestHost.Start().Dispose();
            // On an empty store the counters get their first values.
            Assert.Equal("PIA000001", Elvirex.ParametersExtensions.CompanyParameter.CounterPiano);
            Assert.Equal("LEAS000001", Elvirex.ParametersExtensions.CompanyParameter.CounterLeasing);

            Elvirex.ParametersExtensions.CompanyParameter.CounterPiano = "PIA000042";
            using (var uow = new PUnitOfWork())
            {
                // The changed counter is saved to the store, since the next start reads the
                // parameters from there.
                ExtensionParameterStore.Save(Elvirex.ParametersExtensions, uow);
                uow.CommitChanges();
            }
            TestHost.Start(freshStore: false).Dispose();
            // A counter that already has a value is kept: PIA000042 survives the restart instead
            // of going back to PIA000001.
            Assert.Equal("PIA000042", Elvirex.ParametersExtensions.CompanyParameter.CounterPiano);
        }

        [Fact]
        public void Start_AddsTheRunTimeMembers_WhichAreStoredAndQueried()
        {
            TestHost.Start().Dispose();
            int contractOid, lineOid, partnerOid, itemOid;
            using (var uow = new PUnitOfWork())
            {
                var partner = new Partner(uow) { Code = "C1" };
                var piano = new Piano(uow) { Code = "PIA1", Partner = partner, Model = "U3" };
                var contract = new Contract(uow) { Code = "CT1" };
                var contractLine = new ContractLineXpo(uow) { Contract = contract };
                // Run-time members are written by name through XpoTool.
                XpoTool.Instance.SetMemberValue(contract, "IsInActiveLeasing", true);
                XpoTool.Instance.SetMemberValue(contract, "MainLine", contractLine);
                var sale = new SalesDocument(uow) { Code = "FA1" };
                var saleLine = new SalesDocumentLineXpo(uow) { Document = sale };
                XpoTool.Instance.SetMemberValue(saleLine, "Piano", piano);
                var bank = new Bank(uow) { Code = "BNP", LeasingPartner = partner };
                XpoTool.Instance.SetMemberValue(partner, "LeasingBank", bank);
                var item = new Item(uow) { Code = "CORDE1" };
                XpoTool.Instance.SetMemberValue(item, "RopeNote", "La");
                XpoTool.Instance.SetMemberValue(item, "CopperLength", 470);
                uow.CommitChanges();
                contractOid = contract.Oid; lineOid = saleLine.Oid; partnerOid = partner.Oid; itemOid = item.Oid;
            }
            // A new unit of work proves each value was stored and not just held on the object.
            using (var uow = new PUnitOfWork())
            {
                var contract = uow.GetObjectByKey<Contract>(contractOid);
                Assert.True(contract.IsInActiveLeasing);
                Assert.Same(contract.Lines.Single(), contract.MainLine);
                Assert.Equal("PIA1", ((Piano)XpoTool.Instance.GetMemberValue(uow.GetObjectByKey<SalesDocumentLineXpo>(lineOid), "Piano")).Code);
                var pianos = (XPCollection<Piano>)XpoTool.Instance.GetMemberValue(uow.GetObjectByKey<Partner>(partnerOid), "Pianos");
                Assert.Equal("PIA1", pianos.Single().Code);
                var bank = (Bank)XpoTool.Instance.GetMemberValue(pianos.Single().Partner, "LeasingBank");
                Assert.Equal("C1", bank.LeasingPartner.Code);
                Assert.Equal(470, XpoTool.Instance.GetMemberValue(uow.GetObjectByKey<Item>(itemOid), "CopperLength"));

                // The run-time members are queried under the extension's prefix, so criteria must
                // use the prefixed name.
                string prefix = ExtensionsHelper.GetExtensionPrefix(TestHost.Extension);
                Assert.Same(contract, uow.FindObject<Contract>(new BinaryOperator(prefix + "IsInActiveLeasing", true)));
                Assert.Equal(itemOid, uow.FindObject<Item>(new BinaryOperator(prefix + "RopeNote", "La")).Oid);
                // A value no item has finds nothing.
                Assert.Null(uow.FindObject<Item>(new BinaryOperator(prefix + "RopeNote", "Do")));
            }
        }

        [Fact]
        public void Menus_AreInsertedAndBoundToTheirModules()
        {
            using (var view = TestHost.Start())
            {
                var data = (MenuItemGroup)MenuHelper.MenuItems["mnuData"];
                // The extension's entries under the data and treatments menus, in this order.
                Assert.Equal(new[] { "mnuDataPianos", "mnuDataTunes", "mnuDataTuners", "mnuDataPianoLocations", "mnuDataMisc" }, data.Children.Select(c => c.Name));
                var treatments = (MenuItemGroup)MenuHelper.MenuItems["mnuTreatments"];
                Assert.Equal(new[] { "mnuTreatmentContracts", "mnuTreatmentsLeasing" }, treatments.Children.Select(c => c.Name));

                // Each menu is bound to a module whose document type is the matching list view.
                Assert.Equal("Liste des pianos", view.GetBoundModule("mnuDataPianos"));
                Assert.Equal("PianoListView", view.ViewModel.Modules.Single(m => m.ModuleTitle == view.GetBoundModule("mnuDataPianos")).DocumentType);
                Assert.Equal("TuneListView", view.ViewModel.Modules.Single(m => m.ModuleTitle == view.GetBoundModule("mnuDataTunes")).DocumentType);
                Assert.Equal("TunerListView", view.ViewModel.Modules.Single(m => m.ModuleTitle == view.GetBoundModule("mnuDataTuners")).DocumentType);
                Assert.Equal("PianoLocationListView", view.ViewModel.Modules.Single(m => m.ModuleTitle == view.GetBoundModule("mnuDataPianoLocations")).DocumentType);
                Assert.Equal("LeasingListView", view.ViewModel.Modules.Single(m => m.ModuleTitle == view.GetBoundModule("mnuTreatmentsLeasing")).DocumentType);
                Assert.NotNull(view.FindMenu("mnuTreatmentsLeasing"));
                view.Show();
                view.Close(); // the ERP closes: it stops the extension (Stop)
                Assert.Null(AppGescom.Extension);
            }
        }

        [Fact]
        public void Rights_RegisterPianosAndLeasings()
        {
            TestHost.Start().Dispose();
            // Exactly two rights are registered, and each maps to its entity type.
            Assert.Equal(new[] { "SIBPIA", "SIBLEAS" }, AppGescom.Features.Select(f => f.Code));
            Assert.Equal(typeof(Piano), AppGescom.FeatureData["SIBPIA"].EntityType);
            Assert.Equal(typeof(Leasing), AppGescom.FeatureData["SIBLEAS"].EntityType);
        }

        [Fact]
        public void Start_DoesNotLoadTheExtensionOnAnOlderErp()
        {
            // CoreVersion is static, so the previous value is kept and restored in finally to
            // leave later tests unaffected.
            int version = AppGescom.CoreVersion;
            try
            {
                // With core version 67 the extension must not load: no extension, no menus and no
                // item families.
                AppGescom.CoreVersion = 67;
                using (var view = TestHost.Start())
                {
                    Assert.Null(AppGescom.Extension);
                    Assert.False(MenuHelper.MenuItems.ContainsKey("mnuDataPianos"));
                }
                using (var uow = new PUnitOfWork()) Assert.Empty(new XPCollection<ItemFamily>(uow));
            }
            finally { AppGescom.CoreVersion = version; }
        }
    }
}
