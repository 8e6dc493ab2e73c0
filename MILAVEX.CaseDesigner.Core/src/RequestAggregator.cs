using System.ComponentModel;

namespace MILAVEX.CaseDesigner.Core;
/// <summary>
/// Service that exposes a messaging API to decouple ViewModels and Providers.
/// <para>Example scenario:</para>
/// <para>Component A needs to know whether a new document can be created, but
/// only Component B knows the open document and the user's desire to open a document.</para>
/// <para>Component A and Component B are not related by inheritance</para>
/// <code>
/// // Example of Component A handling the request
/// _requestAggregator.RegisterHandler&lt;CanCreateNewDocument, bool&gt;(request =>
///     {
///         if (HasUnsavedChanges)
///             return false;
///         else
///             return true;
///     });
///
/// // Component B requests the handler in the Component A
/// bool isAllowed = _requestAggregator.Send&lt;CanCreateNewDocument, bool&gt;(request);
/// </code>
/// </summary>
/// <remarks>
/// <para>This service is not intended to replace standard event handling and dependendcy
/// injection techniques.  It is a special-use operator to retain some level of
/// decoupling between ViewModels and Providers.</para>
/// <para>Use this service when standard event handling or dependency injection
/// provide insufficient decoupling.  Otherwise, consider using standard
/// event-handler patterns or dependency-injection patterns.</para>
/// </remarks>
public class RequestAggregator : IRequestAggregator
{
    /// <summary>
    /// Keyed by request type only, so one handler per request type; the response type is not part
    /// of the key.
    /// </summary>
    private readonly Dictionary<Type, Delegate> _handlers = new();
    /// <summary>
    /// Kept separate from the sync handlers, so a request type may have one sync and one async
    /// handler at once.
    /// </summary>
    private readonly Dictionary<Type, Delegate> _asyncHandlers = new();

    public void RegisterHandler<TRequest, TResponse>(Func<TRequest, TResponse> handler)
    {
        // Registering again for the same request type replaces the earlier handler without error.
        _handlers[typeof(TRequest)] = handler;
    }

    public void RegisterAsyncHandler<TRequest, TResponse>(Func<TRequest, Task<TResponse>> handler)
    {
        _asyncHandlers[typeof(TRequest)] = handler;
    }

    /// <summary>
    /// Throws InvalidOperationException when no handler is registered for TRequest.
    /// </summary>
    public TResponse Send<TRequest, TResponse>(TRequest request)
    {
        // Ensure that a handler is registered for the request type
        if (!_handlers.TryGetValue(typeof(TRequest), out var handlerObj))
            throw new InvalidOperationException($"No handler registered for {typeof(TRequest)}");

        // Invoke the handler and return the response
        var handler = (Func<TRequest, TResponse>)handlerObj;
        // The cast throws InvalidCastException if TResponse differs from the type the handler was
        // registered with.
        return handler(request);
    }

    public async Task<TResponse> SendAsync<TRequest, TResponse>(TRequest request)
    {
        // Ensure that a handler is registered for the request type
        if (!_asyncHandlers.TryGetValue(typeof(TRequest), out var handlerObj))
            throw new InvalidOperationException($"No async handler registered for {typeof(TRequest)}");
        
        // Invoke the handler and return the response
        var handler = (Func<TRequest, Task<TResponse>>)handlerObj;
        // Exceptions thrown by the handler surface here when awaited; an unregistered type throws
        // before any await.
        return await handler(request);
    }
}
