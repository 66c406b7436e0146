/*
 * Column that extracts one chosen part of each URL, such as its domain or path, through
 * UriUtils.UrlProperty. Property picks the part and, while the header is still a default, renames
 * the header to match. QueryParam names a query parameter. The settings are saved to and loaded
 * from an XML element with Header, Property and QueryParam children. The URL comes from the crawl
 * item, so no fetch is needed.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml.Linq;
using SeoTools.Utils;

namespace SeoTools.Spider.Columns.Url
{
    public class UrlPropertyColumn : Column
    {
        public const string ColumnName = "UrlProperty";
        
        private string _property = "absolute";

        public override string Name => ColumnName;

        /// <summary>
        /// Select the url part to show / extract (e.g. domain).
        /// </summary>
        public string Property
        {
            get => _property;
            set
            {
                if (_property == value)
                {
                    return;
                }

                _property = value;

                // Only a default header is rewritten. Example: with header "UrlProperty", setting
                // Property to "domain" gives "UrlProperty." plus the capitalized name. A header
                // the user typed is kept as it is.
                if (Header == ColumnName || Header.StartsWith("UrlProperty."))
                {
                    Header = "UrlProperty." + StringUtils.Capitalize(Property);
                }
            }
        }

        /// <summary>
        /// Lists the parts offered for Property. A new array is built on each read, and the
        /// Property setter does not check values against this list.
        /// </summary>
        public IEnumerable<string> Properties => new[] { "absolute", "domain", "extension", "file", "fragment", "host", "path", "port", "query", "registrar", "scheme", "tld", "user", "left", "origin" };  

        /// <summary>
        /// Select the named url query (parameter) to get.
        /// </summary>
        public string QueryParam { get; set; }

        public override int GetWidth()
        {
            return 50;
        }

        public override string GetHeader(bool asLabel)
        {
            // Both branches ignore asLabel. A derived "UrlProperty." header is returned as it is,
            // and any other header goes through the base class, always asked for its label form.
            return Header.StartsWith("UrlProperty.") ? Header : base.GetHeader(true);
        }

        public override XElement SaveConfiguration()
        {
            return new XElement("Column",
                new XAttribute("Name", ColumnName),
                new XElement("Header", GetHeader(false)),
                new XElement("Property", Property),
                new XElement("QueryParam", QueryParam)
            );
        }

        public override void LoadConfiguration(XElement config)
        {
            // The header is reset before Property is read, so a missing Header element leaves a
            // default that the Property setter can rename. Example: with saved Property "path",
            // the header becomes "UrlProperty." plus "Path". With saved Property "absolute", which
            // equals the default, the setter returns early and the header stays unchanged.
            Header = ColumnName;
            var hEl = config.Element("Header");
            if (hEl != null)
            {
                Header = hEl.Value;
            }

            var propEl = config.Element("Property");
            if (propEl != null)
            {
                Property = propEl.Value;
            }

            var queryEl = config.Element("QueryParam");
            if (queryEl != null)
            {
                QueryParam = queryEl.Value;
            }
        }

        public override Task<ColumnResult> Calculate(SpiderFood food, SeoToolsFetcher.FetchResult fetchResult, System.Exception fetchException, System.Threading.CancellationToken cancelToken)
        {
            CellResult r;
            // A null or empty Property gives an argument error cell instead of calling
            // UrlProperty.
            if (string.IsNullOrEmpty(Property))
            {
                r = new CellResult {Error = SeoToolsConfig.ERROR_ARGUMENT};
            }
            else
            {
                r = new CellResult
                    {Value = UriUtils.UrlProperty(food.Url.AbsoluteUri, Property, QueryParam, null, "?")};
            }

            return Task.FromResult(new ColumnResult(r));
        }

        public override bool NeedsFetchToCalculate()
        {
            return false;
        }
    }
}
