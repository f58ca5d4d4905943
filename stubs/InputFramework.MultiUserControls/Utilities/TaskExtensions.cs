// Working replacement for the input framework's task helpers.
using System.Diagnostics;
using System.Threading.Tasks;

namespace InputFramework.MultiUserControls.Utilities
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Awaits the task on a thread-pool thread, so a caller that blocks on the result from a UI
        /// thread does not deadlock on its synchronisation context.
        /// </summary>
        public static async Task<T> AwaitInSeprateThreadAsync<T>(this Task<T> task)
        {
            return await Task.Run(async () => await task.ConfigureAwait(false)).ConfigureAwait(false);
        }

        /// <summary>
        /// Lets the task run without waiting for it; a fault is written to the trace instead of being lost.
        /// </summary>
        public static void Forget(this Task task)
        {
            task.ContinueWith(t => Trace.TraceError("Forgotten task failed: {0}", t.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
