using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using SeoTools.Analysis;
using SeoTools.HTML;
using SeoTools.Utils;
using static SeoTools.SeoToolsFetcher;
using SeoToolsUI.Spider.Columns.Html;

namespace SeoTools.Spider.Columns.Seo
{
    /// <summary>
    /// A column to show a HTML meta tag
    /// </summary>
    public class HtmlMetaColumn : Column
    {
        /// <summary>
        /// The displayed name of this column.
        /// </summary>
        public const string ColumnName = "HtmlMeta";

        /// <summary>
        /// The displayed name of this column.
        /// </summary>
        public override string Name
        {
            get { return ColumnName; }
        }

        /// <summary>
        /// The HTML meta tag to show
        /// </summary>
        private string meta;

        /// <summary>
        /// The HTML meta tag to show
        /// </summary>
        public string Meta
        {
            get => meta;
            set
            {
                // Assigning the same meta again returns here, so the header is left exactly as it
                // is.
                if (meta == value) return;
                meta = value;
                // The header is only rebuilt while it is the bare column name or starts with
                // "HtmlMeta ". A header the user typed is kept when the meta changes. For example,
                // choosing "description" gives "HtmlMeta " followed by the capitalized meta.
                if (Header == Name || Header.StartsWith(Name + " "))
                    Header = $"{Name} {StringUtils.Capitalize(Meta)}";
            }
        }



        /// <summary>
        /// The available meta names for this column.
        /// </summary>
        public IEnumerable<string> Metas
        {
            get
            { 
                // A new array is built on every read, so a caller that changes the list changes
                // only its own copy.
                return new string[] 
                { 
                    "abstract", "apple-mobile-web-app-capable",
                    "apple-mobile-web-app-status-bar-style","apple-mobile-web-app-title", "author",
                    "application-name", "charset", "content-security-policy", "content-type", "created",
                    "description", "format-detection", "generator", "google-site-verification", "keywords",
                    "language", "msapplication", "msapplication-TileColor", "msapplication-TileImage",
                    "msapplication-tap-highlight", "msapplication-tooltip", "ms.locale", "ms.translationtype",
                    "ms.sourcegitcommit", "ms.openlocfilehash", "msapplication-navbutton-color", "name", "og:title"
                }; 
            }
        }


        /// <summary>
        /// The preferred width for the GUI, in chars.
        /// </summary>
        public override int GetWidth()
        {
            return 50;
        }

        /// <summary>
        /// The GUI header of this column. It should only return the meta if the user has not defined a new header name.
        /// </summary>
        public override string GetHeader(bool asLabel)
        {
            // A header of the form "HtmlMeta <meta>" is returned unchanged. Any other header is
            // left to the base class.
            if (Header.StartsWith(Name + " "))
                return Header;
            return base.GetHeader(asLabel);
        }

        /// <summary>
        /// Saves the column configuration to an XML element.
        /// </summary>
        public override XElement SaveConfiguration()
        {
            // The element names "display" and "meta" must match the ones LoadConfiguration reads.
            return new XElement(ColumnName, new object[]
            {
                new XAttribute("elementName", Name),
                new XElement("display", GetHeader(false)),
                new XElement("meta", Meta)
                });
        }

        /// <summary>
        /// Loads the configuration for the column from an xml element.
        /// </summary>
        public override void LoadConfiguration(XElement config)
        {
            // The header is reset first, so a config without a "display" element gets the default
            // name and the Meta setter can still rewrite it.
            Header = Name;

            XElement headerElement = config.Element(XName.Get("display"));
            if (headerElement != null)
            {
                Header = headerElement.Value;
            }

            // Meta is loaded after Header, so the setter checks the loaded header. If the "meta"
            // element is missing, the current Meta is kept.
            XElement metaElement = config.Element(XName.Get("meta"));
            if (metaElement != null)
            {
                Meta = metaElement.Value;
            }
        }

        /// <summary>
        /// Calculate the value for a certain url.
        /// </summary>
        /// <param name="food">The food containing the Url to calculate the column's value for.</param>
        /// <param name="fetchResult">The result of the fetch, as retrieved using Fetcher.</param>
        /// <param name="fetchException">The exception thrown while fetching, as retrieved using Fetcher.</param>
        /// <param name="cancelToken">The token that can be used to cancel this calculation.</param>
        public override Task<ColumnResult> Calculate(SpiderFood food, FetchResult fetchResult, Exception fetchException, System.Threading.CancellationToken cancelToken)
        {
            string value;
            CellResult result = new CellResult();
            // A missing meta name is reported with its own error value. It is checked before the
            // fetch, so it shows even when the fetch failed.
            if (string.IsNullOrEmpty(Meta))
            {
                result.Error = SeoToolsConfig.ERROR_ARGUMENT;
                return Task.FromResult(new ColumnResult(result));
            }

            if (fetchException != null)
            { 
                result.Error = SeoToolsConfig.ERROR_EXCEPTION;
                return Task.FromResult(new ColumnResult(result));
            }

            value = HtmlScraping.GetHtmlMeta(fetchResult, Meta);

            result.Value = value;
            return Task.FromResult(new ColumnResult(result));
        }

        /// <summary>
        /// Some columns need fetching the actual Url, while others can calculate stuff offline.
        /// Each column should correctly indicate if it needs a fetch to be calculated to optimize performance.
        /// </summary>
        public override bool NeedsFetchToCalculate()
        {
            return true;
        }

    }
}
