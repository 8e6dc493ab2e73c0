/*
 * Builds a mapper from DomainProfile and registers it as one shared instance, either in a Prism
 * container or in a Microsoft service collection, then returns the registry for chaining.
 */
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Prism.Ioc;

namespace MILAVEX.CaseDesigner.Core.Mapping;

public static class MappingSetup
{
	public static IContainerRegistry UseMapping(this IContainerRegistry registry)
	{
		var mapper = new MapperConfiguration(cfg => cfg.AddProfile<DomainProfile>()).CreateMapper();
		registry.RegisterInstance(mapper);
		return registry;
	}

	public static IServiceCollection UseMapping(this IServiceCollection registry)
	{
		var mapper = new MapperConfiguration(cfg => cfg.AddProfile<DomainProfile>()).CreateMapper();
		registry.AddSingleton(mapper);
		return registry;
	}

}
