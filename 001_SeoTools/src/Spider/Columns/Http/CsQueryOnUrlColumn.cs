/*
 * Runs a CSS selector over the parsed document of each fetched page and returns one cell per
 * string that CsQueryUtils.GetInnerTexts yields for Query, Attribute and "text". Query and
 * Attribute are plain properties with no header logic, saved and loaded as child elements of a
 * Column element.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using SeoTools.Utils;

namespace SeoTools.Spider.Columns.Http
{
    public class CsQueryOnUrlColumn : Column
    {
        public const string ColumnName = "CsQueryOnUrl";

        public override string Name { get { return ColumnName; } }

        public string Query { get; set; }

        public string Attribute { get; set; }

        public override int GetWidth() { return 50; }

        public override XElement SaveConfiguration()
        {
            return new XElement("Column",
                new XAttribute("Name", ColumnName),
                new XElement("Header", GetHeader(false)),
                new XElement("Query", this.Query),
                new XElement("Attribute", Attribute)
            );
        }

        public override void LoadConfiguration(XElement config)
        {
            // Reset, so a config without a Header element falls back to the column name.
            Header = ColumnName;
            var header = config.Element("Header");
            if (header != null)
                Header = header.Value;

            var queryNode = config.Element("Query");
            if (queryNode != null)
                Query = queryNode.Value;

            var attribute = config.Element("Attribute");
            if (attribute != null)
                Attribute = attribute.Value;
        }

        public override Task<ColumnResult> Calculate(SpiderFood food, SeoToolsFetcher.FetchResult fetchResult, Exception fetchException, CancellationToken cancelToken)
        {
            // An empty selector is an argument error, checked before the fetch outcome.
            if (String.IsNullOrEmpty(Query))
                return Task.FromResult(new ColumnResult(new CellResult { Error = SeoToolsConfig.ERROR_ARGUMENT }));

            if (fetchException == null)
            {
                // No matching nodes gives a result with no cells rather than an error.
                return Task.FromResult(new ColumnResult(CsQueryUtils.GetInnerTexts(fetchResult.CsQuery, Query, Attribute, "text")
                    .Select(node => new CellResult {Value = node}).ToArray()));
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
