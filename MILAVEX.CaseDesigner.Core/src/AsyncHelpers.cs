/*
 * Starts an asynchronous delegate on the thread pool and reports its outcome through callbacks, so
 * synchronous callers can start it and carry on without awaiting. Each overload wraps Task.Run in
 * a configured awaiter and registers a continuation on it. That continuation reads the result and
 * sends any exception to the failure callback before calling the completion callback.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace MILAVEX.CaseDesigner.Core;

public static class AsyncHelpers
{
    public static void RunAsyncMethodWithoutAwait(Func<Task> method,
        OnAsyncMethodFinished? methodFinishedCallback = null,
        OnAsyncMethodFailedWithException? methodFailedCallback = null,
        [SuppressMessage("Critical Code Smell", "S4462:Calls to \"async\" methods should not be blocking", Justification = "<Pending>")] bool returnOnCallingThread = true)
    {
        // With returnOnCallingThread true, the continuation is posted back to the caller's
        // synchronization context if there is one; false lets it run on a pool thread.
        var taskAwaiter = Task.Run(method).ConfigureAwait(returnOnCallingThread).GetAwaiter();
        taskAwaiter.OnCompleted(() =>
        {
            try
            {
                taskAwaiter.GetResult();
            }
            catch (Exception ex)
            {
                // The failure callback always runs before the completion callback receives false.
                methodFailedCallback?.Invoke(ex);
                methodFinishedCallback?.Invoke(false);
                return;
            }

            methodFinishedCallback?.Invoke(true);
        });
    }

    public static void RunAsyncMethodWithoutAwait<TResult>(Func<Task<TResult>> method,
        Action<TResult> methodFinishedCallback,
        OnAsyncMethodFailedWithException? methodFailedCallback = null,
        [SuppressMessage("Critical Code Smell", "S4462:Calls to \"async\" methods should not be blocking", Justification = "<Pending>")] bool returnOnCallingThread = true)
    {
        var loadAwaiter = Task.Run(method).ConfigureAwait(returnOnCallingThread).GetAwaiter();
        loadAwaiter.OnCompleted(() =>
        {
            try
            {
                var result = loadAwaiter.GetResult();
                methodFinishedCallback?.Invoke(result);
            }
            catch (Exception ex)
            {
                methodFailedCallback?.Invoke(ex);
                // On failure the completion callback still runs, and it receives default for
                // TResult.
                methodFinishedCallback?.Invoke(default);
            }

            return;
        });
    }


}
