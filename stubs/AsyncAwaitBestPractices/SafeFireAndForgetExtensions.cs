// Stand-in for AsyncAwaitBestPractices: small working replacement written from this project's callers.
namespace AsyncAwaitBestPractices
{
    public static class SafeFireAndForgetExtensions
    {
        /// <summary>
        /// Runs the task without awaiting it at the call site. A fault never reaches the caller:
        /// it goes to onException when given, else it is dropped.
        /// </summary>
        public static async void SafeFireAndForget(this Task task, Action<Exception>? onException = null, bool continueOnCapturedContext = false)
        {
            try
            {
                await task.ConfigureAwait(continueOnCapturedContext);
            }
            catch (Exception ex)
            {
                onException?.Invoke(ex);
            }
        }
    }
}
