/*
 * Exercises the leasing feature end to end: MakeContract seeds the database, LeasingViewModel and
 * LeasingViewModelHelper drive the leasing, and each result is checked by reloading it in a fresh
 * PUnitOfWork. MakeContract builds a main bank with its leasing partner, an item, a contract whose
 * main line tracks a serial, a purchase invoice for that serial and, optionally, each required
 * PDF. xUnit builds one instance per test, so the constructor starts the host and swaps the nested
 * Services in as the framework's message box, validation and document manager, and Dispose puts
 * the captured ones back. While installed, prompts get a configurable answer, and messages and
 * opened documents are recorded for assertions. The menu test uninstalls these fakes to drive the
 * real main window, then installs them again before Dispose runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Mvvm;
using DevExpress.Xpo;
using DevExpress.XtraReports.UI;
using Rennovel.Framework.Business;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Interfaces.Enums;
using Rennovel.Framework.Models.Entities;
using Rennovel.Framework.Models.Entities.Concretes;
using Rennovel.Gescom.RenriBex.Enums;
using Rennovel.Gescom.RenriBex.Models.NewEntities;
using Rennovel.Gescom.RenriBex.ViewModels.Collections;
using Rennovel.Gescom.RenriBex.ViewModels.Helpers;
using Rennovel.Gescom.RenriBex.ViewModels.Singles;
using Xunit;

namespace Rennovel.Gescom.RenriBex.Tests
{
    /// <summary>Issue 5: the leasing list, the leasing screen, send / accept / deny.</summary>
    public class LeasingTests : IDisposable
    {
        /// <summary>
        /// Per-test fake services; its Messages, Opened and Answer are what the tests read and set.
        /// </summary>
        private readonly Services _services = new Services();

        public LeasingTests()
        {
            // The returned host is disposed at once, so only its start-up runs here, and it runs
            // before Install captures the framework's services.
            TestHost.Start().Dispose();
            _services.Install();
        }

        /// <summary>
        /// Restores the three services captured by the last Install, so the fakes do not outlive
        /// the test.
        /// </summary>
        public void Dispose() => _services.Uninstall();

        // A main bank with its leasing partner, and a complete contract whose main line holds a piano with serial SN1,
        // bought on a purchase invoice; the PDFs are there.
        private static int MakeContract(Session uow, string code, string serial = "SN1", string itemCode = "PIA-U3", bool partner = true,
            EContractState state = EContractState.Complete, bool signedPdf = true, bool invoicePdf = true, bool proofPdf = true)
        {
            // Reuses the main bank when one already exists, so several contracts made in one test
            // share a single bank and leasing partner.
            var bank = uow.FindObject<Bank>(new DevExpress.Data.Filtering.BinaryOperator(nameof(Bank.IsMain), true))
                       ?? new Bank(uow) { Code = "BNP", Name = "BNP", IsMain = true };
            // The partner is only added when missing: partner false leaves a new bank without one,
            // but it never removes a partner an earlier call created.
            if (partner && bank.LeasingPartner == null) bank.LeasingPartner = new Partner(uow) { Code = "BNP_LEASING", Name = "BNP" };
            // Contracts with the same item code share one Item, while a different code gives a new
            // item; the manufacturer and description set here reappear in the sales invoice text
            // checked in the acceptance test.
            var item = uow.FindObject<Item>(new DevExpress.Data.Filtering.BinaryOperator(nameof(Item.Code), itemCode))
                       ?? new Item(uow) { Code = itemCode, Description = "Piano droit U3", TrackingType = EItemTrackingType.NumSerie, Manufacturer = new Manufacturer(uow) { Code = "YAM", Name = "Yamaha" } };
            var contract = new Contract(uow) { Code = code, ContractState = state };
            var line = new ContractLineXpo(uow) { Contract = contract, Item = item };
            // With a null serial the main line gets no tracking line at all.
            if (serial != null) new ContractTrackingLineDispatchXpo(uow) { Line = line, TrackingNumber = serial };
            contract.MainLine = line;
            if (signedPdf) new ContractBlob(uow) { Contract = contract, Type = EBlobType.Pdf, TechnicalName = "SignedContract", Content = Pdf() };
            // Each contract gets its own purchase invoice, coded from the contract code, with one
            // line at 6000 incl. VAT and 20% VAT. Two contracts with the same serial therefore put
            // that serial on two purchase invoices.
            var invoice = new PurchaseDocument(uow) { Code = "FF-" + code, Type = DocumentType.PurchaseInvoice, Date = DateTime.Today };
            var purchaseLine = new PurchaseDocumentLineXpo(uow) { Document = invoice, Item = item, VatRate = 20, SellPriceTTC = 6000 };
            // The purchase tracking line is always created, with an empty number when no serial is
            // given.
            new PurchaseDocumentTrackingLineDispatchXpo(uow) { Line = purchaseLine, TrackingNumber = serial ?? "" };
            if (invoicePdf) new PurchaseDocumentBlob(uow) { PurchaseDocument = invoice, Type = EBlobType.Pdf, TechnicalName = "Invoice", Content = Pdf() };
            if (proofPdf) new PurchaseDocumentBlob(uow) { PurchaseDocument = invoice, Type = EBlobType.Pdf, TechnicalName = "ProofOfPayment", Content = Pdf() };
            ((UnitOfWork)uow).CommitChanges();
            // Read after the commit, so this is the persisted key that later units of work can
            // load.
            return contract.Oid;
        }

        /// <summary>
        /// Exports an empty report to PDF, giving real PDF bytes for every blob a check requires.
        /// </summary>
        private static byte[] Pdf()
        {
            var m = new System.IO.MemoryStream();
            new XtraReport().ExportToPdf(m);
            return m.ToArray();
        }

        /// <summary>A leasing saved through its screen's view model with these contracts.</summary>
        private static LeasingViewModel Open() => ViewModelFactory.CreateSingle<LeasingViewModel>(typeof(Leasing), null);

        private static LeasingViewModel NewLeasing(params int[] contractOids)
        {
            var vm = Open();
            for (int i = 0; i < contractOids.Length; i++) vm.Entity.LinesPoco[i].ContractOid = contractOids[i];
            Assert.True(vm.Save());
            return vm;
        }

        /// <summary>
        /// Matches the contextual action by its exact text; Single throws when none or several
        /// match.
        /// </summary>
        private static Rennovel.Framework.Business.Command.ActionBase Action(LeasingViewModel vm, string text)
            => vm.ContextualActions.OfType<Rennovel.Framework.Business.Command.ActionBase>().Single(a => a.Text == text);

        /// <summary>
        /// A new unit of work on each call, so it shows only what was committed, not the view
        /// model's in-memory state.
        /// </summary>
        private static Leasing Load(int oid) => new PUnitOfWork().GetObjectByKey<Leasing>(oid);

        [Fact]
        public void NewLeasing_StartsInTheStudyWithTheMainBankTheDefaultReportAndTwentyLines()
        {
            // A contract is made first so that a main bank exists for the new leasing to default
            // to.
            using (var uow = new PUnitOfWork()) MakeContract(uow, "CT1");
            var vm = Open();
            Assert.Equal(ELeasingStatus.InTheStudy, vm.Entity.Status);
            Assert.Equal("BNP", vm.Entity.Bank.Code);
            Assert.Equal(EReportsRepositoryType.Leasing, vm.Entity.Report.Type);
            Assert.Equal(20, vm.Entity.LinesPoco.Count);
        }

        [Fact]
        public void Save_GivesTheCode_LinksTheContracts_StoresThePdfs_AndDropsTheEmptyLines()
        {
            int c1, c2, c3, c4;
            // Distinct serials SN1 to SN4, so each contract's serial is on exactly one purchase
            // invoice.
            using (var uow = new PUnitOfWork()) { c1 = MakeContract(uow, "CT1"); c2 = MakeContract(uow, "CT2", "SN2"); c3 = MakeContract(uow, "CT3", "SN3"); c4 = MakeContract(uow, "CT4", "SN4"); }
            var vm = Open();
            vm.Entity.LinesPoco[0].ContractOid = c1;
            vm.ContractBlob.Name = "contrat.pdf"; vm.ContractBlob.Content = Pdf(); vm.ContractBlob.BlobType = EBlobType.Pdf;
            vm.AmortizationBlob.Name = "amortissement.pdf"; vm.AmortizationBlob.Content = Pdf(); vm.AmortizationBlob.BlobType = EBlobType.Pdf;
            Assert.True(vm.Save());
            // Codes follow save order: this leasing, saved second, takes the next number after the
            // first one.
            Assert.Equal("LEAS000002", NewLeasing(c2).Entity.Code);

            var leasing = Load(vm.Entity.Oid);
            Assert.Equal("LEAS000001", leasing.Code);
            var line = leasing.Lines.Single();
            leasing.Entity = leasing; line.Entity = line; // the extension interface's setter
            Assert.True(line.Contract.IsInActiveLeasing);
            Assert.Same(line, line.Contract.LeasingLine);
            // The actual names are sorted, so the expected array lists them in sorted order, not
            // in the order the blobs were set.
            Assert.Equal(new[] { LeasingViewModel.PDF_AMORTIZATION_NAME, LeasingViewModel.PDF_CONTRACT_NAME }, leasing.Blobs.Select(b => b.TechnicalName).OrderBy(n => n));
            Assert.Equal(21, vm.Entity.LinesPoco.Count); // the saved line, then twenty empty ones again

            // after a save, a line filled (or several contracts picked) is still a change to save first
            vm.Entity.LinesPoco[1].ContractOid = c3;
            // The fake answers Yes to the prompt, so the pending line is saved and the leasing now
            // holds two lines.
            Assert.True(vm.SaveIfNeeded("Sauvegarder ?", "")); Assert.Equal(2, Load(vm.Entity.Oid).Lines.Count);
            vm.FocusedLine = vm.Entity.LinesPoco[2]; vm.AddMultipleLines(new List<object> { c4 });
            Assert.True(vm.SaveIfNeeded("Sauvegarder ?", "")); Assert.Equal(3, Load(vm.Entity.Oid).Lines.Count);
        }

        [Fact]
        public void SameContractTwice_IsRefusedWithItsMessage()
        {
            int c1, c2;
            using (var uow = new PUnitOfWork()) { c1 = MakeContract(uow, "CT1"); c2 = MakeContract(uow, "CT2", "SN2"); }
            var vm = Open();
            vm.Entity.LinesPoco[0].ContractOid = c1;
            vm.Entity.LinesPoco[1].ContractOid = c1;
            Assert.False(vm.Save());
            Assert.Contains(vm.ValidationErrors, e => e.Contains("Le contrat CT1 a été sélectionné 2 fois"));
            // ContractOid -1 empties the duplicate line, so the save now succeeds with CT1 alone.
            vm.Entity.LinesPoco[1].ContractOid = -1; Assert.True(vm.Save()); // after a save, the reloaded CT1 line keeps the rule
            vm.FocusedLine = vm.Entity.LinesPoco[1]; vm.AddMultipleLines(new List<object> { c2, c1 });
            Assert.False(vm.Save());

            vm = Open(); vm.InsertLine(); vm.InsertLine(); // no line focused: added at the end, each with the rule
            // Indices 20 and 21 are the two inserted lines, after the twenty a new leasing starts
            // with.
            vm.Entity.LinesPoco[20].ContractOid = c2; vm.Entity.LinesPoco[21].ContractOid = c2;
            Assert.False(vm.Save());
        }

        [Fact]
        public void ContractList_OffersFreeCompleteOrApprovedContractsWithoutSecondHandItems_AndTheLeasingsOwn()
        {
            int own;
            using (var uow = new PUnitOfWork())
            {
                // Six contracts, each covering one case of the filter: complete, approved, draft,
                // two items with codes starting OC and OL, and one already taken by another
                // leasing.
                own = MakeContract(uow, "OWN");
                MakeContract(uow, "APPROVED", "SN2", state: EContractState.Approved);
                MakeContract(uow, "DRAFT", "SN3", state: EContractState.Draft);
                MakeContract(uow, "OC", "SN4", itemCode: "OCPIA-U3");
                MakeContract(uow, "OL", "SN5", itemCode: "OLPIA-U3");
                MakeContract(uow, "TAKEN", "SN6");
            }
            // Puts TAKEN in an active leasing first, so the list must leave it out.
            NewLeasing(new PUnitOfWork().FindObject<Contract>(new DevExpress.Data.Filtering.BinaryOperator("Code", "TAKEN")).Oid);
            // OWN is in the leasing under test, and it must still be offered there.
            var vm = NewLeasing(own);
            XPView rows = null;
            // rows stays null if GenerateContracts raises no event; the Cast below would then
            // throw.
            vm.ContractsGenerated += (s, e) => rows = e.XpView;
            vm.GenerateContracts(null, null);
            // Only APPROVED and OWN are left: DRAFT is out by its state, OC and OL by their items,
            // and TAKEN by the other leasing.
            Assert.Equal(new[] { "APPROVED", "OWN" }, rows.Cast<ViewRecord>().Select(r => (string)r["Code"]).OrderBy(c => c));
        }

        [Fact]
        public void DeleteLines_FreesTheirContracts_OnlyInTheStudy()
        {
            int c1;
            using (var uow = new PUnitOfWork()) c1 = MakeContract(uow, "CT1");
            var vm = NewLeasing(c1);
            // Selects the only saved line before asking whether it can be deleted.
            vm.SelectedLines = new List<Models.Classes.LeasingLine> { vm.Entity.LinesPoco[0] };
            Assert.True(vm.CanDeleteLines());
            vm.DeleteLines();
            Assert.True(vm.Save());
            Assert.Empty(Load(vm.Entity.Oid).Lines);
            // Once saved, the deleted line's contract is no longer in an active leasing.
            Assert.False(new PUnitOfWork().GetObjectByKey<Contract>(c1).IsInActiveLeasing);

            // The status is changed in memory only; CanDeleteLines reads it from the entity and
            // refuses.
            vm.Entity.Status = ELeasingStatus.InAnalysis;
            vm.SelectedLines = new List<Models.Classes.LeasingLine> { vm.Entity.LinesPoco[0] };
            Assert.False(vm.CanDeleteLines());
        }

        [Fact]
        public void Send_GoesInAnalysis_AndOpensTheJoinedReport()
        {
            int c1;
            using (var uow = new PUnitOfWork()) { MakeContract(uow, "CT0"); c1 = MakeContract(uow, "CT1"); } // SN1 bought back: on two purchase invoices
            var vm = NewLeasing(c1);
            Action(vm, "Lancer la demande").Execute(); // nothing left to save: no question first; the open screen shows the new state
            // No message starting with the send-precondition text was shown, so the checks passed.
            Assert.DoesNotContain(_services.Messages, m => m.StartsWith("Pour pouvoir envoyer"));
            Assert.Equal(ELeasingStatus.InAnalysis, vm.Entity.Status);
            // After sending, accept is enabled and the send action is hidden on the same screen.
            Assert.True(Action(vm, "Accepter le leasing").Enabled && !Action(vm, "Lancer la demande").Visible);

            var leasing = Load(vm.Entity.Oid);
            Assert.Equal(ELeasingStatus.InAnalysis, leasing.Status);
            Assert.NotNull(leasing.DateSent);
            // Exactly one document was opened, recorded by the fake as its type and parameter, and
            // the parameter is the report.
            var (type, report) = _services.Opened.Single();
            Assert.Equal("ReportViewer", type);
            // Three detail bands for one contract; the acceptance test below expects eight for two
            // accepted contracts.
            Assert.Equal(3, ((XtraReport)report).Bands.OfType<DetailReportBand>().Count());

            // "Regénérer les documents" through the ERP's report viewer: the joined PDF in a file, and where it is.
            FrameworkServices.DocumentManagerService = new DocumentManagerService { CreateViews = false };
            // The real document manager set just above creates no views, so this report is not
            // recorded in Opened; Dispose still restores the service Install captured.
            LeasingViewModelHelper.ShowGeneratedDocuments(vm, leasing);
            // Takes the text after the first occurrence of the word as the file path; a message
            // without it makes index 1 throw.
            string file = _services.Messages.Last().Split(new[] { "fichier " }, StringSplitOptions.None)[1];
            // The file must start with the PDF signature bytes.
            Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(System.IO.File.ReadAllBytes(file), 0, 4));
        }

        /// <summary>
        /// Each row names one fault and a fragment of the message the send must show for it.
        /// </summary>
        [Theory]
        [InlineData("partner", "Le partenaire de leasing pour la banque BNP n'existe pas")]
        [InlineData("mainline", "Pas de ligne principale pour le contrat CT1")]
        [InlineData("noserialitem", "ne contient pas d'article avec numéro de série mais un article de type Aucun")]
        [InlineData("noserial", "contient un article sans numéro de série spécifié")]
        [InlineData("nopurchase", "mais seulement 0 lié(s) à une facture d'achat. Numéro de série manquant : SN1")]
        [InlineData("investment", "Impossible de créer une demande de leasing pour des contrats en investissement ! Investissements concernés : INV1")]
        [InlineData("signed", "le contrat CT1 ne contient pas de document PDF")]
        [InlineData("invoice", "ne contient pas le PDF de la facture d'achat")]
        [InlineData("proof", "ne contient pas le PDF de la preuve de paiement")]
        [InlineData("twice", "Le contrat CT1 a été sélectionné 2 fois")] // checks passed, the save refused
        public void Send_ListsEachFailedCheck_AndChangesNothing(string fault, string message)
        {
            int c1;
            using (var uow = new PUnitOfWork())
            {
                // Each flag turns off the bank's partner or one PDF only when its own fault is
                // under test.
                c1 = MakeContract(uow, "CT1", partner: fault != "partner", signedPdf: fault != "signed", invoicePdf: fault != "invoice", proofPdf: fault != "proof");
                var contract = uow.GetObjectByKey<Contract>(c1);
                if (fault == "mainline") contract.MainLine = null;
                if (fault == "noserialitem") contract.MainLine.Item.TrackingType = EItemTrackingType.None;
                // Deleting the only tracking line leaves the main line without a serial.
                if (fault == "noserial") contract.MainLine.TrackingLines.Single().Delete();
                // The single purchase tracking line no longer carries SN1, so no purchase invoice
                // matches the contract's serial.
                if (fault == "nopurchase") new XPCollection<PurchaseDocumentTrackingLineDispatchXpo>(uow).Single().TrackingNumber = "OTHER";
                // An investment in the Warehouse status holds the same item and serial SN1.
                if (fault == "investment")
                    new InvestmentLineXpo(uow) { Investment = new Investment(uow) { Code = "INV1", Status = EInvestmentStatus.Warehouse }, Item = contract.MainLine.Item, TrackingNumber = "SN1" };
                uow.CommitChanges();
            }
            // Saved while still valid. For the twice fault a second line with the same contract is
            // then written straight to the database, past the view model's duplicate check.
            var vm = NewLeasing(c1);
            if (fault == "twice")
                using (var uow = new PUnitOfWork()) { new LeasingLineXpo(uow) { Leasing = uow.GetObjectByKey<Leasing>(vm.Entity.Oid), Contract = uow.GetObjectByKey<Contract>(c1) }; uow.CommitChanges(); }
            LeasingViewModelHelper.SendLeasing(vm, vm.Entity);
            Assert.Contains(_services.Messages, m => m.Contains(message));
            // Reloaded from the database: a failed send leaves the leasing in the study.
            Assert.Equal(ELeasingStatus.InTheStudy, Load(vm.Entity.Oid).Status);
            // Nothing is opened when the send stops.
            Assert.Empty(_services.Opened);
        }

        [Fact]
        public void Send_AsksFirst_AndNoStopsIt()
        {
            int c1;
            using (var uow = new PUnitOfWork()) c1 = MakeContract(uow, "CT1");
            var vm = NewLeasing(c1);
            // Every confirmation now returns No, which the send must treat as a stop.
            _services.Answer = MessageResult.No;
            LeasingViewModelHelper.SendLeasing(vm, vm.Entity);
            Assert.Equal(ELeasingStatus.InTheStudy, Load(vm.Entity.Oid).Status);
        }

        [Fact]
        public void Accept_MakesOneSalesInvoicePerSerial_ToTheBanksLeasingPartner()
        {
            int c1, c2;
            using (var uow = new PUnitOfWork()) { c1 = MakeContract(uow, "CT1"); c2 = MakeContract(uow, "CT2", "SN2"); }
            var vm = NewLeasing(c1, c2);
            LeasingViewModelHelper.SendLeasing(vm, vm.Entity);
            // Accepting a leasing requires it to be sent first.
            Action(vm, "Accepter le leasing").Execute();
            Assert.Equal(ELeasingStatus.Accepted, vm.Entity.Status);
            // Once accepted, the leasing can no longer be refused.
            Assert.False(Action(vm, "Refuser le leasing").Enabled);

            var leasing = Load(vm.Entity.Oid);
            Assert.Equal(ELeasingStatus.Accepted, leasing.Status);
            Assert.NotNull(leasing.DateAcceptedOrDenied);
            // Two contracts, one serial each, give two invoices.
            Assert.Contains(_services.Messages, m => m.Contains("2 factures ont été générées."));
            // Each leasing line keeps its own sales invoices, and CT1's single serial gives
            // exactly one.
            var invoice = leasing.Lines.First(l => l.Contract.Code == "CT1").SalesInvoices.Single();
            Assert.Equal("BNP_LEASING", invoice.Partner.Code);
            var line = invoice.Lines.Single();
            // Carriage returns are removed so the expected text holds whatever line endings the
            // description uses.
            Assert.Equal("VENTES PIANOS NEUFS VIA BNP\nYamaha\n\nPiano droit U3\nN° de série : SN1 ", line.DescriptionClear.Replace("\r", ""));
            // Price and VAT rate are those of the purchase line that carries the serial.
            Assert.Equal(6000, line.SellPriceTTC);
            Assert.Equal(20, line.VatRate);

            // Cleared so that Single below counts only the report of this call.
            _services.Opened.Clear();
            LeasingViewModelHelper.ShowGeneratedDocuments(vm, leasing);
            // Eight bands for the two accepted contracts, against three for one contract before
            // acceptance.
            Assert.Equal(8, ((XtraReport)_services.Opened.Single().Item2).Bands.OfType<DetailReportBand>().Count());

            // Moves SN1 off its purchase invoice in the database, to see which documents are still
            // joined.
            using (var uow = new PUnitOfWork()) { new XPCollection<PurchaseDocumentTrackingLineDispatchXpo>(uow).Single(t => t.TrackingNumber == "SN1").TrackingNumber = "OTHER"; uow.CommitChanges(); }
            _services.Opened.Clear();
            LeasingViewModelHelper.ShowGeneratedDocuments(vm, leasing); // SN1 on no purchase invoice now: its sales invoice and the signed contract still
            // Two bands fewer than the eight above, matching the two PDFs held on the purchase
            // invoice that no longer carries SN1.
            Assert.Equal(6, ((XtraReport)_services.Opened.Single().Item2).Bands.OfType<DetailReportBand>().Count());
        }

        [Fact]
        public void Deny_FreesTheContracts()
        {
            int c1;
            using (var uow = new PUnitOfWork()) c1 = MakeContract(uow, "CT1");
            var vm = NewLeasing(c1);
            LeasingViewModelHelper.SendLeasing(vm, vm.Entity);
            LeasingViewModelHelper.DenyLeasing(vm.Entity);
            var leasing = Load(vm.Entity.Oid);
            Assert.Equal(ELeasingStatus.Denied, leasing.Status);
            Assert.NotNull(leasing.DateAcceptedOrDenied);
            Assert.False(leasing.Lines.Single().Contract.IsInActiveLeasing);
        }

        [Fact]
        public void Menu_TreatmentsLeasings_OpensTheListWithItsStatusTabs()
        {
            int c1;
            using (var uow = new PUnitOfWork()) c1 = MakeContract(uow, "CT1");
            NewLeasing(c1);
            int c2, c3, c4;
            using (var uow = new PUnitOfWork()) { c2 = MakeContract(uow, "CT2", "SN2"); c3 = MakeContract(uow, "CT3", "SN3"); c4 = MakeContract(uow, "CT4", "SN4"); }
            // The fakes are removed so the main window below uses the real framework services.
            _services.Uninstall();
            using (var main = TestHost.Start(false))
            {
                main.Show();
                main.FindMenu("mnuTreatmentsLeasing").PerformClick();
                // The last document is the one opened by the menu click.
                var doc = FrameworkServices.DocumentManagerService.Documents.Last();
                var view = Assert.IsType<Rennovel.Gescom.RenriBex.Views.List.LeasingListView>(((ViewDocument)doc).View);
                var list = Assert.IsType<LeasingListReadOnlyViewModel>(doc.Content);
                Assert.Equal("Liste des leasing", view.Text);
                Assert.Equal(new[] { "A l'étude", "En cours d'analyse", "Acceptées", "Refusées", "Tous" }, view.TabControl.TabPages.Cast<System.Windows.Forms.TabPage>().Select(t => t.Text));
                Assert.Equal(new[] { "Lancer la demande" }, view.ActionBarItems.Select(a => a.Action.Text));
                // Only the leasing saved at the start of the test exists, and it sits in the first
                // tab.
                Assert.Single(list.Entities);
                Assert.Equal("A l'étude", view.Grid.Rows[0].Cells["Status"].FormattedValue);
                // The second tab lists no leasing, and its action bar switches to the three
                // actions of a sent leasing.
                view.TabControl.SelectedIndex = 1;
                Assert.Empty(list.Entities);
                Assert.Equal(new[] { "Regénérer les documents", "Accepter le leasing", "Refuser le leasing" }, view.ActionBarItems.Select(a => a.Action.Text));
                view.TabControl.SelectedIndex = 4;
                Assert.Single(list.Entities);
                // Four items on the all tab, as many as the study tab's one and the analysis tab's
                // three together.
                Assert.Equal(4, view.ActionBarItems.Count);

                view.BtnNew.PerformClick();
                var edit = Assert.IsType<Rennovel.Gescom.RenriBex.Views.Edit.LeasingEditView>(((ViewDocument)FrameworkServices.DocumentManagerService.Documents.Last()).View);
                var screen = Assert.IsType<LeasingViewModel>(FrameworkServices.DocumentManagerService.Documents.Last().Content);
                Assert.Equal(ELeasingStatus.InTheStudy, screen.Entity.Status);
                Assert.Equal("A l'étude", edit.Controls.Find("comboStatus", true).Single().Text);
                var grid = edit.Controls.Find("leasingGrid", true).OfType<Rennovel.Gescom.RenriBex.Controls.LeasingGrid>().Single().Grid;
                Assert.Equal(20, grid.Rows.Count);
                grid.CurrentCell = grid.Rows[0].Cells[0]; // a user types an offered contract's code in the contract cell
                // The code typed in the cell is resolved to that contract's key on the line.
                grid.BeginEdit(true); grid.EditingControl.Text = "CT2"; grid.EndEdit();
                Assert.Equal(c2, screen.Entity.LinesPoco[0].ContractOid);
                Assert.True(screen.Save());
                Assert.Equal("CT2", Load(screen.Entity.Oid).Lines.Single().Contract.Code);

                // the contract cell's menu (right click): pick several contracts, open the line's one, a new one fills a line once saved
                var lookup = edit.Controls.Find("leasingGrid", true).OfType<Rennovel.Gescom.RenriBex.Controls.LeasingGrid>().Single().RepositoryLookupFieldContract;
                // Selects the row's contract cell, shows that cell's menu, clicks the item with
                // the given text and closes the menu.
                void Click(int row, string text)
                {
                    grid.CurrentCell = grid.Rows[row].Cells[0];
                    var menu = lookup.GetCellMenu(grid.CurrentCell);
                    menu.Show(grid, System.Drawing.Point.Empty);
                    menu.Items.Cast<System.Windows.Forms.ToolStripItem>().Single(i => i.Text == text).PerformClick();
                    menu.Close();
                }
                // Subscribed before the click because the selection dialog is modal: Pick runs on
                // an idle cycle while it is open.
                System.Windows.Forms.Application.Idle += Pick; // the user picks CT3 and CT4 in the list
                void Pick(object s, EventArgs e)
                {
                    var form = System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().LastOrDefault(f => f.Text == "Sélectionner");
                    if (form == null) return;
                    // Unsubscribes on the first cycle that finds the dialog, so later idle cycles
                    // do nothing.
                    System.Windows.Forms.Application.Idle -= Pick;
                    var list = form.Controls.OfType<System.Windows.Forms.ListBox>().Single();
                    foreach (string code in new[] { "CT3", "CT4" }) list.SelectedItems.Add(code);
                    // Setting DialogResult on a modal form closes it and returns OK to the code
                    // that opened it.
                    form.DialogResult = System.Windows.Forms.DialogResult.OK;
                }
                Click(1, "Sélectionner…");
                // CT3 and CT4 join CT2, giving three filled lines.
                Assert.Equal(new[] { c2, c3, c4 }, screen.Entity.LinesPoco.Select(l => l.ContractOid).Where(o => o > 0).OrderBy(o => o));
                // The grid shows one row for every line, including the ones the pick added.
                Assert.Equal(screen.Entity.LinesPoco.Count, grid.Rows.Count);
                Click(0, "Modifier…");
                // Modifier opens the contract of the clicked row, here CT2.
                Assert.Equal(c2, Assert.IsType<Rennovel.Framework.Business.Controllers.ContractViewModel>(FrameworkServices.DocumentManagerService.Documents.Last().Content).Entity.Oid);
                Click(2, "Nouveau…");
                var contract = Assert.IsType<Rennovel.Framework.Business.Controllers.ContractViewModel>(FrameworkServices.DocumentManagerService.Documents.Last().Content);
                contract.Entity.Code = "CT5";
                Assert.True(contract.Save());
                Assert.Equal(contract.Entity.Oid, screen.Entity.LinesPoco[2].ContractOid);
                Assert.Equal("CT5", grid.Rows[2].Cells[0].FormattedValue);
                Click(3, "Nouveau…"); screen.FocusedLine = null; // no leasing line focused when the new contract is saved: it goes last
                contract = (Rennovel.Framework.Business.Controllers.ContractViewModel)FrameworkServices.DocumentManagerService.Documents.Last().Content;
                contract.Entity.Code = "CT6";
                Assert.True(contract.Save());
                Assert.Equal(contract.Entity.Oid, screen.Entity.LinesPoco.Last().ContractOid);
                // A list view built for preloading hides the duplicate button.
                using (var preloaded = new Rennovel.Gescom.RenriBex.Views.List.LeasingListView(new Rennovel.Framework.View.AppPerfPreLoad()))
                    Assert.Equal(DevExpress.XtraBars.BarItemVisibility.Never, preloaded.BtnDuplicate.Visibility);
                // Closes every open document before the fakes go back in.
                foreach (var d in FrameworkServices.DocumentManagerService.Documents.ToList()) d.Close();
            }
            // Installs the fakes again, so Dispose restores services as it does in every other
            // test.
            _services.Install();
        }

        /// <summary>The services the view models reach: answers Yes, keeps the messages and the documents opened.</summary>
        private class Services : IMessageBoxService, IValidationService, IDocumentManagerService
        {
            /// <summary>
            /// The result every ShowMessage call returns; Yes unless a test sets another.
            /// </summary>
            public MessageResult Answer = MessageResult.Yes;
            /// <summary>
            /// Text from ShowMessage and ShowAndLog, in the order shown.
            /// </summary>
            public readonly List<string> Messages = new List<string>();
            /// <summary>
            /// One entry per CreateDocument call, holding its document type and parameter; the view
            /// model passed in is not kept.
            /// </summary>
            public readonly List<(string, object)> Opened = new List<(string, object)>();
            /// <summary>
            /// The services that were in place at Install, for Uninstall to put back.
            /// </summary>
            private IMessageBoxService _box; private IValidationService _validation; private IDocumentManagerService _documents;

            public void Install()
            {
                // Captured before replacing, so Uninstall can restore them.
                _box = FrameworkServices.MessageBoxService; _validation = FrameworkServices.ValidationService; _documents = FrameworkServices.DocumentManagerService;
                FrameworkServices.MessageBoxService = this; FrameworkServices.ValidationService = this; FrameworkServices.DocumentManagerService = this;
            }
            public void Uninstall() { FrameworkServices.MessageBoxService = _box; FrameworkServices.ValidationService = _validation; FrameworkServices.DocumentManagerService = _documents; }

            /// <summary>
            /// Records the text and returns Answer; caption, buttons and icon are ignored.
            /// </summary>
            public MessageResult ShowMessage(string text, string caption, MessageButton button, MessageIcon icon, MessageResult defaultResult) { Messages.Add(text); return Answer; }
            public void ShowAndLog(string message) => Messages.Add(message);
            /// <summary>
            /// Records the request and returns an inert document, so no view is ever built.
            /// </summary>
            public IDocument CreateDocument(string documentType, object viewModel, object parameter, object parentViewModel)
            {
                Opened.Add((documentType, parameter));
                return new Document();
            }
            public IDocument ActiveDocument { get; set; }
            /// <summary>
            /// Always empty, so code looking for open documents through this service finds none.
            /// </summary>
            public IEnumerable<IDocument> Documents => Enumerable.Empty<IDocument>();

            /// <summary>
            /// Content is always null, and Show, Hide and Close do nothing.
            /// </summary>
            private class Document : IDocument
            {
                public object Id { get; set; }
                public object Title { get; set; }
                public object Content => null;
                public bool DestroyOnClose { get; set; }
                public void Show() { }
                public void Hide() { }
                public void Close(bool force = true) { }
            }
        }
    }
}
