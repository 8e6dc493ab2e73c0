/*
 * Prism module that wires the model rendering feature into the application. RegisterTypes fills
 * the container with the modeler, the renderer services, the modeling services and two dialogs.
 * PreLoadExpensiveObjects builds the design surface view inside a timing log. OnInitialized adds
 * five navigation buttons, each pairing that design surface with one tool palette.
 */
using MILAVEX.CaseDesigner.Core;
using Prism.Ioc;
using MILAVEX.CaseDesigner.Modules.ModelRenderer.Views;
using MILAVEX.CaseDesigner.Modules.ModelRenderer.Menu;
using MILAVEX.CaseDesigner.Modules.ModelRenderer.Core.Dialogs;
using MILAVEX.CaseDesigner.Modules.ModelRenderer.Dxf;
using MILAVEX.CaseDesigner.Modules.ModelRenderer.Services;
using MILAVEX.CaseDesigner.Modules.ModelRenderer.Snapshot;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer
{

    public class ModelRendererModule : ModuleBase
    {
        public ModelRendererModule(INavigationService navigationService) : base(navigationService) { }

        /// <summary>
        /// The modeler, the renderer service (which the renderer control connects to) and the modeling services are
        /// single instances shared by the design surface, the palettes and each other. The services that place and
        /// edit entities are also the entity interactables, as the same instances.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IEyeShotModeler, EyeShotModeler>();
            containerRegistry.RegisterSingleton<IEyeShotModelerService, EyeShotModelerService>();
            // Registered under its concrete type only, so consumers must ask for
            // EyeShotRendererService itself rather than an interface.
            containerRegistry.RegisterSingleton<EyeShotRendererService>();
            containerRegistry.RegisterSingleton<IEyeShotRendererInfoService, EyeShotRendererInfoService>();
            containerRegistry.RegisterSingleton<ICaseAssemblyRenderService, CaseAssemblyRenderService>();
            // Each RegisterManySingleton call maps one instance to two service types, so whatever
            // enumerates IEntityInteractable sees all six of these services.
            containerRegistry.RegisterManySingleton<CastorService>(typeof(ICastorService), typeof(IEntityInteractable));
            containerRegistry.RegisterManySingleton<CastorBoardService>(typeof(ICastorBoardService), typeof(IEntityInteractable));
            containerRegistry.RegisterManySingleton<ExtrusionService>(typeof(IExtrusionService), typeof(IEntityInteractable));
            containerRegistry.RegisterManySingleton<HardwareService>(typeof(IHardwareService), typeof(IEntityInteractable));
            containerRegistry.RegisterManySingleton<PaddingService>(typeof(IPaddingService), typeof(IEntityInteractable));
            containerRegistry.RegisterManySingleton<PanelService>(typeof(IPanelService), typeof(IEntityInteractable));
            containerRegistry.RegisterSingleton<ILayoutAnnotationService, LayoutAnnotationService>();
            containerRegistry.RegisterSingleton<IObjectManipulatorService, ObjectManipulatorService>();
            containerRegistry.RegisterSingleton<ISnappingService, SnappingService>();
            containerRegistry.RegisterSingleton<IMirrorService, MirrorService>();
            containerRegistry.RegisterSingleton<IDxfGenerationService, DxfGenerationService>();
            containerRegistry.RegisterSingleton<ISnapshotService, SnapshotService>();
            // Dialogs are registered last, after every service is in the container.
            RegisterDialogs(containerRegistry);
        }

        // The WPF dialog views load only where WPF runs, so they are named apart from the services.
        private static void RegisterDialogs(IContainerRegistry containerRegistry) =>
            containerRegistry.RegisterDialog<HardwareSelectionPopup, HardwareSelectionPopupViewModel>()
                .RegisterDialog<EditLabelPopup, EditLabelPopupViewModel>();


        protected override void PreLoadExpensiveObjects(IContainerProvider containerProvider)
        {
            // Start and stop bracket both the view resolution and the base preload, so the logged
            // time covers both.
            TimingLogger.StartTimingLogger<ModelRendererModule>(this);
            // Load expensive objects via containerProvider.Resolve<..>()

            containerProvider.Resolve<DesignSurfaceView>();

            // The base call sits inside the timing window, so whatever it loads is counted too.
            base.PreLoadExpensiveObjects(containerProvider);

            // Stop timing logging
            TimingLogger.StopTimingLogger<ModelRendererModule>(this);
        }


        protected override void OnInitialized(IContainerProvider containerProvider)
        {
            // The dimensions palette is the one marked as default. The other buttons pass only the
            // optional settings they change.
            AddNavigationButton<DesignSurfaceView, DimensionsToolPaletteView>(NavigationIds.NavDimensions, isDefault: true);
            // Overrides the button title with "Base Materials".
            AddNavigationButton<DesignSurfaceView, MaterialsToolPaletteView>(NavigationIds.NavMaterials, title: "Base Materials");
            AddNavigationButton<DesignSurfaceView, HardwareToolPaletteView>(NavigationIds.NavHardware);
            AddNavigationButton<DesignSurfaceView, WheelsToolPaletteView>(NavigationIds.NavWheels);
            // Only this button gets a custom toolbar element style, "PaddingAlt".
            AddNavigationButton<DesignSurfaceView, PaddingToolPaletteView>(NavigationIds.NavPadding,toolbarElementStyle: "PaddingAlt");
        }
    }
}
