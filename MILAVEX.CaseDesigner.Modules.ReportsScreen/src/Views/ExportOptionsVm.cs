/*
 * Creates export option view models for PDF, DOCX and XLSX. All share one static PrintingSystem,
 * so the watermark and save mode set in the constructor live on that shared object. Constructing
 * any instance therefore resets the save mode to the file dialog. CreateDefaultVm sets the file
 * name and restricts the dialog to one format, and the format factories then copy format-specific
 * options into the view model.
 */
using DevExpress.Xpf.Printing;
using DevExpress.Xpf.Printing.PreviewControl;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Drawing;
using MILAVEX.CaseDesigner.Core;
using System.Drawing;
using System.IO;

namespace MILAVEX.CaseDesigner.Modules.ReportsScreen.Views
{
    public class ExportOptionsVm : ExportOptionsViewModel
    {
        private static readonly PrintingSystemBase _printingSystem = new PrintingSystem();
        /// <summary>
        /// Holds every enum value, so that all formats except the chosen one can be hidden.
        /// </summary>
        private static readonly IEnumerable<ExportFormat> _allExportFormats = Enum.GetValues<ExportFormat>();

        private const string DefaultAuthor = "Case Designer";
        private const string DefaultDocumentTitele = "Case Designer Report";

        /// <summary>
        /// Reads and writes the shared printing system, so a value set here applies to every
        /// instance until the next constructor call resets it.
        /// </summary>
        public SaveMode SaveMode
        {
            get => _printingSystem.ExportOptions.PrintPreview.SaveMode;
            set => _printingSystem.ExportOptions.PrintPreview.SaveMode = value;
        }

        /// <summary>
        /// Configures the static printing system, which is also the instance the factories pass in.
        /// A text transparency of 128 on the 0 to 255 scale leaves the watermark about half
        /// see-through.
        /// </summary>
        protected ExportOptionsVm(PrintingSystemBase printingSystem) : base(printingSystem)
        {
            // Add page level watermark
            _printingSystem.Watermarks.Add(new Watermark
            {
                TextPosition = WatermarkPosition.InFront,
                Text = ApplicationConstants.LongAppName,
                Font = new Font("Arial", 25),
                TextTransparency = 128,
                TextDirection = DirectionMode.ForwardDiagonal
            });
            _printingSystem.ExportOptions.PrintPreview.SaveMode = SaveMode.UsingSaveFileDialog;
        }

        public static ExportOptionsVm CreateDefaultVm(string name, ExportFormat format)
        {
            ExportOptionsVm vm = new ExportOptionsVm(_printingSystem);

            // For example, the name "Case12 Calculation" with Pdf gives "Case12 Calculation.pdf"
            // in the user documents folder.
            vm.FileName = Path.Combine(PathConstants.UserDocumentPath, name + "." + format.ToString().ToLower());
            vm.HiddenExportFormats = _allExportFormats.Except(new[] { format });
            vm.ExportFormat = format;

            return vm;
        }

        public static ExportOptionsVm CreatePdfVm(string name)
        {
            ExportOptionsVm vm = CreateDefaultVm(name, ExportFormat.Pdf);
            PdfExportOptions options = new PdfExportOptions();
            options.DocumentOptions.Author = DefaultAuthor;
            options.DocumentOptions.Title = DefaultDocumentTitele;
            options.DocumentOptions.Application = ApplicationConstants.LongAppName;
            vm.ExportOptions.Assign(options);
            return vm;
        }

        public static ExportOptionsVm CreateDocxVM(string name)
        {
            ExportOptionsVm vm = CreateDefaultVm(name, ExportFormat.Docx);
            DocxExportOptions options = new DocxExportOptions();
            options.DocumentOptions.Author = DefaultAuthor;
            options.DocumentOptions.Title = DefaultDocumentTitele;

            options.ExportWatermarks = true; //adding watermarks right after export works here
            vm.ExportOptions.Assign(options);
            return vm;
        }

        public static ExportOptionsVm CreateXlsxVM(string name)
        {
            ExportOptionsVm vm = CreateDefaultVm(name, ExportFormat.Xlsx);
            // SingleFile mode writes the whole document into one workbook file.
            var options = new XlsxExportOptions
            {
                ExportMode = XlsxExportMode.SingleFile
            };
            vm.ExportOptions.Assign(options);
            return vm;
        }
    }
}
