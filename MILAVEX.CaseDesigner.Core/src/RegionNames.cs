namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Defines Region names for prism events
/// </summary>
public static class RegionNames
{
    /// <summary>
    /// Region in the editor view for content of the form.
    /// </summary>
    public const string ContentRegion = nameof(ContentRegion);

    /// <summary>
    /// Context side view for tool windows
    /// </summary>
    public const string ContextPanelRegion = nameof(ContextPanelRegion);
}
