using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Xml.Linq;
using SeoTools.Analysis;
using SeoTools.Utils;
using static SeoTools.SeoToolsFetcher;


namespace SeoTools.Spider.Columns.Seo
{
    /// <summary>
    /// A column to show the linkcount in the HTML body
    /// </summary>
    public class LinkCountColumn : Column
    {
        /// <summary>
        /// type of links to count
        /// </summary>
        public enum Type
        { 
            /// <summary>
            /// LinkCountController casts these values to and from UILinkCountColumn.Type, so both
            /// enums must keep the same order.
            /// </summary>
            All,
            Internal,
            External
        }
        
        /// <summary>
        /// The displayed name of this column.
        /// </summary>
        public const string ColumnName = "LinkCount";

        /// <summary>
        /// The displayed name of this column.
        /// </summary>
        public override string Name
        {
            get { return ColumnName; }
        }

        /// <summary>
        /// The type of links to count
        /// </summary>
        private Type linksType;

        /// <summary>
        /// setter to update the header of the column
        /// </summary>
        public Type LinksType
        {
            get => linksType;
            set
            {
                // Unlike HtmlMetaColumn.Meta, there is no early return, so every assignment
                // recomputes a default-form header.
                linksType = value;
                // All gives the bare "LinkCount". Internal gives "LinkCount Internal" and External
                // gives "LinkCount External". A user-typed header is left alone.
                if (Header == ColumnName || Header.StartsWith(ColumnName + " "))
                    Header = (LinksType != Type.All) ? $"{ColumnName} {StringUtils.Capitalize(LinksType.ToString())}" : ColumnName;
            }
        }

        /// <summary>
        /// Add the distinct option
        /// </summary>
        private bool distinct;

        /// <summary>
        /// Add the distinct option
        /// </summary>
        public bool Distinct
        {
            get => distinct;
            set{ distinct = value;}
        }


        /// <summary>
        /// The preferred width for the GUI, in chars.
        /// </summary>
        public override int GetWidth()
        {
            return 50;
        }

        /// <summary>
        /// The GUI header of this column. It should only return the type if the user has not defined a new header name.
        /// </summary>
        public override string GetHeader(bool asLabel)
        {
            // A header of the form "LinkCount <type>" is returned unchanged. Any other header is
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
            // The link type is saved by its enum name. Distinct is saved as "True" or "False",
            // which the loader reads case-insensitively.
            return new XElement(ColumnName, new object[]
            {
                new XAttribute("elementName", Name),
                new XElement("display", GetHeader(false)),
                new XElement("linkType",LinksType.ToString()),
                new XElement("distinct", Distinct.ToString())
                });
        }

        /// <summary>
        /// Loads the configuration for the column from an xml element.
        /// </summary>
        public override void LoadConfiguration(XElement config)
        {
            // The header is reset, then loaded, then LinksType is set. This order lets the
            // LinksType setter rewrite only a header that is still in the default form.
            Header = ColumnName;

            XElement headerElement = config.Element(XName.Get("display"));
            if (headerElement != null)
            {
                Header = headerElement.Value;
            }

            XElement linkTypeElement = config.Element(XName.Get("linkType"));
            if (linkTypeElement != null)
            {
                // Parsing ignores case. A name that matches no member makes Enum.Parse throw, and
                // the load stops before "distinct" is read.
                LinksType = (Type)Enum.Parse(typeof(Type), linkTypeElement.Value, true);
            }

            XElement distinctElement = config.Element(XName.Get("distinct"));
            if (distinctElement != null)
            {
                // Any text other than "true", ignoring case, turns Distinct off.
                Distinct = distinctElement.Value.Equals("true", StringComparison.CurrentCultureIgnoreCase);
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
            CellResult result = new CellResult();
            
            // A fetch error takes priority over the link type. Internal and external counts
            // compare links against the page's absolute URL.
            if (fetchException != null)
            { 
                result.Error = SeoToolsConfig.ERROR_EXCEPTION;
            }
            else if (LinksType == Type.Internal)
            {
                result.Value = HtmlAnalysis.LinkCountInternal(fetchResult.HtmlDocument, food.Url.AbsoluteUri, Distinct);
            
            }
            else if (LinksType == Type.External)
            {
                result.Value = HtmlAnalysis.LinkCountExternal(fetchResult.HtmlDocument, food.Url.AbsoluteUri, Distinct);
            }
            else
            {
                // Type.All lands here, as does any value outside the three named members.
                result.Value = HtmlAnalysis.LinkCount(fetchResult.HtmlDocument, Distinct);
            }
            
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
