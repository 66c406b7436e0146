/*
 * Wraps an async value factory so that its key is shown in the status-bar monitor for as long as
 * the task runs, then awaits an optional continuation before returning the value.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SeoTools
{
    public static class UrlProcessingMonitorExtensions
    {
        public static async Task<T> RunTaskAndEnqueueKey<T>(this Func<Task<T>> valueFactory, string key,
            bool HasRequestBody, CancellationToken ct, bool hideStatusBar, Action<Task<T>> continuationTask = null)
        {
            if (ct.IsCancellationRequested) ct.ThrowIfCancellationRequested();
            var lazyTask = new Lazy<Task<T>>(valueFactory, true);

            var originalKeyValue = string.Empty;
            // A GUID suffix gives each request with a body its own queue entry even when keys
            // repeat, while the status bar still shows the unsuffixed key.
            if (HasRequestBody)
            {
                originalKeyValue = key;
                key += Guid.NewGuid().ToString();
            }

            T generatedValue;

            try
            {
                if (!hideStatusBar) UrlProcessingMonitor.AddQueuedItem(key, originalKeyValue);
                var generatedTask = lazyTask.Value;
                generatedValue = await generatedTask.ConfigureAwait(false);
                if (continuationTask != null)
                {
                    if (ct.IsCancellationRequested) ct.ThrowIfCancellationRequested();
                    await generatedTask.ContinueWith(continuationTask, ct);
                }
            }
            finally
            {
                // Runs on success, failure or cancellation, so the key does not stay queued and
                // the empty-queue event can still fire.
                if (!hideStatusBar) UrlProcessingMonitor.RemoveQueuedItem(key);
            }

            return generatedValue;
        }
    }
}
