/*
 * Checks the API for a newer release on the configured branch, downloads its installer through
 * UpdateDownloader unless a local copy already matches the expected MD5, and starts a separate
 * runner executable to install it. Every assignment to UpdateState goes through the property
 * setter, which raises UpdateStateChanged, so subscribers see each step: Checking, Checked, then
 * Downloading, Downloaded, DownloadFailed, UpdateFailed or UpToDate. The newly found version is
 * kept in a field that each event's args read. CloseAppAndInstallUpdate acts only once the
 * installer file is on disk.
 */
using Azure.Storage.Blobs;
using MILAVEX.CaseDesigner.Api.Contracts.Response;
using MILAVEX.CaseDesigner.Core.ApiClient;
using Prism.Logging;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Windows;

namespace MILAVEX.CaseDesigner.Core.AppUpdater;

internal class AppUpdaterService : IAppUpdaterService
{
    private readonly IApiClient _apiClient;

    private readonly AppUpdaterConfiguration _configuration;
    private readonly UpdateDownloader _httpClient;
    /// <summary>
    /// The single installer path, used both as the download target and as the file whose hash is
    /// checked.
    /// </summary>
    private readonly string _fileName = Path.Combine(PathConstants.SharedUserDataPath, "CaseDesignerUpdate.exe");
    private readonly string _updateRunner = Path.Combine(PathConstants.LocalApplicationFolderPath, "UpdateRunner.exe");

    /// <summary>
    /// Starts at the installed version, so events raised before a newer release is found report
    /// UpdateAvailable as false.
    /// </summary>
    private Version _newAppVersion;
    private UpdateState _updateState;
    private readonly ILogger _logger;

    public AppUpdaterService(
        UpdateDownloader httpClient,
        IApiClient apiClient, 
        AppUpdaterConfiguration configuration,
        ILogger logger)
    {
        _httpClient = httpClient;
        _apiClient = apiClient;
        _configuration = configuration;
        _logger = logger;
        _newAppVersion = ApplicationConstants.CurrentVersion;
    }

    public UpdateState UpdateState
    {
        get => _updateState;
        // Each assignment raises the event, even when the value is unchanged.
        private set
        {
            _updateState = value;
            RaiseUpdateStatusChangedEvent();
        }
    }

    public async Task CheckForUpdatesAsync()
    {
        UpdateState = UpdateState.Checking;
        // Exceptions from this API call are outside the try block and reach the caller.
        AppVersionResponse appVersionResponse = await _apiClient.CheckForUpdatesAsync(_configuration.Branch);

        if (appVersionResponse.IsEmpty)
        {
            UpdateState = UpdateState.UpToDate;
            return;
        }

        appVersionResponse = ReplaceResponseWhenDebugging(appVersionResponse);

        UpdateState = UpdateState.Checked;

        if (appVersionResponse.Version > ApplicationConstants.CurrentVersion)
        {
            _newAppVersion = appVersionResponse.Version;

            try
            {

                // An installer already on disk with the expected hash skips the download, for
                // example when an earlier run finished it.
                if (IsValidInstaller(appVersionResponse.Md5Hash))
                {
                    UpdateState = UpdateState.Downloaded;
                }
                else
                {
                    if (appVersionResponse.DownloadUrl is null)
                    {
                        UpdateState = UpdateState.UpdateFailed;
                        return;
                    }

                    UpdateState = UpdateState.Downloading;

                    // A false return means an Azure request failure; other errors are rethrown by
                    // the downloader and caught below as UpdateFailed.
                    bool downloadStatus = await _httpClient.DownloadUpdateAsync(appVersionResponse.DownloadUrl, _fileName);

                    if (downloadStatus)
                    {
                        // The file is hashed again so that a completed download with the wrong
                        // content is reported as DownloadFailed rather than Downloaded.
                        if (IsValidInstaller(appVersionResponse.Md5Hash))
                        {
                            UpdateState = UpdateState.Downloaded;
                        }
                        else
                        {
                            UpdateState = UpdateState.DownloadFailed;
                        }
                    }
                    else
                    {
                        UpdateState = UpdateState.DownloadFailed;
                    }
                }
            }
            catch (Exception ex)
            {
                UpdateState = UpdateState.UpdateFailed;
                _logger.Log("Error downloading update: " + ex);
            }
        }
        else
        {
            UpdateState = UpdateState.UpToDate;
        }
    }

    /// <summary>
    /// Does nothing without an installer file; otherwise it starts the runner and then shuts the
    /// app down. If starting the runner throws, the error is logged and rethrown before shutdown is
    /// reached.
    /// </summary>
    public void CloseAppAndInstallUpdate()
    {
        if (!File.Exists(_fileName))
        {
            return;
        }

        try
        {
            Process.Start(_updateRunner);
            Application.Current.Shutdown();
        }
        catch (Exception ex)
        {
            _logger.Log("Starting msiExec failed: " + ex);
            throw;
        }
    }

    public event EventHandler<AppUpdateEventArgs>? UpdateStateChanged;

    private AppVersionResponse ReplaceResponseWhenDebugging(AppVersionResponse appVersionResponse)
    {
        return appVersionResponse;
    }

    /// <summary>
    /// Returns false when the installer is missing. The comparison ignores case because GetMd5Hash
    /// yields uppercase hex.
    /// </summary>
    private bool IsValidInstaller(string hash)
    {
        if (!File.Exists(_fileName))
        {
            _logger.Log($"'{_fileName}' could not be found");
            return false;
        }

        var generatedHash = GetMd5Hash(_fileName);

        if (generatedHash.Equals(hash, StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        _logger.Log($"The given hash '{hash}' does not match the generated hash {generatedHash} for the file '{_fileName}'");
        return false;
    }

    private static string GetMd5Hash(string fileName)
    {
        if (!File.Exists(fileName))
        {
            return string.Empty;
        }

        using var md5 = MD5.Create();

        using var stream = File.OpenRead(fileName);

        // BitConverter gives pairs such as "A1-B2"; removing the dashes leaves 32 uppercase hex
        // characters for the 16-byte digest.
        return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty);
    }

    private void RaiseUpdateStatusChangedEvent()
    {
        // The args are built when the delegate runs, so they read the values of _newAppVersion and
        // UpdateState at that moment.
        DispatcherHelper.InvokeOnUIThread(() =>
        {
            UpdateStateChanged?.Invoke(this, new AppUpdateEventArgs(_newAppVersion, ApplicationConstants.CurrentVersion, UpdateState));
        });
    }
}
