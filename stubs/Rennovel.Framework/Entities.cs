// Stand-in for the ERP (Rennovel.Framework): the ERP entities the extension uses, with only the members it uses,
// persisted by the XPO stand-in. Partial classes: each area of the stand-in adds the members its callers use.
using System;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using Rennovel.Framework.Commons.XPO;

namespace Rennovel.Framework.Models.Entities
{
    public abstract partial class EntityBase : PXPBaseObject
    {
        protected EntityBase() { }
        protected EntityBase(Session session) : base(session) { }

        /// <summary>A new object of the same type in the same session, filled by CloneCore and the entity's extensions.</summary>
        public EntityBase Clone() => CloneTo((EntityBase)Activator.CreateInstance(GetType(), Session));

        /// <summary>Fills a new object of this type (maybe in another session) as Clone does: CloneCore, then each extension's Clone(this, it).</summary>
        internal EntityBase CloneTo(EntityBase newInstance)
        {
            CloneCore(newInstance);
            foreach (var extension in Getway.ExtensionHost.CreateExtensions(this)) extension.Clone(this, newInstance);
            return newInstance;
        }

        /// <summary>The members the ERP's classes declare (not the key, the code, the run-time ones), references in the new object's
        /// session; a class of the extension copies its own members in its override.</summary>
        protected virtual void CloneCore(EntityBase newInstance)
        {
            foreach (XPMemberInfo m in ClassInfo.PersistentProperties.Where(m => !m.IsKey && m.Name != "Code" && !(m is XPCustomMemberInfo) && m.Owner.ClassType.Assembly == typeof(EntityBase).Assembly))
                m.SetValue(newInstance, m.GetValue(this) is PXPBaseObject o && o.Session != newInstance.Session ? newInstance.Session.GetObjectByKey(o.GetType(), o.Oid) : m.GetValue(this));
        }
    }

    public abstract class EntityNotes : EntityBase
    {
        private string _notes;
        protected EntityNotes() { }
        protected EntityNotes(Session session) : base(session) { }

        [Size(SizeAttribute.Unlimited)]
        public string Notes { get => _notes; set => SetPropertyValue(nameof(Notes), ref _notes, value); }
    }

    /// <summary>An entity with a code and a name, the shape of most ERP reference tables.</summary>
    public abstract class CodeNameEntity : EntityNotes
    {
        private string _code, _name;
        protected CodeNameEntity(Session session) : base(session) { }
        [Size(50)] public string Code { get => _code; set => SetPropertyValue(nameof(Code), ref _code, value); }
        [Size(100)] public string Name { get => _name; set => SetPropertyValue(nameof(Name), ref _name, value); }
        public override string ToString() => Code;
    }

    [Persistent("ItemFamilies")]
    public partial class ItemFamily : CodeNameEntity
    {
        private bool _isSystem;
        public ItemFamily(Session session) : base(session) { }
        public bool IsSystem { get => _isSystem; set => SetPropertyValue(nameof(IsSystem), ref _isSystem, value); }
        [Association("ItemFamily-Items")] public XPCollection<Item> Items => GetCollection<Item>(nameof(Items));
    }

    [Persistent("Manufacturers")]
    public partial class Manufacturer : CodeNameEntity
    {
        public Manufacturer(Session session) : base(session) { }
    }

    [Persistent("Items")]
    public partial class Item : EntityNotes
    {
        private string _code, _description;
        private ItemFamily _family;
        private Manufacturer _manufacturer;
        public Item(Session session) : base(session) { }

        [Size(50)] public string Code { get => _code; set => SetPropertyValue(nameof(Code), ref _code, value); }
        [Size(SizeAttribute.Unlimited)] public string Description { get => _description; set => SetPropertyValue(nameof(Description), ref _description, value); }
        /// <summary>The description on one line.</summary>
        [NonPersistent] public string DescriptionResume => (Description ?? string.Empty).Split('\n')[0].Trim();

        [Association("ItemFamily-Items")]
        public ItemFamily Family { get => _family; set => SetPropertyValue(nameof(Family), ref _family, value); }
        [NonPersistent] public int FamilyOid { get => Family?.Oid ?? -1; set => Family = Session.GetObjectByKey<ItemFamily>(value); }

        public Manufacturer Manufacturer { get => _manufacturer; set => SetPropertyValue(nameof(Manufacturer), ref _manufacturer, value); }
        [NonPersistent] public int ManufacturerOid { get => Manufacturer?.Oid ?? -1; set => Manufacturer = Session.GetObjectByKey<Manufacturer>(value); }
        public override string ToString() => Code;
    }

    [Persistent("Partners")]
    public partial class Partner : CodeNameEntity
    {
        public Partner(Session session) : base(session) { }
    }

    [Persistent("Banks")]
    public partial class Bank : CodeNameEntity
    {
        public Bank(Session session) : base(session) { }
        [NonPersistent] public Partner LeasingPartner { get => Business.XPO.XpoTool.Instance.GetMemberValue(this, nameof(LeasingPartner)) as Partner; set => Business.XPO.XpoTool.Instance.SetMemberValue(this, nameof(LeasingPartner), value); }
    }

    [Persistent("Contracts")]
    public partial class Contract : EntityNotes, Rennovel.Framework.Interfaces.Interfaces.Model.ISupportSmartRefresh
    {
        private string _code;
        public Contract(Session session) : base(session) { }
        [Size(30)] public string Code { get => _code; set => SetPropertyValue(nameof(Code), ref _code, value); }
        [Association("Contract-Lines"), Aggregated] public XPCollection<ContractLineXpo> Lines => GetCollection<ContractLineXpo>(nameof(Lines));

        // The extension's run-time members that the ERP names too: one member, the run-time one.
        [NonPersistent] public bool IsInActiveLeasing { get => (bool?)Business.XPO.XpoTool.Instance.GetMemberValue(this, nameof(IsInActiveLeasing)) ?? false; set => Business.XPO.XpoTool.Instance.SetMemberValue(this, nameof(IsInActiveLeasing), value); }
        [NonPersistent] public object LeasingLine { get => Business.XPO.XpoTool.Instance.GetMemberValue(this, nameof(LeasingLine)); set => Business.XPO.XpoTool.Instance.SetMemberValue(this, nameof(LeasingLine), value); }
        [NonPersistent] public ContractLineXpo MainLine { get => Business.XPO.XpoTool.Instance.GetMemberValue(this, nameof(MainLine)) as ContractLineXpo; set => Business.XPO.XpoTool.Instance.SetMemberValue(this, nameof(MainLine), value); }
    }

    [Persistent("ContractLines")]
    public partial class ContractLineXpo : EntityBase
    {
        private Contract _contract;
        private Item _item;
        public ContractLineXpo(Session session) : base(session) { }
        [Association("Contract-Lines")] public Contract Contract { get => _contract; set => SetPropertyValue(nameof(Contract), ref _contract, value); }
        public Item Item { get => _item; set => SetPropertyValue(nameof(Item), ref _item, value); }
        /// <summary>The description, as the screens' line pickers (a contract's main line) show it.</summary>
        public override string ToString() => DescriptionClear;
    }

    [Persistent("SalesDocuments")]
    public partial class SalesDocument : EntityNotes
    {
        private string _code;
        public SalesDocument(Session session) : base(session) { }
        [Size(30)] public string Code { get => _code; set => SetPropertyValue(nameof(Code), ref _code, value); }
        public override string ToString() => Code;
        [Association("SalesDocument-Lines"), Aggregated] public XPCollection<SalesDocumentLineXpo> Lines => GetCollection<SalesDocumentLineXpo>(nameof(Lines));
        [NonPersistent] public object LeasingLine { get => Business.XPO.XpoTool.Instance.GetMemberValue(this, nameof(LeasingLine)); set => Business.XPO.XpoTool.Instance.SetMemberValue(this, nameof(LeasingLine), value); }
    }

    [Persistent("SalesDocumentLines")]
    public partial class SalesDocumentLineXpo : DocumentLineXpo
    {
        private SalesDocument _document;
        public SalesDocumentLineXpo(Session session) : base(session) { }
        [Association("SalesDocument-Lines")] public SalesDocument Document { get => _document; set => SetPropertyValue(nameof(Document), ref _document, value); }
    }

    [Persistent("PurchaseDocuments")]
    public partial class PurchaseDocument : EntityNotes
    {
        private string _code;
        public PurchaseDocument(Session session) : base(session) { }
        [Size(30)] public string Code { get => _code; set => SetPropertyValue(nameof(Code), ref _code, value); }
        public override string ToString() => Code;
        [Association("PurchaseDocument-Lines"), Aggregated] public XPCollection<PurchaseDocumentLineXpo> Lines => GetCollection<PurchaseDocumentLineXpo>(nameof(Lines));
    }

    [Persistent("PurchaseDocumentLines")]
    public partial class PurchaseDocumentLineXpo : DocumentLineXpo
    {
        private PurchaseDocument _document;
        public PurchaseDocumentLineXpo(Session session) : base(session) { }
        [Association("PurchaseDocument-Lines")] public PurchaseDocument Document { get => _document; set => SetPropertyValue(nameof(Document), ref _document, value); }
    }

    [Persistent("StockDocuments")]
    public partial class StockDocument : EntityNotes
    {
        private string _code;
        public StockDocument(Session session) : base(session) { }
        [Size(30)] public string Code { get => _code; set => SetPropertyValue(nameof(Code), ref _code, value); }
        [Association("StockDocument-Lines"), Aggregated] public XPCollection<StockDocumentLineXpo> Lines => GetCollection<StockDocumentLineXpo>(nameof(Lines));
    }

    [Persistent("StockDocumentLines")]
    public partial class StockDocumentLineXpo : DocumentLineXpo
    {
        private StockDocument _document;
        public StockDocumentLineXpo(Session session) : base(session) { }
        [Association("StockDocument-Lines")] public StockDocument Document { get => _document; set => SetPropertyValue(nameof(Document), ref _document, value); }
    }

    [Persistent("ReportRepositories")]
    public partial class ReportRepository : EntityNotes
    {
        private string _identifier, _name;
        public ReportRepository(Session session) : base(session) { }
        [Size(20)] public string Identifier { get => _identifier; set => SetPropertyValue(nameof(Identifier), ref _identifier, value); }
        [Size(100)] public string Name { get => _name; set => SetPropertyValue(nameof(Name), ref _name, value); }
    }

    /// <summary>The company's parameters; the extensions' company parameters are kept by name in ExtensionValues.</summary>
    [Persistent("CompanyParameters")]
    public partial class CompanyParameter : EntityBase
    {
        private string _extensionValues;
        public CompanyParameter(Session session) : base(session) { }
        [Size(SizeAttribute.Unlimited)] public string ExtensionValues { get => _extensionValues; set => SetPropertyValue(nameof(ExtensionValues), ref _extensionValues, value); }
    }
}
