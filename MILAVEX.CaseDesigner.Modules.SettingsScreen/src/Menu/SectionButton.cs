/*
 * Presents one settings section as a bindable palette button. Its command marks the button active
 * and navigates to the settings view with the section passed as the SectionName parameter. It then
 * hands the navigation result and the section to the owner's callback, which pushes the final
 * active section back into every button through SetActiveSection.
 */
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.Settings.Models;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

namespace MILAVEX.CaseDesigner.Modules.SettingsScreen.Menu;

public class SectionButton : BindableBase
{
    private bool _isActive;
    private readonly SettingsSection _section;
    private readonly INavigationService _navigationService;
    private readonly StringId _navigationId;
    private readonly Action<bool, SettingsSection> _buttonClickCallback;

    /// <summary>
    /// For example, a section titled General shows as General Settings.
    /// </summary>
    public string Title => _section.Title + " Settings";
    public int SortIndex => _section.SortIndex;
    public string DrawingImageResourceName => _section.DrawingImageResourceName;

    public bool IsActive
    {
        get => _isActive;
        private set
        {
            _isActive = value;
            RaisePropertyChanged();
        }
    }

    public DelegateCommand SelectSectionCommand { get; }

    public SectionButton(SettingsSection section, INavigationService navigationService, StringId navigationId, Action<bool, SettingsSection> buttonClickCallback)
    {
        _section = section;
        SelectSectionCommand = new DelegateCommand(SelectSectionCommandHandler);
        _navigationService = navigationService;
        _navigationId = navigationId;
        _buttonClickCallback = buttonClickCallback;
    }

    public SettingsSection Section() => _section;

    /// <summary>
    /// A null section deactivates the button; otherwise the button is active only when the given
    /// section equals its own.
    /// </summary>
    public void SetActiveSection(SettingsSection section)
    {
        if (section == null)
        {
            IsActive = false;
            return;
        }

        IsActive = _section == section;
    }

    private void SelectSectionCommandHandler()
    {
        // The highlight is set before navigating, so after a failed navigation the callback has to
        // move it back.
        SetActiveSection(_section);

        var navParams = new NavigationParameters { { NavigationParamKeys.SectionName, _section } };
        bool navigationSuccess = _navigationService.NavigateTo(_navigationId, navParams);
        _buttonClickCallback?.Invoke(navigationSuccess, _section);
    }
}
