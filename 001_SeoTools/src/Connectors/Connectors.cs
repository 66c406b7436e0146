/*
 * Keeps the add-in's registry of connector suites, loaded from a wizard folder and from configured
 * folders. The registry is a lazily created single instance. Init loads both storages and merges
 * their suites by identifier; when both define the same identifier, the wizard copy wins. The
 * connector dictionary is rebuilt from the merged suites, and Changed is raised each time. A
 * change in the wizard storage triggers the same rebuild.
 */
using SeoTools.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SeoTools.Connectors
{
    public class ConnectorReloadEventArgs : EventArgs
    {
        internal string ConnectorId { get; }

        internal ConnectorReloadEventArgs(string connectorId) {

            this.ConnectorId = connectorId;
        }
    }

    public class SelectValuePaginationInfo
    {
        public bool HasMorePages { get; set; }
        public string PaginationTitle { get; set; }

        /// <summary>
        /// Builds the count label. With hasMorePages true, 50 fetched rows and AvaliableRows null,
        /// the label is "showing first 50 of ? items". If AvaliableRows is 200, it becomes "showing
        /// first 50 of 200 items". With no more pages and no total, the fetched count is used as
        /// the total.
        /// </summary>
        public SelectValuePaginationInfo(bool hasMorePages, PageCursor cursor)
        {
            string info = null;
            if (cursor.AvaliableRows.HasValue)
            {
                info = " of " + cursor.AvaliableRows.ToString() + " items";
            }
            else
            {
                if (hasMorePages)
                {
                    info = " of ? items";
                }
                else
                {
                    info = " of " + cursor.FetchedRows.ToString() + " items";
                }
            }

            HasMorePages = hasMorePages;
            PaginationTitle = ((hasMorePages ? "showing first " : "showing ") + cursor.FetchedRows.ToString()) + info;
        }
    }

    public class ConnectorManager
    {
        public IDictionary<string, Suite> Suites { get; private set; }
        public IDictionary<string, AbstractConnector> Connectors { get; private set; }
        public Storages.WizardConnectorStorage WizardConnectors{ get; private set; }
        public Storages.FolderConnectorStorage PathConnectors { get; private set; }

        public event EventHandler Changed;

        private ConnectorManager() {
            Init();
        }

        /// <summary>
        /// Created on first access of Value, and the constructor runs Init, so the first access
        /// does all the disk loading.
        /// </summary>
        static public Lazy<ConnectorManager> Instance = new Lazy<ConnectorManager>(() => new ConnectorManager());

        public void Init() {
            try
            {
                SeoToolsUtils.SetStatusBar("Loading SeoTools Connectors...");

                // Created first because ExcludeApiConnectorsPath reads WizardConnectors.Directory
                // when the folder list is filtered.
                WizardConnectors = new Storages.WizardConnectorStorage(ExpandPath(SeoToolsSettings.Instance.ConnectorWizardPath));
                WizardConnectors.Changed += (s, e) => { UpdateDictionaries(); };

                var folders = from el in XmlUtils.GetElements(SeoToolsSettings.Instance.Connectors, "Paths.Path", null) select ExpandPath(el.Value);

                // Drops the wizard directory from the configured folders, so its suites are not
                // loaded a second time as folder connectors.
                folders = ExcludeApiConnectorsPath(folders);
                PathConnectors = new Storages.FolderConnectorStorage(folders.ToArray());

                WizardConnectors.Load();
                PathConnectors.Load();
                UpdateDictionaries();
            }
            finally {
                // Clears the status bar even when loading throws.
                SeoToolsUtils.ClearStatusBar();
            }
        }

        public List<AbstractConnector> GetInitializedSpiderConnectors()
        {
            var connectors = Connectors.Values.Where(e => e.AvailableInSpider).ToList();
            // Init is called on every matching suite each time this method is called, not just
            // once.
            connectors.ForEach(e => e.Suite.Init());

            return connectors;
        }

        public AbstractConnector GetInitializedConnector(string identifier)
        {
            // An unknown identifier returns null rather than throwing.
            if (!Connectors.ContainsKey(identifier))
            {
                return null;
            }

            var conn = Connectors[identifier];
            conn.Suite.Init();

            return conn;
        }

        public Suite GetInitializedSuite(string identifier)
        {
            if (!Suites.ContainsKey(identifier))
            {
                return null;
            }

            var suite = Suites[identifier];
            suite.Init();

            return suite;
        }

        private string ExpandPath(string path)
        {
           return path.Replace("%home%", SeoToolsFunctions.Path.FullName);
        }

        private void UpdateDictionaries() {
            // Each suite is tagged with a priority, 2 for wizard and 0 for folder. Per identifier,
            // the first suite with the highest priority is kept, so a wizard suite replaces a
            // folder suite of the same identifier.
            Suites = WizardConnectors.Suites.Select(suite => new { Suite = suite, Priority = 2 })
                .Union(PathConnectors.Suites.Select(suite => new { Suite = suite, Priority = 0 }))
                .Where(x => x != null)
                .GroupBy(x => x.Suite.Identifier)
                .Select(g => g.First(x => x.Priority == g.Max(y => y.Priority)).Suite)
                .ToDictionary(x => x.Identifier);

            // ToDictionary throws ArgumentException if two kept suites expose connectors with the
            // same FullIdentifier.
            Connectors = Suites.Values.SelectMany(x => x.Connectors.Values).ToDictionary(x => x.FullIdentifier);

            if (Changed != null) {
                Changed(this, new EventArgs());
            }
        }

        private IEnumerable<string> ExcludeApiConnectorsPath(IEnumerable<string> paths)
        {
            return paths.Where(path => FormatPath(path) != FormatPath(WizardConnectors.Directory));
        }

        internal static string FormatPath(string path)
        {
            // Normalises a path so that "C:\X\" and "C:\X" compare equal; the comparison is
            // ordinal and case-sensitive.
            return Path.GetFullPath(path).TrimEnd('\\');
        }
    }
}
