/*
 * Prism module for the home screen. It registers a navigation button that pairs the main view with
 * its palette view, binds the palette view to PaletteButtonViewModel, and resolves the MRU list
 * service once the module is initialized.
 */
#region Using Directives

using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.DataServices;
using MILAVEX.CaseDesigner.Modules.HomeScreen.Menu;
using MILAVEX.CaseDesigner.Modules.HomeScreen.Views;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;
using Prism.Regions;

#endregion

namespace MILAVEX.CaseDesigner.Modules.HomeScreen;

public class HomeScreenModule : ModuleBase
{
    public HomeScreenModule(INavigationService navigationService)
        : base(navigationService) { }

    protected override void OnInitialized(IContainerProvider containerProvider)
    {
        //register navigation buttons
        AddNavigationButton<HomeScreenMainView, HomeScreenPaletteView>(NavigationIds.NavHome);

        //load mru items into menu
        containerProvider.Resolve<IMruListService>();
    }

    protected override void RegisterTypes(IContainerRegistry containerRegistry)
    {
        // Registering the mapping explicitly makes the view model locator use
        // PaletteButtonViewModel for this view instead of finding one by naming convention.
        ViewModelLocationProvider.Register<HomeScreenPaletteView, PaletteButtonViewModel>();
    }
}
