/*
 * Links one contract to a leasing as a line of that leasing, and lets sales invoices point back to
 * the line. The Leasing reference is the child end of the aggregated "Leasing-Lines" collection on
 * Leasing, while SetupNewProperties adds a LeasingLine member to SalesDocument so that the
 * SalesInvoices collection has its matching reference end. ContractOid exposes the contract as an
 * integer key for binding, translating to and from the Contract reference through the session.
 */
using DevExpress.Xpo;
using Rennovel.Framework.API.Entities;
using Rennovel.Framework.API.Extensions.Attributes;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Commons.Attributes;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Interfaces.Interfaces.Model;
using Rennovel.Framework.Models.Entities;
using Rennovel.Gescom.RenriBex.Interfaces;

namespace Rennovel.Gescom.RenriBex.Models.NewEntities
{
    [UniqueEntityKey("87E86517-82A1-4439-97AB-59472D0A4850")]
    [PersistentAttribute("LeasingsLines")]
    public class LeasingLineXpo : EntityBase, ILeasingLine, IEntityExtension, ISupportSmartRefresh
    {
        #region Private Fields
        private Contract _contract;
        private Leasing _leasing;
        #endregion

        /// <summary>
        /// Member name given to the reference that SetupNewProperties creates on SalesDocument.
        /// </summary>
        public const string LEASING_LINE_INVOICE_NAME = "LeasingLine";

        #region Ctor

        public LeasingLineXpo(Session session) : base(session)
        {
        }

        #endregion

        #region Public Properties
        [PersistentAttribute("Contract"), DisplayName("Contrat")]
        public Contract Contract
		{
			get	{ return _contract; }
			set	{ SetPropertyValue(nameof(Contract), ref _contract, value); }
		}
        /// <summary>
        /// Returns -1 when no contract is set; the setter resolves the key through the line's own
        /// session, so a key with no matching contract, such as -1, leaves Contract null.
        /// </summary>
        [NonPersistent]
        [MandatoryColumnTemplate]
        [DisplayName("Contrat")]
        [ColumnVisible(1)]
        public virtual int ContractOid
        {
            get
            {
                if (Contract == null) { return -1; }
                return Contract.Oid;
            }
            set
            {
                Contract = Session.GetObjectByKey<Contract>(value);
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
        [Association("Leasing-Lines"), PersistentAttribute("Leasing")]
		public Leasing Leasing
		{
			get	{ return _leasing; }
			set	{ SetPropertyValue(nameof(Leasing), ref _leasing, value); }
		}
		/// <summary>
		/// This collection and the SalesDocument member added in SetupNewProperties both name
		/// "LeasingLineXpo-SalesInvoices", and XPO pairs them only while the names match.
		/// </summary>
		[Association("LeasingLineXpo-SalesInvoices")]
		public XPCollection<SalesDocument> SalesInvoices
		{
			get
			{
				return GetCollection<SalesDocument>("SalesInvoices");
			}
		}

        #endregion
        public void SetupNewProperties()
        {
            _ = XpoTool.Instance.CreateProperty(typeof(SalesDocument), LEASING_LINE_INVOICE_NAME, typeof(LeasingLineXpo), false, new Association("LeasingLineXpo-SalesInvoices"));
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        protected override void CloneCore(EntityBase newInstance)
        {
            base.CloneCore(newInstance);

        }

        public void Clone(in PXPBaseObject instanceSource, PXPBaseObject instanceTarget)
        {

        }
    }
}
