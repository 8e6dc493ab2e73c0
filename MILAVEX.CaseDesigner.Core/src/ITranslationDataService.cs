using System.Threading.Tasks;
using MILAVEX.CaseDesigner.Api.Contracts.Response;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Describes a service for handling translation data
/// </summary>
internal interface ITranslationDataService
{

    /// <summary>
    /// Removes all locally stored translations; the result reports success.
    /// </summary>
    Task<bool> RemoveAll();
    /// <summary>
    /// Stores translations from the server response.
    /// </summary>
    Task<bool> UpdateTranslations(TranslationsResponse translationsResponse);
}
