/*
 * Reports whether a given text occurs in each fetched page body (TRUE or FALSE), optionally case
 * sensitive. An empty text gives an argument error and a failed fetch an exception error.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace SeoTools.Spider.Columns.Http
{
    public class IsFoundOnPageColumn : Column
    {
        public const string ColumnName = "IsFoundOnPage";

        public override string Name => ColumnName;

        public string Text { get; set; }

        public bool CaseSensitive { get; set; }

        public override int GetWidth()
        {
            return 15;
        }

        public override XElement SaveConfiguration()
        {
            var xel = base.SaveConfiguration();
            xel.Add(new XElement("Text", Text));
            xel.Add(new XElement("CaseSensitive", CaseSensitive ? "true" : "false"));
            return xel;
        }

        public override void LoadConfiguration(XElement config)
        {
            base.LoadConfiguration(config);

            var xText = config.Element("Text");
            if (xText != null)
                Text = xText.Value;
            var xCaseSensitive = config.Element("CaseSensitive");
            if (xCaseSensitive != null)
                CaseSensitive = xCaseSensitive.Value == "true";
        }

        public override Task<ColumnResult> Calculate(SpiderFood food, SeoToolsFetcher.FetchResult fetchResult, Exception fetchException, CancellationToken cancelToken)
        {
            CellResult cell;
            if (string.IsNullOrEmpty(Text))
                cell = new CellResult { Error = SeoToolsConfig.ERROR_ARGUMENT };
            else if (fetchException != null)
                cell = new CellResult { Error = SeoToolsConfig.ERROR_EXCEPTION };
            else
                cell = new CellResult
                {
                    Value = (fetchResult.Body ?? "").IndexOf(Text, CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) >= 0
                };

            return Task.FromResult(new ColumnResult(cell));
        }

        public override bool NeedsFetchToCalculate()
        {
            return true;
        }
    }
}
