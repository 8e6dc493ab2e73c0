using System;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Lets ILoadingStateService toggle a view model's loading flag without knowing its concrete type.
/// </summary>
public interface ILoadingStateImplementor
{
    /// <summary>
    /// This is implementing changing the loading state for the concrete viewmodel
    /// <exception cref="NotImplementedException"> if the viewmodel does not implement the ILoadingStateAware interface</exception> 
    /// </summary>
    void SetLoadingState();

    /// <summary>
    /// This is implementing changing the loading state for the concrete viewmodel
    /// <exception cref="NotImplementedException"> if the viewmodel does not implement the ILoadingStateAware interface</exception> 
    /// </summary>
    void ResetLoadingState();
}
