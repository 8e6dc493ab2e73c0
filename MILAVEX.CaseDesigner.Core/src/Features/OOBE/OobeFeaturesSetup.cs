/*
 * Registers the OOBE feature with the Prism container and offers a startup step that resolves and
 * runs it, returning the provider for chaining.
 */
using System.Threading.Tasks;
using MILAVEX.CaseDesigner.Core.Settings;
using Prism.Ioc;

namespace MILAVEX.CaseDesigner.Core.Features.OOBE
{
    public static class OobeFeaturesSetup
    {
        public static IContainerRegistry UseOobe(this IContainerRegistry services)
        {
            services.Register<IOobeFeatures, OobeFeatures>();
            return services;
        }
        
        public static async Task<IContainerProvider> ResolveAndRunOobeFeaturesAsync(this IContainerProvider containerProvider)
        {
            await containerProvider.Resolve<IOobeFeatures>().Run();
            return containerProvider;
        }
    }
}
