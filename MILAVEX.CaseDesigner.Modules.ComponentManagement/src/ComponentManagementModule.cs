/*
 * A Prism module that registers the designer service and component manager as singletons and maps
 * the main and palette component-manager views to their view models. After initialization it adds
 * a catalog navigation button for those two views, and it wraps the base preloading step in timing
 * logs.
 */
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Modules.ComponentManagement.Menu;
using MILAVEX.CaseDesigner.Modules.ComponentManagement.Views;

namespace MILAVEX.CaseDesigner.Modules.ComponentManagement;

public class ComponentManagementModule : ModuleBase
{
   public ComponentManagementModule(INavigationService navigationService)
      : base(navigationService)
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
      AddNavigationButton<ComponentManagerMainView, ComponentManagerPaletteView>(NavigationIds.NavCatalog);
   }

   protected override void RegisterTypes(IContainerRegistry containerRegistry)
   {
      // As singletons, every consumer resolves the same ComponentManager, so the views share one
      // current component store and its events.
      containerRegistry.RegisterSingleton<IDesignerService, DesignerService>();
      containerRegistry.RegisterSingleton<IComponentManager, ComponentManager>();
      ViewModelLocationProvider.Register<ComponentManagerMainView, ViewModels.ComponentManagerMainViewModel>();
      ViewModelLocationProvider.Register<ComponentManagerPaletteView, ComponentManagerPaletteViewModel>();

   }
}
