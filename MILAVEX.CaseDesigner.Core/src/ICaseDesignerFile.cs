using MILAVEX.CaseDesigner.Models;
using MILAVEX.CaseDesigner.Core.Settings;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// A saved case: its metadata, document, user binaries and settings.
/// </summary>
public interface ICaseDesignerFile
{
    CaseDesignerFileInfo FileInfo { get; }
    IDocument Document { get; }
    List<BinaryContent> UserBinaries { get; }
    IEnumerable<ISettings> Settings { get; }
}
