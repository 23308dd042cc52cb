/*
 * Exercises contract screens and the second-hand item created when a contract's delivery slip
 * becomes an invoice or a contract voucher is saved. Each test builds committed data with
 * NewContract, and with NewDeliverySlip where a slip is needed. It then drives a view model, a
 * screen action, the main window or DocumentOperations.Transfer, and reads the results back
 * through fresh units of work so the assertions see persisted state. The constructor prepares the
 * host and routes validation messages into _messages, which the refusal test compares as a whole.
 * Window-based tests keep their own host open and close every document before leaving.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using Rennovel.Framework.Business;
using Rennovel.Framework.Business.Controllers;
using Rennovel.Framework.Business.Controllers.Singles.BaseViewModels;
using Rennovel.Framework.Models.Classes.Documents.Interface;
using Rennovel.Framework.Business.Documents;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Interfaces.Enums;
using Rennovel.Framework.Interfaces.Interfaces.Model;
using Rennovel.Framework.Models.Classes;
using Rennovel.Framework.API.Extensions.Interfaces;
using Rennovel.Framework.Models.Entities;
using Xunit;

namespace Rennovel.Gescom.RenriBex.Tests
{
    /// <summary>Issue 8: contracts and second-hand items.</summary>
    public class ContractTests
    {
        /// <summary>
        /// Receives every message given to the validation service during one test; xUnit builds a
        /// new instance of the class for each test, so the list starts empty each time.
        /// </summary>
        private readonly List<string> _messages = new List<string>();

        /// <summary>
        /// Test double for IValidationService that appends each message to a caller-supplied list
        /// instead of showing it, so assertions can compare the exact texts.
        /// </summary>
        private class MessageLog : IValidationService
        {
            /// <summary>
            /// Holds the caller's list by reference, so messages added here are visible through the
            /// test class's _messages.
            /// </summary>
            private readonly List<string> _messages;
            public MessageLog(List<string> messages) { _messages = messages; }
            public void ShowAndLog(string message) => _messages.Add(message);
        }

        /// <summary>
        /// Runs before each test: the host is started and disposed at once for its setup only, and
        /// only then is the validation service replaced by the log.
        /// </summary>
        public ContractTests()
        {
            TestHost.Start().Dispose();
            FrameworkServices.ValidationService = new MessageLog(_messages);
        }

        /// <summary>A contract "CT1" with one line of item <paramref name="itemCode"/> (family <paramref name="family"/>), serial S1, and a validated and a draft investment of that serial.</summary>
        private static int NewContract(UnitOfWork uow, string itemCode = "P1", string family = "PiaAcou", bool inLeasing = false)
        {
            // The family is found by code, so the family argument decides the kind of item;
            // OnlyPianoLinesOfAContract_Qualify passes a code such as Acces to get an item outside
            // the piano families.
            var item = new Item(uow) { Code = itemCode, Description = "Piano droit", TrackingType = EItemTrackingType.Individual, Family = uow.FindObject<ItemFamily>(new BinaryOperator("Code", family)) };
            var contract = new Contract(uow) { Code = "CT1" };
            var line = new ContractLineXpo(uow) { Item = item, DescriptionClear = "Piano droit U1" };
            // Serial S1 is the one every slip, voucher and investment in these tests refers to.
            line.TrackingLines.Add(new ContractTrackingLineDispatchXpo(uow) { TrackingNumber = "S1" });
            contract.Lines.Add(line);
            // MainLine is set here; the saving test further down leaves it to be chosen on save
            // instead.
            contract.MainLine = line;
            contract.IsInActiveLeasing = inLeasing;
            // Two investments, one Validated and one Warehouse, each get a line of the same item
            // and serial; the transfer test checks that only the Validated one switches to the
            // second-hand item.
            foreach (EInvestmentStatus status in new[] { EInvestmentStatus.Validated, EInvestmentStatus.Warehouse })
                new Rennovel.Framework.Models.Entities.Concretes.Investment(uow) { Status = status }.Lines.Add(new InvestmentLineXpo(uow) { Item = item, TrackingNumber = "S1" });
            // Committing assigns the contract its key and lets view models with their own units of
            // work load it by that key.
            uow.CommitChanges();
            return contract.Oid;
        }

        /// <summary>
        /// Builds a delivery slip tied to the contract with one line of the contract's first item
        /// and one tracking line per serial given; two serials produce the refused case.
        /// </summary>
        private static SalesDocument NewDeliverySlip(UnitOfWork uow, Contract contract, params string[] serials)
        {
            var slip = new SalesDocument(uow) { Type = EDocumentType.DeliverySlip, Contract = contract };
            // The line comes from the runtime-property helper for SalesDocumentLineXpo and is
            // filled through its Poco collections rather than the persisted ones.
            var line = (SalesDocumentLine)DynamicPropertyModelHelper.CreationRuntimeProperty<SalesDocumentLineXpo>(slip);
            line.Item = contract.Lines[0].Item;
            foreach (string serial in serials) line.TrackingLinesPoco.Add(new TrackingLineDispatch { TrackingNumber = serial });
            slip.LinesPoco.Add(line);
            // SaveLinesPoco is called after the Poco line is added and before the commit, so the
            // slip's persisted lines exist when it is committed.
            slip.SaveLinesPoco();
            uow.CommitChanges();
            return slip;
        }

        /// <summary>Clicks the screen's action of that text.</summary>
        private static void Run(BaseViewModel vm, string text) => vm.ContextualActions.OfType<Rennovel.Framework.Business.Command.ActionBase>().Single(a => a.Text == text).Execute();

        /// <summary>
        /// Uses a fresh unit of work on each call so it reads only committed items; it returns null
        /// when no item has that code.
        /// </summary>
        private static Item FindItem(string code) => new UnitOfWork().FindObject<Item>(new BinaryOperator("Code", code));

        /// <summary>
        /// The contract action is run on a committed contract; the test expects one document on the
        /// contract with one line, a description made of the main line's text followed by an
        /// indented line of serials, LastInvoice set to it, today's date, and notes naming
        /// contract, item and serial.
        /// </summary>
        [Fact]
        public void InvoicingAContract_FromItsScreen_MakesOneLineFromTheMainLine()
        {
            int oid;
            using (var uow = new UnitOfWork()) oid = NewContract(uow);
            var vm = ViewModelFactory.CreateSingle<ContractViewModel>(typeof(Contract), oid);
            Run(vm, "Facturer le contrat");
            // Reloaded in a new unit of work to see what the action committed; Single fails if the
            // action made no document or more than one.
            SalesDocument invoice = new UnitOfWork().GetObjectByKey<Contract>(oid).Documents.Single();
            var line = Assert.Single(invoice.Lines);
            Assert.Equal("Piano droit U1" + System.Environment.NewLine + "    Numéro(s) de série : S1", line.DescriptionClear);
            // One tuple assertion checks LastInvoice, the date and the notes together, in that
            // order.
            Assert.Equal((invoice, System.DateTime.Today, "Pour le contrat CT1, l'article P1 N° de série(s)/lot(s) : S1."), (invoice.Contract.LastInvoice, invoice.Date.Value, invoice.Notes));
            // Clone of a freshly loaded contract must carry the line and its description.
            Assert.Equal("Piano droit U1", ((Contract)new UnitOfWork().GetObjectByKey<Contract>(oid).Clone()).Lines.Single().DescriptionClear); // Dupliquer copies the lines
        }

        /// <summary>
        /// A second line with serial S9 is added through the view model and made the main line
        /// through the extension; after saving, MainLine is that line and LastInvoiceText uses S9,
        /// and a partner change clears the piano of the first line on the next save.
        /// </summary>
        [Fact]
        public void ContractScreen_MarksTheMainLine_SavesIt_AndWritesTheLastInvoiceText()
        {
            int oid;
            using (var uow = new UnitOfWork())
            {
                var contract = uow.GetObjectByKey<Contract>(oid = NewContract(uow));
                contract.Partner = new Partner(uow) { Name = "Client" };
                // The first line's Piano member is set by name; the piano has serial S1 and
                // belongs to the contract's partner.
                XpoTool.Instance.SetMemberValue(contract.Lines[0], "Piano", new Rennovel.Gescom.RenriBex.Models.Piano(uow) { TrackingNumber = "S1", Partner = contract.Partner });
                uow.CommitChanges();
            }
            var vm = ViewModelFactory.CreateSingle<ContractViewModel>(typeof(Contract), oid);
            IContractLine second = vm.AddLine(vm.Entity.Lines[0].Item);
            second.TrackingLinesPoco.Add(new TrackingLineDispatch(second, "S9"));
            // The assertion below expects SetMainLine to have marked the line just added, which is
            // the last line.
            vm.Extensions.OfType<Rennovel.Gescom.RenriBex.ViewModels.Extensions.ContractViewModelExtension>().Single().SetMainLine();
            Assert.True(vm.Save());
            // Compared by key because the contract is read back through another unit of work.
            Assert.Equal(vm.Entity.Lines.Last().Oid, new UnitOfWork().GetObjectByKey<Contract>(oid).MainLine.Oid);
            Assert.Equal("Pour le contrat CT1, l'article P1 N° de série(s)/lot(s) : S9.", vm.LastInvoiceText);
            vm.Entity.Partner = new Partner(vm.UnitOfWork) { Name = "Autre client" }; // another partner: the lines' pianos are unlinked
            Assert.True(vm.Save());
            // Read back after the second save; a null member means the piano is no longer on the
            // line.
            Assert.Null(XpoTool.Instance.GetMemberValue(new UnitOfWork().GetObjectByKey<Contract>(oid).Lines[0], "Piano"));
        }

        /// <summary>
        /// Opens the contract from the menu and checks its screen: the extension's leasing flag
        /// appears only under its prefixed name, the pickers show a code and a description, the
        /// piano lookup offers only the partner's piano, the main-line button puts only the current
        /// line's item cell in bold, and a leasing saved elsewhere ticks the open screen's leasing
        /// box.
        /// </summary>
        [Fact]
        public void ContractScreen_LinesGetThePianoColumn_AndTheMainLineButtonMarksTheSelectedLineInBold()
        {
            // The host stays open for the whole test because the main window, its menus and its
            // documents are used.
            using (var main = TestHost.Start())
            {
                int oid, pianoOid;
                using (var uow = new UnitOfWork())
                {
                    oid = NewContract(uow);
                    var contract = uow.GetObjectByKey<Contract>(oid);
                    contract.Partner = new Partner(uow) { Name = "Client" };
                    contract.LastInvoice = new SalesDocument(uow) { Code = "FA1" };
                    var piano = new Rennovel.Gescom.RenriBex.Models.Piano(uow) { TrackingNumber = "S1", Partner = contract.Partner };
                    // A piano with no partner; the lookup assertion expects it to be left out so
                    // that only pianoOid is offered.
                    new Rennovel.Gescom.RenriBex.Models.Piano(uow) { TrackingNumber = "S2" };
                    new Bank(uow) { Name = "BNP", IsMain = true };
                    uow.CommitChanges();
                    pianoOid = piano.Oid;
                }
                main.Show();
                main.FindMenu("mnuTreatmentContracts").PerformClick();
                // The menu opens the list as the last document; Edit then opens the contract's
                // screen as the new last document.
                var list = (ListReadOnlyViewModel<Contract>)FrameworkServices.DocumentManagerService.Documents.Last().Content;
                list.FocusedEntity = list.Entities.Single(c => c.Oid == oid);
                list.Edit();
                var doc = (ViewDocument)FrameworkServices.DocumentManagerService.Documents.Last();
                var vm = (ContractViewModel)doc.Content;
                var view = (Rennovel.Framework.View.GenericEditView)doc.View;
                var tree = (Rennovel.Framework.Controls.PTreeList)view.GetEditor("Lines");
                Assert.Null(view.GetEditor("IsInActiveLeasing")); // the extension's member, shown once under its own name
                Assert.NotNull(view.GetEditor("RenriBex_IsInActiveLeasing"));
                Assert.Equal(("FA1", "Piano droit U1"), (view.GetEditor("LastInvoice").Text, view.GetEditor("RenriBex_MainLine").Text)); // codes and descriptions in the pickers
                // The tab page holding the lines tree is selected before its columns and rows are
                // used.
                view.Tabs.SelectedTabPage = (DevExpress.XtraTab.XtraTabPage)tree.Parent;
                var lookup = (Rennovel.Framework.Controls.RepositoryItemLookUpField)tree.Columns.Single(c => c.FieldName.EndsWith("_PianoOid")).ColumnEdit;
                // The lookup's data source is an XPView; listing its Oid values shows exactly
                // which pianos are offered.
                Assert.Equal(new object[] { pianoOid }, ((XPView)lookup.DataSource).Cast<ViewRecord>().Select(r => r["Oid"]).ToArray());
                vm.AddLine(vm.Entity.Lines[0].Item);
                vm.AddLine(vm.Entity.Lines[0].Item);
                var grid = (System.Windows.Forms.DataGridView)tree;
                // The grid column whose Tag is the tree's ItemOid column gives the index whose
                // cell formatting is watched.
                int itemColumn = grid.Columns.Cast<System.Windows.Forms.DataGridViewColumn>().Single(c => c.Tag == tree.Columns["ItemOid"]).Index;
                grid.CurrentCell = grid.Rows[1].Cells[itemColumn];
                view.BarManager.Items.OfType<DevExpress.XtraBars.BarItem>().Single(i => i.Name == "btnMainLine").PerformClick();
                // Reading a cell's FormattedValue raises CellFormatting for that cell, so the
                // handler captures the font boldness for the watched row and column.
                bool? bold = null; int row = 1;
                grid.CellFormatting += (s, e) => { if (e.RowIndex == row && e.ColumnIndex == itemColumn) bold = e.CellStyle.Font?.Bold; };
                Assert.NotNull(grid.Rows[1].Cells[itemColumn].FormattedValue);
                Assert.True(bold);
                // The watched row is moved to the other new line and bold is reset so an old value
                // cannot pass the check.
                row = 2; bold = null; Assert.NotNull(grid.Rows[2].Cells[itemColumn].FormattedValue);
                Assert.NotEqual(true, bold);   // not saved yet, the new lines have distinct ids: the other new line is not bold
                Assert.True(view.Save()); bold = null;   // saved, the lines have their ids: the other new line is not bold
                Assert.NotNull(grid.Rows[2].Cells[itemColumn].FormattedValue);
                Assert.NotEqual(true, bold);
                // A new leasing, since the key is null; its first Poco line is given the contract.
                var leasing = ViewModelFactory.CreateSingle<Rennovel.Gescom.RenriBex.ViewModels.Singles.LeasingViewModel>(typeof(Rennovel.Gescom.RenriBex.Models.NewEntities.Leasing), null);
                leasing.Entity.LinesPoco[0].ContractOid = oid; // a leasing saved elsewhere takes the contract: the open screen shows it
                // The failure text joins the logged messages so a refused save shows why.
                Assert.True(leasing.Save(), string.Join(" / ", _messages));
                Assert.True(((System.Windows.Forms.CheckBox)view.GetEditor("RenriBex_IsInActiveLeasing")).Checked);
                // ToList takes a copy so closing documents does not change the sequence being
                // iterated.
                foreach (var d in FrameworkServices.DocumentManagerService.Documents.ToList()) d.Close();
            }
        }

        /// <summary>
        /// A user creates a contract from the menu, adds a line with the toolbar, types item,
        /// serial and description in the grid, marks that line and invoices; the invoice is
        /// expected to go to the contract's partner with the typed description followed by the
        /// serial.
        /// </summary>
        [Fact]
        public void ContractScreen_TheUserTypesAMainLine_InvoicingGivesThePartnerAnInvoiceOfItsDescriptionAndSerial()
        {
            using (var main = TestHost.Start())
            {
                int partner;
                // Item P1 is tracked individually and has no family; the partner's key is kept for
                // the assertion.
                using (var uow = new UnitOfWork()) { new Item(uow) { Code = "P1", TrackingType = EItemTrackingType.Individual }; var p = new Partner(uow) { Name = "Client" }; uow.CommitChanges(); partner = p.Oid; }
                main.Show();
                main.FindMenu("mnuTreatmentContracts").PerformClick();
                ((ListReadOnlyViewModel<Contract>)FrameworkServices.DocumentManagerService.Documents.Last().Content).New();
                var doc = (ViewDocument)FrameworkServices.DocumentManagerService.Documents.Last();
                var (vm, view) = ((ContractViewModel)doc.Content, (Rennovel.Framework.View.GenericEditView)doc.View);
                var grid = (System.Windows.Forms.DataGridView)view.GetEditor("Lines");
                view.Tabs.SelectedTabPage = (DevExpress.XtraTab.XtraTabPage)grid.Parent;
                vm.Entity.Code = "CT2";
                vm.Entity.Partner = vm.UnitOfWork.GetObjectByKey<Partner>(partner);
                // The toolbar button adds an empty row; DocumentTests.Type then fills its cells by
                // their DataPropertyName.
                view.MainBar.ToolStrip.Items.Cast<System.Windows.Forms.ToolStripItem>().Single(i => i.Text == "Nouvelle ligne").PerformClick();
                DocumentTests.Type(grid, 0, "Item", "P1");
                DocumentTests.Type(grid, 0, "TrackingNumber", "S7");
                DocumentTests.Type(grid, 0, "Description", "Location piano");
                view.BarManager.Items.OfType<DevExpress.XtraBars.BarItem>().Single(i => i.Name == "btnMainLine").PerformClick();
                Run(vm, "Facturer le contrat");
                SalesDocument invoice = new UnitOfWork().GetObjectByKey<Contract>(vm.Entity.Oid).Documents.Single();
                // A missing partner becomes 0, so the tuple comparison fails instead of throwing.
                Assert.Equal((partner, "Location piano" + System.Environment.NewLine + "    Numéro(s) de série : S7"), (invoice.Partner?.Oid ?? 0, invoice.Lines.Single().DescriptionClear));
                foreach (var d in FrameworkServices.DocumentManagerService.Documents.ToList()) d.Close();
            }
        }

        /// <summary>
        /// An empty line without an item is inserted before the existing one and the contract is
        /// saved without marking a line; MainLine is expected to be the only line with an item, not
        /// the first line.
        /// </summary>
        [Fact]
        public void SavingAContract_WithoutAMarkedLine_TakesTheFirstLineWithAnItem()
        {
            int oid;
            using (var uow = new UnitOfWork()) oid = NewContract(uow);
            var vm = ViewModelFactory.CreateSingle<ContractViewModel>(typeof(Contract), oid);
            vm.Lines.Insert(0, (IContractLine)DynamicPropertyModelHelper.CreationRuntimeProperty<ContractLineXpo>(vm.Entity));
            Assert.True(vm.Save());
            Assert.Equal(vm.Entity.Lines.Single(l => l.Item != null).Oid, new UnitOfWork().GetObjectByKey<Contract>(oid).MainLine.Oid);
        }

        /// <summary>
        /// The slip's screen action turns serial S1 into an invoice; the test expects new item
        /// OCP1001 with the original description, linked back to the contract line through
        /// OccasionContractLine, used on the invoice line, and put on the Validated investment's
        /// line while the Warehouse one keeps P1.
        /// </summary>
        [Fact]
        public void TransferringADeliverySlipIntoAnInvoice_MakesTheSecondHandItem()
        {
            using (var uow = new UnitOfWork())
            {
                Contract contract = uow.GetObjectByKey<Contract>(NewContract(uow));
                SalesDocument slip = NewDeliverySlip(uow, contract, "S1");
                var slipScreen = ViewModelFactory.CreateSingle<BaseSalesDocumentViewModel>(typeof(SalesDocument), slip.Oid);
                Run(slipScreen, "Transférer en facture");
                // The slip is tied to the same contract, so the invoice is picked from the
                // contract's documents by type.
                SalesDocument invoice = new UnitOfWork().GetObjectByKey<Contract>(contract.Oid).Documents.Single(d => d.Type == EDocumentType.Invoice);

                Item occasion = FindItem("OCP1001");
                Assert.NotNull(occasion);
                Assert.Equal("Piano droit", occasion.Description);
                Assert.Equal(contract.Lines[0].Oid, ((ContractLineXpo)XpoTool.Instance.GetMemberValue(occasion, "OccasionContractLine")).Oid);
                Assert.Equal(occasion.Oid, new UnitOfWork().GetObjectByKey<SalesDocument>(invoice.Oid).Lines.Single().Item.Oid);
                // Every investment line is read back; NewContract made one for each of the two
                // statuses.
                var investments = new XPCollection<InvestmentLineXpo>(new UnitOfWork()).ToList();
                Assert.Equal("OCP1001", investments.Single(l => l.Investment.Status == EInvestmentStatus.Validated).Item.Code);
                Assert.Equal("P1", investments.Single(l => l.Investment.Status == EInvestmentStatus.Warehouse).Item.Code);
            }
        }

        /// <summary>
        /// A new contract voucher with a line of serial S1 is saved; the line's item is expected to
        /// be replaced by OCP1001.
        /// </summary>
        [Fact]
        public void SavingAContractVoucher_MakesTheSecondHandItem()
        {
            int oid;
            using (var uow = new UnitOfWork()) oid = NewContract(uow);
            var vm = ViewModelFactory.CreateSingle<BaseStockDocumentViewModel>(typeof(StockDocument), null);
            vm.Entity.Type = EDocumentType.Voucher;
            vm.Entity.Contract = vm.UnitOfWork.GetObjectByKey<Contract>(oid);
            StockDocumentLine line = vm.AddLine(vm.Entity.Contract.Lines[0].Item);
            line.TrackingLinesPoco.Add(new TrackingLineDispatch(line, "S1"));
            Assert.True(vm.Save());
            Assert.Equal("OCP1001", new UnitOfWork().GetObjectByKey<StockDocument>(vm.PrimaryKey).Lines.Single().Item.Code);
        }

        /// <summary>
        /// The code is O, then C or L for an active leasing, then the base item code and a number
        /// from 1001. In the third case NewContract's item is itself OCP1001: its base P1 is kept,
        /// and since OCP1001 now exists the next number is 1002.
        /// </summary>
        [Theory]
        [InlineData("P1", false, "OCP1001")]  // first second-hand item of that item
        [InlineData("P1", true, "OLP1001")]   // contract in an active leasing
        [InlineData("OCP1001", false, "OCP1002")] // an item that is already second-hand keeps its base code
        public void SecondHandCode_PrefixAndNumber(string itemCode, bool inLeasing, string expected)
        {
            using (var uow = new UnitOfWork())
            {
                Contract contract = uow.GetObjectByKey<Contract>(NewContract(uow, itemCode, inLeasing: inLeasing));
                // The transfer is made directly, without a screen.
                DocumentOperations.Transfer(NewDeliverySlip(uow, contract, "S1"), EDocumentType.Invoice);
                Assert.NotNull(FindItem(expected));
            }
        }

        /// <summary>
        /// OCP1001 and OCP1007 exist, so the expected code is OCP1008: the number follows the
        /// highest one, not the first free one, and OCP10070 is not read as number 10070.
        /// </summary>
        [Fact]
        public void SecondHandCode_TakesTheNextNumberWhenSuchCodesExist()
        {
            using (var uow = new UnitOfWork())
            {
                Contract contract = uow.GetObjectByKey<Contract>(NewContract(uow));
                new Item(uow) { Code = "OCP1001" }; new Item(uow) { Code = "OCP1007" }; new Item(uow) { Code = "OCP10070" };
                uow.CommitChanges();
                DocumentOperations.Transfer(NewDeliverySlip(uow, contract, "S1"), EDocumentType.Invoice);
                Assert.NotNull(FindItem("OCP1008"));
            }
        }

        /// <summary>
        /// A slip line with serials S1 and S2 is transferred: exactly one refusal message is
        /// expected, no second-hand item, and an invoice that still carries P1.
        /// </summary>
        [Fact]
        public void ALineWithMoreThanOneSerial_IsRefused()
        {
            using (var uow = new UnitOfWork())
            {
                Contract contract = uow.GetObjectByKey<Contract>(NewContract(uow));
                SalesDocument invoice = DocumentOperations.Transfer(NewDeliverySlip(uow, contract, "S1", "S2"), EDocumentType.Invoice);
                // Comparing the whole list also proves no other message was logged.
                Assert.Equal(new[] { "Erreur, le système actuel ne supporte la création des articles d'occasion pour un seul article à la fois." }, _messages);
                Assert.Null(FindItem("OCP1001"));
                Assert.Equal("P1", invoice.Lines.Single().Item.Code);
            }
        }

        /// <summary>
        /// Only lines of a piano family on a slip tied to a contract make a second-hand item: the
        /// family Acces makes none, and PiaNum does only when the slip keeps its contract.
        /// </summary>
        [Theory]
        [InlineData("Acces", true)]      // not a piano family
        [InlineData("PiaNum", false)]    // a slip without contract
        [InlineData("PiaNum", true)]
        public void OnlyPianoLinesOfAContract_Qualify(string family, bool withContract)
        {
            using (var uow = new UnitOfWork())
            {
                Contract contract = uow.GetObjectByKey<Contract>(NewContract(uow, family: family));
                SalesDocument slip = NewDeliverySlip(uow, contract, "S1");
                // The contract is removed after the slip has been built and committed, so the
                // transfer sees a slip without one.
                if (!withContract) { slip.Contract = null; uow.CommitChanges(); }
                DocumentOperations.Transfer(slip, EDocumentType.Invoice);
                // The item is expected exactly when the family is not Acces and the slip has its
                // contract.
                Assert.Equal(family != "Acces" && withContract, FindItem("OCP1001") != null);
            }
        }
    }
}
