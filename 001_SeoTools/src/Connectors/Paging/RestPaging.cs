/*
 * Reads the Paging element into page settings and parsers. After each page is fetched, it runs
 * those parsers over the response to fill the cursor's cache. Parse stores every parsed value
 * under its field Identifier, stops the cursor when a value comes back empty and copies an
 * "AvaliableRows" value into the cursor's row count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SeoTools.Connectors.Parsers;
using SeoTools.Excel;
using SeoTools.UI;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.Utils;
using static SeoTools.SeoToolsFetcher;

namespace SeoTools.Connectors.Paging
{
    public class RestPaging : AbstractPaging
    {
        public List<AbstractParser> Parsers { get; set; }

        public static RestPaging Build(XElement xConnector, AbstractConnector connector)
        {
            var xPaging = xConnector.Element("Paging");
            // Without a Paging element there is no REST paging for the connector.
            if (xPaging == null)
                return null;

            return new RestPaging()
            {
                PageSize = xPaging.AttributeValueOrDefault<int>("PageSize", 100),
                MaxTake = xPaging.AttributeValueOrDefault<int?>("MaxTake"),
                MinTake = xPaging.AttributeValueOrDefault<int?>("MinTake"),
                DefaultTake = xPaging.AttributeValueOrDefault<int?>("DefaultTake"),
                IncrementTake = xPaging.AttributeValueOrDefault<int?>("IncrementTake"),
                EvenPages = xPaging.AttributeValueOrDefault<bool>("EvenPages", true),
                Parsers = xPaging.GetElements("Parse.*")
                    .Select((e) => ParserFactory.Build(e, connector))
                    .ToList(),
                ResultHasHeaders = xPaging.AttributeValueOrDefault<bool>("ResultHasHeaders", false),
                BatchParameter = xConnector.Element("Batch")?.AttributeValueOrDefault<string>("Parameter"),
                BatchSeparator = xConnector.Element("Batch")?.AttributeValueOrDefault<string>("Separator")
            };
        }

        public override void Parse(ConnectorModel model, FetchResult fetchResult, PageCursor cursor)
        {
            foreach (var parser in Parsers)
            {
                var fields = parser.GetHeaders();
                // Only the first row of each parser's result is read, and column i pairs with
                // header i.
                var values = parser.Parse(fetchResult, model);

                fields.Each((e, i) =>
                {
                    var value = values[0, i].Value;

                    // A null, an Excel #NULL! error or an empty string marks the last page. The
                    // value is still cached.
                    if (value == null || value.Equals(ExcelDna.Integration.ExcelError.ExcelErrorNull) || value is string && ((string)value).IsNullOrEmpty())
                        cursor.Stopped = true;

                    cursor.Cache[e.Identifier] = value;
                });
            }

            // Without an "AvaliableRows" entry the row count is left unchanged. When the entry
            // exists, its value must convert to an integer or Convert throws.
            if (!cursor.Cache.ContainsKey("AvaliableRows"))
                return;

            cursor.AvaliableRows = Convert.ToInt32(cursor.Cache["AvaliableRows"]);
        }
    }
}
