using SeoTools.Utils;
using System;
using System.Net;

namespace SeoTools.Networking
{
    public class HttpLoaderResult : Either<HttpWebResponse, WebException>, IDisposable
    {
        private readonly string _domain;

        public HttpLoaderResult(HttpWebResponse response, String domain) : base(response)
        {
            this._domain = domain;
        }

        public HttpLoaderResult(WebException exception, String domain) : base(exception)
        {
            this._domain = domain;
        }

        public void Dispose()
        {
            // The error's response is null when the server never answered, hence the null check.
            var response = Match<WebResponse>(a => a, x => x.Response);
            response?.Dispose();
            // Frees the slot taken in Load.
            HttpDownloaderThrottle.Release(_domain);
            SeoToolsBufferManager.Instance.ScheduleCompaction();
        }
    }
}
