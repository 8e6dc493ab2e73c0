namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Always start and finish a loading state. for async methods, the pattern "Start-Try-Catch-Finally-Finish" is very useful
/// </summary>
public interface ILoadingStateService
{
    /// <summary>
    /// We need to attach the viewmodel in order the service to be capable of notifying the loading state to the desired viewmodel
    /// </summary>
    void AttachVm(ILoadingStateImplementor vm);

    /// <summary>
    /// This method should be called in order to tell the event to the attached viewmodel
    /// </summary>
    void StartLoading();

    /// <summary>
    /// This method should be called to finish the loading state of the attached viewmodel
    /// By using async methods inside an event, it's imperative to call this method inside a try catch finally pattern
    /// </summary>
    void StopLoading();

    /// <summary>
    /// This is similar as StopLoading, but force the finish loading. use it wiht causion
    /// </summary>
    void ForceStopLoading();
}
