using MILAVEX.CaseDesigner.Core;
using Prism.Ioc;
using MILAVEX.CaseDesigner.Modules.ModelRenderer.Views;
using MILAVEX.CaseDesigner.Modules.ModelRenderer.Menu;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer
{

    public class ModelRendererModule : ModuleBase
    {
        public ModelRendererModule(INavigationService navigationService) : base(navigationService) { }


        /// <summary>
        /// Resolving the view here builds the costly drawing surface before first navigation; the
        /// timing logger brackets only this preload.
        /// </summary>
        protected override void PreLoadExpensiveObjects(IContainerProvider containerProvider)
        {
            TimingLogger.StartTimingLogger<ModelRendererModule>(this);
            // Load expensive objects via containerProvider.Resolve<..>()

            containerProvider.Resolve<DesignSurfaceView>();

            base.PreLoadExpensiveObjects(containerProvider);

            // Stop timing logging
            TimingLogger.StopTimingLogger<ModelRendererModule>(this);
        }


        /// <summary>
        /// Each button opens the design surface together with its tool palette; dimensions is the
        /// default page, and the base materials and padding buttons override the title and toolbar
        /// style.
        /// </summary>
        protected override void OnInitialized(IContainerProvider containerProvider)
        {
            AddNavigationButton<DesignSurfaceView, DimensionsToolPaletteView>(NavigationIds.NavDimensions, isDefault: true);
            AddNavigationButton<DesignSurfaceView, MaterialsToolPaletteView>(NavigationIds.NavMaterials, title: "Base Materials");
            AddNavigationButton<DesignSurfaceView, HardwareToolPaletteView>(NavigationIds.NavHardware);
            AddNavigationButton<DesignSurfaceView, WheelsToolPaletteView>(NavigationIds.NavWheels);
            AddNavigationButton<DesignSurfaceView, PaddingToolPaletteView>(NavigationIds.NavPadding,toolbarElementStyle: "PaddingAlt");
        }
    }
}
