/*
 * Calls a remote REST service through one shared HttpClient to pull changed binaries, categories,
 * components, templates and reports, push edits back, fetch prices and translations, check the app
 * version and post error logs. Every public method first runs one of two guards. Each guard calls
 * Login when its check fails, and Login writes the bearer token and API key into the client's
 * default headers, so all later requests carry them. The fields _bearerToken and _apiKey hold that
 * login state between calls. Every request path catches exceptions, logs them locally and returns
 * an empty or default value instead of throwing.
 */
using AutoMapper;
using Microsoft.Extensions.Options;
using Newtonsoft.Json.Linq;
using MILAVEX.CaseDesigner.Api.Contracts.Request;
using MILAVEX.CaseDesigner.Api.Contracts.Response;
using MILAVEX.CaseDesigner.Models;
using Prism.Ioc;
using Prism.Logging;
using System.IdentityModel.Tokens.Jwt;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MILAVEX.CaseDesigner.Core.ApiClient;

internal class ApiClient : IApiClient
{
    /// <summary>
    /// Used for every response read, so JSON property names match regardless of case; the
    /// constructor adds a converter so enums are read from their string names. The PUT and POST
    /// bodies are written without these options.
    /// </summary>
    readonly JsonSerializerOptions _options = new()
    {
        PropertyNameCaseInsensitive = true,
    };

    /// <summary>
    /// Set only by a successful login and unchanged by a failed one; null until then.
    /// </summary>
    private string? _bearerToken;
    /// <summary>
    /// Copied from the login data provider on every Login, whether or not the token request
    /// succeeded.
    /// </summary>
    private string? _apiKey;
    private readonly IMapper _mapper;
    private readonly ILoginDataProvider _loginDataProvider;
    private readonly HttpClient _httpClient;
    private readonly ILocalOnlyLogger _logger;
    /// <summary>
    /// Login removes this header and then adds it again, so the client's default headers keep
    /// exactly one value for it.
    /// </summary>
    private const string ApiKeyHeaderName = "X-LICENSE-API-KEY";

    public ApiClient(
        HttpClient httpClient,
        IMapper mapper,
        ILocalOnlyLogger logger,
        ILoginDataProvider loginDataProvider)
    {
        _httpClient = httpClient;
        _logger = logger;
        _mapper = mapper;
        _loginDataProvider = loginDataProvider;
        _options.Converters.Add(new JsonStringEnumConverter());
    }

    /// <summary>
    /// Logs in again only when no token is stored or the stored JWT is outside its validity window.
    /// </summary>
    public async Task EnsureAuthorizedWithCustomerLicense()
    {
        if (HasValidUserAuthentication())
        {
            return;
        }

        await Login(_loginDataProvider);
    }

    /// <summary>
    /// Once Login has stored a non-empty key, this returns at once, so it never renews an expired
    /// bearer token.
    /// </summary>
    public async Task EnsureAuthorizedWithApiKey()
    {
        if (HasValidApiKeyAuthenticationHeader())
        {
            return;
        }

        await Login(_loginDataProvider);
        HasValidApiKeyAuthenticationHeader();
    }

    /// <summary>
    /// A non-success status, a null body and an exception all give an empty list, so the caller
    /// cannot tell "nothing changed since the stamp" from a failed call.
    /// </summary>
    public async Task<List<int>> GetUpdatedBinaryIdsAsync(long lastModifiedStamp)
    {
        try
        {
            await EnsureAuthorizedWithApiKey();
            // The relative path is resolved against the BaseAddress that was set when the client
            // was built.
            var request = new HttpRequestMessage(HttpMethod.Get, $"binaries/ids/?lastmodifiedstamp={lastModifiedStamp}");
            var response = await _httpClient.SendAsync(request);
            var test = await response.Content.ReadAsStringAsync();
            return response.IsSuccessStatusCode
                ? await response.Content.ReadFromJsonAsync<List<int>>(_options) ?? new List<int>()
                : new List<int>();
        }
        catch (Exception e)
        {
            _logger.Log("Calling GetUpdatedBinaryIds failed: " + e);
        }

        return new List<int>();
    }

    /// <summary>
    /// Any failure gives a fresh BinaryResponse rather than null.
    /// </summary>
    public async Task<BinaryResponse> GetBinaryByIdAsync(int id)
    {
        try
        {
            await EnsureAuthorizedWithApiKey();
            var request = new HttpRequestMessage(HttpMethod.Get, $"binaries/{id}");
            var response = await _httpClient.SendAsync(request);
            return response.IsSuccessStatusCode
                ? await response.Content.ReadFromJsonAsync<BinaryResponse>(_options) ?? new BinaryResponse()
                : new BinaryResponse();
        }
        catch (Exception e)
        {
            _logger.Log("Calling GetBinaryById failed: " + e);
        }

        return new BinaryResponse();
    }

    /// <summary>
    /// Returns the int that the server sends back, and -1 for a non-success status or an exception.
    /// </summary>
    public async Task<int> UpdateBinaryAsync(Binary binary)
    {
        try
        {
            await EnsureAuthorizedWithCustomerLicense();
            var updateRequest = new UpdateBinaryRequest()
            {
                Binary = _mapper.Map<UpdateBinary>(binary)
            };
            var response = await _httpClient.PutAsJsonAsync("binaries", updateRequest);
            var responseBody = response.IsSuccessStatusCode
                ? await response.Content.ReadFromJsonAsync<int>(_options)
                : -1;
            return responseBody;
        }
        catch (Exception e)
        {
            _logger.Log("Calling UpdateBinary failed: " + e);
        }

        return -1;
    }

    public async Task<List<CategoryResponse>> GetUpdatedCategoriesAsync(long lastModifiedStamp)
    {
        try
        {
            await EnsureAuthorizedWithApiKey();
            var request = new HttpRequestMessage(HttpMethod.Get, $"categories/?lastmodifiedstamp={lastModifiedStamp}");
            var response = await _httpClient.SendAsync(request);
            return response.IsSuccessStatusCode
                ? await response.Content.ReadFromJsonAsync<List<CategoryResponse>>(_options) ?? new List<CategoryResponse>()
                : new List<CategoryResponse>();
        }
        catch (Exception e)
        {
            _logger.Log("Calling GetUpdatedCategories failed: " + e);
        }

        return new List<CategoryResponse>();
    }

    public async Task<List<ComponentResponse>> GetUpdatedComponentsAsync(long lastmodifiedstamp)
    {
        try
        {
            await EnsureAuthorizedWithApiKey();
            var request = new HttpRequestMessage(HttpMethod.Get, $"components/?lastmodifiedstamp={lastmodifiedstamp}");
            var response = await _httpClient.SendAsync(request);
            return response.IsSuccessStatusCode
                ? await response.Content.ReadFromJsonAsync<List<ComponentResponse>>(_options) ?? new List<ComponentResponse>()
                : new List<ComponentResponse>();
        }
        catch (Exception e)
        {
            _logger.Log("Calling GetUpdatedComponents failed: " + e);
        }

        return new List<ComponentResponse>();
    }

    /// <summary>
    /// The bool reports only the HTTP status. On success the response object can still be null if
    /// the body is JSON null.
    /// </summary>
    public async Task<(bool, UpdateComponentResponse?)> UpdateComponentAsync(Component component)
    {
        try
        {
            await EnsureAuthorizedWithCustomerLicense();
            var componentRequest = new UpdateComponentRequest
            {
                Component = _mapper.Map<UpdateComponent>(component)
            };
            var response = await _httpClient.PutAsJsonAsync("components", componentRequest);
            if (response.IsSuccessStatusCode)
            {
                var responseObject =
                    await response.Content.ReadFromJsonAsync<UpdateComponentResponse>(_options);
                return (true, responseObject);
            }

            return (false, null);
        }
        catch (Exception e)
        {
            _logger.Log("Calling UpdateComponent failed: " + e.Message);
        }

        return (false, null);
    }

    public async Task<List<TemplateResponse>> GetUpdatedTemplatesAsync(long lastmodifiedstamp)
    {
        try
        {
            await EnsureAuthorizedWithApiKey();
            var request = new HttpRequestMessage(HttpMethod.Get, $"templates/?lastmodifiedstamp={lastmodifiedstamp}");
            var response = await _httpClient.SendAsync(request);
            return response.IsSuccessStatusCode
                ? await response.Content.ReadFromJsonAsync<List<TemplateResponse>>(_options) ?? new List<TemplateResponse>()
                : new List<TemplateResponse>();
        }
        catch (Exception e)
        {
            _logger.Log("Calling GetUpdatedTemplates failed: " + e.Message);
        }

        return new List<TemplateResponse>();
    }

    /// <summary>
    /// Capped at six seconds for both the send and the body read. A timeout raises an
    /// OperationCanceledException, which the catch logs before returning an empty PriceResponse.
    /// </summary>
    public async Task<PriceResponse> GetUserPrices()
    {
        try
        {
            await EnsureAuthorizedWithCustomerLicense();

            using var cts = new CancellationTokenSource();
            cts.CancelAfter(TimeSpan.FromSeconds(6));

            var request = new HttpRequestMessage(HttpMethod.Get, $"pimapi/prices/");
            var response = await _httpClient.SendAsync(request, cts.Token);

            return response.IsSuccessStatusCode
                ? (await response.Content.ReadFromJsonAsync<PriceResponse>(_options, cts.Token) ?? new PriceResponse())
                : new PriceResponse();
        }
        catch (Exception e)
        {
            _logger.Log("Calling GetUserPrices failed: " + e.Message);
        }

        return new PriceResponse();
    }

    public async Task<TranslationsResponse> GetUserTranslations(long lastmodifiedstamp)
    {
        try
        {
            await EnsureAuthorizedWithCustomerLicense();

            // The culture is always en_US; only the stamp varies.
            var request = new HttpRequestMessage(HttpMethod.Get, $"pimapi/translations/?cultureInfo=en_US&lastmodifiedstamp={lastmodifiedstamp}");
            var response = await _httpClient.SendAsync(request);

            return response.IsSuccessStatusCode
                ? (await response.Content.ReadFromJsonAsync<TranslationsResponse>(_options) ?? new TranslationsResponse())
                : new TranslationsResponse();
        }
        catch (Exception e)
        {
            _logger.Log("Calling GetUserTranslations failed: " + e.Message);
        }

        return new TranslationsResponse();
    }

    public async Task<List<ReportResponse>> GetUpdatedReportsAsync(long lastmodifiedstamp)
    {
        try
        {
            await EnsureAuthorizedWithApiKey();
            var request = new HttpRequestMessage(HttpMethod.Get, $"reports/?lastmodifiedstamp={lastmodifiedstamp}");
            var response = await _httpClient.SendAsync(request);
            return response.IsSuccessStatusCode
                ? await response.Content.ReadFromJsonAsync<List<ReportResponse>>(_options) ?? new List<ReportResponse>()
                : new List<ReportResponse>();
        }
        catch (Exception e)
        {
            _logger.Log("Calling GetUpdatedReports failed: " + e.Message);
        }

        return new List<ReportResponse>();
    }

    /// <summary>
    /// Success means only a success status code; the response body is not read.
    /// </summary>
    public async Task<bool> UpdateReportAsync(Report report)
    {
        try
        {
            await EnsureAuthorizedWithCustomerLicense();
            var updateRequest = new UpdateReportRequest()
            {
                Report = _mapper.Map<UpdateReport>(report)
            };
            var response = await _httpClient.PutAsJsonAsync("reports", updateRequest);
            return response.IsSuccessStatusCode;
        }
        catch (Exception e)
        {
            _logger.Log("Calling UpdateReport failed: " + e.Message);
        }

        return false;
    }

    public async Task<AppVersionResponse> CheckForUpdatesAsync(string branch)
    {
        try
        {
            await EnsureAuthorizedWithApiKey();
            // The branch is appended to the path as given, without escaping.
            var response = await _httpClient.GetAsync("appupdates/version/" + branch);
            return response.IsSuccessStatusCode
                ? await response.Content.ReadFromJsonAsync<AppVersionResponse>(_options) ?? AppVersionResponse.Empty()
                : AppVersionResponse.Empty();
        }
        catch (Exception e)
        {
            _logger.Log("Calling CheckForUpdate failed: " + e.Message);
        }

        return AppVersionResponse.Empty();
    }

    /// <summary>
    /// Uses equality, not ordering, so a remote version older than the local one (for example local
    /// 2.1 against remote 2.0) also returns false.
    /// </summary>
    public async Task<bool> AppVersionUpToDate(string branch, Version? appVersion)
    {
        try
        {
            var remote = await CheckForUpdatesAsync(branch);
            _logger.Log($"Version check on {branch}: Local version: {appVersion}, Remote version {remote.Version}");
            return appVersion == remote.Version;
        }
        catch (Exception e)
        {
            _logger.Log("Calling Vesioncheck failed: " + e.Message);
        }

        return false;
    }

    /// <summary>
    /// Details hold the full exception text including the stack trace; Message holds only the
    /// message.
    /// </summary>
    public Task CreateServerLogEntry(Exception exception)
    {
        var entry = new CreateLogEntryRequest
        {
            ExceptionDetails = exception.ToString(),
            Message = exception.Message
        };

        return CreateLogEntry(entry);
    }

    /// <summary>
    /// Only Message is set; ExceptionDetails stays unset.
    /// </summary>
    public Task CreateServerLogEntry(string error)
    {
        var entry = new CreateLogEntryRequest
        {
            Message = error
        };

        return CreateLogEntry(entry);
    }

    /// <summary>
    /// Failures here are only logged locally, so reporting an error never throws back to the
    /// caller. The response status is not checked.
    /// </summary>
    private async Task CreateLogEntry(CreateLogEntryRequest entry)
    {
        try
        {
            await EnsureAuthorizedWithCustomerLicense();
            await _httpClient.PostAsJsonAsync("errorlog", entry);
        }
        catch (Exception e)
        {
            _logger.Log("Calling CreateServerLogEntry failed: " + e.Message);
        }
    }

    /// <summary>
    /// Posts the activation and computer keys. On success it stores the token and sets the default
    /// Authorization header, which every later request on this shared client sends.
    /// </summary>
    private async Task Login(ILoginDataProvider login)
    {
        var response = await _httpClient.PostAsJsonAsync("identity/login",
            new AuthorizeRequest
            {
                ActivationKey = login.ActivationKey,
                ComputerKey = login.ComputerKey
            });

        if (response.IsSuccessStatusCode)
        {
            var tokenResponse = await response.Content.ReadFromJsonAsync<TokenResponse>(_options);
            _bearerToken = tokenResponse?.Token;
            _httpClient.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Bearer", _bearerToken);
        }

        _apiKey = _loginDataProvider.ApiKey;
        // HttpHeaders.Add would append a second value to an existing header, so the old value is
        // removed first.
        _httpClient.DefaultRequestHeaders.Remove(ApiKeyHeaderName);
        _httpClient.DefaultRequestHeaders.Add(ApiKeyHeaderName, _apiKey);
    }

    /// <summary>
    /// Reads only the not-before and expiry claims of the token and does no signature check. A
    /// token whose expiry was one minute ago has ValidTo earlier than UtcNow, so this returns false
    /// and the guard logs in again. A malformed token throws, and the calling method's catch
    /// handles it.
    /// </summary>
    private bool HasValidUserAuthentication()
    {
        if (string.IsNullOrWhiteSpace(_bearerToken))
        {
            return false;
        }

        var token = new JwtSecurityToken(_bearerToken);
        return token.ValidFrom <= DateTime.UtcNow &&
               token.ValidTo >= DateTime.UtcNow;
    }

    /// <summary>
    /// Checks only that a key is present, not that the server accepts it.
    /// </summary>
    private bool HasValidApiKeyAuthenticationHeader()
    {
        return !string.IsNullOrWhiteSpace(_apiKey);
    }
}
