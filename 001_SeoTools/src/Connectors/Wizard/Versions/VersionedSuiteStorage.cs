/*
 * Pairs each locally installed suite with the revision the connector API reports for its file
 * hash. Initialize sends one hash per suite identifier to GetVersions and builds a dictionary
 * keyed by identifier. Update and Remove pass through to WizardConnectorStorage and then keep that
 * dictionary in step. Until Initialize runs, Suites throws, and Update and Remove change only the
 * files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using SeoTools.Connectors.Storages;
using SeoToolsConnectorApi.Client;
using SeoToolsConnectorApi.Common;

namespace SeoTools.Connectors.Wizard.Versions
{
    /// <summary>
    /// A revision as known to the API: its hash and its number, which GetUpdatedIds compares.
    /// </summary>
    public class SuiteVersion
    {
        private SuiteVersion() { }

        public SuiteVersion(string hash, int number)
        {
            this.Hash = hash ?? throw new ArgumentNullException(nameof(hash));
            this.Number = number;
        }

        public string Hash { get; set; }
        public int Number { get; set; }
    }

    public class VersionedSuiteStorage
    {
        private readonly WizardConnectorStorage _storage;
        private readonly IConnectorApiClient _client;
        private readonly Version _version;

        private IDictionary<string, VersionedSuite> _suites;

        public VersionedSuiteStorage(ConnectorApiSettings settings, IConnectorApiClient client, WizardConnectorStorage storage)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            if (settings.ClientVerson == null)
            {
                throw new ArgumentException("ClientVersion must not be null", nameof(settings));
            }

            this._version = settings.ClientVerson;
            this._client = client ?? throw new ArgumentNullException(nameof(client));
            this._storage = storage ?? throw new ArgumentNullException(nameof(storage));
        }

        public async Task Initialize(CancellationToken cancelToken = default(CancellationToken))
        {

            // WizardConnectorStorage.Load must have run first, or this throws.
            if (_storage.Suites == null)
            {
                throw new WizardStorageException("Storage is not initialized");
            }

            // Only suites with a file hash are sent, and for a repeated identifier only the first
            // suite is kept.
            var hashes = _storage.Suites
                .Where(s => s.GitFileHash != null)
                .GroupBy(p => p.Identifier, (k, g) => g.First())
                .Select(s => new SuiteFileHash { SuiteId = s.Identifier, FileHash = s.GitFileHash })
                .ToArray();

            Dictionary<string, SeoToolsConnectorApi.Common.SuiteVersion> suiteVersions = null;
            try
            {
                var versions = await this._client.GetVersions(this._version, hashes, cancelToken);
                // Any API error, or a duplicate SuiteId in the reply that makes ToDictionary
                // throw, is passed to ErrorIfDebug. It leaves every suite with no version, so none
                // is seen as outdated.
                suiteVersions = versions.ToDictionary(x => x.SuiteId);
            }
            catch (Exception Excep)
            {
               SeoToolsUtils.ErrorIfDebug("VersionedSuiteStorage.Initialize", "Error on getting versions.", Excep);
            }

            // Each call replaces the dictionary entirely; a suite the API did not report gets a
            // null version.
            this._suites = this._storage.Suites
                .GroupBy(p => p.Identifier, (k, g) => g.First()) // remove duplicate ids, just in case
                .Select(suite =>
                {
                    SeoToolsConnectorApi.Common.SuiteVersion version;
                    return new VersionedSuite(
                        suite,
                        suiteVersions != null && suiteVersions.TryGetValue(suite.Identifier, out version)
                            ? new SuiteVersion(version.RevisionHash, version.RevisionNumber)
                            : null);
                })
                .ToDictionary(suite => suite.Suite.Identifier);
        }

        /// <summary>
        /// Returns a fresh read-only copy, so callers are not affected by later updates.
        /// </summary>
        public IReadOnlyCollection<VersionedSuite> Suites => this._suites.Values.ToList().AsReadOnly();

        public void Update(string suiteId, SuiteVersion version, byte[] suiteData)
        {
            var suite = this._storage.Update(suiteId, suiteData);
            if (this._suites != null)
            {
                // The entry is keyed by the suiteId passed in and holds the version the caller
                // supplies; the indexer adds a new entry or replaces an existing one.
                this._suites[suiteId] = new VersionedSuite(suite, version);
            }
        }

        public void Remove(string suiteId)
        {
            this._storage.Remove(suiteId);
            // Removing an id that is not present does nothing.
            this._suites?.Remove(suiteId);
        }
    }

    /// <summary>
    /// A suite with its API revision; Version is null when the API reported none.
    /// </summary>
    public class VersionedSuite
    {
        public Suite Suite { get; }
        public SuiteVersion Version { get; }
        public string Id => this.Suite.Identifier;

        public VersionedSuite(Suite suite, SuiteVersion version)
        {
            this.Suite = suite ?? throw new ArgumentNullException(nameof(suite));

            this.Version = version;
        }
    }
}
