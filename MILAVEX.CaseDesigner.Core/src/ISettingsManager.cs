using System;
using System.Collections.Generic;
using System.ComponentModel;
using MILAVEX.CaseDesigner.Core.Settings.Models;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// A uniform way to change settings for the case designer
/// </summary>
public interface ISettingsManager : INotifyPropertyChanged
{
    /// <summary>
    /// This event its triggered when we save the settings
    /// </summary>
    event EventHandler<SettingsSavedEventArgs> SettingsSaved;
        
    /// <summary>
    /// Save the current settings
    /// </summary>
    public void SaveSettings();

    /// <summary>
    /// Load the current settings. By default, the settings are loaded when you modify some of them. You can call this segment to pre-load the settings
    /// </summary>
    public void LoadSettings();

    /// <summary>
    /// Validates if the supplied settings section has any errors
    /// </summary>
    /// <param name="section">The settings section</param>
    /// <returns>True when there are errors for the given section</returns>
    bool HasErrors(SettingsSection section);

    /// <summary>
    /// Gets all settings sections that contain errors
    /// </summary>
    IList<SettingsSection> SectionsWithErrors { get; }
        
    /// <summary>
    /// Checks if there are unsaved changes in the settings
    /// </summary>
    bool HasUnsavedChanges { get; }
}
