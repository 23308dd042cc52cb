/*
 * Turns the item on a contract document line into a second-hand copy. GenerateOccasItem duplicates
 * the item under a new numbered code, links the copy to the matching contract line, moves
 * validated investment lines with the same serial numbers onto it, and repoints the document line.
 * The work runs in one private unit of work inside a transaction. Any exception is logged, shown
 * to the user and rolled back, not rethrown. GetTrackingNumbers supplies the serial numbers for
 * both sales lines and stock lines.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using Rennovel.Framework.Business;
using Rennovel.Framework.Business.AppGescom;
using Rennovel.Framework.Business.Controllers;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Commons;
using Rennovel.Framework.Commons.Logs;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Interfaces.Interfaces.Model;
using Rennovel.Framework.Interfaces.Interfaces.Operation;
using Rennovel.Framework.Models.Classes.Documents.Interface;
using Rennovel.Framework.Models.Entities;
using Rennovel.Gescom.RenriBex.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Rennovel.Framework.Interfaces;
using Rennovel.Framework.Interfaces.Enums;
using Rennovel.Framework.Needs.FrameworkSetting;

namespace Rennovel.Gescom.RenriBex.Documents
{
    public class DocumentHelper
    {
        public static void GenerateOccasItem(Contract contract, ILineBase lineBase)
        {
            using (PUnitOfWork unitOfWork = new PUnitOfWork())
            {
                try
                {
                    TransactionHandler.BeginTransaction(unitOfWork);
                    // The item is reloaded in this unit of work so that the duplicate and the
                    // queries below share one session with it.
                    Item originalItem = unitOfWork.GetObjectByKey<Item>(lineBase.Item.Oid);
                    // The prefix is "OC" unless the contract's IsInActiveLeasing member is true,
                    // in which case it is "OL". For example, item "P100" under an active leasing
                    // gives the base "OLP100".
                    string prefix = "OC";
                    if (XpoTool.Instance.GetMemberValue(contract, "IsInActiveLeasing") != null
                        && (bool)XpoTool.Instance.GetMemberValue(contract, "IsInActiveLeasing"))
                    {
                        prefix = "OL";
                    }
                    var baseCode = prefix + originalItem.Code;
                    // For an item that is already second-hand, the three-character suffix is
                    // dropped so the copy joins the existing series. For example, "OCP100002"
                    // gives the base "OCP100", keeping its prefix whatever the leasing state.
                    if (ItemHelper.IsOccasion(originalItem))
                    {
                        baseCode = originalItem.Code.Substring(0, originalItem.Code.Length - 3);
                    }

                    // StartsWith also returns codes that merely begin with the base, such as
                    // "OCP1000001". The loop keeps only codes that are exactly the base plus three
                    // characters.
                    XPCollection<Item> codeCheckCollection = new XPCollection<Item>(unitOfWork, new FunctionOperator(FunctionOperatorType.StartsWith, new OperandProperty("Code"), baseCode));
                    List<Item> existedItems = new List<Item>();
                    for (var index = 0; index < codeCheckCollection.Count; index++)
                    {
                        Item item = codeCheckCollection[index];
                        if (item.Code.Length < 4)
                        {
                            continue;
                        }

                        var baseCodeExtracted = item.Code.Substring(0, item.Code.Length - 3);
                        if (baseCodeExtracted == baseCode)
                        {
                            existedItems.Add(item);
                        }
                    }

                    string code = string.Empty;
                    if (existedItems.Count == 0)
                    {
                        // The first copy in a series gets the suffix 001, for example "OLP100001".
                        code = baseCode + "001";
                    }
                    else
                    {
                        // Codes are ordered as strings, so the last one found is the highest only
                        // while all suffixes stay three digits long. CreateNumber derives the next
                        // code from that last code.
                        Item lastItem = existedItems.OrderByDescending(x => x.Code).First();
                        code = Rennovel.Framework.Commons.Misc.CreateNumber(lastItem.Code);
                    }

                    var duplicatedItem = (Item)originalItem.Duplicate(unitOfWork);
                    // The static flag is raised only while the view model is created and is
                    // lowered right after.
                    BaseViewModel.IsForceEntityLoaded = true;
                    ItemViewModel viewModel = ItemViewModel.Create(duplicatedItem);
                    BaseViewModel.IsForceEntityLoaded = false;

                    // This overwrites whatever code Duplicate gave the copy.
                    duplicatedItem.Code = code;

                    // A line holding more than one tracking line is refused with a message, and
                    // the method returns before any Save.
                    if (lineBase is ILine line && line.TrackingLinesPoco.Count > 1
                        || lineBase is ILineStock lineStock && lineStock.TrackingLinesPoco.Count > 1)
                    {
                        ValidationService.ShowAndLog("Erreur, le système actuel ne supporte la création des articles d'occasion pour un seul article à la fois.");
                        return;
                    }

                    // The contract line is matched on contract, original item and the line's
                    // tracking number. When none matches, FindObject yields null and null is
                    // stored in OccasionContractLine.
                    ContractLineXpo contractLine = unitOfWork.FindObject<ContractLineXpo>(new GroupOperator(GroupOperatorType.And,
                        new BinaryOperator("Document", contract.Oid),
                        new BinaryOperator("Item", originalItem.Oid),
                        new BinaryOperator("TrackingNumber", lineBase.TrackingNumber)));
                    XpoTool.Instance.SetMemberValue(duplicatedItem, "OccasionContractLine", contractLine);

                    viewModel.Save(false);

                    // The serial numbers of the source line select the investment lines whose item
                    // moves to the copy.
                    IEnumerable<string> linesSource = GetTrackingNumbers(lineBase);

                    XPCollection<InvestmentLineXpo> invesmentLinesCollection = new XPCollection<InvestmentLineXpo>(unitOfWork,
                        new GroupOperator(GroupOperatorType.And,
                            new BinaryOperator("Item", originalItem.Oid),
                            new InOperator("TrackingNumber", linesSource)));

                    for (int i = 0; i < invesmentLinesCollection.Count; i++)
                    {
                        // Only investments in Validated status are changed. Each investment's view
                        // model is created before its line's ItemOid is switched, and is then
                        // saved.
                        if (invesmentLinesCollection[i].Investment.Status == EInvestmentStatus.Validated)
                        {
                            InvestmentViewModel investmentViewModel = InvestmentViewModel.Create(invesmentLinesCollection[i].Investment);
                            invesmentLinesCollection[i].ItemOid = duplicatedItem.Oid;
                            investmentViewModel.Save(false);
                        }
                    }

                    // Only the caller's line object is changed here; it is saved with the document
                    // the caller is saving.
                    lineBase.ItemOid = duplicatedItem.Oid;

                    TransactionHandler.EndTransaction(unitOfWork);
                }
                catch (Exception ex)
                {
                    LogHelper.Error(LogHelper.GetMethodName(MethodInfo.GetCurrentMethod(), ex), ex);
                    // The exception is not rethrown, so the calling save continues after the
                    // message.
                    ValidationService.ShowAndLog("Erreur lors de la génération de l'article d'occasion : " + ex.Message);
                    TransactionHandler.RollbackTransaction(unitOfWork);
                }
            }
        }

        /// <summary>
        /// Returns the serial numbers of a sales line's or a stock line's tracking lines, or an
        /// empty list for any other line type.
        /// </summary>
        public static IEnumerable<string> GetTrackingNumbers(ILineBase lineBase)
        {
            if (lineBase is ILine line)
            {
                return line.TrackingLinesPoco.Select(x => x.TrackingNumber);
            }

            if (lineBase is ILineStock stockLine)
            {
                return stockLine.TrackingLinesPoco.Select(x => x.TrackingNumber);
            }

            return new List<string>();
        }
    }
}
