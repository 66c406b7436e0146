using System;
using System.Threading;
using System.Threading.Tasks;
using Google.Api.Ads.AdWords.Util.Reports;
using Google.Api.Ads.Common.Util.Reports;

namespace SeoTools.GoogleAdwords
{
    /// <summary>
    /// Turns the library's callback-based report request and download into awaitable tasks.
    /// </summary>
    public static class AdwordsApiExtensions
    {
        public static Task<ReportResponse> GetResponseTaskAsync(this ReportUtilities utilities)
        {
            return GetResponseTaskAsync(utilities, CancellationToken.None);
        }

        public static async Task<ReportResponse> GetResponseTaskAsync(this ReportUtilities utilities, CancellationToken cancelToken)
        {
            // The Try-set calls let the first of success, failure or cancellation decide the task.
            // Later signals are ignored.
            var tcs = new TaskCompletionSource<ReportResponse>();
            
            if (utilities == null)
                throw new ArgumentNullException(nameof(utilities));

            utilities.OnReady = response => tcs.TrySetResult(response);
            utilities.OnFailed = error => tcs.TrySetException(error);
            // An already-cancelled token cancels the task at once, and the throw below keeps the
            // request from starting.
            cancelToken.Register(() => tcs.TrySetCanceled());
            cancelToken.ThrowIfCancellationRequested();
            // Started only after both handlers are attached, so no early callback is missed.
            utilities.GetResponseAsync();

            try
            {
                return await tcs.Task;
            }
            finally
            {
                // The handlers are detached however the task ends, including on cancellation,
                // which can finish before the request does.
                utilities.OnReady = null;
                utilities.OnFailed = null;
            }
        }

        public static Task<byte[]> DownloadTaskAsync(this ReportResponse response)
        {
            return DownloadTaskAsync(response, CancellationToken.None);
        }
        public static async Task<byte[]> DownloadTaskAsync(this ReportResponse response, CancellationToken cancelToken)
        {
            var tcs = new TaskCompletionSource<byte[]>();
            
            if (response == null)
                throw new ArgumentNullException(nameof(response));

            response.OnDownloadSuccess = response1 => tcs.TrySetResult(response1);
            response.OnFailed = error => tcs.TrySetException(error);
            cancelToken.Register(() => tcs.TrySetCanceled());
            cancelToken.ThrowIfCancellationRequested();
            response.DownloadAsync();
            
            try
            {
                return await tcs.Task;
            }
            finally
            {
                response.OnDownloadSuccess = null;
                response.OnFailed = null;
            }
        }


    }
}
