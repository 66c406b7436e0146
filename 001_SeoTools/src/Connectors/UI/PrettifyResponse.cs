using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SeoTools.Connectors.UI
{
    /// <summary>
    /// Indents a response body for the connector debugger: JSON and XML are laid out one element
    /// a line; any other text, or text that does not parse, is returned as it is.
    /// </summary>
    public static class PrettifyResponse
    {
        public static string Prettify(string body)
        {
            var text = body?.Trim();
            if (string.IsNullOrEmpty(text))
                return body;
            try
            {
                if (text.StartsWith("{") || text.StartsWith("["))
                    return JToken.Parse(text).ToString(Formatting.Indented);
                if (text.StartsWith("<"))
                    return XDocument.Parse(text).ToString();
            }
            catch (JsonException)
            {
            }
            catch (System.Xml.XmlException)
            {
            }
            return body;
        }
    }
}
