using DevExpress.Xpo;
using DevExpress.XtraPrinting;
using Rennovel.Framework.Business.AppReport;
using Rennovel.Framework.Business.DocumentProductionLibrary;
using Rennovel.Framework.Business.Grouping;
using Rennovel.Framework.Business.MetaData;
using Rennovel.Framework.Business.ProductMaintenance;
using Rennovel.Framework.Business.Project;
using Rennovel.Framework.Business.Provisioning;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Commons.BuildSQL;
using Rennovel.Framework.Commons.FastReport;
using Rennovel.Framework.Commons.FastReport.Grouping;
using Rennovel.Framework.Commons.Images;
using Rennovel.Framework.Commons.Path;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Models.Entities;
using Rennovel.Framework.Models.Entities.EConfiguration;
using Rennovel.Framework.Models.Entities.MetaData;
using Rennovel.Framework.Models.Enumerations;
using Rennovel.Gescom.RenriBex.ViewModels.Extensions;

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
