/*
 * Applies a user-supplied regular expression to the body of each fetched page and returns one cell
 * per match, holding the capture group chosen by RegexpGroup. Matching ignores case unless
 * RegexpCaseSensitive is set. All three settings are saved as text and parsed back on load.
 */
using System;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace SeoTools.Spider.Columns.Http
{
    public class RegexpFindOnUrlColumn : Column
    {
        public const string ColumnName = "RegexpFindOnUrl";

        public override string Name { get { return ColumnName; } }

        public String Regexp { get; set; }

        /// <summary>
        /// Capture group number; the default 0 is the whole match.
        /// </summary>
        public int RegexpGroup { get; set; }

        public bool RegexpCaseSensitive { get; set; }

        public override int GetWidth() { return 50; }

        public override XElement SaveConfiguration()
        {
            return new XElement("Column",
                new XAttribute("Name", ColumnName),
                new XElement("Header", GetHeader(false)),
                new XElement("Regexp", Regexp),
                new XElement("RegexpGroup", RegexpGroup.ToString()),
                new XElement("RegexpCaseSensitive", RegexpCaseSensitive.ToString())
            );
        }

        public override void LoadConfiguration(XElement config)
        {
            Header = ColumnName;
            var header = config.Element("Header");
            if (header != null)
                Header = header.Value;

            var regexp = config.Element("Regexp");
            if (regexp != null)
                Regexp = regexp.Value;

            var regexpGroup = config.Element("RegexpGroup");
            // Int32.Parse throws FormatException on non-numeric text, and bool.Parse below throws
            // on anything but "true" or "false" in any case.
            if (regexpGroup != null)
                RegexpGroup = Int32.Parse(regexpGroup.Value);

            var regexpCaseSensitive = config.Element("RegexpCaseSensitive");
            if (regexpCaseSensitive != null)
                RegexpCaseSensitive = bool.Parse(regexpCaseSensitive.Value);
        }

        public override Task<ColumnResult> Calculate(SpiderFood food, SeoToolsFetcher.FetchResult fetchResult, Exception fetchException, CancellationToken cancelToken)
        {
            // An empty pattern is an argument error, checked before the fetch outcome.
            if (String.IsNullOrEmpty(Regexp))
                return Task.FromResult(new ColumnResult(new CellResult { Error = SeoToolsConfig.ERROR_ARGUMENT }));

            if (fetchException == null)
            {
                var regexOptions = RegexOptions.None;
                // The default false means case is ignored.
                if (!RegexpCaseSensitive)
                    regexOptions = RegexOptions.IgnoreCase;
                // Example: pattern "id=(\d+)" with group 1 on "id=7 id=9" gives cells "7" and "9";
                // a group number the pattern does not have gives empty strings.
                return Task.FromResult(new ColumnResult( Regex.Matches(fetchResult.Body, Regexp, regexOptions).Cast<Match>()
                    .Where(match => match.Success).Select(match => new CellResult {Value = match.Groups[RegexpGroup].Value}).ToArray()));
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
