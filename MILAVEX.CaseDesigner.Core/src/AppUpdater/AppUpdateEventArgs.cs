/*
 * Carries the installed version, the offered version and the current update state to handlers of
 * an update-state change.
 */
namespace MILAVEX.CaseDesigner.Core.AppUpdater;

public class AppUpdateEventArgs : EventArgs
{
    public Version CurrentVersion { get; }
    public Version NewVersion { get; }
    /// <summary>
    /// False when the two versions are equal.
    /// </summary>
    public bool UpdateAvailable => NewVersion > CurrentVersion;
    public UpdateState UpdateState { get; set; }

    public AppUpdateEventArgs(Version newVersion, Version currentVersion, UpdateState updateState)
    {
        NewVersion = newVersion;
        CurrentVersion = currentVersion;
        UpdateState = updateState;
    }
}
