/*
 * Awaiting a task that shows a WPF window leaves the dispatcher's synchronization context behind
 * on Excel's thread. FixSyncContext awaits the task and then puts back the context that was
 * current before, so the code after the await goes on as it began.
 */
using System.Threading;
using System.Threading.Tasks;

namespace SeoTools.Utils
{
    public static class ExcelTaskUtil
    {
        public static async Task FixSyncContext(this Task task)
        {
            var context = SynchronizationContext.Current;
            try
            {
                await task;
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }

        public static async Task<T> FixSyncContext<T>(this Task<T> task)
        {
            var context = SynchronizationContext.Current;
            try
            {
                return await task;
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }
    }
}
