using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using SeoTools.Utils;
using SeoToolsUI.Controllers;
using SeoToolsUI.ViewModels;
using SeoToolsUI.Views;
using SeoTools.UI.WPF.Controllers;
using SeoTools.Utils.OAuth;

namespace SeoTools.Networking
{
    public static class HttpUtils
    {
        private static int _proxyIndex;

        /// <summary>
        /// Builds a request from the settings. A form or raw body is written to the request stream
        /// here, so callers should not write it again.
        /// </summary>
        public static HttpWebRequest GetHttpWebRequest(Uri url, HttpSettings settings)
        {
            UriUtils.ForceCanonicalPathAndQuery(url);

            var webRequest = (HttpWebRequest)WebRequest.Create(url);

            // Calls a non-public member of the header collection by reflection. A runtime without
            // a method of that name and signature makes this throw.
            webRequest.Headers.GetType().InvokeMember("SendChunked",
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod,
                Type.DefaultBinder,
                webRequest.Headers,
                new object[] { false, false });

            // ProcessContent decompresses both of these encodings.
            webRequest.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip, deflate");

            if (settings.RequestHeaders != null)
                foreach (string key in settings.RequestHeaders.Keys)
                {
                    // User-Agent, Referer, Accept and Connection are restricted headers that
                    // Headers.Add rejects with ArgumentException, so they go through the request
                    // properties.
                    if (key.Equals("User-Agent", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The "{version}" placeholder in a user agent is replaced with the add-in
                        // version.
                        webRequest.UserAgent = settings.RequestHeaders[key].Replace("{version}", SeoToolsFunctions.SeoToolsVersion());
                        continue;
                    }

                    if (key.Equals("Referer", StringComparison.InvariantCultureIgnoreCase))
                    {
                        webRequest.Referer = settings.RequestHeaders[key];
                        continue;
                    }

                    if (key.Equals("Accept", StringComparison.InvariantCultureIgnoreCase))
                    {
                        webRequest.Accept = settings.RequestHeaders[key];
                        continue;
                    }

                    if (key.Equals("Connection", StringComparison.InvariantCultureIgnoreCase))
                    {
                        webRequest.Connection = settings.RequestHeaders[key];
                        continue;
                    }

                    try
                    {
                        webRequest.Headers.Add(key, settings.RequestHeaders[key]);
                    }
                    catch (ArgumentException)
                    {
                        throw new Exception("Issue adding header: " + key + "=" + settings.RequestHeaders[key] + "\r\n" +
                                               "Suggestion:\r\n" +
                                               "Address the problem on the 'Current Request' tab \r\n" +
                                               "by going back to page 1 of the Pipeline flow, and\r\n" +
                                               "pressing the Adjust button or press small plus sign next o the\r\n" +
                                               "Headers location 'Headers F4'");
                    }
                }

            if (settings.OAuth != null)
            {
                webRequest.Headers.Add("Authorization", OAuthUtils.GetAuthenticationHeaderForRequest(url, settings.RequestMethod, settings.OAuth));
            }

            if (!String.IsNullOrEmpty(settings.RequestMethod))
                webRequest.Method = settings.RequestMethod;

            if (!String.IsNullOrEmpty(settings.RequestContentType))
                webRequest.ContentType = settings.RequestContentType;

            if (!String.IsNullOrEmpty(settings.AuthenticateUser))
                webRequest.Credentials = new NetworkCredential(settings.AuthenticateUser, settings.AuthenticatePassword);

            var userInfo = url.UserInfo;

            // This runs after the AuthenticateUser step, so a user:password pair in the URL
            // replaces those credentials.
            if (!String.IsNullOrEmpty(userInfo) && userInfo.IndexOf(':') > -1)
            {
                string[] userInfoString = url.UserInfo.Split(':');

                webRequest.Credentials = new NetworkCredential(userInfoString[0], userInfoString[1]);
            }

            var proxy = SeoToolsSettings.Instance.StoreProxy;
            // A stored proxy overrides the per-request proxy list, which is used only when the
            // stored mode is None.
            if (proxy.Mode != UIProxyModel.ProxyMode.None)
            {
                var wp = new WebProxy(proxy.Server)
                {
                    Credentials = new NetworkCredential(proxy.Username, proxy.Password)
                };

                webRequest.Proxy = wp;
            }
            else if (settings.Proxies != null && settings.Proxies.Any())
            {
                // Round-robin over the request's proxies using a counter shared by every call, so
                // with 3 proxies successive requests use indexes 0, 1, 2, 0, 1 and so on.
                HttpSettings.ProxySettings thisProxy = settings.Proxies[_proxyIndex++ % settings.Proxies.Count];

                webRequest.Proxy = new WebProxy(thisProxy.Address, false);

                if (!String.IsNullOrEmpty(thisProxy.User) && !String.IsNullOrEmpty(thisProxy.Password))
                {
                    webRequest.Proxy.Credentials = new NetworkCredential(thisProxy.User, thisProxy.Password);
                }
            }

            if (settings.CollectCookies)
                webRequest.CookieContainer = HttpLoader.CookieContainer;

            // When both are present, form fields take precedence over the raw body.
            if ((settings.RequestForm != null && settings.RequestForm.Count > 0) || !String.IsNullOrEmpty(settings.RequestBody))
            {
                string body;
                if (settings.RequestForm != null && settings.RequestForm.Count > 0)
                {
                    // Only the values are URL-encoded. Keys are sent as given.
                    string[] s = settings.RequestForm.AllKeys.Select(a => a + "=" + WebUtility.UrlEncode(settings.RequestForm[a])).ToArray();
                    body = string.Join("&", s);
                }
                else
                {
                    body = settings.RequestBody;
                }

                Encoding encoding = null;
                // An unknown or empty encoding name falls back to UTF-8.
                if (!String.IsNullOrEmpty(settings.RequestEncoding))
                    encoding = EncodingUtils.TryGetEncoding(settings.RequestEncoding, Encoding.UTF8);
                encoding = encoding ?? Encoding.UTF8;
                byte[] bytes = encoding.GetBytes(body);
                // ContentLength must be set before GetRequestStream. Setting it after the stream
                // is opened throws.
                webRequest.ContentLength = bytes.Length;
                using (Stream requestStream = webRequest.GetRequestStream())
                {
                    requestStream.Write(bytes, 0, bytes.Length);
                    requestStream.Close();
                }
            }
            else
            {
                // A request with no body declares a length of zero.
                webRequest.ContentLength = 0;
            }

            return webRequest;
        }


        /// <summary>
        /// Reads the whole response as text. It decompresses gzip, deflate or a zipped page, then
        /// picks the encoding in this order: meta tag, response header, caller's encoding.
        /// </summary>
        public static string ProcessContent(HttpWebResponse response, Encoding encoding, string[] throwIfMimeTypeNotSupported, out Encoding resultEncoding, string requestContentType)
        {
            // The MIME check runs before the body is read, so an unsupported type throws without
            // downloading the content.
            if (throwIfMimeTypeNotSupported != null && throwIfMimeTypeNotSupported.Any())
            {
                ThrowIfMimeTypeNotSupported(response, throwIfMimeTypeNotSupported);
            }

            var charset = GetCharsetFromHttpHeader(response);
            // A charset from the response header wins over the caller's encoding. The caller's
            // encoding is used only when the header has none or names an unknown one.
            resultEncoding = charset ?? encoding;

            Stream stream = response.GetResponseStream();

            if (stream == null)
            {
                throw new InvalidOperationException(nameof(stream));
            }

            // Gzip is tested before zip and deflate. The gzip branch also runs when the caller
            // passes "gzip" as the content type.
            if (response.ContentEncoding.ToLower().Contains("gzip") || requestContentType == "gzip")
            {
                stream = new GZipStream(stream, CompressionMode.Decompress);
            }
            else if (response.ResponseUri.ToString().EndsWith(".zip") || requestContentType == "application/zip")
            {
                var zip = new ZipArchive(stream);

                // The first archive entry whose name ends in one of these extensions is read. The
                // comparison is case-sensitive.
                List<string> textyFiles = new List<string> { ".xml", ".htm", ".html" };

                foreach (var res in zip.Entries)
                {
                    var extesion = res.FullName;
                    if (textyFiles.Any(extesion.EndsWith))
                    {
                        stream = res.Open();
                        break;
                    }
                }
            }
            else if (response.ContentEncoding.ToLower().Contains("deflate"))
            {
                stream = new DeflateStream(stream, CompressionMode.Decompress);
            }

            byte[] data = null;
            try
            {
                using (MemoryStream destinationStream = new MemoryStream())
                {
                    // The pooled buffer is returned in the finally block even when reading or
                    // decoding throws.
                    data = SeoToolsBufferManager.Instance.TakeBuffer(4096);
                    int count = stream.Read(data, 0, data.Length);
                    while (count > 0)
                    {
                        destinationStream.Write(data, 0, count);
                        count = stream.Read(data, 0, data.Length);
                    }
                    stream.Close();
                    destinationStream.Position = 0;
                    using (var readStream = new StreamReader(destinationStream, resultEncoding))
                    {
                        var actualData = readStream.ReadToEnd().Trim();

                        // Only quoted charset values match. A page with an unquoted meta charset
                        // keeps the header or caller encoding.
                        var regex = new Regex("<meta[^>]+charset\\s*=\\s*['\"](?<attrvalue>[^'\"]+)[^>]*>",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline);

                        var match = regex.Match(actualData);

                        if (match.Success)
                        {
                            var metaCharset = match.Groups["attrvalue"].Value.ToLower();

                            if (String.IsNullOrEmpty(metaCharset))
                                metaCharset = "utf-8";

                            // The UTF-16 names are read as UTF-8 instead.
                            if (metaCharset == "unicode" || metaCharset == "bigendianunicode")
                                metaCharset = "utf-8";

                            try
                            {
                                Encoding metaEncoding = Encoding.GetEncoding(metaCharset);

                                // A meta charset overrides the header charset. The buffered bytes
                                // are decoded again from the start only when the two encodings
                                // differ.
                                if (!resultEncoding.Equals(metaEncoding))
                                {
                                    resultEncoding = metaEncoding;
                                    destinationStream.Position = 0;
                                    using (var readStream2 = new StreamReader(destinationStream, metaEncoding))
                                    {
                                        actualData = readStream2.ReadToEnd().Trim();
                                    }
                                }
                            }
                            catch (ArgumentException)
                            {
                            }
                        }

                        return actualData;
                    }
                }
            }
            finally
            {
                SeoToolsBufferManager.Instance.ReturnBuffer(data);
            }
        }

        private static Encoding GetCharsetFromHttpHeader(HttpWebResponse response)
        {
            string metaCharset = null;

            if (!String.IsNullOrEmpty(response.CharacterSet))
            {
                metaCharset = response.CharacterSet;
            }
            else
            {
                // This fallback is used only when CharacterSet is empty.
                Match regex = Regex.Match(response.ContentType, "charset=(?<attrvalue>[\\w-]+)", RegexOptions.IgnoreCase);

                if (regex.Success)
                {
                    metaCharset = regex.Groups["attrvalue"].Value.Trim('\'', '"');
                }
            }

            if (!String.IsNullOrEmpty(metaCharset))
            {
                try
                {
                    return Encoding.GetEncoding(metaCharset);
                }
                catch (ArgumentException)
                {
                }
            }

            return null;
        }

        private static void ThrowIfMimeTypeNotSupported(HttpWebResponse response, string[] supportedMimeTypes)
        {
            // Parameters after the first ';' are dropped before the type is matched, so
            // "text/html; charset=utf-8" is checked as "text/html".
            var mimeType = response.ContentType.Split(';').FirstOrDefault();
            var patterns = supportedMimeTypes.Select(m => StringUtils.WildcardToRegex(m, RegexOptions.IgnoreCase | RegexOptions.Compiled));

            if (mimeType != null && !patterns.Any(p => p.IsMatch(mimeType)))
            {
                throw new UnsupportedMimeTypeException("Mime type '" + mimeType + "' is not supported.");
            }
        }

        /// <summary>
        /// Sends a HEAD request and returns 200 for any response that does not raise an error. An
        /// error response returns its own status. An invalid URL, a non-HTTP scheme, or a failure
        /// with no response returns 500.
        /// </summary>
        public static int IsValidUrl(this string url, UIProxyModel proxyModel = null)
        {
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "HEAD";

                // A passed model lets unsaved proxy settings be tested before they are stored.
                var proxy = proxyModel ?? SeoToolsSettings.Instance.StoreProxy;
                if (proxy.Mode != UIProxyModel.ProxyMode.None)
                {
                    var wp = new WebProxy(proxy.Server)
                    {
                        Credentials = new NetworkCredential(proxy.Username, proxy.Password)
                    };

                    request.Proxy = wp;
                }
                else
                {
                    // A WebProxy without an address sends the request directly rather than through
                    // a configured proxy.
                    var wp = new WebProxy();
                    wp.UseDefaultCredentials = true;

                    request.Proxy = wp;
                }

                try
                {
                    using (request.GetResponse())
                        return 200;
                }
                catch (WebException ex)
                {
                    try
                    {
                        using (var errorResponse = ex.Response)
                            return (int)((HttpWebResponse)errorResponse).StatusCode;
                    }
                    catch (Exception)
                    {
                        return 500;
                    }
                }
                catch (Exception)
                {
                    return 500;
                }
            }
            return 500;
        }



        public static void OpenLocalProxySettings(this UIProxyModel proxyModel)
        {
            // The test button checks the root URL through the proxy being edited.
            var window = new UIProxyWindow(proxyModel, x => HttpUtils.IsValidUrl(SeoToolsConfig.RootUrl, x));
            WindowFactory.PrepareOwnedWindow(window);

            // A null or false dialog result leaves the stored proxy unchanged. Only a confirmed
            // save replaces and persists it.
            bool? isSaved = window.ShowDialog();
            if (isSaved == null) return;
            if (isSaved.Value == false) return;

            SeoToolsSettings.Instance.StoreProxy = proxyModel;
            SeoToolsSettings.Instance.Save();
        }
    }
}
