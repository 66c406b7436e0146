using SeoToolsConnectorApi.Client;
using SeoToolsConnectorApi.Common;
using SeoTools.Connectors.Storages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SeoTools.Connectors.Wizard.Versions
{
    /// <summary>
    /// Версия пакета (хеш коммита Git и его номер) <br/>
    /// Если версия нулевая, значит пакет не был установлен
    /// </summary>
    public class SuiteVersion
    {
        /// <summary>
        /// Хеш коммита
        /// </summary>
        public string Hash { get; set; }

        /// <summary>
        /// Номер коммита из GIT
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// Для сигнализации о том, что пакет не установлен
        /// </summary>
        private SuiteVersion() { }

        public SuiteVersion(string hash, int number)
        {
            // A null hash is rejected, so every version built through this constructor carries a
            // hash.
            Hash = hash ?? throw new ArgumentNullException(nameof(hash));
            Number = number;
        }
    }

    /// <summary>
    /// Хранилище пакетов, которое следит за версиями пакетов
    /// </summary>
    public class VersionedSuiteStorage
    {
        /// <summary>
        /// Для cохранения пакетов в LiteDb
        /// </summary>
        private readonly WizardConnectorStorage connectorStorage;

        /// <summary>
        /// Обращение к серверу
        /// </summary>
        private readonly IConnectorApiClient apiClient;

        /// <summary>
        /// Версия программы
        /// </summary>
        private readonly Version clientVersion;

        /// <summary>
        /// Пакеты с информацией о версии
        /// </summary>
        private IDictionary<string, VersionedSuite> suites;

        /// <summary>
        /// Все пакеты
        /// </summary>
        public IReadOnlyCollection<VersionedSuite> Suites => suites.Values.ToList().AsReadOnly();

        /// <summary>
        /// Создает хранилище для версионированных пакетов
        /// </summary>
        /// <param name="settings">Параметры доступа к Api сервера</param>
        /// <param name="apiClient">Обращение к серверу</param>
        /// <param name="connector">Для cохранения пакетов в БД</param>
        public VersionedSuiteStorage(ConnectorApiSettings settings, IConnectorApiClient apiClient, WizardConnectorStorage connector)
        {
            if (settings == null)
                throw new ArgumentNullException(nameof(settings));

            // ClientVerson is checked up front because Initialize sends it with every version
            // request.
            if (settings.ClientVerson == null)
                throw new ArgumentException($"{nameof(settings.ClientVerson)} is null", nameof(settings));

            this.apiClient = apiClient ?? throw new ArgumentNullException(nameof(apiClient));
            this.connectorStorage = connector ?? throw new ArgumentNullException(nameof(connector));
            clientVersion = settings.ClientVerson;
        }

        /// <summary>
        /// Загружает список пакетов с сервера и их версии и проверяет их на обновление <br/>
        /// Если пакет не установлен, то его версия нулевая
        /// </summary>
        public async Task Initialize(CancellationToken cancelToken = default(CancellationToken))
        {
            // Only suites with a known file hash are sent. Duplicates by Identifier keep the first
            // record, so each suite id is asked about once.
            var hashes = connectorStorage.Suites?
                .Where(x => x.GitFileHash != null)
                .GroupBy(x=>x.Identifier)
                .Select(x=>x.First())
                .Select(s => new SuiteFileHash {SuiteId = s.Identifier, FileHash = s.GitFileHash})
                .ToArray();

            // A null Suites collection is reported as a missing install folder rather than treated
            // as an empty list.
            if(hashes == null)
                throw new WizardStorageException("Не удаётся проверить обновления, путь для распаковки установленных пакетов не существует!", null);


            Dictionary<string, SeoToolsConnectorApi.Common.SuiteVersion> installedVersions = null;

            // A server failure is logged and swallowed. installedVersions stays null, every suite
            // gets a null version, and no updates are reported.
            try
            {
                var versions = await apiClient.GetVersions(clientVersion, hashes, cancelToken);

                // ToDictionary throws on a repeated SuiteId. That exception is caught by the same
                // handler.
                installedVersions = versions.ToDictionary(x => x.SuiteId);

            }
            catch (Exception e)
            {
                SeoToolsUtils.Log("Получение версий пакетов с сервера", "Данные не получил. Продолжаю выполнение без поиска обновлений.", e);
            }

            // Grouping keeps the first stored copy of each Identifier, so duplicate records never
            // make ToDictionary throw. A suite the server did not return gets a null version.
            suites = connectorStorage.Suites
                .GroupBy(x => x.Identifier)
                .Select(x=>x.First())
                .Select(suite => new VersionedSuite(suite, installedVersions != null && installedVersions.TryGetValue(suite.Identifier, out var version)
                    ? new SuiteVersion(version.RevisionHash, version.RevisionNumber)
                    : null))
                .ToDictionary(x => x.Suite.Identifier);
        }

        /// <summary>
        /// Обновляет пакет в хранилище
        /// </summary>
        public void Update(string suiteId, SuiteVersion version, byte[] suiteData)
        {
            // Storage is written first, and the cache changes only if that call returns without
            // throwing.
            var suite = connectorStorage.Update(suiteId, suiteData);

            // Before Initialize there is no cache, so only storage is updated. The indexer adds or
            // replaces the entry.
            if(suites != null)
                suites[suiteId] = new VersionedSuite(suite, version);
        }

        /// <summary>
        /// Удаляет пакет с указанным идентификатором
        /// </summary>
        /// <param name="suiteId">Идентификатор</param>
        public void Remove(string suiteId)
        {
            connectorStorage.Remove(suiteId);
            // Removing an id that is not in the cache does nothing.
            suites?.Remove(suiteId);
        }
    }

    /// <summary>
    /// Pairs a stored suite with its server version. Version is null when the server reported none
    /// or could not be reached.
    /// </summary>
    public class VersionedSuite
    {
        private readonly Suite suite;

        private readonly SuiteVersion version;

        public Suite Suite => suite;

        public SuiteVersion Version => version;

        public string Id => Suite.Identifier;

        public VersionedSuite(Suite suite, SuiteVersion version)
        {
            this.suite = suite ?? throw new ArgumentNullException(nameof(suite));
            this.version = version;
        }
    }
}
