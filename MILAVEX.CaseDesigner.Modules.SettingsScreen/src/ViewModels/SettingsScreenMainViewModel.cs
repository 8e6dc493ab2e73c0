/*
 * Backs the main settings view: it shows the settings objects of one section at a time and handles
 * save, revert and the check on leaving the screen. Navigation supplies the section, and
 * UpdateSettingsDisplay refills Settings with that section's visible settings, loading the
 * fastener lookup first for the construction section. Save is enabled only while every settings
 * object implementing IDataErrorInfo has a blank Error, re-checked on each settings
 * PropertyChanged. Leaving is refused while the current section has errors, and after a yes/no
 * prompt unsaved changes are either saved or reverted.
 */
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.DataServices;
using MILAVEX.CaseDesigner.Core.Dialogs;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Core.Settings.Models;
using MILAVEX.CaseDesigner.Core.Units;
using MILAVEX.CaseDesigner.Models;
using Prism.Commands;
using Prism.Regions;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace MILAVEX.CaseDesigner.Modules.SettingsScreen.ViewModels;

public class SettingsScreenMainViewModel : ViewModelBase
{
    private readonly List<ISettings> _allSettings;
    public ObservableCollection<IComboBoxItem> FastenerLookupItems { get; } = [];

    public ObservableCollection<ISettings> Settings { get; } = [];

    private SettingsSection _currentSection;
    private readonly ISettingsManager _settingsManager;
    private readonly IPopupDialogService _popupDialogService;
    private readonly IMessageDialogService _messageDialogService;
    private readonly IComponentDataService _componentDataService;

    public SettingsScreenMainViewModel(
        ISettingsManager settingsManager,
        IEnumerable<ISettings> allSettings,
        IPopupDialogService popupDialogService,
        IMessageDialogService messageDialogService,
        IComponentDataService componentDataService
        )
    {
        _settingsManager = settingsManager;
        _popupDialogService = popupDialogService;
        _messageDialogService = messageDialogService;
        _componentDataService = componentDataService;
        // Sorted by Sort once, so the fallback section and the Settings list both follow that
        // order.
        _allSettings = new(allSettings.OrderBy(x => x.Sort));

        var saveCommand = new DelegateCommand(SaveSettingsCommandHandler, CanSaveSettings);
        SaveSettingsCommand = saveCommand;
        foreach (var settings in _allSettings)
        {
            settings.PropertyChanged += (_, e) =>
            {
                // DxfGenerationSettings refreshes Error only when its indexer is read, which the
                // property grid does after this handler; read it first so CanSaveSettings sees
                // the current Error rather than the previous one.
                if (!string.IsNullOrEmpty(e.PropertyName))
                    _ = settings[e.PropertyName];
                saveCommand.RaiseCanExecuteChanged();
            };
        }
        RevertSettingsCommand = new DelegateCommand(RevertSettings);
    }

    private void LoadFastenersLookup()
    {
        // Any exception from the fetch is caught and ignored, so the screen still loads, with an
        // empty list if the fetch itself failed.
        try
        {
            FastenerLookupItems.Clear();

            if (_componentDataService == null)
            {
                return;
            }

            // Running the async call on the thread pool before blocking keeps its continuations
            // off the UI thread's context, avoiding the usual deadlock of waiting on it there.
            var fasteners = Task.Run(() => _componentDataService.GetByCategoriesAsync([ComponentCategory.Fasteners]))
            .GetAwaiter()
            .GetResult()
            .Select(c => c.ToExtendedLookupOption());
            FastenerLookupItems.AddRange(fasteners);
        }
        catch (Exception)
        {
        }
    }

    public UnitSystem UnitSystem => SettingsSetup.GetByTypeOrDefault<GeneralSettings>(_allSettings).UnitSystem;

    /// <summary>
    /// Only English selects the imperial mask, which allows one to three decimals; every other unit
    /// system gets the metric mask, which allows one or two.
    /// </summary>
    public string RelativeLengthMask => UnitSystem != UnitSystem.English
                                                       ? $"##0.0# {UnitSets.Length.MetricAbbreviation}"
                                                       : $"#0.0## {UnitSets.Length.ImperialAbbreviation}";

    #region Settings Commands

    public ICommand SaveSettingsCommand { get; }

    public ICommand RevertSettingsCommand { get; }

    private void RevertSettings()
    {
        // Reloading discards the edits, then the current section is rebuilt so the grid reflects
        // the reloaded state.
        _settingsManager.LoadSettings();

        UpdateSettingsDisplay(_currentSection);
    }

    /// <summary>
    /// Unlike the palette's check, this covers every settings object, not just the active section.
    /// </summary>
    private bool CanSaveSettings() => _allSettings.OfType<IDataErrorInfo>().All(e => string.IsNullOrWhiteSpace(e.Error));

    private void SaveSettingsCommandHandler()
    {
        _settingsManager.SaveSettings();

        _popupDialogService.PopupSuccessMessage("Settings saved successfully");
    }

    private void UpdateSettingsDisplay(SettingsSection section)
    {
        if (_allSettings.IsNotUsable())
        {
            return;
        }

        // A null section, as from navigation without a parameter, falls back to the section of the
        // first visible settings object in Sort order.
        section ??= _allSettings.First(a => a.IsVisibleInUI).Section;

        _currentSection = section;

        Settings.Clear();

        if (section == SettingSections.ConstructionSection)
        {
            // Filled before Settings is repopulated, so the lookup items are in place when the
            // construction settings appear.
            LoadFastenersLookup();
        }

        Settings.AddRange(_allSettings.Where(x => x.Section == section && x.IsVisibleInUI));
    }

    #endregion Settings Commands

    #region Navigation

    protected override void OnNavigatedTo(NavigationContext navigationContext)
    {
        var sectionName = navigationContext.Parameters.GetValue<SettingsSection>(NavigationParamKeys.SectionName);

        UpdateSettingsDisplay(sectionName);
    }

    protected override bool CanNavigate(NavigationContext navigationContext)
    {
        // Leaving is blocked only when both checks agree that the current section has errors.
        if (_settingsManager.HasErrors(_currentSection)
         && _settingsManager.SectionsWithErrors.Any(s => s == _currentSection))
        {
            _messageDialogService.Show(
                "There are errors in your settings. Please correct them before leaving.",
                "Warning",
                MessageBoxIcon.Warning);

            return false;
        }

        if (_settingsManager.HasUnsavedChanges)
        {
            var messageResult = _messageDialogService.ShowYesNo(
                "Some changes have not been saved yet. Save them now?",
                "Unsaved changes",
                MessageBoxIcon.Question);

            // Only an explicit No reverts; any other result saves, and in both cases navigation
            // proceeds.
            if (messageResult == MessageDialogResult.No)
            {
                RevertSettings();
                return true;
            }

            _settingsManager.SaveSettings();
        }

        return true;
    }

    #endregion Navigation
}
