/*
 * These tests drive the tuner, tune, piano location and piano transfer features through view
 * models from ViewModelFactory and documents opened by the framework's document manager, each on a
 * fresh in-memory store. Start resets the store, then replaces the message, validation and both
 * document manager services with recorders or managers that build no windows, so a test can read
 * what an action opened through LastDocument. Data seeds one customer, one supplier and one piano
 * and returns their keys, and Single reads an object back in a new unit of work to check what was
 * committed. The screen tests put in a manager that builds real views and drive WinForms controls,
 * calling protected handlers by reflection where no user event occurs. These services are static
 * and shared, and the assembly attribute turns off parallel test runs, so tests run one at a time.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Mvvm;
using DevExpress.Xpo;
using Rennovel.Framework.Business;
using Rennovel.Framework.Business.Command;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Interfaces.Enums;
using Rennovel.Framework.Models.Entities;
using Rennovel.Gescom.RenriBex.Models;
using Rennovel.Gescom.RenriBex.Models.NewEntities;
using Rennovel.Gescom.RenriBex.ViewModels.Actions;
using Rennovel.Gescom.RenriBex.ViewModels.Collections;
using Rennovel.Gescom.RenriBex.ViewModels.Singles;
using Xunit;

namespace Rennovel.Gescom.RenriBex.Tests
{
    /// <summary>Issue 4: tuners, tunes, piano locations and the piano transfer, through their view models as the ERP's document manager makes them.</summary>
    public class TunerTests
    {
        /// <summary>
        /// Records every text shown through either service, and answers Yes to every question, so
        /// any confirmation step proceeds.
        /// </summary>
        private class Messages : IMessageBoxService, IValidationService
        {
            public readonly List<string> Shown = new List<string>();
            public MessageResult ShowMessage(string text, string caption, MessageButton button, MessageIcon icon, MessageResult def) { Shown.Add(text); return MessageResult.Yes; }
            public void ShowAndLog(string message) => Shown.Add(message);
        }

        /// <summary>
        /// The main view is disposed at once: only the fresh data layer and the extension start are
        /// kept.
        /// </summary>
        private static Messages Start()
        {
            TestHost.Start().Dispose();
            var messages = new Messages();
            FrameworkServices.MessageBoxService = messages;
            FrameworkServices.ValidationService = messages;
            // Both managers add documents with their view models as Content but without windows;
            // modal documents, such as the transfer picker, go to the second one, which is where
            // the transfer test looks.
            FrameworkServices.DocumentManagerService = new DocumentManagerService { CreateViews = false };
            FrameworkServices.ModalDocumentManagerService = new DocumentManagerService { CreateViews = false };
            return messages;
        }

        /// <summary>
        /// Takes the most recent document of the given service, or of the current main service when
        /// none is given; Enumerable.Last throws if no document was opened, which fails the test at
        /// that point.
        /// </summary>
        private static IDocument LastDocument(IDocumentManagerService service = null) => (service ?? FrameworkServices.DocumentManagerService).Documents.Last();

        /// <summary>A customer C1 (and a supplier S1) with a piano P1; returns the keys.</summary>
        private static (int customer, int supplier, int piano) Data()
        {
            // The commit assigns the Oids, and only keys leave the unit of work, so each test
            // reads the objects in its own sessions; the piano belongs to the customer, not to the
            // supplier.
            using (var uow = new PUnitOfWork())
            {
                var customer = new Partner(uow) { Code = "C1", Name = "Client", Type = EPartnerType.Customer };
                var supplier = new Partner(uow) { Code = "S1", Name = "Fournisseur", Type = EPartnerType.Supplier };
                var piano = new Piano(uow) { Code = "P1", Model = "U3", Partner = customer };
                uow.CommitChanges();
                return (customer.Oid, supplier.Oid, piano.Oid);
            }
        }

        /// <summary>
        /// Fetches by key in a new unit of work, so the result shows what was committed, not the
        /// copy held by an open view model.
        /// </summary>
        private static T Single<T>(int oid) where T : PXPBaseObject => new PUnitOfWork().GetObjectByKey<T>(oid);
        /// <summary>
        /// Finds the contextual action by its displayed text; Single throws if no action or more
        /// than one has that text, so a renamed action fails here.
        /// </summary>
        private static void Run(BaseViewModel vm, string action) => vm.ContextualActions.OfType<ActionBase>().Single(a => a.Text == action).Execute();

        [Fact]
        public void Tuners_ListShowsThem_NewIsActive_AndAddingATuneFromTheTunerFillsIt()
        {
            Start();
            // Expected columns of the tuner list, in display order.
            Assert.Equal("LastName,FirstName,Mail,PhoneNumber,IsActive", string.Join(",", Rennovel.Framework.View.ListColumns.Of(typeof(Tuner)).Select(c => c.Name)));
            // A null key opens a new tuner: the title stays the new-entity one until the save,
            // after which it carries the last name.
            var tuner = ViewModelFactory.CreateSingle<TunerViewModel>(typeof(Tuner), null);
            Assert.Equal("Nouvel accordeur", tuner.Title);
            Assert.True(tuner.Entity.IsActive);
            tuner.Entity.LastName = "Dupont";
            Assert.True(tuner.Save());
            Assert.Equal("Accordeur - Dupont", tuner.Title);
            Assert.Equal("Dupont", ViewModelFactory.CreateInstance<TunerListReadOnlyViewModel>().Entities.Single().LastName);

            // Relies on the save above: the new tune document is filled with the tuner's primary
            // key.
            tuner.AddTune();
            var tune = Assert.IsType<TuneViewModel>(LastDocument().Content);
            Assert.Equal(tuner.PrimaryKey, tune.Entity.TunerOid);
        }

        [Fact]
        public void Tunes_OpenedFromThePianosList_SavedShowInThePianoAndTunerTabs()
        {
            Start();
            var d = Data();
            var pianos = ViewModelFactory.CreateInstance<PianoListReadOnlyViewModel>();
            // The action works on the list's focused and selected piano, so both are set to the
            // one seeded piano.
            pianos.FocusedEntity = pianos.Entities.Single();
            pianos.Selection = new[] { pianos.FocusedEntity };
            Run(pianos, "Ajouter un accord");
            var tune = Assert.IsType<TuneViewModel>(LastDocument().Content);
            Assert.Equal("Nouvel accord", tune.Title);
            Assert.Equal(d.piano, tune.Entity.PianoOid);

            // The tuner opened from the tune is saved, and its new key shows up in the still-open
            // tune.
            tune.AddNewTuner();
            var tuner = Assert.IsType<TunerViewModel>(LastDocument().Content);
            tuner.Entity.LastName = "Martin";
            Assert.True(tuner.Save());
            Assert.Equal(tuner.PrimaryKey, tune.Entity.TunerOid);
            tune.Entity.DateVisit = new System.DateTime(2024, 3, 1);
            Assert.True(tune.Save());

            Assert.Equal("DateVisit,CommentClear", string.Join(",", Rennovel.Framework.View.ListColumns.Of(typeof(Tune)).Select(c => c.Name)));
            Assert.Single(ViewModelFactory.CreateInstance<TuneListReadOnlyViewModel>().Entities);
            // The saved tune is read back through new view models, once in the piano's tune tab
            // and once in the tuner's.
            Assert.Equal(tune.PrimaryKey, ViewModelFactory.CreateSingle<PianoViewModel>(typeof(Piano), d.piano).TuneDetails.Entities.Single().Oid);
            Assert.Equal(tune.PrimaryKey, ViewModelFactory.CreateSingle<TunerViewModel>(typeof(Tuner), tuner.PrimaryKey).TuneDetails.Entities.Single().Oid);

            // Opens the tune's piano as its own document.
            tune.EditPiano();
            Assert.Equal(d.piano, ((PianoViewModel)LastDocument().Content).PrimaryKey);
        }

        [Fact]
        public void RequiredFields_TunerLastName_TunePianoAndTuner()
        {
            var messages = Start();
            var tuner = ViewModelFactory.CreateSingle<TunerViewModel>(typeof(Tuner), null);
            // A tuner without a last name is refused with exactly one error.
            Assert.False(tuner.Save());
            Assert.Single(tuner.ValidationErrors);

            var tune = ViewModelFactory.CreateSingle<TuneViewModel>(typeof(Tune), null);
            Assert.False(tune.Save());
            // A tune without tuner and piano gets two errors; they are sorted so the check does
            // not depend on their order.
            Assert.Equal(new[] { "Veulliez sélectionner un accordeur", "Veulliez sélectionner un piano" }, tune.ValidationErrors.OrderBy(e => e));
            // The errors also reach the recorded messages, and nothing was written to the store.
            Assert.Contains(messages.Shown, m => m.Contains("Veulliez sélectionner un piano"));
            using (var uow = new PUnitOfWork()) Assert.Empty(new XPCollection<Tune>(uow));
        }

        [Fact]
        public void Locations_OpenedFromAPiano_TakeItsCustomer_AndThePianoScreenOffersThem()
        {
            Start();
            var d = Data();
            // A location added from a piano takes the piano's customer, and the partner is locked.
            var piano = ViewModelFactory.CreateSingle<PianoViewModel>(typeof(Piano), d.piano);
            piano.AddNewLocation();
            var location = Assert.IsType<PianoLocationViewModel>(LastDocument().Content);
            Assert.Equal("Nouvel Emplacement Piano", location.Title);
            Assert.Equal(d.customer, location.Entity.PartnerOid);
            Assert.True(location.LockPartner);
            // an entity's Entity set through the extension interface: each is its own
            ((Rennovel.Framework.API.Entities.IEntityExtension)piano.Entity).Entity = piano.Entity;
            ((Rennovel.Framework.API.Entities.IEntityExtension)location.Entity).Entity = location.Entity;
            Assert.Same(location.Entity, location.Entity.Entity);

            XPView customers = null;
            location.CustomersGenerated += (s, e) => customers = e.XpView;
            // The generate call raises CustomersGenerated with the view it built, which the
            // handler above captures; only the customer is listed, not the supplier.
            location.GenerateCustomers(null, null);
            Assert.Equal(new[] { "C1" }, customers.Cast<ViewRecord>().Select(r => r["Code"]));

            location.Entity.Code = "SALON"; location.Entity.Label = "Salon";
            // Saving the location also writes its key into the piano that opened it.
            Assert.True(location.Save());
            Assert.Equal("Emplacement Piano - SALON", location.Title);
            Assert.Equal(location.PrimaryKey, piano.Entity.LocationOid);
            Assert.Equal("Code,Label", string.Join(",", Rennovel.Framework.View.ListColumns.Of(typeof(PianoLocation)).Select(c => c.Name)));
            Assert.Equal("SALON", ViewModelFactory.CreateInstance<PianoLocationListReadOnlyViewModel>().Entities.Single().Code);

            XPView locations = null;
            piano.LocationsGenerated += (s, e) => locations = e.XpView;
            // The piano's location lookup now lists the saved location.
            piano.GenerateLocations(null, null);
            Assert.Equal(new[] { "SALON" }, locations.Cast<ViewRecord>().Select(r => r["Code"]));
        }

        [Fact]
        public void Locations_NeedACodeNoOtherLocationHas()
        {
            Start();
            var d = Data();
            var first = ViewModelFactory.CreateSingle<PianoLocationViewModel>(typeof(PianoLocation), null);
            // A location opened on its own has no partner lock, and saving without a customer
            // gives the customer error.
            Assert.False(first.LockPartner);
            Assert.False(first.Save());
            Assert.Contains("Veulliez sélectionner un client !", first.ValidationErrors);
            first.Entity.Code = "L1"; first.Entity.PartnerOid = d.customer;
            Assert.True(first.Save());

            var second = ViewModelFactory.CreateSingle<PianoLocationViewModel>(typeof(PianoLocation), null);
            second.Entity.Code = "L1"; second.Entity.PartnerOid = d.customer;
            // A second location with the same code is refused; once the code is changed both save,
            // and saving the first again is not counted as a duplicate of itself.
            Assert.False(second.Save());
            Assert.Contains("Le code L1 existe déjà", second.ValidationErrors);
            second.Entity.Code = "L2";
            Assert.True(second.Save());
            Assert.True(first.Save());
        }

        [Fact]
        public void Transfer_FromThePianosList_ValidateMovesThePiano()
        {
            Start();
            var d = Data();
            int other;
            // A second partner of the combined customer and supplier type, used as the transfer
            // target.
            using (var uow = new PUnitOfWork()) { var p = new Partner(uow) { Code = "C2", Type = EPartnerType.ClientFournisseur }; uow.CommitChanges(); other = p.Oid; }
            var pianos = ViewModelFactory.CreateInstance<PianoListReadOnlyViewModel>();
            pianos.FocusedEntity = pianos.Entities.Single();
            pianos.Selection = new[] { pianos.FocusedEntity };
            // The transfer opens a modal document titled with the piano's code, and the picker
            // starts on the current owner.
            Run(pianos, "Transférer le piano");
            var doc = LastDocument(FrameworkServices.ModalDocumentManagerService);
            var picker = Assert.IsType<CustomerPickerPianoViewModel>(doc.Content);
            Assert.Equal("Transfert du piano P1", doc.Title);
            Assert.Equal(d.customer, picker.CustomerOid);

            XPView customers = null;
            picker.CustomersGenerated += (s, e) => customers = e.XpView;
            picker.GenerateCustomers(null, null);
            // The list holds both customer-capable partners, sorted for the comparison; the
            // supplier is absent.
            Assert.Equal(new[] { "C1", "C2" }, customers.Cast<ViewRecord>().Select(r => (string)r["Code"]).OrderBy(c => c));

            // Validate stores the chosen partner and closes the document; the change is checked by
            // a fresh read.
            picker.CustomerOid = other;
            picker.Validate();
            Assert.True(((ViewDocument)doc).IsClosed);
            Assert.Equal(other, Single<Piano>(d.piano).PartnerOid);
            // The list only shows the new owner after RefreshData.
            pianos.RefreshData();
            Assert.Equal(other, pianos.Entities.Single().PartnerOid);
        }

        [Fact]
        public void Transfer_CancelClosesWithNoChange()
        {
            Start();
            var d = Data();
            // A manager with default settings builds the view; the document is made by view name
            // with the piano as its parameter.
            var doc = new DocumentManagerService().CreateDocument("CustomerPickerPiano", Single<Piano>(d.piano), null);
            Assert.IsType<Rennovel.Gescom.RenriBex.Views.CustomerPickerPiano>(((ViewDocument)doc).View);
            var picker = (CustomerPickerPianoViewModel)doc.Content;
            // A partner is chosen, then Close: the document closes and the piano keeps its
            // customer.
            picker.CustomerOid = d.supplier;
            picker.Close();
            Assert.True(((ViewDocument)doc).IsClosed);
            Assert.Equal(d.customer, Single<Piano>(d.piano).PartnerOid);
        }

        [Fact]
        public void Screens_TunerTuneAndLocationWindowsShowTheirEntity()
        {
            Start();
            var d = Data();
            // From here the manager builds real windows.
            var service = new DocumentManagerService();
            FrameworkServices.DocumentManagerService = service;
            var errors = new List<string>();
            // Exceptions raised in WinForms event handlers go to ThreadException and are
            // collected, and the list must be empty at the end, after the handler is removed.
            System.Threading.ThreadExceptionEventHandler onError = (s, e) => errors.Add(e.Exception.ToString());
            System.Windows.Forms.Application.ThreadException += onError;
            var tunerDoc = service.ShowNewEntityDocument<Tuner>(null);
            var tunerView = Assert.IsType<Rennovel.Gescom.RenriBex.Views.Edit.TunerEditView>(((ViewDocument)tunerDoc).View);
            var tuner = (TunerViewModel)tunerDoc.Content;
            Assert.Equal("Nouvel accordeur", tunerView.Text);
            tuner.Entity.LastName = "Dupont";
            // Saving through the view updates the window caption.
            Assert.True(tunerView.Save());
            Assert.Equal("Accordeur - Dupont", tunerView.Text);

            tuner.AddTune();
            var tuneView = Assert.IsType<Rennovel.Gescom.RenriBex.Views.Edit.TuneEditView>(((ViewDocument)LastDocument()).View);
            var tune = (TuneViewModel)LastDocument().Content;
            Assert.Equal(tuner.PrimaryKey, tune.Entity.TunerOid);
            tune.Entity.PianoOid = d.piano;
            // Searches the nested controls; Single demands exactly one control by that name.
            var visit = (DevExpress.XtraEditors.DateEdit)tuneView.Controls.Find("dateVisit", true).Single();
            visit.Value = new System.DateTime(2024, 3, 1, 14, 30, 0);   // the visit time can be typed: shown with the date ("g")
            Assert.Equal(new System.DateTime(2024, 3, 1, 14, 30, 0).ToString("g"), visit.Text);
            Assert.True(tuneView.Save());
            // The tuner's tab lists the tune saved in another document only after Refresh.
            tuner.Refresh();
            Assert.Single(tuner.TuneDetails.Entities);

            var piano = ViewModelFactory.CreateSingle<PianoViewModel>(typeof(Piano), d.piano);
            piano.AddNewLocation();
            var locationView = Assert.IsType<Rennovel.Gescom.RenriBex.Views.Edit.PianoLocationEditView>(((ViewDocument)LastDocument()).View);
            // The customer lookup is disabled because the location came from a piano.
            Assert.False(locationView.Controls.Find("lookupCustomer", true).Single().Enabled);
            var preload = new Rennovel.Framework.View.AppPerfPreLoad();   // views built through their preload constructor fill the customer lookup too
            foreach (var preloaded in new System.Windows.Forms.Form[] { new Rennovel.Gescom.RenriBex.Views.Edit.PianoLocationEditView(preload), new Rennovel.Gescom.RenriBex.Views.CustomerPickerPiano(preload) })
            {
                // Each form is shown before its lookup's data source is read, and closed
                // afterwards.
                preloaded.Show();
                var customers = (XPView)((Rennovel.Framework.Controls.LookUpField)preloaded.Controls.Find("lookupCustomer", true).Single()).Properties.DataSource;
                Assert.Equal(new[] { "C1" }, customers.Cast<ViewRecord>().Select(r => r["Code"]));
                preloaded.Close();
            }
            // Closes every window so none carries over into later tests that share the static
            // services.
            foreach (var doc in service.Documents.ToList()) doc.Close();
            System.Windows.Forms.Application.ThreadException -= onError;
            Assert.Equal("", string.Join("\n", errors));
        }

        [Fact]
        public void Screens_TuneLookupShowsATunerSavedFromItsAddButton_TunerTabEditsTheFocusedTune()
        {
            Start();
            var d = Data();
            var service = new DocumentManagerService();
            FrameworkServices.DocumentManagerService = service;
            var tuner = (TunerViewModel)service.ShowNewEntityDocument<Tuner>(null).Content;
            tuner.Entity.LastName = "Dupont";
            Assert.True(tuner.Save());
            tuner.AddTune();
            var tuneView = (Rennovel.Gescom.RenriBex.Views.Edit.TuneEditView)((ViewDocument)LastDocument()).View;
            var lookup = (Rennovel.Framework.Controls.LookUpField)tuneView.Controls.Find("lookUpFieldTuner", true).Single();
            // "+" before any drop-down: pressing it binds the popup's buttons, the click opens a new tuner.
            typeof(System.Windows.Forms.Control).GetMethod("OnMouseDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(lookup.BtnAdd, new object[] { new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, 0, 0, 0) });
            // The click opens a new tuner document, which becomes the last document.
            lookup.BtnAdd.PerformClick();
            var newTunerView = (Rennovel.Gescom.RenriBex.Views.Edit.TunerEditView)((ViewDocument)LastDocument()).View;
            ((TunerViewModel)LastDocument().Content).Entity.LastName = "Martin";
            Assert.True(newTunerView.Save());
            // Once saved, the new tuner is shown in the tune's lookup.
            Assert.Equal("Martin", lookup.Text);
            // The tune document is found by its content type, since the newest document is the
            // tuner.
            var tune = (TuneViewModel)((ViewDocument)service.Documents.First(x => x.Content is TuneViewModel)).Content;
            tune.Entity.PianoOid = d.piano;
            Assert.True(tuneView.Save());

            // Opens the saved tune's tuner by key.
            var martinView = (Rennovel.Gescom.RenriBex.Views.Edit.TunerEditView)((ViewDocument)service.ShowExistingEntityDocument<Tuner, int>(null, tune.Entity.TunerOid)).View;
            var grid = (Rennovel.Framework.Controls.UserControls.Grid.GridWithBar)martinView.Controls.Find("gridWithBar", true).Single();
            // Focus is moved off and back to row 0 so a focus change is raised even if row 0 was
            // already focused; only then is Edit enabled.
            grid.View.FocusedRowHandle = -1;
            grid.View.FocusedRowHandle = 0;
            Assert.True(grid.ToolBar.BtnEdit.Enabled);
            grid.ToolBar.BtnEdit.PerformClick();
            Assert.Equal(tune.PrimaryKey, ((TuneViewModel)LastDocument().Content).PrimaryKey);
            grid.ToolBar.BtnAdd.PerformClick(); // a tune saved from the tab's Nouveau is listed once the tuner screen is active again
            ((TuneViewModel)LastDocument().Content).Entity.PianoOid = d.piano;
            Assert.True(((Rennovel.Gescom.RenriBex.Views.Edit.TuneEditView)((ViewDocument)LastDocument()).View).Save());
            // No real activation happens here, so the form's protected OnActivated is called by
            // reflection; it reloads the tab, which then has both tunes.
            typeof(System.Windows.Forms.Form).GetMethod("OnActivated", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(martinView, new object[] { System.EventArgs.Empty });
            Assert.Equal(2, grid.View.RowCount);
            foreach (var doc in service.Documents.ToList()) doc.Close();
        }

        [Fact]
        public void Menu_DataTunersTunesLocations_OpenTheirListWindows()
        {
            // Uses the full main window, with its menus, instead of Start, and keeps it until the
            // end of the block.
            using (var main = TestHost.Start())
            {
                // A tuner with all four list fields filled, so the duplicate can be compared field
                // by field.
                using (var uow = new PUnitOfWork()) { new Tuner(uow) { FirstName = "Jean", LastName = "Dupont", Mail = "j@d.fr", PhoneNumber = "0102" }; uow.CommitChanges(); }
                main.Show();
                main.FindMenu("mnuDataTuners").PerformClick();
                var list = Assert.IsType<Rennovel.Gescom.RenriBex.Views.List.TunerListView>(((ViewDocument)LastDocument()).View);
                Assert.IsType<TunerListReadOnlyViewModel>(LastDocument().Content);
                list.Grid.CurrentCell = list.Grid.Rows[0].Cells[0]; // Dupliquer: once a row is selected, a copy through the tuner's clone
                list.BtnDuplicate.PerformClick();
                var copy = Assert.IsType<TunerViewModel>(LastDocument().Content).Entity;
                // The copy carries the four fields but has a non-positive Oid, so it is not saved
                // yet.
                Assert.Equal(("Jean", "Dupont", "j@d.fr", "0102", true), (copy.FirstName, copy.LastName, copy.Mail, copy.PhoneNumber, copy.Oid <= 0));
                // Each remaining data menu opens its own list window.
                main.FindMenu("mnuDataTunes").PerformClick();
                Assert.IsType<Rennovel.Gescom.RenriBex.Views.List.TuneListView>(((ViewDocument)LastDocument()).View);
                main.FindMenu("mnuDataPianoLocations").PerformClick();
                Assert.IsType<Rennovel.Gescom.RenriBex.Views.List.PianoLocationListView>(((ViewDocument)LastDocument()).View);
                // Closes every opened document before the main window is disposed.
                foreach (var d in FrameworkServices.DocumentManagerService.Documents.ToList()) d.Close();
            }
        }
    }
}
