/*
 * Computes one value by rendering a template over a cloned model after child parsers have added
 * their results to it. Parse works on a whole fetch result, while ParseValue works on one
 * fragment, which the template sees as Fragment. ParseHiddenValue does the same as ParseValue but
 * only caches the result. With CacheAndHide set, the value is stored in the original model under
 * this parser's Identifier instead of becoming a cell, so later parsers and templates can read it.
 */
using ExifLib;
using SeoTools.Connectors.External;
using SeoTools.Razor;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.Utils;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using static SeoTools.SeoToolsFetcher;

namespace SeoTools.Connectors.Parsers {
    public class ComputeParser : AbstractParser {
        public string Expr { get; set; }

        public ComputeParser(XElement xElement, AbstractConnector connector) : base(connector) {
            LoadConfig(xElement);
        }

        public override sealed void LoadConfig(XElement x, bool hasChildren = true) {
            Expr = x.AttributeValueOrThrow<string>("Expr", true);
            base.LoadConfig(x, hasChildren);
        }

        public override ResultCell[,] Parse(FetchResult fetchedResult, ConnectorModel model, ResultField[] headers = null, PageCursor cursor = null) {
            // Hidden parsers skip the header filter, because they must still compute even when no
            // column for them was requested.
            if ((headers != null) && (!CacheAndHide) && (!headers.Any(e => e.Identifier.Equals(Identifier))))
                return null;

            var dictionary = model.Clone();

            if (Children.Any()) {
                foreach (var parser in Children) {
                    var localHeaders = parser.GetHeaders();
                    // Child values go into the clone only, so they never reach the model that
                    // other parsers see.
                    var result = parser.Parse(fetchedResult, dictionary);

                    int i = 0;
                    foreach (var localHeader in localHeaders) {
                        object[] children = result.SliceColumnWithSelector(i, e => e.Value);
                        dictionary.Dictionary[localHeader.Identifier] = children.FirstOrDefault();
                        // A child column "price" with values 3 and 5 yields dictionary["price"] =
                        // 3 and dictionary["prices"] = [3, 5].
                        dictionary.Dictionary[localHeader.Identifier + "s"] = children;
                        i++;
                    }
                }
            }

            string value = RazorMethods.Render(Connector.GetRazorTemplate(Expr), dictionary);
            if (CacheAndHide) {
                // The converted value is stored as text in the caller's model, not in the clone,
                // and no cell is returned.
                AddCacheItem(Convert(value).Value.ToString(), model);
                return null;
            }
            return new[, ] { { Convert(value) } };
        }

        public override void ParseValue(int row, int col, ResultCell[,] result, ConnectorModel model, dynamic fragment, int? countRows = null) {
            var dictionary = model.Clone();
            ((dynamic)dictionary).Fragment = (object)fragment;

            foreach (var parser in Children) {
                var value = new ResultCell[1, 1];
                // Each child fills a 1 by 1 cell from the same fragment. Only its single value is
                // exposed, with no plural entry.
                parser.ParseValue(0, 0, value, dictionary, fragment, countRows);
                dictionary.Dictionary[parser.Identifier] = value[0, 0].Value;
            }

            string res = RazorMethods.Render(Connector.GetRazorTemplate(Expr), dictionary);
            result[row, col] = Convert(res);
        }

        public override void ParseHiddenValue(ConnectorModel model, dynamic fragment, int? countRows) {
            var dictionary = model.Clone();
            ((dynamic)dictionary).Fragment = (object)fragment;

            foreach (var parser in Children) {
                var value = new ResultCell[1, 1];
                parser.ParseValue(0, 0, value, dictionary, fragment, countRows);
                dictionary.Dictionary[parser.Identifier] = value[0, 0].Value;
            }

            string res = RazorMethods.Render(Connector.GetRazorTemplate(Expr), dictionary);
            AddCacheItem(Convert(res).Value.ToString(), model);
        }

        public override Type ParseValueExpects() {
            return null;
        }

        public override ResultField[] GetHeaders() {
            // Children only feed the template, so this parser reports just its own field.
            return new[] { _MakeResultField(this) };
        }
    }
}
