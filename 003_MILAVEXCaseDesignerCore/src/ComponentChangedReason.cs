namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Why a saved component changed.
/// </summary>
public enum ComponentChangedReason
{
    Edit,
    Update,
    Remove,
    StateChanged
}
