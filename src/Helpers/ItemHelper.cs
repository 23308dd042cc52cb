/*
 * Recognises second-hand item codes. A code qualifies when it has at least four characters, starts
 * with "OL" or "OC" and ends in three characters that parse as an integer. For example, "OCP12001"
 * gives true, while "OC12" gives false because "C12" does not parse.
 */
using System.Data.SqlTypes;
using Rennovel.Framework.Models.Entities;

namespace Rennovel.Gescom.RenriBex.Helpers
{
    internal static class ItemHelper
    {
        public static bool IsOccasion(this Item item)
        {
            if (item == null
           || item.Code.Length < 4)
            {
                return false;
            }

            var suffixSuccess = int.TryParse(item.Code.Substring(item.Code.Length - 3), out var n);
            if ((item.Code.StartsWith("OL") || item.Code.StartsWith("OC"))
               && suffixSuccess)
            {
                return true;
            }

            return false;
        }
    }
}
