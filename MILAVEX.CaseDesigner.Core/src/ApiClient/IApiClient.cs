using MILAVEX.CaseDesigner.Api.Contracts.Response;

using System.Threading.Tasks;
using System.Collections.Generic;
using System;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core.ApiClient;

/// <summary>
/// Describes the client that communicates with the backend
/// </summary>
public interface IApiClient
{
    /// <summary>
    /// Ensures the client is authorized with the customer license before calls that need it.
    /// </summary>
    Task EnsureAuthorizedWithCustomerLicense();
    /// <summary>
    /// Ensures the client is authorized with the API key.
    /// </summary>
    Task EnsureAuthorizedWithApiKey();
    /// <summary>
    /// Gets a full binary by Id
    /// </summary>
    Task<BinaryResponse?> GetBinaryByIdAsync(int id);
    /// <summary>
    /// Gets a list of binaries that were changed since the specific timestamp
    /// </summary> 
    Task<List<int>> GetUpdatedBinaryIdsAsync(long lastModifiedStamp);

    /// <summary>
    /// Gets a list of categories that were changed since the specific timestamp
    /// </summary>
    Task<List<CategoryResponse>> GetUpdatedCategoriesAsync(long lastUpdateCounter);

    /// <summary>
    /// Gets all user prices
    /// </summary>
    Task<PriceResponse?> GetUserPrices();

    /// <summary>
    /// Gets a list of components that were changed since the specific timestamp
    /// </summary>
    Task<List<ComponentResponse>?> GetUpdatedComponentsAsync(long lastUpdateCounter);

    /// <summary>
    /// Gets a list of templates that were changed since the specific timestamp
    /// </summary>
    Task<List<TemplateResponse>?> GetUpdatedTemplatesAsync(long lastUpdateCounter);

    /// <summary>
    /// Updates a component on server
    /// </summary>
    Task<(bool isSuccess, UpdateComponentResponse? updateComponentResp)> UpdateComponentAsync(Component component);

    /// <summary>
    /// Updates a report on the server
    /// </summary>
    Task<bool> UpdateReportAsync(Report report);

    /// <summary>
    /// Lets the use know that an update for the case designer is available
    /// </summary>
    Task<AppVersionResponse?> CheckForUpdatesAsync(string branch);

    /// <summary>
    /// True when the given version is current for the branch.
    /// </summary>
    Task<bool> AppVersionUpToDate(string branch, Version version);

    /// <summary>
    /// The update counter works as in the other GetUpdated methods: only items changed since that
    /// value are returned.
    /// </summary>
    Task<List<ReportResponse>?> GetUpdatedReportsAsync(long lastUpdateCounter);
    /// <summary>
    /// Returns translations modified since the stamp; null when none are returned.
    /// </summary>
    Task<TranslationsResponse?> GetUserTranslations(long lastmodifiedstamp);

    /// <summary>
    /// Uploads the binary; the integer returned is the server's result for it.
    /// </summary>
    Task<int> UpdateBinaryAsync(Binary binary);

    /// <summary>
    /// Sends the exception to the server log.
    /// </summary>
    Task CreateServerLogEntry(Exception exception);

    /// <summary>
    /// Sends an error text to the server log.
    /// </summary>
    Task CreateServerLogEntry(string error);
}
