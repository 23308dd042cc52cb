/*
 * Checks the leasing report added to the ERP's report list: its node in the report tree, the
 * single accounting type behind it, and the ReportDataLeasing it produces for a year. NewContract
 * and Invoice build contracts with a leasing status, serial numbers, matching purchase invoices
 * and sales invoices. Generate runs ReportListViewModel.GenerateDataSource with the only
 * accounting type for a year, and Codes sorts the contract codes so assertions do not depend on
 * the data source's order. Each test commits its seed data before generating, because the view
 * model reads from the store.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using DevExpress.Xpo;
using System.Windows.Forms;
using Rennovel.Framework.Business;
using Rennovel.Framework.Business.Controllers.Special.Reports;
using Rennovel.Framework.Business.Reports.ReportArchitecture;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Interfaces.Enums;
using Rennovel.Framework.Models.Entities;
using Rennovel.Gescom.RenriBex.Enums;
using Rennovel.Gescom.RenriBex.Models.NewEntities;
using Rennovel.Framework.View;
using Rennovel.Framework.View.Reports;
using Rennovel.Gescom.RenriBex.Reports;
using Rennovel.Gescom.RenriBex.Views.Extensions;
using Xunit;

namespace Rennovel.Gescom.RenriBex.Tests
{
    /// <summary>Issue 9: the report "Pianos en leasing repris et/ou vendus" in the report list, and its data.</summary>
    public class ReportTests
    {
        /// <summary>
        /// ReportId is the key of the report's node in the tree and Title the name it shows.
        /// </summary>
        private const string ReportId = "1DYNTKNTK3", Title = "Pianos en leasing repris et/ou vendus";
        /// <summary>
        /// The extension's GuidAttribute value, which the report node exposes as its version and
        /// the data source as its ExtensionGuid.
        /// </summary>
        private static string Guid => TestHost.Extension.GetCustomAttribute<GuidAttribute>().Value;

        /// <summary>A contract of a leasing with the given status, its main line with the serial numbers (else its code), each bought on a purchase invoice "FF" + serial.</summary>
        private static Contract NewContract(UnitOfWork uow, string code, ELeasingStatus? status = ELeasingStatus.Accepted, params string[] serials)
        {
            var contract = new Contract(uow) { Code = code };
            // Takes an existing Item when FindObject returns one, otherwise creates one coded
            // PIANO.
            var line = new ContractLineXpo(uow) { Contract = contract, Item = uow.FindObject<Item>(null) ?? new Item(uow) { Code = "PIANO" } };
            // Without serials the contract code stands in as the only serial: NewContract(uow,
            // "CT1") gets tracking number CT1 and purchase invoice FFCT1.
            foreach (string serial in serials.Length == 0 ? new[] { code } : serials)
            {
                new ContractTrackingLineDispatchXpo(uow) { Line = line, TrackingNumber = serial };
                // Each serial gets its own purchase invoice, linked through a tracking dispatch
                // with the same number; the report matches a contract's serial to its purchase
                // invoice this way.
                var invoice = new PurchaseDocument(uow) { Code = "FF" + serial, Type = EDocumentType.PurchaseInvoice };
                new PurchaseDocumentTrackingLineDispatchXpo(uow) { TrackingNumber = serial, Line = new PurchaseDocumentLineXpo(uow) { Document = invoice, Item = line.Item } };
            }
            contract.MainLine = line;
            // A null status leaves the contract without a leasing line, which keeps it out of the
            // yearly data.
            if (status != null)
                contract.LeasingLine = new LeasingLineXpo(uow) { Contract = contract, Leasing = new Leasing(uow) { Status = status.Value } };
            return contract;
        }

        /// <summary>
        /// The invoice code is FA followed by the year and its date falls inside that year; passing
        /// another document type builds a document that should not count as an invoice.
        /// </summary>
        private static SalesDocument Invoice(UnitOfWork uow, Contract contract, int year, EDocumentType type = EDocumentType.Invoice)
            => new SalesDocument(uow) { Code = "FA" + year, Type = type, Date = new DateTime(year, 6, 1), Contract = contract };

        /// <summary>
        /// A new view model each time, so every call reads the store as it stands after the test's
        /// commits.
        /// </summary>
        private static ReportDataLeasing Generate(int year)
        {
            var vm = new ReportListViewModel();
            // Single also checks that the extension registers exactly one accounting type.
            return (ReportDataLeasing)vm.GenerateDataSource(vm.AccountingTypes.Single(), year);
        }

        private static string[] Codes(ReportDataLeasing data) => data.Contracts.Cast<Contract>().Select(c => c.Code).OrderBy(c => c).ToArray();

        [Fact]
        public void ReportList_ShowsTheLeasingReportUnderSalesByFamily_AndOffersItsType()
        {
            TestHost.Start().Dispose();
            var vm = new ReportListViewModel();
            ReportNode node = vm.ReportsTree.Find(ReportId);
            Assert.Equal(Title, node.Name);
            // The node must hang under a given existing parent and be listed among its children.
            Assert.Same(vm.ReportsTree.Find("txoHVdI0JC"), node.Parent);
            Assert.Contains(node, node.Parent.Children);
            // Type 1 is the accounting type of this report, and the version is the extension's
            // Guid.
            Assert.Equal((1, Guid), (node.Type, node.Version));
            Assert.Equal((1, Title, Guid), vm.AccountingTypes.Select(t => (t.Type, t.Name, t.ExtensionGuid)).Single());
        }

        [Fact]
        public void ReportListScreen_FromTheMainMenu_ShowsTheNodeAndTheExtension_AndWritesTheReportOfAYear()
        {
            using (MainView main = TestHost.Start())
            {
                FrameworkServices.MessageBoxService = new Messages();
                main.Show();
                // The contract's last invoice lies in the chosen year, which is what puts CT1 in
                // the printed report.
                using (var uow = new UnitOfWork()) { NewContract(uow, "CT1").LastInvoice = Invoice(uow, null, 2024); uow.CommitChanges(); }
                main.FindMenu("mnuErpReports").PerformClick();
                var list = (ReportListView)((ViewDocument)FrameworkServices.DocumentManagerService.ActiveDocument).View;
                TreeNode node = list.Tree.Nodes.Find(ReportId, true).Single();
                Assert.Equal(("txoHVdI0JC", Title), (node.Parent.Name, node.Text));
                Assert.IsType<ReportListExtension>(list.Extensions.Single());

                list.Tree.SelectedNode = node;
                // The preview uses the selected node and the year box, so both are set before
                // clicking.
                list.Year.Value = 2024;
                list.BtnPreview.PerformClick();
                var viewer = (ReportViewerDocument)FrameworkServices.DocumentManagerService.ActiveDocument;
                // The preview writes a report file and shows it; its text must carry the report
                // title, the contract code and the chosen year.
                Assert.True(System.IO.File.Exists(viewer.FilePath));
                Assert.StartsWith(Title, viewer.Text);
                Assert.Contains("Code = CT1", viewer.Text);
                Assert.Contains("SelectedYear : 2024", viewer.Text);
                list.Close();
            }
        }

        [Fact]
        public void DataSource_GivesTheYearsContracts_WithTheirLastOccasionAndPurchaseInvoice()
        {
            TestHost.Start().Dispose();
            using (var uow = new UnitOfWork())
            {
                // A purchase order of type Voucher carrying the same serial SN1 must not be taken
                // as the purchase invoice; FFSN1 is expected instead.
                var order = new PurchaseDocument(uow) { Code = "CF1", Type = EDocumentType.Voucher };
                new PurchaseDocumentTrackingLineDispatchXpo(uow) { TrackingNumber = "SN1", Line = new PurchaseDocumentLineXpo(uow) { Document = order, Item = new Item(uow) { Code = "PIANO" } } };
                Contract contract = NewContract(uow, "CT1", ELeasingStatus.Accepted, "SN1"), unbought = NewContract(uow, "CT2", ELeasingStatus.Accepted, "SN2");
                contract.LastInvoice = Invoice(uow, contract, 2024);
                unbought.LastInvoice = Invoice(uow, unbought, 2024);
                // Renaming the only tracking line leaves the serial on no purchase invoice, so
                // CT2's PurchaseInvoice must be null.
                unbought.MainLine.TrackingLines.Single().TrackingNumber = "SN9"; // on no purchase invoice
                uow.CommitChanges();
            }
            ReportDataLeasing data = Generate(2024);
            Assert.Equal(2024, data.SelectedYear);
            Assert.Equal(Guid, data.ExtensionGuid);
            Assert.Equal(new[] { "CT1", "CT2" }, Codes(data));
            Contract found = data.Contracts.Cast<Contract>().First(c => c.Code == "CT1");
            Assert.Equal("FFSN1", ((PurchaseDocument)XpoTool.Instance.GetMemberValue(found.MainLine, "PurchaseInvoice")).Code);
            Assert.Null(XpoTool.Instance.GetMemberValue(data.Contracts.Cast<Contract>().First(c => c.Code == "CT2").MainLine, "PurchaseInvoice"));
            // CT1 has no next occasion contract, so LastOccasionContract stays null.
            Assert.Null(XpoTool.Instance.GetMemberValue(found, "LastOccasionContract"));
            // The same contracts give nothing for the previous year.
            Assert.Empty(Generate(2023).Contracts);
        }

        [Fact]
        public void DataSource_CountsAContractInAYear_ByItsLastInvoice_ItsOccasion_OrItsInvoices()
        {
            TestHost.Start().Dispose();
            using (var uow = new UnitOfWork())
            {
                // Codes starting with X mark contracts that must not appear; the others must.
                Contract lastThisYear = NewContract(uow, "A_LAST_2024"), lastOtherYear = NewContract(uow, "X_LAST_2023");
                lastThisYear.LastInvoice = Invoice(uow, lastThisYear, 2024);
                lastOtherYear.LastInvoice = Invoice(uow, lastOtherYear, 2023);
                // A next occasion invoice alone is enough to include the contract in the year
                // asked for.
                XpoTool.Instance.SetMemberValue(NewContract(uow, "B_NEXT_INVOICE"), "NextOccasionInvoice", new SalesDocument(uow));
                Invoice(uow, NewContract(uow, "C_ONE_INVOICE"), 2020);
                // A Voucher is not an invoice, so this contract is excluded.
                Invoice(uow, NewContract(uow, "X_ONE_ORDER"), 2024, EDocumentType.Voucher);
                NewContract(uow, "X_NOTHING");
                // A leasing still in analysis is excluded even with a last invoice in the year.
                Contract notAccepted = NewContract(uow, "X_IN_ANALYSIS", ELeasingStatus.InAnalysis);
                notAccepted.LastInvoice = Invoice(uow, notAccepted, 2024);
                // No leasing line at all excludes the contract although its invoice is in the
                // year.
                Invoice(uow, NewContract(uow, "X_NO_LEASING", null), 2024);
                uow.CommitChanges();
            }
            Assert.Equal(new[] { "A_LAST_2024", "B_NEXT_INVOICE", "C_ONE_INVOICE" }, Codes(Generate(2024)));
        }

        [Fact]
        public void DataSource_FollowsTheOccasionChainToItsEnd_AndSkipsThePurchaseInvoiceOfSeveralSerials()
        {
            TestHost.Start().Dispose();
            using (var uow = new UnitOfWork())
            {
                Contract first = NewContract(uow, "CT1", ELeasingStatus.Accepted, "SN1", "SN2");
                // The two later contracts have no leasing, so only CT1 can appear in the data.
                Contract second = NewContract(uow, "CT2", null), last = NewContract(uow, "CT3", null);
                // CT1 points to CT2 and CT2 to CT3; LastOccasionContract must follow the chain to
                // CT3, not stop at CT2.
                XpoTool.Instance.SetMemberValue(first, "NextOccasionContract", second);
                XpoTool.Instance.SetMemberValue(second, "NextOccasionContract", last);
                uow.CommitChanges();
            }
            Contract found = Generate(2024).Contracts.Cast<Contract>().Single();
            Assert.Equal("CT3", ((Contract)XpoTool.Instance.GetMemberValue(found, "LastOccasionContract")).Code);
            // CT1 has two serials, so no single purchase invoice is set on its main line.
            Assert.Null(XpoTool.Instance.GetMemberValue(found.MainLine, "PurchaseInvoice"));
        }

        [Fact]
        public void DataSource_AContractInvoicedFromItsScreen_CountsInTheInvoicesYearOnly()
        {
            TestHost.Start().Dispose();
            int oid;
            using (var uow = new UnitOfWork()) { Contract contract = NewContract(uow, "CT1"); uow.CommitChanges(); oid = contract.Oid; }
            // Invoicing from the contract screen makes a sales invoice for the contract.
            ViewModelFactory.CreateSingle<Rennovel.Framework.Business.Controllers.ContractViewModel>(typeof(Contract), oid).Invoice();
            // The contract then appears for the current year and not for an unrelated earlier
            // year.
            Assert.Equal(new[] { new[] { "CT1" }, new string[0] }, new[] { DateTime.Today.Year, 2000 }.Select(y => Codes(Generate(y))));
        }

        [Fact]
        public void EmptyDataSource_ServesTheDesigner_WithEveryContractAndThisYear()
        {
            TestHost.Start().Dispose();
            // This contract has no leasing; the empty data source still includes it.
            using (var uow = new UnitOfWork()) { NewContract(uow, "CT1", null); uow.CommitChanges(); }
            var vm = new ReportListViewModel();
            var data = (ReportDataLeasing)vm.GenerateEmptyDataSource(vm.AccountingTypes.Single());
            // The designer's data source uses the current year and extension type 1.
            Assert.Equal((DateTime.Today.Year, 1), (data.SelectedYear, data.ExtensionType));
            Assert.Equal(new[] { "CT1" }, Codes(data));
        }
    }
}
