using System.IO;

using Newtonsoft.Json;

using MILAVEX.CaseDesigner.Common.FileIO;
using MILAVEX.CaseDesigner.Models;
using MILAVEX.CaseDesigner.Core.Settings;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Metadata about a CaseDesignerFile
/// </summary>
internal record CaseDesignerFile : ICaseDesignerFile
{
    /// <summary>
    /// Needed so Json.NET builds through the parameterless constructor and fills the init
    /// properties.
    /// </summary>
    [JsonConstructor]
    public CaseDesignerFile()
    {
    }

    /// <inheritdoc />
    public CaseDesignerFileInfo FileInfo { get; init; } = default!;
    /// <summary>
    /// Initialised with default! and set by the constructors or the deserializer.
    /// </summary>
    public IDocument Document { get; init; } = default!;
    public List<BinaryContent> UserBinaries { get; init; } = new();
    /// <inheritdoc />
    public IEnumerable<ISettings> Settings { get; init; } = Array.Empty<ISettings>();
    
    /// <summary>
    /// Initialize a new saved case
    /// </summary>
    /// <param name="document">The canvas document to be saved</param>
    /// <param name="fileInfo">Metadata of the file</param>
    /// <param name="userBinaries">Additional data sent through from external sources and saveed into document</param>
    /// <param name="settings">Settings bound to the Document</param>
    public CaseDesignerFile(IDocument document, CaseDesignerFileInfo fileInfo, List<BinaryContent> userBinaries, IEnumerable<ISettings> settings) : this() {
        Document = document;
        FileInfo = fileInfo;
        UserBinaries = userBinaries;
        Settings = settings;
    }

    /// <summary>
    /// Metadata comes from the document itself, with no binaries or settings.
    /// </summary>
    public CaseDesignerFile(IDocument activeDocumentWrapper)
        : this(activeDocumentWrapper, new CaseDesignerFileInfo(activeDocumentWrapper), new List<BinaryContent>(), Array.Empty<ISettings>()) {
    }

    /// <summary>
    /// The stored path is the given filePath rather than the document's own path.
    /// </summary>
    public CaseDesignerFile(IDocument activeDocumentWrapper, string filePath, List<BinaryContent> userBinaries, IEnumerable<ISettings> settings)
        : this(activeDocumentWrapper, new CaseDesignerFileInfo(activeDocumentWrapper, filePath), userBinaries, settings) {
    }


    /// <summary>
    /// Create a new file containing the current case.
    /// </summary>
    public static CaseDesignerFile CreateAsTemplate(Document document) => new((IDocument)document, CaseDesignerFileInfo.CreateAsTemplate(document), new List<BinaryContent>(), Array.Empty<ISettings>());
}
