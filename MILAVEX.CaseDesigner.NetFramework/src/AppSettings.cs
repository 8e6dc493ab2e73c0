/*
 * Exposes application settings from a configuration built on first use from a required
 * appsettings.json, an optional appsettings.development.json and optional user secrets. Later
 * sources override earlier ones on matching keys. All properties except DataUpdateApiKey read the
 * configuration on each access.
 */
namespace MILAVEX.CaseDesigner.NetFramework;

using Microsoft.Extensions.Configuration;

/// <summary>
///     Provides access to the application settings (appsettings.json)
/// </summary>
internal static class AppSettings
{
    /// <summary>
    /// Null until Configuration is first read, then reused for the life of the process.
    /// </summary>
    private static IConfiguration? _configuration;

    /// <summary>
    ///     Gets the configuration from the appsettings.json file.
    /// </summary>
    private static IConfiguration Configuration => _configuration ??= new ConfigurationBuilder()
        .AddJsonFile("appsettings.json", false, true)
        .AddJsonFile("appsettings.development.json", true, true)
        .AddUserSecrets<App>(true)
        .Build();

    public static string CompanyDbConnectionString
        => Configuration.GetConnectionString("CompanyDatabase");

    /// <summary>
    /// GetValue&lt;bool&gt; yields false when the key is absent.
    /// </summary>
    public static bool DisableApiDbSync => Configuration.GetValue<bool>(nameof(DisableApiDbSync));

    public static string ApiBaseAddress => Configuration[nameof(ApiBaseAddress)];
    public static string AppUpdateBranch => Configuration[nameof(AppUpdateBranch)];
    public static string LocalDbPathOverride => Configuration[nameof(LocalDbPathOverride)];

    public static bool UseMockLicensingService => Configuration.GetValue<bool>(nameof(UseMockLicensingService));

    /// <summary>
    /// Read only once, during type initialization, and a fixed default is used when the key is
    /// missing, so later reloads of the files do not change it.
    /// </summary>
    public static string DataUpdateApiKey { get; } = Configuration.GetValue<string>(nameof(DataUpdateApiKey)) ??
                                                     "<DATA_UPDATE_API_KEY>";
}
