// Stand-in for AsyncAwaitBestPractices: small working replacement written from this project's callers.
namespace AsyncAwaitBestPractices
{
    public static class SafeFireAndForgetExtensions
    {
        /// <summary>Runs the task without awaiting it at the call site. A fault never reaches the caller: it goes to onException, if given, else it is dropped.</summary>
        public static async void SafeFireAndForget(this Task task, Action<Exception>? onException = null)
        {
            try
            {
                await task.ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                onException?.Invoke(ex);
            }
        }
    }
}
