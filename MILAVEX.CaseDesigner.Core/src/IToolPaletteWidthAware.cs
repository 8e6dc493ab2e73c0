namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Describes a container of a view that has a dynamic tool palette with settable width
/// </summary>
public interface IToolPaletteWidthAware
{
    /// <summary>
    /// Updates the default tool palette width
    /// </summary>
    /// <param name="newWidth">New width to apply</param>
    void UpdateDefaultToolPaletteWidth(double newWidth);

    /// <summary>
    /// Width the palette wants; used alongside UpdateDefaultToolPaletteWidth when sizing the
    /// container.
    /// </summary>
    double GetDesiredToolPaletteWidth();
}
