using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using HtmlAgilityPack;
using SeoTools.Utils.JsonPath;

namespace SeoTools.Spider.Columns.Http
{
    /// <summary>
    /// Produces one cell for each value that JsonPath finds in the fetched response body.
    /// </summary>
    public class JsonPathOnUrlColumn : Column
    {
        public const string ColumnName = "JsonPathOnUrl";

        public override string Name => "JsonPathOnUrl";

        private string _jsonPath;
        public string JsonPath
        {
            get { return _jsonPath; }
            set { _jsonPath = value; }
        }

        public override int GetWidth()
        {
            return 50;
        }

        public override XElement SaveConfiguration()
        {
            return new XElement(
                XName.Get("Column"),
                new XAttribute(XName.Get("Name"), "JsonPathOnUrl"),
                new XElement(XName.Get("Header"), GetHeader(false)),
                new XElement(XName.Get("JsonPath"), JsonPath)
                );
        }

        public override void LoadConfiguration(XElement config)
        {
            // Reset to the default header first, so a config without a Header element does not
            // keep the header from an earlier load.
            Header = "JsonPathOnUrl";

            var headerElement = config.Element(XName.Get("Header"));
            if (headerElement != null) Header = headerElement.Value;

            var jsonPathElement = config.Element(XName.Get("JsonPath"));
            if (jsonPathElement != null) JsonPath = jsonPathElement.Value;
        }

        public override Task<ColumnResult> Calculate(SpiderFood food, SeoToolsFetcher.FetchResult fetchResult, System.Exception fetchException, CancellationToken cancelToken)
        {
            // The missing-path check comes before the fetch-error check, so an unconfigured column
            // shows the Alt error even when the fetch also failed.
            if (string.IsNullOrEmpty(JsonPath)) return Task.FromResult(new ColumnResult(new CellResult { Error = SeoToolsConfig.ERROR_ARGUMENT }));
            if (fetchException != null)
                return Task.FromResult(new ColumnResult(new CellResult { Error = SeoToolsConfig.ERROR_EXCEPTION }));

            // Each value found becomes its own cell, in the order GetValues returns them.
            return Task.FromResult(new ColumnResult(JsonPathUtils.GetValues(fetchResult.Body, JsonPath).ToArray().Select(x => new CellResult { Value = x }).ToArray()));
        }

        public override bool NeedsFetchToCalculate()
        {
            return true;
        }
    }
}
