namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// What an active pick does with the component; None means no pick action.
/// </summary>
public enum PickStateAction
{
    /// <summary>
    /// The none
    /// </summary>
    None,
    /// <summary>
    /// The pick and place
    /// </summary>
    PickAndPlace,
    /// <summary>
    /// The move
    /// </summary>
    Move,
    // Names 014's services read for the palette's pick and place.
    Add = PickAndPlace,
    Brace = PickAndPlace,
    InsertComponent = PickAndPlace
}
