using System;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using SeoTools.Spider.Jobs;
using SeoTools.Spider.Jobs.Data;
using static SeoTools.Spider.SeoToolsFetcher;

namespace SeoTools.Spider.Columns.Http
{
    /// <summary>
    /// In Mechanics of Spider, column are calculated prior to fetch or after the fetch.
    /// This column does not request anything online but use the result of the fetch (or the exception produced while fetching)
    /// It's automatically calculated after the fetch. 
    /// </summary>
    public class RegexpIsMatchOnUrlColumn : Column
    {
        public const string ColumnName = "RegexpIsMatchOnUrl";
        
        public override string Name => ColumnName;
        /// <summary>
        /// Pattern tested against the fetched page body, not the URL; null or empty makes every
        /// cell an error.
        /// </summary>
        public string Regexp { get; set; }
        public bool RegexpCaseSensitive { get; set; }

        public override int GetWidth()
        {
            return 50;
        }

        /// <summary>
        /// Case sensitivity is written with bool.ToString as "True" or "False", the form bool.Parse
        /// reads back in LoadConfiguration.
        /// </summary>
        public override XElement SaveConfiguration()
        {
           return new XElement("RegexpIsMatchOnUrlColumn",
                    new XAttribute("name", Name),
                    new XElement("Header", GetHeader(false)),
                    new XElement("Regexp", Regexp),
                    new XElement("RegexpCaseSensitive", RegexpCaseSensitive.ToString()));
        }

        public override void LoadConfiguration(XElement config)
        {
            // Header is reset so a configuration without a Header element does not keep the
            // previous header. Regexp and case sensitivity keep their current values when their
            // elements are absent.
            Header = "";
            

            var header = config.Element("Header");
            if(header != null)
            { 
                Header = header.Value;
            }

            var regexp = config.Element("Regexp");
            if (regexp != null)
            {
                Regexp = regexp.Value;
            }

            var caseSensitive = config.Element("RegexpCaseSensitive");
            if (caseSensitive != null)
            {
                // bool.Parse accepts "True" or "False" in any case and throws FormatException for
                // anything else.
                RegexpCaseSensitive = bool.Parse(caseSensitive.Value);
            }
        }

        public override Task<ColumnResult> Calculate(SpiderFood food, FetchResult fetchResult, Exception fetchException, CancellationToken cancelToken)
        {
            // The pattern is checked first, so a missing pattern reports the alternate error even
            // when the fetch failed.
            if (string.IsNullOrEmpty(Regexp))
            {
                return Task.FromResult(new ColumnResult(new CellResult() { Error = SeoToolsConfig.ERROR_ARGUMENT }));
            }

            // A fetch exception gives the plain error value before any matching is attempted.
            if (fetchException != null)
            {
                return Task.FromResult(new ColumnResult(new CellResult() { Error = SeoToolsConfig.ERROR_EXCEPTION }));
            }

            RegexOptions opts;

            if (!RegexpCaseSensitive)
            {
                opts = RegexOptions.IgnoreCase;
            }
            else
            {
                opts = RegexOptions.None;
            }

            if (fetchResult != null)
            {
                // A null body is matched as an empty string. An invalid pattern makes
                // Regex.IsMatch throw ArgumentException here.
                return Task.FromResult(new ColumnResult(new CellResult() { Value = Regex.IsMatch(fetchResult.Body ?? "", Regexp, opts) }));
            }
            else
            {
                return Task.FromResult(new ColumnResult(new CellResult() { Error = SeoToolsConfig.ERROR_EXCEPTION }));
            }
        }

        public override bool NeedsFetchToCalculate()
        {
            return true;
        }
    }
    
}
