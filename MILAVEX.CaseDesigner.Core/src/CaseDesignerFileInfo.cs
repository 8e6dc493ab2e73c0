/*
 * Holds the metadata saved with a case: its version, thumbnail image bytes and file path.
 * Instances come from JSON deserialization through the annotated constructor, or are copied from a
 * document's own values with its path, a supplied path, or an empty path for templates.
 * Deconstruct lets callers unpack all three at once.
 */
using Newtonsoft.Json;

using MILAVEX.CaseDesigner.Common;
using MILAVEX.CaseDesigner.Common.FileIO;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core;

public record CaseDesignerFileInfo
{
    [JsonConstructor]
    public CaseDesignerFileInfo(Version Version, byte[] Thumbnail, string FilePath)
    {
        this.Version = Version;
        this.Thumbnail = Thumbnail;
        this.FilePath = FilePath;
    }

    public Version Version { get; init; }
    public byte[] Thumbnail { get; init; }
    public string FilePath { get; init; }

    public CaseDesignerFileInfo(IDocument document) : this(document.Version, document.Thumbnail, document.FilePath) { }
 
    public CaseDesignerFileInfo(IDocument document, string filePath) : this(document.Version, document.Thumbnail, filePath) { }

    public static CaseDesignerFileInfo CreateAsTemplate(IDocument document) => new CaseDesignerFileInfo(document.Version, document.Thumbnail, "");

    public void Deconstruct(out Version Version, out byte[] Thumbnail, out string FilePath)
    {
        Version = this.Version;
        Thumbnail = this.Thumbnail;
        FilePath = this.FilePath;
    }
}
