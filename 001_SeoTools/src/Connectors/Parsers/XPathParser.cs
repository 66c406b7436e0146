/*
 * Extracts values from a fetched response with an XPath expression. A JSON body is converted to
 * XML and loaded into an HtmlAgilityPack document, so the same XPath works on it. With children,
 * the parser selects repeated nodes: for each node it first runs the hidden children to cache
 * values, then lets each visible child fill one column of that node's row. Without children, it
 * reads one value from the whole document, either into a single cell or into the cache. Name
 * escapes of the form _x…_ that the JSON-to-XML step leaves in extracted text are turned back into
 * characters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using HtmlAgilityPack;
using SeoTools.Connectors.Parsers.Exceptions;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.Utils;
using static SeoTools.SeoToolsFetcher;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Text.RegularExpressions;

namespace SeoTools.Connectors.Parsers
{
    public class XPathParser : AbstractParser
    {
        /// <summary>
        /// The expression is trimmed at load and compiled as a template against the model before
        /// each use.
        /// </summary>
        public string Expr { get; set; }

        /// <summary>
        /// This is optional. When set, it is also template-compiled and passed to GetInnerTexts
        /// with the expression.
        /// </summary>
        public string Attribute { get; set; }

        /// <summary>
        /// Matches "_x", then four hexadecimal digits, then "_".
        /// </summary>
        private static readonly Regex JsonToXmlConvertedSyntax = new Regex("_x[0-9A-Fa-f]{4}_", RegexOptions.Compiled);

        public XPathParser(XElement xElement, AbstractConnector connector) : base(connector)
        {
            LoadConfig(xElement);
        }

        public sealed override void LoadConfig(XElement x, bool hasChildren = true)
        {
            // Trimming keeps stray whitespace around the configured expression out of the XPath.
            Expr = XmlUtils.AttributeValueOrThrow<string>(x, "Expr").Trim();

            Attribute = XmlUtils.AttributeValueOrDefault<string>(x, "Attribute");
            
            base.LoadConfig(x, hasChildren);
        }

        private HtmlNode GetDocumentNode(FetchResult fetchResult)
        {
            // A body whose first non-whitespace character is "<" uses the already loaded
            // HtmlDocument. Any other body must parse as JSON, or an exception is thrown.
            if (IsValidXml(fetchResult.Body))
                return fetchResult.HtmlDocument.DocumentNode;
            else if (IsValidJson(fetchResult.Body))
                return JsonToHtmlDoc(fetchResult.Body);
            else
                throw new Exception("Couldn't parse document node");
        }

        private bool IsValidXml(string source)
        {
            // Only the first non-whitespace character is checked. Well-formedness is not.
            if (!string.IsNullOrEmpty(source) && source.TrimStart().StartsWith("<"))
                return true;
            return false;
        }

        /// Turns escaped characters left by the json to xml conversion (ex. _x0040_) back into unicode escapes and unescapes them
        private string FixJsonXmlRemoveUnicode(string input, Regex JsonToXmlConvertedSyntax)
        {
            foreach (Match itemMatch in JsonToXmlConvertedSyntax.Matches(input))
            {
                //replace x with u so the unescape will work
                var jsonUnicode = itemMatch.Value.Replace("_x", "\\u");

                //remove the _ at index
                var fixedUnicodeChar = jsonUnicode.Remove(jsonUnicode.IndexOf("_"), 1);
                input = input.Replace(itemMatch.Value, fixedUnicodeChar);
            }

            return Regex.Unescape(input);             
        }

        private static bool IsValidJson(string source)
        {
            try
            {
                // Only a JsonReaderException counts as "not JSON". Other exceptions propagate to
                // the caller.
                JToken.Parse(source);
                return true;
            }
            catch (JsonReaderException)
            {
                return false;
            }
        }

        private HtmlAgilityPack.HtmlNode JsonToHtmlDoc(string json)
        {
            var jToken = JToken.Parse(json);
            // A top-level array or value is wrapped in an object, so each array item becomes an
            // "item" element under the root.
            var jObj = jToken as JObject ?? new JObject(new JProperty("item", jToken));
            
            // Every property whose name contains a colon is renamed, so "og:title" becomes
            // "og_title". A colon would otherwise be read as an XML namespace prefix.
            foreach (JProperty jProperty in AllTokens(jObj).Where(t => t.Type == JTokenType.Property && ((JProperty)t).Name.Contains(":")).Reverse())
            {
                //JToken.Replace replaces existing value with value passed in
                var newJProperty = new JProperty(jProperty.Name.Replace(':', '_'), jProperty.Value);
                jProperty.Replace(newJProperty);
            }

            // Wrapping everything in a "root" element gives several top-level properties a single
            // XML document element.
            var xml = JsonConvert.DeserializeXmlNode(JsonConvert.SerializeObject(jObj), "root");

            using (var sw = new StringWriter())
            using (var xw = XmlWriter.Create(sw))
            {
                xml.WriteTo(xw);
                xw.Flush();
                var xmlString = sw.GetStringBuilder().ToString();

                var convertedHtmlDoc = new HtmlAgilityPack.HtmlDocument();
                // The XML text is loaded as HTML so that XPath runs through HtmlAgilityPack, the
                // same way as on fetched pages. The returned node is the root element.
                convertedHtmlDoc.LoadHtml(xmlString);
                return convertedHtmlDoc.DocumentNode.SelectSingleNode("/root");
            }
        }

        private IEnumerable<JToken> AllTokens(JObject obj)
        {
            // Tokens are walked depth-first with an explicit stack. Every token is yielded:
            // properties, values and array items. Because children are pushed in order, the last
            // child is visited first.
            var toSearch = new Stack<JToken>(obj.Children());
            while (toSearch.Count > 0)
            {
                var inspected = toSearch.Pop();
                yield return inspected;
                foreach (var child in inspected)
                    toSearch.Push(child);
            }
        }

        public override ResultCell[,] Parse(FetchResult fetchedResult,
                                        ConnectorModel model,
                                        ResultField[] headers = null,
                                        PageCursor cursor = null)
        {
            // Make sure we're only running if an appending identifier was request
            if (Children.Any())
            {
                // With headers, only non-hidden children whose identifier was requested get
                // columns. Without headers, every child is used, hidden ones included.
                var appendableChildren = headers != null ? Children
                    .Where(e => e.CacheAndHide == false && headers.Any(f => f.Identifier.Equals(e.Identifier))).ToList() : Children;

                if (!appendableChildren.Any())
                {
                    return null;
                }

                // Hidden children run on each node before its visible cells are parsed, so their
                // cache items are added first.
                var previousChildren = Children.Where(e => e.CacheAndHide).ToList();

                var compiledExpr = Connector.CompileTemplate(model, Expr);

                var mainDocumentNode = GetDocumentNode(fetchedResult);

                var nodes = mainDocumentNode.SelectNodes(compiledExpr);

                // The retry lowercases the whole expression, string literals included, because
                // HtmlAgilityPack stores element names in lowercase.
                if (nodes == null)
                {
                    // Case-insensitive
                    nodes = mainDocumentNode.SelectNodes(compiledExpr.ToLower());
                }

                if (nodes == null)
                {
                    // When nothing matches, there are zero rows but the child column count is
                    // kept.
                    return new ResultCell[0, appendableChildren.Count];
                }
                
                // There is one row per matched node and one column per selected child, in child
                // order.
                var result = new ResultCell[nodes.Count, appendableChildren.Count];

                // r advances once per node, so it always equals i.
                var r = 0;

                for (int i = 0, ii = nodes.Count; i < ii; i++)
                {
                    var node = nodes[i];

                    // Step 1, parse hidden fields

                    var col = 0; // Hidden fields won't be parsed here so starting at zero

                    foreach (var parser in previousChildren)
                    {
                        parser.ParseHiddenValue(model, node, 0);
                    }

                    // Step 2, parse cell values
                    foreach (var parser in appendableChildren)
                    {
                        parser.ParseValue(r, col, result, model, node, 0);
                        col++;
                    }

                    r++;
                }

                return result;
            }

            // Only child simply return the value

            if (headers != null)
            {
                // A hidden parser runs even when it was not requested, so that its cache item is
                // filled. A visible one runs only when its identifier was requested.
                if (!CacheAndHide && !headers.Any(e => e.Identifier.Equals(Identifier)))
                {
                    return null;
                }
            }

            var doc = GetDocumentNode(fetchedResult);

            if (CacheAndHide)
            {
                ParseHiddenValue(model, doc, 0);
                // A hidden parser only caches its value and returns null, which produces no cells.
                return null;
            }
            
            var cell = new ResultCell[1, 1];

            // The whole document node is the fragment here.
            ParseValue(0, 0, cell, model, doc);

            return cell;            
        }

        public override void ParseValue(int row,
                                        int col,
                                        ResultCell[,] result,
                                        ConnectorModel model,
                                        object fragment,
                                        int? countRows = null)
        {
            HtmlNode node = null;

            if (ParseParent)
            {
                // With ParseParent set, the expression runs on the whole fetched document instead
                // of the node the parent passed. The model dictionary must hold a FetchResult
                // under "FetchedResult".
                node = GetDocumentNode((FetchResult)model.Dictionary["FetchedResult"]);
            }
            else
            {
                node = (HtmlNode)fragment;
            }

            var compiledExpr = Connector.CompileTemplate(model, Expr);
            var attribute = Attribute;

            if (!string.IsNullOrEmpty(attribute))
            {
                attribute = Connector.CompileTemplate(model, Attribute);
            }
            
            // Only the first text is used. When nothing matches, null is passed to Convert.
            string[] texts = HtmlDocumentUtils.GetInnerTexts(node, compiledExpr, attribute, "text");
            
            // The escape repair runs only when the first text contains an _x…_ sequence.
            var text = texts.Length == 0 ? (string)null : JsonToXmlConvertedSyntax.IsMatch(texts[0]) ?
                     FixJsonXmlRemoveUnicode(texts[0], JsonToXmlConvertedSyntax) :
                     texts[0];
                     
            result[row, col] = Convert(text);
        }

        public override void ParseHiddenValue(ConnectorModel model, object fragment, int? countRows)
        {
            // Unlike ParseValue, this ignores ParseParent and always uses the given fragment.
            var node = (HtmlNode)fragment;

            var compiledExpr = Connector.CompileTemplate(model, Expr);
            var attribute = Attribute;

            if (!string.IsNullOrEmpty(attribute))
            {
                attribute = Connector.CompileTemplate(model, Attribute);
            }

            var view = HtmlDocumentUtils.GetInnerTexts(node, compiledExpr, attribute, "text");
            var result = view.Length == 0 ? (string)null : JsonToXmlConvertedSyntax.IsMatch(view[0]) ?
                     FixJsonXmlRemoveUnicode(view[0], JsonToXmlConvertedSyntax) :
                     view[0];

            // The converted value is cached as its string form.
            AddCacheItem(Convert(result).Value.ToString(), model);
        }

        public override Type ParseValueExpects()
        {
           // This is the fragment type that ParseValue and ParseHiddenValue cast to.
           return typeof(HtmlNode);
        }
    }
}
