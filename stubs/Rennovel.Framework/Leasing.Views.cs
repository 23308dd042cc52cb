// Stand-in for the ERP (Rennovel.Framework): what the leasing jobs reach in the ERP's screens: validation results, the
// sales invoice view model that writes a new invoice with its lines, and the report viewer (the report's PDF in a file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraReports.UI;
using DevExpress.XtraRichEdit;
using Rennovel.Framework.Business.Controllers.Helper;
using Rennovel.Framework.Commons.Validations;
using Rennovel.Framework.Interfaces.Enums;
using Rennovel.Framework.Models.Classes;
using Rennovel.Framework.Models.Entities;

namespace Rennovel.Framework.Commons.Validations
{
    /// <summary>One message of a check, with its level.</summary>
    public class PValidationResult
    {
        public PValidationResult(string message, ErrorType type = ErrorType.Critical) { Message = message; Type = type; }
        public string Message { get; }
        public ErrorType Type { get; }
        public override string ToString() => Message;
    }
}

namespace Rennovel.Framework.Business
{
    public static class ValidationServiceExtensions
    {
        public static void ShowAndLog(this IValidationService service, IEnumerable<PValidationResult> results, object viewModel = null)
            => service?.ShowAndLog(string.Join(Environment.NewLine, results.Select(r => r.Message)));
        public static void ShowAndLog(this IValidationService service, string message, ErrorType type) => service?.ShowAndLog(message);
    }
}

namespace Rennovel.Framework.Business.Controllers
{
    /// <summary>The ERP's sales invoice screen (a sales document screen): on save the invoice gets its type, date, code, then its lines from LinesPoco.</summary>
    public class SalesInvoiceViewModel : Singles.BaseViewModels.BaseSalesDocumentViewModel
    {
        protected SalesInvoiceViewModel(SalesDocument entity) : base(entity) { }
        public static SalesInvoiceViewModel Create(SalesDocument entity) => ViewModelSource.Create(() => new SalesInvoiceViewModel(entity));

        protected override bool SaveCore()
        {
            Entity.Type = DocumentType.SalesInvoice;
            if (Entity.Date == null) Entity.Date = DateTime.Today;
            if (string.IsNullOrEmpty(Entity.Code)) Entity.Code = "FA" + (new DevExpress.Xpo.XPCollection<SalesDocument>(UnitOfWork).Count(d => d.Type == DocumentType.SalesInvoice && d.Code != null)+ 1).ToString("000000");
            // The lines go to their XPO lines with the document (BaseDocumentViewModel.SaveCore).
            foreach (SalesDocumentLine poco in Entity.LinesPoco)
                poco.DescriptionClear = poco.DescriptionClear ?? new RichEditDocumentServer { RtfText = poco.Description }.Text.TrimEnd('\r', '\n');
            return base.SaveCore();
        }
    }
}

namespace Rennovel.Framework.View.Reports
{
    /// <summary>The ERP's report viewer ("ReportViewer"): writes the report's PDF to a file, and its data as text beside it, and says where.</summary>
    public class ReportViewerDocument : IDocument
    {
        public ReportViewerDocument(XtraReport report) { Report = report; }
        public XtraReport Report { get; }
        public string FilePath { get; private set; }
        /// <summary>The report's data as text (title, then its members), when it has data.</summary>
        public string Text { get; private set; }
        public object Id { get; set; }
        public object Title { get; set; }
        public object Content => Report;
        public bool DestroyOnClose { get; set; } = true;
        public void Show()
        {
            string folder = Path.Combine(Path.GetTempPath(), "Gescom", "Rapports");
            Directory.CreateDirectory(folder);
            string name = string.Join("-", (Title?.ToString() ?? "Rapport").Split(Path.GetInvalidFileNameChars().Concat(new[] { '/', '\\' }).ToArray()));
            FilePath = Path.Combine(folder, $"{name}-{DateTime.Now:yyyyMMdd-HHmmss-fff}.pdf");
            Report.ExportToPdf(FilePath);
            string written = FilePath;
            if (Report.DataSource != null)
            {
                Text = ReportWriter.Write(Title?.ToString() ?? Report.Name, Report.DataSource);
                File.WriteAllText(Path.ChangeExtension(FilePath, ".txt"), Text);
                written += " et " + Path.ChangeExtension(FilePath, ".txt");
            }
            Business.FrameworkServices.MessageBoxService?.ShowMessage($"Le rapport a été enregistré dans le fichier {written}", Title?.ToString() ?? "Rapport", MessageButton.OK, MessageIcon.Information);
        }
        public void Hide() { }
        public void Close(bool force = true) { }
    }
}
