/*
 * Reports the HTTP status of a URL and traces its redirect chain one hop at a time. GetHttpStatus
 * sends a single request with automatic redirects off, optionally spaced out through a
 * SeoToolsNannyAsync contract, and formats the code, description or Location of whatever comes
 * back. GetHttpStatusFinalLocation builds a non-redirecting GET for each hop and lets
 * ProcessResponse or ProcessError decide whether the hop is a Redirect to follow or a Final that
 * ends the loop. Its visitedUrls list is both the returned chain and the data for loop detection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using SeoTools.Utils;

namespace SeoTools.Networking
{
    public static class HttpStatusLoader
    {
        /// <summary>
        /// part is compared case-insensitively; any value other than "code", "description",
        /// "location" or "all" throws on a normal response, but on an error response it falls back
        /// to "code description".
        /// </summary>
        public static async Task<string> GetHttpStatus(string url, HttpSettings settings, string method, CancellationToken ct, string part = "all")
        {
            var uri = new Uri(url);

            var httpWebRequest = Networking.HttpUtils.GetHttpWebRequest(uri, settings);
            httpWebRequest.Method = method;
            // With redirects off, the first response itself is reported, so a 301 gives "301 Moved
            // Permanently" plus its Location instead of the status of the target.
            httpWebRequest.AllowAutoRedirect = false;

            SeoToolsNannyAsync.Contract contract = null;
            // Requests are spaced out only when the random interval bounds sum to more than zero.
            if (settings.IntervalBetweenRequestsRandomFrom + settings.IntervalBetweenRequestsRandomTo > 0)
            {
                // The contract key is the whole URL when spacing is per URL; otherwise it is the
                // URL property named by the option, so requests with the same key are spaced
                // apart.
                var contractName = settings.IntervalBetweenRequestsIfSame == HttpSettings.IntervalBetweenRequestsIfSameOptions.Url ? url : Utils.UriUtils.UrlProperty(url, settings.IntervalBetweenRequestsIfSame.ToString());
                contract = SeoToolsNannyAsync.Instance.InitContract(contractName, settings.IntervalBetweenRequestsRandomFrom, settings.IntervalBetweenRequestsRandomTo);
            }

            using (var result = contract != null ? await contract.Babysit(_ => HttpLoader.Load(httpWebRequest, settings, ct), ct) : await HttpLoader.Load(httpWebRequest, settings, ct))
                return result.Match(response =>
                {
                    var status = string.Format("{0} {1}", (int) response.StatusCode, response.StatusDescription);
                    var location = response.GetResponseHeader("Location");

                    switch (part.ToLower())
                    {
                        case "code": return string.Format("{0}", (int)response.StatusCode);
                        case "description": return response.StatusDescription ?? "";
                        // A Location equal to the requested URL is reported as empty.
                        case "location": return (location == uri.OriginalString) ? string.Empty : location;
                        case "all":
                            // With no Location header the result ends in a space, e.g. "200 OK ".
                            status += " " + location;
                            return status;
                        default: throw new Exception("Unhandled Part argument: " + part + ". \r\nLeave empty or use either 'code', 'description', or 'location'.");
                    }
                }, error =>
                {
                    // A failure with no HTTP response, such as a DNS or connection error, yields
                    // only the exception message, whatever part was asked for.
                    if (!(error.Response is HttpWebResponse response))
                        return error.Message;

                    switch (part.ToLower())
                    {
                        case "code": return string.Format("{0}", (int)response.StatusCode);
                        case "description": return response.StatusDescription ?? "";
                        default: return string.Format("{0} {1}", (int)response.StatusCode, response.StatusDescription);
                    }
                });
    }

        class Redirect
        {
            public Uri Uri { get; set; }
        }

        class Final
        {
            public string Result { get; set; }
        }

        /// <summary>
        /// Returns the URLs whose responses were processed, in request order; a hop that fails is
        /// not added, and the Final text itself (an error or a meta refresh target) is not
        /// returned.
        /// </summary>
        public static async Task<List<string>> GetHttpStatusFinalLocation(string url, HttpSettings settings, CancellationToken ct)
        {
            var curRedirect = new Redirect { Uri = new Uri(url)};

            //keep track of the urls we've already been to no endless loops
            var visitedUrls = new List<string>();

            Final final = null;
            while (final == null)
            {
                ct.ThrowIfCancellationRequested();
                var httpWebRequest = Networking.HttpUtils.GetHttpWebRequest(curRedirect.Uri, settings);
                httpWebRequest.Method = "GET";
                httpWebRequest.AllowAutoRedirect = false;

                using (var httpLoaderResult = await HttpLoader.Load(httpWebRequest, settings, ct))
                {
                    var curUri = curRedirect.Uri;
                    var red = httpLoaderResult.Match(
                        response => ProcessResponse(curUri, response, settings, visitedUrls),
                        error => (Either<Redirect, Final>)ProcessError(curUri, error));
                    // Exactly one side is non-null, so the loop follows each Redirect until a
                    // Final ends it.
                    curRedirect = red.Match(r => r, f => null);
                    final = red.Match<Final>(r => null, f => f);
                }
            }

            return visitedUrls;
        }

        /// <summary>
        /// Records the current URL first so the loop check counts it, then returns a Redirect for a
        /// usable Location that differs from this URL.
        /// </summary>
        static Either<Redirect, Final> ProcessResponse(Uri uri, HttpWebResponse response,
            HttpSettings settings, IList<string> visitedUrls)
        {
            visitedUrls.Add(uri.OriginalString);
            string metaRefresh;

            var location = response.GetResponseHeader("Location");
            //redirect to another location?
            if (!string.IsNullOrEmpty(location) && location != uri.OriginalString)
            {
                try
                {
                    uri = GetRedirectUri(location, uri);
                }
                catch (ArgumentException e) when(e.ParamName == "location")
                {
                    return new Final { Result = "Error: Invalid Location header: " + location };
                }

                //look for loops
                var count = visitedUrls.Count(visit => visit == uri.OriginalString);
                // A target seen more than once is a loop, and a target seen once is allowed only
                // if it is the latest entry; e.g. with visited [a, b], a redirect to a gives
                // "Error:Loop a".
                if (count > 1 || (count == 1 && visitedUrls[visitedUrls.Count - 1] != uri.OriginalString))
                    return new Final { Result = "Error:Loop " + uri.OriginalString };

                return new Redirect { Uri = uri };
            }

            // check for meta refresh redirect
            metaRefresh = GetMetaRefreshUrl(HttpUtils.ProcessContent(response, System.Text.Encoding.GetEncoding(settings.ResponseEncoding),
                settings.ThrowIfMimeTypeNotSupported, out var resultEncoding, settings.RequestContentType));
            
            // Without a redirect header, the body is decoded only to look for a meta refresh; if
            // one is found its URL is the result, otherwise the current URL is.
            return new Final { Result = metaRefresh ?? uri.OriginalString };
        }

        static Final ProcessError(Uri uri, WebException error)
        {
            if (error.Response != null)
            {
                var response = (HttpWebResponse) error.Response;
                return new Final
                {
                    Result =
                        string.Format("Error:{0} {1} {2}",
                            (int) response.StatusCode,
                            response.StatusDescription, uri.OriginalString)
                };
            }

            return new Final
            {
                Result = error.Message
            };
        }

        static Uri GetRedirectUri(string location, Uri requestUri)
        {
            //handle absolute and relative redirects
            if (!Uri.TryCreate(requestUri, location, out var redirectUri))
                throw new ArgumentException("Location is not a valid absolute or relative URI", "location");
            return redirectUri;
        }

        static string GetMetaRefreshUrl(string html)
        {
            var metaRefresh = Regex.Match(html, @"<meta[^>]*http-equiv\W*=\W*refresh[^>]*", RegexOptions.IgnoreCase);
            if (metaRefresh.Success)
            {
                var refreshUrl = Regex.Match(metaRefresh.Groups[0].Value, @";url\W*([^""]*)", RegexOptions.IgnoreCase);
                if (refreshUrl.Success)
                    return refreshUrl.Groups[1].Value;
            }

            return null;
        }
    }
}
