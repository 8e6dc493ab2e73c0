/*
 * Lists the file types the dialogs offer. Each member pairs a filter string, written in the
 * Windows dialog form of label, bar, then patterns, with a default extension written without a
 * leading dot. The values are distinct powers of two, from AllFiles at 1 up to ExcelFiles at 256.
 * The later names are aliases that share those values.
 */
using System.ComponentModel;

namespace MILAVEX.CaseDesigner.Core.Dialogs;

/// <summary>
/// Enumerates some common file filters
/// </summary>
public enum FileFilters
{
    [Description("All files (*.*)|*.*")]
    [DefaultExtension("")]
    AllFiles = 1 << 0,
    [Description("Case Designer Documents (*.cdd)|*.cdd")]
    [DefaultExtension("cdd")]
    CaseDesignerDocuments = 1 << 1,
    [Description("Legacy Case Designer Documents (*.vcm)|*.vcm")]
    [DefaultExtension("vcm")]
    LegacyCaseDesignerDocuments = 1 << 2,
    /// <summary>
    /// Two patterns for one label are joined by a semicolon, and the default extension is the first
    /// of them, stp.
    /// </summary>
    [Description("Step Files (*.stp, *.step)|*.stp;*.step")]
    [DefaultExtension("stp")]
    StepFiles = 1 << 3,
    [Description("Pdf Files (*.pdf)|*.pdf")]
    [DefaultExtension("pdf")]
    PdfFiles = 1 << 4,
    [Description("Dxf Files (*.dxf)|*.dxf")]
    [DefaultExtension("dxf")]
    DxfFiles = 1 << 5,
    /// <summary>
    /// Four image patterns share one filter, but png is the sole default extension.
    /// </summary>
    [Description("Image Files (*.png, *.jpg, *.jpeg, *.bmp)|*.png;*.jpg;*.jpeg;*.bmp")]
    [DefaultExtension("png")]
    ImageFiles = 1 << 6,
    [Description("Case Designer Data Transfer Files (*.cddt)|*.cddt")]
    [DefaultExtension("cddt")]
    DataTransferFiles = 1 << 7,
    [Description("Excel Files (*.xlsx)|*.xlsx")]
    [DefaultExtension("xlsx")]
    ExcelFiles = 1 << 8,
    /// <summary>
    /// Names the callers use for the filters above; each carries its filter's attributes, since
    /// either name may be the one a value's ToString() gives.
    /// </summary>
    [Description("Step Files (*.stp, *.step)|*.stp;*.step")]
    [DefaultExtension("stp")]
    Step = StepFiles,
    [Description("Dxf Files (*.dxf)|*.dxf")]
    [DefaultExtension("dxf")]
    DxF = DxfFiles,
    /// <summary>
    /// Dwg has the value of DxfFiles, so it carries the dxf filter and extension.
    /// </summary>
    [Description("Dxf Files (*.dxf)|*.dxf")]
    [DefaultExtension("dxf")]
    Dwg = DxfFiles,
    [Description("Image Files (*.png, *.jpg, *.jpeg, *.bmp)|*.png;*.jpg;*.jpeg;*.bmp")]
    [DefaultExtension("png")]
    Image = ImageFiles,
    [Description("Case Designer Data Transfer Files (*.cddt)|*.cddt")]
    [DefaultExtension("cddt")]
    Settings = DataTransferFiles,
    [Description("Excel Files (*.xlsx)|*.xlsx")]
    [DefaultExtension("xlsx")]
    Excel = ExcelFiles
}
