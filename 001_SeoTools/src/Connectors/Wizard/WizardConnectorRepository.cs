/*
 * Connects the connector directory UI to the online connector API and to the locally installed
 * suites. The constructor builds an API client for this assembly's version and the configured
 * proxy, and wraps the shared wizard storage in a VersionedSuiteStorage. Initialize must complete
 * before any call that reads installed suites (the counts, the new and updated lists, and the
 * installed-revision lookups), because the versioned list does not exist until then. API failures
 * surface as ConnectorApiException and local file failures as WizardStorageException, each with
 * the original error inside.
 */
using SeoTools.Connectors.Wizard.Versions;
using SeoToolsConnectorApi.Client;
using SeoToolsConnectorApi.Common;
using SeoToolsUI.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace SeoTools.Connectors.Wizard
{
    /// <summary>
    /// Thrown when saving a suite to, or removing one from, the local storage fails; the cause is
    /// in InnerException.
    /// </summary>
    public class WizardStorageException : Exception
    {
        public WizardStorageException(string message, Exception innerException = null) : base(message, innerException)
        { }
    }

    /// <summary>
    /// Thrown when a call to the connector API fails, cancellation included; the cause is in
    /// InnerException.
    /// </summary>
    public class ConnectorApiException : Exception
    {
        public ConnectorApiException(string message, Exception innerException = null) : base(message, innerException)
        { }
    }

    public class WizardConnectorRepository: IWizardConnectorRepository
    {
        private readonly VersionedSuiteStorage _storage;
        private readonly IConnectorApiClient _client;
        private readonly Version _version;
        /// <summary>
        /// This field is static, so every repository shares it, and each new instance overwrites it
        /// with its constructor argument, null included.
        /// </summary>
        public static string FiltereredStart;
       

        public WizardConnectorRepository(string _filtereredStart = null)
        {
            FiltereredStart = _filtereredStart;
            var repoConfig = new ConnectorApiSettings
            {
                ClientVerson = Assembly.GetExecutingAssembly().GetName().Version,
                ApiUrl = SeoToolsSettings.Instance.ConnectorApiUrl
            };
            var proxy = SeoToolsSettings.Instance.StoreProxy;
            WebProxy webProxy;
            // Any mode other than System uses the configured server with the stored user name and
            // password; System mode uses the system proxy for the API address, if any, and the
            // default credentials.
            if (proxy.Mode != UIProxyModel.ProxyMode.System)
            {
                webProxy = new WebProxy(proxy.Server)
                {
                    Credentials = new NetworkCredential(proxy.Username, proxy.Password)
                };
            }
            else
            {
                webProxy = new WebProxy()
                {
                    UseDefaultCredentials = true
                };
                var systemProxy = WebRequest.GetSystemWebProxy();
                if (systemProxy != null && !systemProxy.IsBypassed(repoConfig.ApiUrl))
                {
                    webProxy.Address = systemProxy.GetProxy(repoConfig.ApiUrl);
                }
            }
            IConnectorApiClient apiClient = new ConnectorApiClient(repoConfig.ApiUrl.ToString(), webProxy);
            // The wizard storage is taken from ConnectorManager.Instance rather than created here,
            // so its Load must already have run before Initialize.
            var storage = SeoTools.Connectors.ConnectorManager.Instance.Value.WizardConnectors;

           
            if (repoConfig == null)
            {
                throw new ArgumentNullException("settings");
            }

            if (repoConfig.ClientVerson == null)
            {
                throw new ArgumentException("ClientVersion must not be null", "settings");
            }

            _version = repoConfig.ClientVerson;
            _client = apiClient ?? throw new ArgumentNullException("client");
            var storageSettings = repoConfig;
            _storage = new VersionedSuiteStorage(storageSettings, apiClient, storage);
        }

        /// <summary>
        /// Initializes the repository.
        /// Gathers suite versions so that outdated suites can be determined. Repository user should explicitly
        /// call this method or one of the methods that require its invocation because it causes an API call.
        /// </summary>
        public async Task Initialize()
            => await _storage.Initialize();

        public async Task<Metadata> GetMetadata(CancellationToken cancelToken = default(CancellationToken))
        {
            try
            {
                return await _client.GetMetadata(_version, cancelToken);
            }
            catch (Exception ex)
            {
                throw new ConnectorApiException("Error on getting metadata.", ex);
            }
        }

        public int GetInstalledCount()
            => _storage.Suites.Count();

        /// <summary>
        /// Besides counting, this stores the outdated ids as a comma-joined string in the static
        /// Suite.HasUpdates, for example "a,b" for two outdated suites.
        /// </summary>
        public async Task<int> GetUpdatedCount(CancellationToken cancelToken = default(CancellationToken))
        {
            IEnumerable<string> updatedIds = await this.GetUpdatedIds(cancelToken);
          
            Suite.HasUpdates = string.Join(",", updatedIds);
            return updatedIds.Count();
        }

        /// <summary>
        /// Counts only the first page the API returns, after installed suites are filtered out.
        /// </summary>
        public async Task<int> GetNewCount(CancellationToken cancelToken = default(CancellationToken))
        {
            var newSuites = await GetNewSuites(null, null, cancelToken);
            return newSuites.Items.Count();
        }
        /// <summary>
        /// Unlike the other API calls, errors here are not wrapped and reach the caller as thrown.
        /// </summary>
        public async Task<int> GetTotalSuitsCount(CancellationToken cancelToken = default(CancellationToken))
        {
            var totalSuitsCount = await _client.GetTotalSuitesCount(_version, cancelToken);
            return totalSuitsCount;
        }
        public async Task<SearchResult<WizardSuite>> GetSuites(
            string query = null, string category = null, int? offset = null, int? limit = null, CancellationToken cancelToken = default(CancellationToken))
        {
            SearchResult<SeoToolsConnectorApi.Common.Suite> suites;
            try
            {
                suites = await _client.GetSuites(
                    _version, null, query, category, offset, limit, cancelToken);
                // Tracking runs inside the try: it records a search when a query is given and a
                // category browse otherwise, and its own failure would also become
                // ConnectorApiException.
                Tracking.Tracker.ConnectorDirectory(string.IsNullOrEmpty(query) ? "browse_category" : "search", category, query, suites == null || suites.Items == null ? 0 : suites.Items.Count());
            }
            catch (Exception ex)
            {
                throw new ConnectorApiException("Error on getting suites.", ex);
            }

            return ToWizardSuites(suites);
        }

        /// <summary>
        /// Returns the connector suites that the user hasn't installed yet.
        /// </summary>
        /// <param name="offset">The number of queried suites to skip.</param>
        /// <param name="limit">The maximum number of suites to be returned.</param>
        /// <param name="cancelToken">The token for canceling the operation.</param>
        /// <returns>A collection of connector suites.</returns>
        /// <exception cref="ConnectorApiException">Error while accessing the API.</exception>
        public async Task<SearchResult<WizardSuite>> GetNewSuites(
            int? offset = null, int? limit = null, CancellationToken cancelToken = default(CancellationToken))
        {
            // Installed ids are captured before the call, and the filter runs after paging, so a
            // page can hold fewer items than limit. With limit 20 and 3 of those suites installed,
            // 17 remain, while HasMore and Offset stay as the API sent them.
            string[] installed = _storage.Suites.Select(s => s.Id).ToArray();

            SearchResult<SeoToolsConnectorApi.Common.Suite> suites;
            try
            {
                Tracking.Tracker.ConnectorDirectory("browse_new", null, null, 0);
                suites = await _client.GetNewSuites(_version, offset, limit, cancelToken);
                // Where is lazy, so the filter is applied when the items are enumerated, against
                // the captured array.
                suites.Items = suites.Items.Where(s => !installed.Contains(s.Id));

            }
            catch (Exception ex)
            {
                throw new ConnectorApiException("Error on getting suites.", ex);
            }

            return ToWizardSuites(suites);
        }

        public async Task<SearchResult<WizardSuite>> GetUpdatedSuites(
            string query = null, string category = null, int? offset = null, int? limit = null, CancellationToken cancelToken = default(CancellationToken))
        {
            // The API query is restricted to the suites found outdated locally; the other
            // parameters narrow it further.
            IEnumerable<string> updatedIds = await this.GetUpdatedIds(cancelToken);

            SearchResult<SeoToolsConnectorApi.Common.Suite> suites;
            try
            {
                suites = await _client.GetSuites(_version, updatedIds, query, category, offset, limit, cancelToken);
            }
            catch (Exception ex)
            {
                throw new ConnectorApiException("Error on getting suites.", ex);
            }

            return ToWizardSuites(suites);
        }

        public async Task Install(WizardSuite suite, Revision revision, CancellationToken cancelToken = default(CancellationToken))
        {
            byte[] data;
            try
            {
                // The install is tracked before the download, and UpdateInstalled fires only after
                // both the download and the save succeed.
                Tracking.Tracker.ConnectorInstalled(suite.Id);
                data = await _client.Download(suite.Id, revision.Hash, cancelToken);
            }
            catch (Exception ex)
            {
                throw new ConnectorApiException("Error on downloading a suite.", ex);
            }

            try
            {
                var ver = new Versions.SuiteVersion(revision.Hash, revision.Number);
                // The revision's hash and number are stored with the suite, so once the versioned
                // list exists the suite compares as current against that revision without another
                // Initialize.
                _storage.Update(suite.Id, ver, data);
            }
            catch (Exception ex)
            {
                throw new WizardStorageException("Error on saving the suite to the storage.", ex);
            }

            OnUpdateInstalled(suite.Id);
        }

        public event EventHandler<string> UpdateInstalled;

        private void OnUpdateInstalled(string suiteId)
            => UpdateInstalled?.Invoke(this, suiteId);

        /// <summary>
        /// No event is raised here; WizardConnectorStorage raises its own Changed after deleting
        /// the file.
        /// </summary>
        public void Remove(string suiteId)
        {
            try
            {
                Tracking.Tracker.ConnectorRemoved(suiteId); 
                _storage.Remove(suiteId);
            }
            catch (Exception ex)
            {
                throw new WizardStorageException("Error on removing the suite from the storage.", ex);
            }
        }

        /// <summary>
        /// Asks the API for the latest versions of the installed suites in batches of 100 ids, so
        /// 250 installed suites take calls of 100, 100 and 50. A failed batch is passed to
        /// SeoToolsUtils.ErrorIfDebug and not rethrown. A suite counts as outdated only when its
        /// installed revision number is known and below the latest one, for example installed 3 and
        /// latest 5.
        /// </summary>
        private async Task<IEnumerable<string>> GetUpdatedIds(CancellationToken cancelToken)
        {
            string[] installedIds = this._storage.Suites.Select(suite => suite.Id).ToArray();

            IEnumerable<SeoToolsConnectorApi.Common.SuiteVersion> updates = null;
            var updatedIds = new List<string>();
            for (var i = 0; i < installedIds.Length; i += 100)
            {
                try
                {                    
                    updates = await this._client.GetLatestVersions(this._version, installedIds.Skip(i).Take(100).ToArray(), cancelToken);
                }
                catch (Exception Excep)
                {
                    updates = null;
                    SeoToolsUtils.ErrorIfDebug("WizardConnectorRepository.GetUpdatedIds", "Error on getting versions data.", Excep);
                }

                if (updates != null)
                {
                    // Suites with no known version, such as files the API did not report in
                    // Initialize, never count as outdated.
                    var ids = from suiteVersion in updates
                              from suite in this._storage.Suites
                              where suiteVersion.SuiteId == suite.Suite.Identifier
                              where suite.Version != null && suite.Version.Number < suiteVersion.RevisionNumber
                              select suite.Suite.Identifier;

                    updatedIds = updatedIds.Concat(ids).ToList();
                }
            }

            return updatedIds;
        }

        /// <summary>
        /// Converts suites with neutral metadata to suites with user-specific metadata.
        /// </summary>
        /// <param name="suites">Suites to be converted.</param>
        /// <returns>Converted suites.</returns>
        private SearchResult<WizardSuite> ToWizardSuites(SearchResult<SeoToolsConnectorApi.Common.Suite> suites)
            => new SearchResult<WizardSuite>
            {
                Offset = suites.Offset,
                HasMore = suites.HasMore,
                Items = suites.Items.Select(suite =>
                    new WizardSuite { Suite = suite, InstalledRevision = this.GetInstalledRevision(suite) })
            };

        /// <summary>
        /// Finds the catalogue revision whose hash equals the installed version's hash. The result
        /// is null when the suite is not installed, has no known version, or its hash is missing
        /// from the suite's revision list. It is evaluated lazily as ToWizardSuites items are
        /// enumerated, so it reflects the storage at that moment.
        /// </summary>
        private Revision GetInstalledRevision(SeoToolsConnectorApi.Common.Suite suite)
        {
            var localSuite = _storage.Suites.FirstOrDefault(s => s.Suite.Identifier == suite.Id);

            if (localSuite?.Version == null)
            {
                return null;
            }
            return suite.Revisions.FirstOrDefault(r => r.Hash == localSuite.Version.Hash);
        }
    }

    /// <summary>
    /// Pairs a catalogue suite with the revision installed locally, if any.
    /// </summary>
    public class WizardSuite
    {
        public SeoToolsConnectorApi.Common.Suite Suite { get; set; }
        public Revision InstalledRevision { get; set; }

        public string Id => Suite.Id;
    }

    /// <summary>
    /// Holds the client version and API address used by the repository and by
    /// VersionedSuiteStorage.
    /// </summary>
    public class ConnectorApiSettings
    {
        public Version ClientVerson { get; set; }
        public Uri ApiUrl { get; set; }
    }
}
