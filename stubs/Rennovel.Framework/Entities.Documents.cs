// Stand-in for the ERP (Rennovel.Framework): the document members the extension's document jobs use (issue 7): document
// types, partner, the POCO lines of each document, items tracked by serial number, the serial numbers of sales lines.
using System;
using System.Collections.Generic;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;
using System.Linq;
using DevExpress.Xpo;
using Rennovel.Framework.API.Extensions.Interfaces;
using Rennovel.Framework.Commons.Binding;
using Rennovel.Framework.Interfaces.Enums;
using Rennovel.Framework.Models.Classes;
using Rennovel.Framework.Models.Classes.Documents;

namespace Rennovel.Framework.Interfaces.Enums
{
    public enum EDocumentType
    {
        Invalid = 0, Voucher, DeliverySlip, Invoice, SalesInvoice, CustomerInvoiceAccounting, SupplierCreditAccounting,
        PURCHASE, PurchaseInvoice, PURCHASE_RECEIPT, PURCHASE_CREDIT
    }

    /// <summary>How an item is tracked; Tracking and TRACKED are the callers' names of the serial-number tracking.</summary>
    public enum EItemTrackingType { [Description("Aucun")] None = 0, [Description("Numéro de série")] NumSerie = 1, [Description("Lot")] Lot = 2, Tracking = NumSerie, TRACKED = NumSerie }
}

namespace Rennovel.Framework.Models.Classes.Documents.Interface
{
    /// <summary>A document line as its tracking lines see it.</summary>
    public interface ILineBase { Models.Entities.Item Item { get; } string TrackingNumber { get; } }
    /// <summary>One serial number of a line.</summary>
    public interface ITrackingLineDispatch { string TrackingNumber { get; } ILineBase Line { get; } }
}

namespace Rennovel.Framework.Models.Classes
{
    public abstract partial class DocumentLinePoco : Documents.Interface.ILineBase { }
}

namespace Rennovel.Framework.Models.Entities
{
    public partial class Item
    {
        private EItemTrackingType _trackingType;
        [DisplayName("Suivi")] public EItemTrackingType TrackingType { get => _trackingType; set => SetPropertyValue(nameof(TrackingType), ref _trackingType, value); }
    }

    public partial class ContractLineXpo
    {
        /// <summary>The line's document: its contract.</summary>
        [NonPersistent] public Contract Document => Contract;
    }

    public partial class SalesDocument
    {
        private Partner _partner;
        private EDocumentType _type;
        private InterfaceList<SalesDocumentLine> _linesPoco;
        public Partner Partner { get => _partner; set => SetPropertyValue(nameof(Partner), ref _partner, value); }
        [NonPersistent] public int PartnerOid { get => Partner?.Oid ?? -1; set => Partner = Session.GetObjectByKey<Partner>(value); }
        public EDocumentType Type { get => _type; set => SetPropertyValue(nameof(Type), ref _type, value); }
        /// <summary>The lines as the screens edit them; the ERP loads them from Lines and writes them back on save.</summary>
        [NonPersistent] public InterfaceList<SalesDocumentLine> LinesPoco => _linesPoco ?? (_linesPoco = new InterfaceList<SalesDocumentLine>());
    }

    public partial class SalesDocumentLineXpo : IXpoTrackedLine
    {
        private Item _item;
        private string _description, _descriptionClear;
        private decimal _vatRate, _sellPriceTTC, _marginPercent;
        public Item Item { get => _item; set => SetPropertyValue(nameof(Item), ref _item, value); }
        [Size(SizeAttribute.Unlimited)] public string Description { get => _description; set => SetPropertyValue(nameof(Description), ref _description, value); }
        [Size(SizeAttribute.Unlimited)] public string DescriptionClear { get => _descriptionClear; set => SetPropertyValue(nameof(DescriptionClear), ref _descriptionClear, value); }
        public decimal VatRate { get => _vatRate; set => SetPropertyValue(nameof(VatRate), ref _vatRate, value); }
        public decimal SellPriceTTC { get => _sellPriceTTC; set => SetPropertyValue(nameof(SellPriceTTC), ref _sellPriceTTC, value); }
        public decimal MarginPercent { get => _marginPercent; set => SetPropertyValue(nameof(MarginPercent), ref _marginPercent, value); }
        [Association("SalesLine-TrackingLines"), Aggregated] public XPCollection<SalesDocumentTrackingLineDispatchXpo> TrackingLines => GetCollection<SalesDocumentTrackingLineDispatchXpo>(nameof(TrackingLines));

        List<string> IXpoTrackedLine.TrackingNumbers
        {
            get => TrackingLines.Select(t => t.TrackingNumber).ToList();
            set
            {
                foreach (var gone in TrackingLines.Where(t => !value.Contains(t.TrackingNumber)).ToList()) gone.Delete();
                foreach (string number in value.Where(n => TrackingLines.All(t => t.TrackingNumber != n)))
                    TrackingLines.Add(new SalesDocumentTrackingLineDispatchXpo(Session) { TrackingNumber = number });
            }
        }
    }

    /// <summary>A serial number of a sales line.</summary>
    [Persistent("SalesTrackingLines")]
    public class SalesDocumentTrackingLineDispatchXpo : EntityBase
    {
        private SalesDocumentLineXpo _line;
        private string _trackingNumber;
        public SalesDocumentTrackingLineDispatchXpo(Session session) : base(session) { }
        [Association("SalesLine-TrackingLines")] public SalesDocumentLineXpo Line { get => _line; set => SetPropertyValue(nameof(Line), ref _line, value); }
        [Size(50)] public string TrackingNumber { get => _trackingNumber; set => SetPropertyValue(nameof(TrackingNumber), ref _trackingNumber, value); }
    }

    public partial class PurchaseDocument
    {
        private Partner _partner;
        private EDocumentType _type;
        private InterfaceList<PurchaseDocumentLine> _linesPoco;
        public Partner Partner { get => _partner; set => SetPropertyValue(nameof(Partner), ref _partner, value); }
        public EDocumentType Type { get => _type; set => SetPropertyValue(nameof(Type), ref _type, value); }
        [NonPersistent] public InterfaceList<PurchaseDocumentLine> LinesPoco => _linesPoco ?? (_linesPoco = new InterfaceList<PurchaseDocumentLine>());
    }

    public partial class PurchaseDocumentLineXpo
    {
        private Item _item;
        public Item Item { get => _item; set => SetPropertyValue(nameof(Item), ref _item, value); }
    }

    public partial class StockDocument
    {
        private InterfaceList<StockDocumentLine> _linesPoco;
        [NonPersistent] public InterfaceList<StockDocumentLine> LinesPoco => _linesPoco ?? (_linesPoco = new InterfaceList<StockDocumentLine>());
    }

    public partial class StockDocumentLineXpo
    {
        private Item _item;
        public Item Item { get => _item; set => SetPropertyValue(nameof(Item), ref _item, value); }
    }
}
