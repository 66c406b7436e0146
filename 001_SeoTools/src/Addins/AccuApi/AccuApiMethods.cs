using System;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SeoToolsUI.ViewModels;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;

namespace SeoTools.Addins.AccuApi
{
    public static class AccuApiMethods
    {
        static readonly RequestThrottlingDevice _accuRankDevice = new RequestThrottlingDevice(100);

        #region Public API for AccuRanker

        static readonly string _accuApiEndpoint = "https://app.accuranker.com/api/v1";

        /// <summary>
        /// Builds the job parameters, then runs the fetch through the throttle and the cache. Only
        /// "desktop" and "mobile" set the two flags; any other device value leaves both false.
        /// </summary>
        public static async Task<AccuApiResult> GetResults(string authToken, string keyword, string engine, string locale, string geo, string device, int timeout, CancellationToken ct)
        {
            var keywordsUri = new Uri(_accuApiEndpoint + "/search?api_key=" + authToken);
            var desktop = device.Equals("desktop");
            var mobile = device.Equals("mobile");
            var payload = "&keyword=" + WebUtility.UrlEncode(keyword) + "&engine=" + WebUtility.UrlEncode(engine) + "&location=" + WebUtility.UrlEncode(locale) + "&geo=" + WebUtility.UrlEncode(geo) + "&people_also_ask=" + desktop.ToString().ToLower() + "&force=" + mobile.ToString().ToLower();
            // The payload doubles as the cache key, so the auth token is not part of it.
            var key = payload;

            var result = await _accuRankDevice.RunAsync(() =>
                SeoToolsCache.Instance.GetCachedUrl<AccuApiResult>(key, false,
                    () => _GetResults(keywordsUri, payload, authToken, timeout, ct),
                    t => t.Result != null, false, ct));
            return result;
        }

        public static async Task<AccuApiResult> _GetResults(Uri keywordsUri, string payload, string authToken, int timeout, CancellationToken ct)
        {
            var uiModel = SeoToolsSettings.Instance.StoreProxy;

            WebProxy proxy;
            if (uiModel.Mode != UIProxyModel.ProxyMode.None)
            {
                proxy = new WebProxy(uiModel.Server)
                {
                    Credentials = new NetworkCredential(uiModel.Username, uiModel.Password)
                };
            }
            else
            {
                proxy = new WebProxy() { UseDefaultCredentials = true };
            }

            var httpHandler = new HttpClientHandler { UseProxy = true, Proxy = proxy };

            using (var client = new HttpClient(httpHandler))
            {
                client.DefaultRequestHeaders.Add("x-api-key", "YOUR_API_KEY");

                var content = new StringContent(payload);
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                JObject jOb;
                using (var postResponse = await client.PostAsync(keywordsUri, content, ct))
                {
                    // Checked before EnsureSuccessStatusCode so 401, 403 and 429 produce their own
                    // messages instead of a generic HttpRequestException.
                    HandleErrors(postResponse);
                    postResponse.EnsureSuccessStatusCode();
                    jOb = JObject.Parse(await postResponse.Content.ReadAsStringAsync());
                }

                // The job id is needed to ask for the results; a missing "search_id" fails here.
                var searchId = jOb["search_id"].Value<string>();
                var resultsUri = new Uri(string.Concat(_accuApiEndpoint, "/search/results?api_key=", authToken, "&search_id=", searchId));

                timeout = Math.Min(Math.Max(1000, timeout), 60000);
                await Task.Delay(7500, ct);

                // Polls allowed after the initial wait. For example, 30000 gives 29 polls: up to 7.5 s
                // plus 29 × 2.5 s of delay, plus request time. 1000 gives 0 polls, so it goes straight
                // to the TimeoutException.
                var retries = timeout / 1000 - 1;

                for (var i = 0; i < retries; i++)
                {
                    using (var response = await client.GetAsync(resultsUri, ct))
                    {
                        HandleErrors(response);

                        // A 404 here means the results are not ready yet, so it waits and polls again.
                        if (response.StatusCode == HttpStatusCode.NotFound)
                        {
                            await Task.Delay(2500, ct);
                            continue;
                        }

                        response.EnsureSuccessStatusCode();

                        var responseContent = await response.Content.ReadAsStringAsync();

                        var toReturn = new AccuApiResult();
                        toReturn.Data = responseContent;
                        return toReturn;
                    }
                }

                // Reached only when every poll got a 404.
                throw new TimeoutException();
            }
        }

        public static void HandleErrors(HttpResponseMessage response)
        {
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new Exception("Unauthorized.");
            }

            if (response.StatusCode == HttpStatusCode.Forbidden)
            {
                throw new Exception("Forbidden.");
            }

            if (response.StatusCode == (HttpStatusCode)429)
            {
                throw new Exception("Too Many Requests. Request was throttled. Expected when making large number of requests in a short time window.");
            }
        }

        #endregion
    }
}
