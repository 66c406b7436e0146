using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using HtmlAgilityPack;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.Utils;
using static SeoTools.SeoToolsFetcher;

namespace SeoTools.Connectors.Parsers
{
    public class XPathParser : AbstractParser
    {
        public string Expr { get; set; }
        public string Attribute { get; set; }
 
        public XPathParser(XElement x, AbstractConnector parentConnector)
            : base(parentConnector)
        {
            LoadConfig(x);
        }

        /// <summary>
        /// Sealed because the constructor calls it, so no subclass override can run before that
        /// subclass is initialised.
        /// </summary>
        public sealed override void LoadConfig(XElement x, bool hasChildren = true)
        {
            Expr = (XmlUtils.AttributeValueOrThrow<String>(x, "expr").Trim());
            Attribute = XmlUtils.AttributeValueOrDefault<String>(x, "attribute");
            base.LoadConfig(x, hasChildren);
        }

        private HtmlNode HtmlNodeFactory(FetchResult result)
        {
            if (IsHtmlDocument(result.Body))
            {
                return GetDocumentNode(result.HtmlDocument);
            }
            else if (IsJson(result.Body))
            {
                return JsonToHtmlNode(result.Body);
            }
            else
            {
                throw new Exception("Invalid xPath endpoint!");
            }
        }

        private bool IsHtmlDocument(string body)
        {
            // A doctype or an html tag, in any case and after leading whitespace, counts as HTML.
            if (!string.IsNullOrEmpty(body)
                && (body.TrimStart().StartsWith("<html", StringComparison.OrdinalIgnoreCase)
                    || body.TrimStart().StartsWith("<!doctype", StringComparison.OrdinalIgnoreCase))
            )
            {
                return true;
            }

            return false;
        }

        private string UnescapeJsonVariables(string expr, Regex regex)
        {
            foreach (Match item in regex.Matches(expr))
            {
                var next = item.Value.Replace("#", "");
                var index = next.IndexOf("<");
                if (index >= 0) next = next.Remove(index, 1);
                expr = expr.Replace(item.Value, next);
            }

            // Regex.Unescape turns escapes such as \t into characters and throws ArgumentException
            // on an unrecognised escape.
            return Regex.Unescape(expr);
        }

        private static bool IsJson(string body)
        {
            try
            {
                JToken.Parse(body);

                return true;
            }
            catch (JsonReaderException)
            {
                return false;
            }
        }

        private HtmlNode JsonToHtmlNode(string body)
        {
            var jToken = JToken.Parse(body);
            // A top-level array or value that IsJson accepts is wrapped in an object, so each
            // array item becomes an "item" element under the root.
            var jObject = jToken as JObject ?? new JObject(new JProperty("item", jToken));

            foreach (var property in DescendantChildren(jObject).Where(d => d.Type == JTokenType.Property).Reverse())
            {
                var jProperty = (JProperty) property;

                // A colon would be read as an XML namespace prefix, so "a:b" becomes "a_b".
                // Expressions must use the underscore form.
                if (jProperty.Name.Contains(":"))
                {
                    var escaped = new JProperty(jProperty.Name.Replace(':', '_'), jProperty.Value);
                    jProperty.Replace(escaped);
                }
            }

            var fakeXml = JsonConvert.DeserializeXmlNode(JsonConvert.SerializeObject(jObject), "element");

            using (var stringWriter = new StringWriter())
            {
                using (var jsonToXmlWriter = XmlWriter.Create(stringWriter))
                {
                    fakeXml.WriteTo(jsonToXmlWriter);
                    jsonToXmlWriter.Flush();
                    string xml = stringWriter.GetStringBuilder().ToString();

                    var doc = new HtmlDocument();
                    doc.LoadHtml(xml);

                    // The JSON was wrapped in a root named "element", so child expressions are
                    // evaluated relative to that root.
                    return GetDocumentNode(doc).SelectSingleNode("element");
                }
            }
        }

        private IEnumerable<JToken> DescendantChildren(JObject jObject)
        {
            var stack = new Stack<JToken>(jObject.Children());
            while (stack.Count > 0)
            {
                var jToken = stack.Pop();

                yield return jToken;

                foreach (var child in jToken.Children())
                {
                    stack.Push(child);
                }
            }
        }

        private static HtmlNode GetDocumentNode(HtmlDocument document)
        {
            return document.DocumentNode;
        }

        public override ResultCell[,] Parse(FetchResult fetchedResult, ConnectorModel model,
            ResultField[] headers = null, PageCursor cursor = null)
        {
            if (!Children.Any())
            {
                // A leaf parser whose column was not requested contributes nothing.
                if (headers != null && !headers.Any(h => h.Identifier.Equals(Identifier))) return null;

                var outer = new ResultCell[1, 1];
                ParseValue(0, 0, outer, model, HtmlNodeFactory(fetchedResult), null);

                return outer;
            }

            var parsers = headers == null
                ? Children
                : Children.Where(p => headers.Any(h => h.Identifier.Equals(p.Identifier))).ToList();

            if (!parsers.Any()) return new ResultCell[0, parsers.Count];

            var expr = Connector.CompileTemplate(model, Expr);
            var htmlDoc = HtmlNodeFactory(fetchedResult);

            var htmlNodes = htmlDoc.SelectNodes(expr);

            // HtmlAgilityPack lowercases element names, so JSON keys with capitals only match a
            // lowercased expression. For example, //Items/Name is retried as //items/name. String
            // literals in predicates are lowercased too.
            if (htmlNodes == null) htmlNodes = htmlDoc.SelectNodes(expr.ToLower());

            // No match with either casing gives null, while no requested columns gives an empty
            // table.
            if (htmlNodes == null) return null;

            var countNodes = htmlNodes.Count;

            var result = new ResultCell[countNodes, parsers.Count];

            var nodesRead = 0;
            while (nodesRead < countNodes)
            {
                var node = htmlNodes[nodesRead];

                var i = 0;
                foreach (var parser in parsers)
                {
                    parser.ParseValue(nodesRead, i, result, model, node, 0);
                    i++;
                }

                nodesRead++;
            }

            return result;
        }

        public override void ParseValue(int row, int col, ResultCell[,] result, ConnectorModel model, object fragment, int? countRows = null)
        {
            // The fragment must be an HtmlNode, as ParseValueExpects states, or the cast throws.
            var node = (HtmlNode)fragment;

            var expr = Connector.CompileTemplate(model, Expr);
            var attr = Attribute;

            if (!string.IsNullOrEmpty(attr))
            {
                attr = Connector.CompileTemplate(model, Attribute);
            }

            var matches = HtmlDocumentUtils.GetInnerTexts(node, expr, attr);

            string parsableValue;

            // When nothing matches, null reaches Convert. Otherwise only the first match is used.
            if (matches.Length == 0)
            {
                parsableValue = null;
            }
            else
            {
                // Only a value starting with # followed by lowercase letters, digits, dots or
                // percent signs is unescaped. Other values are used as read.
                var regex = new Regex("^(#[.a-z0-9%]+)");

                if (regex.IsMatch(matches[0]))
                {
                    parsableValue = UnescapeJsonVariables(matches[0], regex);
                }
                else
                {
                    parsableValue = matches[0];
                }
            }

            result[row, col] = Convert((string)parsableValue);
        }

        public override Type ParseValueExpects()
        {
            return typeof (HtmlNode);
        }
    }
}
