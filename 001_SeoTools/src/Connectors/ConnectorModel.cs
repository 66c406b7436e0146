/*
 * Wraps a dictionary of named values as a dynamic model that connectors build and the template
 * editor reads.
 */
using System.Collections.Generic;
using System.Linq;
using SeoTools.Utils;

namespace SeoTools.Connectors
{
    public class ConnectorModel : DynamicDictionary
    {
        public ConnectorModel(Dictionary<string, object> values) : base(values)
        {
        }

        public ConnectorModel Clone()
        {
            // The clone gets its own dictionary, so adding or removing keys leaves the original
            // intact, but the stored objects are the same references.
            return new ConnectorModel(Dictionary.ToDictionary(e => e.Key, e => e.Value));
        }
    }
}
