/*
 * Downloads a URL through a per-host throttle. Load waits for the host's throttle slot, aborts the
 * request if the token is cancelled, races the response against the configured timeout, and wraps
 * the outcome in an HttpLoaderResult holding either the response or the WebException. On success
 * the slot is not released here: the caller owns the result, and its Dispose releases the slot and
 * schedules buffer compaction. Any exception escaping Load releases them in its catch block.
 */
using System;
using System.Globalization;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using SeoTools.Utils;

namespace SeoTools.Networking
{
    public static class HttpLoader
    {
        private static CookieContainer _cookieContainer;

        public static CookieContainer CookieContainer
        {
            // Created on the first read; after null is assigned, the next read creates a fresh
            // container.
            get { return (HttpLoader._cookieContainer ?? (HttpLoader._cookieContainer = new CookieContainer())); }
            set
            {
                HttpLoader._cookieContainer = value;
            }
        }


        public static async Task<HttpLoaderResult> Load(HttpWebRequest request, HttpSettings settings, CancellationToken ct)
        {
            string domain = request.RequestUri.Host;

            // A wait cancelled here gives back what it took itself, so the catch below only
            // releases slots that are held.
            await HttpDownloaderThrottle.AwaitThrottle(domain, ct).ConfigureAwait(false);
            try
            {
                // While this registration lives, cancelling the token aborts the request, which
                // surfaces as a WebException caught below.
                using (ct.Register(() => request.Abort()))
                {
                    try
                    {
                        return new HttpLoaderResult(
                            (HttpWebResponse) await CancelRequestAfterTimeout(
                                request.GetResponseAsync(),
                                TimeSpan.FromMilliseconds(settings.Timeout),
                                () => request.Abort()).ConfigureAwait(false),
                            domain);
                    }
                    catch (WebException e)
                    {
                        // An abort caused by cancellation is reported as
                        // OperationCanceledException rather than as a web error.
                        if (ct.IsCancellationRequested)
                        {
                            throw new OperationCanceledException(e.Message, e, ct);
                        }
                        if (settings.FailOnHttpError)
                        {
                            // The rethrow passes through the outer catch, so the throttle slot is
                            // still released.
                            throw;
                        }

                        // NOTE: dispose of response will raise an error if you disposed a WebException because
                        // it is still accessible to the user.
                        return new HttpLoaderResult(e, domain);
                    }
                }
            }
            catch
            {
                // Also reached by the TimeoutException from CancelRequestAfterTimeout and by
                // cancellation, since neither is a WebException that the inner catch handles.
                HttpDownloaderThrottle.ReleaseThrottle(domain);
                SeoToolsBufferManager.Instance.ScheduleCompaction();
                throw;
            }
        }

        /// <summary>
        /// new Uri throws on a malformed URL before any throttle slot is taken.
        /// </summary>
        public static async Task<HttpLoaderResult> Load(string url, HttpSettings settings, CancellationToken ct)
        {
            // Get Domain
            Uri requestUrl = new Uri(url);
            string domain = requestUrl.Host;

            // Convert to ACE/Punycode format.
            IdnMapping mapping = new IdnMapping();
            // A host with non-ASCII letters becomes its xn-- ASCII form; an ASCII host comes back
            // unchanged.
            string safeDomain = mapping.GetAscii(domain);

            HttpWebRequest httpWebRequest = HttpUtils.GetHttpWebRequest(new Uri(StringUtils.ReplaceFirst(url, domain, safeDomain, true)), settings);

            return await Load(httpWebRequest, settings, ct);
        }

        /// <summary>
        /// A zero timeout waits without a limit. Otherwise the request races a delay; with
        /// settings.Timeout at 30000, for example, it gets 30 seconds, after which it is aborted
        /// and TimeoutException is thrown.
        /// </summary>
        private static async Task<T> CancelRequestAfterTimeout<T>(Task<T> task, TimeSpan timeout, Action onTimeoutAction)
        {
            if (timeout.Ticks == 0)
            {
                // No timeout
                return await task.ConfigureAwait(false);
            }

            var completed = await Task.WhenAny(task, Task.Delay(timeout)).ConfigureAwait(false);

            if (completed == task)
            {
                // Completed on time
                return await task.ConfigureAwait(false);
            }

            onTimeoutAction();
            throw new TimeoutException("Request aborted after timeout.");
        }
    }

    public class HttpLoaderResult : Either<HttpWebResponse, WebException>, IDisposable
    {
        private readonly string _domain;

        public HttpLoaderResult(HttpWebResponse first, string domain) : base(first) => _domain = domain;

        public HttpLoaderResult(WebException second, string domain) : base(second) => _domain = domain;

        public void Dispose()
        {
            
            // Match yields the response, or the exception's response, which can be null; hence the
            // null-conditional Dispose.
            Match(
                response => response,
                error => error.Response
                    )?.Dispose();
            HttpDownloaderThrottle.ReleaseThrottle(_domain);
            SeoToolsBufferManager.Instance.ScheduleCompaction();
        }
    }
}
