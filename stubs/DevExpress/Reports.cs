// Stand-in for DevExpress.XtraReports and the WPF report designer (DevExpress.Xpf.Reports.UserDesigner): a report keeps the layout bytes it is given and renders its data source as plain text; the designer control draws nothing.
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Xml;
using System.Xml.Linq;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/reports/userdesigner", "DevExpress.Xpf.Reports.UserDesigner")]

namespace DevExpress.XtraReports.UI
{
    public class XtraReport
    {
        private const string PlainLayoutRoot = "PlainReportLayout";
        private byte[]? _layout;
        private List<string>? _documentText;
        private CultureInfo _culture = CultureInfo.CurrentCulture;

        public string Name { get; set; } = string.Empty;
        public string DisplayName { get; set; } = string.Empty;
        public object? Tag { get; set; }
        public object? DataSource { get; set; }
        public PrintingSystemBase PrintingSystem { get; } = new PrintingSystem();

        /// <summary>
        /// loadState is ignored and LoadLayout only stores the bytes, unlike DevExpress, which
        /// rebuilds the report's bands and controls from the saved layout.
        /// </summary>
        public static XtraReport FromStream(Stream stream, bool loadState)
        {
            var report = new XtraReport();
            report.LoadLayout(stream);
            return report;
        }

        /// <summary>Keeps the bytes as they are; only a layout this stand-in wrote itself is read back for the names.</summary>
        public void LoadLayout(Stream stream)
        {
            using var copy = new MemoryStream();
            stream.CopyTo(copy);
            _layout = copy.ToArray();
            try
            {
                var root = XElement.Load(new MemoryStream(_layout));
                if (root.Name != PlainLayoutRoot) return;
                Name = (string?)root.Attribute(nameof(Name)) ?? string.Empty;
                DisplayName = (string?)root.Attribute(nameof(DisplayName)) ?? string.Empty;
            }
            catch (XmlException) { }
        }

        /// <summary>Writes back the layout that was loaded, or a plain layout with the report's names if none was.</summary>
        public void SaveLayoutToXml(Stream stream) => stream.Write(_layout ?? Encoding.UTF8.GetBytes(
            new XElement(PlainLayoutRoot, new XAttribute(nameof(Name), Name), new XAttribute(nameof(DisplayName), DisplayName)).ToString()));

        /// <summary>
        /// In this stub the culture only changes how BuildDocumentText formats numbers and dates,
        /// unlike DevExpress, which applies the report's localized texts for that culture.
        /// </summary>
        public void ApplyLocalization(CultureInfo culture) => _culture = culture;

        public void CreateDocument() => _documentText = BuildDocumentText();
        public Task CreateDocumentAsync() => Task.Run(CreateDocument);

        public IReadOnlyList<string> GetDocumentText() => _documentText ??= BuildDocumentText();

        /// <summary>
        /// This stub writes the report's plain text lines to the path, so the file is not a PDF,
        /// unlike DevExpress, which renders the pages into a PDF document.
        /// </summary>
        public void ExportToPdf(string path) => File.WriteAllLines(path, GetDocumentText());

        /// <summary>The report's name, then one block per data row: its properties as "Name: value", list properties one level deep.</summary>
        private List<string> BuildDocumentText()
        {
            var lines = new List<string> { DisplayName.Length > 0 ? DisplayName : Name };
            IEnumerable rows = DataSource is IEnumerable e and not string ? e : DataSource is null ? Array.Empty<object>() : new[] { DataSource };
            foreach (var row in rows)
                AddRow(lines, row, string.Empty, true);
            return lines;
        }

        private void AddRow(List<string> lines, object? row, string indent, bool nested)
        {
            if (row is null || row is string || row.GetType().IsPrimitive) { lines.Add(indent + Format(row)); return; }
            foreach (var property in row.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
            {
                object? value;
                try { value = property.GetValue(row); }
                catch (TargetInvocationException) { continue; }
                if (nested && value is IEnumerable items and not string and not byte[])
                {
                    lines.Add($"{indent}{property.Name}:");
                    foreach (var item in items)
                        AddRow(lines, item, indent + "    ", false);
                }
                else
                    lines.Add($"{indent}{property.Name}: {Format(value)}");
            }
        }

        private string Format(object? value) => value switch
        {
            null => string.Empty,
            byte[] bytes => $"{bytes.Length} bytes",
            IFormattable f => f.ToString(null, _culture),
            _ => value.ToString() ?? string.Empty
        };
    }
}

namespace DevExpress.Xpf.Reports.UserDesigner
{
    public interface IReportDesignerUI { }
    public interface IReportSerializer { }
    public interface IReportProvider { XtraReport GetReport(); }

    public interface IReportStorage
    {
        bool CanCreateNew();
        bool CanOpen();
        XtraReport CreateNew();
        XtraReport CreateNewSubreport();
        string GetErrorMessage(Exception exception);
        XtraReport Load(string reportId, IReportSerializer designerReportSerializer);
        string Open(IReportDesignerUI designer);
        string? Save(string? reportId, IReportProvider reportProvider, bool saveAs, string reportTitle, IReportDesignerUI designer);
    }

    /// <summary>Holds its report storage; it draws no design surface.</summary>
    public class ReportDesigner : Control, IReportDesignerUI
    {
        public static readonly DependencyProperty ReportStorageProperty =
            DependencyProperty.Register(nameof(ReportStorage), typeof(IReportStorage), typeof(ReportDesigner));

        public IReportStorage? ReportStorage { get => (IReportStorage?)GetValue(ReportStorageProperty); set => SetValue(ReportStorageProperty, value); }
    }
}

namespace DevExpress.Xpf.Reports.UserDesigner.Native
{
    public static class ExceptionHelper
    {
        /// <summary>The message of the innermost exception.</summary>
        public static string GetInnerErrorMessage(Exception exception) => exception.GetBaseException().Message;
    }
}
