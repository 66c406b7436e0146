using SeoTools.Connectors.Storages;
using SeoTools.Connectors.Wizard.Versions;
using SeoTools.Tracking;
using SeoToolsConnectorApi.Client;
using SeoToolsConnectorApi.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using SeoToolsUI.ViewModels;

namespace SeoTools.Connectors.Wizard
{
    public class WizardConnectorRepository : IWizardConnectorRepository
    {
        public static string FiltereredStart = null;
        private readonly VersionedSuiteStorage storage;
        private readonly IConnectorApiClient client;
        private readonly Version clientVersion;

        public event EventHandler<string> UpdateInstalled;

        public WizardConnectorRepository(string filtereredStart = null)
        {
            // The field is static, so each new repository overwrites the value seen by all
            // instances.
            FiltereredStart = filtereredStart;
            var clientSettings =
                new ConnectorApiSettings()
                {
                    ClientVerson = Assembly.GetExecutingAssembly().GetName().Version,
                    ApiUrl = SeoToolsSettings.Instance.ConnectorApiUrl
                };
            var proxyModel = SeoToolsSettings.Instance.StoreProxy;

            // With the proxy off, a WebProxy with no address and default credentials is used. Any
            // other mode uses the configured server with explicit username and password.
            var webProxy = new WebProxy();
            webProxy.UseDefaultCredentials = true;
            if (proxyModel.Mode != UIProxyModel.ProxyMode.Off)
            {
                webProxy = new WebProxy(proxyModel.Server);
                webProxy.Credentials = new NetworkCredential(proxyModel.Username, proxyModel.Password);
            }
            ConnectorApiClient connectorApiClient = new ConnectorApiClient(clientSettings.ApiUrl.ToString(), webProxy);

            client =
                connectorApiClient
                ?? throw new ArgumentNullException(nameof(ConnectorApiClient));
            // The version comes from the executing assembly and must be known before storage is
            // built from these settings.
            if (clientSettings.ClientVerson == null)
                throw new ArgumentException("Client version is required.", nameof(clientSettings.ClientVerson));
            clientVersion = clientSettings.ClientVerson;
            storage = new VersionedSuiteStorage(clientSettings, client, ConnectorManager.Instance.Value.WizardConnectors);
        }

        public async Task Initialize()
        {
            await storage.Initialize();
        }

        public async Task<Metadata> GetMetadata(CancellationToken cancelToken = default(CancellationToken))
        {
            try
            {
                return await client.GetMetadata(clientVersion, cancelToken);
            }
            catch (Exception ex)
            {
                // Every failure, cancellation included, reaches the caller wrapped as
                // ConnectorApiException.
                throw new ConnectorApiException("Failed to metadata to Connector API.", ex);
            }
        }

        public int GetInstalledCount()
        {
            return storage.Suites.Count();
        }

        public async Task<int> GetUpdatedCount(CancellationToken cancelToken = default(CancellationToken))
        {
            var ids = await GetInstalledIds(cancelToken);
            var total = ids.Count();
            // As a side effect, the static Suite.HasUpdates is set to the ids joined with "__",
            // for example "a__b". It is an empty string when nothing has updates.
            Suite.HasUpdates = String.Join("__", ids);
            return total;
        }

        public async Task<int> GetNewCount(CancellationToken cancelToken = default(CancellationToken))
        {
            var result = await GetNewSuites(null, null, cancelToken);
            // This counts only what one request with no offset or limit returns, after installed
            // suites are removed.
            return result.Items.Count();
        }

        public async Task<int> GetTotalSuitsCount(CancellationToken cancelToken = default(CancellationToken))
        {
            return await client.GetTotalSuitesCount(clientVersion, cancelToken);
        }

        private SearchResult<WizardSuite> Convert(SearchResult<SeoToolsConnectorApi.Common.Suite> presult)
        {
            return new SearchResult<WizardSuite>()
            {
                Offset = presult.Offset,
                HasMore = presult.HasMore,
                Items = presult.Items.Select(Convert)
            };
        }

        private WizardSuite Convert(SeoToolsConnectorApi.Common.Suite suite)
        {
            return new WizardSuite()
            {
                Suite = suite,
                InstalledRevision = GetInstalledRevision(suite)
            };
        }

        private Revision GetInstalledRevision(SeoToolsConnectorApi.Common.Suite suite)
        {
            // An installed suite is matched on Suite.Identifier against the catalogue id. The
            // result is null when the suite is not installed, has no recorded version, or its hash
            // is not among the catalogue's revisions.
            var installedSuite = storage.Suites.FirstOrDefault(s => s.Suite.Identifier == suite.Id);

            if (installedSuite?.Version == null)
            {
                return null;
            }

            return suite.Revisions.FirstOrDefault(r => r.Hash == installedSuite.Version.Hash);
        }

        public async Task<SearchResult<WizardSuite>> GetSuites(string query = null, string category = null, int? offset = null, int? limit = null, CancellationToken cancelToken = new CancellationToken())
        {
            SearchResult<SeoToolsConnectorApi.Common.Suite> result;
            try
            {
                Tracker.Track("WizardConnectorRepository GetSuites " + (query ?? category ?? "some"));
                result = await client.GetSuites(clientVersion, null, query, category, offset, limit, cancelToken);
            }
            catch (Exception ex)
            {
                throw new ConnectorApiException("Failed to query suites to Connector API.", ex);
            }
            return Convert(result);
        }

        public async Task<SearchResult<WizardSuite>> GetNewSuites(int? offset = null, int? limit = null, CancellationToken cancelToken = new CancellationToken())
        {
            var ids = storage.Suites.Select(x => x.Id).ToArray();
            SearchResult<SeoToolsConnectorApi.Common.Suite> result;
            try
            {
                Tracker.Track("WizardConnectorRepository GetNewSuites");
                result = await client.GetNewSuites(clientVersion, offset, limit, cancelToken);

                // Suites already in the id snapshot taken before the request are dropped, so only
                // uninstalled suites count as new.
                result.Items = result.Items.Where(suite => !ids.Contains(suite.Id));
            }
            catch (Exception ex)
            {
                throw new ConnectorApiException("Failed to query suites to Connector API.", ex);
            }
            return Convert(result);
        }

        public async Task<SearchResult<WizardSuite>> GetUpdatedSuites(string query = null, string category = null, int? offset = null, int? limit = null, CancellationToken cancelToken = new CancellationToken())
        {
            // The catalogue is queried only for the ids found to have newer revisions.
            var ids = await GetInstalledIds(cancelToken);
            SearchResult<SeoToolsConnectorApi.Common.Suite> result;
            try
            {
                result = await client.GetSuites(clientVersion, ids, query, category, offset, limit, cancelToken);
            }
            catch (Exception ex)
            {
                throw new ConnectorApiException("Failed to query suites to Connector API.", ex);
            }
            return Convert(result);
        }


        /// <summary>
        /// The download must succeed before storage is touched. UpdateInstalled is raised only
        /// after both steps succeed. A download failure becomes ConnectorApiException and a storage
        /// failure becomes WizardStorageException.
        /// </summary>
        public async Task Install(WizardSuite suite, Revision revision, CancellationToken cancelToken = default(CancellationToken))
        {
            byte[] fileContent;
            try
            {
                Tracker.Track("ConnectorApiClient DownloadFile " + suite.Id);

                fileContent = await client.Download(suite.Id, revision.Hash, cancelToken);
            }
            catch (Exception ex)
            {
                throw new ConnectorApiException("Failed to download to Connector API.", ex);
            }

            try
            {
                storage.Update(suite.Id, new Versions.SuiteVersion(revision.Hash, revision.Number), fileContent);
            }
            catch (Exception ex)
            {
                throw new WizardStorageException("Failed to update the suite.", ex);
            }

            OnUpdateInstalled(suite.Id);
        }

        private void OnUpdateInstalled(string suiteId)
        {
            this.UpdateInstalled?.Invoke(this, suiteId);
        }

        public void Remove(string suiteId)
        {
            try
            {
                Tracker.Track("WizardConnectorRepository Remove " + suiteId);
                storage.Remove(suiteId);
            }
            catch (Exception ex)
            {
                throw new WizardStorageException("Failed to remove the suite.", ex);
            }

        }

        private async Task<IEnumerable<string>> GetInstalledIds(CancellationToken ct)
        {
            var installed = storage.Suites.Select(x => x.Id).ToArray();
            IEnumerable<SeoToolsConnectorApi.Common.SuiteVersion> latestVersions = null;
            var result = new List<string>();

            // Installed ids go to the catalogue in batches of 100. For example, 250 installed
            // suites make three requests, for 100, 100 and 50 ids. A failed batch is logged and
            // not rethrown, so the count goes on with the remaining batches.
            for (var offset = 0; offset < installed.Length; offset += 100)
            {
                try
                {
                    latestVersions = await client.GetLatestVersions(clientVersion, installed.Skip(offset).Take(100).ToArray(), ct);
                }
                catch (Exception ex)
                {
                    SeoToolsUtils.dzy("wizard", "unknown suite", ex);
                    latestVersions = null;
                }

                // A suite counts as updated only when storage has a version for it and the
                // catalogue's latest revision number is strictly greater. Equal numbers do not
                // count, and no response adds nothing.
                var suitesWithUpdates =
                    latestVersions == null
                        ? new List<string>()
                        : latestVersions
                            .SelectMany(suiteVersion => storage.Suites, (suiteVersion, suite) => new { suiteVersion, suite })
                            .Where(y => y.suiteVersion.SuiteId == y.suite.Id && y.suite.Version != null &&
                                        (y.suiteVersion.RevisionNumber > y.suite.Version.Number))
                            .Select(y => y.suite.Id)
                            .ToList();

                result = result.Concat(suitesWithUpdates).ToList();
            }

            return result;
        }
    }
}
