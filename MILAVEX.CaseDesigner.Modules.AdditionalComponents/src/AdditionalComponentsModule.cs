/*
 * Plugs the additional-components feature into the Prism host: it registers one shared
 * IAdditionalComponentsCommands instance, then adds a navigation button that pairs the main view
 * with its palette view. Because the commands are a singleton, the palette, the main view and the
 * view model all reach the same command objects.
 */
using Prism.Ioc;
using MILAVEX.CaseDesigner.Modules.AdditionalComponents.Core.Commands;
using MILAVEX.CaseDesigner.Modules.AdditionalComponents.Menu;
using MILAVEX.CaseDesigner.Modules.AdditionalComponents.Views;
using MILAVEX.CaseDesigner.Core;

namespace MILAVEX.CaseDesigner.Modules.AdditionalComponents;

public class AdditionalComponentsModule(INavigationService navigationService) : ModuleBase(navigationService)
{
    protected override void PreLoadExpensiveObjects(IContainerProvider containerProvider)
    {
        TimingLogger.StartTimingLogger(this);
        // Wrapped in the timing calls so the base preload cost of this module shows up in the
        // timing log.
        base.PreLoadExpensiveObjects(containerProvider);
        TimingLogger.StopTimingLogger(this);
    }

    protected override void OnInitialized(IContainerProvider containerProvider)
    {
        AddNavigationButton<AdditionalComponentsMainView, AdditionalComponentsPaletteView>(NavigationIds.NavAdditionalComponents
            , toolPaletteStyle: null
            , toolActivePaletteStyle: null
            , caption: "Additional Components"
            , isEnabled: true
            , null);
    }

    protected override void RegisterTypes(IContainerRegistry containerRegistry)
    {
        containerRegistry.RegisterSingleton<IAdditionalComponentsCommands, AdditionalComponentsCommands>();
    }
}
