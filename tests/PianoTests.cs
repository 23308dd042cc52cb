/*
 * Exercises the pianos list and the piano screen, first through their view models and then, in two
 * tests, through the real windows. Each test starts the host with a message service that records
 * what is shown and answers prompts. It then seeds data with Data or SavePiano, each committing in
 * its own PUnitOfWork. View models come from ViewModelFactory, and every screen a command opens is
 * read back as the newest entry of FrameworkServices.DocumentManagerService.Documents. Because the
 * seed helpers commit before returning, view models created afterwards load the rows from the
 * store.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Mvvm;
using DevExpress.Xpo;
using Rennovel.Framework.Business;
using Rennovel.Framework.Business.Controllers;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Models.Entities;
using Rennovel.Gescom.RenriBex.Models;
using Rennovel.Gescom.RenriBex.Models.NewEntities;
using Rennovel.Gescom.RenriBex.ViewModels.Collections;
using Rennovel.Gescom.RenriBex.ViewModels.Singles;
using System.Windows.Forms;
using Rennovel.Framework.Controls;
using Rennovel.Framework.Controls.UserControls.Grid;
using Rennovel.Framework.View;
using Rennovel.Gescom.RenriBex.Views.List;
using Xunit;

namespace Rennovel.Gescom.RenriBex.Tests
{
    /// <summary>Issue 3: the pianos list and the piano screen, driven through their view models as the ERP's document manager makes them.</summary>
    public class PianoTests
    {
        /// <summary>
        /// The returned Messages answers Yes to prompts until a test changes its Answer, and
        /// records each shown text in Shown; tests that ignore it still get the services installed.
        /// </summary>
        private static Messages Start() => TestHost.StartWithMessages(MessageResult.Yes);

        /// <summary>
        /// Seeds a manufacturer, an item in family PiaAcou, an item in family Cordes and a
        /// customer, and returns the three Oids the tests need. The families are looked up by code,
        /// so they must already exist when the host starts. The Cordes item lets the lookup tests
        /// check that only piano items are offered.
        /// </summary>
        private static (int partner, int item, int manufacturer) Data()
        {
            using (var uow = new PUnitOfWork())
            {
                var manufacturer = new Manufacturer(uow) { Code = "YAM", Name = "Yamaha" };
                // The description spans two lines; the screen test expects the piano's Model to
                // take only the text before the line break.
                var item = new Item(uow) { Code = "U3", Description = "Yamaha U3\nnoir", Manufacturer = manufacturer, Family = uow.FindObject<ItemFamily>(new BinaryOperator("Code", "PiaAcou")) };
                new Item(uow) { Code = "CORDE", Family = uow.FindObject<ItemFamily>(new BinaryOperator("Code", "Cordes")) };
                var partner = new Partner(uow) { Code = "C1", Name = "Client" };
                // Committing here gives the new objects their Oids and makes the rows visible to
                // the separate units of work used by the view models.
                uow.CommitChanges();
                return (partner.Oid, item.Oid, manufacturer.Oid);
            }
        }

        /// <summary>
        /// A null key makes the factory build a screen on a new, unsaved piano.
        /// </summary>
        private static PianoViewModel NewPiano() => ViewModelFactory.CreateSingle<PianoViewModel>(typeof(Piano), null);

        [Fact]
        public void PianoScreen_NewPianoGetsItsCodeFromTheCounter_AndItemFillsManufacturerAndModel()
        {
            Start();
            var d = Data();
            var vm = NewPiano();
            // Before the first save the piano has no code, so the title is the generic new-piano
            // text.
            Assert.Equal("Nouveau Piano", vm.Title);
            vm.Entity.PartnerOid = d.partner;
            vm.Entity.ItemOid = d.item;
            Assert.Equal(d.manufacturer, vm.Entity.ManufacturerOid);
            Assert.Equal("Yamaha U3", vm.Entity.Model);
            vm.Entity.Notes = "notes"; vm.Entity.Comment = "commentaire";
            // The code is taken from the piano counter on save, and the title switches to include
            // it: with the default counter the first save gives PIA000001.
            Assert.True(vm.Save());
            Assert.Equal("PIA000001", vm.Entity.Code);
            Assert.Equal("Piano - PIA000001", vm.Title);

            // A second new piano proves the counter advanced: PIA000001 becomes PIA000002.
            var second = NewPiano();
            second.Entity.PartnerOid = d.partner; second.Entity.ItemOid = d.item;
            Assert.True(second.Save());
            Assert.Equal("PIA000002", second.Entity.Code);
            // A fresh unit of work confirms that Notes and Comment reached the store and were not
            // just held by the view model.
            using (var uow = new PUnitOfWork())
            {
                var saved = uow.GetObjectByKey<Piano>(vm.PrimaryKey);
                Assert.Equal(new[] { "notes", "commentaire" }, new[] { saved.Notes, saved.Comment });
            }
        }

        [Fact]
        public void PianoScreen_RequiresModelManufacturerAndCustomer()
        {
            var messages = Start();
            var vm = NewPiano();
            // An empty piano fails validation on its three required fields (model, manufacturer,
            // customer), so Save returns false.
            Assert.False(vm.Save());
            Assert.Contains("Veulliez sélectionner un client !", vm.ValidationErrors);
            Assert.Equal(3, vm.ValidationErrors.Count);
            // The same error texts are also shown through the message service, not only stored in
            // ValidationErrors.
            Assert.Contains(messages.Shown, m => m.Contains("Veulliez sélectionner un client !"));
            // A failed save must leave no piano row behind.
            using (var uow = new PUnitOfWork()) Assert.Empty(new XPCollection<Piano>(uow));
        }

        [Fact]
        public void PianoScreen_LookupsOfferPianoItemsAndTheCustomersLocations()
        {
            Start();
            var d = Data();
            int other;
            using (var uow = new PUnitOfWork())
            {
                // A second customer with its own location checks that the location lookup is
                // filtered by the piano's customer.
                var p2 = new Partner(uow) { Code = "C2" };
                new PianoLocation(uow) { Code = "L1", PartnerOid = d.partner };
                uow.CommitChanges();
                // The first commit is needed so that p2 has an Oid before the second location
                // refers to it.
                new PianoLocation(uow) { Code = "L2", PartnerOid = p2.Oid };
                uow.CommitChanges();
                other = p2.Oid;
            }
            var vm = NewPiano();
            XPView items = null, locations = null;
            // The lookups deliver their data as an XPView through these events; the handlers keep
            // the last one for the assertions.
            vm.ItemsGenerated += (s, e) => items = e.XpView;
            vm.LocationsGenerated += (s, e) => locations = e.XpView;
            vm.GenerateItems(null, null);
            // Only the PiaAcou item appears; the Cordes item from Data is filtered out.
            Assert.Equal(new[] { "U3" }, items.Cast<ViewRecord>().Select(r => r["Code"]));

            vm.Entity.PartnerOid = d.partner;
            vm.GenerateLocations(null, null);
            // Only the first customer's location is offered, not L2.
            Assert.Equal(new[] { "L1" }, locations.Cast<ViewRecord>().Select(r => r["Code"]));
            vm.Entity.LocationOid = (int)locations.Cast<ViewRecord>().Single()["Oid"];
            // Switching to another customer must clear the chosen location, because it belongs to
            // the previous customer.
            vm.Entity.PartnerOid = other;
            Assert.Null(vm.Entity.Location);
        }

        [Fact]
        public void PianoScreen_LookupButtonsOpenTheErpScreens_AndASavedNewEntryIsSelected()
        {
            Start();
            var vm = NewPiano();
            // The add button opens the ERP's manufacturer screen as a new document; saving it must
            // write its key back into the piano.
            vm.AddNewManufacturer();
            var doc = FrameworkServices.DocumentManagerService.Documents.Last();
            var manufacturer = Assert.IsAssignableFrom<SingleEntityViewModel<Manufacturer>>(doc.Content);
            manufacturer.Entity.Code = "STE"; manufacturer.Entity.Name = "Steinway";
            Assert.True(manufacturer.Save());
            Assert.Equal(manufacturer.PrimaryKey, vm.Entity.ManufacturerOid);

            // Same round trip for a new customer through the partner screen.
            vm.AddNewCustomer();
            var partner = (PartnerViewModel)FrameworkServices.DocumentManagerService.Documents.Last().Content;
            partner.Entity.Code = "C9";
            Assert.True(partner.Save());
            Assert.Equal(partner.PrimaryKey, vm.Entity.PartnerOid);

            // The edit button opens the partner screen on the customer already chosen, identified
            // by the same primary key.
            vm.EditCustomer();
            var edited = (PartnerViewModel)FrameworkServices.DocumentManagerService.Documents.Last().Content;
            Assert.Equal(partner.PrimaryKey, edited.PrimaryKey);
            edited.Entity.Code = "C10";
            Assert.True(edited.Save());
            // The piano screen's lists read the edited entry again.
            Assert.Equal("C10", new XPCollection<Partner>(vm.UnitOfWork).Single(p => p.Oid == partner.PrimaryKey).Code);
        }

        [Fact]
        public void PianoScreen_HistoryListsTheLinesNamingThePiano_AndOpensTheirDocument()
        {
            Start();
            var d = Data();
            int pianoOid;
            using (var uow = new PUnitOfWork())
            {
                // Builds one piano with a tune and three document lines of different kinds that
                // point at it.
                var piano = new Piano(uow) { Code = "P1", Model = "U3", PartnerOid = d.partner, ManufacturerOid = d.manufacturer };
                var tuner = new Tuner(uow) { FirstName = "Jean", LastName = "Dupont" };
                var tune = new Tune(uow) { Piano = piano, Tuner = tuner, DateVisit = new System.DateTime(2024, 5, 2) };
                // Piano and Tune are run-time members of the sales line, so they are set by name
                // through XpoTool rather than through properties.
                var sale = new SalesDocumentLineXpo(uow) { Document = new SalesDocument(uow) { Code = "FA1" }, Description = "Accord" };
                XpoTool.Instance.SetMemberValue(sale, "Piano", piano);
                XpoTool.Instance.SetMemberValue(sale, "Tune", tune);
                var purchase = new PurchaseDocumentLineXpo(uow) { Document = new PurchaseDocument(uow) { Code = "AC1" } };
                XpoTool.Instance.SetMemberValue(purchase, "Piano", piano);
                var stock = new StockDocumentLineXpo(uow) { Document = new StockDocument(uow) { Code = "ST1" } };
                XpoTool.Instance.SetMemberValue(stock, "Piano", piano);
                // This line names no piano, so FA2 must stay out of the history.
                new SalesDocumentLineXpo(uow) { Document = new SalesDocument(uow) { Code = "FA2" } };
                uow.CommitChanges();
                pianoOid = piano.Oid;
            }
            var vm = ViewModelFactory.CreateSingle<PianoViewModel>(typeof(Piano), pianoOid);
            // Each history row carries its document kind and code; the expected order is purchase,
            // sale, stock.
            Assert.Equal(new[] { "Achat:AC1", "Vente:FA1", "Stock:ST1" }, vm.RopeDocs.Select(r => r.Type + ":" + r.DocumentCode));
            var sold = vm.RopeDocs.Single(r => r.Type == "Vente");
            // Tuner name and date come from the tune linked to the sales line: the tuner's first
            // and last names joined by a space, and the tune's visit date.
            Assert.Equal("Jean Dupont", sold.TunerName);
            Assert.Equal(new System.DateTime(2024, 5, 2), sold.DateFixed);

            // The open-document action acts on the focused history line, so it must be set before
            // the action runs.
            vm.FocusedLine = sold;
            var open = vm.ContextualActions.OfType<Rennovel.Framework.Business.Command.ActionBase>().Single(a => a.Text == "Ouvrir le document");
            open.Execute();
            var doc = FrameworkServices.DocumentManagerService.Documents.Last();
            Assert.Equal("FA1", ((SingleEntityViewModel<SalesDocument>)doc.Content).Entity.Code);
        }

        /// <summary>
        /// Saves a piano with the given code and the given number of tunes attached, and returns
        /// its Oid; the delete test uses the tunes count to check that a piano's tunes go with it.
        /// </summary>
        private static int SavePiano(int partner, int manufacturer, string code, int tunes)
        {
            using (var uow = new PUnitOfWork())
            {
                var piano = new Piano(uow) { Code = code, Model = "M", PartnerOid = partner, ManufacturerOid = manufacturer };
                for (int i = 0; i < tunes; i++) new Tune(uow) { Piano = piano };
                uow.CommitChanges();
                return piano.Oid;
            }
        }

        [Fact]
        public void PianosList_ShowsThePianos_AndItsButtonsOpenThePianoScreen()
        {
            Start();
            var d = Data();
            SavePiano(d.partner, d.manufacturer, "P1", 0);
            var list = ViewModelFactory.CreateInstance<PianoListReadOnlyViewModel>();
            Assert.Equal("P1", list.Entities.Single().Code);
            // The list's columns are declared on the entity type, in this order.
            Assert.Equal("Code,Brand,Model,TrackingNumber,CommentClear", string.Join(",", Rennovel.Framework.View.ListColumns.Of(typeof(Piano)).Select(c => c.Name)));

            list.New();
            Assert.Equal("Nouveau Piano", FrameworkServices.DocumentManagerService.Documents.Last().Title);
            // Edit works on the focused entity and the selection, so both are set before it is
            // called.
            list.FocusedEntity = list.Entities.Single();
            list.Selection = new[] { list.FocusedEntity };
            list.Edit();
            Assert.Equal("Piano - P1", FrameworkServices.DocumentManagerService.Documents.Last().Title);

            // The contextual action opens the partner screen of the focused piano's customer.
            list.ContextualActions.OfType<Rennovel.Framework.Business.Command.ActionBase>().Single(a => a.Text == "Afficher le client").Execute();
            Assert.Equal(d.partner, ((PartnerViewModel)FrameworkServices.DocumentManagerService.Documents.Last().Content).PrimaryKey);
        }

        [Fact]
        public void PianosList_DeleteChecksTheSelectionAndTheTunes()
        {
            var messages = Start();
            var d = Data();
            SavePiano(d.partner, d.manufacturer, "P1", 2);
            SavePiano(d.partner, d.manufacturer, "P2", 0);
            var list = ViewModelFactory.CreateInstance<PianoListReadOnlyViewModel>();
            // P1 is the piano with two tunes, so deleting it must remove those tunes as well.
            list.FocusedEntity = list.Entities.First(p => p.Code == "P1");
            // Selecting both pianos makes Delete refuse with a message and remove nothing;
            // Shown.Single also proves no confirmation was asked.
            list.Selection = list.Entities.ToList();
            list.Delete();
            Assert.StartsWith("Impossible de supprimer plus d'un piano à la fois", messages.Shown.Single());
            Assert.Equal(2, list.Entities.Count);

            list.Selection = new[] { list.FocusedEntity };
            // With one piano selected Delete asks for confirmation; answering No keeps both
            // pianos.
            messages.Answer = MessageResult.No;
            list.Delete();
            Assert.Equal(2, list.Entities.Count);

            // Answering Yes removes P1, and since P2 had no tunes the tune table ends up empty.
            messages.Answer = MessageResult.Yes;
            list.Delete();
            Assert.Equal("P2", list.Entities.Single().Code);
            using (var uow = new PUnitOfWork()) Assert.Empty(new XPCollection<Tune>(uow));
        }
    
        /// <summary>
        /// Searches the whole control tree by name and demands exactly one match, so a missing or
        /// duplicated name fails the test.
        /// </summary>
        private static T Find<T>(Control root, string name) where T : Control => (T)root.Controls.Find(name, true).Single();
        /// <summary>
        /// The newest document is expected to be a window, and its form is returned.
        /// </summary>
        private static Form LastWindow() => ((ViewDocument)FrameworkServices.DocumentManagerService.Documents.Last()).View;

        [Fact]
        public void PianoScreen_Window_FromThePianosList_LookupsButtonsTabsAndHistory()
        {
            using (var main = TestHost.Start())
            {
                // Unlike Start, this test uses TestHost.Start directly, so it installs the
                // recording Messages itself as both message box and validation service.
                var messages = new Messages();
                FrameworkServices.MessageBoxService = messages; FrameworkServices.ValidationService = messages;
                var d = Data();
                main.Show();
                // The menu opens the pianos list, and its New button opens the piano window on a
                // new piano.
                main.FindMenu("mnuDataPianos").PerformClick();
                ((PianoListView)LastWindow()).BtnNew.PerformClick();
                var view = Assert.IsType<PianoEditView>(LastWindow());
                // Lets the new form handle its pending window messages before its tabs and lookups
                // are read.
                Application.DoEvents();
                Assert.Equal("Nouveau Piano", view.Text);
                var tabs = Find<PXtraTabControl>(view, "tabControl");
                // A new piano shows only the Détails and Notes tabs; the tunes and history tabs
                // appear once it is saved.
                Assert.Equal(new[] { "Détails", "Notes" }, tabs.TabPages.Where(p => p.PageVisible).Select(p => p.Text));

                var partner = Find<LookUpField>(view, "lookUpFieldPartner");
                // Setting the lookup's value by key must show the customer's code.
                partner.EditValue = d.partner;
                Assert.Equal("C1", partner.Text);
                var item = Find<LookUpField>(view, "lookupFieldItem");
                Assert.Equal(new object[] { "U3" }, ((XPView)item.Properties.DataSource).Cast<ViewRecord>().Select(r => r["Code"]));
                // Choosing the item fills the model text box and the manufacturer lookup, as on
                // the view model.
                item.EditValue = d.item;
                Assert.Equal("Yamaha U3", Find<PTextEdit>(view, "txtModel").Text);
                var manufacturer = Find<LookUpField>(view, "lookupFieldManufacturer");
                Assert.Equal("Yamaha", manufacturer.Text);

                // The lookup's add button opens a generic ERP edit window; saving it must select
                // the new manufacturer in both the lookup and the entity.
                manufacturer.BtnAdd.PerformClick();
                var erp = Assert.IsType<GenericEditView>(LastWindow());
                erp.GetEditor("Code").Text = "STE"; erp.GetEditor("Name").Text = "Steinway";
                Assert.True(erp.Save());
                Assert.Equal("Steinway", manufacturer.Text);
                Assert.Equal(((Manufacturer)erp.Entity).Oid, view.ViewModel.Entity.ManufacturerOid);
                // The manufacturer window is closed before the piano is saved so the piano window
                // becomes the active form again.
                erp.Close();

                view.BtnSave.PerformClick();
                Assert.Equal("Piano - PIA000001", view.Text);
                // After saving, the title carries the counter code and the Accords and Historique
                // tabs become visible.
                Assert.Equal(new[] { "Détails", "Accords", "Historique", "Notes" }, tabs.TabPages.Where(p => p.PageVisible).Select(p => p.Text));

                // Adds an RTF comment, a tune and a sales line outside the screen, so reopening
                // the piano must load them from the store.
                using (var uow = new PUnitOfWork())
                {
                    var piano = uow.GetObjectByKey<Piano>(view.ViewModel.Entity.Oid);
                    piano.Comment = @"{\rtf1 Bon etat\par}";
                    new Tune(uow) { Piano = piano, DateVisit = new System.DateTime(2024, 5, 2) };
                    var sale = new SalesDocumentLineXpo(uow) { Document = new SalesDocument(uow) { Code = "FA1" }, Description = "Accord" };
                    XpoTool.Instance.SetMemberValue(sale, "Piano", piano);
                    uow.CommitChanges();
                }
                view.Close();
                var list = (PianoListView)LastWindow();
                Assert.Equal("PIA000001", list.Grid.Rows[0].Cells["Code"].Value); // the piano saved from the list's New shows without Actualiser
                // Refreshing reloads the row, which now has the comment written outside the
                // screen.
                list.BtnRefresh.PerformClick();
                Assert.Equal("Bon etat", list.Grid.Rows[0].Cells["CommentClear"].Value); // the RTF comment's plain text, kept on save
                // Edit reopens the focused row, the saved piano, in a new window.
                list.BtnEdit.PerformClick();
                view = Assert.IsType<PianoEditView>(LastWindow());
                Application.DoEvents();
                // The tunes grid lists Tune objects and shows only the visit date and the
                // plain-text comment, in that order.
                var tunes = Find<GridWithBar>(view, "gridWithBar").View;
                Assert.IsType<Tune>(tunes.GetRow(0));
                Assert.Equal(new[] { "Date de la visite", "Commentaire sans RTF" }, tunes.Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).Select(c => c.Caption));
                var history = Find<GridWithBar>(view, "documentsGrid").View;
                Assert.Equal("FA1", history.GetRowCellDisplayText(0, "DocumentCode"));
                // The open-document action acts on the focused history row, so row 0 is focused
                // first.
                history.FocusedRowHandle = 0;
                view.ExecuteAction("Ouvrir le document");
                Assert.Equal("FA1", ((SalesDocument)Assert.IsType<GenericEditView>(LastWindow()).Entity).Code);
            }
        }

        [Fact]
        public void Menu_DataPianos_OpensThePianosListWindow()
        {
            using (var main = TestHost.Start())
            {
                main.Show();
                main.FindMenu("mnuDataPianos").PerformClick();
                var doc = FrameworkServices.DocumentManagerService.Documents.Last();
                var view = Assert.IsType<Rennovel.Gescom.RenriBex.Views.List.PianoListView>(((ViewDocument)doc).View);
                // The pianos list exposes exactly these three actions on its action bar, in this
                // order.
                Assert.Equal(new[] { "Ajouter un accord", "Transférer le piano", "Afficher le client" }, view.ActionBarItems.Select(a => a.Action.Text));
                Assert.IsType<PianoListReadOnlyViewModel>(doc.Content);
                // The ERP's own partners menu still opens its generic list after the extension has
                // added its menus.
                main.FindMenu("mnuErpPartners").PerformClick();
                Assert.IsType<Rennovel.Framework.View.GenericListView<Partner>>(((ViewDocument)FrameworkServices.DocumentManagerService.Documents.Last()).View);
                // Iterates over a copy, as closing a document may remove it from Documents.
                foreach (var d in FrameworkServices.DocumentManagerService.Documents.ToList()) d.Close();
            }
        }
    }
}
