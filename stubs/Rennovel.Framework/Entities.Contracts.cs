// Stand-in for the ERP (Rennovel.Framework): contracts, sales and stock documents with their lines, tracking lines
// (serial numbers), items' tracking type and duplication, investments; the POCO lines the ERP's screens edit
// (LinesPoco) and the line interfaces, written from the contract, transfer and voucher hooks of the extension.
using System;
using System.Collections.Generic;
using System.Linq;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Commons.Binding;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Interfaces;
using Rennovel.Framework.Interfaces.Enums;
using Rennovel.Framework.Interfaces.Interfaces.Model;
using Rennovel.Framework.Interfaces.Interfaces.Operation;
using Rennovel.Framework.Interfaces.Application;
using Rennovel.Framework.Models.Classes;
using Rennovel.Framework.Models.Classes.Documents;
using Rennovel.Framework.Models.Classes.Documents.Interface;
using Rennovel.Framework.API.Extensions.Interfaces;

namespace Rennovel.Framework.Interfaces.Enums
{
    // Declared identically by the reports and leasing areas (Entities.Reports.cs, Entities.Leasing.cs).
    public enum EDocumentType
    {
        Invalid = 0, SalesInvoice = 1, Invoice = 2, Voucher = 3, DeliverySlip = 4, CustomerInvoiceAccounting = 5, SupplierCreditAccounting = 6, Intervention = 7,
        PURCHASE = 10, PurchaseInvoice = 11, PURCHASE_RECEIPT = 12, PURCHASE_CREDIT = 13
    }
    /// <summary>How an item's units are followed (as in Entities.Leasing.cs), plus Pump (weighted average cost, no number);
    /// Individual, Tracking and TRACKED are the callers' names of the serial-number tracking.</summary>
    public enum EItemTrackingType { [Description("Aucun")] None = 0, [Description("Numéro de série")] NumSerie = 1, [Description("Lot")] Lot = 2, [Description("PUMP")] Pump = 3, Individual = NumSerie, Tracking = NumSerie, TRACKED = NumSerie }
    public enum EInvestmentStatus { [Description("En stock")] Warehouse = 1, [Description("Validé")] Validated = 2 }
}

namespace Rennovel.Framework.Interfaces
{
    public interface IDocumentBase
    {
        int Oid { get; }
        string Code { get; }
        DateTime? Date { get; }
        EDocumentCategoryType CategType { get; }
        EDocumentType Type { get; }
    }
}

namespace Rennovel.Framework.Interfaces.Application
{
    public interface IDocument : IDocumentBase { }
}

namespace Rennovel.Framework.Interfaces.Interfaces.Operation
{
    public interface ILineStock : Model.ILineBase { Commons.Binding.InterfaceList<Models.Classes.Documents.Interface.ITrackingLineDispatch> TrackingLinesPoco { get; } }
}

namespace Rennovel.Framework.Interfaces.Interfaces.Model
{
    /// <summary>A document line (POCO or XPO), as the hooks and the histories see it.</summary>
    public interface ILineBase
    {
        int Oid { get; }
        string Description { get; }
        decimal Quantity { get; }
        IDocumentBase Document { get; }
        Models.Entities.Item Item { get; }
        int ItemOid { get; set; }
        /// <summary>The serial numbers of the line, joined.</summary>
        string TrackingNumber { get; }
    }
    public interface ILine : ILineBase { InterfaceList<ITrackingLineDispatch> TrackingLinesPoco { get; } decimal? TotalTTCNetDiscount { get; } }
}

namespace Rennovel.Framework.Models.Classes.Documents.Interface
{
    /// <summary>One serial number of a line (as in Entities.Leasing.cs / Entities.Reports.cs).</summary>
    public interface ITrackingLineDispatch { string TrackingNumber { get; } ILineBase Line { get; } }
    public interface IContractLine : ILine { int Oid { get; } }
}

namespace Rennovel.Framework.Models.Entities.Concretes
{
    using Rennovel.Framework.Models.Entities;

    /// <summary>An investment (fixed asset) over items identified by serial number (declared identically in Entities.Leasing.cs).</summary>
    [Persistent("Investments")]
    public class Investment : EntityNotes
    {
        private string _code;
        private EInvestmentStatus _status;
        public Investment(Session session) : base(session) { }
        [Size(30)] public string Code { get => _code; set => SetPropertyValue(nameof(Code), ref _code, value); }
        public EInvestmentStatus Status { get => _status; set => SetPropertyValue(nameof(Status), ref _status, value); }
        [Association("Investment-Lines"), Aggregated] public XPCollection<InvestmentLineXpo> Lines => GetCollection<InvestmentLineXpo>(nameof(Lines));
        public override string ToString() => Code;
    }
}

namespace Rennovel.Framework.Models.Entities
{
    public partial class Item
    {
        private EItemTrackingType _trackingType;
        [DisplayName("Suivi")] public EItemTrackingType TrackingType { get => _trackingType; set => SetPropertyValue(nameof(TrackingType), ref _trackingType, value); }

        /// <summary>A new item in that session, filled as Clone does (the item's members, the extensions' run-time members).</summary>
        public object Duplicate(Session session) => CloneTo(new Item(session));
    }

    /// <summary>A serial number of a contract line (declared identically in Entities.Leasing.cs).</summary>
    [Persistent("ContractTrackingLines")]
    public class ContractTrackingLineDispatchXpo : EntityBase, ITrackingLineDispatch
    {
        private ContractLineXpo _line;
        private string _trackingNumber;
        public ContractTrackingLineDispatchXpo(Session session) : base(session) { }
        [Association("ContractLine-TrackingLines")] public ContractLineXpo Line { get => _line; set => SetPropertyValue(nameof(Line), ref _line, value); }
        [Size(100)] public string TrackingNumber { get => _trackingNumber; set => SetPropertyValue(nameof(TrackingNumber), ref _trackingNumber, value); }
        ILineBase ITrackingLineDispatch.Line => Line;
    }

    [Persistent("SalesDocumentTrackingLines")]
    public class SalesDocumentTrackingLineDispatchXpo : EntityBase, ITrackingLineDispatch
    {
        private SalesDocumentLineXpo _line;
        private string _trackingNumber;
        public SalesDocumentTrackingLineDispatchXpo(Session session) : base(session) { }
        [Association("SalesDocumentLine-TrackingLines")] public SalesDocumentLineXpo Line { get => _line; set => SetPropertyValue(nameof(Line), ref _line, value); }
        [Size(100)] public string TrackingNumber { get => _trackingNumber; set => SetPropertyValue(nameof(TrackingNumber), ref _trackingNumber, value); }
        ILineBase ITrackingLineDispatch.Line => null;
    }

    [Persistent("StockDocumentTrackingLines")]
    public class StockDocumentTrackingLineDispatchXpo : EntityBase, ITrackingLineDispatch
    {
        private StockDocumentLineXpo _line;
        private string _trackingNumber;
        public StockDocumentTrackingLineDispatchXpo(Session session) : base(session) { }
        [Association("StockDocumentLine-TrackingLines")] public StockDocumentLineXpo Line { get => _line; set => SetPropertyValue(nameof(Line), ref _line, value); }
        [Size(100)] public string TrackingNumber { get => _trackingNumber; set => SetPropertyValue(nameof(TrackingNumber), ref _trackingNumber, value); }
        ILineBase ITrackingLineDispatch.Line => null;
    }

    public partial class Contract
    {
        /// <summary>The code, as the screens' contract pickers (a document's Contract) show it.</summary>
        public override string ToString() => Code;
        private Partner _partner;
        public Partner Partner { get => _partner; set => SetPropertyValue(nameof(Partner), ref _partner, value); }
        [NonPersistent] public int PartnerOid { get => Partner?.Oid ?? -1; set => Partner = Session.GetObjectByKey<Partner>(value); }
        private InterfaceList<IContractLine> _linesPoco;
        /// <summary>The lines as the contract screen edits them.</summary>
        /// <summary>The sales documents made from the contract (as in Entities.Reports.cs).</summary>
        [Association("Contract-Documents")] public XPCollection<SalesDocument> Documents => GetCollection<SalesDocument>(nameof(Documents));
        [NonPersistent] public InterfaceList<IContractLine> LinesPoco => _linesPoco ?? (_linesPoco = DocumentLines.Loaded<IContractLine>(Lines, this));
        public void SaveLinesPoco() { if (_linesPoco != null) DocumentLines.Save(Lines, _linesPoco, Session); }
        protected override void CloneCore(EntityBase newInstance) { base.CloneCore(newInstance); DocumentLines.Clone(Lines, ((Contract)newInstance).Lines); }
    }

    public partial class ContractLineXpo : IXpoTrackedLine, ILineBase
    {
        private string _descriptionClear, _description;
        private decimal _quantity;
        [Size(SizeAttribute.Unlimited)] public string Description { get => _description; set => SetPropertyValue(nameof(Description), ref _description, value); }
        public decimal Quantity { get => _quantity; set => SetPropertyValue(nameof(Quantity), ref _quantity, value); }
        IDocumentBase ILineBase.Document => null;
        /// <summary>The contract of the line (the ERP's name for a line's owner).</summary>
        [NonPersistent] public Contract Document { get => Contract; set => Contract = value; }
        [NonPersistent] public int ItemOid { get => Item?.Oid ?? -1; set => Item = Session.GetObjectByKey<Item>(value); }
        [Size(SizeAttribute.Unlimited)] public string DescriptionClear { get => _descriptionClear; set => SetPropertyValue(nameof(DescriptionClear), ref _descriptionClear, value); }
        // Declared identically in Entities.Leasing.cs.
        [Association("ContractLine-TrackingLines"), Aggregated]
        public XPCollection<ContractTrackingLineDispatchXpo> TrackingLines => GetCollection<ContractTrackingLineDispatchXpo>(nameof(TrackingLines));
        /// <summary>The line's serial numbers, joined.</summary>
        [NonPersistent] public string TrackingNumber => string.Join(", ", TrackingLines.Select(t => t.TrackingNumber));
        [NonPersistent] public InterfaceList<ITrackingLineDispatch> TrackingLinesPoco => LinesPocoHelper.ToList(TrackingLines);
        List<string> IXpoTrackedLine.TrackingNumbers
        {
            get => TrackingLines.Select(t => t.TrackingNumber).ToList();
            set { foreach (var t in TrackingLines.ToList()) t.Delete(); foreach (string n in value) TrackingLines.Add(new ContractTrackingLineDispatchXpo(Session) { TrackingNumber = n }); }
        }
    }

    public partial class SalesDocument : IDocument
    {
        private EDocumentType _type;
        private Contract _contract;
        private InterfaceList<SalesDocumentLine> _linesPoco;
        // Type and Contract declared identically in Entities.Reports.cs.
        public EDocumentType Type { get => _type; set => SetPropertyValue(nameof(Type), ref _type, value); }
        /// <summary>The contract the document was made from.</summary>
        [Association("Contract-Documents")] public Contract Contract { get => _contract; set => SetPropertyValue(nameof(Contract), ref _contract, value); }
        /// <summary>The lines as the screens edit them, read from Lines; SaveLinesPoco writes them back.</summary>
        [NonPersistent] public InterfaceList<SalesDocumentLine> LinesPoco => _linesPoco ?? (_linesPoco = DocumentLines.Loaded<SalesDocumentLine>(Lines, this));
        public void SaveLinesPoco() { if (_linesPoco != null) DocumentLines.Save(Lines, _linesPoco, Session); }
        protected override void CloneCore(EntityBase newInstance) { base.CloneCore(newInstance); DocumentLines.Clone(Lines, ((SalesDocument)newInstance).Lines); }
    }

    public partial class SalesDocumentLineXpo : IXpoTrackedLine
    {
        private Item _item;
        private string _descriptionClear;
        public Item Item { get => _item; set => SetPropertyValue(nameof(Item), ref _item, value); }
        [Size(SizeAttribute.Unlimited)] public string DescriptionClear { get => _descriptionClear; set => SetPropertyValue(nameof(DescriptionClear), ref _descriptionClear, value); }
        [Association("SalesDocumentLine-TrackingLines"), Aggregated] public XPCollection<SalesDocumentTrackingLineDispatchXpo> TrackingLines => GetCollection<SalesDocumentTrackingLineDispatchXpo>(nameof(TrackingLines));
        List<string> IXpoTrackedLine.TrackingNumbers
        {
            get => TrackingLines.Select(t => t.TrackingNumber).ToList();
            set { foreach (var t in TrackingLines.ToList()) t.Delete(); foreach (string n in value) TrackingLines.Add(new SalesDocumentTrackingLineDispatchXpo(Session) { TrackingNumber = n }); }
        }
    }

    public partial class StockDocument : IDocumentBase
    {
        private EDocumentType _type;
        private Contract _contract;
        private InterfaceList<StockDocumentLine> _linesPoco;
        public EDocumentType Type { get => _type; set => SetPropertyValue(nameof(Type), ref _type, value); }
        public Contract Contract { get => _contract; set => SetPropertyValue(nameof(Contract), ref _contract, value); }
        [NonPersistent] public InterfaceList<StockDocumentLine> LinesPoco => _linesPoco ?? (_linesPoco = DocumentLines.Loaded<StockDocumentLine>(Lines, this));
        public void SaveLinesPoco() { if (_linesPoco != null) DocumentLines.Save(Lines, _linesPoco, Session); }
        protected override void CloneCore(EntityBase newInstance) { base.CloneCore(newInstance); DocumentLines.Clone(Lines, ((StockDocument)newInstance).Lines); }
    }

    public partial class StockDocumentLineXpo : IXpoTrackedLine
    {
        private Item _item;
        private string _descriptionClear;
        public Item Item { get => _item; set => SetPropertyValue(nameof(Item), ref _item, value); }
        [Size(SizeAttribute.Unlimited)] public string DescriptionClear { get => _descriptionClear; set => SetPropertyValue(nameof(DescriptionClear), ref _descriptionClear, value); }
        [Association("StockDocumentLine-TrackingLines"), Aggregated] public XPCollection<StockDocumentTrackingLineDispatchXpo> TrackingLines => GetCollection<StockDocumentTrackingLineDispatchXpo>(nameof(TrackingLines));
        List<string> IXpoTrackedLine.TrackingNumbers
        {
            get => TrackingLines.Select(t => t.TrackingNumber).ToList();
            set { foreach (var t in TrackingLines.ToList()) t.Delete(); foreach (string n in value) TrackingLines.Add(new StockDocumentTrackingLineDispatchXpo(Session) { TrackingNumber = n }); }
        }
    }

    // Declared identically in Entities.Leasing.cs, plus ItemOid.
    [Persistent("InvestmentLines")]
    public class InvestmentLineXpo : EntityBase
    {
        private Concretes.Investment _investment;
        private Item _item;
        private string _trackingNumber;
        public InvestmentLineXpo(Session session) : base(session) { }
        [Association("Investment-Lines")] public Concretes.Investment Investment { get => _investment; set => SetPropertyValue(nameof(Investment), ref _investment, value); }
        public Item Item { get => _item; set => SetPropertyValue(nameof(Item), ref _item, value); }
        [NonPersistent] public int ItemOid { get => Item?.Oid ?? -1; set => Item = Session.GetObjectByKey<Item>(value); }
        [Size(50)] public string TrackingNumber { get => _trackingNumber; set => SetPropertyValue(nameof(TrackingNumber), ref _trackingNumber, value); }
    }

    // The XPO lines seen as ILine (histories, tracking lines' Line).
    public partial class SalesDocumentLineXpo
    {
        [NonPersistent] public int ItemOid { get => Item?.Oid ?? -1; set => Item = Session.GetObjectByKey<Item>(value); }
        [NonPersistent] public string TrackingNumber => string.Join(", ", TrackingLines.Select(t => t.TrackingNumber));
        [NonPersistent] public InterfaceList<ITrackingLineDispatch> TrackingLinesPoco => LinesPocoHelper.ToList(TrackingLines);
    }
    public partial class PurchaseDocumentLineXpo
    {
        [NonPersistent] public int ItemOid { get => Item?.Oid ?? -1; set => Item = Session.GetObjectByKey<Item>(value); }
        [NonPersistent] public InterfaceList<ITrackingLineDispatch> TrackingLinesPoco => LinesPocoHelper.ToList(TrackingLines);
    }
    public partial class StockDocumentLineXpo
    {
        [NonPersistent] public int ItemOid { get => Item?.Oid ?? -1; set => Item = Session.GetObjectByKey<Item>(value); }
        [NonPersistent] public string TrackingNumber => string.Join(", ", TrackingLines.Select(t => t.TrackingNumber));
        [NonPersistent] public InterfaceList<ITrackingLineDispatch> TrackingLinesPoco => LinesPocoHelper.ToList(TrackingLines);
    }

    /// <summary>The serial numbers of an XPO line as the screens' list (POCO lines: Documents.cs).</summary>
    public static class LinesPocoHelper
    {
        public static InterfaceList<ITrackingLineDispatch> ToList(IEnumerable<ITrackingLineDispatch> lines)
        {
            var list = new InterfaceList<ITrackingLineDispatch>();
            foreach (var t in lines) list.Add(t);
            return list;
        }
    }
}
