using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Xml.Linq;

namespace SeoTools.Connectors.Storages
{
    public class ResourceConnectorStorage
    {
        private readonly ResourceManager manager;

        public IEnumerable<Suite> Suites
        {
            get;
            private set;
        }

        public ResourceConnectorStorage(ResourceManager manager)
        {
            this.manager = manager ?? throw new ArgumentNullException(nameof(manager));
        }

        public void Load()
        {
            // Reads every entry for the current UI culture, falling back to parents. Each value
            // must be an XML string, or this throws. ToArray builds the suites once.
            Suites = manager.GetResourceSet(CultureInfo.CurrentUICulture, true, true)
                            .Cast<System.Collections.DictionaryEntry>()
                            .Select(a => Suite.Build(XElement.Parse((string)a.Value), false))
                            .ToArray();
        }
    }
}
