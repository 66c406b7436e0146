using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using SeoTools.Utils;

namespace SeoTools.Networking
{
    public static class HttpDownloader
    {
        public static async Task<HttpDownloaderResult> GetPage(string url, HttpSettings settings, CancellationToken ct, bool includeResponseStream = false)
        {
            using (var result = await HttpLoader.Load(url, settings, ct))
            {
                // A failed load is still handled when its exception carries an HTTP response, so
                // error pages (such as a 404 body) are returned like normal content. Any other
                // failure is rethrown.
                var response = result.Match<HttpWebResponse>(r => r, exception => exception.Response as HttpWebResponse ?? throw exception);

                var responseEncoding = Encoding.UTF8;

                if (!string.IsNullOrEmpty(settings.ResponseEncoding))
                {
                    // An unrecognised configured encoding name falls back to UTF-8, as does a null
                    // result.
                    responseEncoding = EncodingUtils.TryGetEncoding(settings.ResponseEncoding, Encoding.UTF8) ?? Encoding.UTF8;    
                }
                
                var responseStream = new MemoryStream();

                if (includeResponseStream)
                {
                    var stream = response.GetResponseStream() ?? throw new InvalidOperationException($"Could not obtain response stream for {url}");
                    // After the copy, the memory stream's position is at its end, so callers reading
                    // ResponseStream must seek to zero first.
                    stream.CopyTo(responseStream);
                }

                return new HttpDownloaderResult(
                    HttpUtils.ProcessContent(response, responseEncoding, settings.ThrowIfMimeTypeNotSupported, 
                        out var detectedEncoding, settings.RequestContentType),
                    detectedEncoding,
                    response.Headers,
                    $"{(int) response.StatusCode} {response.StatusDescription}",
                    response.ResponseUri,
                    includeResponseStream ? responseStream : null);
            }
        }
    }

    public class HttpDownloaderResult
    {
        public string Content { get; }
        public MemoryStream ResponseStream { get; }
        public Encoding ResponseEncoding { get; }
        public WebHeaderCollection ResponseHeaders { get; }
        public string ResponseStatus { get; }
        public Uri Url { get; }

        public HttpDownloaderResult(string content, Encoding encoding, WebHeaderCollection headers,
            string status, Uri url, MemoryStream responseStream = null)
        {
            Content = content;
            ResponseEncoding = encoding;
            ResponseHeaders = headers;
            ResponseStatus = status;
            Url = url;
            ResponseStream = responseStream;
        }
    }

    /// <summary>
    /// The exception message is the rejected MIME type itself.
    /// </summary>
    public class UnsupportedMimeTypeException : Exception
    {
        public UnsupportedMimeTypeException(string mime) : base(mime)
        {
        }
    }

}
