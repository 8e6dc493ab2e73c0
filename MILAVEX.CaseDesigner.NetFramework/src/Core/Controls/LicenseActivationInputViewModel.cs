/*
 * View model for a license and update panel. It mirrors the state of a licensing service and an
 * app updater service into bindable properties, and it exposes commands that start work in both.
 * The constructor subscribes to each service's change event. After that, every visible status
 * comes from those events; the commands only start work. Opening the panel starts a license-server
 * reachability check, and its progress shows through LicenseServerAvailabilityState. HasWarning is
 * shared: a license validation exception sets it, and the updater handler resets it on every
 * update event.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Media;
using System.Threading.Tasks;
using System.Windows.Input;
using AsyncAwaitBestPractices;
using MILAVEX.CaseDesigner.Common.Licensing;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.AppUpdater;
using Prism.Commands;

namespace MILAVEX.CaseDesigner.NetFramework.Core.Controls;

public class LicenseActivationInputViewModel : ViewModelBase
{
    private bool _hasWarning;
    private object _licenseeId;
    private readonly IAppUpdaterService _updaterService;
    private readonly IDocumentManagerService _documentManagerService;
    private bool _isUpdateServiceBusy;
    private string? _updateButtonText;
    private string? _updateLabelText;

    public bool HasWarning
    {
        get => _hasWarning;
        private set => SetProperty(ref _hasWarning, value);
    }

    /// <summary>
    /// The command acts only in states where the updater event handler shows button text: Install
    /// for a downloaded update, or Check for idle and failed states. In the busy and unavailable
    /// states it does nothing.
    /// </summary>
    public ICommand UpdaterActionCommand => new DelegateCommand(ExecuteMethod);

    private async void ExecuteMethod()
    {
        switch (_updaterService.UpdateState)
        {
            case UpdateState.Unavailable:
            case UpdateState.CheckingForUpdate:
            case UpdateState.Started:
            case UpdateState.Updating:
                return;
            case UpdateState.UpdateDownloaded:
                // If CloseActiveDocument returns false, nothing else happens, so the app closes to
                // install only after the active document has closed.
                if (!_documentManagerService.CloseActiveDocument(false))
                    return;
                _updaterService.CloseAppAndInstallUpdate();
                return;
            case UpdateState.UpdateFailed:
            case UpdateState.DownloadFailed:
            case UpdateState.IdleAndEverythingIsUpToDate:
            case UpdateState.UpdateFailedToCheck:
                await _updaterService.CheckForUpdatesAsync();
                return;
            default:
                // Any UpdateState value not listed above throws rather than being ignored.
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Sets the text fields so the compiler treats them as non-null after construction. From then
    /// on, UpdaterServiceOnUpdateState replaces the text whenever the service reports a new state.
    /// </summary>
    [MemberNotNull(nameof(_updateButtonText), nameof(_updateLabelText))]
    private void ConfigureUpdater()
    {
        _updaterService.UpdateStateChanged += UpdaterServiceOnUpdateState;
        _updateButtonText = string.Empty;
        _updateLabelText = string.Empty;
    }

    private void UpdaterServiceOnUpdateState(object? sender, AppUpdateEventArgs e)
    {
        // Defaults are reset before the switch, so each case sets only what differs. A state with
        // no button text, such as Updating, leaves the button empty. Every update event also
        // clears any earlier warning, including one set by a license validation exception.
        HasWarning = false;
        UpdateButtonText = string.Empty;
        UpdateLabelText = "...";
        switch (e.UpdateState)
        {
            case UpdateState.Unavailable:
                UpdateLabelText = "UpdatePrices service Unavailable";
                IsUpdateServiceBusy = false;
                HasWarning = true;
                break;
            case UpdateState.CheckingForUpdate:
                UpdateLabelText = "Checking for updates...";
                IsUpdateServiceBusy = true;
                break;
            case UpdateState.Started:
                UpdateLabelText = "UpdatePrices check done!";
                IsUpdateServiceBusy = false;
                break;
            case UpdateState.Updating:
                UpdateLabelText = "Downloading update...";
                IsUpdateServiceBusy = true;
                break;
            case UpdateState.UpdateDownloaded:
                UpdateButtonText = "Install";
                UpdateLabelText = "A new update is available for install";
                IsUpdateServiceBusy = false;
                HasWarning = true;
                break;
            case UpdateState.IdleAndEverythingIsUpToDate:
                UpdateButtonText = "Check";
                UpdateLabelText = "Everything seems up to date";
                IsUpdateServiceBusy = false;
                break;
            case UpdateState.UpdateFailedToCheck:
                UpdateButtonText = "Check";
                UpdateLabelText = "Failed to check for updates";
                IsUpdateServiceBusy = false;
                HasWarning = true;
                break;
            case UpdateState.UpdateFailed:
            case UpdateState.DownloadFailed:
                UpdateButtonText = "Check";
                UpdateLabelText = "Failed to download update";
                IsUpdateServiceBusy = false;
                HasWarning = true;
                break;
            default:
                throw new IndexOutOfRangeException("UpdateState is not a valid UpdateState enumeration value");
        }
    }

    public string? UpdateLabelText
    {
        get => _updateLabelText;
        private set => SetProperty(ref _updateLabelText, value);
    }

    public string? UpdateButtonText
    {
        get => _updateButtonText;
        private set => SetProperty(ref _updateButtonText, value);
    }

    public bool IsUpdateServiceBusy
    {
        get => _isUpdateServiceBusy;
        private set => SetProperty(ref _isUpdateServiceBusy, value);
    }

    public string ApplicationVersion { get; }

    public static string CopyrightYear => "@2026";

    private readonly ILicensingService _licensingService;
    private DelegateCommand? _activateCommand;
    private DelegateCommand? _revokeCommand;
    private bool _isActivated;
    private string? _activationKey;
    private string _licenseeName;
    private string _licenseeEmail;
    private bool _isOpen;
    private bool _isActivationBusy;
    private bool _isCustomerDataValid;
    private string _activationButtonText;
    private string? _licenseModel;
    private string? _licenseExpiryDate;
    private bool? _isLicenseValid;
    private bool _isOnline;
    private bool _checkingLicenseServer;
    private string _licenseServerAvailabilityState;

    public LicenseActivationInputViewModel(ILicensingService licensingService, IAppUpdaterService updaterService,
            IDocumentManagerService documentManagerService)
    {
        _licensingService = licensingService;
        _updaterService = updaterService;
        _documentManagerService = documentManagerService;

        // Shows the current version and the update branch joined by a hyphen.
        ApplicationVersion = $"{ApplicationConstants.CurrentVersionString}-{AppSettings.AppUpdateBranch}";
        // Both configure methods subscribe to service events, so later changes in either service
        // reach this instance. Their initial field values hold until the first event arrives.
        ConfigureLicensing();
        ConfigureUpdater();
    }

    public ICommand ActivateLicenseCommand => _activateCommand ??= new DelegateCommand(Activate);
    public ICommand RevokeLicenseCommand => _revokeCommand ??= new DelegateCommand(Revoke);

    public string ActivationKey
    {
        get => _activationKey;
        set => SetProperty(ref _activationKey, value);
    }

    public bool CheckingLicenseServer
    {
        get => _checkingLicenseServer;
        set
        {
            SetProperty(ref _checkingLicenseServer, value);
            // Every assignment, even of an unchanged value, recomputes the availability text.
            // IsOnline has no such hook, so the text follows connectivity only when this flag is
            // assigned.
            GetLicenseServerAvaiabilityDescription();
        }
    }

    public bool IsOnline
    {
        get => _isOnline;
        private set => SetProperty(ref _isOnline, value);
    }

    public bool IsOpen
    {
        get => _isOpen;
        set
        {
            SetProperty(ref _isOpen, value);
            // Only opening triggers a check. Each assignment of true, even when the panel is
            // already open, starts another check without awaiting it.
            if (value)
            {
                CheckLicenseServerAvailability().SafeFireAndForget();
            }
        }
    }

    public bool IsActivated
    {
        get => _isActivated;
        private set
        {
            SetProperty(ref _isActivated, value);
        }
    }

    public bool IsCustomerDataValid
    {
        get => _isCustomerDataValid;
        private set => SetProperty(ref _isCustomerDataValid, value);
    }

    public object LicenseeId
    {
        get => _licenseeId;
        private set => SetProperty(ref _licenseeId, value);
    }

    public string? Expires
    {
        get => _licenseExpiryDate;
        private set => SetProperty(ref _licenseExpiryDate, value);
    }

    public string LicenseeName
    {
        get => _licenseeName;
        private set => SetProperty(ref _licenseeName, value);
    }

    public string LicenseeEmail
    {
        get => _licenseeEmail;
        private set => SetProperty(ref _licenseeEmail, value);
    }

    public bool IsActivationBusy
    {
        get => _isActivationBusy;
        private set => SetProperty(ref _isActivationBusy, value);
    }

    public bool? IsLicenseValid
    {
        get => _isLicenseValid;
        private set => SetProperty(ref _isLicenseValid, value);
    }

    public string ActivationButtonText
    {
        get => _activationButtonText;
        private set => SetProperty(ref _activationButtonText, value);
    }

    public string? LicenseModel
    {
        get => _licenseModel;
        private set => SetProperty(ref _licenseModel, value);
    }

    /// <summary>
    /// Sets the values shown before the first licensing event: an Offline model, empty licensee
    /// fields, no expiry and Activate as the button text.
    /// </summary>
    [MemberNotNull(nameof(_activationButtonText), nameof(_licenseServerAvailabilityState), nameof(_licenseModel),
            nameof(_licenseeName), nameof(_licenseeEmail), nameof(_licenseeId))]
    private void ConfigureLicensing()
    {
        _licensingService.LicensingActionResultChanged += LicenseActionResultChanged;
        _activationButtonText = "Activate";
        _licenseModel = LicenseModelType.Offline.ToString();
        _licenseServerAvailabilityState = string.Empty;
        _licenseeId = string.Empty;
        _licenseeEmail = string.Empty;
        _licenseeName = string.Empty;
        _licenseExpiryDate = null;
    }

    private async void Activate()
    {
        // The outcome is not read here. The licensing service reports it through
        // LicenseActionResultChanged, which updates the busy state and the errors.
        await _licensingService.Activate(_activationKey);
    }

    private void Revoke()
    {
        // A false result from Revoke only plays a beep. The displayed details change only if the
        // service raises its result event.
        if (!_licensingService.Revoke())
        {
            SystemSounds.Beep.Play();
        }
    }

    private void UpdateLicenseDetails(License license)
    {
        IsActivated = license.IsValid;
        ActivationKey = license.ActivationKey;
        IsCustomerDataValid = license.HasValidCustomerData;
        // A missing customer name shows Unknown for a valid license and Unlicensed otherwise.
        LicenseeName = license.Customer.Name ?? (license.IsValid ? "Unknown" : "Unlicensed");
        LicenseeEmail = license.Customer.Email ?? string.Empty;
        LicenseeId = license.Customer.Id ?? string.Empty;
        LicenseModelType licenseModel = license.LicenseModel;
        LicenseModel = licenseModel.ToString();
        // True only for a valid license whose model compares above Offline in the enum order. For
        // example, a valid Offline license gives false.
        IsLicenseValid = license is { LicenseModel: > LicenseModelType.Offline, IsValid: true };
        // None, Offline and Perpetual models show no expiry. For other models, an expiration date
        // earlier than the current local time shows (expired); otherwise the date is shown in the
        // current culture's short date pattern.
        Expires = license switch
        {
            { LicenseModel: LicenseModelType.None or LicenseModelType.Offline or LicenseModelType.Perpetual } => null,
            { ExpirationDate: var expirationDate } when DateTime.Now > expirationDate => "(expired)",
            _ => $"(expires {license.ExpirationDate:d})"
        };
    }

    private void LicenseActionResultChanged(object? sender, LicenseActionEventArgs e)
    {
        // Details are refreshed from the event's license on every action. The button text and key
        // errors are reset before the switch, so each reason sets only what differs.
        UpdateLicenseDetails(e.License);
        ActivationButtonText = "Activate";
        ClearErrors(nameof(ActivationKey));
        switch (e.ValidationChangedReason)
        {
            case LicenseActionType.Activate:
                // Empty button text together with IsActivationBusy marks an activation in
                // progress. It ends with a later success, validation, failure or revoke event.
                ActivationButtonText = "";
                IsActivationBusy = true;
                break;
            case LicenseActionType.ActivationSuccessful:
            case LicenseActionType.ValidationPassed:
            case LicenseActionType.ValidationFailed:
                IsActivationBusy = false;
                break;
            case LicenseActionType.ValidationException:
                HasWarning = true;
                // Setting IsOpen here also starts a license-server check through its setter.
                IsOpen = true;
                break;
            case LicenseActionType.ActivationFailed:
                IsActivationBusy = false;
                // The error is attached to ActivationKey so the key input can show it. It is
                // cleared at the start of the next licensing event.
                AddErrors(nameof(ActivationKey), e.Message ?? "Activation failed");
                break;
            case LicenseActionType.Revoke:
                IsActivationBusy = false;
                break;
        }
    }

    public string LicenseServerAvailabilityState
    {
        get => _licenseServerAvailabilityState;
        set => SetProperty(ref _licenseServerAvailabilityState, value);
    }

    private void GetLicenseServerAvaiabilityDescription()
    {
        if (CheckingLicenseServer)
        {
            LicenseServerAvailabilityState = "Checking license server...";
            return;
        }

        if (IsOnline)
        {
            LicenseServerAvailabilityState = "Enter your license key";
        }
        else
        {
            LicenseServerAvailabilityState = "No connection with license server";
        }
    }

    private async Task CheckLicenseServerAvailability()
    {
        // The order matters. Setting the checking flag first shows the checking text, and IsOnline
        // is cleared so a stale online result is not kept during the wait. IsOnline is assigned
        // before the flag is cleared, because clearing the flag is what recomputes the text from
        // IsOnline.
        CheckingLicenseServer = true;
        IsOnline = false;
        IsOnline = await _licensingService.IsOnline();
        CheckingLicenseServer = false;
    }
}
