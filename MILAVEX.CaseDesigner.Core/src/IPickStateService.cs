using System;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// 3DPicking and placement service
/// </summary>
public interface IPickStateService
{
    /// <summary>
    /// Gets a value indicating whether [this instance is picking]
    /// </summary>
    bool IsActive { get; }

    /// <summary>
    /// Gets the current state.
    /// </summary>
    PickStateContext CurrentState { get; }

    /// <summary>
    /// Gets the previous state.
    /// </summary>
    PickStateContext PreviousState { get; }
        
    /// <summary>
    /// Screen-side details of the active pick; null when no pick is in progress.
    /// </summary>
    public PickStateScreenContext CurrentScreenContext { get; }
    /// <summary>
    /// Enters the pick state.
    /// </summary>
    /// <param name="component">The component.</param>
    /// <param name="action">The action.</param>
    /// <param name="viewOrientation">The view from which this is initialized</param>
    void EnterPickState(string componentId, PickStateAction action = PickStateAction.PickAndPlace, CaseView viewOrientation = CaseView.Unknown);

    /// <summary>
    /// Exits the pick state.
    /// </summary>
    void ExitPickState();
        
    /// <summary>
    /// The handler receives the context of each pick state entered.
    /// </summary>
    void SubscribeEnterPickState(Action<PickStateContext> enterPickState);

    /// <summary>
    /// The handler runs each time the pick state is exited.
    /// </summary>
    void SubscribeExitPickState(Action exitPickState);

    /// <summary>
    /// The handler runs each time the screen context of the current pick changes.
    /// </summary>
    void SubscribePickStateScreenContextChanged(Action<PickStateScreenContext> pickStateScreenContextChanged);
}
