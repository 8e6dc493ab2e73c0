/*
 * Makes the DevExpress preview control print and export differently depending on whether a Shift
 * key is held. With Shift, printing goes straight to the printer when direct printing is possible.
 * Export then shows the options dialog first and saves to the default path without a file dialog.
 * Without Shift, printing uses the base dialog, and export asks for a file unless the options
 * already use the default path.
 */
using DevExpress.Xpf.Printing;
using DevExpress.Xpf.Printing.PreviewControl;
using DevExpress.XtraPrinting;
using System.Windows.Input;

namespace MILAVEX.CaseDesigner.Modules.ReportsScreen.Views
{
    public class CaseDesignerDocumentPreviewControl : DocumentPreviewControl
    {
        public override void Print()
        {
            if (Document == null)
                throw new InvalidOperationException();

            if ((Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) && CanPrintDirect())
                PrintDirect();
            else
                base.Print();
        }

        public override void Export(ExportFormat? format)
        {
            if (Document == null)
                throw new InvalidOperationException();

            // The report's DisplayName seeds the file name. When the source is not an XtraReport
            // it is null, and a format-specific name such as "PdfReport" is used instead.
            string reportName = (DocumentSource as DevExpress.XtraReports.UI.XtraReport)?.DisplayName;
            ExportOptionsVm options = GetExportOptionsVm(format ?? Document.DefaultExportFormat, reportName);

            if ((Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) && options.ShowOptionsBeforeExport)
            {
                if (!ShowExportOptionsDialog(options))
                    return;

                options.SaveMode = SaveMode.UsingDefaultPath;
            }
            

            if (options.SaveMode == SaveMode.UsingDefaultPath || options.SelectFile())
                Export(options);
        }

        /// <summary>
        /// Only PDF, DOCX and XLSX are handled; a null or any other format throws.
        /// </summary>
        private static ExportOptionsVm GetExportOptionsVm(ExportFormat? format, string reportName)
        {
            if(format != null)
            {
                return format switch
                {
                    ExportFormat.Pdf => ExportOptionsVm.CreatePdfVm(reportName ?? "PdfReport"),
                    ExportFormat.Docx => ExportOptionsVm.CreateDocxVM(reportName ?? "DocxReport"),
                    ExportFormat.Xlsx => ExportOptionsVm.CreateXlsxVM(reportName ?? "XlsxReport"),
                    _ => throw new ArgumentException($"Export format '{format}' is not (yet) supported"),
                };
            }
            throw new ArgumentException($"Export format '{format}' is not (yet) supported");
        }
    }
}
