/*
 * Replaces the preview control's export with a fixed flow: the requested format, or the document's
 * default when none is given, picks a factory on MyExportOptionsVm, the options dialog is shown,
 * and the export runs only when the user confirms. The factories build an options view model
 * locked to that one format, with a file name in My Documents and format-specific options applied.
 * An unsupported or null format ends in an ArgumentException before any dialog appears.
 */
using System.IO;
using DevExpress.Xpf.Printing;
using DevExpress.Xpf.Printing.PreviewControl;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Drawing;

namespace MILAVEX.CaseDesigner.Modules.ReportsScreen.Views
{
    public class MyDocumentPreviewControl : DocumentPreviewControl
    {
        public override void Export(ExportFormat? format)
        {
            // With no loaded document there is nothing to export, so the call fails rather than
            // returning silently.
            if (Document == null)
                throw new InvalidOperationException();

            // Every export is named "MY REPORT" whatever the report is, and the options dialog is
            // always shown, with no Shift shortcut.
            MyExportOptionsVm options = GetExportOptionsVm(format ?? Document.DefaultExportFormat, "MY REPORT");

            // Cancelling the dialog leaves the method without exporting anything.
            if (!ShowExportOptionsDialog(options))
                return;

            // Calls the base overload that takes the prepared options view model.
            Export(options);
        }

        /// <summary>
        /// Only PDF, DOCX and XLSX are accepted here.
        /// </summary>
        private static MyExportOptionsVm GetExportOptionsVm(ExportFormat? format, string reportName)
        {
            // A null format, reached when neither the argument nor the document default is set,
            // falls through to the throw below.
            if (format != null)
            {
                return format switch
                {

                    ExportFormat.Pdf => MyExportOptionsVm.CreatePdfVM(reportName ?? "PdfReport"),
                    ExportFormat.Docx => MyExportOptionsVm.CreateDocxVM(reportName ?? "DocxReport"),
                    ExportFormat.Xlsx => MyExportOptionsVm.CreateXlsxVM(reportName ?? "XlsxReport"),
                    _ => throw new ArgumentException($"Export format '{format}' is not supported"),
                };
            }
            throw new ArgumentException($"Export format '{format}' is not supported");
        }
    }

    /// <summary>
    /// It has its own static printing system, separate from ExportOptionsVm, and adds no watermark.
    /// </summary>
    public class MyExportOptionsVm : ExportOptionsViewModel
    {
        private static readonly PrintingSystemBase _printingSystem = new PrintingSystem();
        private static readonly IEnumerable<ExportFormat> _allExportFormats = Enum.GetValues<ExportFormat>();

        protected MyExportOptionsVm(PrintingSystemBase printingSystem) : base(printingSystem)
        {
        }

        private static MyExportOptionsVm CreateDefaultVm(string name, ExportFormat format)
        {
            // Every view model built here shares the one static printing system. The file name
            // joins the name with the lowercased format, so "MY REPORT" with Pdf becomes "MY
            // REPORT.pdf".
            MyExportOptionsVm vm = new MyExportOptionsVm(_printingSystem);
            // Files go to the Windows My Documents folder rather than the application's document
            // path.
            vm.FileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), name + "." + format.ToString().ToLower());
            // Hiding every other format leaves the dialog offering only the one chosen here.
            vm.HiddenExportFormats = _allExportFormats.Except(new[] { format });
            vm.ExportFormat = format;
            return vm;
        }

        public static MyExportOptionsVm CreateDocxVM(string name)
        {
            MyExportOptionsVm vm = CreateDefaultVm(name, ExportFormat.Docx);
            DocxExportOptions options = new DocxExportOptions();
            options.DocumentOptions.Author = "IT's ME";
            // The view model's own options take over the settings of this fresh object, which here
            // adds only the document author.
            vm.ExportOptions.Assign(options);
            return vm;
        }

        public static MyExportOptionsVm CreatePdfVM(string name)
        {
            MyExportOptionsVm vm = CreateDefaultVm(name, ExportFormat.Pdf);
            vm.ExportOptions.Assign(new PdfExportOptions());
            return vm;
        }

        public static MyExportOptionsVm CreateXlsxVM(string name)
        {
            MyExportOptionsVm vm = CreateDefaultVm(name, ExportFormat.Xlsx);
            vm.ExportOptions.Assign(new XlsxExportOptions());
            return vm;
        }
    }
}
