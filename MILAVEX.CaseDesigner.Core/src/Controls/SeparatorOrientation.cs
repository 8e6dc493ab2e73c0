namespace MILAVEX.CaseDesigner.Core.Controls;

/// <summary>
/// Specifies separator orientations.
/// </summary>
public enum SeparatorOrientation
{
    /// <summary>
    /// Direction a separator is drawn in.
    /// </summary>
    Horizontal,
    Vertical
}
