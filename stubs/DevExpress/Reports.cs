// Stand-in for DevExpress reports (DevExpress.XtraReports.UI, .XtraReports.Parameters, DevExpress.XtraPrinting),
// written from what the callers use. A report is its bands and controls as plain collections; layouts are a
// renderer's: loaded and kept, not drawn. ExportToPdf writes ONE PDF joining the sources of the report's
// XRPdfContent controls in order (PDFsharp does the PDF work); without any, a one-page PDF listing the report's
// name and its data-source items.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.Parameters;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace DevExpress.XtraReports.Parameters
{
    public class Parameter
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class ParameterCollection : Collection<Parameter>
    {
        public Parameter this[string name] => this.FirstOrDefault(p => p.Name == name);
    }
}

namespace DevExpress.XtraPrinting
{
    /// <summary>Options of a PDF export; the stand-in has none to honour.</summary>
    public class PdfExportOptions { }
}

namespace DevExpress.XtraReports.UI
{
    public class XRControl
    {
        public string Name { get; set; }
        public List<XRControl> Controls { get; } = new List<XRControl>();
    }

    public class Band : XRControl { }

    public class DetailBand : Band { }

    public class XtraReportBase : Band
    {
        public List<Band> Bands { get; } = new List<Band>();
        public object DataSource { get; set; }
    }

    public class DetailReportBand : XtraReportBase { }

    /// <summary>Embeds a PDF: <see cref="Source"/> (its bytes) or <see cref="SourceUrl"/> (a file path).</summary>
    public class XRPdfContent : XRControl
    {
        public byte[] Source { get; set; }
        public string SourceUrl { get; set; }

        internal byte[] GetBytes() =>
            Source != null && Source.Length > 0 ? Source
            : !string.IsNullOrEmpty(SourceUrl) && File.Exists(SourceUrl) ? File.ReadAllBytes(SourceUrl)
            : null;
    }

    public class XtraReport : XtraReportBase
    {
        public string DisplayName { get; set; }
        public ParameterCollection Parameters { get; } = new ParameterCollection();
        /// <summary>The layout last loaded, kept as given (not interpreted).</summary>
        public byte[] LayoutData { get; private set; }
        public CultureInfo Culture { get; private set; }

        /// <summary>
        /// Only keeps the bytes, unlike DevExpress, which rebuilds the report's bands, controls and
        /// parameters from the layout; here Bands, Controls and Parameters stay as the caller built
        /// them.
        /// </summary>
        public void LoadLayout(string fileName) => LayoutData = File.ReadAllBytes(fileName);
        public void LoadLayout(Stream stream) => LayoutData = ReadAll(stream);
        public void LoadLayoutFromXml(Stream stream) => LayoutData = ReadAll(stream);
        /// <summary>
        /// Only records the culture, unlike DevExpress, which applies the report's localized texts.
        /// </summary>
        public void ApplyLocalization(CultureInfo culture) => Culture = culture;
        /// <summary>
        /// Empty in this stub; DevExpress builds the report's pages here.
        /// </summary>
        public void CreateDocument() { }

        public void ExportToPdf(string path)
        {
            using (var file = File.Create(path)) ExportToPdf(file);
        }

        public void ExportToPdf(Stream stream) => ExportToPdf(stream, null);

        /// <summary>
        /// The options are ignored in this stub, unlike DevExpress, which honours them in the
        /// exported PDF.
        /// </summary>
        public void ExportToPdf(Stream stream, PdfExportOptions options)
        {
            using (var output = new PdfDocument())
            {
                foreach (var content in PdfContents(this))
                {
                    var bytes = content.GetBytes();
                    if (bytes == null) continue;
                    using (var input = PdfReader.Open(new MemoryStream(bytes), PdfDocumentOpenMode.Import))
                        foreach (PdfPage page in input.Pages) output.AddPage(page);
                }
                if (output.PageCount == 0) DrawSummaryPage(output);
                output.Save(stream, false);
            }
        }

        private static IEnumerable<XRPdfContent> PdfContents(XRControl control)
        {
            if (control is XRPdfContent pdf) yield return pdf;
            foreach (var child in control.Controls)
                foreach (var c in PdfContents(child)) yield return c;
            if (control is XtraReportBase report)
                foreach (var band in report.Bands)
                    foreach (var c in PdfContents(band)) yield return c;
        }

        private void DrawSummaryPage(PdfDocument output)
        {
            var page = output.AddPage();
            var font = SystemFontResolver.TryFont(12);
            if (font == null) return; // no TTF on this system: the page stays blank
            var lines = new List<string> { DisplayName ?? Name ?? GetType().Name };
            if (DataSource is IEnumerable items && !(DataSource is string))
                foreach (var item in items) lines.Add(item?.ToString() ?? string.Empty);
            using (var gfx = XGraphics.FromPdfPage(page))
            {
                double y = 50;
                foreach (var line in lines)
                {
                    if (y > page.Height.Point - 40) break;
                    gfx.DrawString(line, font, XBrushes.Black, 40, y);
                    y += 16;
                }
            }
        }

        private static byte[] ReadAll(Stream stream)
        {
            var copy = new MemoryStream();
            stream.CopyTo(copy);
            return copy.ToArray();
        }
    }

    /// <summary>PDFsharp's core build finds no fonts on Linux/Mono: serve a system TTF (DejaVu Sans or the first found).</summary>
    internal class SystemFontResolver : IFontResolver
    {
        private static readonly object Gate = new object();
        private static bool _tried;
        private static string _family;
        private readonly byte[] _ttf;

        private SystemFontResolver(byte[] ttf) { _ttf = ttf; }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic) => new FontResolverInfo("StandIn");
        public byte[] GetFont(string faceName) => _ttf;

        internal static XFont TryFont(double size)
        {
            lock (Gate)
            {
                if (!_tried)
                {
                    _tried = true;
                    try { new XFont("Arial", size); _family = "Arial"; }
                    catch (Exception)
                    {
                        try
                        {
                            var ttf = FindTtf();
                            if (ttf != null && GlobalFontSettings.FontResolver == null)
                                GlobalFontSettings.FontResolver = new SystemFontResolver(File.ReadAllBytes(ttf));
                            new XFont("StandIn", size);
                            _family = "StandIn";
                        }
                        catch (Exception) { _family = null; }
                    }
                }
                return _family == null ? null : new XFont(_family, size);
            }
        }

        private static string FindTtf()
        {
            const string dejavu = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";
            if (File.Exists(dejavu)) return dejavu;
            foreach (var dir in new[] { "/usr/share/fonts", "/usr/local/share/fonts",
                                        Environment.GetFolderPath(Environment.SpecialFolder.Fonts) })
            {
                if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir)) continue;
                var ttf = Directory.EnumerateFiles(dir, "*.ttf", SearchOption.AllDirectories).FirstOrDefault();
                if (ttf != null) return ttf;
            }
            return null;
        }
    }
}
