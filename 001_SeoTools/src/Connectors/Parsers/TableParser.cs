/*
 * Builds a table from three child parsers set up in XML: one gives the header cells, one gives a
 * flat list of cell values, and an optional one gives a converter name for each column. Parse runs
 * all three on the same fetch result and checks that their counts agree. It then cuts the flat
 * cell list into rows of header width and converts each value with its column's converter. The
 * header row is added only on the first page.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using SeoTools.Connectors.Converters;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.Utils;
using static SeoTools.SeoToolsFetcher;

namespace SeoTools.Connectors.Parsers
{
    public class TableParser : AbstractParser
    {
        private AbstractParser _headersParser;
        private AbstractParser _convertersParser;
        private AbstractParser _cellsParser;

        private string _defaultConverter;

        /// <summary>
        /// Lazy builds the default converter at most once, on first use. Parse uses it only when
        /// there is no Converters child.
        /// </summary>
        private Lazy<IConverter> DefaultConverter { get; set; }

        public TableParser(XElement xElement, AbstractConnector connector) : base(connector)
        {
            LoadConfig(xElement);

            // The lambda reads _defaultConverter when it is first evaluated, so it sees the value
            // LoadConfig set.
            DefaultConverter = new Lazy<IConverter>(() => ConverterFactory.Build(_defaultConverter, null));
        }

        public sealed override void LoadConfig(XElement x, bool hasChildren = true)
        {
            base.LoadConfig(x, hasChildren);

            // When the attribute is absent, the default converter name is "string".
            _defaultConverter = XmlUtils.AttributeValueOrDefault<string>(x, "DefaultConverter", "string");

            // Children are matched by exact, case-sensitive Identifier. If several share a name,
            // the first one wins.
            _headersParser = Children.FirstOrDefault(e => e.Identifier.Equals("Headers"));

            if (_headersParser == null)
            {
                throw new Exception("Missing 'Headers' parser.");
            }

            _cellsParser = Children.FirstOrDefault(e => e.Identifier.Equals("Cells"));

            if (_cellsParser == null)
            {
                throw new Exception("Missing 'Cells' parser.");
            }

            // Converters is optional. Null here means every column gets the default converter.
            _convertersParser = Children.FirstOrDefault(e => e.Identifier.Equals("Converters"));
        }

        public override ResultField[] GetHeaders()
        {
            // The whole table is exposed as a single result field.
            return new[] { _MakeResultField(this) };
        }

        public override ResultCell[,] Parse(FetchResult fetchResult, ConnectorModel model,
            ResultField[] headers = null, Utils.PageCursor cursor = null)
        {
            var headerData = _headersParser.Parse(fetchResult, model);

            // Header cells are written only when there is no cursor or this is the first page, so
            // later pages join on without repeated header rows. The model dictionary must hold
            // ExcludeHeadersInResult as a bool, or this cast throws.
            var shouldAppendHeaders = (cursor == null || cursor.Page == 0) && !(bool)model.Dictionary["ExcludeHeadersInResult"];

            // Each child returns one value per row, so the first dimension is the item count. Only
            // column 0 is read.
            var countOfHeaders = headerData.GetLength(0);

            if (countOfHeaders == 0)
            {
                throw new Exception("Table needs at least one 'Header'.");
            }

            ResultCell[,] convertersData = null;

            if (_convertersParser != null)
            {
                convertersData = _convertersParser.Parse(fetchResult, model);

                if (countOfHeaders != convertersData.GetLength(0))
                {
                    throw new Exception("Number of 'Headers' isn't matching number of 'Converters'.");
                }
            }

            var cellData = _cellsParser.Parse(fetchResult, model);

            var countOfCells = cellData.GetLength(0);

            // This is the number of data rows. For example, 6 cells under 3 headers give 2 rows. 7
            // cells would fail the divisibility check below.
            var countOfCols = countOfCells / countOfHeaders;

            if (countOfCells % countOfHeaders != 0)
            {
                throw new Exception("Number of 'Cells' isn't divisible with the number of 'Headers'.");
            }

            // There is one converter per header column. Converter names come from column 0 of the
            // Converters parser's rows, in the same order as the headers.
            var converters = convertersData == null
                ? Enumerable.Range(0, countOfHeaders).Select(i => DefaultConverter.Value).ToArray()
                : Enumerable.Range(0, countOfHeaders).Select(i => ConverterFactory.Build(convertersData[i, 0].Value.ToString(), null)).ToArray();

            var result = new ResultCell[countOfCols + (shouldAppendHeaders ? 1 : 0), countOfHeaders];

            if (shouldAppendHeaders)
            {
                for (var i = 0; i < countOfHeaders; i++)
                {
                    result[0, i] = headerData[i, 0];
                }
            }

            for (var i = 0; i < countOfCols; i++)
            {
                for (var j = 0; j < countOfHeaders; j++)
                {
                    // Cells are read row-major from the flat list. With 3 headers, data row 1,
                    // column 2 reads index 1*3+2 = 5, and lands one row lower when the header row
                    // is present.
                    result[i + (shouldAppendHeaders ? 1 : 0), j] = Convert(converters[j], cellData[i * countOfHeaders + j, 0].Value.ToString(), string.Empty, string.Empty);
                }
            }

            return result;
        }

        public override void ParseValue(int row, int col, ResultCell[,] result, ConnectorModel model, object fragment, int? countRows = null)
        {
            // The table works only through Parse. It cannot act as a per-node child of another
            // parser.
            throw new NotSupportedException();
        }

        public override void ParseHiddenValue(ConnectorModel model, object fragment, int? countRows)
        {
            throw new NotSupportedException();
        }

        public override Type ParseValueExpects()
        {
            throw new NotSupportedException();
        }
    }
}
