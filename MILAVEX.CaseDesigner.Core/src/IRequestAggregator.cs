/*
 * Registers handlers per request and response type pair, and sends requests to them.
 */
using System.Threading.Tasks;

namespace MILAVEX.CaseDesigner.Core;

public interface IRequestAggregator
{
    void RegisterHandler<TRequest, TResponse>(System.Func<TRequest, TResponse> handler);
    void RegisterAsyncHandler<TRequest, TResponse>(System.Func<TRequest, Task<TResponse>> handler);
    /// <summary>
    /// TResponse appears only in the return type, so callers must spell out both type arguments.
    /// </summary>
    TResponse Send<TRequest, TResponse>(TRequest request);
    Task<TResponse> SendAsync<TRequest, TResponse>(TRequest request);
}
