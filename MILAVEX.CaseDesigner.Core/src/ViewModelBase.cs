/*
 * Serves as the common base for the application's Prism view models, wiring each instance at
 * construction to services taken from the global container: licensing, keyboard shortcuts,
 * settings, the event aggregator and, for loading-aware view models, a loading-state service.
 * Navigation callbacks record the Id parameter as this instance's display context and in static
 * fields shared by every view model, and several features compare the two to tell whether this
 * instance is the active one. Admin state, tool palette width and validation errors are kept in
 * step across view models through event-aggregator events, and derived classes react through empty
 * virtual hooks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Regions;
using MILAVEX.CaseDesigner.Common.Licensing;
using ValidationResult = System.ComponentModel.DataAnnotations.ValidationResult;

namespace MILAVEX.CaseDesigner.Core;

public abstract class ViewModelBase : BindableBase, IConfirmNavigationRequest, INavigationAware, IDestructible,
    INotifyDataErrorInfo, ILoadingStateImplementor
{
    private readonly ILicensingService _licensingService;
    protected readonly IEventAggregator _eventAggregator;
    private readonly IKeyboardShortcutService _keyboardShortcutService;
    private readonly ISettingsManager _settingsManager;
    private bool _loading;
    private ILoadingStateService _loadingStateService;
    private bool _currentUserIsAdmin;
    private readonly ErrorsContainer<ValidationResult> _errorsContainer;
    /// <summary>
    /// Static, so every view model reads and writes the same navigation contexts; SetProperty still
    /// raises PropertyChanged only on the instance whose navigation set the value.
    /// </summary>
    private static StringId _currentAppNavigationContext;
    private static StringId _targetAppNavigationContext;
    private string _displayContext = "";

    /// <summary>
    /// Resolves services from ContainerLocator.Container, so the container must be set up before
    /// any derived view model is constructed.
    /// </summary>
    protected ViewModelBase()
    {
        _errorsContainer = new(RaiseErrorsChanged);
        _eventAggregator = ContainerLocator.Container.Resolve<IEventAggregator>();
        _licensingService = ContainerLocator.Container.Resolve<ILicensingService>();
        _keyboardShortcutService = ContainerLocator.Container.Resolve<IKeyboardShortcutService>();
        _settingsManager = ContainerLocator.Container.Resolve<ISettingsManager>();
        _licensingService.LicensingActionResultChanged += LicensingServiceOnLicensingActionResultChanged;
        _keyboardShortcutService.AttachVm(this);
        ConfigureToolPaletteWidth();
        ConfigureLoadingHandler();
        ConfigurAdminStateMonitoring();
        ConfigureValidationErrors();
        ConfigureSettingsManager();
    }

    public void SetLoadingState()
    {
        Loading = true;
    }

    public void ResetLoadingState()
    {
        Loading = false;
    }

    protected void EnableLoadingState()
    {
        // The service is resolved only for ILoadingStateAware view models; for any other view
        // model this and DisableLoadingState do nothing.
        _loadingStateService?.StartLoading();
    }

    protected void DisableLoadingState()
    {
        _loadingStateService?.StopLoading();
    }


    public bool Loading
    {
        get => _loading;
        // Throws NotImplementedException unless the view model implements ILoadingStateAware, so
        // SetLoadingState and ResetLoadingState work only on such view models.
        private set
        {
            if (this is not ILoadingStateAware)
                throw new NotImplementedException(
                    $"Setting the Loading property requires `{GetType().Name}` tp implement the `{nameof(ILoadingStateAware)}` interface!");

            SetProperty(ref _loading, value);
        }
    }

    private void ConfigureLoadingHandler()
    {
        if (this is not ILoadingStateAware vm) return;
        _loadingStateService = ContainerLocator.Container.Resolve<ILoadingStateService>();
        _loadingStateService.AttachVm(vm);
    }

    private void ConfigureToolPaletteWidth()
    {
        if (this is IToolPaletteWidthAware)
        {
            _eventAggregator.GetEvent<UpdateDesiredWidthEvent>().Subscribe(UpDateIToolPaletteAwareDesiredWidth);
        }

        // A palette container publishes its width through UpdateDesiredWidthEvent whenever
        // ToolPaletteWidth changes, and takes widths sent through SetToolPaletteWidthEvent; if a
        // width sent on navigation changes the property, it is echoed back to the width-aware view
        // models.
        if (this is IContainsToolPaletteContainer toolPaletteContainer)
        {
            _eventAggregator.GetEvent<SetToolPaletteWidthEvent>()
                .Subscribe(x => { toolPaletteContainer.ToolPaletteWidth = x; });
            toolPaletteContainer.PropertyChanged += (_, args) =>
            {
                if (args.PropertyName == nameof(IContainsToolPaletteContainer.ToolPaletteWidth))
                {
                    _eventAggregator.GetEvent<UpdateDesiredWidthEvent>()
                        .Publish(toolPaletteContainer.ToolPaletteWidth);
                }
            };
        }
    }

    private void UpDateIToolPaletteAwareDesiredWidth(double newWidth)
    {
        if (this is not IToolPaletteWidthAware vm) return;
        
        // Only the view model whose display context is the current navigation context stores the
        // new width, so inactive views keep their own defaults.
        if ((StringId)DisplayContext == CurrentAppNavigationContext)
        {
            vm.UpdateDefaultToolPaletteWidth(newWidth);
        }
    }

    private void SetToolPaletteWidthOnNavigation()
    {
        if (this is not IToolPaletteWidthAware vm) return;
        if ((StringId)DisplayContext == CurrentAppNavigationContext)
        {
            _eventAggregator.GetEvent<SetToolPaletteWidthEvent>().Publish(vm.GetDesiredToolPaletteWidth());
        }
    }

    private void LicensingServiceOnLicensingActionResultChanged(object sender, LicenseActionEventArgs e)
    {
        UpdateCurrentUserAdminState();
    }

    public System.Globalization.CultureInfo CurrentCulture => Thread.CurrentThread.CurrentCulture;

    public bool CurrentUserIsAdmin
    {
        get => _currentUserIsAdmin;
        set => SetProperty(ref _currentUserIsAdmin, value);
    }

    private void ConfigurAdminStateMonitoring()
    {
        _eventAggregator.GetEvent<ChangeAdminStateEvent>().Subscribe(x => { UpdateCurrentUserAdminState(x); });
    }

    /// <summary>
    /// A value from ChangeAdminStateEvent overrides the licensing check; with null, the IsAdmin
    /// license feature decides. The hook runs even when the value is unchanged.
    /// </summary>
    protected void UpdateCurrentUserAdminState(bool? forceState = null)
    {
        CurrentUserIsAdmin = forceState ?? _licensingService.FeatureEnabled(LicenseFeature.IsAdmin);
        CurrentUserAdminStateChanged(CurrentUserIsAdmin);
    }

    protected virtual void CurrentUserAdminStateChanged(bool isAdmin)
    {
    }

    #region Error Handling

    public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

    private void ConfigureValidationErrors()
    {
        _eventAggregator.GetEvent<DataErrorChangedEvent>().Subscribe(OnValidationErrorChanged);
    }

    public virtual bool HasErrors => _errorsContainer.HasErrors;

    protected void ClearErrors(string activationKeyName)
    {
        _errorsContainer.ClearErrors(activationKeyName);
    }

    protected void SetErrors(string propertyName, params string[] errors)
    {
        // Clearing first means that passing only blank strings leaves the property with no errors,
        // since AddErrors then stores nothing.
        _errorsContainer.ClearErrors(propertyName);
        AddErrors(propertyName, errors);
    }

    /// <summary>
    /// Null and blank messages are dropped; the remaining messages become the property's whole
    /// error set in the container rather than being appended to existing ones.
    /// </summary>
    protected void AddErrors(string propertyName, params string[] errors)
    {
        var nonNullErrors = errors.Where(e => !string.IsNullOrWhiteSpace(e));
        if (nonNullErrors.Count() == 0)
        {
            return;
        }

        _errorsContainer.SetErrors(propertyName,
        nonNullErrors
            .Select(e => new ValidationResult(e))
            .ToHashSet());
    }

    public IEnumerable GetErrors(string propertyName)
    {
        return _errorsContainer.GetErrors(propertyName).Select(vr => vr.ErrorMessage);
    }

    /// <summary>
    /// Besides the binding-facing ErrorsChanged event, publishes DataErrorChangedEvent, which every
    /// view model subscribes to, so OnValidationErrorChanged runs on each subscribed view model,
    /// this one included.
    /// </summary>
    private void RaiseErrorsChanged(string propertyName)
    {
        ErrorsChanged?.Invoke(this, new(propertyName));
        _eventAggregator.GetEvent<DataErrorChangedEvent>().Publish(new(propertyName));
    }

    protected virtual void OnValidationErrorChanged(DataErrorsChangedEventArgs args)
    {
    }

    #endregion


    #region region nav handling

    protected virtual bool CanNavigate(NavigationContext navigationContext)
    {
        return true;
    }

    /// <summary>
    /// Answers synchronously; passing false to the callback makes Prism cancel the navigation.
    /// </summary>
    public void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
    {
        continuationCallback(CanNavigate(navigationContext));
    }

    /// <summary>
    /// Returning true lets Prism reuse this instance for any request to its view instead of
    /// creating a new one.
    /// </summary>
    public virtual bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    void INavigationAware.OnNavigatedFrom(NavigationContext navigationContext)
    {
        // Records where navigation is heading before the derived hook runs, so overrides can read
        // TargetAppNavigationContext.
        navigationContext.Parameters.TryGetValue("Id", out string displayContext);
        TargetAppNavigationContext = StringId.Create(displayContext);
        OnNavigatedFrom(navigationContext);
    }

    protected virtual void OnNavigatedFrom(NavigationContext navigationContext)
    {

    }

    void INavigationAware.OnNavigatedTo(NavigationContext navigationContext)
    {
        // The display context and the shared current context are both set from the Id parameter
        // before the palette width and admin state are refreshed, because those checks compare the
        // two; the derived hook runs last.
        navigationContext.Parameters.TryGetValue("Id", out string displayContext);
        DisplayContext = displayContext;
        CurrentAppNavigationContext = StringId.Create(displayContext);
        SetToolPaletteWidthOnNavigation();
        UpdateCurrentUserAdminState();
        OnNavigatedTo(navigationContext);
    }

    protected virtual void OnNavigatedTo(NavigationContext navigationContext)
    {
    }

    public string DisplayContext
    {
        get => _displayContext;
        private set => SetProperty(ref _displayContext, value);
    }

    protected StringId CurrentAppNavigationContext
    {
        get => _currentAppNavigationContext;
        private set => SetProperty(ref _currentAppNavigationContext, value);
    }

    protected StringId TargetAppNavigationContext
    {
        get => _targetAppNavigationContext;
        private set => SetProperty(ref _targetAppNavigationContext, value);
    }

    protected bool IsDisplayContextCurrentlyActive =>
        (StringId)DisplayContext == CurrentAppNavigationContext;

    #endregion

    public virtual void Destroy()
    {

    }

    /// <summary>
    /// Detaches the licensing and settings handlers attached in the constructor; overriding classes
    /// keep this by calling base.Dispose.
    /// </summary>
    public virtual void Dispose()
    {
        _licensingService.LicensingActionResultChanged -= LicensingServiceOnLicensingActionResultChanged;
        _settingsManager.SettingsSaved -= SettingsSavedInternal;
    }

    private void ConfigureSettingsManager()
    {
        _settingsManager.SettingsSaved += SettingsSavedInternal;
    }

    /// <summary>
    /// Raises a change for CurrentCulture so bindings reread the thread culture, which the saved
    /// settings may have changed, then calls the derived hook.
    /// </summary>
    private void SettingsSavedInternal(object sender, SettingsSavedEventArgs e)
    {
        RaisePropertyChanged(nameof(CurrentCulture));
        SettingsSaved(sender, e);
    }

    protected virtual void SettingsSaved(object sender, SettingsSavedEventArgs e)
    {

    }

}
