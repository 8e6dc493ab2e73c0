using Prism.Mvvm;
using System.Threading.Tasks;
using System;

namespace MILAVEX.CaseDesigner.Core.AppUpdater;

/// <summary>
/// The enum update state.
/// </summary>
public enum UpdateState
{
    /// <summary>
    /// The none.
    /// </summary>
    None,

    /// <summary>
    /// The checking.
    /// </summary>
    Checking,

    /// <summary>
    /// The checked.
    /// </summary>
    Checked,

    /// <summary>
    /// The downloading.
    /// </summary>
    Downloading,

    /// <summary>
    /// The downloaded.
    /// </summary>
    Downloaded,

    /// <summary>
    /// The download failed.
    /// </summary>
    DownloadFailed,

    /// <summary>
    /// The update failed.
    /// </summary>
    UpdateFailed,

    /// <summary>
    /// The status up to date.
    /// </summary>
    UpToDate,

    /// <summary>
    /// The names the update button's view model uses; the failed check has no state of its own above.
    /// </summary>
    Unavailable = None,
    CheckingForUpdate = Checking,
    Started = Checked,
    Updating = Downloading,
    UpdateDownloaded = Downloaded,
    IdleAndEverythingIsUpToDate = UpToDate,
    UpdateFailedToCheck
}

/// <summary>
/// The AppUpdaterService interface.
/// </summary>
public interface IAppUpdaterService
{
    /// <summary>
    /// Occurs when the install state has changed.
    /// </summary>
    event EventHandler<AppUpdateEventArgs> UpdateStateChanged;

    /// <summary>
    /// Gets the install state.
    /// </summary>
    UpdateState UpdateState { get; }

    /// <summary>
    /// Checks the update on the server
    /// </summary>
    Task CheckForUpdatesAsync();

    /// <summary>
    /// Closes the app and install the update.
    /// </summary>
    void CloseAppAndInstallUpdate();
}
