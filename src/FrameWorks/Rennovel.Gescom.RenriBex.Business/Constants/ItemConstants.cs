/*
 * Holds two internal two-letter prefix strings, a plain one and a leasing one.
 */
namespace Rennovel.Gescom.RenriBex.Constants
{
    static class ItemConstants
    {
        internal const string OCCAS_LEASING_PREFIX = "OL";
        internal const string OCCAS_PREFIX = "OC";

    }
}
