using System.Threading.Tasks;
using MILAVEX.CaseDesigner.Api.Contracts.Response;

namespace MILAVEX.CaseDesigner.Core.DataServices;

/// <summary>
/// Describes a service for working with prices
/// </summary>
public interface IPriceDataService
{
    /// <summary>
    /// Removes all locally stored prices; the result reports success.
    /// </summary>
    Task<bool> RemoveAll();
    /// <summary>
    /// Stores prices from the server response.
    /// </summary>
    Task<bool> UpdatePrices(PriceResponse prices);
}
