using System;
using System.Threading;
using System.Threading.Tasks;

namespace SeoTools.Utils
{
    public static class AsyncUtils
    {
        /// <summary>
        /// Runs a blocking call on the thread pool. The task ends with its result, or cancelled as
        /// soon as the token is cancelled; the call itself then runs on and its result is dropped.
        /// </summary>
        public static Task<T> SyncToAsyncWithCancellation<T>(Func<T> func, CancellationToken cancellationToken)
        {
            var completion = new TaskCompletionSource<T>();
            var registration = cancellationToken.Register(() => completion.TrySetCanceled());
            Task.Run(func).ContinueWith(task =>
            {
                registration.Dispose();
                if (task.IsFaulted) completion.TrySetException(task.Exception.InnerExceptions);
                else completion.TrySetResult(task.Result);
            });
            return completion.Task;
        }
    }
}
