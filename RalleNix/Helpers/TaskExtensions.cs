using System;
using System.Threading.Tasks;

namespace RalleNix.Helpers
{
    /// <summary>
    /// Lets a task run without an await at the call site.
    /// </summary>
    public static class TaskExtensions
    {
        // Why: The purpose for this is so that calls to sqlite-net do not write their error
        //      messages to the platform specific error log
        public static async void SafeFireAndForget(this Task task,
            bool returnToCallingContext,
            Action<Exception> onException = null)
        {
            try
            {
                await task.ConfigureAwait(returnToCallingContext);
            }
            catch (Exception ex)
            {
                onException?.Invoke(ex);
            }
        }
    }
}
