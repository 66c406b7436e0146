/*
 * Builds configured HttpWebRequest and WebClient objects and turns responses into text.
 * GetHttpWebRequest applies headers, OAuth, method, credentials, a proxy, the shared cookie
 * container and any request body, and writes the body before it returns. ProcessContent can reject
 * MIME types, takes an encoding from the headers, undoes gzip, zip or deflate, and decodes again
 * if a meta charset disagrees. The remaining helpers probe a URL's status through the store proxy
 * and show and save the proxy settings dialog.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace SeoTools.Networking
{
    /// <summary>
    /// Thrown by ProcessContent when the response's media type matches none of the allowed
    /// patterns.
    /// </summary>
    public class UnsupportedMimeTypeException : Exception
    {
        public UnsupportedMimeTypeException(string message) : base(message)
        {
        }
    }

    public static class HttpUtils
    {
        #region Proxy

        /// <summary>
        /// Shared round-robin counter, advanced on every request that takes a proxy from
        /// settings.Proxies, so consecutive requests use consecutive proxies.
        /// </summary>
        private static int _proxyIndex;

        #endregion
        /// <summary>
        /// The body is written last because an HttpWebRequest's headers, method and other settings
        /// can no longer be changed once its request stream has been opened.
        /// </summary>
        public static HttpWebRequest GetHttpWebRequest(Uri url, HttpSettings settings)
        {
            Utils.UriUtils.ForceCanonicalPathAndQuery(url);

            var httpWebRequest = (HttpWebRequest) WebRequest.Create(url);
            // Sets Connection to Keep-Alive through the header collection's non-public
            // ChangeInternal method, called by reflection, because the public Connection property
            // refuses a keep-alive value.
            httpWebRequest.Headers.GetType()
                .InvokeMember("ChangeInternal", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.InvokeMethod, System.Type.DefaultBinder, httpWebRequest.Headers, new[] { "Connection", "Keep-Alive" });
            // Responses may come back gzip- or deflate-compressed, so their bodies need
            // ProcessContent (or other decompression) to become text.
            httpWebRequest.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip,deflate");

            //headers
            if (settings.RequestHeaders != null)
            {
                // User-Agent, Referer, Accept and Connection are restricted headers that
                // Headers.Add rejects, so they go through typed properties; "%version%" in a
                // User-Agent is replaced by the tool's version. Any other header that Add rejects
                // is rethrown with its name and value.
                foreach (string headerName in settings.RequestHeaders.Keys)
                {
                    if (headerName.Equals("User-Agent", StringComparison.InvariantCultureIgnoreCase))
                        httpWebRequest.UserAgent = (settings.RequestHeaders[headerName].Replace("%version%", SeoToolsFunctions.SeoToolsVersion()));
                    else if (headerName.Equals("Referer", StringComparison.InvariantCultureIgnoreCase))
                        httpWebRequest.Referer = settings.RequestHeaders[headerName];
                    else if (headerName.Equals("Accept", StringComparison.InvariantCultureIgnoreCase))
                        httpWebRequest.Accept = settings.RequestHeaders[headerName];
                    else if (headerName.Equals("Connection", StringComparison.InvariantCultureIgnoreCase))
                        httpWebRequest.Connection = settings.RequestHeaders[headerName];
                    else
                    {
                        try
                        {
                            httpWebRequest.Headers.Add(headerName, settings.RequestHeaders[headerName]);
                        }
                        catch (ArgumentException)
                        {
                            throw new Exception("Failed to add header '" + headerName + "=" +
                                                settings.RequestHeaders[headerName] + "' in request.");
                        }
                    }
                }
            }
            // The OAuth header is computed from the URL and settings.RequestMethod before that
            // method is set on the request.
            if (settings.OAuth != null)
            {
                httpWebRequest.Headers.Add("Authorization", Utils.OAuth.OAuthUtils.GetAuthenticationHeaderForRequest(url, settings.RequestMethod, settings.OAuth));
            }

            if (!string.IsNullOrEmpty(settings.RequestMethod))
                httpWebRequest.Method = settings.RequestMethod;
            if (!string.IsNullOrEmpty(settings.RequestContentType))
                httpWebRequest.ContentType = settings.RequestContentType;

            //user & password
            if (!string.IsNullOrEmpty(settings.AuthenticateUser) && !string.IsNullOrEmpty(settings.AuthenticateUser))
                httpWebRequest.Credentials = new NetworkCredential(settings.AuthenticateUser, settings.AuthenticatePassword);
            else if (!string.IsNullOrEmpty(url.UserInfo) && url.UserInfo.IndexOf(':') > -1)
            {
                var credSplit = url.UserInfo.Split(':');
                httpWebRequest.Credentials = new NetworkCredential(credSplit[0], credSplit[1]);
            }

            //proxy setup
            var proxyModel = SeoToolsSettings.Instance.StoreProxy;
            // When the store proxy is off, proxies from the settings rotate; when it is on, it
            // replaces them entirely. With neither, the request keeps its default system proxy.
            if (proxyModel.Mode == SeoToolsUI.ViewModels.UIProxyModel.ProxyMode.Off)
            {
                if (settings?.Proxies != null && settings.Proxies.Any())
                {
                    // Example: with three proxies and _proxyIndex at 4, index 1 is used and the
                    // counter becomes 5.
                    var proxy = settings.Proxies[_proxyIndex++ % settings.Proxies.Count];

                    // The false argument is bypassOnLocal, so local addresses also go through the
                    // proxy; credentials are added only when both user and password are present.
                    httpWebRequest.Proxy = new WebProxy(proxy.Address, false);
                    if (!string.IsNullOrEmpty(proxy.User) && !string.IsNullOrEmpty(proxy.Password))
                        httpWebRequest.Proxy.Credentials = new NetworkCredential(proxy.User, proxy.Password);
                }
            }
            else
            {
                //store proxy
                httpWebRequest.Proxy = new WebProxy(proxyModel.Server)
                {
                    Credentials = new NetworkCredential(proxyModel.Username, proxyModel.Password)
                };
            }

            // Cookies go into the single container held by HttpLoader, so every request with
            // CollectCookies set shares them.
            if (settings.CollectCookies)
                httpWebRequest.CookieContainer = HttpLoader.CookieContainer;
            //request body
            if ((settings.RequestForm != null && settings.RequestForm.Count > 0) || !string.IsNullOrEmpty(settings.RequestBody))
            {
                string body;
                // Form fields take precedence over RequestBody; only values are URL-encoded and
                // keys are used as they are, e.g. q = "a b" becomes "q=a+b".
                if (settings.RequestForm != null && settings.RequestForm.Count > 0)
                {
                    body = string.Join("&",
                        settings.RequestForm.AllKeys.Select(key => key + "=" + System.Net.WebUtility.UrlEncode(settings.RequestForm[key])).ToArray());
                }
                else
                {
                    body = settings.RequestBody;
                }

                Encoding encoding = null;
                if (!string.IsNullOrEmpty(settings.RequestEncoding))
                    encoding = Utils.EncodingUtils.TryGetEncoding(settings.RequestEncoding, System.Text.Encoding.UTF8);

                // An empty or unrecognised RequestEncoding gives UTF-8.
                encoding = encoding ?? System.Text.Encoding.UTF8;
                var postBody = encoding.GetBytes(body);
                // ContentLength counts bytes in the chosen encoding, not characters; "é" is two
                // bytes in UTF-8.
                httpWebRequest.ContentLength = postBody.Length;
                // Once a body has been written, callers can no longer change Method or headers on
                // the returned request.
                var requestStream = httpWebRequest.GetRequestStream();
                requestStream.Write(postBody, 0, postBody.Length);
                requestStream.Close();
            }
            else
                httpWebRequest.ContentLength = 0;

            return httpWebRequest;
        }

        /// <summary>
        /// Applies the same header rules to a WebClient, with no cookies, credentials, body or
        /// rotating proxies; it uses the store proxy when that is on, otherwise a WebProxy with no
        /// address and UseDefaultCredentials set.
        /// </summary>
        public static WebClient GetWebClient(HttpSettings settings)
        {
            var webClient = new WebClient();

            if (settings.RequestHeaders != null)
            {
                foreach (string headerName in settings.RequestHeaders.Keys)
                {
                    if (headerName.Equals("User-Agent", StringComparison.InvariantCultureIgnoreCase))
                        webClient.Headers.Add("user-agent", (settings.RequestHeaders[headerName].Replace("%version%", SeoToolsFunctions.SeoToolsVersion())));
                    else if (headerName.Equals("referer", StringComparison.InvariantCultureIgnoreCase))
                        webClient.Headers.Add("referer", settings.RequestHeaders[headerName]);
                    else if (headerName.Equals("Accept", StringComparison.InvariantCultureIgnoreCase))
                        webClient.Headers.Add("accept", settings.RequestHeaders[headerName]);
                    else if (headerName.Equals("Connection", StringComparison.InvariantCultureIgnoreCase))
                        webClient.Headers.Add("connection", settings.RequestHeaders[headerName]);
                    else
                    {
                        try
                        {
                            webClient.Headers.Add(headerName, settings.RequestHeaders[headerName]);
                        }
                        catch (ArgumentException)
                        {
                            throw new Exception("Failed to add header '" + headerName + "=" +
                                                settings.RequestHeaders[headerName] + "' in request.");
                        }
                    }
                }
            }

            var proxyModel = SeoToolsSettings.Instance.StoreProxy;
            var proxy = proxyModel.Mode != SeoToolsUI.ViewModels.UIProxyModel.ProxyMode.Off
                ? new WebProxy(proxyModel.Server)
                {
                    Credentials = new NetworkCredential(proxyModel.Username, proxyModel.Password)
                }
                : new WebProxy {UseDefaultCredentials = true};
            webClient.Proxy = proxy;

            return webClient;
        }

        /// <summary>
        /// Reads the whole response and returns it trimmed; resultEncoding reports the encoding
        /// actually used. The steps run in order: MIME check, header charset (else the given
        /// encoding), decompression, full read, then a meta charset that can trigger a second
        /// decode of the buffered bytes.
        /// </summary>
        public static string ProcessContent(HttpWebResponse response, Encoding encoding, string[] throwIfMimeTypeNotSupported, out Encoding resultEncoding, string requestContentType)
        {
            if (throwIfMimeTypeNotSupported != null && throwIfMimeTypeNotSupported.Any())
                ThrowIfMimeTypeNotSupported(response, throwIfMimeTypeNotSupported);

            resultEncoding = GetEncodingFromHeader(response) ?? encoding;

            //encoding usually is known after reading the headers of the html, but decompression needs to peek at some
            //header bytes to determine compression type so we only pass known encoding from headers
            var responseStream = response.GetResponseStream();
            if (responseStream == null)
                throw new InvalidOperationException("Response stream is null");

            //decompress depending on content-encoding or filepath (in case server does not supply correct header)
            if (response.ContentEncoding.ToLower().Contains("gzip") || requestContentType == "gzip")
                responseStream = new GZipStream(responseStream, CompressionMode.Decompress);
            else if (response.ResponseUri.ToString().EndsWith(".zip") || requestContentType == "zip")
            {
                // Only the first archive entry whose name ends in .txt, .csv or .json
                // (case-sensitive) is read; if none matches, responseStream is not replaced.
                var supportedExtensions = new[] { ".txt", ".csv", ".json" };
                var zip = new ZipArchive(responseStream);
                foreach (var entry in zip.Entries)
                {
                    if (supportedExtensions.Any(x => entry.FullName.EndsWith(x)))
                    {
                        responseStream = entry.Open();
                        break;
                    }
                }
            }
            else if (response.ContentEncoding.ToLower().Contains("deflate"))
                responseStream = new DeflateStream(responseStream, CompressionMode.Decompress);

            //get source; we fetch in bytes so we can take encoding from meta-element
            string content;
            // The 4096-byte buffer is taken from a shared pool and handed back in finally, even
            // when reading throws.
            byte[] bloc = null;
            try
            {
                using (var ms = new MemoryStream())
                {
                    bloc = SeoToolsBufferManager.Instance.TakeBuffer(4096);
                    var read = responseStream.Read(bloc, 0, bloc.Length);
                    while (read > 0)
                    {
                        ms.Write(bloc, 0, read);
                        read = responseStream.Read(bloc, 0, bloc.Length);
                    }

                    responseStream.Close();
                    // The bytes are kept in memory so they can be decoded a second time if the
                    // page declares another charset.
                    ms.Position = 0;
                    using (var sr = new StreamReader(ms, resultEncoding))
                    {
                        content = sr.ReadToEnd().Trim();

                        //get a new encoding from source
                        var charsetMatch = new Regex(@"<meta\s+.*?charset\s*=\s*""?(?<charset>[A-Za-z0-9_-]+)",
                                RegexOptions.IgnoreCase | RegexOptions.Singleline)
                            .Match(content);
                        // The pattern takes the first charset= after a <meta, with an optional
                        // opening quote, even across lines; e.g. <meta charset="windows-1252">
                        // gives windows-1252.
                        if (charsetMatch.Success)
                        {
                            var foundEncoding = charsetMatch.Groups["charset"].Value.ToLower();
                            if (string.IsNullOrEmpty(foundEncoding))
                                foundEncoding = "iso-8859-1";

                            // // BOM marker is often added by editors, so assume tracker type page if declared double byte encoding in meta
                            if (foundEncoding == "unicode" || foundEncoding == "utf-16")
                                foundEncoding = "utf-8";

                            // Decoding runs again only for a valid meta charset that differs from
                            // the current one; an unknown name keeps the first result and
                            // encoding.
                            try
                            {
                                var metaEncoding = Encoding.GetEncoding(foundEncoding);
                                if (!resultEncoding.Equals(metaEncoding))
                                {
                                    // Example: the headers give UTF-8 but the page declares
                                    // windows-1252, so the same bytes are decoded again as
                                    // windows-1252, which becomes resultEncoding.
                                    ms.Position = 0;
                                    var newReader = new StreamReader(ms, metaEncoding);
                                    content = newReader.ReadToEnd().Trim();
                                    newReader.Close();
                                    resultEncoding = metaEncoding;
                                }
                            }
                            catch (ArgumentException)
                            {
                                //ignore badly declared encoding.
                            }
                        }
                    }
                }
            }
            finally
            {
                SeoToolsBufferManager.Instance.ReturnBuffer(bloc);
            }


            return content;
        }

        #region misc functions

        /// <summary>
        /// Returns 200 when a HEAD request succeeds, the status code of an HTTP error response, and
        /// 500 otherwise: an invalid or non-HTTP(S) URL, a failure without a response, or any other
        /// exception. The proxy model passed in is used if given, otherwise the store proxy.
        /// </summary>
        public static int IsValidUrl(this string url, SeoToolsUI.ViewModels.UIProxyModel proxyModel = null)
        {
            if (Uri.TryCreate(url, UriKind.Absolute, out var uri) &&
                (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                var webReq = (HttpWebRequest) WebRequest.Create(url);
                webReq.Method = "HEAD";

                //store proxy
                var currentProxyModel = proxyModel ?? SeoToolsSettings.Instance.StoreProxy;
                WebProxy proxy = currentProxyModel.Mode != SeoToolsUI.ViewModels.UIProxyModel.ProxyMode.Off
                    ? new WebProxy(currentProxyModel.Server)
                    {
                        Credentials = new NetworkCredential(currentProxyModel.Username, currentProxyModel.Password)
                    }
                    : new WebProxy { UseDefaultCredentials = true };
                webReq.Proxy = proxy;

                try
                {
                    using (webReq.GetResponse())
                        return 200;
                }
                catch (WebException e)
                {
                    try
                    {
                        // A WebException without a response fails this cast or access, and the
                        // inner catch turns that into 500.
                        using (var errorResponse = e.Response)
                            return (int)((HttpWebResponse) errorResponse).StatusCode;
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
        
        /// <summary>
        /// Shows the proxy window modally with a callback that probes STORE_DOMAIN through a
        /// candidate proxy model; only when the dialog returns true is proxyModel stored as
        /// StoreProxy and the settings saved.
        /// </summary>
        public static void OpenLocalProxySettings(this SeoToolsUI.ViewModels.UIProxyModel proxyModel)
        {
            var modalUI = new SeoToolsUI.Views.UIProxyWindow(proxyModel,
                uiProxyModel => SeoToolsConfig.STORE_DOMAIN.IsValidUrl(uiProxyModel));

            SeoTools.UI.WPF.Controllers.WindowFactory.SetupWindow(modalUI);
            var result = modalUI.ShowDialog();
            if (result.HasValue && result.Value)
            {
                SeoToolsSettings.Instance.StoreProxy = proxyModel;
                SeoToolsSettings.Instance.Save();
            }
        }
        /// <summary>
        /// Prefers response.CharacterSet; if that is empty, reads a charset parameter from
        /// Content-Type and strips quotes, e.g. text/html; charset="utf-8" gives utf-8. Returns
        /// null when no charset is found or the name is not a known encoding, so ProcessContent
        /// uses its given encoding.
        /// </summary>
        private static Encoding GetEncodingFromHeader(HttpWebResponse response)
        {
            string respCharSet = null;

            // The CharacterSet property will be the empty string("") if there was no CharSet attribute in the Http response.
            if (string.IsNullOrEmpty(response.CharacterSet))
            {
                //if there exist characterset="" in contenttype header
                Match match = Regex.Match(response.ContentType, @";\s*charset\s*=\s*(?<charset>.*)",
                    RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    respCharSet = match.Groups["charset"].Value.Trim(new[] { '\'', '"' });
                }
            }
            else
                respCharSet = response.CharacterSet;

            // Do not use CharacterSet value if it's not a valid encoding.
            if (!string.IsNullOrEmpty(respCharSet))
            {
                try
                {
                    return Encoding.GetEncoding(respCharSet);
                }
                catch (ArgumentException)
                {
                    //ignore unvalid encoding names.
                }
            }

            return null;
        }

        /// <summary>
        /// Matches only the media type before any ';' against the allowed patterns, each converted
        /// by StringUtils.WildcardToRegex and compared case-insensitively; no match throws
        /// UnsupportedMimeTypeException.
        /// </summary>
        private static void ThrowIfMimeTypeNotSupported(HttpWebResponse response, string[] supportedMimeTypes)
        {
            var mimeType = response.ContentType.Split(';').FirstOrDefault();
            var supportedRegexes = supportedMimeTypes.Select(e => Utils.StringUtils.WildcardToRegex(e, RegexOptions.IgnoreCase | RegexOptions.Compiled));
            if (mimeType == null || !supportedRegexes.Any(s => s.IsMatch(mimeType)))
                throw new UnsupportedMimeTypeException($"MIME type \"{mimeType}\" is not supported.");
        }

        #endregion
    }
}
