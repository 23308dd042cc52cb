// Stand-in for the ERP (Rennovel.Framework): the view models of its sales, purchase, stock document and contract screens (the
// lines edited as POCO lines, the selected line, lines saved with the document), the bases of the extension's contract and
// detail-line view-model extensions, and the ERP actions that reach the contract invoicing, transfer and voucher hooks.
// Written from the document and contract view-model extensions (issues 7 and 8).
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using Rennovel.Framework.API.Extensions.Interfaces;
using Rennovel.Framework.API.Extensions.ViewModels;
using Rennovel.Framework.Business.Command;
using Rennovel.Framework.Business.Documents;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Interfaces.Enums;
using Rennovel.Framework.Models.Classes;
using Rennovel.Framework.Models.Classes.Documents;
using Rennovel.Framework.Models.Classes.Documents.Interface;
using Rennovel.Framework.Models.Entities;

namespace Rennovel.Framework.Business.Controllers.Singles.BaseViewModels
{
    /// <summary>A document screen's view model: the document's POCO lines (LinesPoco), the line selected in the lines tree, the
    /// lines written to their XPO lines when the document is saved (after the extensions' SaveCore).</summary>
    public abstract class BaseDocumentViewModel<TDocument, TLine> : SingleEntityViewModel<TDocument> where TDocument : PXPBaseObject where TLine : class
    {
        private TLine _selectedLine;
        protected BaseDocumentViewModel(TDocument entity) : base(entity) { }

        public abstract IList<TLine> Lines { get; }
        protected abstract void SaveLines();
        public TLine SelectedLine
        {
            get => _selectedLine;
            set { if (_selectedLine == value) return; _selectedLine = value; RaisePropertyChanged(nameof(SelectedLine)); SelectedLineChanged?.Invoke(this, EventArgs.Empty); }
        }
        public event EventHandler SelectedLineChanged;
        /// <summary>The lines were changed since the last save.</summary>
        public bool ListChanged { get; set; }

        /// <summary>A new line of the document with that item (the lines tree's new row), selected.</summary>
        public TLine AddLine<TXpo>(Item item)
        {
            var line = (DocumentLinePoco)XPO.DynamicPropertyModelHelper.CreationRuntimeProperty<TXpo>(Entity);
            line.Item = item;
            Lines.Add((TLine)(object)line);
            ListChanged = true;
            SelectedLine = (TLine)(object)line;
            return SelectedLine;
        }

        protected override bool SaveCore()
        {
            foreach (var e in Extensions) if (!e.SaveCore()) return false;
            SaveLines();
            UnitOfWork.CommitChanges();
            return true;
        }
    }

    public class BaseSalesDocumentViewModel : BaseDocumentViewModel<SalesDocument, SalesDocumentLine>
    {
        protected BaseSalesDocumentViewModel(SalesDocument entity) : base(entity) { }
        public static BaseSalesDocumentViewModel Create(SalesDocument entity) => new BaseSalesDocumentViewModel(entity);
        public override IList<SalesDocumentLine> Lines => Entity.LinesPoco;
        protected override void SaveLines() => Entity.SaveLinesPoco();
        public SalesDocumentLine AddLine(Item item) => AddLine<SalesDocumentLineXpo>(item);

        /// <summary>"Transférer en facture": the document (a delivery slip) transferred into an invoice of the same contract.</summary>
        public SalesDocument TransferToInvoice() => Save() ? DocumentOperations.Transfer(Entity, EDocumentType.Invoice) : null;

        /// <summary>"Détail de la ligne": the detail screen's view model of the selected line (the stand-in has no window for it).</summary>
        public DetailLineViewModel ShowLineDetail()
            => SelectedLine == null ? null : new DetailLineViewModel(SelectedLine, DetailLineViewModel.CategoryOf(Entity.Type)) { ParentViewModel = this };

        protected override void CreateContextualActions()
        {
            var transfer = new ActionBase("Transférer en facture", "transfer");
            transfer.ActionExecute += (s, e) => TransferToInvoice();
            ContextualActions.Add(transfer);
            var detail = new ActionBase("Détail de la ligne", "detail");
            detail.ActionExecute += (s, e) => ShowLineDetail();
            ContextualActions.Add(detail);
            base.CreateContextualActions();
        }
    }

    public class BasePurchaseDocumentViewModel : BaseDocumentViewModel<PurchaseDocument, PurchaseDocumentLine>
    {
        protected BasePurchaseDocumentViewModel(PurchaseDocument entity) : base(entity) { }
        public static BasePurchaseDocumentViewModel Create(PurchaseDocument entity) => new BasePurchaseDocumentViewModel(entity);
        public override IList<PurchaseDocumentLine> Lines => Entity.LinesPoco;
        protected override void SaveLines() => Entity.SaveLinesPoco();
        public PurchaseDocumentLine AddLine(Item item) => AddLine<PurchaseDocumentLineXpo>(item);
    }

    public class BaseStockDocumentViewModel : BaseDocumentViewModel<StockDocument, StockDocumentLine>
    {
        protected BaseStockDocumentViewModel(StockDocument entity) : base(entity) { }
        public static BaseStockDocumentViewModel Create(StockDocument entity) => new BaseStockDocumentViewModel(entity);
        public override IList<StockDocumentLine> Lines => Entity.LinesPoco;
        public StockDocumentLine AddLine(Item item) => AddLine<StockDocumentLineXpo>(item);
        /// <summary>A voucher goes through the extension's voucher hooks before its lines are written.</summary>
        protected override void SaveLines()
        {
            if (Entity.Type == EDocumentType.Voucher)
                foreach (IApiLegacyContract legacy in Getway.ExtensionHost.Create<IApiLegacyContract>()) legacy.BeforeSavingVoucher(Entity);
            Entity.SaveLinesPoco();
        }
    }
}

namespace Rennovel.Framework.Business.Controllers
{
    using Rennovel.Framework.Business.Controllers.Singles.BaseViewModels;

    public class ContractViewModel : BaseDocumentViewModel<Contract, IContractLine>
    {
        protected ContractViewModel(Contract entity) : base(entity) { }
        public static ContractViewModel Create(Contract entity) => new ContractViewModel(entity);
        public override IList<IContractLine> Lines => Entity.LinesPoco;
        protected override void SaveLines() => Entity.SaveLinesPoco();
        public IContractLine AddLine(Item item) => AddLine<ContractLineXpo>(item);

        /// <summary>The text of the contract's next invoice, as the extension writes it (empty when none does).</summary>
        public string LastInvoiceText => Extensions.OfType<IContractViewModelExtension>().Select(e => e.GenerateLastInvoiceText()).FirstOrDefault(t => !string.IsNullOrEmpty(t)) ?? "";

        /// <summary>"Facturer le contrat": the contract saved, then invoiced (the extension may make the invoice's lines and its text).</summary>
        public SalesDocument Invoice() => Save() ? DocumentOperations.InvoiceContract(Entity, LastInvoiceText) : null;

        protected override void CreateContextualActions()
        {
            var invoice = new ActionBase("Facturer le contrat", "invoice");
            invoice.ActionExecute += (s, e) => Invoice();
            ContextualActions.Add(invoice);
            base.CreateContextualActions();
        }
    }
}

namespace Rennovel.Framework.Business.Controllers
{
    using Rennovel.Framework.API.Extensions.ViewModels;

    /// <summary>The ERP's detail screen of a document line (the lines tree's "Détail de la ligne"): the line's members, lookups
    /// filled by the extension's detail-line view-model extensions.</summary>
    public class DetailLineViewModel : BaseViewModel
    {
        public DetailLineViewModel(DocumentLinePoco line, EDocumentCategoryType documentType)
        {
            Line = line; DocumentType = documentType;
            foreach (Type t in Models.Entities.AppGescom.Extension?.GetTypes().Where(t => !t.IsAbstract && typeof(DetailLineViewModelExtension).IsAssignableFrom(t)) ?? Enumerable.Empty<Type>())
            {
                var ext = (DetailLineViewModelExtension)Activator.CreateInstance(t);
                ext.ViewModel = this;
                Extensions.Add(ext);
            }
        }
        public DocumentLinePoco Line { get; }
        public EDocumentCategoryType DocumentType { get; }
        public List<DetailLineViewModelExtension> Extensions { get; } = new List<DetailLineViewModelExtension>();
        protected override Session GetSession() => Line.Owner.Session;

        /// <summary>The detail screen's kind of a document: quotation, delivery, invoice, intervention.</summary>
        public static EDocumentCategoryType CategoryOf(EDocumentType type)
            => type == EDocumentType.DeliverySlip ? EDocumentCategoryType.SaleDelivery
             : type == EDocumentType.Intervention ? EDocumentCategoryType.INTERVENTION
             : type == EDocumentType.Invoice || type == EDocumentType.SalesInvoice || type == EDocumentType.CustomerInvoiceAccounting ? EDocumentCategoryType.Invoice
             : EDocumentCategoryType.Quotation;
    }
}

namespace Rennovel.Framework.API.Extensions.ViewModels
{
    /// <summary>Base of the extension's additions to the detail line screen.</summary>
    public abstract class DetailLineViewModelExtension
    {
        public Business.Controllers.DetailLineViewModel ViewModel { get; internal set; }
        public EDocumentCategoryType DocumentType => ViewModel.DocumentType;
    }

    public interface IContractViewModelExtension { string GenerateLastInvoiceText(); }

    /// <summary>Base of the extension's contract view-model extension: the ERP asks it for the last invoice text.</summary>
    public abstract class ContractViewModelExtension<TEntity> : SingleViewModelExtension<TEntity>, IContractViewModelExtension where TEntity : PXPBaseObject
    {
        public virtual string GenerateLastInvoiceText() => string.Empty;
    }
}

namespace Rennovel.Framework.API.Extensions.Interfaces
{
    /// <summary>Marks the extension's additions to the detail line screen.</summary>
    public interface IDetailLineExtension { }
}

// Namespaces that the extension's document view-model extensions import, with no type of them used there.
namespace Rennovel.Framework.Business.DataObjectHelpers.Common { internal static class NamespaceMarker { } }
namespace Rennovel.Framework.Business.DataObjectHelpers.Documents { internal static class NamespaceMarker { } }
namespace Rennovel.Framework.Business.DataObjectHelpers.General { internal static class NamespaceMarker { } }
namespace Rennovel.Framework.Business.ViewModels { internal static class NamespaceMarker { } }
namespace Rennovel.Framework.Commons.Constants { internal static class NamespaceMarker { } }

namespace Rennovel.Framework.Commons.Exceptions
{
    /// <summary>An extension's save failed; the ERP shows its message.</summary>
    public class SavingExtensionException : Exception { public SavingExtensionException(string message, Exception inner) : base(message, inner) { } }
}

namespace Rennovel.Framework.Business
{
    public static class DocumentValidationServiceExtensions
    {
        /// <summary>A validation message with details (none used by the stand-in).</summary>
        public static void ShowAndLog(this IValidationService service, string message, object details) => service.ShowAndLog(message);
    }
}
namespace Rennovel.Framework.Models.Interfaces { internal static class NamespaceMarker { } }
