/*
 * Tries its child parsers in their configured order and returns the first result that is non-empty
 * and whose top-left cell is not an ExcelError value. When no child succeeds, it returns one cell
 * holding the converted null. It runs only when its own identifier is requested, and it exposes a
 * single header field.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.Utils;
using static SeoTools.SeoToolsFetcher;

namespace SeoTools.Connectors.Parsers
{
    public class TryParser : AbstractParser
    {
        public TryParser(XElement xElement, AbstractConnector connector) : base(connector)
        {
            LoadConfig(xElement);
        }

        public sealed override void LoadConfig(XElement x, bool hasChildren = true)
        {
            base.LoadConfig(x, hasChildren);
        }

        public override ResultCell[,] Parse(FetchResult fetchedResult, ConnectorModel model,
            ResultField[] headers, PageCursor cursor = null)
        {
            // Make sure we're only running if an appending identifier was request
            if (headers != null)
            {
                // A null header list means it always runs. Otherwise it returns null unless its
                // own identifier is among the requested headers.
                if (!headers.Any(e => e.Identifier.Equals(Identifier)))
                {
                    return null;
                }
            }

            // Loop through children
            foreach (var child in Children)
            {
                // The child is called without a header list, so the XPath and table parsers apply
                // no identifier filter and return their full output.
                var result = child.Parse(fetchedResult, model);

                // Only cell [0,0] is checked. A result whose first cell is valid wins even if
                // later cells hold errors.
                if (result != null && result.Length > 0 && !(result[0,0].Value is ExcelDna.Integration.ExcelError))
                {
                    return result;
                }
            }

            // Empty result
            return new ResultCell[,]{ { Convert(null) } };
        }

        public override void ParseValue(int row, int col, ResultCell[,] result, ConnectorModel model, object fragment, int? countRows = null)
        {
            throw new System.NotSupportedException();
        }

        public override void ParseHiddenValue(ConnectorModel model, object fragment, int? countRows)
        {
            throw new System.NotSupportedException();
        }

        public override System.Type ParseValueExpects()
        {
            // This returns null instead of throwing, unlike ParseValue and ParseHiddenValue.
            return null;    
        }

        public override ResultField[] GetHeaders()
        {
            return new[] {new ResultField() { Title=this.Title, Identifier=this.Identifier}};
        }
    }
}
