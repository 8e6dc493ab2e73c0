/*
 * Prism module for the settings screen. It times the base pre-loading, adds a navigation button
 * that pairs the settings main view with its palette view, and registers the palette view model.
 */
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Modules.SettingsScreen.Menu;
using MILAVEX.CaseDesigner.Modules.SettingsScreen.Views;
using Prism.Ioc;

namespace MILAVEX.CaseDesigner.Modules.SettingsScreen;

public class SettingsScreenModule : ModuleBase
{
    public SettingsScreenModule(INavigationService navigationService) : base(navigationService)
    {
    }

    protected override void PreLoadExpensiveObjects(IContainerProvider containerProvider)
    {
        TimingLogger.StartTimingLogger(this);
        base.PreLoadExpensiveObjects(containerProvider);
        TimingLogger.StopTimingLogger(this);
    }

    protected override void OnInitialized(IContainerProvider containerProvider)
    {
        AddNavigationButton<SettingsScreenMainView, SettingsScreenPaletteView>(NavigationIds.NavSettings);
    }

    protected override void RegisterTypes(IContainerRegistry containerRegistry)
    {
        // As a singleton registration, every resolution through the container shares one palette
        // view model instance.
        containerRegistry.RegisterSingleton<SettingsScreenPaletteViewModel>();
    }
}
