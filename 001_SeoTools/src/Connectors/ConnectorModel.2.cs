using System.Collections.Generic;
using System.Linq;
using SeoTools.Utils;

namespace SeoTools.Connectors
{
    public class ConnectorModel : DynamicDictionary
    {
        public ConnectorModel(Dictionary<string, object> dict) : base(dict) { }

        /// <summary>
        /// A new dictionary, so keys changed on the copy leave the original alone; the values
        /// themselves are shared.
        /// </summary>
        public ConnectorModel Clone()
        {
            var newDict = Dictionary.ToDictionary(d => d.Key, d => d.Value);
            return new ConnectorModel(newDict);
        }
    }
}
