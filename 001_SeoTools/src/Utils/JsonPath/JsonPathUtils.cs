/*
 * Evaluates a JSON path (Newtonsoft's JSONPath) against a JSON text: one string per value found,
 * plain values as their text, objects and arrays as compact JSON.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SeoTools.Utils.JsonPath
{
    public static class JsonPathUtils
    {
        public static IEnumerable<string> GetValues(string json, string jsonPath)
        {
            return JToken.Parse(json).SelectTokens(jsonPath)
                .Select(token => token is JValue value ? value.Value?.ToString() : token.ToString(Formatting.None))
                .ToList();
        }
    }
}
