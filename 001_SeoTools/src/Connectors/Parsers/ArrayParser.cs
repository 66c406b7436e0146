/*
 * Builds a two-dimensional block of result cells from a template. Child parsers run first against
 * a cloned model, and their columns are exposed to the template by identifier. The template is
 * then rendered and must fill the Array of the ArrayParserObject placed in the model under
 * "ArrayParser". Each array entry is converted into the cell at the same position.
 */
using ExifLib;
using SeoTools.Connectors.Converters;
using SeoTools.Connectors.External;
using SeoTools.Razor;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using static SeoTools.SeoToolsFetcher;

namespace SeoTools.Connectors.Parsers {
    public class ArrayParser : AbstractParser {
        private IConverter DefaultConverter { get; set; }
        private bool AutoConverter { get; set; }
        public bool SkipDates { get; set; }

        private string Expr { get; set; }

        public ArrayParser(XElement xElement, AbstractConnector connector) : base(connector) {
            // LoadConfig has to run before the converter is chosen, because it sets AutoConverter,
            // which defaults to true.
            LoadConfig(xElement);
            if (AutoConverter)
                DefaultConverter = new AutoConverter(xElement);
            else
                DefaultConverter = new StringConverter(xElement);
        }

        public override sealed void LoadConfig(XElement x, bool hasChildren = true) {
            AutoConverter = x.AttributeValueOrDefault("AutoConverter", true);
            // Expr is required; it names the template that is rendered.
            Expr = x.AttributeValueOrThrow<string>("Expr", true);
            base.LoadConfig(x, hasChildren);
        }

        public override ResultCell[,] Parse(FetchResult fetchedResult, ConnectorModel model, ResultField[] headers = null, PageCursor cursor = null) {
            // The placeholder goes into the original model before the header check and before
            // cloning, and the array is later read back from this same entry.
            model.Dictionary.Add("ArrayParser", new ArrayParserObject());

            if ((headers != null) && (!headers.Any(e => e.Identifier.Equals(Identifier))))
                return null;

            var dictionary = model.Clone();
            
            if (Children.Any()) {
                foreach (var parser in Children) {
                    var localHeaders = parser.GetHeaders();
                    // Each later child is parsed with a dictionary that already holds the values
                    // of earlier children.
                    var result = parser.Parse(fetchedResult, dictionary);

                    int i = 0;
                    foreach (var localHeader in localHeaders) {
                        object[] children = result.SliceColumnWithSelector(i, e => e.Value);
                        // Each header column i is exposed twice: a column "price" with values 3
                        // and 5 gives dictionary["price"] = 3 and dictionary["prices"] = [3, 5].
                        dictionary.Dictionary[localHeader.Identifier] = children.FirstOrDefault();
                        dictionary.Dictionary[localHeader.Identifier + "s"] = children;
                        i++;
                    }
                }
            }
            
            // The rendered text is discarded; only the template's effect on the array matters.
            RazorMethods.Render(Connector.GetRazorTemplate(Expr), dictionary);

            var array = ((ArrayParserObject) model.Dictionary["ArrayParser"]).Array;

            // Upper bounds are inclusive, so a 2 by 3 array gives xSize 2 and ySize 3.
            var xSize = array.GetUpperBound(0) + 1;
            var ySize = array.GetUpperBound(1) + 1;
            
            var parsedResult = new ResultCell[xSize, ySize];
            for (int x = 0; x < xSize; x++) {
                for (int y = 0; y < ySize; y++) {
                    string val = array[x, y] != null ? array[x,y].ToString() : String.Empty;
                    
                    // Null entries have already become empty strings, so the default value passed
                    // here is never used by Convert.
                    parsedResult[x, y] = Convert(DefaultConverter, val, String.Empty, String.Empty);
                }
            }

            return parsedResult;
        }

        public override void ParseValue(int row, int col, ResultCell[,] result, ConnectorModel model, dynamic fragment, int? countRows = null) {
            throw new NotSupportedException();
        }

        public override void ParseHiddenValue(ConnectorModel model, dynamic fragment, int? countRows) {
            throw new NotSupportedException();
        }

        public override Type ParseValueExpects() {
            return null;
        }
    }

    public class ArrayParserObject {
        public string[,] Array { get; set; }
    }
}
