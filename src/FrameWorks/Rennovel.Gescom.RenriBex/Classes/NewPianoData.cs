/*
 * Mutable holder for a new piano's item oid, model and partner oid. Each value is read and written
 * through a property over its own backing field. The parameterless constructor leaves both oids at
 * 0 and the model null.
 */
namespace Rennovel.Gescom.RenriBex.Classes
{
    internal class NewPianoData
    {
        private int _itemOid;
        private string model;
        private int partnerOid;

        public NewPianoData()
        { }

        public NewPianoData(int itemOid, string model)
        {
            _itemOid = itemOid;
            this.model = model;
        }


        /// <summary>
        /// Chains to the item-and-model constructor, then sets the partner. The partner oid comes
        /// first here, so (5, "X", 9) gives PartnerOid 5 and ItemOid 9.
        /// </summary>
        public NewPianoData(int partnerOid, string model, int itemOid) : this(itemOid, model)
        {
            this.partnerOid = partnerOid;
        }

        public int ItemOid
        {
            get
            {
                return _itemOid;
            }

            set
            {
                _itemOid = value;
            }
        }

        public string Model
        {
            get
            {
                return model;
            }

            set
            {
                model = value;
            }
        }

        public int PartnerOid
        {
            get
            {
                return partnerOid;
            }

            set
            {
                partnerOid = value;
            }
        }
    }
}
