/*
 * Stores one binary attachment of a leasing: its bytes, a display name, a technical name and a
 * blob type, each written through SetPropertyValue so the XPO session tracks the change. The
 * Leasing reference is the single-object end of the "Leasing-Blobs" association whose collection
 * end is Leasing.Blobs; because that collection is marked Aggregated, blobs are saved and deleted
 * together with their leasing.
 */
using DevExpress.Xpo;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Interfaces.Attributes;
using Rennovel.Framework.Interfaces.Enums;
using Rennovel.Framework.Interfaces.Interfaces.Model;
using Rennovel.Framework.Models.Entities;

namespace Rennovel.Gescom.RenriBex.Models.NewEntities
{
    [PersistentAttribute("LeasingBlob")]
    [NonCustomizableEntity, NoAudit]
    public class LeasingBlob : EntityNotes, IBlobEntity
    {
        #region Fields...
        private byte[] _content;
        private Leasing _leasing;
        private string _name;
        private PurchaseDocument _purchaseDocument;
        private string _technicalName;
        private EBlobType _type;
        #endregion

        #region Constructor
        public LeasingBlob(Session session) : base(session)
        {

        }
        #endregion
        /// <summary>
        /// The property is named BlobType but is stored in the column "Type", so database queries
        /// must use that column name.
        /// </summary>
        [PersistentAttribute("Type")]
        public EBlobType BlobType
        {
            get
            {
                return _type;
            }
            set
            {
                SetPropertyValue(nameof(BlobType), ref _type, value);
            }
        }
        #region Public Properties
        [PersistentAttribute("Content")]
        public byte[] Content
        {
            get
            {
                return _content;
            }
            set
            {
                SetPropertyValue(nameof(Content), ref _content, value);
            }
        }
        /// <summary>
        /// Both ends share the association name, so setting this reference places the blob in that
        /// leasing's Blobs collection.
        /// </summary>
        [Association("Leasing-Blobs")]
        public Leasing Leasing
        {
            get { return _leasing; }
            set { SetPropertyValue(nameof(Leasing), ref _leasing, value); }
        }
        /// <summary>
        /// Stored with a 100-character column size, as is TechnicalName.
        /// </summary>
        [PersistentAttribute("Name")]
        [Size(100)]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                SetPropertyValue(nameof(Name), ref _name, value);
            }
        }
        [PersistentAttribute("TechnicalName")]
        [Size(100)]
        public string TechnicalName
        {
            get
            {
                return _technicalName;
            }
            set
            {
                SetPropertyValue(nameof(TechnicalName), ref _technicalName, value);
            }
        }

        #endregion
        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }
    }
}
