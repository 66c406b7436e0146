/*
 * Reports the value of one named response header from each fetched page. HttpHeader holds the
 * header name. Changing it renames the column to "HttpHeader.<Name>", but only while the header is
 * still the default or an earlier generated name, so a custom header survives. HttpHeaders
 * supplies the choices for the settings screen. The name is saved in an element named after the
 * column itself.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Collections.Generic;
using SeoTools.Utils;

namespace SeoTools.Spider.Columns.Http
{
    public class HttpHeaderColumn : Column
    {
        public const string ColumnName = "HttpHeader";

        public override string Name { get { return ColumnName; } }

        private string _httpHeader;

        public string HttpHeader
        {
            get
            {
                return _httpHeader;
            }
            set
            {
                if (_httpHeader == value)
                    return;

                _httpHeader = value;
                // Example: a column still headed "HttpHeader" becomes "HttpHeader." plus the name
                // as returned by StringUtils.Capitalize, while a user header such as "My header"
                // is left unchanged.
                if (Header == ColumnName || Header.StartsWith("HttpHeader."))
                    Header = "HttpHeader." + StringUtils.Capitalize(HttpHeader);
            }
        }

        /// <summary>
        /// Public field listing common header names offered as choices; Calculate looks up whatever
        /// name is set, not only these.
        /// </summary>
        public IEnumerable<String> HttpHeaders = new String[]{
                "Accept-Ranges",
                "Access-Control-Allow-Origin",
                "Age",
                "Allow",
                "Cache-Control",
                "Connection",
                "Content-Disposition",
                "Content-Encoding",
                "Content-Language",
                "Content-Length",
                "Content-Location",
                "Content-MD5",
                "Content-Range",
                "Content-Type",
                "Date",
                "ETag",
                "Expires",
                "Front-End-Https",
                "Last-Modified",
                "Link",
                "Location",
                "P3P",
                "Pragma",
                "Proxy-Authenticate",
                "Refresh",
                "Retry-After",
                "Server",
                "Set-Cookie",
                "Strict-Transport-Security",
                "Trailer",
                "Transfer-Encoding",
                "Warning",
                "Vary",
                "Via",
                "WWW-Authenticate",
                "X-Content-Type-Options",
                "X-Forwarded-Proto",
                "X-Frame-Options",
                "X-Powered-By",
                "X-Robots-Tag",
                "X-UA-Compatible",
                "X-XSS-Protection"
            };

        public override int GetWidth() { return 30; }

        public override String GetHeader(bool asLabel)
        {
            // Custom headers use the base label, with asLabel passed through.
            if (!Header.StartsWith("HttpHeader."))
                return base.GetHeader(asLabel);
            return Header;
        }

        public override XElement SaveConfiguration()
        {
            return new XElement("Column",
                    new XAttribute("Name", ColumnName),
                    new XElement("Header", GetHeader(false)),
                    new XElement(ColumnName, HttpHeader)
            );

        }

        public override void LoadConfiguration(XElement config)
        {

            // If the loaded header is the default or a generated one, the HttpHeader assignment
            // below rebuilds it from the loaded name.
            Header = ColumnName;
            var header = config.Element("Header");
            if (header != null)
                Header = header.Value;

            var name = config.Element(ColumnName);
            if (name != null)
                HttpHeader = name.Value;
        }

        public override Task<ColumnResult> Calculate(SpiderFood food, SeoToolsFetcher.FetchResult fetchResult, Exception fetchException, CancellationToken cancelToken)
        {
            var result = new CellResult();

            // A missing header name is an argument error, reported before the fetch outcome is
            // checked.
            if (String.IsNullOrEmpty(_httpHeader))
            {
                result.Error = SeoToolsConfig.ERROR_ARGUMENT;
            }
            else if (fetchException == null)
            {
                // A null value means the response lacks this header and is reported as not found.
                var value = fetchResult.Headers[_httpHeader];
                if (value != null)
                    result.Value = value;
                else
                    result.Error = SeoToolsConfig.ERROR_VALUE_NOT_FOUND;
            }
            else
            {
                // A failed fetch gives the exception error.
                result.Error = SeoToolsConfig.ERROR_EXCEPTION;
            }

            return Task.FromResult(new ColumnResult(result));
        }

        public override bool NeedsFetchToCalculate()
        {
            return true;
        }
    }
}
