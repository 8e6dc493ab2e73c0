namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Why a saved component changed.
/// </summary>
public enum ComponentChangedReason
{
    Update,
    Remove,
    StateChanged,
    // 001's palette reads a saved component's change under this name: the Update that 015 publishes.
    Edit = Update
}
