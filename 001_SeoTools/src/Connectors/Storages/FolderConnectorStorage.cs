/*
 * Gathers connector suites from the XML files at the top level of each configured folder, in
 * folder order, into one list. Load reads the version-warning setting once and passes it to every
 * suite it builds. A file that fails to load is skipped so the rest still load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace SeoTools.Connectors.Storages
{
    public class FolderConnectorStorage
    {
        private readonly IEnumerable<string> _directories;

        public FolderConnectorStorage(IEnumerable<string> directories)
        {
            _directories = directories ?? throw new ArgumentNullException(nameof(directories));
        }

      
        public void Load()
        {
            // Check config if we need to hide warnings
            bool hideWarnings = SeoToolsSettings.Instance.HideConnectorVersionWarnings;

            var suites = new List<Suite>();
            foreach (var directory in _directories)
            {
                // Each call to Load rebuilds the list from scratch, so files removed since the
                // last call disappear; Suites is null before the first call.
                suites.AddRange(LoadSuitesFromDirectory(directory, hideWarnings));
            }

            Suites = suites;
        }

        public IEnumerable<Suite> Suites { get; private set; }

        private IEnumerable<Suite> LoadSuitesFromDirectory(string directory, bool HideVersionWarnings)
        {
            // A missing folder contributes nothing instead of throwing.
            if (!Directory.Exists(directory))
            {
                return Enumerable.Empty<Suite>();
            }

            var suites = new List<Suite>();
            var files = Directory.GetFiles(directory, "*.xml");
            foreach (var file in files)
            {
                try
                {
                    var element = XElement.Load(file);
                    var suite = Suite.Build(element, HideVersionWarnings);
                    suites.Add(suite);
                }
                catch (Exception ex)
                {
                    // Errors are matched by their message text, so only the empty-file case is
                    // ignored silently; every other failure is reported with the file path.
                    if (ex.Message != "Root element is missing.")
                    {
                        // Root element is missing.
                        // Means empty file, LoadXml fail without root node
                        SeoToolsUtils.Error("Failed to load connector suite", file, ex, "FolderConnectorStorage.LoadSuitesFromDirectory", true);
                    }
                }
            }

            return suites;
        }
    }
}
