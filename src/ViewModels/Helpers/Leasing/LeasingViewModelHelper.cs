/*
 * Static helper behind the leasing workflow. Sending asks for confirmation, validates every
 * leasing line, moves the leasing to InAnalysis and shows one report that stacks the PDF
 * documents. Accepting creates one sales invoice per serial number, billed to the bank's leasing
 * partner, then marks the leasing Accepted. Denying marks it Denied and clears the contracts'
 * IsInActiveLeasing flag. All of these steps look up a contract main line's serial numbers in
 * purchase invoices and keep the latest matching purchase by document date. Sales invoices are
 * recognised by a description that ends with the "N° de série : X " marker.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.Data.Filtering;
using DevExpress.Mvvm;
using DevExpress.Xpo;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;
using DevExpress.XtraRichEdit;
using Rennovel.Framework.API;
using Rennovel.Framework.API.Services;
using Rennovel.Framework.Business;
using Rennovel.Framework.Business.AppGeneric;
using Rennovel.Framework.Business.AppGescom;
using Rennovel.Framework.Business.Controllers;
using Rennovel.Framework.Business.Controllers.Helper;
using Rennovel.Framework.Business.Controllers.Helper.Document;
using Rennovel.Framework.Business.ExcelPricingController;
using Rennovel.Framework.Business.PContext;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Commons.Utils;
using Rennovel.Framework.Commons.Validations;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.InfraStructure;
using Rennovel.Framework.Interfaces;
using Rennovel.Framework.Interfaces.Classes.Intra;
using Rennovel.Framework.Interfaces.Enums;
using Rennovel.Framework.Models.Classes;
using Rennovel.Framework.Models.Classes.Documents.Interface;
using Rennovel.Framework.Models.Classes.Report;
using Rennovel.Framework.Models.Entities;
using Rennovel.Framework.Models.Entities.Concretes;
using Rennovel.Gescom.RenriBex.Enums;
using Rennovel.Gescom.RenriBex.Models.NewEntities;
using Rennovel.Gescom.RenriBex.ViewModels.Singles;

#endregion

namespace Rennovel.Gescom.RenriBex.ViewModels.Helpers
{
    /// <summary>
    /// Stateless helper: each public command opens its own PUnitOfWork and re-fetches the leasing
    /// by Oid, so the caller's instance is not edited directly.
    /// </summary>
    public static class LeasingViewModelHelper
    {
        #region Commands

        /// <summary>
        /// Idempotent per serial number: an invoice is only generated when no sales invoice of the
        /// leasing line already has a line ending with that serial's marker, so running it again
        /// adds no duplicates. The status change and the generated invoices share one transaction,
        /// which is committed only when the leasing save succeeds.
        /// </summary>
        public static void AcceptLeasing(Leasing entity)
        {
            using (var uow = new PUnitOfWork())
            {
                try
                {
                    // Begun before any invoice is generated. The commit happens only after the
                    // leasing save succeeds, and both failure paths roll back through
                    // TransactionHandler.
                    TransactionHandler.BeginTransaction(uow);
                    // Re-fetched in this unit of work so the invoices and the status change are
                    // tracked by the same session as the transaction.
                    var leasing = uow.GetObjectByKey<Leasing>(entity.Oid);
                    List<SalesDocument> createdSalesDocuments = new List<SalesDocument>();
                    foreach (var leasingLine in leasing.Lines)
                    {
                        // Read through XpoTool and cast with "as", so a value of another type
                        // gives null here.
                        var contractMainLine = XpoTool.Instance.GetMemberValue(leasingLine.Contract, nameof(Contract.MainLine)) as ContractLineXpo;
                        // Deferred query: it is run again by each LINQ call below, once per serial
                        // number.
                        var purchaseTrackingLines = GetQueryPurchaseInvoiceTrackingLineBasedOnContract(contractMainLine, uow);
                        foreach (var trackingLine in contractMainLine.TrackingLines)
                        {
                            // Latest purchase for this exact item and serial. If the serial
                            // appears on two purchase invoices, OrderBy by document date puts the
                            // later one last, and LastOrDefault returns it.
                            var lastTrackingLinePurchase = purchaseTrackingLines.OrderBy(x => x.Line.Document.Date).LastOrDefault(x => x.Line.Item.Oid == trackingLine.Line.Item.Oid && x.TrackingNumber == trackingLine.TrackingNumber);
                            // The marker keeps its prefix and trailing space. GenerateSalesInvoice
                            // writes it as the last text of the invoice description, and
                            // GeneratesReports builds the same text to find the invoice again.
                            string trackingNumberMessage = $"N° de série : {lastTrackingLinePurchase.TrackingNumber} ";
                            // Because the prefix is part of the marker, an invoice for serial 112
                            // ends with ": 112 " and does not match the marker of serial 12.
                            var existingSalesInvoice = leasingLine.SalesInvoices.FirstOrDefault(x => x.Lines.FirstOrDefault(y => y.DescriptionClear.EndsWith(trackingNumberMessage)) != null);
                            if (existingSalesInvoice is null)
                            {
                                existingSalesInvoice = GenerateSalesInvoice(entity, uow, leasingLine, contractMainLine, lastTrackingLinePurchase, trackingNumberMessage);
                                createdSalesDocuments.Add(existingSalesInvoice);
                            }
                        }
                    }
                    // The static flag is switched on only around this Create call and reset right
                    // after, since it is shared by every BaseViewModel.
                    BaseViewModel.IsForceEntityLoaded = true;
                    var leasingViewModel = LeasingViewModel.Create(leasing);
                    BaseViewModel.IsForceEntityLoaded = false;
                    leasingViewModel.Entity.Status = ELeasingStatus.Accepted;
                    leasingViewModel.Entity.DateAcceptedOrDenied = DateTime.Now;
                    // The result of this save alone decides between commit and rollback of the
                    // whole transaction, including the invoices saved earlier.
                    var result = leasingViewModel.Save(false);
                    if (result)
                    {
                        TransactionHandler.EndTransaction(uow, true);
                        PValidationResult success = new PValidationResult("Le leasing a bien été accepté.", ErrorType.Information);
                        // Counts only the invoices created in this run; it shows 0 when every
                        // serial already had one.
                        PValidationResult createdSalesDocument = new PValidationResult($"{createdSalesDocuments.Count} factures ont été générées.", ErrorType.Information);
                        leasingViewModel.ValidationService.ShowAndLog(new List<PValidationResult> { createdSalesDocument, success });
                    }
                    else
                    {
                        TransactionHandler.RollbackTransaction(uow);
                        leasingViewModel.ValidationService.ShowAndLog("Impossible de sauvegarder le leasing !");
                    }
                }
                catch (Exception ex)
                {
                    // Any failure rolls back. The caller's entity is then reloaded so its
                    // in-memory values match the stored state again.
                    TransactionHandler.RollbackTransaction(uow);
                    uow.RollbackTransaction();
                    entity.Reload();
                    AppGescom.ExceptionService.ShowAndLog(ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Unlike AcceptLeasing, no explicit transaction is opened. The confirmation message
        /// depends solely on the result of Save().
        /// </summary>
        public static void DenyLeasing(Leasing entity)
        {
            using (var uow = new PUnitOfWork())
            {
                var leasingFresh = uow.GetObjectByKey<Leasing>(entity.Oid);
                var leasingViewModel = LeasingViewModel.Create(leasingFresh);
                leasingViewModel.Entity.Status = ELeasingStatus.Denied;
                leasingViewModel.Entity.DateAcceptedOrDenied = DateTime.Now;
                // Lines without a contract are skipped. For each remaining contract, the flag is
                // set through XpoTool on the contract reached from this session's leasing.
                foreach(var leasingLine in leasingViewModel.Entity.Lines.Where(x => x.Contract != null))
                {
                    XpoTool.Instance.SetMemberValue(leasingLine.Contract, nameof(Contract.IsInActiveLeasing), false);
                }
                if (leasingViewModel.Save())
                    leasingViewModel.ValidationService.ShowAndLog("Le leasing a bien été annulé.", ErrorType.Information);
            }
        }

        /// <summary>
        /// Declining the confirmation returns before any data is loaded. Otherwise the leasing
        /// report and the validation both run before anything is changed.
        /// </summary>
        public static void SendLeasing(BaseViewModel vm, Leasing entity)
        {
            var dialogResult = vm.MessageBoxService.ShowMessage("Attention, ce processus est irréversible. Souhaitez-vous tout de même lancer la demande de leasing numéro "
                     + entity.Code + " ?", "Confirmation demande de leasing",
                     MessageButton.YesNo, MessageIcon.Question);
            if (dialogResult == MessageResult.No)
            {
                return;
            }
            // Errors are collected across all leasing lines so the user sees every problem at once
            // instead of only the first.
            List<PValidationResult> errors = new List<PValidationResult>();
            using PUnitOfWork uow = new PUnitOfWork();
            Leasing leasingFresh = uow.GetObjectByKey<Leasing>(entity.Oid);
            // Runs outside the try block, so a missing default report throws straight to the
            // caller.
            LoadLeasingReport(uow, leasingFresh);
            ValidateLeasingSending(errors, leasingFresh);
            if (errors.Count > 0)
                vm.ValidationService.ShowAndLog(errors, vm);
            else
            {
                // Empty container that GeneratesReports fills with the PDF bands.
                var newReport = new XtraReport();
                try
                {
                    TransactionHandler.BeginTransaction(uow);
                    var leasingViewModel = LeasingViewModel.Create(leasingFresh);
                    leasingViewModel.Entity.Status = ELeasingStatus.InAnalysis;
                    leasingViewModel.Entity.DateSent = DateTime.Now;
                    // A failed save rolls back and returns before any report is built.
                    if (!leasingViewModel.Save(false))
                    {
                        TransactionHandler.RollbackTransaction(uow);
                        leasingViewModel.ValidationService.ShowAndLog("Impossible de sauvegarder le leasing !");
                        return;
                    }
                    // Built inside the transaction and before the commit, so an exception while
                    // assembling the PDFs also rolls back the InAnalysis status.
                    GeneratesReports(leasingFresh, newReport, uow);
                    TransactionHandler.EndTransaction(uow, true);
                    // The viewer opens only after the commit has succeeded.
                    var document = vm.DocumentManagerService.CreateDocument("ReportViewer", null, newReport, vm);
                    document.Title = "Rapport";
                    document.Show();
                }
                catch (Exception ex)
                {
                    TransactionHandler.RollbackTransaction(uow);
                    vm.ExceptionService.ShowAndLog("Erreur lors de la préparation pour l'envoi du leasing", ex);
                    return;
                }
            }
        }

        /// <summary>
        /// Read-only view: no transaction and no save. Sales invoices are included, which is why
        /// LoadLeasingReport must run first to give GeneratesReports the invoice layout.
        /// </summary>
        public static void ShowGeneratedDocuments(BaseViewModel vm, Leasing entity)
        {
            var newReport = new XtraReport();
            using PUnitOfWork uow = new PUnitOfWork();
            Leasing leasingFresh = uow.GetObjectByKey<Leasing>(entity.Oid);
            LoadLeasingReport(uow, leasingFresh);
            GeneratesReports(leasingFresh, newReport, uow, true);
            var document = vm.DocumentManagerService.CreateDocument("ReportViewer", null, newReport, vm);
            document.Title = "Rapport";
            document.Show();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Builds one single-line sales invoice for one serial number. The customer is the bank's
        /// leasing partner; if it is missing, the method throws, which AcceptLeasing catches and
        /// rolls back. The price comes from the purchase line: same VAT rate, same TTC sell price
        /// and a margin of 0. The invoice is linked to the leasing line and saved at once.
        /// </summary>
        private static SalesDocument GenerateSalesInvoice(Leasing leasing, PUnitOfWork uow, LeasingLineXpo leasingLine, ContractLineXpo contractMainLine, PurchaseDocumentTrackingLineDispatchXpo trackingLinePurchase, string trackingNumberMessage)
        {
            SalesDocument newSalesInvoice = new SalesDocument(uow);
            // The view model is created first because its MessageBoxService is passed to the
            // partner-change handler below.
            var vm = SalesInvoiceViewModel.Create(newSalesInvoice);
            Partner bankPartner = (Partner)XpoTool.Instance.GetMemberValue(leasing.Bank, nameof(Bank.LeasingPartner));
            if (bankPartner is null)
            {
                throw new Exception($"Le partenaire de leasing de la banque {leasing.Bank.Name} n'existe pas !");
            }
            newSalesInvoice.PartnerOid = bankPartner.Oid;
            // Called only after PartnerOid is assigned, so the handler sees the bank's partner.
            DocumentViewModelHelper.OnPartnerChanged(newSalesInvoice, vm.MessageBoxService, true);
            // The line is attached both ways, through its Document and through the invoice's
            // LinesPoco.
            var newDocumentLine = (SalesDocumentLine)DynamicPropertyModelHelper.CreationRuntimeProperty<SalesDocumentLineXpo>(newSalesInvoice);
            newDocumentLine.Document = newSalesInvoice;
            newSalesInvoice.LinesPoco.Add(newDocumentLine);
            // Used only to turn plain text into RTF: Text is assigned and RtfText is read back.
            RichEditDocumentServer richEditDocumentServer = new RichEditDocumentServer();
            // A missing manufacturer leaves an empty line instead of failing.
            string itemManufacturerName = contractMainLine.Item.Manufacturer is null ? string.Empty : contractMainLine.Item.Manufacturer.Name;
            // The serial marker is placed last so that the EndsWith lookups in AcceptLeasing and
            // GeneratesReports can find this invoice again.
            richEditDocumentServer.Text = $"VENTES PIANOS NEUFS VIA {leasing.Bank.Name}" + Environment.NewLine + itemManufacturerName + Environment.NewLine + Environment.NewLine + contractMainLine.Item.DescriptionResume + Environment.NewLine + trackingNumberMessage;
            newDocumentLine.Description = richEditDocumentServer.RtfText;
            newDocumentLine.MarginPercent = 0;
            // VAT and TTC price are copied from the latest purchase line, and margin is set to 0
            // above.
            newDocumentLine.VatRate = trackingLinePurchase.Line.VatRate;
            newDocumentLine.SellPriceTTC = trackingLinePurchase.Line.SellPriceTTC;
            // Links the invoice back to the leasing line through XpoTool.
            XpoTool.Instance.SetMemberValue(newSalesInvoice, nameof(SalesDocument.LeasingLine), leasingLine);
            // On force le save ici
            vm.Save(false);
            return newSalesInvoice;
        }

        /// <summary>
        /// Generates reports containing the signed contract, the purchase invoice and its poof of payment.
        /// </summary>
        private static void GeneratesReports(Leasing leasing, XtraReport containerReport, PUnitOfWork uow, bool includeSaleInvoices = false)
        {
            // Nb boucle
            int b = 0;

            // The empty detail band serves as the container's own detail band; every PDF is
            // appended after it in its own DetailReportBand.
            DetailBand emptyBandParent = new DetailBand();
            containerReport.Bands.Add(emptyBandParent);
            // Band order per serial number: sales invoice (optional), signed contract (first
            // serial of the line only), purchase invoice, proof of payment. The counter b runs
            // across all leasing lines so band names stay unique. For example, lines with 2 and 1
            // serials give suffixes 0, 1 and 2.
            foreach (LeasingLineXpo leasingLinePoco in leasing.Lines)
            {
                // Looked up once per leasing line and cleared after its first use in the serial
                // loop.
                ContractBlob signedContract = leasingLinePoco.Contract.ContractsBlobs.FirstOrDefault(x => x.Type == EBlobType.Pdf && x.TechnicalName == "SignedContract");
                ContractLineXpo contractMainLine = XpoTool.Instance.GetMemberValue(leasingLinePoco.Contract, nameof(Contract.MainLine)) as ContractLineXpo;
                var purchaseTrackingLines = GetQueryPurchaseInvoiceTrackingLineBasedOnContract(contractMainLine, uow);
                foreach (var trackingLine in contractMainLine.TrackingLines)
                {
                    var newReport = new XtraReport();
                    // Same latest-by-date selection as in AcceptLeasing and the validation.
                    var lastTrackingLinePurchase = purchaseTrackingLines.OrderBy(x => x.Line.Document.Date).LastOrDefault(x => x.Line.Item.Oid == trackingLine.Line.Item.Oid && x.TrackingNumber == trackingLine.TrackingNumber);
                    string trackingNumberMessage = $"N° de série : {trackingLine.TrackingNumber} ";
                    if (includeSaleInvoices)
                    {
                        var salesInvoices = leasingLinePoco.SalesInvoices.FirstOrDefault(x => x.Lines.FirstOrDefault(y => y.DescriptionClear.EndsWith(trackingNumberMessage)) != null);
                        if (salesInvoices is not null)
                        {
                            // The collection is restricted to the single matched invoice by its
                            // Oid.
                            ReportXPCollection reportCollection = new ReportXPCollection(uow, typeof(SalesDocument));
                            reportCollection.Criteria = new BinaryOperator(nameof(SalesDocument.Oid), salesInvoices.Oid);
                            var reportData = new ReportDataSalesDocument(AppGescom.Parameters.CompanyParameters,
                                EReportsRepositoryType.SalesDocument, reportCollection, AppGescom.Parameters.BlobsParameters);
                            MemoryStream reportLayoutStream = new MemoryStream();
                            // The layout comes from the leasing's report, which LoadLeasingReport
                            // must have set. With empty content, the report keeps its blank
                            // default layout.
                            if (!string.IsNullOrEmpty(leasing.Report.Content))
                            {
                                reportLayoutStream = new MemoryStream(Encoding.UTF8.GetBytes(leasing.Report.Content));
                                newReport.LoadLayoutFromXml(reportLayoutStream);
                            }
                            newReport.DataSource = new BindingSource(reportData, string.Empty);
                            newReport.ApplyLocalization(System.Threading.Thread.CurrentThread.CurrentCulture);
                            // The document is created before ExportToPdf. The rendered PDF bytes
                            // are then embedded like the stored PDFs.
                            newReport.CreateDocument();
                            MemoryStream stream = new MemoryStream();
                            newReport.ExportToPdf(stream);
                            DetailReportBand detailReportBand = new DetailReportBand();
                            detailReportBand.Name = $"LeasingSaleInvoice{b}";
                            DetailBand band = new DetailBand();
                            band.Name = $"PdfBandSaleInvoice{b}";
                            detailReportBand.Bands.Add(band);
                            XRPdfContent mainContent = new XRPdfContent();
                            mainContent.Source = stream.ToArray();
                            band.Controls.Add(mainContent);
                            containerReport.Bands.Add(detailReportBand);
                        }
                    }
                    // signed contract
                    if (signedContract != null)
                    {
                        DetailReportBand detailReportBand = new DetailReportBand();
                        detailReportBand.Name = $"LeasingDetailContract{b}";
                        DetailBand band = new DetailBand();
                        band.Name = $"PdfBandContract{b}";
                        detailReportBand.Bands.Add(band);
                        XRPdfContent mainContent = new XRPdfContent();
                        mainContent.Source = signedContract.Content;
                        band.Controls.Add(mainContent);
                        containerReport.Bands.Add(detailReportBand);
                        signedContract = null; // once per contract, not once per serial number
                    }
                    // Purchase Invoice and it's proof of payment
                    if (lastTrackingLinePurchase != null)
                    {
                        // Taken from the latest purchase document. When two serials come from the
                        // same purchase invoice, its PDFs are appended once per serial.
                        var document = lastTrackingLinePurchase.Line.Document;
                        var purchaseInvoice = document.PurchaseDocumentBlobs.FirstOrDefault(x => x.Type == EBlobType.Pdf && x.TechnicalName == "Invoice");

                        // invoice
                        if (purchaseInvoice != null)
                        {

                            DetailReportBand detailReportBand = new DetailReportBand();
                            detailReportBand.Name = $"LeasingDetailInvoice{b}";
                            DetailBand band = new DetailBand();
                            band.Name = $"PdfBandInvoice{b}";
                            detailReportBand.Bands.Add(band);
                            XRPdfContent mainContent = new XRPdfContent();
                            mainContent.Source = purchaseInvoice.Content;
                            band.Controls.Add(mainContent);
                            containerReport.Bands.Add(detailReportBand);
                        }
                        var purchaseProofOfPayment = document.PurchaseDocumentBlobs.FirstOrDefault(x => x.Type == EBlobType.Pdf && x.TechnicalName == "ProofOfPayment");

                        // Proof of payment
                        if (purchaseProofOfPayment != null)
                        {
                            DetailReportBand detailReportBand = new DetailReportBand();
                            detailReportBand.Name = $"LeasingDetailProofPayment{b}";
                            DetailBand band = new DetailBand();
                            band.Name = $"PdfBandProofPayment{b}";
                            detailReportBand.Bands.Add(band);
                            XRPdfContent mainContent = new XRPdfContent();
                            mainContent.Source = purchaseProofOfPayment.Content;
                            band.Controls.Add(mainContent);
                            containerReport.Bands.Add(detailReportBand);
                        }
                    }
                    // Incremented once per serial number, after all of that serial's bands have
                    // been added.
                    b++;
                }
            }
        }

        /// <summary>
        /// Returns a deferred query of purchase-invoice tracking lines whose serial is in the
        /// contract's serial list and whose item is in its item list. The two lists are tested
        /// separately, so a serial of one item paired with another listed item can also match.
        /// Callers therefore narrow the result to the exact item and serial. The lists are
        /// materialised so Contains works on plain values.
        /// </summary>
        private static IQueryable<PurchaseDocumentTrackingLineDispatchXpo> GetQueryPurchaseInvoiceTrackingLineBasedOnContract(ContractLineXpo contractMainLine, PUnitOfWork uow)
        {
            IEnumerable<ITrackingLineDispatch> contractTrackingLines = contractMainLine.TrackingLinesPoco;
            var purchaseTrackingLinesQuery = new XPQuery<PurchaseDocumentTrackingLineDispatchXpo>(uow);
            var trackingNumbers = contractTrackingLines.Select(x => x.TrackingNumber).ToList();
            var itemOids = contractTrackingLines.Select(x => x.Line.Item.Oid).ToList();
            return purchaseTrackingLinesQuery.Where(trackingLine => trackingNumbers.Contains(trackingLine.TrackingNumber) && itemOids.Contains(trackingLine.Line.Item.Oid) && trackingLine.Line.Document.Type == DocumentType.PurchaseInvoice);
        }

        /// <summary>
        /// Resolves the leasing's default report by Identifier in the given unit of work and stores
        /// it on the leasing. It throws when none is found, which stops both SendLeasing and
        /// ShowGeneratedDocuments.
        /// </summary>
        private static void LoadLeasingReport(PUnitOfWork uow, Leasing leasing)
        {
            leasing.Report = uow.FindObject<ReportRepository>(new BinaryOperator(nameof(ReportRepository.Identifier), leasing.DefaultReportIdentifier));
            if (leasing.Report is null)
            {
                throw new Exception($"Impossible de trouver le rapport par défaut attaché à la demande de leasing. ID du rapport : {leasing.DefaultReportIdentifier}");
            }
        }

        /// <summary>
        /// Only appends messages to errors. The first four per-line checks use continue because the
        /// later checks depend on a main line with serial-tracked items. Queries run in a separate
        /// unit of work, disposed on exit.
        /// </summary>
        private static void ValidateLeasingSending(List<PValidationResult> errors, Leasing leasing)
        {
            using var uow = new PUnitOfWork();
            var bankLeasingPartner = XpoTool.Instance.GetMemberValue(leasing.Bank, nameof(Bank.LeasingPartner));
            // Reported without stopping, so the line checks below still run.
            if (bankLeasingPartner is null)
            {
                errors.Add(new PValidationResult($"Le partenaire de leasing pour la banque {leasing.Bank.Name} n'existe pas. Veulliez le créer à partir de la fiche de la banque choisie."));
            }
            foreach (LeasingLineXpo leasingLine in leasing.Lines)
            {
                var contractMainLine = XpoTool.Instance.GetMemberValue(leasingLine.Contract, nameof(Contract.MainLine)) as ContractLineXpo;
                if (contractMainLine is null)
                {
                    errors.Add(new PValidationResult($"Pas de ligne principale pour le contrat {leasingLine.Contract.Code} !"));
                    continue;
                }
                if (contractMainLine.Item is null)
                {
                    errors.Add(new PValidationResult($"La ligne principale du contrat {leasingLine.Contract.Code} ne contient pas d'article !"));
                    continue;
                }
                // Only serial-number tracking is accepted; the error names the actual tracking
                // type through its description.
                if (contractMainLine.Item.TrackingType is not EItemTrackingType.NumSerie)
                {
                    var trackingTypeDescription = contractMainLine.Item.TrackingType.GetDescription();
                    errors.Add(new PValidationResult($"La ligne principale du contrat {leasingLine.Contract.Code} ne contient pas d'article avec numéro de série mais un article de type {trackingTypeDescription} !"));
                    continue;
                }
                // Needs both at least one tracking line and a non-empty serial on the main line
                // itself.
                if (contractMainLine.TrackingLines.Count == 0 || string.IsNullOrEmpty(contractMainLine.TrackingNumber))
                {
                    errors.Add(new PValidationResult($"La ligne principale du contrat {leasingLine.Contract.Code} contient un article sans numéro de série spécifié !"));
                    continue;
                }
                var querytrackingLine = GetQueryPurchaseInvoiceTrackingLineBasedOnContract(contractMainLine, uow);
                // Compares the distinct serials found on purchase invoices with the number of
                // contract tracking lines. For example, 3 contract serials but purchases found for
                // only 2 gives an error naming the missing serial.
                if (querytrackingLine.Select(x => x.TrackingNumber).Distinct().Count() != contractMainLine.TrackingLinesPoco.Count)
                {
                    var missingTrackingNumbers = contractMainLine.TrackingLinesPoco.Select(x => x.TrackingNumber).Except(querytrackingLine.Select(x => x.TrackingNumber));
                    errors.Add(new PValidationResult($"La ligne principale du contrat {leasingLine.Contract.Code} contient {contractMainLine.TrackingLinesPoco.Count} numéros de série mais seulement {querytrackingLine.Select(x => x.TrackingNumber).Distinct().Count()} lié(s) à une facture d'achat. Numéro de série manquant : {string.Join(",", missingTrackingNumbers)} !"));
                }
                else
                {
                    // Checked only when every serial is found. It looks for investment lines with
                    // the same item and one of the serials whose investment is in Warehouse
                    // status.
                    XPCollection<InvestmentLineXpo> invLineCollection = new XPCollection<InvestmentLineXpo>(uow, new GroupOperator(GroupOperatorType.And, new BinaryOperator(nameof(InvestmentLineXpo.Item), contractMainLine.Item.Oid), new InOperator(nameof(InvestmentLineXpo.TrackingNumber), contractMainLine.TrackingLinesPoco.Select(x => x.TrackingNumber)), new BinaryOperator(nameof(InvestmentLineXpo.Investment) + "." + nameof(Investment.Status), EInvestmentStatus.Warehouse)));
                    if (invLineCollection.Count > 0)
                    {
                        var investments = invLineCollection.Select(x => x.Investment).Distinct();
                        errors.Add(new PValidationResult($"Impossible de créer une demande de leasing pour des contrats en investissement ! Investissements concernés : {string.Join(",", investments.Select(x => x.Code))} !"));
                    }
                }
                // Checked for every line that reached this point, even if an earlier error was
                // already added; this is the same blob GeneratesReports embeds.
                var pdfFile = leasingLine.Contract.ContractsBlobs.FirstOrDefault(x => x.Type == EBlobType.Pdf && x.TechnicalName == "SignedContract");
                if (pdfFile is null)
                {
                    errors.Add(new PValidationResult($"Impossible de créer une demande de leasing car le contrat {leasingLine.Contract.Code} ne contient pas de document PDF !"));
                }
                // Per serial, both PDFs that GeneratesReports embeds must exist on the latest
                // matching purchase invoice; a serial with no purchase is reported and skipped.
                foreach (var trackingLine in contractMainLine.TrackingLines)
                {
                    var lastTrackingLinePurchase = querytrackingLine.OrderBy(x => x.Line.Document.Date).LastOrDefault(x => x.Line.Item.Oid == trackingLine.Line.Item.Oid && x.TrackingNumber == trackingLine.TrackingNumber);
                    if (lastTrackingLinePurchase is null)
                    {
                        errors.Add(new PValidationResult($"Impossible de créer une demande de leasing car la facture d'achat n'a pas été trouvée pour l'article {trackingLine.Line.Item.Code} avec le numéro de série {trackingLine.TrackingNumber}!"));
                        continue;
                    }
                    var purchaseInvoice = lastTrackingLinePurchase.Line.Document;
                    var pdfInvoice = purchaseInvoice.PurchaseDocumentBlobs.FirstOrDefault(x => x.Type == EBlobType.Pdf && x.TechnicalName == "Invoice");
                    if (pdfInvoice is null)
                    {
                        errors.Add(new PValidationResult($"Impossible de créer une demande de leasing car la facture d'achat {purchaseInvoice.Code} ne contient pas le PDF de la facture d'achat !"));
                    }
                    var pdfProofOfPayment = purchaseInvoice.PurchaseDocumentBlobs.FirstOrDefault(x => x.Type == EBlobType.Pdf && x.TechnicalName == "ProofOfPayment");
                    if (pdfProofOfPayment is null)
                    {
                        errors.Add(new PValidationResult($"Impossible de créer une demande de leasing car la facture {purchaseInvoice.Code} ne contient pas le PDF de la preuve de paiement !"));
                    }
                }
            }
        }
        #endregion
    }
}
