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
    Add,
    Brace,
    InsertComponent
}
