using DevExpress.Xpo;
using DevExpress.XtraPrinting;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Models.Entities;

namespace Rennovel.Gescom.RenriBex.ViewModels.Helpers
{
    /// <summary>
    /// Contient des methodes internes utilisees par la classe ElvirexDocumentViewModel
    /// </summary>
    internal class ElvirexDocumentViewModelHelper
    {
        /// <summary>
        /// Retourne true si le code famille correspond a une famille de pianos
        /// </summary>
        /// <param name="familyCode">Code famille</param>
        /// <returns>true si le code famille appartient a la famille des pianos</returns>
        public static bool IsPianoFamily(string familyCode)
        {
            return (familyCode == "Locations" || familyCode == "Occ" || familyCode == "PiaAcou" || familyCode == "PiaNum");
        }
    }
}
