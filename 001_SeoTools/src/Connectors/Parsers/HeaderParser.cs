/*
 * Turns one response header of the fetch into a single result cell. The header is looked up by
 * Name, which is the Name attribute or, when that is absent, the parser's Identifier, and the
 * value is run through the parser's converter.
 */
using ExifLib;
using SeoTools.Connectors.External;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.Utils;
using System;
using System.Linq;
using System.Xml.Linq;
using static SeoTools.SeoToolsFetcher;

namespace SeoTools.Connectors.Parsers {
    public class HeaderParser : AbstractParser {
        public string Name { get; set; }

        public HeaderParser(XElement xElement, AbstractConnector connector) : base(connector){
            LoadConfig(xElement);
        }

        public override sealed void LoadConfig(XElement x, bool hasChildren = true) {
            // Base config runs first so that Identifier is set before it serves as the default for
            // Name.
            base.LoadConfig(x, hasChildren);
            Name = x.AttributeValueOrDefault<string>("Name", Identifier).Trim();
        }

        public override ResultCell[,] Parse(FetchResult fetchedResult, ConnectorModel model, ResultField[] headers = null, PageCursor cursor = null) {
            // When a header list is passed and none of its entries has this Identifier, the column
            // was not requested and null is returned.
            if ((headers != null) && (!headers.Any(e => e.Identifier.Equals(Identifier))))
                return null;

            var result = new[,] { { Convert(fetchedResult.Headers[Name]) } };
            return result;
        }

        public override void ParseValue(int row, int col, ResultCell[,] result, ConnectorModel model, dynamic fragment, int? countRows = null) {
            // Header parsing works only on the whole response, never on fragments.
            throw new NotSupportedException();
        }

        public override void ParseHiddenValue(ConnectorModel model, dynamic fragment, int? countRows) {
            throw new NotSupportedException();
        }

        public override Type ParseValueExpects() {
            return null;
        }

        public override ResultField[] GetHeaders() {
            // Unlike the base version, the field carries only Title and Identifier, and children
            // are never listed.
            return new[] { new ResultField { Title = Title, Identifier = Identifier } };
        }
    }
}
