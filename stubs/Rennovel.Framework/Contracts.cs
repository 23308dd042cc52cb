// Stand-in for the ERP (Rennovel.Framework): the contract invoicing, document transfer and voucher hooks and the ERP
// operations that call them (invoice a contract, transfer a delivery slip into an invoice, save a voucher); transactions,
// the validation message, item and investment view models (POCO lines and their run-time members: Documents.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using Rennovel.Framework.API.Extensions.Interfaces;
using Rennovel.Framework.Commons.Logs;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Getway;
using Rennovel.Framework.Interfaces.Enums;
using Rennovel.Framework.Interfaces.Interfaces.Model;
using Rennovel.Framework.Interfaces.Interfaces.Operation;
using Rennovel.Framework.Models.Classes;
using Rennovel.Framework.Models.Classes.Documents;
using Rennovel.Framework.Models.Classes.Documents.Interface;
using Rennovel.Framework.Models.Entities;

namespace Rennovel.Framework.API.Extensions.Interfaces
{
    /// <summary>Asked when the ERP invoices a contract: the extension may make the invoice's lines itself.</summary>
    public interface IContractInvoicesGeneration
    {
        bool NeedCustomInvoiceLinesGeneration { get; }
        List<object> GenerateLines(object contract, object invoice);
    }

    /// <summary>Called when a document is transferred into another, before the new document is saved.</summary>
    public interface IApiDocumentTransfer
    {
        void BeforeSavingTransfer(object sourceObject, object destinationObject);
    }

    /// <summary>Called before a contract's voucher is saved.</summary>
    public interface IApiLegacyContract
    {
        void BeforeSavingVoucher(object destinationObject);
    }
}

namespace Rennovel.Framework.Commons.XPO
{
    /// <summary>The ERP's transactions over a unit of work: its changes reach the store at the end, or are dropped.
    /// Declared as in the leasing and extensions areas (Leasing.cs, ViewExtensions.cs), with commit by default.</summary>
    public static class TransactionHandler
    {
        public static void BeginTransaction(Session uow) { }
        public static void EndTransaction(UnitOfWork uow, bool commit = true) { if (commit) uow.CommitChanges(); else uow.RollbackTransaction(); }
        public static void RollbackTransaction(Session uow) => uow.RollbackTransaction();
    }

    /// <summary>Shows a validation message to the user and logs it, where no view model is at hand.</summary>
    public static class ValidationService
    {
        public static void ShowAndLog(string message) => Business.FrameworkServices.ValidationService.ShowAndLog(message);
    }
}

namespace Rennovel.Framework.Commons
{
    public static class Misc
    {
        /// <summary>The code with its final number increased by one, keeping its width: OC1001 → OC1002.</summary>
        public static string CreateNumber(string code)
        {
            int i = code.Length;
            while (i > 0 && char.IsDigit(code[i - 1])) i--;
            string digits = code.Substring(i);
            if (digits.Length == 0) return code + "1";
            return code.Substring(0, i) + (long.Parse(digits) + 1).ToString().PadLeft(digits.Length, '0');
        }
    }
}

namespace Rennovel.Framework.Business.Controllers
{
    public class InvestmentViewModel : EntityViewModel<Models.Entities.Concretes.Investment>
    {
        protected InvestmentViewModel(Models.Entities.Concretes.Investment entity) : base(entity) { }
        public static new InvestmentViewModel Create(Models.Entities.Concretes.Investment entity) => new InvestmentViewModel(entity);
    }
}

namespace Rennovel.Framework.Business.Documents
{
    /// <summary>The ERP's document operations that the extension's hooks take part in.</summary>
    public static class DocumentOperations
    {
        /// <summary>Invoices a contract: the extension's lines when it asks to make them, else a copy of the contract's lines; the
        /// invoice, dated today with the contract screen's last invoice text in its notes, is the contract's last invoice.</summary>
        public static SalesDocument InvoiceContract(Contract contract, string lastInvoiceText)
        {
            Session session = contract.Session;
            var invoice = new SalesDocument(session) { Type = EDocumentType.Invoice, Contract = contract, Partner = contract.Partner, Date = DateTime.Today, Notes = lastInvoiceText };
            contract.LastInvoice = invoice;
            IContractInvoicesGeneration generation = ExtensionHost.Create<IContractInvoicesGeneration>().FirstOrDefault(g => g.NeedCustomInvoiceLinesGeneration);
            IEnumerable<object> lines = generation != null ? generation.GenerateLines(contract, invoice)
                : contract.LinesPoco.Select(l => CopyLine<SalesDocumentLineXpo>(l, invoice));
            foreach (SalesDocumentLine line in lines.Cast<SalesDocumentLine>())
            {
                line.Document = invoice;
                invoice.LinesPoco.Add(line);
            }
            invoice.SaveLinesPoco();
            ((UnitOfWork)session).CommitChanges();
            return invoice;
        }

        /// <summary>Transfers a document into a new one of that type (a delivery slip into an invoice), the hooks called before it is saved.</summary>
        public static SalesDocument Transfer(SalesDocument source, EDocumentType type)
        {
            Session session = source.Session;
            var destination = new SalesDocument(session) { Type = type, Contract = source.Contract, Partner = source.Partner };
            foreach (ILine line in source.LinesPoco) destination.LinesPoco.Add((SalesDocumentLine)CopyLine<SalesDocumentLineXpo>(line, destination));
            foreach (IApiDocumentTransfer transfer in ExtensionHost.Create<IApiDocumentTransfer>()) transfer.BeforeSavingTransfer(source, destination);
            destination.SaveLinesPoco();
            ((UnitOfWork)session).CommitChanges();
            return destination;
        }

        /// <summary>Saves a stock document; a contract's voucher goes through the extension's hooks first.</summary>
        public static void SaveStockDocument(StockDocument document)
        {
            if (document.Type == EDocumentType.Voucher)
                foreach (IApiLegacyContract legacy in ExtensionHost.Create<IApiLegacyContract>()) legacy.BeforeSavingVoucher(document);
            document.SaveLinesPoco();
            ((UnitOfWork)document.Session).CommitChanges();
        }

        private static DocumentLinePoco CopyLine<TXpo>(ILineBase source, PXPBaseObject document) where TXpo : PXPBaseObject
        {
            var from = (DocumentLinePoco)source;
            var line = (DocumentLinePoco)Business.XPO.DynamicPropertyModelHelper.CreationRuntimeProperty<TXpo>(document);
            line.Item = from.Item;
            line.DescriptionClear = from.DescriptionClear;
            foreach (ITrackingLineDispatch t in from.TrackingLinesPoco) line.TrackingLinesPoco.Add(new TrackingLineDispatch(line, t.TrackingNumber));
            foreach (PropertyInfo property in line.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                if (from.GetType().GetProperty(property.Name) is PropertyInfo fromProperty && fromProperty.PropertyType == property.PropertyType)
                    property.SetValue(line, fromProperty.GetValue(from));
            return line;
        }
    }
}

// Namespaces that the extension's contract and transfer files import, with no type of them used there.
namespace Rennovel.Framework.Needs.FrameworkSetting { internal static class NamespaceMarker { } }
namespace Rennovel.Framework.API.Extensions.Misc { internal static class NamespaceMarker { } }
namespace Rennovel.Framework.Business.Configuration { internal static class NamespaceMarker { } }
namespace Rennovel.Framework.Business.Providers { internal static class NamespaceMarker { } }
namespace Rennovel.Framework.Models.Operations.Sales { internal static class NamespaceMarker { } }
namespace Rennovel.Framework.Models.Enums { internal static class NamespaceMarker { } }
// ERP namespaces that the extension's library helper imports without using a type of theirs.
namespace Rennovel.Framework.Business.AppReport { internal static class NamespaceMarker { } }
namespace Rennovel.Framework.Business.DocumentProductionLibrary { internal static class NamespaceMarker { } }
namespace Rennovel.Framework.Business.Grouping { internal static class NamespaceMarker { } }
namespace Rennovel.Framework.Business.MetaData { internal static class NamespaceMarker { } }
namespace Rennovel.Framework.Business.ProductMaintenance { internal static class NamespaceMarker { } }
namespace Rennovel.Framework.Business.Project { internal static class NamespaceMarker { } }
namespace Rennovel.Framework.Business.Provisioning { internal static class NamespaceMarker { } }
namespace Rennovel.Framework.Commons.BuildSQL { internal static class NamespaceMarker { } }
namespace Rennovel.Framework.Commons.FastReport { internal static class NamespaceMarker { } }
namespace Rennovel.Framework.Commons.FastReport.Grouping { internal static class NamespaceMarker { } }
namespace Rennovel.Framework.Commons.Images { internal static class NamespaceMarker { } }
namespace Rennovel.Framework.Commons.Path { internal static class NamespaceMarker { } }
namespace Rennovel.Framework.Models.Entities.EConfiguration { internal static class NamespaceMarker { } }
namespace Rennovel.Framework.Models.Entities.MetaData { internal static class NamespaceMarker { } }
namespace Rennovel.Framework.Models.Enumerations { internal static class NamespaceMarker { } }
