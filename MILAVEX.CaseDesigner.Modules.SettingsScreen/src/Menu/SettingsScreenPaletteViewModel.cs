/*
 * Drives the settings palette: one SectionButton per visible settings section plus a fixed Data
 * Transfer button, with the active one highlighted, and a save command. The active section arrives
 * either from navigation parameters or from a button callback. SetActiveSection pushes it to every
 * button and keeps it in _activeSection. Save is enabled only while the manager reports unsaved
 * changes and no errors in the active section, and the save shortcut runs the same command.
 */
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Core.Settings.Models;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using System.Collections;
using System.Collections.ObjectModel;

namespace MILAVEX.CaseDesigner.Modules.SettingsScreen.Menu;

internal class SettingsScreenPaletteViewModel : ViewModelBase, IToolPaletteWidthAware, IKeyboardShortcutAware
{
    private readonly INavigationService _navigationService;
    private readonly ISettingsManager _settingsManager;
    private readonly IPopupDialogService _popupDialogService;

    private SettingsSection _activeSection;
    public DelegateCommand SaveSettingsCommand { get; }
    public ObservableCollection<SectionButton> SectionButtons { get; private set; }
    private double _desiredToolPaletteWidth = 100;

    public SettingsScreenPaletteViewModel(
        IEnumerable<ISettings> allSettings,
        INavigationService navigationService,
        ISettingsManager settingsManager,
        IPopupDialogService popupDialogService
    )
    {
        _navigationService = navigationService;
        _settingsManager = settingsManager;
        _popupDialogService = popupDialogService;

        SaveSettingsCommand = new DelegateCommand(SaveSettingsCommandHandler, CanExecuteSaveSettings);

        // A manager change can flip either HasUnsavedChanges or HasErrors, so every property
        // change re-queries CanExecute.
        _settingsManager.PropertyChanged += delegate { SaveSettingsCommand.RaiseCanExecuteChanged(); };

        SetupButtonCollection(allSettings);
    }

    public void HandleKeyboardShortcut(IKeyboardShortcutEvent e)
    {
        // The display-context check keeps the shortcut from saving while this screen is not the
        // one shown.
        if (e is SaveShortcutEvent
         && SaveSettingsCommand.CanExecute()
         && IsDisplayContextCurrentlyActive)
        {
            SaveSettingsCommand.Execute();
        }
    }

    protected override void OnNavigatedTo(NavigationContext navigationContext)
    {
        var navParamSection = navigationContext.Parameters.GetValue<SettingsSection>(NavigationParamKeys.SectionName);

        // A missing parameter gives null, which SetActiveSection turns into the first button's
        // section.
        SetActiveSection(navParamSection);
    }

    private bool CanExecuteSaveSettings() => !_settingsManager.HasErrors(_activeSection) && _settingsManager.HasUnsavedChanges;

    private void SetupButtonCollection(IEnumerable<ISettings> allSettings)
    {
        // Distinct after OrderBy keeps one entry per section in SortIndex order, so several
        // settings objects sharing a section produce a single button.
        var sections = allSettings
            .Where(x => x.IsVisibleInUI)
            .Select(x => x.Section)
            .OrderBy(x => x.SortIndex)
            .Distinct();

        var newButtons = new ObservableCollection<SectionButton>();
        foreach (var sectionButton in sections.Select(x => new SectionButton(x, _navigationService, NavigationIds.NavSettings, (success, section) =>
        {
            // On failure the previous section is re-applied, undoing the button's own early
            // highlight; e.g. clicking Construction while on General, with navigation refused,
            // leaves General active.
            SetActiveSection(success ? section : _activeSection);
        })))
        {
            newButtons.Add(sectionButton);
        }
        // The Data Transfer button goes after the sorted buttons whatever its SortIndex of 100,
        // and because it is always added the list is never empty, so First below cannot throw.
        newButtons.Add(CreateDataTransferSectionButton());
        SectionButtons = newButtons;

        SetActiveSection(SectionButtons.First().Section()); // We expect sections to be available, since settings are not unloaded
    }

    private SectionButton CreateDataTransferSectionButton()
    {
        var section = new SettingsSection(NavigationIds.NavSettings, "Data Transfer", "DataTransferSettingsDrawingImage", 100);
        return new(section, _navigationService, NavigationIds.NavSettings, (success, section) =>
        {
            SetActiveSection(success ? section : _activeSection);
        });
    }

    private void SetActiveSection(SettingsSection section)
    {
        if (section is null)
        {
            section = SectionButtons.FirstOrDefault()?.Section();
        }

        foreach (var button in SectionButtons)
        {
            button.SetActiveSection(section);
        }

        // Stored after the buttons are updated; the failure branch of the button callbacks reads
        // it as the section to restore.
        _activeSection = section;
    }

    private void SaveSettingsCommandHandler()
    {
        _settingsManager.SaveSettings();

        _popupDialogService.PopupSuccessMessage("Settings saved successfully");
    }

    public void UpdateDefaultToolPaletteWidth(double newWidth)
    {
        _desiredToolPaletteWidth = newWidth;
    }

    public double GetDesiredToolPaletteWidth() => _desiredToolPaletteWidth;
}
