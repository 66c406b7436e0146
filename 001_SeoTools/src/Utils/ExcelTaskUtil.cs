/*
 * Helpers for awaiting from Excel's side (ribbon callbacks, dialogs started from them). Such a
 * caller may run on a thread without a synchronization context, so the code after its await would
 * resume on a pool thread where Excel's object model must not be used. FixSyncContext installs
 * Excel-DNA's ExcelSynchronizationContext on the calling thread when it has none, then hands back
 * the task, so the await resumes through Excel's main thread. A thread that already has a context
 * (a WPF dispatcher) keeps it.
 */
using System.Threading;
using System.Threading.Tasks;
using ExcelDna.Integration;

namespace SeoTools.Utils
{
    public static class ExcelTaskUtil
    {
        public static Task FixSyncContext(this Task task)
        {
            EnsureExcelSynchronizationContext();
            return task;
        }

        public static Task<T> FixSyncContext<T>(this Task<T> task)
        {
            EnsureExcelSynchronizationContext();
            return task;
        }

        private static void EnsureExcelSynchronizationContext()
        {
            if (SynchronizationContext.Current == null)
                SynchronizationContext.SetSynchronizationContext(new ExcelSynchronizationContext());
        }
    }
}
