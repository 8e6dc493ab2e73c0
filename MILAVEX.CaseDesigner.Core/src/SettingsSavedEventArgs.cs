/*
 * Payload for a settings-saved notification, with a string key for each changed ISettings object.
 */
using System.Collections.Generic;
using Prism.Events;
using MILAVEX.CaseDesigner.Core.Settings;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Notifies settings were saved.
/// </summary>
public class SettingsSavedEventArgs
{
    #region Constructors

    /// <summary>
    /// The caller's dictionary instance is kept as it is, so later edits to it also show in the
    /// payload.
    /// </summary>
    public SettingsSavedEventArgs(Dictionary<string, ISettings> changedSettings)
    {
        ChangedSettings = changedSettings;
    }

    #endregion

    #region Properties

    public Dictionary<string, ISettings> ChangedSettings { get; set; }

    #endregion
}
