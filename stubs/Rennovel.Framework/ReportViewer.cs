// Stand-in for the ERP (Rennovel.Framework): the report list's "Aperçu" opens the ERP's "ReportViewer" document (Leasing.Views.cs) with an extension's report and its data of a year.
using System.IO;
using System.Text;
using System.Windows.Forms;
using DevExpress.Data.Filtering;
using DevExpress.Mvvm;
using DevExpress.XtraReports.UI;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Models.Entities;
using Rennovel.Framework.View;

namespace Rennovel.Framework.Business.Controllers.Special.Reports
{
    public partial class ReportListViewModel
    {
        /// <summary>Shows the selected report of an extension (its layout from the report repository, if any) with its data of the selected year.</summary>
        public IDocument Preview()
        {
            object data = GenerateDataSource(SelectedNode, SelectedYear);
            if (data == null) return null;
            var report = new XtraReport { Name = SelectedNode.Name };
            string layout = new PUnitOfWork().FindObject<ReportRepository>(new BinaryOperator(nameof(ReportRepository.Identifier), SelectedNode.Identifier))?.Content;
            if (!string.IsNullOrEmpty(layout)) report.LoadLayoutFromXml(new MemoryStream(Encoding.UTF8.GetBytes(layout)));
            report.DataSource = data;
            IDocument document = DocumentManagerService.CreateDocument("ReportViewer", null, report, this);
            document.Title = SelectedNode.Name;
            document.Show();
            return document;
        }
    }
}
