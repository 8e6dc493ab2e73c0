namespace MILAVEX.CaseDesigner.Core.ApiClient;

/// <summary>
/// Describes a service used to provide the login Data
/// </summary>
public interface ILoginDataProvider
{
    /// <summary>
    /// Gets the specific activation key
    /// </summary>
    string? ActivationKey { get; }

    /// <summary>
    /// Gets the specific PC activation key
    /// </summary>
    string? ComputerKey { get; }

    /// <summary>
    /// Gets the specific Case Designer Api key
    /// </summary>
    string? ApiKey { get; }

    /// <summary>
    /// Checks if the login data is present and valid
    /// </summary>
    bool HasValidLoginData();
}
