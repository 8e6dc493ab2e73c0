/*
 * Wires licensing into two hosts: a Prism container for the client and a Microsoft service
 * collection for the licensing management API. The client path builds settings from the WSDL URL
 * plus a caller callback, registers them and a logger as instances, and picks a mocked or real
 * ILicensingService from those settings. The API path binds settings from configuration twice:
 * once eagerly to read the database connection string, and once through options with
 * data-annotation validation for injection.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Configuration;
using Microsoft.EntityFrameworkCore;

using MILAVEX.CaseDesigner.Common.Internal;
using MILAVEX.CaseDesigner.Common.Licensing.Services;

using Prism.Ioc;

using System.Diagnostics;

namespace MILAVEX.CaseDesigner.Common.Licensing;

public static class LicensingSetup
{
    /// <summary>
    /// Registers licensing services. Uses the mocked licensing service when the settings request it.
    /// </summary>
    public static IContainerRegistry UseLicensing( this IContainerRegistry registry, string wsdlUrl, Action<LicenseServerSettings> licensingOptions )
    {
        LicenseServerSettings lss = new()
        {
            WebServiceUrl = wsdlUrl
        };

        // Runs after WebServiceUrl is set, so the callback may overwrite it; the mock flag below
        // is read only after this call.
        licensingOptions.Invoke( lss );

        registry.RegisterInstance( lss );
        // Logs at Trace level when a debugger is attached, otherwise at Error only.
        registry.RegisterInstance<IInternalLogger>( SimpleLogger.Create( "CaseDesigner", Debugger.IsAttached ? LogLevel.Trace : LogLevel.Error ) );

        registry.RegisterSingleton<LicenseManager>();

        if (lss.UseMockedClientService)
        {
            registry.RegisterSingleton<ILicensingService, DebuggingLicenseServiceMock>();
        }
        else
        {
            registry.RegisterSingleton<ILicensingService, LicensingService>();
        }

        return registry;
    }


    /// <summary>
    /// Registers the licensing services for the licensing API.
    /// </summary>
    public static IServiceCollection ConfigureLicensingManagement( this IServiceCollection services, IConfiguration configuration )
    {
        LicenseServerSettings lss = new()
        {
            WebServiceUrl = string.Empty
        };

        // This eager bind is needed because the DbContext options lambda below captures
        // lss.DbConnectionString at registration time.
        configuration.Bind( nameof( LicenseServerSettings ), lss );

        services.AddOptions<LicenseServerSettings>()
            .BindConfiguration( nameof( LicenseServerSettings ) )
            .ValidateDataAnnotations();

        // Exposes the validated options value directly, so consumers can inject
        // LicenseServerSettings without going through IOptions.
        services.AddScoped<LicenseServerSettings>( sp => sp.GetRequiredService<IOptions<LicenseServerSettings>>().Value );

        services.AddScoped<IInternalLogger, ApiLogger>();
        services.AddScoped<LicenseManager>();
        services.AddScoped<ILicensingManagementService, LicensingManagmentService>();

        services.AddDbContext<LicenseDbContext>(
            options => options.UseSqlServer( lss.DbConnectionString ),
            ServiceLifetime.Scoped );

        services.AddScoped<LicenseDataService>();

        return services;
    }
}
