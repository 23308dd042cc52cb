// Stand-in for the ERP (Rennovel.Framework): contracts, sales and stock documents with their lines, tracking lines
// (serial numbers), items' tracking type and duplication, investments; the POCO lines the ERP's screens edit
// (LinesPoco) and the line interfaces, written from the contract, transfer and voucher hooks of the extension.
using System;
using System.Collections.Generic;
using System.Linq;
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

namespace Rennovel.Framework.Interfaces.Enums
{
    public enum EDocumentType { None, DeliverySlip, Invoice, Voucher }
    /// <summary>How an item's units are followed: not at all, one serial number per unit, or at the weighted average cost.</summary>
    public enum EItemTrackingType { None, Individual, Pump }
    public enum EInvestmentStatus { Draft, Validated }
}

namespace Rennovel.Framework.Interfaces
{
    public interface IDocumentBase { EDocumentType Type { get; } }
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
    public interface ILineBase
    {
        int Oid { get; }
        Models.Entities.Item Item { get; }
        int ItemOid { get; set; }
        /// <summary>The serial numbers of the line, joined.</summary>
        string TrackingNumber { get; }
    }
    public interface ILine : ILineBase { InterfaceList<ITrackingLineDispatch> TrackingLinesPoco { get; } }
}

namespace Rennovel.Framework.Models.Classes.Documents.Interface
{
    public interface ITrackingLineDispatch { string TrackingNumber { get; set; } }
    public interface IContractLine : ILine { }
}

namespace Rennovel.Framework.Models.Classes
{
    using Rennovel.Framework.Models.Entities;

    public class TrackingLineDispatch : ITrackingLineDispatch
    {
        public string TrackingNumber { get; set; }
    }

    /// <summary>A document line as the ERP's screens edit it; the run-time members are properties of a subclass made at run time.</summary>
    public abstract class DocumentLinePoco : BasePocoObject
    {
        private Item _item;
        public int Oid { get; set; } = -1;
        /// <summary>The document (an XPO entity) the line belongs to.</summary>
        public PXPBaseObject Owner { get; set; }
        /// <summary>The XPO line this line was read from or written to.</summary>
        public object Xpo { get; set; }
        public Item Item { get => _item; set => _item = value; }
        public int ItemOid { get => Item?.Oid ?? -1; set => Item = value > 0 ? Owner.Session.GetObjectByKey<Item>(value) : null; }
        public string DescriptionClear { get; set; }
        public InterfaceList<ITrackingLineDispatch> TrackingLinesPoco { get; } = new InterfaceList<ITrackingLineDispatch>();
        public string TrackingNumber => string.Join(", ", TrackingLinesPoco.Select(t => t.TrackingNumber));
    }

    public partial class SalesDocumentLine : DocumentLinePoco, ILine
    {
        public SalesDocument Document { get => (SalesDocument)Owner; set => Owner = value; }
    }

    public partial class ContractLine : DocumentLinePoco, IContractLine
    {
        public Contract Document { get => (Contract)Owner; set => Owner = value; }
    }
}

namespace Rennovel.Framework.Models.Classes.Documents
{
    using Rennovel.Framework.Models.Entities;

    public partial class StockDocumentLine : DocumentLinePoco, ILineStock
    {
        public StockDocument Document { get => (StockDocument)Owner; set => Owner = value; }
    }
}

namespace Rennovel.Framework.Models.Entities
{
    /// <summary>An XPO document line: what the ERP copies to and from its POCO line.</summary>
    public interface IDocumentLineXpo
    {
        int Oid { get; }
        Item Item { get; set; }
        string DescriptionClear { get; set; }
        XPCollection<TrackingLineXpo> TrackingLines { get; }
        PXPBaseObject Owner { get; set; }
    }

    public partial class Item
    {
        private EItemTrackingType _trackingType;
        public EItemTrackingType TrackingType { get => _trackingType; set => SetPropertyValue(nameof(TrackingType), ref _trackingType, value); }

        /// <summary>A new item in that session with this item's stored values (declared and run-time members).</summary>
        public object Duplicate(Session session)
        {
            var copy = new Item(session);
            foreach (XPMemberInfo m in ClassInfo.PersistentProperties.Where(m => !m.IsKey))
            {
                m.SetValue(copy, m.GetValue(this));
            }
            return copy;
        }
    }

    /// <summary>A serial or batch number of a line.</summary>
    [Persistent("TrackingLines")]
    public class TrackingLineXpo : EntityBase
    {
        private string _trackingNumber;
        private ContractLineXpo _contractLine;
        private SalesDocumentLineXpo _salesLine;
        private StockDocumentLineXpo _stockLine;
        public TrackingLineXpo(Session session) : base(session) { }
        [Size(50)] public string TrackingNumber { get => _trackingNumber; set => SetPropertyValue(nameof(TrackingNumber), ref _trackingNumber, value); }
        [Association("ContractLine-TrackingLines")] public ContractLineXpo ContractLine { get => _contractLine; set => SetPropertyValue(nameof(ContractLine), ref _contractLine, value); }
        [Association("SalesLine-TrackingLines")] public SalesDocumentLineXpo SalesLine { get => _salesLine; set => SetPropertyValue(nameof(SalesLine), ref _salesLine, value); }
        [Association("StockLine-TrackingLines")] public StockDocumentLineXpo StockLine { get => _stockLine; set => SetPropertyValue(nameof(StockLine), ref _stockLine, value); }
    }

    public partial class Contract
    {
        private InterfaceList<IContractLine> _linesPoco;
        /// <summary>The lines as the contract screen edits them.</summary>
        [NonPersistent] public InterfaceList<IContractLine> LinesPoco => _linesPoco ?? (_linesPoco = LinesPocoHelper.Load<IContractLine, ContractLineXpo>(this, Lines));
        public void SaveLinesPoco() { if (_linesPoco != null) LinesPocoHelper.Save(this, _linesPoco, Lines, () => new ContractLineXpo(Session)); }
    }

    public partial class ContractLineXpo : IDocumentLineXpo
    {
        private string _descriptionClear;
        /// <summary>The contract of the line (the ERP's name for a line's owner).</summary>
        [NonPersistent] public Contract Document { get => Contract; set => Contract = value; }
        [Size(SizeAttribute.Unlimited)] public string DescriptionClear { get => _descriptionClear; set => SetPropertyValue(nameof(DescriptionClear), ref _descriptionClear, value); }
        [Association("ContractLine-TrackingLines"), Aggregated] public XPCollection<TrackingLineXpo> TrackingLines => GetCollection<TrackingLineXpo>(nameof(TrackingLines));
        [NonPersistent] public List<ITrackingLineDispatch> TrackingLinesPoco => TrackingLines.Select(t => (ITrackingLineDispatch)new TrackingLineDispatch { TrackingNumber = t.TrackingNumber }).ToList();
        [NonPersistent] public string TrackingNumber => string.Join(", ", TrackingLines.Select(t => t.TrackingNumber));
        PXPBaseObject IDocumentLineXpo.Owner { get => Contract; set => Contract = (Contract)value; }
    }

    public partial class SalesDocument : IDocument
    {
        private EDocumentType _type;
        private Contract _contract;
        private InterfaceList<ILine> _linesPoco;
        public EDocumentType Type { get => _type; set => SetPropertyValue(nameof(Type), ref _type, value); }
        public Contract Contract { get => _contract; set => SetPropertyValue(nameof(Contract), ref _contract, value); }
        [NonPersistent] public InterfaceList<ILine> LinesPoco => _linesPoco ?? (_linesPoco = LinesPocoHelper.Load<ILine, SalesDocumentLineXpo>(this, Lines));
        public void SaveLinesPoco() { if (_linesPoco != null) LinesPocoHelper.Save(this, _linesPoco, Lines, () => new SalesDocumentLineXpo(Session)); }
    }

    public partial class SalesDocumentLineXpo : IDocumentLineXpo
    {
        private Item _item;
        private string _descriptionClear;
        public Item Item { get => _item; set => SetPropertyValue(nameof(Item), ref _item, value); }
        [Size(SizeAttribute.Unlimited)] public string DescriptionClear { get => _descriptionClear; set => SetPropertyValue(nameof(DescriptionClear), ref _descriptionClear, value); }
        [Association("SalesLine-TrackingLines"), Aggregated] public XPCollection<TrackingLineXpo> TrackingLines => GetCollection<TrackingLineXpo>(nameof(TrackingLines));
        PXPBaseObject IDocumentLineXpo.Owner { get => Document; set => Document = (SalesDocument)value; }
    }

    public partial class StockDocument : IDocumentBase
    {
        private EDocumentType _type;
        private Contract _contract;
        private InterfaceList<ILineStock> _linesPoco;
        public EDocumentType Type { get => _type; set => SetPropertyValue(nameof(Type), ref _type, value); }
        public Contract Contract { get => _contract; set => SetPropertyValue(nameof(Contract), ref _contract, value); }
        [NonPersistent] public InterfaceList<ILineStock> LinesPoco => _linesPoco ?? (_linesPoco = LinesPocoHelper.Load<ILineStock, StockDocumentLineXpo>(this, Lines));
        public void SaveLinesPoco() { if (_linesPoco != null) LinesPocoHelper.Save(this, _linesPoco, Lines, () => new StockDocumentLineXpo(Session)); }
    }

    public partial class StockDocumentLineXpo : IDocumentLineXpo
    {
        private Item _item;
        private string _descriptionClear;
        public Item Item { get => _item; set => SetPropertyValue(nameof(Item), ref _item, value); }
        [Size(SizeAttribute.Unlimited)] public string DescriptionClear { get => _descriptionClear; set => SetPropertyValue(nameof(DescriptionClear), ref _descriptionClear, value); }
        [Association("StockLine-TrackingLines"), Aggregated] public XPCollection<TrackingLineXpo> TrackingLines => GetCollection<TrackingLineXpo>(nameof(TrackingLines));
        PXPBaseObject IDocumentLineXpo.Owner { get => Document; set => Document = (StockDocument)value; }
    }

    /// <summary>An investment (fixed asset) over items identified by serial number.</summary>
    [Persistent("Investments")]
    public class Investment : EntityNotes
    {
        private EInvestmentStatus _status;
        public Investment(Session session) : base(session) { }
        public EInvestmentStatus Status { get => _status; set => SetPropertyValue(nameof(Status), ref _status, value); }
        [Association("Investment-Lines"), Aggregated] public XPCollection<InvestmentLineXpo> Lines => GetCollection<InvestmentLineXpo>(nameof(Lines));
    }

    [Persistent("InvestmentLines")]
    public class InvestmentLineXpo : EntityBase
    {
        private Investment _investment;
        private Item _item;
        private string _trackingNumber;
        public InvestmentLineXpo(Session session) : base(session) { }
        [Association("Investment-Lines")] public Investment Investment { get => _investment; set => SetPropertyValue(nameof(Investment), ref _investment, value); }
        public Item Item { get => _item; set => SetPropertyValue(nameof(Item), ref _item, value); }
        [NonPersistent] public int ItemOid { get => Item?.Oid ?? -1; set => Item = Session.GetObjectByKey<Item>(value); }
        [Size(50)] public string TrackingNumber { get => _trackingNumber; set => SetPropertyValue(nameof(TrackingNumber), ref _trackingNumber, value); }
    }

    /// <summary>Copies the lines of a document between its XPO lines and the POCO lines its screen edits.</summary>
    public static class LinesPocoHelper
    {
        public static InterfaceList<TLine> Load<TLine, TXpo>(PXPBaseObject owner, XPCollection<TXpo> lines) where TXpo : PXPBaseObject, IDocumentLineXpo
        {
            var list = new InterfaceList<TLine>();
            foreach (TXpo line in lines.OrderBy(l => l.Oid)) list.Add((TLine)DynamicPropertyModelHelper.CreationRuntimeProperty<TXpo>(owner, line));
            return list;
        }

        /// <summary>Writes each POCO line to its XPO line (a new one for a new line); XPO lines without a POCO line are deleted.</summary>
        public static void Save<TLine, TXpo>(PXPBaseObject owner, IEnumerable<TLine> pocos, XPCollection<TXpo> lines, Func<TXpo> create) where TXpo : PXPBaseObject, IDocumentLineXpo
        {
            var kept = new List<TXpo>();
            foreach (DocumentLinePoco poco in pocos.Cast<DocumentLinePoco>())
            {
                TXpo xpo = poco.Xpo as TXpo ?? create();
                poco.Xpo = xpo;
                xpo.Owner = owner;
                xpo.Item = poco.Item == null ? null : owner.Session.GetObjectByKey<Item>(poco.Item.Oid);
                xpo.DescriptionClear = poco.DescriptionClear;
                var numbers = poco.TrackingLinesPoco.Select(t => t.TrackingNumber).ToList();
                if (!xpo.TrackingLines.Select(t => t.TrackingNumber).SequenceEqual(numbers))
                {
                    foreach (TrackingLineXpo t in xpo.TrackingLines.ToList()) t.Delete();
                    foreach (string number in numbers) xpo.TrackingLines.Add(new TrackingLineXpo(owner.Session) { TrackingNumber = number });
                }
                DynamicPropertyModelHelper.CopyToXpo(poco, xpo);
                kept.Add(xpo);
            }
            foreach (TXpo old in lines.Where(l => !kept.Contains(l)).ToList()) old.Delete();
        }
    }
}
