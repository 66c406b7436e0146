using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using HtmlAgilityPack;

namespace SeoTools.Spider.Columns.Http
{
    /// <summary>
    /// Produces one cell for each successful match of Regexp in the fetched body, holding the text
    /// of group RegexpGroup.
    /// </summary>
    public class RegexpFindOnUrlColumn : Column
    {
        public const string ColumnName = "RegexpFindOnUrl";
        public override string Name => "RegexpFindOnUrl";

        private string _regexp;
        public string Regexp
        {
            get { return _regexp; }
            set { _regexp = value; }
        }

        private int _regexpGroup;
        public int RegexpGroup
        {
            get { return _regexpGroup; }
            set { _regexpGroup = value; }
        }

        private bool _regexpCaseSensitive;
        public bool RegexpCaseSensitive
        {
            get { return _regexpCaseSensitive; }
            set { _regexpCaseSensitive = value; }
        }

        public override int GetWidth()
        {
            return 50;
        }

        public override XElement SaveConfiguration()
        {
            return new XElement(
                XName.Get("Column"),
                new XAttribute(XName.Get("Name"), "RegexpFindOnUrl"),
                new XElement(XName.Get("Header"), GetHeader(false)),
                new XElement(XName.Get("Regexp"), Regexp),
                new XElement(XName.Get("RegexpGroup"), RegexpGroup.ToString()),
                new XElement(XName.Get("RegexpCaseSensitive"), RegexpCaseSensitive.ToString())
            );
        }

        public override void LoadConfiguration(XElement config)
        {
            // Reset to the default header first, so a config without a Header element does not
            // keep a stale header.
            Header = "RegexpFindOnUrl";

            var headerElement = config.Element(XName.Get("Header"));
            if (headerElement != null) Header = headerElement.Value;

            var regexpElement = config.Element(XName.Get("Regexp"));
            if (regexpElement != null) Regexp = regexpElement.Value;

            var regexpGroupElement = config.Element(XName.Get("RegexpGroup"));
            // SaveConfiguration writes these values with ToString, and Parse reads that text back.
            // Any other text makes Parse throw and aborts the load.
            if (regexpGroupElement != null) RegexpGroup = int.Parse(regexpGroupElement.Value);

            var regexpCaseSensitiveElement = config.Element(XName.Get("RegexpCaseSensitive"));
            if (regexpCaseSensitiveElement != null) RegexpCaseSensitive = bool.Parse(regexpCaseSensitiveElement.Value);
        }

        public override Task<ColumnResult> Calculate(SpiderFood food, SeoToolsFetcher.FetchResult fetchResult, System.Exception fetchException, CancellationToken cancelToken)
        {
            // The missing-pattern check comes before the fetch-error check, so an unconfigured
            // column reports the Alt error even after a failed fetch.
            if (string.IsNullOrEmpty(Regexp)) return Task.FromResult(new ColumnResult(new CellResult { Error = SeoToolsConfig.ERROR_ARGUMENT }));
            if (fetchException != null)
                return Task.FromResult(new ColumnResult(new CellResult { Error = SeoToolsConfig.ERROR_EXCEPTION }));
            // The flag defaults to false, so matching ignores case unless the user opts in.
            var options = RegexpCaseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase;
            // Group 0 is the whole match. A group number beyond the pattern's groups returns an
            // unsuccessful group whose Value is empty, so the cell is blank rather than an error.
            return Task.FromResult(new ColumnResult(Regex.Matches(fetchResult.Body, Regexp, options).Cast<Match>().Where(x => x.Success).Select(
                x => new CellResult
                {
                    Value = x.Groups[RegexpGroup].Value
                }).ToArray()));
        }

        public override bool NeedsFetchToCalculate()
        {
            return true;
        }
    }
}
