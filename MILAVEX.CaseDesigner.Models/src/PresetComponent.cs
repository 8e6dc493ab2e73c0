/*
 * Describes one component placed in a preset: its code, its references, tag, rotation and optional
 * orientation data.
 */
namespace MILAVEX.CaseDesigner.Models;

public record PresetComponent(
    string Code,
    string ParentReference,
    string Tag,
    double Rotation,
    string UniqueReference,
    Anchors? Anchors,
    VectorRotation? VectorRotation,
    string ComponentId
)
{
    /// <summary>
    /// The parameterless form fills strings with empty values, rotation with 0, Anchors with its
    /// default and VectorRotation with null.
    /// </summary>
    public PresetComponent() : this(string.Empty, string.Empty, string.Empty, 0, string.Empty, default(Anchors), null,
        string.Empty)
    {
    }
}
