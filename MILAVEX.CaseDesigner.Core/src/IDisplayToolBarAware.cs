using System.Collections.ObjectModel;
using System.ComponentModel;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Describes a view model that supports displaying an auto-generated toolbar with Display group buttons
/// </summary>
public interface IDisplayToolBarAware : INotifyPropertyChanged
{
    /// <summary>
    /// Gets or sets a value indicating if the toolbar should be visible
    /// </summary>
    bool IsToolbarVisible
    {
        // Implementations are expected to raise PropertyChanged when this changes, since the
        // interface extends INotifyPropertyChanged for binding.
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the available display groups
    /// </summary>
    ReadOnlyObservableCollection<DisplayGroupItem> DisplayGroups
    {
        // A read-only wrapper, so consumers cannot add or remove groups through it; the whole
        // collection is replaced through the setter.
        get;
        set;
    }
}
