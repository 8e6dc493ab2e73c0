using System;
using System.Collections.ObjectModel;
using MILAVEX.CaseDesigner.Core.Units;
using Prism.Mvvm;

namespace MILAVEX.CaseDesigner.Core.Menu.Controls;

/// <summary>
/// Grouping model for menu sections.
/// </summary>
public class MenuSectionViewModel : BindableBase, IEquatable<MenuSectionViewModel>
{
    /// <summary>
    /// Private instance of an observable collection.
    /// </summary>
    private readonly ObservableCollection<IInputViewModelBase> _internalVmCollection = [];

    private bool _enabled;
    private bool _expanded;

    /// <summary>
    /// Determines if the menu item should be collapsible and if it should show an expander.
    /// </summary>
    private bool _collapsible = true;

    private bool _visible;

    public MenuSectionViewModel(MenuSection menuSection)
    {
        MenuSectionModel = menuSection;
        _enabled = menuSection.Enabled;
        _visible = menuSection.Visible;

        // The wrapper is created once over the private list, so reloading or patching items never
        // replaces the collection the view is bound to.
        MenuItemViewModels = new ReadOnlyObservableCollection<IInputViewModelBase>(_internalVmCollection);
        // Runs after the wrapper exists; an unknown item type throws here and the section is never
        // constructed.
        LoadMenuItems();
    }

    /// <summary>
    /// Section Model that this view model is wrapping.
    /// </summary>
    public MenuSection MenuSectionModel { get;  }

    /// <summary>
    /// Should the menu item be displayed as enabled.
    /// </summary>
    public bool Enabled
    {
        get => _enabled;
        set => SetProperty(ref _enabled, value);
    }

    /// <summary>
    /// Indicates whether the menu section should be displayed.
    /// </summary>
    public bool Visible
    {
        get => _visible;
        set => SetProperty(ref _visible, value);
    }
    
    /// <summary>
    /// Property that denotes if a grouping is expanded or not.
    /// </summary>
    public bool Expanded
    {
        get => _expanded;
        set => SetProperty(ref _expanded, value);
    }

    /// <summary>
    /// Should the multiple menu item group be collapsible an should it show its expander; or should all controls be shown
    /// all of the time?
    /// </summary>
    public bool Collapsible
    {
        get => _collapsible;
        set => SetProperty(ref _collapsible, value);
    }

    /// <summary>
    /// Returns the title of the group for menu items or null if the group title should be collapsed when null.
    /// </summary>
    public string? GroupTitle => MenuSectionModel.Title.IsNullOrEmpty() ? null : MenuSectionModel.Title;

    /// <summary>
    /// Header image key for header items.
    /// </summary>
    public string HeaderImage => $"{MenuSectionModel.IconName ?? MenuSectionModel.Title}DrawingImage";
    
    /// <summary>
    /// A collection of MenuItems that can be bound to.
    /// </summary>
    public ReadOnlyObservableCollection<IInputViewModelBase> MenuItemViewModels { get; }

    /// <summary>
    /// Patches the view model MenuItem collection based on a new model.
    /// </summary>
    /// <param name="menuSection">Updated menu section model.</param>
    public void PatchMenuItems(MenuSection menuSection)
    {
        Enabled = menuSection.Enabled;
        Visible = menuSection.Visible;

        foreach (var menuItemViewModel in MenuItemViewModels)
        {
            // Items are matched by BindingName; when the new model has no item with that name,
            // null is passed on to the item view model.
            var updatedMenuItem = menuSection.MenuItems.FirstOrDefault(x => x.BindingName == menuItemViewModel.BindingName);
            menuItemViewModel.PatchMenuItemState(updatedMenuItem);
        }
    }

    /// <summary>
    /// Disposes and clears all the menu items.
    /// </summary>
    private void DisposeAndClearMenuItems()
    {
        foreach (var viewModel in _internalVmCollection)
        {
            viewModel.Dispose();
        }
    }

    /// <summary>
    /// Loads MenuItems into ViewModels.
    /// </summary>
    private void LoadMenuItems()
    {
        // Called before any item is added, so it only disposes; the list is not emptied here.
        DisposeAndClearMenuItems();

        foreach (var menuItem in MenuSectionModel.MenuItems)
        {
            switch (menuItem.MenuItemType)
            {
                case MenuItemType.TextInput:
                    _internalVmCollection.Add(new TextInputViewModel((TextMenuItem)menuItem));
                    break;
                // Label items reuse the text input view model and behave like an editable text
                // value.
                case MenuItemType.LabelInput:
                    _internalVmCollection.Add(new TextInputViewModel((TextMenuItem)menuItem));
                    break;
                case MenuItemType.NumberInput:
                    _internalVmCollection.Add(new NumberInputViewModel((NumericMenuItem)menuItem));
                    break;
                case MenuItemType.CheckInput:
                    _internalVmCollection.Add(new CheckInputViewModel((CheckMenuItem)menuItem));
                    break;
                case MenuItemType.RackUnitHeightInput:
                    _internalVmCollection.Add(new RackUnitHeightInputViewModel((RackUnitHeightMenuItem)menuItem));
                    break;
                // Dropdowns and both grid kinds share one view model, so each must be a
                // GridMenuItem or the cast throws.
                case MenuItemType.DropdownInput:
                case MenuItemType.SelectGridInput:
                case MenuItemType.ItemGridInput:
                    _internalVmCollection.Add(new GridInputViewModel((GridMenuItem)menuItem));
                    break;
                default:
                    //dev error not a user error
                    throw new ArgumentOutOfRangeException(nameof(menuItem.MenuItemType), $"Support for {nameof(MenuItemType)} {menuItem.MenuItemType} is not implemented yet");
            }
        }
    }

    /// <summary>
    /// Dispose method to unsubscribe and cleanup data.
    /// </summary>
    public void Dispose()
    {
        DisposeAndClearMenuItems();
    }
    
    public bool Equals(MenuSectionViewModel? obj)
    {
        // Two section view models are equal when they wrap equal section models, which keeps this
        // consistent with GetHashCode.
        return obj?.MenuSectionModel.Equals(MenuSectionModel) ?? false;
    }

    public override int GetHashCode()
    {
        return MenuSectionModel.GetHashCode();
    }

    public override bool Equals(object? obj)
    {
        return Equals(obj as MenuSectionViewModel);
    }
}
