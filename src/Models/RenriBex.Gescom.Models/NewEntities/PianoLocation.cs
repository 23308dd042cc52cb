/*
 * Defines a piano location belonging to a customer partner, with a required code, a label of
 * unlimited length and the pianos placed there. Customer is the reference end of the
 * "Partner-PianoLocations" association, whose collection end SetupNewProperties adds to Partner as
 * PianosLocations, and PartnerOid lets the UI bind the customer by integer key. CloneCore carries
 * the label over when a location is copied.
 */
using DevExpress.Xpo;
using Rennovel.Framework.API.Entities;
using Rennovel.Framework.API.Extensions.Attributes;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Commons.Attributes;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Interfaces.Interfaces.Model;
using Rennovel.Framework.Models.Entities;

namespace Rennovel.Gescom.RenriBex.Models.NewEntities
{
    [UniqueEntityKey("07175576-2e15-4599-abf2-f21095e1c0e0")]
    [PersistentAttribute("PianoLocations")]
    [ClassDisplayName("Emplacement pianos")]
    public class PianoLocation : EntityNotes, IEntityExtension, ISupportSmartRefresh
    {
        #region Private fields
        private string _label;
        #endregion

        #region Constructor
        public PianoLocation(Session session) : base(session)
        {

        }
        #endregion

        /// <summary>
        /// Holds the name of the Customer property.
        /// </summary>
        public const string CustomerName = "Customer";

        #region Private fields
        private string code;
        private Partner customer;
        #endregion
        /// <summary>
        /// Required; ColumnVisible places it first and marks it as a lookup field.
        /// </summary>
        [Persistent("Code")]
        [Size(30)]
        [ColumnVisible(1, IsForLookupField = true)]
        [DisplayName("Code")]
        [System.ComponentModel.DataAnnotations.Required]
        public string Code
        {
            get
            {
                return code;
            }
            set
            {
                SetPropertyValue(nameof(Code), ref code, value);
            }
        }

        [Association("Partner-PianoLocations")]
        [DisplayName("Client")]
        public Partner Customer
        {
            get
            {
                return customer;
            }
            set
            {
                SetPropertyValue(nameof(Customer), ref customer, value);
            }
        }
        [NonPersistent]
        public PXPBaseObject Entity
        {
            get
            {
                return this;
            }
            set
            {
            }
        }
        /// <summary>
        /// Unlimited size, so the label is stored without a fixed length.
        /// </summary>
        [PersistentAttribute("Label")]
        [DisplayName("Libellé")]
        [ColumnVisible(2)]
        [Size(SizeAttribute.Unlimited)]
        public string Label
        {
            get
            {
                return _label;
            }
            set
            {
                SetPropertyValue(nameof(Label), ref _label, value);
            }
        }

        /// <summary>
        /// Returns -1 when no customer is set, which the Range check rejects; setting a key looks
        /// up the Partner in this location's session, and an unknown key clears Customer.
        /// </summary>
        [NonPersistent]
        [System.ComponentModel.DataAnnotations.Range(1, int.MaxValue, ErrorMessage = "Veulliez sélectionner un client !")]
        public int PartnerOid
        {
            get
            {
                if (Customer == null) { return -1; }
                return Customer.Oid;
            }
            set
            {
                Customer = Session.GetObjectByKey<Partner>(value);
            }
        }
        [Association("PianoLocation-Pianos")]
        public XPCollection<Piano> Pianos
        {
            get
            {
                return GetCollection<Piano>(nameof(Pianos));
            }
        }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        public void Clone(in PXPBaseObject instanceSource, PXPBaseObject instanceTarget)
        {


        }
        /// <summary>
        /// The member name PianosLocations differs from this class's property names, so code that
        /// looks the collection up on Partner must use that exact name.
        /// </summary>
        public void SetupNewProperties()
        {
            _ = XpoTool.Instance.CreateProperty(typeof(Partner), "PianosLocations", typeof(XPCollection<PianoLocation>), true, new Association("Partner-PianoLocations"));
        }

        /// <summary>
        /// Runs after the base copy; the cast expects newInstance to be a PianoLocation, and only
        /// Label is copied here on top of what the base does.
        /// </summary>
        protected override void CloneCore(EntityBase newInstance)
        {
            base.CloneCore(newInstance);
            PianoLocation pianoLoc = (PianoLocation)newInstance;
            pianoLoc.Label = this.Label;
        }
    }
}
