/*
 * Builds connector suites from the string entries of a resource set, one suite per entry, each
 * parsed as XML with version warnings shown.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Xml.Linq;

namespace SeoTools.Connectors.Storages
{
    public class ResourceConnectorStorage
    {
        private readonly ResourceManager _resource;

        public ResourceConnectorStorage(ResourceManager resource)
        {
            _resource = resource ?? throw new ArgumentNullException(nameof(resource));
        }

        public void Load()
        {
            // Suites stays null until Load runs; an entry that is not a string or not valid XML
            // throws and aborts the whole load.
            var resourceSet = _resource.GetResourceSet(CultureInfo.CurrentUICulture, true, true);

            Suites = resourceSet.Cast<DictionaryEntry>()
                .Select(entry => Suite.Build(XElement.Parse((string)entry.Value), false))
                .ToArray();
        }

        public System.Collections.Generic.IEnumerable<Suite> Suites { get; private set; }
    }
}
