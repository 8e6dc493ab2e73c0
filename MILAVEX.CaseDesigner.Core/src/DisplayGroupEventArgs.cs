/*
 * Carries display groups through an event and returns the names of the non-hidden ones, or an
 * empty array when none were set, as in a default instance.
 */
namespace MILAVEX.CaseDesigner.Core;

public readonly struct DisplayGroupEventArgs
{
    internal static DisplayGroupEventArgs Create(DisplayGroupItem[] displayGroups) => new() { DisplayGroups = displayGroups };

    public DisplayGroupItem[]? DisplayGroups { get; init; }

    public string[] GetVisibleGroups() => DisplayGroups is null
            ? Array.Empty<string>()
            : DisplayGroups.Where(group => group is not null && !group.IsHidden).Select(group => group.Name).ToArray();
}
