/*
 * Evaluates a JSON path against the raw body of each fetched page through JsonPathUtils.GetValues
 * and returns one cell per value found. The path is the only setting and is stored in a JsonPath
 * element next to Header.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using SeoTools.Utils.JsonPath;

namespace SeoTools.Spider.Columns.Http
{
    public class JsonPathOnUrlColumn : Column
    {
        public const string ColumnName = "JsonPathOnUrl";

        public override string Name { get { return ColumnName; } }

        public string JsonPath { get; set; }

        public override int GetWidth() { return 50; }

        public override XElement SaveConfiguration()
        {
            return new XElement("Column",
                new XAttribute("Name", ColumnName),
                new XElement("Header", GetHeader(false)),
                new XElement("JsonPath", JsonPath)
            );
        }

        public override void LoadConfiguration(XElement config)
        {
            // Reset, so a missing Header element gives the default name.
            Header = ColumnName;
            var header = config.Element("Header");
            if (header != null)
                Header = header.Value;

            var jsonpath = config.Element("JsonPath");
            if (jsonpath != null)
                JsonPath = jsonpath.Value;
        }

        public override Task<ColumnResult> Calculate(SpiderFood food, SeoToolsFetcher.FetchResult fetchResult, Exception fetchException, CancellationToken cancelToken)
        {
            // An empty path is an argument error, reported whatever the fetch outcome.
            if (String.IsNullOrEmpty(JsonPath))
                return Task.FromResult(new ColumnResult(new CellResult { Error = SeoToolsConfig.ERROR_ARGUMENT }));

            if (fetchException == null)
            {
                // The body goes in as text; any parsing is left to JsonPathUtils.
                var result =  JsonPathUtils.GetValues(fetchResult.Body,JsonPath);
                // Each value becomes one cell, so a path that finds nothing gives zero cells.
                return Task.FromResult(new ColumnResult(result.ToArray().Select(value => new CellResult {Value = value}).ToArray()));
            }

            // A failed fetch gives one error cell.
            return Task.FromResult(new ColumnResult(new CellResult { Error = SeoToolsConfig.ERROR_EXCEPTION }));
        }

        public override bool NeedsFetchToCalculate()
        {
            return true;
        }
    }
}
