using Prism.Ioc;
using Prism.Modularity;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Base of the screen modules. A screen is a content view with a tool palette view: both are
/// registered for navigation under their type names and the screen is added to the navigation
/// service under its id, with a main toolbar button for AddNavigationButton.
/// </summary>
public abstract class ModuleBase(INavigationService navigationService) : IModule
{
    private IContainerRegistry? _containerRegistry;

    void IModule.RegisterTypes(IContainerRegistry containerRegistry)
    {
        _containerRegistry = containerRegistry;
        RegisterTypes(containerRegistry);
    }

    void IModule.OnInitialized(IContainerProvider containerProvider)
    {
        OnInitialized(containerProvider);
        PreLoadExpensiveObjects(containerProvider);
    }

    protected virtual void RegisterTypes(IContainerRegistry containerRegistry) { }

    protected virtual void OnInitialized(IContainerProvider containerProvider) { }

    protected virtual void PreLoadExpensiveObjects(IContainerProvider containerProvider) { }

    protected NavigationItem AddNavigationItem<TContent, TPalette>(StringId id) =>
        AddScreen<TContent, TPalette>(id, createMainToolbarButton: false, buttonCaption: null, iconName: null);

    /// <summary>
    /// The style arguments and isDefault are accepted as the modules pass them; the navigation item
    /// has no place for them.
    /// </summary>
    protected NavigationItem AddNavigationButton<TContent, TPalette>(StringId id, string? toolPaletteStyle = null, string? toolActivePaletteStyle = null,
        string? caption = null, bool isEnabled = true, string? iconName = null, bool isDefault = false, string? title = null, string? toolbarElementStyle = null)
    {
        var item = AddScreen<TContent, TPalette>(id, createMainToolbarButton: true, buttonCaption: caption ?? title, iconName);
        item.Enabled = isEnabled;
        return item;
    }

    private NavigationItem AddScreen<TContent, TPalette>(StringId id, bool createMainToolbarButton, string? buttonCaption, string? iconName)
    {
        var registry = _containerRegistry ?? (IContainerRegistry)ContainerLocator.Container;
        registry.RegisterForNavigation<TContent>();
        registry.RegisterForNavigation<TPalette>();
        return navigationService.AddNavigationItem(id, typeof(TPalette).Name, typeof(TContent).Name, createMainToolbarButton,
            reactToDocumentAvailability: false, buttonCaption, iconName);
    }
}
