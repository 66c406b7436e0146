using System;
using System.Globalization;
using System.IO.Compression;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using SeoTools.Utils;

namespace SeoTools.Networking
{
    public static class HttpLoader
    {
        private static CookieContainer _cookies;

        public static CookieContainer CookieContainer
        {
            get
            {
                return _cookies ?? (_cookies = CreateCookieContainer());
            }
            set
            {
                _cookies = value;
            }
        }

        public static async Task<HttpLoaderResult> Load(HttpWebRequest request, HttpSettings settings, CancellationToken ct)
        {
            string domain = request.RequestUri.Host;
            // The domain slot taken here is released by the catch below on any failure; on
            // success it passes to the returned result and is freed when that result is
            // disposed. A wait that fails takes no slot, so it stays outside the try.
            await HttpDownloaderThrottle.Acquire(domain, ct).ConfigureAwait(false);
            try
            {
                // Cancelling aborts the request, which surfaces as a WebException and is rethrown
                // below as OperationCanceledException.
                using (CancellationTokenRegistration r = ct.Register(request.Abort))
                {
                    try
                    {
                        var response = await HttpLoader.WithTimeout(request.GetResponseAsync(), TimeSpan.FromMilliseconds((double)settings.Timeout), new Action(request.Abort)).ConfigureAwait(false);
                        return new HttpLoaderResult((HttpWebResponse)response, domain);
                    }
                    catch (WebException x)
                    {
                        if (ct.IsCancellationRequested)
                            throw new OperationCanceledException(x.Message, (Exception)x, ct);
                        if (settings.FailOnHttpError) throw;
                        // The HTTP error is returned rather than thrown, so the slot stays held
                        // until this result is disposed.
                        var result = new HttpLoaderResult(x, domain);
                        return result;
                    }
                }
            }
            catch
            {
                HttpDownloaderThrottle.Release(domain);
                SeoToolsBufferManager.Instance.ScheduleCompaction();
                throw;
            }
        }

        public static async Task<HttpLoaderResult> Load(string url, HttpSettings settings, CancellationToken ct)
        {
            string host = new Uri(url).Host;
            // Non-ASCII hosts become their ASCII form, e.g. "bücher.example" becomes
            // "xn--bcher-kva.example".
            string hostname = new IdnMapping().GetAscii(host);
            // Only the first occurrence is replaced, leaving any copy of the host in the path or
            // query untouched.
            string url1 = StringUtils.ReplaceFirst(url, host, hostname, true);
            return await Load(HttpUtils.GetHttpWebRequest(new Uri(url1), settings), settings, ct);
        }

        private static async Task<T> WithTimeout<T>(Task<T> task, TimeSpan timeout, Action onTimeout)
        {
            // A zero timeout means wait without limit.
            if (timeout.Ticks == 0L)
                return await task.ConfigureAwait(false);

            Task completed = await Task.WhenAny(task, Task.Delay(timeout)).ConfigureAwait(false);
            if (completed == task)
                return await task.ConfigureAwait(false);

            // Aborting ends the pending request, which is left unawaited.
            onTimeout();
            throw new TimeoutException();
        }

        internal static CookieContainer CreateCookieContainer()
        {
            return new CookieContainer();
        }
    }
}
