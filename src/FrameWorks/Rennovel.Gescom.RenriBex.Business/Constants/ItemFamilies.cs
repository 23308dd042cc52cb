/*
 * Code and display-name string pairs for each item family: accessories, benches and chairs,
 * leases, occasions, acoustic and digital pianos, and "Cordes".
 */
namespace Rennovel.Gescom.RenriBex.Constants
{
    internal class ItemFamilies
    {
        public const string ACCESSORY_CODE = "Acces";
        public const string ACCESSORY_NAME = "Accessoires";
        public const string CHAIR_CODE = "BanChai";
        public const string CHAIR_NAME = "Banquettes & Chaises";
        /// <summary>
        /// For the lease and rope families, the code string is the same as the display name.
        /// </summary>
        public const string LEASE_CODE = "Locations";
        public const string LEASE_NAME = "Locations";
        public const string OCCASION_CODE = "Occ";
        public const string OCCASION_NAME = "Occasions";
        public const string PIANO_ACOUSTIC_CODE = "PiaAcou";
        public const string PIANO_ACOUSTIC_NAME = "Pianos acoustiques";
        public const string PIANO_NUM_CODE = "PiaNum";
        public const string PIANO_NUM_NAME = "Pianos numériques";
        public const string ROPE_CODE = "Cordes";
        public const string ROPE_NAME = "Cordes";
    }
}
