/*
 * Defines the persisted piano record, which links a piano to a client, a manufacturer, a catalog
 * item and a location, and holds its tuning visits as an aggregated collection. Each reference has
 * a matching integer key property that returns -1 when unset and resolves keys through the piano's
 * session, so views can bind to keys while the object keeps references. Selecting an item copies
 * that item's manufacturer and description into the piano, except while the object is loading or
 * saving. SetupNewProperties registers at runtime the opposite ends of these associations and the
 * links to document lines, and CloneCore copies a piano's fields to a new instance.
 */
using System;
using System.ComponentModel.DataAnnotations;
using DevExpress.Xpo;
using Rennovel.Framework.API.Entities;
using Rennovel.Framework.API.Extensions.Attributes;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Commons.Attributes;
using Rennovel.Framework.Commons.Logs;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Interfaces.Interfaces.Model;
using Rennovel.Framework.Models.Entities;
using Rennovel.Gescom.RenriBex.Models.NewEntities;

namespace Rennovel.Gescom.RenriBex.Models
{
    [Persistent("Pianos")]
    [ClassDisplayName("Pianos")]
    [UniqueEntityKey("1D7CBC4B-9894-4910-8AAC-0A91128D0ABE")]
    public class Piano : EntityNotes, IEntityExtension, ISupportSmartRefresh
    {
        /// <summary>
        /// ItemName and ManufacturerName are the property names passed to SetPropertyValue and also
        /// the prefixes of the association names below, such as "Item" + "-Pianos". Changing one of
        /// them renames the association too.
        /// </summary>
        public const string CustomerName = "Customer";
        public const string ItemName = "Item";

        public const string ManufacturerName = "Manufacturer";
        /// <summary>
        /// Name of the Piano reference property that SetupNewProperties adds at runtime to the
        /// sales, purchase, stock and contract line classes and to Item.
        /// </summary>
        public const string PIANO_PROPERTY_NAME = "Piano";
        private bool _createdAutomatically;
        private string brand;
        private string code;
        private string comment;
        private string _commentClear;
        private int constructYear;
        private Item item;
        private PianoLocation location;
        private Manufacturer manufacturer;
        private string model;
        private Partner partner;
        private string trackingNumber;

        public Piano()
        {
        }

        public Piano(Session session) : base(session)
        {
        }

        [NonPersistent]
        [DisplayName("Marque")]
        [ColumnVisible(2)]
        [Size(50)]
        public string Brand
        {
            // Computed from the manufacturer rather than stored; it gives an empty string when no
            // manufacturer is set.
            get
            {
                if (Manufacturer == null) return string.Empty;
                return Manufacturer.Name;
            }
        }

        /// <summary>
        /// The unique index plus a non-null column with an empty-string default means two pianos
        /// cannot share a code, and the empty code counts as a value like any other.
        /// </summary>
        [DisplayName("Code")]
        [Persistent("Code")]
        [Nullable(false)]
        [ColumnDefaultValue("")]
        [Size(20)]
        [Indexed(Unique = true)]
        [ColumnVisible(1, true, IsForLookupField = true)]
        [NotEditableEndUser]
        public string Code
        {
            get => code;
            set => SetPropertyValue("Code", ref code, value);
        }

        /// <summary>
        /// Holds the rich-text version; the RtfField attribute names CommentClear as its plain-text
        /// counterpart, which is the column shown in grids.
        /// </summary>
        [Persistent("Comment")]
        [DisplayName("Commentaire")]
        [Size(SizeAttribute.Unlimited)]
        [RtfField("CommentClear")]
        public string Comment
        {
            get => comment;
            set => SetPropertyValue("Comment", ref comment, value);
        }

        [Persistent("CommentClear")]
        [DisplayName("Commentaire sans RTF")]
        [Size(SizeAttribute.Unlimited)]
        [ColumnVisible(5)]
        public string CommentClear
        {
            get => _commentClear;
            set => SetPropertyValue("CommentClear", ref _commentClear, value);
        }

        [Persistent("ConstructYear")]
        [DisplayName("Année du piano")]
        public int ConstructYear
        {
            get => constructYear;
            set => SetPropertyValue("ConstructYear", ref constructYear, value);
        }

        [Persistent("Createdautomatically")]
        [DisplayName("Créé automatiquement")]
        public bool CreatedAutomatically
        {
            get => _createdAutomatically;
            set => SetPropertyValue("CreatedAutomatically", ref _createdAutomatically, value);
        }

        /// <summary>
        /// Exposes the piano itself for the extension interface; assignments are ignored, so the
        /// getter keeps returning this instance.
        /// </summary>
        [NonPersistent]
        public PXPBaseObject Entity
        {
            get => this;
            set { }
        }

        [Association(ItemName + "-Pianos")]
        [DisplayName("Article")]
        public Item Item
        {
            get => item;
            set
            {
                // The field is stored first. The copy below runs only for edits, because during
                // XPO loading or saving it would overwrite the persisted manufacturer and model
                // with the item's current values.
                SetPropertyValue(ItemName, ref item, value);
                if (IsSaving || IsLoading) return;
                if (item != null)
                {
                    // Choosing an item fills in the manufacturer and sets Model to the item's
                    // DescriptionResume, replacing any earlier model text.
                    ManufacturerOid = item.ManufacturerOid;
                    Model = item.DescriptionResume;
                }
                else
                {
                    // Clearing the item logs an error but keeps the null assignment; the
                    // manufacturer and model stay as they were.
                    LogHelper.Error("Item vaut null !", true);
                }
            }
        }

        [NonPersistent]
        public virtual int ItemOid
        {
            // Key-based view of the association for binding: -1 stands for no item, and the setter
            // resolves a key to an object through the piano's own session.
            get => Item?.Oid ?? -1;
            set => Item = Session.GetObjectByKey<Item>(value);
        }

        [Association("PianoLocation-Pianos")]
        [DisplayName("Emplacement")]
        public PianoLocation Location
        {
            get => location;
            set
            {
                SetPropertyValue(nameof(Location), ref location, value);
                // Raising a change for the key property as well keeps editors bound to LocationOid
                // in step with the reference. Manufacturer and Partner do the same for their keys.
                OnChanged(nameof(LocationOid));
            }
        }

        [NonPersistent]
        public virtual int LocationOid
        {
            get => Location?.Oid ?? -1;
            set => Location = Session.GetObjectByKey<PianoLocation>(value);
        }

        [Association(ManufacturerName + "-Pianos")]
        [DisplayName("Marque")]
        public Manufacturer Manufacturer
        {
            get => manufacturer;
            set
            {
                SetPropertyValue(ManufacturerName, ref manufacturer, value);
                OnChanged(nameof(ManufacturerOid));
            }
        }

        /// <summary>
        /// Being an int, this reads -1 rather than null when no manufacturer is set.
        /// </summary>
        [NonPersistent]
        [Required]
        public virtual int ManufacturerOid
        {
            get => Manufacturer?.Oid ?? -1;
            set => Manufacturer = Session.GetObjectByKey<Manufacturer>(value);
        }

        [Persistent("Model")]
        [DisplayName("Modèle")]
        [Size(50)]
        [ColumnVisible(3)]
        [Required]
        public string Model
        {
            get => model;
            set => SetPropertyValue("Model", ref model, value);
        }

        [Association("Partner-Pianos")]
        [DisplayName("Client")]
        public Partner Partner
        {
            get => partner;
            set
            {
                SetPropertyValue("Partner", ref partner, value);
                OnChanged("PartnerOid");
            }
        }

        /// <summary>
        /// With no partner the getter yields -1, which lies below the Range minimum of 1, so
        /// validation raises the message asking for a client.
        /// </summary>
        [NonPersistent]
        [Range(1, Int32.MaxValue, ErrorMessage = "Veulliez sélectionner un client !")]
        public int PartnerOid
        {
            get => Partner?.Oid ?? -1;
            
            set => Partner = Session.GetObjectByKey<Partner>(value);
        }
        
        [Persistent("TrackingNumber")]
        [DisplayName("Numéro de série")]
        [Size(50)]
        [ColumnVisible(4)]
        public string TrackingNumber
        {
            get => trackingNumber;
            set => SetPropertyValue("TrackingNumber", ref trackingNumber, value);
        }

        /// <summary>
        /// Aggregated, so XPO treats the tunes as parts of the piano rather than independent
        /// objects; the other end is Tune.Piano through the shared Piano-Tunes name.
        /// </summary>
        [Association("Piano-Tunes")]
        [Aggregated]
        public XPCollection<Tune> Tunes
        {
            get => GetCollection<Tune>("Tunes");
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
        //~~~~~~~~~~~~~IEntityExtension~~~~~~~~~~~~~~
        //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
        public void Clone(in PXPBaseObject instanceSource, PXPBaseObject instanceTarget)
        {
        }

        //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
        //~~~~~~~~~~~~~Surcharge des classes pour modification des associations, compléments etc...~~~~
        //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
        public void SetupNewProperties()
        {
            // Adds association properties at runtime to classes declared elsewhere. Each pair of
            // calls uses the same association name on both ends, with the fourth argument true on
            // the collection side and false on the reference side. Partner, Manufacturer and Item
            // get only their collection side here, because Piano itself declares the matching
            // reference with the same association name.
            XpoTool.Instance.CreateProperty(typeof(Partner), "Pianos", typeof(XPCollection<Piano>), true,
                new AssociationAttribute("Partner-Pianos"));

            XpoTool.Instance.CreateProperty(typeof(SalesDocumentLineXpo), PIANO_PROPERTY_NAME, typeof(Piano), false,
                new AssociationAttribute("Piano-SalesLines"));
            XpoTool.Instance.CreateProperty(typeof(Piano), "SalesLines", typeof(XPCollection<SalesDocumentLineXpo>),
                true,
                new AssociationAttribute("Piano-SalesLines"));

            XpoTool.Instance.CreateProperty(typeof(PurchaseDocumentLineXpo), PIANO_PROPERTY_NAME, typeof(Piano), false,
                new AssociationAttribute("Piano-PurchaseLines"));
            XpoTool.Instance.CreateProperty(typeof(Piano), "PurchaseLines",
                typeof(XPCollection<PurchaseDocumentLineXpo>), true,
                new AssociationAttribute("Piano-PurchaseLines"));

            XpoTool.Instance.CreateProperty(typeof(StockDocumentLineXpo), PIANO_PROPERTY_NAME, typeof(Piano), false,
                new AssociationAttribute("Piano-StockLines"));
            XpoTool.Instance.CreateProperty(typeof(Piano), "StockLines", typeof(XPCollection<StockDocumentLineXpo>),
                true,
                new AssociationAttribute("Piano-StockLines"));

            XpoTool.Instance.CreateProperty(typeof(ContractLineXpo), PIANO_PROPERTY_NAME, typeof(Piano), false,
                new AssociationAttribute("Piano-ContractLines"));
            XpoTool.Instance.CreateProperty(typeof(Piano), "ContractLines", typeof(XPCollection<ContractLineXpo>), true,
                new AssociationAttribute("Piano-ContractLines"));

            // Ropes links one piano to many items through Piano-Ropes, a separate association from
            // Item-Pianos, so Item ends up with both a Piano reference and a Pianos collection.
            XpoTool.Instance.CreateProperty(typeof(Piano), "Ropes", typeof(XPCollection<Item>), true,
                new AssociationAttribute("Piano-Ropes"));
            XpoTool.Instance.CreateProperty(typeof(Item), PIANO_PROPERTY_NAME, typeof(Piano), false,
                new AssociationAttribute("Piano-Ropes"));

            XpoTool.Instance.CreateProperty(typeof(Manufacturer), "Pianos", typeof(XPCollection<Piano>), true,
                new AssociationAttribute("Manufacturer-Pianos"));
            XpoTool.Instance.CreateProperty(typeof(Item), "Pianos", typeof(XPCollection<Piano>), true,
                new AssociationAttribute("Item-Pianos"));
        }

        protected override void CloneCore(EntityBase newInstance)
        {
            // Copies the descriptive fields plus the manufacturer, partner and location; Code,
            // Item, CommentClear and CreatedAutomatically are not set here. The references go
            // through the Oid setters, so each one is looked up again in the target's session.
            base.CloneCore(newInstance);
            var e = (Piano) newInstance;

            e.Comment = Comment;
            e.ConstructYear = ConstructYear;
            e.Model = Model;
            e.TrackingNumber = TrackingNumber;

            e.ManufacturerOid = ManufacturerOid;

            e.PartnerOid = PartnerOid;

            e.LocationOid = LocationOid;
        }
    }
}
