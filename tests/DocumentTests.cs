/*
 * Checks the piano and tune values on sales, purchase and stock document lines, which are
 * extension properties whose names carry the extension's prefix, and the pianos made when invoices
 * of piano families are saved. Helpers make a partner and a serial-tracked item, save a sales
 * document through its view model, open a new document from a menu and type in grid cells as a
 * user does. Get and Set reach the prefixed properties by reflection. Tests that need no window
 * start and dispose the host for its setup; the others keep the host for its main window and close
 * every document at the end. Leasing links are made by member name and their refusals read through
 * a local message log.
 */
using System;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using Rennovel.Framework.Business;
using Rennovel.Framework.Business.Controllers.Singles.BaseViewModels;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Interfaces.Enums;
using Rennovel.Framework.Models.Classes.Documents;
using Rennovel.Framework.API.Extensions.Interfaces;
using Rennovel.Framework.Commons.ReflectionHelper;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Models.Classes;
using Rennovel.Framework.Models.Entities;
using Rennovel.Gescom.RenriBex.Models;
using Rennovel.Gescom.RenriBex.Models.NewEntities;
using Xunit;

namespace Rennovel.Gescom.RenriBex.Tests
{
    /// <summary>Issue 7: sales, purchase and stock documents: piano and tune on the lines, pianos made from invoices.</summary>
    public class DocumentTests
    {
        /// <summary>
        /// The extension's prefix, taken from the test host's extension; the line members are named
        /// with it, as in Prefix + "PianoOid".
        /// </summary>
        private static string Prefix => Rennovel.Framework.Business.Extensions.ExtensionsHelper.GetExtensionPrefix(TestHost.Extension);
        /// <summary>
        /// Reflection on the line's runtime type; GetProperty returns null for an unknown name, so
        /// a wrong name fails with a NullReferenceException.
        /// </summary>
        private static object Get(object line, string name) => line.GetType().GetProperty(Prefix + name).GetValue(line);
        private static void Set(object line, string name, object value) => line.GetType().GetProperty(Prefix + name).SetValue(line, value);

        /// <summary>
        /// A piano and a tune are set on a runtime line, saved with the document and reloaded in a
        /// new unit of work; both must come back, the document must appear in the piano's
        /// SalesLines, and a duplicate made from the list must keep both keys on its line.
        /// </summary>
        [Fact]
        public void SalesLine_PianoAndTune_AreLineProperties_SavedWithTheDocument_AndInThePianoHistory()
        {
            TestHost.Start().Dispose();
            int docOid, pianoOid, tuneOid;
            using (var uow = new PUnitOfWork())
            {
                var piano = new Piano(uow) { TrackingNumber = "S1" };
                var tune = new Tune(uow) { Piano = piano, DateVisit = new DateTime(2024, 3, 5, 9, 7, 0) };
                var doc = new SalesDocument(uow) { Code = "FA1" };
                var line = (SalesDocumentLine)DynamicPropertyModelHelper.CreationRuntimeProperty<SalesDocumentLineXpo>(doc);
                // The dynamic properties registered for SalesDocumentLine must include PianoOid
                // before the line's extension members are set.
                Assert.Contains(DynamicPropertyHelper.DynamicProperties[typeof(SalesDocumentLine)], p => p.PropertyExtensionName == nameof(IXpoLine.PianoOid));
                Set(line, nameof(IXpoLine.Piano), piano);
                Set(line, nameof(IXpoLine.Tune), tune);
                doc.LinesPoco.Add(line);
                // DocumentLines.Save writes the Poco lines into the persisted Lines within the
                // unit of work; the commit follows.
                DocumentLines.Save(doc.Lines, doc.LinesPoco, uow);
                uow.CommitChanges();
                docOid = doc.Oid; pianoOid = piano.Oid; tuneOid = tune.Oid;
            }
            using (var uow = new PUnitOfWork())
            {
                var doc = uow.GetObjectByKey<SalesDocument>(docOid);
                // Load goes the other way and fills LinesPoco from Lines, so Get reads the saved
                // values.
                DocumentLines.Load(doc.Lines, doc.LinesPoco, doc);
                var line = doc.LinesPoco.Single();
                Assert.Equal(pianoOid, ((Piano)Get(line, nameof(IXpoLine.Piano))).Oid);
                Assert.Equal(tuneOid, ((Tune)Get(line, nameof(IXpoLine.Tune))).Oid);
                // SalesLines is read by member name and must hold exactly this document's line.
                var history = (XPCollection<SalesDocumentLineXpo>)XpoTool.Instance.GetMemberValue(uow.GetObjectByKey<Piano>(pianoOid), "SalesLines");
                Assert.Equal(docOid, history.Single().Document.Oid);
            }
            using (var main = TestHost.Start(false)) // Dupliquer: the copy's line keeps its piano and tune (the line's clone)
            {
                main.Show(); main.FindMenu("mnuErpSales").PerformClick();
                var list = (Rennovel.Framework.View.GenericListView<SalesDocument>)((ViewDocument)FrameworkServices.DocumentManagerService.Documents.Last()).View;
                // The list's first row is made current before Duplicate, which opens the copy as
                // the last document.
                list.Grid.CurrentCell = list.Grid.Rows[0].Cells[0];
                list.BtnDuplicate.PerformClick();
                var copy = ((BaseSalesDocumentViewModel)FrameworkServices.DocumentManagerService.Documents.Last().Content).Lines.Single();
                // The copy's key values are compared with the saved keys.
                Assert.Equal(new object[] { pianoOid, tuneOid }, new[] { Get(copy, nameof(IXpoLine.PianoOid)), Get(copy, nameof(IXpoLine.TuneOid)) }); // its Piano and Accord cells
                foreach (var d in FrameworkServices.DocumentManagerService.Documents.ToList()) d.Close();
            }
        }

        /// <summary>
        /// The display text is the tuner's first and last name, then day and month without leading
        /// zeros, the year, and the time as hours and minutes in 24-hour form.
        /// </summary>
        [Fact]
        public void Tune_TunerNameAndDateVisit_NamesTheTunerAndTheVisit()
        {
            TestHost.Start().Dispose();
            using (var uow = new PUnitOfWork())
            {
                var tune = new Tune(uow) { Tuner = new Tuner(uow) { FirstName = "Jean", LastName = "Dupont" }, DateVisit = new DateTime(2024, 3, 5, 14, 7, 0) };
                Assert.Equal("Jean Dupont le 5/3/2024 à 14:07", tune.TunerNameAndDateVisit);
            }
        }

        /// <summary>A partner and a serial-tracked item of that family (manufacturer M1); their keys.</summary>
        private static (int partner, int item) NewPartnerAndItem(string family = "PiaAcou")
        {
            // Committed in a unit of work of its own so that view models opened later load the
            // partner and the item by key.
            using (var uow = new UnitOfWork())
            {
                var partner = new Partner(uow) { Name = "Client" };
                // Item U1 is tracked by serial; the family code decides whether later tests treat
                // it as a piano.
                var item = new Item(uow) { Code = "U1", Description = "Piano droit", TrackingType = EItemTrackingType.NumSerie, Manufacturer = new Manufacturer(uow) { Name = "M1" },
                    Family = uow.FindObject<ItemFamily>(new BinaryOperator("Code", family)) };
                uow.CommitChanges();
                return (partner.Oid, item.Oid);
            }
        }

        /// <summary>A document of that type saved through the ERP's sales screen, one line of the item with serial S1.</summary>
        private static (BaseSalesDocumentViewModel vm, SalesDocumentLine line) SaveSalesDocument(EDocumentType type, string family = "PiaAcou")
        {
            var (partner, item) = NewPartnerAndItem(family);
            // A null key gives a new document; the type and the partner key are set before the
            // line is added.
            var vm = ViewModelFactory.CreateSingle<BaseSalesDocumentViewModel>(typeof(SalesDocument), null);
            vm.Entity.Type = type;
            vm.Entity.PartnerOid = partner;
            SalesDocumentLine line = vm.AddLine(vm.UnitOfWork.GetObjectByKey<Item>(item));
            // Serial S1 is the one the saved invoice is expected to turn into a piano.
            line.TrackingLinesPoco.Add(new TrackingLineDispatch(line, "S1"));
            // A failed save stops the test here rather than in a later assertion.
            Assert.True(vm.Save());
            return (vm, line);
        }

        /// <summary>
        /// Saving the invoice must make one piano for S1, flagged CreatedAutomatically, owned by
        /// the document's partner, for item U1, with a code starting with PIA, and set on the saved
        /// line.
        /// </summary>
        [Fact]
        public void SavingACustomerInvoice_MakesThePianoOfTheSerial_NamedOnTheLine()
        {
            TestHost.Start().Dispose();
            var (vm, line) = SaveSalesDocument(EDocumentType.CustomerInvoiceAccounting);
            var piano = new UnitOfWork().FindObject<Piano>(new BinaryOperator(nameof(Piano.TrackingNumber), "S1"));
            Assert.True(piano.CreatedAutomatically);
            Assert.Equal(vm.Entity.PartnerOid, piano.PartnerOid);
            Assert.Equal("U1", piano.Item.Code);
            Assert.StartsWith("PIA", piano.Code);
            // The view model's line object, after the save, carries the new piano.
            Assert.Equal(piano.Oid, ((Piano)Get(line, nameof(IXpoLine.Piano))).Oid);
        }

        /// <summary>
        /// One document is saved per case and the pianos of the table are counted: an accounting
        /// customer invoice of PiaAcou and an accounting supplier credit of PiaNum make one, a
        /// delivery slip or the family Acces make none.
        /// </summary>
        [Theory]
        [InlineData(EDocumentType.CustomerInvoiceAccounting, "PiaAcou", 1)]
        [InlineData(EDocumentType.SupplierCreditAccounting, "PiaNum", 1)]
        [InlineData(EDocumentType.DeliverySlip, "PiaAcou", 0)]          // not an invoice
        [InlineData(EDocumentType.CustomerInvoiceAccounting, "Acces", 0)] // not a piano family
        public void OnlyInvoicesAndCreditsOfPianoFamilies_MakePianos(EDocumentType type, string family, int pianos)
        {
            TestHost.Start().Dispose();
            SaveSalesDocument(type, family);
            Assert.Equal(pianos, new XPCollection<Piano>(new UnitOfWork()).Count);
        }

        /// <summary>
        /// A second invoice with the same partner, item and serial S1 must leave a single piano,
        /// the existing one being updated instead of a new one made.
        /// </summary>
        [Fact]
        public void ASecondInvoiceOfTheSameSerial_UpdatesThePianoThatMatches()
        {
            TestHost.Start().Dispose();
            var (first, _) = SaveSalesDocument(EDocumentType.CustomerInvoiceAccounting);
            var vm = ViewModelFactory.CreateSingle<BaseSalesDocumentViewModel>(typeof(SalesDocument), null);
            vm.Entity.Type = EDocumentType.CustomerInvoiceAccounting;
            vm.Entity.PartnerOid = first.Entity.PartnerOid;
            var line = vm.AddLine(vm.UnitOfWork.GetObjectByKey<Item>(first.Entity.Lines[0].Item.Oid));
            line.TrackingLinesPoco.Add(new TrackingLineDispatch(line, "S1"));
            Assert.True(vm.Save());
            Assert.Single(new XPCollection<Piano>(new UnitOfWork()));
        }

        /// <summary>
        /// On a saved invoice line, choosing another item and then another partner each resets
        /// PianoOid to -1; after a leasing line is tied to the document, a new view model is
        /// read-only and the edit screen disables the line details and the save button.
        /// </summary>
        [Fact]
        public void LineRules_AnotherItemOrPartnerClearsThePiano_ALeasingLocksTheDocument()
        {
            TestHost.Start().Dispose();
            var (saved, _) = SaveSalesDocument(EDocumentType.CustomerInvoiceAccounting);
            var vm = ViewModelFactory.CreateSingle<BaseSalesDocumentViewModel>(typeof(SalesDocument), saved.PrimaryKey);
            SalesDocumentLine line = vm.Lines.Single();
            vm.SelectedLine = line;
            // The saved line must already hold a piano key before the rules are tried.
            int piano = (int)Get(line, nameof(IXpoLine.PianoOid));
            Assert.True(piano > 0);
            line.Item = new Item(vm.UnitOfWork) { Code = "U2" };
            Assert.Equal(-1, Get(line, nameof(IXpoLine.PianoOid)));
            // The key is put back so the partner change is tested on its own, apart from the item
            // change.
            Set(line, nameof(IXpoLine.PianoOid), piano);
            vm.Entity.Partner = new Partner(vm.UnitOfWork) { Name = "Autre" };
            Assert.Equal(-1, Get(line, nameof(IXpoLine.PianoOid)));
            Assert.False(vm.IsSystem);

            using (var uow = new UnitOfWork())
            {
                // The leasing link is set by member name in a separate unit of work and committed
                // before the document is opened again.
                XpoTool.Instance.SetMemberValue(uow.GetObjectByKey<SalesDocument>(saved.PrimaryKey), "LeasingLine", new LeasingLineXpo(uow) { Leasing = new Leasing(uow) { Code = "L1" } });
                uow.CommitChanges();
            }
            var locked = ViewModelFactory.CreateSingle<BaseSalesDocumentViewModel>(typeof(SalesDocument), saved.PrimaryKey);
            // The document is loaded before IsSystem is read.
            locked.EnsureLoaded();
            Assert.True(locked.IsSystem);
            // The edit view is opened by its name on the document's key, without the menus.
            var view = (Rennovel.Framework.View.GenericEditView)((ViewDocument)((DocumentManagerService)FrameworkServices.DocumentManagerService).CreateEntityDocument("SalesDocumentEditView", null, saved.PrimaryKey, null, null, null)).View;
            // Checks the single line-details control and the first toolbar item with the save text
            // together.
            Assert.Equal((false, false), (view.LineDetails.Single().Enabled, view.MainBar.ToolStrip.Items.Cast<System.Windows.Forms.ToolStripItem>().First(i => i.Text == "Enregistrer").Enabled));
            view.Close();
        }

        /// <summary>
        /// Deleting from the list an invoice tied to a leasing must log one message naming the
        /// invoice and the leasing, and leave the invoice in the database.
        /// </summary>
        [Fact]
        public void DeletingAnInvoiceLinkedToALeasing_IsRefused()
        {
            TestHost.Start().Dispose();
            var messages = new System.Collections.Generic.List<string>();
            // A local list, since this class has no shared one.
            FrameworkServices.ValidationService = new MessageLog(messages);
            int oid;
            using (var uow = new UnitOfWork())
            {
                var leasingLine = new LeasingLineXpo(uow) { Leasing = new Leasing(uow) { Code = "L1" } };
                var invoice = new SalesDocument(uow) { Code = "FA1", Type = EDocumentType.SalesInvoice };
                XpoTool.Instance.SetMemberValue(invoice, "LeasingLine", leasingLine);
                uow.CommitChanges();
                oid = invoice.Oid;
            }
            var list = ViewModelFactory.CreateInstance<Rennovel.Framework.Business.Controllers.EntityListViewModel<SalesDocument>>();
            list.FocusedEntity = list.Entities.Single(d => d.Oid == oid);
            list.Delete();
            Assert.Equal(new[] { "Impossible de supprimer la facture FA1 car il est lié à la demande de leasing L1 !" }, messages);
            Assert.NotNull(new UnitOfWork().GetObjectByKey<SalesDocument>(oid));
        }

        /// <summary>
        /// A piano key set on a purchase line and on a stock line must be saved with each document
        /// and read back by its prefixed member name.
        /// </summary>
        [Fact]
        public void PurchaseAndStockLines_PianoSavedWithTheDocument()
        {
            TestHost.Start().Dispose();
            var (_, item) = NewPartnerAndItem();
            int pianoOid;
            using (var uow = new UnitOfWork()) { var p = new Piano(uow) { TrackingNumber = "S1" }; uow.CommitChanges(); pianoOid = p.Oid; }
            var purchase = ViewModelFactory.CreateSingle<BasePurchaseDocumentViewModel>(typeof(PurchaseDocument), null);
            Set(purchase.AddLine(purchase.UnitOfWork.GetObjectByKey<Item>(item)), nameof(IXpoLine.PianoOid), pianoOid);
            var stock = ViewModelFactory.CreateSingle<BaseStockDocumentViewModel>(typeof(StockDocument), null);
            Set(stock.AddLine(stock.UnitOfWork.GetObjectByKey<Item>(item)), nameof(IXpoLine.PianoOid), pianoOid);
            // With &&, the stock document is saved only if the purchase save succeeds.
            Assert.True(purchase.Save() && stock.Save());
            var uow2 = new UnitOfWork();
            Assert.Equal(pianoOid, ((Piano)uow2.GetObjectByKey<PurchaseDocument>(purchase.PrimaryKey).Lines.Single().GetMemberValue(Prefix + nameof(IXpoLine.Piano))).Oid);
            Assert.Equal(pianoOid, ((Piano)uow2.GetObjectByKey<StockDocument>(stock.PrimaryKey).Lines.Single().GetMemberValue(Prefix + nameof(IXpoLine.Piano))).Oid);
        }

        /// <summary>
        /// The sales menu must open a list whose New gives a sales view model; focusing the grid's
        /// first row makes the new line the selected one, and the transfer action must be offered.
        /// </summary>
        [Fact]
        public void Menu_SalesDocuments_OpensTheDocumentScreen_WithItsLinesAndTransferAction()
        {
            using (var main = TestHost.Start())
            {
                main.FindMenu("mnuErpSales").PerformClick();
                ((ListReadOnlyViewModel<SalesDocument>)FrameworkServices.DocumentManagerService.Documents.Last().Content).New();
                var doc = (ViewDocument)FrameworkServices.DocumentManagerService.Documents.Last();
                var vm = Assert.IsType<BaseSalesDocumentViewModel>(doc.Content);
                var grid = (System.Windows.Forms.DataGridView)((Rennovel.Framework.View.GenericEditView)doc.View).GetEditor("Lines");
                main.Show(); doc.Show();
                ((Rennovel.Framework.View.GenericEditView)doc.View).Tabs.SelectedTabPage = (DevExpress.XtraTab.XtraTabPage)grid.Parent; // the "Lignes" tab
                vm.AddLine(null);
                grid.CurrentCell = grid.Rows[0].Cells[0];
                // Same checks reference identity: the selected line is the very object in Lines.
                Assert.Same(vm.Lines[0], vm.SelectedLine);
                Assert.Contains(vm.ContextualActions.OfType<Rennovel.Framework.Business.Command.ActionBase>(), a => a.Text == "Transférer en facture");
                foreach (var d in FrameworkServices.DocumentManagerService.Documents.ToList()) d.Close();
            }
        }

        /// <summary>
        /// The line detail extension must list the one piano of the document's partner, which the
        /// saved invoice created, and the one tune, and give PianoOid as its unprefixed member
        /// name.
        /// </summary>
        [Fact]
        public void DetailLineScreen_ListsTheDocumentPartnersPianosAndTheTunes()
        {
            TestHost.Start().Dispose();
            var (vm, line) = SaveSalesDocument(EDocumentType.CustomerInvoiceAccounting);
            using (var uow = new UnitOfWork()) { new Tune(uow) { Tuner = new Tuner(uow) { FirstName = "Jean", LastName = "Dupont" } }; uow.CommitChanges(); }
            vm.SelectedLine = line;
            var ext = vm.ShowLineDetail().Extensions.OfType<Rennovel.Gescom.RenriBex.ViewModels.Extensions.DetailLineViewModelExtension>().Single();
            int pianos = -1, tuners = -1;
            // The counts start at -1, so an event that is not raised fails the assertion.
            ext.PianosGenerated += (s, e) => pianos = e.XpView.Count;
            ext.TunersGenerated += (s, e) => tuners = e.XpView.Count;
            ext.GeneratePianos(new BinaryOperator("Partner", vm.Entity.PartnerOid), null);
            ext.GenerateTunes(null, null);
            Assert.Equal((1, 1), (pianos, tuners));
            Assert.Equal("PianoOid", ext.GetPianoOidExtensionName());
        }

        /// <summary>A new document from the menu's list, as a user makes it: its view model and the lines tree of its screen (shown).</summary>
        private static (TVm vm, Rennovel.Framework.Controls.PTreeList tree) NewFromMenu<TVm, T>(Rennovel.Framework.View.MainView main, string menu) where T : Rennovel.Framework.Commons.XPO.PXPBaseObject
        {
            // The menu opens the list; New opens the edit document, which is shown with the main
            // window and switched to the tab of its lines tree.
            main.FindMenu(menu).PerformClick();
            ((ListReadOnlyViewModel<T>)FrameworkServices.DocumentManagerService.Documents.Last().Content).New();
            var doc = (ViewDocument)FrameworkServices.DocumentManagerService.Documents.Last();
            var view = (Rennovel.Framework.View.GenericEditView)doc.View;
            main.Show(); doc.Show();
            var tree = (Rennovel.Framework.Controls.PTreeList)view.GetEditor("Lines");
            view.Tabs.SelectedTabPage = (DevExpress.XtraTab.XtraTabPage)tree.Parent;
            return ((TVm)doc.Content, tree);
        }

        /// <summary>
        /// Lists the Oid of each record of an XPView data source, in its order.
        /// </summary>
        private static object[] Rows(object dataSource) => ((XPView)dataSource).Cast<ViewRecord>().Select(r => r["Oid"]).ToArray();

        /// <summary>
        /// On a new sales document the prefixed piano and tune columns must have their captions and
        /// lookups, the piano lookup must offer only the chosen partner's piano, no technical or
        /// non-simple column may appear, and the tune cell must open only once the line has a
        /// piano.
        /// </summary>
        [Fact]
        public void SalesScreen_LinesGetPianoAndAccordColumns_PartnersPianos_TuneClosedWithoutPiano()
        {
            using (var main = TestHost.Start())
            {
                var (partner, item) = NewPartnerAndItem();
                int pianoOid;
                using (var uow = new UnitOfWork()) { var p = new Piano(uow) { TrackingNumber = "S1", Partner = uow.GetObjectByKey<Partner>(partner) }; new Piano(uow) { TrackingNumber = "S2" }; uow.CommitChanges(); pianoOid = p.Oid; }
                var (vm, tree) = NewFromMenu<BaseSalesDocumentViewModel, SalesDocument>(main, "mnuErpSales");
                var piano = tree.Columns[Prefix + nameof(IXpoLine.PianoOid)];
                var tune = tree.Columns[Prefix + nameof(IXpoLine.TuneOid)];
                Assert.Equal(("Piano", "pianoLookup", "Accord", "tuneLookup"), (piano.Caption, piano.ColumnEdit.Name, tune.Caption, tune.ColumnEdit.Name));
                vm.Entity.PartnerOid = partner;
                Assert.Equal(new object[] { pianoOid }, Rows(((Rennovel.Framework.Controls.RepositoryItemLookUpField)piano.ColumnEdit).DataSource));
                var line = vm.AddLine(vm.UnitOfWork.GetObjectByKey<Item>(item));
                // No technical member nor a column whose cells show a type name or a collection (the Item column has its lookup).
                Assert.DoesNotContain(tree.Columns.Select(c => c.FieldName), f => f is "PocoType" or "Oid" or "Owner" or "XpoLine"
                    || !(line.GetType().GetProperty(f).PropertyType is var t && (t.IsValueType || t == typeof(string) || t == typeof(Item))));
                var grid = (System.Windows.Forms.DataGridView)tree;
                int tuneColumn = grid.Columns.Cast<System.Windows.Forms.DataGridViewColumn>().Single(c => c.Tag == tune).Index;
                grid.CurrentCell = grid.Rows[0].Cells[tuneColumn];
                // BeginEdit returns false when the cell refuses editing.
                Assert.False(grid.BeginEdit(true)); // no piano on the line: the tune cell stays closed
                Set(line, nameof(IXpoLine.PianoOid), pianoOid);
                Assert.True(grid.BeginEdit(true));
                // The edit is cancelled so the line is left unchanged.
                grid.CancelEdit();
                foreach (var d in FrameworkServices.DocumentManagerService.Documents.ToList()) d.Close();
            }
        }

        /// <summary>
        /// The vertical detail grid beside the tree must show the focused line's piano in a
        /// read-only piano lookup displaying the piano's code.
        /// </summary>
        [Fact]
        public void SalesScreen_TheFocusedLinesDetail_ShowsThePianoInAReadOnlyPianoLookup()
        {
            using (var main = TestHost.Start())
            {
                var (_, item) = NewPartnerAndItem();
                int pianoOid;
                using (var uow = new UnitOfWork()) { var p = new Piano(uow) { Code = "PIA1", TrackingNumber = "S1" }; uow.CommitChanges(); pianoOid = p.Oid; }
                var (vm, tree) = NewFromMenu<BaseSalesDocumentViewModel, SalesDocument>(main, "mnuErpSales");
                Set(vm.AddLine(vm.UnitOfWork.GetObjectByKey<Item>(item)), nameof(IXpoLine.PianoOid), pianoOid);
                ((System.Windows.Forms.DataGridView)tree).CurrentCell = ((System.Windows.Forms.DataGridView)tree).Rows[0].Cells[0];
                // The detail control is found among the tree's siblings by the tree's name
                // followed by Detail.
                var detail = (DevExpress.XtraVerticalGrid.VGridControl)tree.Parent.Controls[tree.Name + "Detail"];
                var row = detail.Rows[Prefix + nameof(IXpoLine.PianoOid)];
                Assert.Equal(("pianoLookup", true), (row.Properties.RowEdit.Name, row.Properties.ReadOnly));
                // The displayed value is read from the second cell of the grid row at the piano
                // row's handle.
                Assert.Equal("PIA1", ((System.Windows.Forms.DataGridView)detail).Rows[row.Properties.RowHandle].Cells[1].Value);
                foreach (var d in FrameworkServices.DocumentManagerService.Documents.ToList()) d.Close();
            }
        }

        /// <summary>
        /// Text typed in the tune detail before the document becomes an intervention must not break
        /// the refresh; the tune picked afterwards by its display text must be saved on the line.
        /// </summary>
        [Fact]
        public void InterventionScreen_TheLinesDetailPicksATune_KeptOnTheLine()
        {
            using (var main = TestHost.Start())
            {
                var (_, item) = NewPartnerAndItem();
                using (var uow = new UnitOfWork()) { new Tune(uow) { Tuner = new Tuner(uow) { FirstName = "Jean", LastName = "Dupont" }, DateVisit = new DateTime(2024, 3, 5, 14, 7, 0) }; uow.CommitChanges(); }
                var (vm, tree) = NewFromMenu<BaseSalesDocumentViewModel, SalesDocument>(main, "mnuErpSales");
                vm.AddLine(vm.UnitOfWork.GetObjectByKey<Item>(item));
                ((System.Windows.Forms.DataGridView)tree).CurrentCell = ((System.Windows.Forms.DataGridView)tree).Rows[0].Cells[0];
                var vgrid = (DevExpress.XtraVerticalGrid.VGridControl)tree.Parent.Controls[tree.Name + "Detail"];
                var detail = (System.Windows.Forms.DataGridView)vgrid;
                detail.CurrentCell = detail.Rows[vgrid.Rows[Prefix + nameof(IXpoLine.TuneOid)].Properties.RowHandle].Cells[1];
                detail.BeginEdit(true);
                detail.EditingControl.Text = "x"; // typed before the type changes: the detail (a tune drop-down at once) is refreshed without error
                vm.Entity.Type = EDocumentType.Intervention;
                detail.CurrentCell = detail.Rows[vgrid.Rows[Prefix + nameof(IXpoLine.TuneOid)].Properties.RowHandle].Cells[1];
                detail.BeginEdit(true);
                ((System.Windows.Forms.ComboBox)detail.EditingControl).SelectedItem = "Jean Dupont le 5/3/2024 à 14:07";
                Assert.Equal("Jean Dupont le 5/3/2024 à 14:07", detail.EditingControl.Text);
                // Marking the cell dirty before EndEdit commits the drop-down value to the bound
                // line.
                detail.NotifyCurrentCellDirty(true);
                detail.EndEdit();
                Assert.True(vm.Save());
                // With ?., a line without a tune gives null and fails as a value mismatch rather
                // than an exception.
                Assert.Equal("Jean Dupont le 5/3/2024 à 14:07", ((Tune)new UnitOfWork().GetObjectByKey<SalesDocument>(vm.PrimaryKey).Lines.Single().GetMemberValue(Prefix + nameof(IXpoLine.Tune)))?.TunerNameAndDateVisit);
                foreach (var d in FrameworkServices.DocumentManagerService.Documents.ToList()) d.Close();
            }
        }

        /// <summary>Types a value in a cell of the lines tree as a user does.</summary>
        internal static void Type(System.Windows.Forms.DataGridView grid, int row, string column, string text)
        {
            // The column is found by its DataPropertyName; Single throws if none or several match.
            grid.CurrentCell = grid.Rows[row].Cells[grid.Columns.Cast<System.Windows.Forms.DataGridViewColumn>().Single(c => c.DataPropertyName == column).Index];
            Assert.True(grid.BeginEdit(true));
            grid.EditingControl.Text = text;
            // The cell is marked dirty so EndEdit pushes the typed text into the bound line; both
            // edit steps are asserted.
            grid.NotifyCurrentCellDirty(true);
            Assert.True(grid.EndEdit());
        }

        /// <summary>
        /// Item and serial typed in a new row of an invoice must reach the line, and saving must
        /// put a piano with that serial on it.
        /// </summary>
        [Fact]
        public void SalesScreen_TheUserTypesALineItemAndSerialInTheTree_SavingMakesThePiano()
        {
            using (var main = TestHost.Start())
            {
                var (partner, _) = NewPartnerAndItem();
                var (vm, tree) = NewFromMenu<BaseSalesDocumentViewModel, SalesDocument>(main, "mnuErpSales");
                vm.Entity.Type = EDocumentType.CustomerInvoiceAccounting;
                vm.Entity.PartnerOid = partner;
                var grid = (System.Windows.Forms.DataGridView)tree;
                ((Rennovel.Framework.View.GenericEditView)tree.FindForm()).MainBar.ToolStrip.Items.Cast<System.Windows.Forms.ToolStripItem>().Single(i => i.Text == "Nouvelle ligne").PerformClick();
                Type(grid, 0, "Item", "U1");
                Type(grid, 0, "TrackingNumber", "S9");
                // Checks the typed values reached the line before the save.
                Assert.Equal(("U1", "S9"), (vm.Lines.Single().Item?.Code, vm.Lines.Single().TrackingNumber));
                Assert.True(vm.Save());
                Assert.Equal("S9", ((Piano)Get(vm.Lines.Single(), nameof(IXpoLine.Piano)))?.TrackingNumber);
                foreach (var d in FrameworkServices.DocumentManagerService.Documents.ToList()) d.Close();
            }
        }

        /// <summary>
        /// The piano cell's New entry opens the piano screen; the piano saved after the user moved
        /// to the second line must land on the first line only, and the lookup buttons on the empty
        /// document must open nothing.
        /// </summary>
        [Fact]
        public void SalesScreen_ThePianoCellsNew_OpensThePianoScreen_TheSavedPianoLandsOnTheLine()
        {
            using (var main = TestHost.Start())
            {
                var (partner, item) = NewPartnerAndItem();
                var (vm, tree) = NewFromMenu<BaseSalesDocumentViewModel, SalesDocument>(main, "mnuErpSales");
                vm.Entity.PartnerOid = partner;
                NoLineSelected_TheLookupsButtonsDoNothing(tree, nameof(IXpoLine.PianoOid), nameof(IXpoLine.TuneOid));
                var line = vm.AddLine(vm.UnitOfWork.GetObjectByKey<Item>(item));
                var other = vm.AddLine(vm.UnitOfWork.GetObjectByKey<Item>(item));
                var grid = (System.Windows.Forms.DataGridView)tree;
                grid.CurrentCell = grid.Rows[0].Cells[grid.Columns.Cast<System.Windows.Forms.DataGridViewColumn>().Single(c => c.DataPropertyName == Prefix + nameof(IXpoLine.PianoOid)).Index];
                var menu = ((Rennovel.Framework.Controls.RepositoryItemLookUpField)tree.FocusedColumn.ColumnEdit).GetCellMenu(grid.CurrentCell);
                menu.Show(tree, System.Drawing.Point.Empty); // the user's right click on the cell
                // The second menu entry must be disabled while the line has no piano.
                Assert.False(menu.Items[1].Enabled); // "Modifier…": no piano yet
                menu.Items.Cast<System.Windows.Forms.ToolStripItem>().Single(i => i.Text == "Nouveau…").PerformClick();
                menu.Close();
                var piano = Assert.IsType<Rennovel.Gescom.RenriBex.ViewModels.Singles.PianoViewModel>(FrameworkServices.DocumentManagerService.Documents.Last().Content);
                piano.Entity.TrackingNumber = "N1";
                grid.CurrentCell = grid.Rows[1].Cells[0]; // the user goes to another line before saving the piano
                Assert.True(piano.Save());
                Assert.Equal(piano.Entity.Oid, Get(line, nameof(IXpoLine.PianoOid)));
                // The other line must not receive the new piano.
                Assert.NotEqual(piano.Entity.Oid, Get(other, nameof(IXpoLine.PianoOid)));
                foreach (var d in FrameworkServices.DocumentManagerService.Documents.ToList()) d.Close();
            }
        }

        /// <summary>A new, empty document: the lookups' "+" and "…" (their AddPressed, EditPressed) with no line selected open nothing, without error.</summary>
        private static void NoLineSelected_TheLookupsButtonsDoNothing(Rennovel.Framework.Controls.PTreeList tree, params string[] columns)
        {
            // Counts open documents before and after pressing each lookup's add and edit buttons;
            // equal counts mean nothing opened, and an exception would fail the test.
            int open = FrameworkServices.DocumentManagerService.Documents.Count();
            foreach (var lookup in columns.Select(c => (Rennovel.Framework.Controls.RepositoryItemLookUpField)tree.Columns[Prefix + c].ColumnEdit))
            {
                lookup.RaiseAddPressed(tree);
                lookup.RaiseEditPressed(tree, null);
            }
            Assert.Equal(open, FrameworkServices.DocumentManagerService.Documents.Count());
        }

        /// <summary>
        /// The purchase and stock screens must show only the prefixed piano column, with the piano
        /// lookup and a data source, and behave as the sales screen for empty documents and for a
        /// new piano made from the first line.
        /// </summary>
        [Theory]
        [InlineData("mnuErpPurchases")]
        [InlineData("mnuErpStocks")]
        public void PurchaseAndStockScreens_LinesGetThePianoColumn(string menu)
        {
            using (var main = TestHost.Start())
            {
                using (var uow = new UnitOfWork()) { new Piano(uow) { TrackingNumber = "S1" }; uow.CommitChanges(); }
                var (partner, _) = NewPartnerAndItem();
                // The view model and document types follow the menu.
                var tree = menu == "mnuErpPurchases" ? NewFromMenu<BasePurchaseDocumentViewModel, PurchaseDocument>(main, menu).tree : NewFromMenu<BaseStockDocumentViewModel, StockDocument>(main, menu).tree;
                var piano = tree.Columns[Prefix + nameof(IXpoLine.PianoOid)];
                Assert.Equal("pianoLookup", piano.ColumnEdit.Name);
                Assert.DoesNotContain(tree.Columns, c => c.FieldName == "Piano" || c.FieldName == "PianoOid");   // the extension's piano column only
                Assert.NotNull(((Rennovel.Framework.Controls.RepositoryItemLookUpField)piano.ColumnEdit).DataSource);
                NoLineSelected_TheLookupsButtonsDoNothing(tree, nameof(IXpoLine.PianoOid));
                // The piano cell's "Nouveau…" on the first line: the piano saved after the user went to the second line lands on the first.
                var grid = (System.Windows.Forms.DataGridView)tree;
                var newLine = ((Rennovel.Framework.View.GenericEditView)tree.FindForm()).MainBar.ToolStrip.Items.Cast<System.Windows.Forms.ToolStripItem>().Single(i => i.Text == "Nouvelle ligne");
                // Two clicks add two empty rows, both of which get item U1.
                newLine.PerformClick(); newLine.PerformClick();
                Type(grid, 0, "Item", "U1"); Type(grid, 1, "Item", "U1");
                grid.CurrentCell = grid.Rows[0].Cells[grid.Columns.Cast<System.Windows.Forms.DataGridViewColumn>().Single(c => c.Tag == piano).Index];
                var cellMenu = ((Rennovel.Framework.Controls.RepositoryItemLookUpField)piano.ColumnEdit).GetCellMenu(grid.CurrentCell);
                cellMenu.Show(tree, System.Drawing.Point.Empty);
                cellMenu.Items.Cast<System.Windows.Forms.ToolStripItem>().Single(i => i.Text == "Nouveau…").PerformClick();
                cellMenu.Close();
                var newPiano = Assert.IsType<Rennovel.Gescom.RenriBex.ViewModels.Singles.PianoViewModel>(FrameworkServices.DocumentManagerService.Documents.Last().Content);
                newPiano.Entity.TrackingNumber = "N1";
                newPiano.Entity.PartnerOid = partner;
                grid.CurrentCell = grid.Rows[1].Cells[0];
                Assert.True(newPiano.Save());
                // Equals is used because Get returns a boxed object; the first row must hold the
                // new piano and the second must not.
                Assert.Equal((newPiano.Entity.Oid, false), (Get(grid.Rows[0].DataBoundItem, nameof(IXpoLine.PianoOid)), Equals(newPiano.Entity.Oid, Get(grid.Rows[1].DataBoundItem, nameof(IXpoLine.PianoOid)))));
                foreach (var d in FrameworkServices.DocumentManagerService.Documents.ToList()) d.Close();
            }
        }

        /// <summary>
        /// Test double that appends each validation message to the list it was given.
        /// </summary>
        private class MessageLog : IValidationService
        {
            private readonly System.Collections.Generic.List<string> _messages;
            public MessageLog(System.Collections.Generic.List<string> messages) { _messages = messages; }
            public void ShowAndLog(string message) => _messages.Add(message);
        }
    }
}
