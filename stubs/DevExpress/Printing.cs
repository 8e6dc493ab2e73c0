// Stand-in for DevExpress.XtraPrinting and DevExpress.Xpf.Printing (printing system, export options, watermarks, preview control): plain classes and a preview control that draws nothing; export writes the report as plain text.
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DevExpress.Xpf.Printing.PreviewControl;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Drawing;
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraPrinting
{
    public enum ExportFormat { Pdf, Docx, Xlsx }
    public enum SaveMode { UsingSaveFileDialog, UsingDefaultPath }
    public enum XlsxExportMode { SingleFile, SingleFilePageByPage, DifferentFiles }

    public class PrintingSystemBase
    {
        public ExportOptions ExportOptions { get; } = new();
        /// <summary>
        /// Watermarks added here are kept but never drawn or exported, because this stub prints and
        /// exports only plain text, unlike DevExpress, which draws them on the document's pages.
        /// </summary>
        public List<Watermark> Watermarks { get; } = [];
        public ExportFormat DefaultExportFormat { get; set; } = ExportFormat.Pdf;
    }

    public class PrintingSystem : PrintingSystemBase { }

    public class PrintPreviewOptions { public SaveMode SaveMode { get; set; } }

    /// <summary>Keeps the last options assigned for each format.</summary>
    public class ExportOptions
    {
        public PrintPreviewOptions PrintPreview { get; } = new();
        public Dictionary<Type, ExportOptionsBase> Formats { get; } = [];
        /// <summary>
        /// Options are only stored, and this stub's export writes the same plain text whatever
        /// format or options are set, unlike DevExpress, which builds a real PDF, DOCX or XLSX file
        /// from them.
        /// </summary>
        public void Assign(ExportOptionsBase options) => Formats[options.GetType()] = options;
    }

    public class ExportDocumentOptions
    {
        public string? Author { get; set; }
        public string? Title { get; set; }
        public string? Application { get; set; }
    }

    public abstract class ExportOptionsBase { public ExportDocumentOptions DocumentOptions { get; } = new(); }
    public class PdfExportOptions : ExportOptionsBase { }
    public class DocxExportOptions : ExportOptionsBase { public bool ExportWatermarks { get; set; } }
    public class XlsxExportOptions : ExportOptionsBase { public XlsxExportMode ExportMode { get; set; } }
}

namespace DevExpress.XtraPrinting.Drawing
{
    public enum WatermarkPosition { Behind, InFront }
    public enum DirectionMode { Horizontal, ForwardDiagonal, Vertical, BackwardDiagonal }

    public class Watermark
    {
        public string? Text { get; set; }
        public System.Drawing.Font? Font { get; set; }
        public int TextTransparency { get; set; }
        public WatermarkPosition TextPosition { get; set; }
        public DirectionMode TextDirection { get; set; }
    }
}

namespace DevExpress.Xpf.Printing.PreviewControl
{
    public class ExportOptionsViewModel
    {
        private readonly PrintingSystemBase _printingSystem;
        public ExportOptionsViewModel(PrintingSystemBase printingSystem) => _printingSystem = printingSystem;

        public ExportOptions ExportOptions => _printingSystem.ExportOptions;
        public string FileName { get; set; } = string.Empty;
        public ExportFormat ExportFormat { get; set; }
        public IEnumerable<ExportFormat> HiddenExportFormats { get; set; } = [];
        public bool ShowOptionsBeforeExport { get; set; } = true;

        /// <summary>Asks for the target file in a save dialog, starting from FileName.</summary>
        public bool SelectFile()
        {
            var extension = ExportFormat.ToString().ToLowerInvariant();
            var dialog = new Microsoft.Win32.SaveFileDialog
            {
                FileName = Path.GetFileName(FileName),
                InitialDirectory = Path.GetDirectoryName(FileName) ?? string.Empty,
                Filter = $"{ExportFormat} (*.{extension})|*.{extension}"
            };
            if (dialog.ShowDialog() != true)
                return false;
            FileName = dialog.FileName;
            return true;
        }
    }
}

namespace DevExpress.Xpf.Printing
{
    /// <summary>Holds the report to preview; prints and exports it as plain text and draws no pages.</summary>
    public class DocumentPreviewControl : Control
    {
        public static readonly DependencyProperty DocumentSourceProperty =
            DependencyProperty.Register(nameof(DocumentSource), typeof(object), typeof(DocumentPreviewControl));

        public object? DocumentSource { get => GetValue(DocumentSourceProperty); set => SetValue(DocumentSourceProperty, value); }

        private XtraReport? Report => DocumentSource as XtraReport;
        public PrintingSystemBase? Document => Report?.PrintingSystem;

        public virtual void Print()
        {
            var dialog = new PrintDialog();
            if (dialog.ShowDialog() == true)
                Print(dialog);
        }

        public bool CanPrintDirect() => Report != null;
        public void PrintDirect() => Print(new PrintDialog());

        private void Print(PrintDialog dialog)
        {
            var document = new FlowDocument();
            foreach (var line in Report!.GetDocumentText())
                document.Blocks.Add(new Paragraph(new Run(line)));
            dialog.PrintDocument(((IDocumentPaginatorSource)document).DocumentPaginator, Report.DisplayName);
        }

        /// <summary>The stand-in draws no export button, so only the parts' overrides of this run.</summary>
        public virtual void Export(ExportFormat? format) { }

        /// <summary>The stand-in has no options dialog; the options are taken as they are.</summary>
        public bool ShowExportOptionsDialog(ExportOptionsViewModel options) => true;

        /// <summary>Every format gets the report's plain text.</summary>
        public void Export(ExportOptionsViewModel options) => File.WriteAllLines(options.FileName, Report!.GetDocumentText());
    }
}
