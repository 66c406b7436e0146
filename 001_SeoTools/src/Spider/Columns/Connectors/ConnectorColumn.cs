/*
 * A report column that runs one connector (one marked AvailableInSpider) for each crawled page. The
 * page's URL goes to the connector's first parameter and the other parameters keep their values;
 * the crawl item's cache, which holds the page already fetched, is handed to the connector. Each
 * row of the connector's result becomes one cell (its first field) under the page's row.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using SeoTools.Connectors;

namespace SeoTools.Spider.Columns.Connectors
{
    public class ConnectorColumn : Column
    {
        private readonly AbstractConnector _connector;
        private readonly string _name;

        public static string GetColumnName(AbstractConnector connector)
        {
            return connector.FullIdentifier;
        }

        public ConnectorColumn(AbstractConnector connector)
        {
            _connector = connector ?? throw new ArgumentNullException(nameof(connector));
            _name = GetColumnName(connector);
            // The base constructor read Name before _name was set.
            Header = _name;
        }

        public override string Name => _name;

        public AbstractConnector Connector => _connector;

        public override int GetWidth()
        {
            return 25;
        }

        public override XElement SaveConfiguration()
        {
            var xel = base.SaveConfiguration();
            xel.Add(new XElement("Parameters", _connector.Parameters.Select(p => p.SaveConfig())));
            return xel;
        }

        public override void LoadConfiguration(XElement config)
        {
            base.LoadConfiguration(config);

            var xParameters = config.Element("Parameters");
            if (xParameters != null)
                _connector.Parameters.ForEach(p => p.LoadConfig(xParameters));
        }

        public override async Task<ColumnResult> Calculate(SpiderFood food, SeoToolsFetcher.FetchResult fetchResult, Exception fetchException, CancellationToken cancelToken)
        {
            if (fetchException != null)
                return new ColumnResult(new CellResult { Error = SeoToolsConfig.ERROR_EXCEPTION });

            var values = _connector.Parameters.SelectMany(p => p.GetValues()).ToArray();
            if (values.Length > 0)
                values[0] = food.Url.AbsoluteUri;

            var result = await _connector.GetResult(values, true, null, food.Cache, cancelToken).ConfigureAwait(false);
            if (result == null || result.GetLength(0) == 0 || result.GetLength(1) == 0)
                return new ColumnResult(new CellResult());

            return new ColumnResult(Enumerable.Range(0, result.GetLength(0))
                .Select(row => new CellResult { Value = result[row, 0]?.Value, NumberFormat = result[row, 0]?.NumberFormat })
                .ToArray());
        }

        public override bool NeedsFetchToCalculate()
        {
            return true;
        }
    }
}
