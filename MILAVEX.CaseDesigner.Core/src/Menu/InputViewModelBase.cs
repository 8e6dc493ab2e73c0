/*
 * Generic base for menu input view models that keeps a typed Value in step with a named parameter
 * of the active document. The constructor resolves the document manager, general settings and
 * logger, then assigns the menu item, which pulls the title, flags and starting value. Local edits
 * go through UpdateParameterValue, which raises PropertyChanged and starts a fire-and-forget write
 * to the document. Document-side changes arrive through ActiveDocumentParametersChanged and are
 * copied back into Value. Dispose detaches both event subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using AsyncAwaitBestPractices;
using MILAVEX.CaseDesigner.Core.Menu.Controls;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Core.Units;
using MILAVEX.CaseDesigner.Models;
using Prism.Ioc;
using Prism.Logging;
using Prism.Regions;

namespace MILAVEX.CaseDesigner.Core.Menu;

/// <summary>
/// Prism keeps this view model alive in its region after navigating away instead of discarding it.
/// </summary>
[RegionMemberLifetime(KeepAlive = true)]
public abstract class InputViewModelBase<T> : ViewModelBase, IInputViewModelBase
{
    private readonly IDocumentManagerService _documentManager;
    private bool _enabled;
    private IMenuItem _menuItem;
    private string _title;
    private string _suffix;
    /// <summary>
    /// Protected so that derived Value properties can keep their state here and pass it by ref to
    /// UpdateParameterValue.
    /// </summary>
    protected T _value;
    private bool _isVisible;
    private readonly GeneralSettings _settings;
    private readonly ILogger _iLogger;
    private string _iconName;

    protected InputViewModelBase(IMenuItem menuItem)
    {
        _documentManager = ContainerLocator.Container.Resolve<IDocumentManagerService>();
        IEnumerable<ISettings> cdm = ContainerLocator.Container.Resolve<IEnumerable<ISettings>>();
        // GeneralSettings may be missing and _settings may then be null, so every later use of
        // _settings checks for null first.
        _settings = cdm == null ? null : SettingsSetup.GetByTypeOrDefault<GeneralSettings>(cdm);
        _iLogger = ContainerLocator.Container.Resolve<ILogger>();
        // Must come after _documentManager is resolved, because the MenuItem setter reads the
        // parameter value from it.
        MenuItem = menuItem;
        MenuItemType = menuItem.MenuItemType;
        _documentManager.ActiveDocumentParametersChanged += DocumentParametersChangedHandler;

        if (_settings != null)
        {
            _settings.PropertyChanged += SettingsOnPropertyChanged;
        }
    }

    private void SettingsOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Settings change names are relayed as this object's own, so a change named UnitSystem
        // refreshes bindings to UnitSystem here.
        RaisePropertyChanged(e.PropertyName);
    }

    public override void Dispose()
    {
        if (_settings != null)
        {
            _settings.PropertyChanged -= SettingsOnPropertyChanged;
        }
        _documentManager.ActiveDocumentParametersChanged -= DocumentParametersChangedHandler;
        base.Dispose();
    }

    private IMenuItem MenuItem
    {
        get => _menuItem;
        set
        {
            // When SetProperty reports no change, none of the values below are pulled again.
            if (!SetProperty(ref _menuItem, value)) return;
            BindingName = _menuItem?.BindingName;
            Title = _menuItem?.Title;
            // The derived setters pass this through UpdateParameterValue, so a value that differs
            // from the current one is also sent back to the document.
            Value = _documentManager.GetParameterValue<T>(_menuItem?.BindingName);
            // Without a menu item, the input ends up disabled but visible.
            Enabled = _menuItem?.Enabled ?? false;
            Visible = _menuItem?.Visible ?? true;
            IconName = _menuItem?.IconName;
            Suffix = _menuItem?.Suffix;
        }
    }

    public MenuItemType MenuItemType { get; }

    /// <summary>
    /// Falls back to Metric when no GeneralSettings was found.
    /// </summary>
    public UnitSystem UnitSystem => _settings?.UnitSystem ?? UnitSystem.Metric;

    public string IconName
    {
        get => _iconName;
        set => SetProperty(ref _iconName, value);
    }
    public bool Enabled
    {
        get => _enabled;
        set => SetProperty(ref _enabled, value);
    }

    public bool Visible
    {
        get => _isVisible;
        set => SetProperty(ref _isVisible, value);
    }

    public string Title
    {
        get => _title;
        set => SetProperty(ref _title, value);
    }
    public string Suffix
    {
        get => _suffix;
        set => SetProperty(ref _suffix, value);
    }

    public string BindingName { get; private set; }

    public void ForceUpdateParameterValue()
    {
        try
        {
            // Runs only when a binding name exists and the menu item allows forced updates; it
            // writes the current Value with force set.
            if (MenuItem?.BindingName != null && _menuItem.EnableForceValueUpdate)
            {
                _documentManager.SetParameterValueAsync(MenuItem.BindingName, Value, force: true)
                           .SafeFireAndForget();
            }
        }
        catch (Exception ex)
        {
            // Only exceptions thrown while starting the call are caught here, because the returned
            // task is not awaited.
            _iLogger.Log(ex);
        }
    }

    /// <summary>
    /// Returns false when the value is unchanged or an exception is logged. It returns true after a
    /// change even when there is no binding name to write.
    /// </summary>
    protected bool UpdateParameterValue(ref T storage, T value, [CallerMemberName] string propertyName = null)
    {
        try
        {
            if (!SetProperty(ref storage, value, propertyName)) return false;

            if (MenuItem?.BindingName != null)
            {
                _documentManager.SetParameterValueAsync(MenuItem.BindingName, value)
                           .SafeFireAndForget();
            }
        }
        catch (Exception ex)
        {
            _iLogger.Log(ex);
            return false;
        }

        return true;
    }

    private void DocumentParametersChangedHandler(object sender, ITemplateParameters e)
    {
        // Only a change set that contains this input's binding name updates Value. An equal value
        // stops at SetProperty, so it is not written back to the document.
        if (e.Find(BindingName) != null)
        {
            Value = e.GetValueOrDefault<T>(MenuItem.BindingName);
        }
    }

    public void PatchMenuItemState(IMenuItem menuItem)
    {
        // Reassigning the same menu item refreshes nothing, but PatchProperties is called in every
        // case.
        MenuItem = menuItem;

        PatchProperties(menuItem);
    }

    protected virtual void PatchProperties(IMenuItem menuItem)
    {

    }

    /// <summary>
    /// The shown derived classes route the setter through UpdateParameterValue.
    /// </summary>
    public abstract T Value { get; set; }
}
