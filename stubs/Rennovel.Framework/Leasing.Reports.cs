// Stand-in for the ERP (Rennovel.Framework): what the leasing report reaches of the ERP's reports: the documents a report
// prints (ReportXPCollection, as in the reports area), the data of a sales document report, the ERP's parameters and its
// exception service (AppGescom.Parameters / ExceptionService).
using System;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using Rennovel.Framework.Business.AppGescom;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Interfaces.Enums;
using Rennovel.Framework.Models.Entities;


namespace Rennovel.Framework.Business
{
    /// <summary>Shows an error to the user and logs it.</summary>
    public interface IExceptionService { void ShowAndLog(string message, Exception exception); }

    public class ExceptionService : IExceptionService
    {
        public void ShowAndLog(string message, Exception exception) => FrameworkServices.ValidationService?.ShowAndLog(message);
    }
}

namespace Rennovel.Framework.Models.Entities
{
    public static partial class AppGescom
    {
        public static Business.IExceptionService ExceptionService { get; set; } = new Business.ExceptionService();
    }
}

namespace Rennovel.Framework.Models.Classes.Report
{
    /// <summary>What a sales document report is bound to: the company, the documents, the files.</summary>
    public class ReportDataSalesDocument
    {
        public ReportDataSalesDocument(CompanyParameter companyParameter, EReportsRepositoryType type, ReportXPCollection docs, object blobs)
        {
            CompanyParameter = companyParameter;
            Type = type;
            Documents = docs;
            Blobs = blobs;
        }
        public CompanyParameter CompanyParameter { get; }
        public EReportsRepositoryType Type { get; }
        public ReportXPCollection Documents { get; }
        public object Blobs { get; }
    }
}
