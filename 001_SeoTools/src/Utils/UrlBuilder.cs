using System;
using System.Collections.Specialized;
using System.Linq;
using System.Web;

namespace SeoTools.Utils
{
    /// <summary>A URL whose query parameters can be read and set by name.</summary>
    public class UrlBuilder
    {
        readonly UriBuilder _uri;

        public UrlBuilder(string url)
        {
            _uri = new UriBuilder(url);
            QueryString = HttpUtility.ParseQueryString(_uri.Query);
        }

        public NameValueCollection QueryString { get; }

        public override string ToString()
        {
            _uri.Query = string.Join("&", QueryString.AllKeys.Select(key =>
                key == null ? HttpUtility.UrlEncode(QueryString[key]) : HttpUtility.UrlEncode(key) + "=" + HttpUtility.UrlEncode(QueryString[key])));
            return _uri.Uri.AbsoluteUri;
        }
    }
}
