/*
 * Registers the API client in one of two containers. The Prism path takes login data from the
 * licensing service plus a configuration callback, while the service-collection path uses a fixed
 * API key. Both paths build a single HttpClient with pooled-connection settings and register it as
 * one instance beside a singleton ApiClient. Because of that, headers written by Login apply to
 * every request the application makes through it.
 */
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using MILAVEX.CaseDesigner.Common.Licensing;
using Prism.Ioc;

namespace MILAVEX.CaseDesigner.Core.ApiClient;

public static class ApiClientSetup
{
    /// <summary>
    /// The callback fills the configuration before anything is registered. It must set the base
    /// URL, because new Uri throws on null.
    /// </summary>
    public static IContainerRegistry UseApiClientWithLicensing(this IContainerRegistry registry,
        Action<ApiConfiguration> configureApiOptions)
    {
        var options = new ApiConfiguration();
        configureApiOptions.Invoke(options);
        registry.RegisterInstance(options);

        registry.RegisterSingleton<ILoginDataProvider, LicensedLoginDataProvider>();
        registry.RegisterSingleton<ILocalOnlyLogger, LocalOnlyEventLogger>();
        registry.RegisterSingleton<IApiClient, ApiClient>();

        var httpClient = CreateHttpClientInstance(options.ApiBaseUrl);
        registry.RegisterInstance(httpClient);
        return registry;
    }

    public static IServiceCollection UseApiClientWithApiKey(this IServiceCollection registry, string baseUrl, string apiKey)
    {
        registry.AddSingleton<ILoginDataProvider>(new ApiKeyLoginDataProvider(apiKey));
        registry.AddSingleton<ILocalOnlyLogger, LocalOnlyEventLogger>();
        registry.AddSingleton<IApiClient, ApiClient>();

        var httpClient = CreateHttpClientInstance(baseUrl);
        registry.AddSingleton(httpClient);
        return registry;
    }

    private static HttpClient CreateHttpClientInstance(string baseUrl)
    {
        // Pooled connections are replaced after ten minutes and dropped after five idle minutes.
        // At most ten connections are open to one server.
        var socketsHandler = new SocketsHttpHandler
        {
            PooledConnectionLifetime = TimeSpan.FromMinutes(10),
            PooledConnectionIdleTimeout = TimeSpan.FromMinutes(5),
            MaxConnectionsPerServer = 10,
        };

        var httpClient = new HttpClient(socketsHandler);
        httpClient.BaseAddress = new Uri(baseUrl);
        httpClient.DefaultRequestHeaders.Add("Accept", "application/json");
        return httpClient;
    }
}

/// <summary>
/// Fluent builder: the setters are private, so values can only be set through these methods.
/// </summary>
public class ApiConfiguration
{
    internal string ApiBaseUrl { get; private set; }
    public string DataUpdateApiKey { get; private set; }

    public ApiConfiguration SetBaseUrl(string apiBaseUrl)
    {
        ApiBaseUrl = apiBaseUrl;
        return this;
    }

    public ApiConfiguration SetApiKey(string apiKey)
    {
        DataUpdateApiKey = apiKey;
        return this;
    }
}

/// <summary>
/// ActivationKey and ComputerKey are never set, so Login posts null keys for this provider.
/// </summary>
internal class ApiKeyLoginDataProvider : ILoginDataProvider
{
    internal ApiKeyLoginDataProvider(string apiKey)
    {
        ApiKey = apiKey;
    }

    public string? ActivationKey { get; }
    public string? ComputerKey { get; }
    public string? ApiKey { get; }

    public bool HasValidLoginData()
    {
        return !string.IsNullOrEmpty(ApiKey);
    }
}

/// <summary>
/// Reads each value from the license or configuration on every access, so a changed license is used
/// at the next login.
/// </summary>
internal class LicensedLoginDataProvider : ILoginDataProvider
{
    private readonly ILicensingService _licensingService;
    private readonly ApiConfiguration _apiConfiguration;

    public LicensedLoginDataProvider(ILicensingService licensingService, ApiConfiguration apiConfiguration)
    {
        _licensingService = licensingService;
        _apiConfiguration = apiConfiguration;
    }

    public string? ActivationKey => _licensingService.License.ActivationKey;
    public string? ComputerKey => _licensingService.License.HardwareKey;
    public string ApiKey => _apiConfiguration.DataUpdateApiKey;

    public bool HasValidLoginData()
    {
        // Valid only when the license reports valid and a non-empty API key is configured.
        return _licensingService.License.IsValid && !string.IsNullOrEmpty(ApiKey);
    }
}
