/*
 * Runs xUnit tests on the extension's additions to the ERP. These cover the rope fields on items,
 * the Cordes tab on the item screen, the pianos tab and tune action on the partner screen, the
 * leasing partner actions and delete refusals for banks and partners, and the extension's company
 * parameters. Every test starts the host through TestHost, most of them through Start, whose
 * Messages recorder gives back the texts shown. Data is committed in short PUnitOfWork sessions
 * before a screen or view model loads it. Screen tests set
 * FrameworkServices.DocumentManagerService and close their views in finally blocks.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Mvvm;
using DevExpress.Xpo;
using Rennovel.Framework.Business;
using Rennovel.Framework.Business.Command;
using Rennovel.Framework.Business.Controllers;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Interfaces.Enums;
using Rennovel.Framework.Models.Entities;
using Rennovel.Gescom.RenriBex.Models.Extensions;
using Rennovel.Gescom.RenriBex.Models.NewEntities;
using Xunit;

namespace Rennovel.Gescom.RenriBex.Tests
{
    /// <summary>Issue 6: the extension's additions to the ERP's item, partner, bank and parameter screens.</summary>
    public class ExtensionTests
    {
        /// <summary>
        /// Starts the host with MessageResult.No as the answer to questions the code asks. The
        /// returned Messages keeps each text shown in Shown. Tests that need a Yes set its Answer
        /// afterwards.
        /// </summary>
        private static Messages Start() => TestHost.StartWithMessages(MessageResult.No);

        /// <summary>
        /// Builds an item through the view model factory with no key, so it is a new item. Its code
        /// is "C" plus the family code, and its family is found by that code. The rope extension of
        /// its single ItemViewModelExtension is handed back through rope. The default family makes
        /// the item a string, while "Acces" makes it an item of another family.
        /// </summary>
        private static ItemViewModel NewString(out ItemExtension rope, string family = "Cordes")
        {
            var vm = ViewModelFactory.CreateSingle<ItemViewModel>(typeof(Item), null);
            vm.Entity.Code = "C" + family;
            vm.Entity.Family = vm.UnitOfWork.FindObject<ItemFamily>(new BinaryOperator("Code", family));
            // Single fails the test if the item extension is missing or attached more than once.
            rope = (ItemExtension)vm.Extensions.OfType<ViewModels.Extensions.ItemViewModelExtension>().Single().EntityExtension;
            return vm;
        }

        [Fact]
        public void StringSave_StoresTheRopeValues_WhichComeBackWhenOpenedAgain()
        {
            Start();
            var vm = NewString(out ItemExtension rope);
            rope.RopeNote = "La3";
            rope.CopperEyelet = 40;
            rope.CopperLength = 600;
            rope.EyeletType = "Français";
            rope.EyeletDimension = 30;
            // The string saves once its note is set and its French eyelet dimension, 30, lies
            // within 20 to 65.
            Assert.True(vm.Save());

            // A second view model opened by the saved item's Oid, so the values checked next are
            // read through it and not through the objects edited above.
            var again = ViewModelFactory.CreateSingle<ItemViewModel>(typeof(Item), vm.Entity.Oid);
            var stored = (ItemExtension)again.Extensions.OfType<ViewModels.Extensions.ItemViewModelExtension>().Single().EntityExtension;
            // TotalLength is never set above: 640 is CopperLength 600 plus CopperEyelet 40.
            Assert.Equal(("La3", 40, 600, 640, "Français", 30m), (stored.RopeNote, stored.CopperEyelet, stored.CopperLength, stored.TotalLength, stored.EyeletType, stored.EyeletDimension));
            var copy = (Item)again.Entity.Duplicate(new PUnitOfWork()); // the ERP's duplicate (second-hand items): the extension's Clone
            // The copy is typed as Item, so its rope values are read by member name through
            // XpoTool; the copy keeps the Cordes family as well.
            Assert.Equal(("La3", 640, "Cordes"), ((string)XpoTool.Instance.GetMemberValue(copy, "RopeNote"), (int)XpoTool.Instance.GetMemberValue(copy, "TotalLength"), copy.Family.Code));
        }

        /// <summary>What a user does in an editor: types the value, then leaves it (its bindings write on validation).</summary>
        private static void Enter(DevExpress.XtraEditors.BaseEdit editor, object value)
        {
            // Setting EditValue alone leaves the entity untouched; writing each binding then
            // pushes the value, as leaving the editor would, so the extension's reactions run at
            // once.
            editor.EditValue = value;
            foreach (System.Windows.Forms.Binding b in ((System.Windows.Forms.Control)editor).DataBindings) b.WriteValue();
        }

        /// <summary>
        /// Searches the whole control tree under root; Single fails when the name is missing or
        /// appears twice.
        /// </summary>
        private static T Find<T>(System.Windows.Forms.Control root, string name) where T : System.Windows.Forms.Control => (T)root.Controls.Find(name, true).Single();

        [Fact]
        public void ItemScreen_ShowsTheStringsTab_ForTheStringFamily_WithANewStringsDefaults()
        {
            var messages = Start();
            // A real DocumentManagerService builds the ItemEditView with its tabs; with no key
            // passed, the screen edits a new item.
            FrameworkServices.DocumentManagerService = new DocumentManagerService();
            var doc = (ViewDocument)FrameworkServices.DocumentManagerService.CreateDocument("ItemEditView", null, null, null);
            var view = (Rennovel.Framework.View.GenericEditView)doc.View;
            doc.Show();
            try
            {
                var tab = view.Tabs.TabPages["tabRope"];
                // The Cordes tab comes first, before the ERP's Détail tab, and stays hidden while
                // the item is not of the Cordes family.
                Assert.Equal(new[] { "Cordes", "Détail" }, view.Tabs.TabPages.Take(2).Select(p => p.Text));
                Assert.False(tab.PageVisible);
                var item = (Item)view.Entity;
                // Setting the family on the entity is enough to show the tab, without saving, and
                // the selected tab stays Détail.
                item.Family = item.Session.FindObject<ItemFamily>(new BinaryOperator("Code", "Cordes"));
                Assert.True(tab.PageVisible);
                Assert.Equal("Détail", view.Tabs.SelectedTabPage.Text);
                view.Tabs.SelectedTabPage = tab;   // the user opens the Cordes tab

                var rope = (ItemExtension)((ViewModels.Extensions.ItemViewModelExtension)((ItemViewModel)view.ViewModel).Extensions.Single()).EntityExtension;
                // A new string's defaults: copper length 470 plus eyelet 30 gives the total 500.
                Assert.Equal((0.6m, 30, 470, 500, 0.5m), (rope.CopperDiameter, rope.CopperEyelet, rope.CopperLength, rope.TotalLength, rope.Core));
                // The spin editor holds the same value as a decimal, 470m.
                Assert.Equal(470m, Find<Rennovel.Framework.Controls.PSpinEdit>(tab, "spinCopperLength").EditValue); // shown too
                var eyelet = Find<Rennovel.Framework.Controls.PLookUpEdit>(tab, "lookUpEyeletType");
                var dimension = Find<Rennovel.Framework.Controls.PSpinEdit>(tab, "spinDimension");
                // A German eyelet disables the dimension editor and a French one enables it again;
                // the French choice sets the dimension to 20 on the entity and in the editor.
                Enter(eyelet, "Allemand");
                Assert.False(dimension.Enabled);
                Enter(eyelet, "Français");
                Assert.True(dimension.Enabled);
                Assert.True(20m == rope.EyeletDimension, rope.EyeletType + " " + rope.EyeletDimension + " " + dimension.EditValue);
                Assert.Equal(20m, dimension.EditValue);
                // The measurement situation combo lists exactly these two items, in this order.
                Assert.Equal("Tendue, Non tendue", string.Join(", ", Find<Rennovel.Framework.Controls.PImageComboBoxEdit>(tab, "comboBoxMeasurementSituation").Items.Cast<object>()));
                // 480 entered as copper length plus the 30 eyelet makes the shown total 510, so
                // the total editor follows a change made through the copper editor.
                Enter(Find<Rennovel.Framework.Controls.PSpinEdit>(tab, "spinCopperLength"), 480m);
                Assert.Equal(510m, Find<Rennovel.Framework.Controls.PSpinEdit>(tab, "spinTotalLength").EditValue);
                Enter(Find<Rennovel.Framework.Controls.PTextEdit>(tab, "txtRopeNote"), "Mi");
                // An item code is given before saving; the assert's text joins every shown message
                // so a refused save explains itself.
                item.Code = "CORDE-MI";
                Assert.True(view.Save(), string.Join(" / ", messages.Shown));
                Assert.Equal(("Français", 510, "Mi"), (rope.EyeletType, rope.TotalLength, rope.RopeNote));
                Enter(dimension, 80m);   // the unchanged eyelet type is not written back on Save
                // 80 mm lies outside the French range, so the save is refused and the last message
                // names the range; 35 then saves and is stored on the extension.
                Assert.False(view.Save());
                Assert.Contains("entre 20 et 65 mm", messages.Shown.Last());
                Enter(dimension, 35m);
                Assert.True(view.Save() && rope.EyeletDimension == 35m);

                // Moving the item to the Acces family hides the Cordes tab again.
                item.Family = item.Session.FindObject<ItemFamily>(new BinaryOperator("Code", "Acces"));
                Assert.False(tab.PageVisible);
            }
            finally { view.Close(); }
        }

        /// <summary>Records the documents opened.</summary>
        private class OpenedDocuments : IDocumentManagerService
        {
            /// <summary>
            /// Each requested document type with its parameter, in request order.
            /// </summary>
            public readonly List<(string Type, object Parameter)> Opened = new List<(string, object)>();
            public IDocument ActiveDocument { get; set; }
            public IEnumerable<IDocument> Documents => Enumerable.Empty<IDocument>();
            /// <summary>
            /// Records the request and returns an inert document instead of opening a screen, so
            /// the actions can be checked without building views.
            /// </summary>
            public IDocument CreateDocument(string documentType, object viewModel, object parameter, object parentViewModel)
            {
                Opened.Add((documentType, parameter));
                return new ViewDocumentStub();
            }
            /// <summary>
            /// Show, Hide and Close do nothing and Content is null, so no view is ever made.
            /// </summary>
            private class ViewDocumentStub : IDocument
            {
                public object Id { get; set; }
                public object Title { get; set; } = "";
                public object Content => null;
                public bool DestroyOnClose { get; set; }
                public void Show() { }
                public void Hide() { }
                public void Close(bool force = true) { }
            }
        }

        [Fact]
        public void PartnerScreen_ListsThePartnersPianos_AddsATuneToTheFocusedOne_NewPianoOnceSaved()
        {
            Start();
            var manager = new DocumentManagerService();
            FrameworkServices.DocumentManagerService = manager;
            // CLI1 owns PIA1 and PIA4 while PIA2 belongs to CLI2, so the partner screen must list
            // two pianos; Pleyel is the only tuner, picked later for the tune.
            int partnerOid;
            using (var uow = new PUnitOfWork())
            {
                var partner = new Partner(uow) { Code = "CLI1" };
                new Models.Piano(uow) { Code = "PIA1", Partner = partner, Model = "U3" };
                new Models.Piano(uow) { Code = "PIA2", Partner = new Partner(uow) { Code = "CLI2" }, Model = "C3" };
                new Models.Piano(uow) { Code = "PIA4", Partner = partner, Model = "C3" };
                new Models.Tuner(uow) { LastName = "Pleyel" };
                uow.CommitChanges();
                partnerOid = partner.Oid;
            }
            var doc = (ViewDocument)manager.CreateEntityDocument("PartnerEditView", typeof(Partner), partnerOid, null, null, null);
            var view = (Rennovel.Framework.View.GenericEditView)doc.View;
            doc.Show();
            try
            {
                // The Pianos tab comes first, before the ERP's Coordonnées tab, and is selected so
                // its grid is built.
                Assert.Equal(new[] { "Pianos", "Coordonnées" }, view.Tabs.TabPages.Take(2).Select(p => p.Text));
                view.Tabs.SelectedTabPage = view.Tabs.TabPages[0];
                var grid = (Rennovel.Framework.Controls.UserControls.Grid.GridWithBar)view.Controls.Find("gridWithBarPiano", true).Single();
                // Two rows, only this partner's pianos, with PIA1 in the first row; the add button
                // is enabled for a stored partner.
                Assert.Equal(2, grid.View.RowCount);
                Assert.Equal("PIA1", grid.View.GetRowCellValue(0, "Code"));
                Assert.True(grid.ToolBar.BtnAdd.Enabled);

                // Focusing and selecting row 0, then updating the actions, makes PIA1 the piano
                // for Ajouter un accord; the recorder is set first, so the tune screen is recorded
                // and not opened.
                grid.View.FocusedRowHandle = 0;
                grid.View.SelectRow(0);
                var documents = new OpenedDocuments();
                FrameworkServices.DocumentManagerService = documents;
                view.UpdateAllActions();
                view.ExecuteAction("Ajouter un accord");
                Assert.Equal("TuneEditView", documents.Opened.Single().Type);
                // The piano object itself is the document parameter.
                Assert.Equal("PIA1", ((Models.Piano)documents.Opened.Single().Parameter).Code);

                // The grid's add button asks for a PianoEditView with the partner CLI1 as
                // parameter.
                grid.ToolBar.BtnAdd.PerformClick();
                Assert.Equal(("PianoEditView", "CLI1"), (documents.Opened.Last().Type, ((Partner)documents.Opened.Last().Parameter).Code));
                // Activated again and again, then a tune saved through "Ajouter un accord": no loop between the grid's bindings.
                FrameworkServices.DocumentManagerService = manager;
                // OnActivated is protected on Form, so it is raised through reflection, four times
                // in a row here.
                var activate = typeof(System.Windows.Forms.Form).GetMethod("OnActivated", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                for (int i = 0; i < 4; i++) activate.Invoke(view, new object[] { System.EventArgs.Empty });
                // Row 1 holds PIA4, the piano the tune is saved for.
                grid.View.FocusedRowHandle = 1;
                grid.View.SelectRow(1);
                view.UpdateAllActions();
                view.ExecuteAction("Ajouter un accord");
                // The tune screen opened through the real manager is found by its view model. It
                // gets the only tuner and is saved and closed, which stores one tune for PIA4 and
                // hides the tune view.
                var tuneDoc = (ViewDocument)manager.Documents.Single(d => d.Content is ViewModels.Singles.TuneViewModel);
                ((ViewModels.Singles.TuneViewModel)tuneDoc.Content).Entity.TunerOid = new XPCollection<Models.Tuner>(new PUnitOfWork()).Single().Oid;
                ((Views.Edit.TuneEditView)tuneDoc.View).BtnSaveAndClose.PerformClick();
                Assert.Equal(("PIA4", false), (new XPCollection<Models.Tune>(new PUnitOfWork()).Single().Piano.Code, tuneDoc.View.Visible));

                // A piano saved for this partner elsewhere shows once the partner screen is active again.
                using (var uow = new PUnitOfWork())
                {
                    // PIA3 is committed in a separate session; a single activation of the partner
                    // screen then shows three rows.
                    new Models.Piano(uow) { Code = "PIA3", Partner = uow.GetObjectByKey<Partner>(partnerOid), Model = "B" };
                    uow.CommitChanges();
                }
                activate.Invoke(view, new object[] { System.EventArgs.Empty });
                Assert.Equal(3, grid.View.RowCount);
            }
            finally { view.Close(); }

            // A new partner: "Nouveau piano" once it is saved.
            FrameworkServices.DocumentManagerService = manager;
            // A partner screen with no key edits a new partner, and its add button stays disabled
            // until the partner is saved.
            var newDoc = (ViewDocument)manager.CreateDocument("PartnerEditView", null, null, null);
            var newView = (Rennovel.Framework.View.GenericEditView)newDoc.View;
            newDoc.Show();
            try
            {
                var add = ((Rennovel.Framework.Controls.UserControls.Grid.GridWithBar)newView.Controls.Find("gridWithBarPiano", true).Single()).ToolBar.BtnAdd;
                Assert.False(add.Enabled);
                ((Partner)newView.Entity).Code = "CLI9";
                // Saving the partner with code CLI9 enables the add button.
                Assert.True(newView.Save());
                Assert.True(add.Enabled);
                // Its first piano, shown by "Actualiser" and focused, enables "Ajouter un accord".
                using (var uow = new PUnitOfWork()) { new Models.Piano(uow) { Code = "PIA9", Partner = uow.GetObjectByKey<Partner>(newView.Entity.Oid), Model = "B" }; uow.CommitChanges(); }
                // Refresh reloads the grid so PIA9, committed elsewhere, appears; focusing and
                // selecting it enables the tune action's bar item.
                var grid = (Rennovel.Framework.Controls.UserControls.Grid.GridWithBar)newView.Controls.Find("gridWithBarPiano", true).Single();
                grid.ToolBar.BtnRefresh.PerformClick();
                grid.View.FocusedRowHandle = 0;
                grid.View.SelectRow(0);
                Assert.True(newView.ActionBarItems.Single(a => a.Action.Text == "Ajouter un accord").BarItem.Enabled);
            }
            finally { newView.Close(); }
        }

        [Fact]
        public void StringSave_IsRefusedWithoutNote_OrWithAFrenchEyeletOutside20To65()
        {
            var messages = Start();
            var vm = NewString(out ItemExtension rope);
            // A new string with no note is refused, and the note message is the last one shown.
            Assert.False(vm.Save());
            Assert.Equal("Vous devez renseigner la note de la corde !", messages.Shown.Last());

            rope.RopeNote = "Do";
            rope.EyeletType = "Français";
            rope.EyeletDimension = 66;
            // 66 is one past the French upper bound and is refused; 65 is accepted, so the upper
            // bound is inclusive.
            Assert.False(vm.Save());
            Assert.Equal("Lorsque le type d'oeillet est français, la dimension doit être comprise entre 20 et 65 mm", messages.Shown.Last());
            rope.EyeletDimension = 65;
            Assert.True(vm.Save());

            rope.EyeletType = "Allemand";   // no dimension for a German eyelet
            // Choosing Allemand sets the dimension back to 0 at once, before any save.
            Assert.Equal(0m, rope.EyeletDimension);
            Assert.True(vm.Save());
        }

        [Fact]
        public void ItemOfAnotherFamily_HasItsRopeFieldsClearedOnSave()
        {
            Start();
            var vm = NewString(out ItemExtension rope, "Acces");
            rope.CopperEyelet = 30; rope.CopperLength = 470; rope.Core = 0.5m; rope.EyeletType = "Français";
            // An Acces item saves with rope values set, and the save clears the eyelet, core,
            // dimension and eyelet type.
            Assert.True(vm.Save());
            Assert.Equal((0, 0m, 0m, ""), (rope.CopperEyelet, rope.Core, rope.EyeletDimension, rope.EyeletType));
            // The lengths are cleared too, but the total length's rule (at least 500) brings them back to 500.
            Assert.Equal((500, 500), (rope.CopperLength, rope.TotalLength));
        }

        [Fact]
        public void TotalLength_FollowsCopperLengthAndEyelet_AndIsAtLeast500()
        {
            Start();
            // 30 plus 470 gives 500; raising the eyelet to 50 gives 520 with the copper length
            // unchanged.
            NewString(out ItemExtension rope);
            rope.CopperEyelet = 30;
            rope.CopperLength = 470;
            Assert.Equal(500, rope.TotalLength);
            rope.CopperEyelet = 50;
            Assert.Equal(520, rope.TotalLength);
            rope.TotalLength = 450;     // below 500: the copper length makes it 500 again
            // The copper length takes 450 while the total is held at 500.
            Assert.Equal((450, 500), (rope.CopperLength, rope.TotalLength));
        }

        /// <summary>
        /// Commits a bank with this code and name, and by default a Paris address linked back to
        /// it, then returns the bank's Oid for the tests to reload it in their own sessions.
        /// </summary>
        private static int NewBank(string code, string name, bool withAddress = true)
        {
            using (var uow = new PUnitOfWork())
            {
                var bank = new Bank(uow) { Code = code, Name = name };
                if (withAddress) bank.Address = new Address(uow) { Street = "16 bd des Italiens", ZipCode = "75009", City = "Paris", Bank = bank };
                uow.CommitChanges();
                return bank.Oid;
            }
        }

        [Fact]
        public void BankScreen_CreatesTheLeasingPartner_AndThenShowsIt()
        {
            var messages = Start();
            // With Yes, the question after creation opens the new partner.
            messages.Answer = MessageResult.Yes;
            int bankOid = NewBank("BNP", "BNP Paribas");
            var vm = ViewModelFactory.CreateSingle<EntityViewModel<Bank>>(typeof(Bank), bankOid);
            // Both actions are found by their text. After UpdateActions, a bank with no leasing
            // partner shows only the create action.
            var create = vm.ContextualActions.OfType<ActionBase>().Single(a => a.Text == "Créer un partenaire leasing");
            var show = vm.ContextualActions.OfType<ActionBase>().Single(a => a.Text == "Afficher le partenaire leasing");
            vm.UpdateActions();
            Assert.True(create.Visible);
            Assert.False(show.Visible);

            // Creates the partner for the bank; the checks below reload the bank in a new session.
            create.Execute();

            using (var uow = new PUnitOfWork())
            {
                var bank = uow.GetObjectByKey<Bank>(bankOid);
                Partner partner = bank.LeasingPartner;
                // The partner's code is the bank code plus _LEASING, and it is a company named
                // after the bank. Its billing address copies the bank's street and city and is
                // linked to the partner, not the bank. The partner points back to the bank through
                // LeasingBank.
                Assert.Equal(("BNP_LEASING", true, "BNP Paribas"), (partner.Code, partner.IsCompany, partner.LastName));
                Assert.Equal(("16 bd des Italiens", "Paris", partner, null), (partner.DefaultBillingAddress.Street, partner.DefaultBillingAddress.City, partner.DefaultBillingAddress.Partner, partner.DefaultBillingAddress.Bank));
                Assert.Same(bank, XpoTool.Instance.GetMemberValue(partner, "LeasingBank"));
                Assert.NotSame(bank.Address, partner.DefaultBillingAddress);
            }
            // The success message comes before the question, which is the last text shown.
            Assert.Contains("Le partenaire BNP_LEASING lié à la banque BNP Paribas a été correctement créé !", messages.Shown);
            Assert.Equal("Souhaitez-vous afficher le partenaire créé ?", messages.Shown.Last());
            // The Yes answer opened the new partner as the active document.
            var opened = (PartnerViewModel)FrameworkServices.DocumentManagerService.ActiveDocument.Content;
            Assert.Equal("BNP_LEASING", opened.Entity.Code);

            // Once the bank has its leasing partner, only the show action is visible, and it opens
            // that partner.
            vm.UpdateActions();
            Assert.False(create.Visible);
            Assert.True(show.Visible);
            show.Execute();
            Assert.Equal("BNP_LEASING", ((PartnerViewModel)FrameworkServices.DocumentManagerService.ActiveDocument.Content).Entity.Code);
        }

        [Fact]
        public void LeasingPartner_TakesNoCodeFromTheBank_WhenTheCustomerCounterIsUsed()
        {
            Start();
            // Turns on the customer counter in the stored company parameters before the bank is
            // made.
            using (var uow = new PUnitOfWork()) { uow.FindObject<CompanyParameter>(null).IsCounterCustomerUsed = true; uow.CommitChanges(); }
            int bankOid = NewBank("CIC", "CIC", withAddress: false);
            var vm = ViewModelFactory.CreateSingle<EntityViewModel<Bank>>(typeof(Bank), bankOid);
            vm.ContextualActions.OfType<ActionBase>().Single(a => a.Text == "Créer un partenaire leasing").Execute();
            using (var uow = new PUnitOfWork())
            {
                Partner partner = uow.GetObjectByKey<Bank>(bankOid).LeasingPartner;
                // With the counter in use, the code is not built from the bank code, and a bank
                // with no address leaves the partner without a billing address.
                Assert.NotEqual("CIC_LEASING", partner.Code);
                Assert.Null(partner.DefaultBillingAddress);
            }
        }

        [Fact]
        public void DeletingABankTypeLeasingPartner_IsRefused()
        {
            var messages = Start();
            int bankOid = NewBank("LCL", "LCL");
            using (var uow = new PUnitOfWork())
            {
                var bank = uow.GetObjectByKey<Bank>(bankOid);
                // A partner of bank type tied to LCL through the LeasingBank member, set by name,
                // next to a partner tied to nothing.
                var partner = new Partner(uow) { Code = "LCL_LEASING", Type = EPartnerType.Bank };
                XpoTool.Instance.SetMemberValue(partner, "LeasingBank", bank);
                new Partner(uow) { Code = "CLIENT1" };
                uow.CommitChanges();
            }
            var list = EntityListViewModel<Partner>.Create();
            // Deleting LCL_LEASING is refused with a single message naming the bank; CLIENT1 is
            // deleted, leaving LCL_LEASING alone in the list.
            list.Delete(list.Entities.Single(p => p.Code == "LCL_LEASING"));
            Assert.Equal("Impossible de supprimer le client LCL_LEASING car il est lié à la banque LCL en tant que partenaire de leasing !", messages.Shown.Single());
            list.Delete(list.Entities.Single(p => p.Code == "CLIENT1"));
            Assert.Equal(new[] { "LCL_LEASING" }, list.Entities.Select(p => p.Code));
        }

        [Fact]
        public void DeletingABankThatLeasingsUse_IsRefused_NamingUpToFive()
        {
            var messages = Start();
            int bankOid = NewBank("SG", "Société Générale");
            NewBank("FREE", "Banque libre");
            using (var uow = new PUnitOfWork())
            {
                var bank = uow.GetObjectByKey<Bank>(bankOid);
                // Six leasings, LEAS000001 to LEAS000006, all on the bank SG; FREE has none.
                for (int i = 1; i <= 6; i++) new Leasing(uow) { Code = "LEAS00000" + i, Bank = bank };
                uow.CommitChanges();
            }
            var list = EntityListViewModel<Bank>.Create();
            list.Delete(list.Entities.Single(b => b.Code == "SG"));
            // The message gives the count 6 but names only the first five codes; FREE, with no
            // leasing, is deleted.
            Assert.Equal("Impossible de supprimer la banque Société Générale car elle est liée à 6 leasing(s). Voici les leasings concernés :  LEAS000001,LEAS000002,LEAS000003,LEAS000004,LEAS000005!", messages.Shown.Single());
            list.Delete(list.Entities.Single(b => b.Code == "FREE"));
            Assert.Equal(new[] { "SG" }, list.Entities.Select(b => b.Code));
        }

        [Fact]
        public void ParameterScreenSave_StoresTheCounters_ReadBackAtTheNextStart()
        {
            using (var main = TestHost.Start())
            {
                Rennovel.Framework.View.CompanyParameterView Open()
                {
                    // Opens the ERP parameters through the main menu and takes the view of the
                    // last document, the one just opened.
                    main.FindMenu("mnuErpParameters").PerformClick();
                    return (Rennovel.Framework.View.CompanyParameterView)((ViewDocument)FrameworkServices.DocumentManagerService.Documents.Last()).View;
                }
                var view = Open(); // a copy of the extension's parameter object (GetExtensionParameterObject) is edited
                var edited = Assert.IsType<Models.Extensions.Parameters.CompanyParameterExtension>(view.Grid.SelectedObject);
                // The grid edits a separate object, so edits reach
                // Elvirex.ParametersExtensions.CompanyParameter only through a save.
                Assert.NotSame(Elvirex.ParametersExtensions.CompanyParameter, edited);
                edited.CounterPiano = "PIA000099";
                view.Close(); // not saved: kept as it was
                // PIA000001 is the piano counter this store starts with.
                Assert.Equal("PIA000001", Elvirex.ParametersExtensions.CompanyParameter.CounterPiano);
                view = Open();
                edited = (Models.Extensions.Parameters.CompanyParameterExtension)view.Grid.SelectedObject;
                edited.CounterPiano = "PIA000077";
                edited.CounterLeasing = "LEAS000005";
                // Saving writes the edited counters into the extension's parameter object.
                Assert.True(view.Save());
                Assert.Equal("PIA000077", Elvirex.ParametersExtensions.CompanyParameter.CounterPiano);
                view.Close();
            }

            // A restart on the same store, with freshStore false, reads the saved counters back.
            TestHost.Start(freshStore: false).Dispose();
            Assert.Equal("PIA000077", Elvirex.ParametersExtensions.CompanyParameter.CounterPiano);
            Assert.Equal("LEAS000005", Elvirex.ParametersExtensions.CompanyParameter.CounterLeasing);
        }

        [Fact]
        public void FirstStart_CreatesTheCompanyProfileThroughTheExtensionSetup_Once()
        {
            // Two starts on one store leave a single CompanyParameter, so the profile is not
            // created twice.
            TestHost.Start().Dispose();
            TestHost.Start(freshStore: false).Dispose();
            using (var uow = new PUnitOfWork())
                Assert.Single(new XPCollection<CompanyParameter>(uow));
            // Setup ends the profile's transaction: what the profile made in it is stored.
            using (var uow = new PUnitOfWork())
            {
                // PROFIL is added in the session handed to Setup without any commit of its own,
                // and a later session finds it.
                new ItemFamily(uow) { Code = "PROFIL" };
                new ViewModels.Extensions.CreateProfileViewModelExtension().Setup(uow, null);
            }
            using (var uow = new PUnitOfWork())
                Assert.NotNull(uow.FindObject<ItemFamily>(new BinaryOperator("Code", "PROFIL")));
        }
    }
}
