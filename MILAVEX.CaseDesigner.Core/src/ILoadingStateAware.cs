using System.ComponentModel;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Describes a viewmodel that is aware of its loading state
/// </summary>
public interface ILoadingStateAware: INotifyPropertyChanged, ILoadingStateImplementor
{
    /// <summary>
    /// let's you know if this viewmodel is actually loading or not
    /// </summary>
    bool Loading { get; }
}
