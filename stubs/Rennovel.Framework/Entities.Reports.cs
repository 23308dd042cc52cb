// Stand-in for the ERP (Rennovel.Framework): the entity members the extension's accounting report reads (issue 9):
// a contract's invoices, tracking (serial number) lines, the report repository's layout.
// Members that the leasing stand-in (Entities.Leasing.cs) declares too are declared identically.
using System.Linq;
using DevExpress.Xpo;
using Rennovel.Framework.Interfaces;
using Rennovel.Framework.Interfaces.Enums;
using Rennovel.Framework.Models.Classes.Documents.Interface;

namespace Rennovel.Framework.Interfaces.Enums
{
    public enum EReportsRepositoryType { Invalid = 0, SalesDocument = 1, Leasing = 20 }
}

namespace Rennovel.Framework.Models.Classes.Documents.Interface
{
    /// <summary>A document line as its tracking lines see it.</summary>
    public interface ILineBase { Models.Entities.Item Item { get; } string TrackingNumber { get; } }
    /// <summary>One serial number of a line.</summary>
    public interface ITrackingLineDispatch { string TrackingNumber { get; } ILineBase Line { get; } }
}

namespace Rennovel.Framework.Models.Entities
{
    public partial class Contract
    {
        private SalesDocument _lastInvoice;
        /// <summary>The last invoice made from the contract.</summary>
        public SalesDocument LastInvoice { get => _lastInvoice; set => SetPropertyValue(nameof(LastInvoice), ref _lastInvoice, value); }
        /// <summary>The sales documents made from the contract.</summary>
        [Association("Contract-Documents")] public XPCollection<SalesDocument> Documents => GetCollection<SalesDocument>(nameof(Documents));
    }

    public partial class ContractLineXpo : ILineBase
    {
        [Association("ContractLine-TrackingLines"), Aggregated] public XPCollection<ContractTrackingLineDispatchXpo> TrackingLines => GetCollection<ContractTrackingLineDispatchXpo>(nameof(TrackingLines));
        /// <summary>The serial numbers of the line, joined.</summary>
        [NonPersistent] public string TrackingNumber => string.Join(", ", TrackingLines.Select(x => x.TrackingNumber));
    }

    [Persistent("ContractTrackingLines")]
    public class ContractTrackingLineDispatchXpo : EntityBase, ITrackingLineDispatch
    {
        private ContractLineXpo _line;
        private string _trackingNumber;
        public ContractTrackingLineDispatchXpo(Session session) : base(session) { }
        [Association("ContractLine-TrackingLines")] public ContractLineXpo Line { get => _line; set => SetPropertyValue(nameof(Line), ref _line, value); }
        [Size(50)] public string TrackingNumber { get => _trackingNumber; set => SetPropertyValue(nameof(TrackingNumber), ref _trackingNumber, value); }
        ILineBase ITrackingLineDispatch.Line => Line;
    }

    public partial class SalesDocument
    {
        private Contract _contract;
        /// <summary>The contract the document was made from.</summary>
        [Association("Contract-Documents")] public Contract Contract { get => _contract; set => SetPropertyValue(nameof(Contract), ref _contract, value); }
    }

    public partial class PurchaseDocumentLineXpo : ILineBase
    {
        private Item _item;
        public Item Item { get => _item; set => SetPropertyValue(nameof(Item), ref _item, value); }
        [Association("PurchaseLine-TrackingLines"), Aggregated] public XPCollection<PurchaseDocumentTrackingLineDispatchXpo> TrackingLines => GetCollection<PurchaseDocumentTrackingLineDispatchXpo>(nameof(TrackingLines));
        [NonPersistent] public string TrackingNumber => string.Join(", ", TrackingLines.Select(x => x.TrackingNumber));
    }

    [Persistent("PurchaseTrackingLines")]
    public class PurchaseDocumentTrackingLineDispatchXpo : EntityBase, ITrackingLineDispatch
    {
        private PurchaseDocumentLineXpo _line;
        private string _trackingNumber;
        public PurchaseDocumentTrackingLineDispatchXpo(Session session) : base(session) { }
        [Association("PurchaseLine-TrackingLines")] public PurchaseDocumentLineXpo Line { get => _line; set => SetPropertyValue(nameof(Line), ref _line, value); }
        [Size(50)] public string TrackingNumber { get => _trackingNumber; set => SetPropertyValue(nameof(TrackingNumber), ref _trackingNumber, value); }
        ILineBase ITrackingLineDispatch.Line => Line;
    }

    public partial class ReportRepository
    {
        private EReportsRepositoryType _type;
        private string _content;
        public EReportsRepositoryType Type { get => _type; set => SetPropertyValue(nameof(Type), ref _type, value); }
        /// <summary>The layout (XML), empty for the standard layout.</summary>
        [Size(SizeAttribute.Unlimited)] public string Content { get => _content; set => SetPropertyValue(nameof(Content), ref _content, value); }
    }

    public partial class CompanyParameter : ICompanyParameter { }
}
