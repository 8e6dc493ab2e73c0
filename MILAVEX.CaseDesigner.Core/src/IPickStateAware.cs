namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Implemented by view models that react when 3D pick-and-place starts or ends.
/// </summary>
public interface IPickStateAware
{
    /// <summary>
    /// On entering picking state
    /// </summary>
    void OnEnterPickState(PickStateContext context);

    /// <summary>
    /// On exiting picking state
    /// </summary>
    void OnExitPickState();
}
