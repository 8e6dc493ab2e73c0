using System.Windows.Input;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Describes a toolbar button
/// </summary>
public interface IToolbarButton
{
    /// <summary>
    /// Gets the button caption
    /// </summary>
    string Caption { get; }

    /// <summary>
    /// Gets the button image
    /// </summary>
    string ImagePath { get; }

    /// <summary>
    /// Gets the button action
    /// </summary>
    ICommand ButtonClickAction { get; }

    /// <summary>
    /// Gets a value indicating if the button is active
    /// </summary>
    bool IsActive { get; }

    /// <summary>
    /// Gets a value indicating if the button is enabled
    /// </summary>
    bool IsEnabled { get; }
}
