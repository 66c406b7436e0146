using System.Linq;
using Newtonsoft.Json.Linq;

namespace SeoTools.Utils.JsonFlatObject
{
    public static class JsonFlatObjectExtensions
    {
        /// <summary>
        /// Flattens every object held in a property of the given name into the object that holds
        /// it: {"id":1,"stats":{"views":5}} with "stats" gives {"id":1,"views":5}. A property of
        /// that name whose value is no object stays. The token itself is left as it was; a copy is
        /// returned.
        /// </summary>
        public static JToken PromoteNamedPropertiesToParents(this JToken token, string name)
        {
            var key = name.Trim();
            var copy = token.DeepClone();
            var named = copy.SelectTokens("$.." + key).Select(t => t.Parent).OfType<JProperty>()
                .Where(p => p.Name == key && p.Value is JObject).ToList();
            // Deepest first, so an object nested in another promoted one moves up step by step.
            foreach (var property in named.OrderByDescending(p => p.Path.Length))
            {
                var parent = (JObject)property.Parent;
                var children = ((JObject)property.Value).Properties().ToList();
                property.Remove();
                foreach (var child in children)
                    parent[child.Name] = child.Value;
            }
            return copy;
        }
    }
}
