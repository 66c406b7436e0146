using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using HtmlAgilityPack;
using SeoTools.Utils;

namespace SeoTools.Spider.Columns.Http
{
    /// <summary>
    /// Produces one cell per text that GetInnerTexts returns for XPath on the parsed HTML, with
    /// Attribute passed through unchanged.
    /// </summary>
    public class XPathOnUrlColumn : Column
    {
        public const string ColumnName = "XPathOnUrl";
        public override string Name => "XPathOnUrl";

        private string _xpath;
        public string XPath
        {
            get { return _xpath; }
            set { _xpath = value; }
        }

        private string _attribute;
        public string Attribute
        {
            get { return _attribute; }
            set { _attribute = value; }
        }

        public override int GetWidth()
        {
            return 50;
        }

        public override XElement SaveConfiguration()
        {
            return new XElement(
                XName.Get("Column"),
                new XAttribute(XName.Get("Name"), "XPathOnUrl"),
                new XElement(XName.Get("Header"), GetHeader(false)),
                new XElement(XName.Get("XPath"), XPath),
                new XElement(XName.Get("Attribute"), Attribute)
            );
        }

        public override void LoadConfiguration(XElement config)
        {
            // Reset to the default header first, so a config without a Header element does not
            // keep a stale header.
            Header = "XPathOnUrl";

            var headerElement = config.Element(XName.Get("Header"));
            if (headerElement != null) Header = headerElement.Value;

            var xpathElement = config.Element(XName.Get("XPath"));
            if (xpathElement != null) XPath = xpathElement.Value;

            var attrElement = config.Element(XName.Get("Attribute"));
            // A null Attribute is saved as an empty element, which loads back as an empty string
            // rather than null.
            if (attrElement != null) Attribute = attrElement.Value;
        }

        public override Task<ColumnResult> Calculate(SpiderFood food, SeoToolsFetcher.FetchResult fetchResult, System.Exception fetchException, CancellationToken cancelToken)
        {
            // The missing-query check comes before the fetch-error check, so an unconfigured
            // column reports the Alt error even after a failed fetch.
            if (string.IsNullOrEmpty(XPath)) return Task.FromResult(new ColumnResult(new CellResult { Error = SeoToolsConfig.ERROR_ARGUMENT }));
            if (fetchException != null)
                return Task.FromResult(new ColumnResult(new CellResult { Error = SeoToolsConfig.ERROR_EXCEPTION }));

            // Works on the parsed HtmlDocument rather than the raw Body. "\n" is the separator
            // handed to GetInnerTexts.
            return Task.FromResult(new ColumnResult(HtmlDocumentUtils.GetInnerTexts(fetchResult.HtmlDocument, XPath, Attribute, "\n").Select(x => new CellResult { Value = x }).ToArray()));
        }

        public override bool NeedsFetchToCalculate()
        {
            return true;
        }
    }
}
