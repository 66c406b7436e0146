/*
 * Downloads a page and returns its decoded text together with the encoding, headers, status line
 * and final URL. GetPage returns HTTP error responses like successes, so error pages still come
 * back, and rethrows only failures that have no response. Decompression and charset detection are
 * left to HttpUtils.ProcessContent.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SeoTools.Utils;

namespace SeoTools.Networking
{
    /// <summary>
    /// Immutable once built; GetPage always passes a stream, which stays empty unless raw bytes
    /// were requested.
    /// </summary>
    public class HttpDownloaderResult
    {

        public string Content { get; }

        public MemoryStream ResponseStream { get; }
        public Encoding ResponseEncoding { get; }
        public WebHeaderCollection ResponseHeaders { get; }
        public string ResponseStatus { get; }
        public Uri Url { get; }

        public HttpDownloaderResult(string content, Encoding responseEncoding, WebHeaderCollection responseHeaders, string responseStatus, Uri url, MemoryStream responseStream = null)
        {
            Content = content;
            ResponseEncoding = responseEncoding;
            ResponseHeaders = responseHeaders;
            ResponseStatus = responseStatus;
            Url = url;
            ResponseStream = responseStream;
        }
    }

    public static class HttpDownloader
    {
        /// <summary>
        /// includeResponseStream copies the raw response bytes into ResponseStream before the
        /// content is decoded.
        /// </summary>
        public static async Task<HttpDownloaderResult> GetPage(string url, HttpSettings settings, CancellationToken ct, bool includeResponseStream = false)
        {
            using (var result = await HttpLoader.Load(url, settings, ct))
            {
                var response = result.Match(successResponse => successResponse, error =>
                {
                    if (!(error.Response is HttpWebResponse webResponse))
                        throw error;

                    return webResponse;
                });
                // An empty or unrecognised ResponseEncoding becomes UTF-8; ProcessContent may
                // still replace it with a header or meta charset, and its choice is what
                // ResponseEncoding reports.
                var encoding = (!string.IsNullOrEmpty(settings.ResponseEncoding) ? EncodingUtils.TryGetEncoding(settings.ResponseEncoding, Encoding.UTF8) : null) ?? Encoding.UTF8;

                var responseStream = new MemoryStream();
                
                if (includeResponseStream)
                {
                    var responseStrm = response.GetResponseStream();
                    if (responseStrm == null)
                        throw new InvalidOperationException("Response stream is null");
                    // After CopyTo, the memory stream's position is at its end, so callers must
                    // rewind it before reading.
                    responseStrm.CopyTo(responseStream);
                }

                return new HttpDownloaderResult(HttpUtils.ProcessContent(response, encoding,
                        settings.ThrowIfMimeTypeNotSupported, out var resultEncoding, settings.RequestContentType),
                    resultEncoding,
                    response.Headers, string.Format("{0} {1}", (int)response.StatusCode, response.StatusDescription), 
                    response.ResponseUri,
                    responseStream
                    );
            }
        }
    }
}
