using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SeoTools.Connectors;
using SeoTools.UI.TaskPaneWizard;
using ExcelDna.Integration;
using SeoTools.Utils;
using SeoTools.UI.Connector;
using SeoTools.Connectors.Parsers;


namespace SeoTools.Connectors.Paging
{
    public class RestPaging : AbstractPaging
    {
        private List<AbstractParser> parsers;

        public List<AbstractParser> Parsers
        {
            get
            {
                return this.parsers;
            }
            set
            {
                this.parsers = value;
            }
        }

        /// <summary>
        /// Returns null without a paging element. page_size defaults to 100, and the take limits
        /// stay null when absent.
        /// </summary>
        public static RestPaging Build(XElement xConnector, AbstractConnector connector)
        {
            RestPaging restPaging = null;

            XElement xPaging = xConnector.Element((XName)"paging");

            if (xPaging == null)
            {
                return null;
            }

            restPaging = new RestPaging();
            restPaging.PageSize         = xPaging.AttributeValueOrDefault("page_size", 100);
            restPaging.MaxTake          = xPaging.AttributeValueOrDefault<int?>("max_take", null);
            restPaging.MinTake          = xPaging.AttributeValueOrDefault<int?>("min_take", null);
            restPaging.DefaultTake      = xPaging.AttributeValueOrDefault<int?>("default_take", null);
            restPaging.IncrementTake    = xPaging.AttributeValueOrDefault<int?>("increment_take", null);
            restPaging.EvenPages        = xPaging.AttributeValueOrDefault("even_pages", true);
            restPaging.Parsers          = xPaging.GetElements("parser").Select(x => ParserFactory.Build(x, connector)).ToList();
            restPaging.ResultHasHeaders = xPaging.AttributeValueOrDefault("result_has_headers", false);

            // This is null when the data engine element is missing, which turns off the base batch
            // handling.
            restPaging.BatchParameter   = xConnector.Element((XName)Constants.DATA_ENGINE_TAG_NAME)?.AttributeValueOrDefault<string>(Constants.PARAM_ATTR_NAME);
            restPaging.BatchSeparator   = xConnector.Element((XName)Constants.BATCH_NODE_TAG)?.AttributeValueOrDefault<string>(Constants.BATCH_SEPARATOR_ATTR_NAME);
            
            return restPaging;
        }

        /// <summary>
        /// Copies only the first result row of each parser into the cache, keyed by header
        /// identifier. Later parsers overwrite earlier ones that use the same identifier.
        /// </summary>
        public override void Parse(ConnectorModel model, SeoToolsFetcher.FetchResult fetchResult, PageCursor cursor)
        {
            foreach (AbstractParser parser in this.Parsers)
            {
                ResultField[] headers   = parser.GetHeaders();
                ResultCell[,] result    = parser.Parse(fetchResult, model);

                // copy into the cache
                headers.Each( (x,y) => {
                    // The null test comes first so that Equals is never called on null. An empty
                    // or #NULL! cell stops paging, but its value is still cached.
                    if (result[0, y].Value == null || (result[0, y].Value is string && ((string)result[0, y].Value).IsNullOrEmpty()) || result[0, y].Value.Equals(ExcelError.ExcelErrorNull))
                    {
                        cursor.Stopped = true;
                    }

                    cursor.Cache[x.Identifier] = result[0, y].Value;
                });
            }

            // try to pick up available rows
            if (cursor.Cache.ContainsKey(Constants.AVAILABLE_ROWS))
            {
                // This runs after all parsers, so any of them may supply the total. A null value
                // gives 0, and non-numeric text throws.
                cursor.AvaliableRows = Convert.ToInt32(cursor.Cache[Constants.AVAILABLE_ROWS]);
            }
        }
    }
}
