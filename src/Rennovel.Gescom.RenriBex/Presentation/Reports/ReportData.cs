/*
 * Holds the data for the leasing report: the contract collection goes to the base, and the year
 * the report was generated for is kept alongside it.
 */
using Rennovel.Framework.Business.AppGescom;
using Rennovel.Framework.Interfaces;
using Rennovel.Framework.Interfaces.Enums;
using Rennovel.Framework.Models.Classes.Report.ReportDataBases;

namespace Rennovel.Gescom.RenriBex.Reports
{
    public class ReportDataLeasing : ReportDataBaseExtension
    {
        public ReportDataLeasing(ICompanyParameter companyParameter, EReportsRepositoryType type, ReportXPCollection docs, IBlobsParameter blob, int selectedYear, int extensionType, string extensionGuid) : base(companyParameter, type, docs, blob, extensionType, extensionGuid)
        {
            SelectedYear = selectedYear;
        }

        private int _selectedYear;
        /// <summary>
        /// Reads and writes the base _datas field, so it is the same collection that was passed to
        /// the constructor as docs.
        /// </summary>
        public ReportXPCollection Contracts { get => _datas; set => _datas = value; }
        public int SelectedYear { get => _selectedYear; set => _selectedYear = value; }
    }
}
