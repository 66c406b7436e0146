// Stand-in for SeoToolsConnectorApi.Client, the client of the connector directory: the calls the
// add-in makes, as plain HTTP/JSON requests to the API URL it is given (GET for reads, POST of a
// JSON body for version look-ups). A reply other than 2xx throws ApiException.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SeoToolsConnectorApi.Common;

namespace SeoToolsConnectorApi.Client
{
    public class ApiException : Exception
    {
        public ApiException(HttpStatusCode statusCode, string message) : base(message)
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; }
    }

    public interface IConnectorApiClient
    {
        Task<Metadata> GetMetadata(Version clientVersion, CancellationToken cancelToken = default(CancellationToken));
        Task<int> GetTotalSuitesCount(Version clientVersion, CancellationToken cancelToken = default(CancellationToken));
        Task<SearchResult<Suite>> GetSuites(Version clientVersion, IEnumerable<string> ids, string query, string category, int? offset, int? limit, CancellationToken cancelToken = default(CancellationToken));
        Task<SearchResult<Suite>> GetNewSuites(Version clientVersion, int? offset, int? limit, CancellationToken cancelToken = default(CancellationToken));
        Task<IEnumerable<SuiteVersion>> GetLatestVersions(Version clientVersion, string[] suiteIds, CancellationToken cancelToken = default(CancellationToken));
        Task<IEnumerable<SuiteVersion>> GetVersions(Version clientVersion, SuiteFileHash[] hashes, CancellationToken cancelToken = default(CancellationToken));
        Task<byte[]> Download(string suiteId, string revisionHash, CancellationToken cancelToken = default(CancellationToken));
    }

    public class ConnectorApiClient : IConnectorApiClient
    {
        private readonly Uri _baseUrl;
        private readonly HttpClient _http;

        public ConnectorApiClient(string apiUrl, IWebProxy proxy)
        {
            _baseUrl = new Uri(apiUrl.EndsWith("/") ? apiUrl : apiUrl + "/");
            _http = new HttpClient(new HttpClientHandler { Proxy = proxy, UseProxy = proxy != null });
        }

        public Task<Metadata> GetMetadata(Version clientVersion, CancellationToken cancelToken = default(CancellationToken))
            => Get<Metadata>("metadata", clientVersion, null, cancelToken);

        public Task<int> GetTotalSuitesCount(Version clientVersion, CancellationToken cancelToken = default(CancellationToken))
            => Get<int>("suites/count", clientVersion, null, cancelToken);

        public Task<SearchResult<Suite>> GetSuites(Version clientVersion, IEnumerable<string> ids, string query, string category, int? offset, int? limit, CancellationToken cancelToken = default(CancellationToken))
            => Get<SearchResult<Suite>>("suites", clientVersion, new Dictionary<string, object>
            {
                ["ids"] = ids == null ? null : string.Join(",", ids),
                ["query"] = query,
                ["category"] = category,
                ["offset"] = offset,
                ["limit"] = limit
            }, cancelToken);

        public Task<SearchResult<Suite>> GetNewSuites(Version clientVersion, int? offset, int? limit, CancellationToken cancelToken = default(CancellationToken))
            => Get<SearchResult<Suite>>("suites/new", clientVersion, new Dictionary<string, object> { ["offset"] = offset, ["limit"] = limit }, cancelToken);

        public Task<IEnumerable<SuiteVersion>> GetLatestVersions(Version clientVersion, string[] suiteIds, CancellationToken cancelToken = default(CancellationToken))
            => Post<IEnumerable<SuiteVersion>>("versions/latest", clientVersion, suiteIds, cancelToken);

        public Task<IEnumerable<SuiteVersion>> GetVersions(Version clientVersion, SuiteFileHash[] hashes, CancellationToken cancelToken = default(CancellationToken))
            => Post<IEnumerable<SuiteVersion>>("versions", clientVersion, hashes, cancelToken);

        public async Task<byte[]> Download(string suiteId, string revisionHash, CancellationToken cancelToken = default(CancellationToken))
        {
            var url = new Uri(_baseUrl, "suites/" + Uri.EscapeDataString(suiteId) + "/revisions/" + Uri.EscapeDataString(revisionHash));
            using (var response = await _http.GetAsync(url, cancelToken))
            {
                await Check(response);
                return await response.Content.ReadAsByteArrayAsync();
            }
        }

        private async Task<T> Get<T>(string path, Version clientVersion, Dictionary<string, object> query, CancellationToken cancelToken)
        {
            using (var response = await _http.GetAsync(Url(path, clientVersion, query), cancelToken))
            {
                return await Read<T>(response);
            }
        }

        private async Task<T> Post<T>(string path, Version clientVersion, object body, CancellationToken cancelToken)
        {
            var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            using (var response = await _http.PostAsync(Url(path, clientVersion, null), content, cancelToken))
            {
                return await Read<T>(response);
            }
        }

        private Uri Url(string path, Version clientVersion, Dictionary<string, object> query)
        {
            var parameters = new Dictionary<string, object> { ["clientVersion"] = clientVersion };
            if (query != null)
            {
                foreach (var pair in query)
                {
                    parameters[pair.Key] = pair.Value;
                }
            }
            var queryString = string.Join("&", parameters.Where(p => p.Value != null)
                .Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value.ToString())));
            return new Uri(_baseUrl, path + "?" + queryString);
        }

        private static async Task<T> Read<T>(HttpResponseMessage response)
        {
            await Check(response);
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
        }

        private static async Task Check(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                throw new ApiException(response.StatusCode, $"Connector API {(int)response.StatusCode}: {await response.Content.ReadAsStringAsync()}");
            }
        }
    }
}
