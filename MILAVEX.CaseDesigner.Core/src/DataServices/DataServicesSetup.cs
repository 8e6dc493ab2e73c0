/*
 * Registers the business data services as singletons in a Prism container through one chained
 * extension method that returns the same registry.
 */
using Microsoft.Extensions.DependencyInjection;
using Prism.Ioc;
using Prism.Plugin.Logging;

using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core.DataServices
{
	/// <summary>
	/// Shared Data Service Controls.
	/// </summary>
	public static class DataServicesSetup
	{
		#region Common Methods.

		/// <summary>
		/// Setups business Entity Data Services.
		/// </summary>
		/// <param name="registry"></param>
		/// <returns></returns>
		public static IContainerRegistry UseDataServices(this IContainerRegistry registry)
		{
			// Each interface resolves to one shared instance per container; the preset and
			// component services shown avoid sharing a database context by opening a new one per
			// call through their factory delegates.
			return registry
				.RegisterSingleton<ITemplateDataService, TemplateDataService>()
				.RegisterSingleton<IComponentDataService, ComponentDataService>()
				.RegisterSingleton<IPresetDataService, PresetDataService>()
				.RegisterSingleton<IPriceDataService, PriceDataService>()
				.RegisterSingleton<ITranslationDataService, TranslationDataService>()
				.RegisterSingleton<ICategoryDataService, CategoryDataService>();
		}

		#endregion
	}
}
