// Stand-in for the ERP (Rennovel.Framework): the entity members that the leasing jobs go through (banks, contracts with
// their state, tracking lines and PDFs, purchase invoices with tracking lines and PDFs, investments, report repository,
// sales invoices), written from LeasingViewModel and LeasingViewModelHelper.
using System;
using System.Collections.Generic;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;
using System.Linq;
using DevExpress.Xpo;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Commons.Binding;
using Rennovel.Framework.Interfaces.Enums;
using Rennovel.Framework.Models.Classes;
using Rennovel.Framework.Models.Classes.Documents.Interface;
using Rennovel.Framework.Interfaces.Interfaces.Model;

namespace Rennovel.Framework.Interfaces.Enums
{
    public enum EContractState { [Description("Brouillon")] Draft = 0, [Description("Complet")] Complete = 1, [Description("Approuvé")] Approved = 2, [Description("Clôturé")] Closed = 3 }
    /// <summary>The document types by name.</summary>
    public static class DocumentType { public const EDocumentType PurchaseInvoice = EDocumentType.PurchaseInvoice, SalesInvoice = EDocumentType.SalesInvoice; }
    public enum EReportsRepositoryType { Invalid = 0, SalesDocument, Leasing }
}

namespace Rennovel.Framework.Models.Entities
{
    public partial class Bank
    {
        private bool _isMain;
        [DisplayName("Banque principale")] public bool IsMain { get => _isMain; set => SetPropertyValue(nameof(IsMain), ref _isMain, value); }
    }

    public partial class Contract
    {
        private EContractState _contractState;
        [DisplayName("Etat")] public EContractState ContractState { get => _contractState; set => SetPropertyValue(nameof(ContractState), ref _contractState, value); }
        [Association("Contract-Blobs"), Aggregated] public XPCollection<ContractBlob> ContractsBlobs => GetCollection<ContractBlob>(nameof(ContractsBlobs));
    }

    public partial class ContractLineXpo
    {
        [NonPersistent] public string ItemCode => Item?.Code;
    }

    /// <summary>A file kept with an ERP document (signed contract, invoice, proof of payment), found by its technical name.</summary>
    public abstract class DocumentBlobBase : EntityBase
    {
        private byte[] _content;
        private string _name, _technicalName;
        private EBlobType _type;
        protected DocumentBlobBase(Session session) : base(session) { }
        public EBlobType Type { get => _type; set => SetPropertyValue(nameof(Type), ref _type, value); }
        [Size(100)] public string Name { get => _name; set => SetPropertyValue(nameof(Name), ref _name, value); }
        [Size(100)] public string TechnicalName { get => _technicalName; set => SetPropertyValue(nameof(TechnicalName), ref _technicalName, value); }
        public byte[] Content { get => _content; set => SetPropertyValue(nameof(Content), ref _content, value); }
        public override string ToString() => TechnicalName + " " + Name;
        /// <summary>The files a document keeps, by technical name, with their captions (the generic screen's file buttons).</summary>
        public static readonly Dictionary<Type, Dictionary<string, string>> Files = new Dictionary<Type, Dictionary<string, string>>
        {
            { typeof(ContractBlob), new Dictionary<string, string> { { "SignedContract", "Contrat signé" } } },
            { typeof(PurchaseDocumentBlob), new Dictionary<string, string> { { "Invoice", "Facture" }, { "ProofOfPayment", "Preuve de paiement" } } },
        };
    }

    [Persistent("ContractBlobs")]
    public class ContractBlob : DocumentBlobBase
    {
        private Contract _contract;
        public ContractBlob(Session session) : base(session) { }
        [Association("Contract-Blobs")] public Contract Contract { get => _contract; set => SetPropertyValue(nameof(Contract), ref _contract, value); }
    }

    public partial class PurchaseDocument
    {
        [Association("PurchaseDocument-Blobs"), Aggregated] public XPCollection<PurchaseDocumentBlob> PurchaseDocumentBlobs => GetCollection<PurchaseDocumentBlob>(nameof(PurchaseDocumentBlobs));
    }

    [Persistent("PurchaseDocumentBlobs")]
    public class PurchaseDocumentBlob : DocumentBlobBase
    {
        private PurchaseDocument _document;
        public PurchaseDocumentBlob(Session session) : base(session) { }
        [Association("PurchaseDocument-Blobs")] public PurchaseDocument PurchaseDocument { get => _document; set => SetPropertyValue(nameof(PurchaseDocument), ref _document, value); }
    }

    public partial class PurchaseDocumentLineXpo
    {
        private decimal _vatRate, _sellPriceTTC;
        public decimal VatRate { get => _vatRate; set => SetPropertyValue(nameof(VatRate), ref _vatRate, value); }
        public decimal SellPriceTTC { get => _sellPriceTTC; set => SetPropertyValue(nameof(SellPriceTTC), ref _sellPriceTTC, value); }
        [NonPersistent] public string TrackingNumber => string.Join(", ", TrackingLines.Select(x => x.TrackingNumber));
    }

    public partial class PurchaseDocumentLineXpo : IXpoTrackedLine
    {
        List<string> IXpoTrackedLine.TrackingNumbers
        {
            get => TrackingLines.Select(t => t.TrackingNumber).ToList();
            set { foreach (var t in TrackingLines.ToList()) t.Delete(); foreach (string n in value) TrackingLines.Add(new PurchaseDocumentTrackingLineDispatchXpo(Session) { TrackingNumber = n }); }
        }
        private Item _item;
        public Item Item { get => _item; set => SetPropertyValue(nameof(Item), ref _item, value); }
        [Association("PurchaseDocumentLine-TrackingLines"), Aggregated]
        public XPCollection<PurchaseDocumentTrackingLineDispatchXpo> TrackingLines => GetCollection<PurchaseDocumentTrackingLineDispatchXpo>(nameof(TrackingLines));
    }

    /// <summary>A serial number of a purchase document line.</summary>
    [Persistent("PurchaseDocumentTrackingLines")]
    public class PurchaseDocumentTrackingLineDispatchXpo : EntityBase, ITrackingLineDispatch
    {
        private PurchaseDocumentLineXpo _line;
        private string _trackingNumber;
        public PurchaseDocumentTrackingLineDispatchXpo(Session session) : base(session) { }
        [Association("PurchaseDocumentLine-TrackingLines")] public PurchaseDocumentLineXpo Line { get => _line; set => SetPropertyValue(nameof(Line), ref _line, value); }
        [Size(100)] public string TrackingNumber { get => _trackingNumber; set => SetPropertyValue(nameof(TrackingNumber), ref _trackingNumber, value); }
        ILineBase ITrackingLineDispatch.Line => Line;
    }

    public partial class ReportRepository
    {
        private bool _isDefault;
        [DisplayName("Par défaut")] public bool IsDefault { get => _isDefault; set => SetPropertyValue(nameof(IsDefault), ref _isDefault, value); }
    }

    // Declared identically by the reports area (Entities.Reports.cs).
    public partial class ReportRepository
    {
        private EReportsRepositoryType _type;
        private string _content;
        public EReportsRepositoryType Type { get => _type; set => SetPropertyValue(nameof(Type), ref _type, value); }
        /// <summary>The report's layout (XML).</summary>
        [Size(SizeAttribute.Unlimited)] public string Content { get => _content; set => SetPropertyValue(nameof(Content), ref _content, value); }
    }

    public partial class SalesDocument
    {
        private Partner _partner;
        public Partner Partner { get => _partner; set => SetPropertyValue(nameof(Partner), ref _partner, value); }
        [NonPersistent] public int PartnerOid { get => Partner?.Oid ?? -1; set => Partner = Session.GetObjectByKey<Partner>(value); }
    }

    public partial class SalesDocumentLineXpo
    {
        private decimal _vatRate, _sellPriceTTC, _marginPercent;
        public decimal VatRate { get => _vatRate; set => SetPropertyValue(nameof(VatRate), ref _vatRate, value); }
        public decimal SellPriceTTC { get => _sellPriceTTC; set => SetPropertyValue(nameof(SellPriceTTC), ref _sellPriceTTC, value); }
        public decimal MarginPercent { get => _marginPercent; set => SetPropertyValue(nameof(MarginPercent), ref _marginPercent, value); }
    }
}

namespace Rennovel.Framework.Models.Classes
{
    using Rennovel.Framework.Models.Entities;

    /// <summary>A sales line as the screens edit it (POCO); the ERP copies it to a SalesDocumentLineXpo on save.</summary>
    public partial class SalesDocumentLine
    {
        public decimal VatRate { get; set; }
        public decimal SellPriceTTC { get; set; }
        public decimal MarginPercent { get; set; }
    }
}

namespace Rennovel.Framework.Models.Classes.Documents
{
    /// <summary>A purchase line as the screens edit it: its price and VAT (the sales invoice of a leasing takes them).</summary>
    public partial class PurchaseDocumentLine
    {
        public decimal VatRate { get; set; }
        public decimal SellPriceTTC { get; set; }
    }
}
