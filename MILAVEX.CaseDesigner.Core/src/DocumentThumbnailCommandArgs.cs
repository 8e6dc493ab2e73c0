/*
 * Carries optional image bytes, which stay null until a caller assigns them.
 */
namespace MILAVEX.CaseDesigner.Core;

public class DocumentThumbnailCommandArgs
{
    public byte[]? Image { get; set; } = null;
}
