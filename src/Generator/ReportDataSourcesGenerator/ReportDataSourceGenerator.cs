/*
 * Supplies this extension's accounting report data, and its only report type is leased pianos
 * taken back or sold. For that type, GenerateAccountingDataSource selects contracts tied to
 * accepted leasing lines that are relevant to the chosen year. It then fills helper members on
 * each contract, namely the final follow-up contract and the purchase invoice of the main line,
 * and wraps the collection in ReportDataLeasing. GenerateEmptyDataSource returns the same wrapper
 * over an unfiltered contract collection for the current year. Any other type value yields null
 * from both.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using Rennovel.Framework.API.Extensions.Reports;
using Rennovel.Framework.Business.AppGescom;
using Rennovel.Framework.Business.Extensions;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Interfaces.Enums;
using Rennovel.Framework.Models.Classes.Report.AccountingReports;
using Rennovel.Framework.Models.Entities;
using Rennovel.Gescom.RenriBex.Enums;
using Rennovel.Gescom.RenriBex.Reports;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Rennovel.Gescom.RenriBex.Reports
{
    public class ReportsDataSourceGenerator : ReportDataSourceGeneratorBase
    {
        public override object GenerateAccountingDataSource(int type, int selectedYear, DateTime endOfMonthDate)
        {

            // The raw int is cast without checking, so a value with no matching case falls through
            // to return null.
            var enumType = (EReportTypeExtension)type;
            var unitOfWork = new PUnitOfWork();

            switch (enumType)
            {
                case EReportTypeExtension.LeasingSoldOrTaken:

                    // Members that this extension adds to Contract are addressed by name with the
                    // assembly's prefix.
                    var extensionPrefix = ExtensionsHelper.GetExtensionPrefix(typeof(ReportsDataSourceGenerator).Assembly);

                    var leasingLineProperty = extensionPrefix + "LeasingLine";
                    var leasingLinePropertyNotNull = new NotOperator(new NullOperator(leasingLineProperty));
                    // Path from the contract, through its leasing line, to the leasing whose
                    // status is tested below.
                    var leasingLineForeignKey = leasingLineProperty + ".Leasing";

                    var lastOccasionContractProp = extensionPrefix + "NextOccasionContract";
                    var lastOccasionInvoiceProp = extensionPrefix + "NextOccasionInvoice";

                    // Counts the contract's related documents of type Invoice; the next line keeps
                    // counts above zero.
                    var docCriteria = new AggregateOperand("Documents", Aggregate.Count, new BinaryOperator("Type", EDocumentType.Invoice));
                    var docCriteriaNotNull = new BinaryOperator(docCriteria, 0, BinaryOperatorType.Greater);

                    // All of the following must hold: a leasing line is present, the leasing is
                    // Accepted, and at least one of four cases applies. The cases are: LastInvoice
                    // is dated in selectedYear; a next occasion contract exists; a next occasion
                    // invoice exists; or none of those three links exist but at least one invoice
                    // document does. Example: LastInvoice in year Y-1, selectedYear Y, and no
                    // occasion links. The first case fails on the year and the last case fails
                    // because LastInvoice is not null, so the contract is excluded.
                    var contractCriteria =
                        new GroupOperator(GroupOperatorType.And,
                                new CriteriaOperator[]
                                {
                                //Récuperer les contrats liés à ces lignes de location
                                leasingLinePropertyNotNull,
                                //Récuperer les contrats qui ont été validés
                                new BinaryOperator(leasingLineForeignKey + ".Status", ELeasingStatus.Accepted),
                                //Récuperer les contrats qui sont valides sur la période demandée
                                new GroupOperator(GroupOperatorType.Or,
                                    //Où il y a au moins une facture dont la date est valide
                                    new CriteriaOperator[]
                                    {
                                        new GroupOperator(GroupOperatorType.And,
                                            new NotOperator(new NullOperator("LastInvoice")),
                                            new BinaryOperator(new FunctionOperator(FunctionOperatorType.GetYear, new OperandProperty("LastInvoice.Date")), new OperandValue(selectedYear), BinaryOperatorType.Equal)),
                                        //Ou tous les contrats et toutes les factures liées qui contiennent un bon d'équipement
                                        new NotOperator(new NullOperator(lastOccasionContractProp)),
                                        new NotOperator(new NullOperator(lastOccasionInvoiceProp)),
                                        new GroupOperator(GroupOperatorType.And,
                                            new NullOperator("LastInvoice"),
                                            new NullOperator(lastOccasionContractProp),
                                            new NullOperator(lastOccasionInvoiceProp),
                                            docCriteriaNotNull)
                                    })
                                });

                    //Récuperer les contrats selon les critères
                    var reportDocs = new ReportXPCollection(unitOfWork, typeof(Contract), contractCriteria);
                    foreach (Contract currentCtr in reportDocs)
                    {
                        // Follows the chain of next occasion contracts, writing each link into
                        // LastOccasionContract. For a chain A→B→C starting at A, it writes B, then
                        // C, and stops when C has no successor, leaving C.
                        var lastOccasionCtr = XpoTool.Instance.GetMemberValue(currentCtr, "NextOccasionContract");
                        while (lastOccasionCtr != null)
                        {
                            XpoTool.Instance.SetMemberValue(currentCtr, extensionPrefix + "LastOccasionContract", lastOccasionCtr);
                            lastOccasionCtr = XpoTool.Instance.GetMemberValue((PXPBaseObject)lastOccasionCtr, "NextOccasionContract");
                        }

                        var mainLine = (ContractLineXpo)XpoTool.Instance.GetMemberValue(currentCtr, "MainLine");
                        if (mainLine != null)
                        {
                            // Contracts whose main line has several tracking lines get no purchase
                            // invoice lookup, but they stay in reportDocs.
                            if (mainLine.TrackingLines.Count > 1)
                                continue;
                            else
                            {
                                // Looks for a purchase invoice dispatch line with the same
                                // tracking number and the same item as the main line.
                                var purchaseInvoiceTrackingLine = (PurchaseDocumentTrackingLineDispatchXpo)unitOfWork.FindObject<PurchaseDocumentTrackingLineDispatchXpo>(new GroupOperator(GroupOperatorType.And,
                                                                                                    new BinaryOperator("TrackingNumber", mainLine.TrackingNumber),
                                                                                                    new BinaryOperator("Line.Item", mainLine.Item),
                                                                                                    new BinaryOperator("Line.Document.Type", EDocumentType.PurchaseInvoice)));

                                // Stores null when no matching purchase invoice line was found.
                                XpoTool.Instance.SetMemberValue(mainLine, "PurchaseInvoice", purchaseInvoiceTrackingLine?.Line.Document);
                            }
                        }
                    }

                    // The collection is passed with the helper members set in the loop above.
                    return new ReportDataLeasing(
                        Parameters.CompanyParameters,
                        EReportsRepositoryType.Invalid,
                        reportDocs,
                        Parameters.BlobsParameters,
                        selectedYear,
                        type,
                        ExtensionGuid);

            }
            return null;
        }
        public override List<object> GenerateAccountingTypeData()
        {
            // The list holds one entry, id 1, which is also the type value GenerateEmptyDataSource
            // passes for the leasing report.
            var accountingReportsTypeData = new List<object>();

            accountingReportsTypeData.Add(new AccountingTypeData(1, "Pianos en leasing repris et/ou vendus", ExtensionGuid));

            return accountingReportsTypeData;
        }
        public override object GenerateEmptyDataSource(int type)
        {
            var unitOfWork = new PUnitOfWork();
            var enumType = (EReportTypeExtension)type;

            switch (enumType)
            {
                case EReportTypeExtension.LeasingSoldOrTaken:
                    // The collection has no criteria, and the year is the current one, so the
                    // report layout can be built without selecting data.
                    return new ReportDataLeasing(
                        Parameters.CompanyParameters,
                        EReportsRepositoryType.Invalid,
                        new ReportXPCollection(unitOfWork, typeof(Contract)),
                        Parameters.BlobsParameters,
                        DateTime.Now.Year,
                        1,
                        ExtensionGuid);
            }
            return null;
        }
    }
}
