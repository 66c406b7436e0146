using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace SeoTools.Utils
{
    public static class UriUtils
    {
        #region subdomains
        public static HashSet<string> SLDS = new HashSet<string>(new[] { 
            "co","com","net","org","pro","ac","edu","gov","mil","aero","asia",
            "biz","cat","info","int","jobs","lol","mobi","museum","name","post","tel","travel","xxx",  // gTLD
            "ag","agro","aid","ak","al","alt","am","ar","arts","auto","az","bai","best","bio","biz","biz",
            "bbs","bc","bib","bj","bmd","bz","ca","cc","cc","cci","ch","chel","chr","cn","cnt","cri",
            "cri","cs","ct","dn","e","edu","eu","ev","f","firm","fy","gd","gov","gp","gs","gsm",
            "gu","gub","gv","gw","ha","hb","he","hi","hk","hl","hn","hs","iris","info","iwi","j",
            "jl","js","k","k12","kh","kp","kr","kz","la","law","lg","ln","loan","ltd","m","media",
            "me","med","micro","mil","mo","n","name","net","ng","nmg","nn","nom","nomail","nom.br","nt","nx",
            "od","on","or","org","os","p","pc","play","plc","pro","pub","qc","qh","rec","rnu","rs",
            "sc","sch","sd","se","sh","shop","sk","sl","sm","so","soc","spb","ss","store","sx","sx",
            "t","tj","tm","tochka","top","tv","ua","uk","us","vs","wap","waw","web","www","yk","yn",
            "za","zj", "xj", "ah", "fj", "qz", "lz", "lv","lt","jx","com","int","jb","cq","hx","id"
        });
        
        /// <summary>
        /// The last two labels (sld) are one public suffix when SLDS lists the pair ("nom.br"), or
        /// lists the label before a two-letter top-level domain ("co" in "co.uk").
        /// </summary>
        private static bool IsListedSuffix(string[] el, string sld) =>
            SLDS.Contains(sld) || el[el.Length - 1].Length == 2 && SLDS.Contains(el[el.Length - 2]);

        public static string GetDomain(this Uri uri)
        {
            string host = uri.Host.ToLower();
            if (string.IsNullOrEmpty(host)) return "";

            string[] el = host.Split('.');

            if (el.Length == 1) return el[0];

            if (el.Length == 2) return el[0] + "." + el[1];

            string sld = el[el.Length - 2] + "." + el[el.Length - 1];

            if (IsListedSuffix(el, sld)) return el[el.Length - 3] + "." + sld;

            return sld;
        }

        public static string GetTopLevelDomain(this Uri uri)
        {
            string[] el = uri.Host.ToLower().Split('.');

            if (el.Length <= 1) return ""; // invalid domain

            return el[el.Length - 1];
        }

        /// <summary>
        /// For a two-label host this returns the last label ("example.com" gives "com"). For longer
        /// hosts it returns the last label, or the last two when they are a listed suffix
        /// (IsListedSuffix).
        /// </summary>
        public static string GetRegistrarDomain(this Uri uri)
        {
            string host = uri.Host.ToLower();
            if (string.IsNullOrEmpty(host)) return "";

            string[] el = host.Split('.');

            if (el.Length == 1) return ""; //invalid href

            if (el.Length == 2) return el[1];

            string sld = el[el.Length - 2] + "." + el[el.Length - 1];

            if (IsListedSuffix(el, sld)) return sld;

            return el[el.Length - 1];
        }

        public static string GetName(this Uri uri)
        {
            string domain = uri.GetDomain();
            if (string.IsNullOrEmpty(domain)) return "";
            string[] parts = domain.Split('.');
            return parts[0];
        }
        #endregion subdomains

        #region paths

        /// <summary>
        /// For "/a/b/page.html" the last segment is "page.html". For "/a/b/" it ends in '/', so the
        /// result is "".
        /// </summary>
        public static string GetFile(this Uri uri)
        {
            string file = uri.Segments.Last();
            return (file.Last() == '/') ? "" : file;
        }

        /// <summary>
        /// Only the text after the last dot counts: "archive.tar.gz" gives "gz" and "README" gives
        /// "".
        /// </summary>
        public static string GetFileExtention(this Uri uri)
        {
            string file = uri.GetFile();
            if (string.IsNullOrEmpty(file)) return "";
            string[] parts = file.Split('.');
            return (parts.Length > 1) ? parts.Last() : "";
        }

        /// <summary>
        /// Keeps the directory segments: "/a/b/page.html" gives "/a/b/".
        /// </summary>
        public static string GetPath(this Uri uri)
        {
            return String.Join("", uri.Segments.Where(x => x.Last() == '/').ToArray());
        }

        #endregion paths

        #region queryStrings

        /// <summary>
        /// The first matching key wins. Keys compare case-sensitively and values are not decoded. A
        /// part with no '=' (as in "?flag") is ignored.
        /// </summary>
        public static string GetQueryParam(this Uri uri, string param)
        {
            string query = StringUtils.EatLeft(uri.Query, '?');
            if (string.IsNullOrEmpty(query)) return "";
            return query
                .Split('&')
                .Select(x => x.Split('='))
                .Where(x => x.Length > 1 && x[0] == param)
                .Select(x => x[1])
                .FirstOrDefault() ?? "";
        }

        #endregion queryStrings
        #region queryStringsAndFragments

        public static string GetQueryOrFragmentParam(this Uri uri, string param)
        {
            Match m = new Regex(@"(\?|&|#)" + param + @"=(.*?)(&|#|$)").Match(uri.ToString());
            return (m.Success) ? m.Groups[2].Value : "";
        }

        public static Dictionary<string, string> GetQueryOrFragmentParams(this Uri uri, string[] param, bool throwIfIncomplete = false)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();

            for(int i = 0; i < param.Length; i++)
            {
                string key = param[i];
                Match m = new Regex(@"(\?|&|#)" + key + @"=(.*?)(&|#|$)").Match(uri.ToString());
                if (m.Success)
                    dict.Add(key, m.Groups[2].Value);
            }

            if (param.Length > dict.Count)
            {
                if (throwIfIncomplete)
                {
                    string ps = string.Join("", param.Where(x => !dict.ContainsKey(x)).ToArray());
                    throw new Exception("Name can not be computed, required params not found:" + ps);
                }
            }

            return dict;
        }

        #endregion queryStringsAndFragments

        #region urlProperties

        /// <summary>
        /// Any parse failure and any unknown property return onError. property is matched after
        /// trimming and lowering its case.
        /// </summary>
        public static string UrlProperty(string url, string property, string queryParam = null, string queryValue = null, string onError = "?")
        {
            url = StringUtils.AdjustUrl(url);
            Uri uri = null;

            try { uri = new Uri(url); }
            catch (Exception) { return onError; }

            if (uri != null)
            {
                property = property.Trim().ToLower();

                if (property == StringUtils.PROPERTY_TRAGET_NAME) return uri.GetName();

                if (property == StringUtils.PROPERTY_TARGET_URL) return uri.AbsoluteUri;

                if (property == StringUtils.PROPERTY_TARGET_ANCHOR) return StringUtils.EatLeft(uri.Fragment, '#');

                if (property == StringUtils.PROPERTY_URL_SCHEME) return uri.Scheme;

                // Host and authority both return the bare host, so the port is never included.
                if (property == StringUtils.PROPERTY_URL_HOST || property == StringUtils.PROPERTY_URL_AUTHORITY) return uri.Host;

                if (property == StringUtils.PROPERTY_URL_PORT) return uri.Port.ToString();

                if (property == StringUtils.PROPERTY_URL_PATH) return uri.GetLeftPart(UriPartial.Path);

                if (property == StringUtils.PROPERTY_URL_LEVEL)
                {
                    string[] parts = StringUtils.EatLeft(uri.AbsolutePath, '/').Split('/');
                    // A path ending in '/' leaves an empty last part, which is not counted as a
                    // level.
                    int level = parts.Count() - (parts[parts.Length - 1] == "" ? 1 : 0);
                    return level.ToString();
                }

                if (property == StringUtils.PROPERTY_URL_QUERY)
                {
                    // With a value, this returns the whole URL rebuilt with that parameter set.
                    // With only a name, it returns that parameter's value.
                    if (!string.IsNullOrEmpty(queryParam))
                    {
                        if (!string.IsNullOrEmpty(queryValue))
                            return new UrlBuilder(uri.AbsoluteUri) { QueryString = { [queryParam] = queryValue } }.ToString();

                        return uri.GetQueryParam(queryParam);
                    }

                    return StringUtils.EatLeft(uri.Query, '?');
                }

                if (property == StringUtils.PROPERTY_URL_EXTENTION || property == StringUtils.PROPERTY_URL_EXTENTION_) return uri.GetFileExtention().ToLower();

                if (property == StringUtils.PROPERTY_URL_FILE) return uri.GetFile();

                if (property == StringUtils.PROPERTY_URL_DIRECTORY) return uri.GetPath();

                if (property == StringUtils.PROPERTY_URL_USER) return uri.UserInfo;

                // Port and user info are dropped.
                if (property == StringUtils.PROPERTY_URL_BASE) return uri.Scheme + "://" + uri.Host;

                if (property == StringUtils.PROPERTY_URL_DOMAIN || property == StringUtils.PROPERTY_URL_DOMAIN_) return uri.GetDomain();

                if (property == StringUtils.PROPERTY_URL_TLD) return uri.GetTopLevelDomain();

                if (property == StringUtils.PROPERTY_URL_REGISTRAR) return uri.GetRegistrarDomain();
            }

            return onError;
        }


        /// <summary>
        /// Returns null for an empty href, a javascript: link, or text that can't be parsed or
        /// resolved against baseUri. isInternal starts true, so these null results still report
        /// internal.
        /// </summary>
        public static Uri ParseUrl(string href, Uri baseUri, bool removeFragment, out bool isInternal)
        {
            isInternal = true;
            Uri absUri = null;

            if (string.IsNullOrEmpty(href))
                return null;

            // The href is HTML-decoded first, so "&amp;" copied from an attribute becomes '&'
            // before parsing.
            if (Uri.TryCreate(System.Net.WebUtility.HtmlDecode(href), UriKind.RelativeOrAbsolute, out absUri))
            {
                if (absUri.IsAbsoluteUri)
                {
                    if (absUri.Scheme.Equals("javascript"))
                        return null;

                    isInternal = absUri.Host == baseUri.Host;
                }
                else
                {
                    if (!Uri.TryCreate(baseUri, absUri, out absUri))
                    {
                        absUri = null;
                    }
                    else
                    {
                        // A relative href resolved against baseUri always counts as internal.
                        isInternal = true;
                    }
                }
            }

            if (absUri != null)
            {
                if (removeFragment && !String.IsNullOrEmpty(absUri.Fragment))
                    absUri = new Uri(absUri.AbsoluteUri.Substring(0, absUri.AbsoluteUri.LastIndexOf('#')));
            }

            return absUri;
        }

        /// <summary>
        /// Because ParseUrl starts with isInternal true, an empty or javascript: href counts as
        /// internal here.
        /// </summary>
        public static bool IsInternalUrl(string href, Uri baseUri)
        {
            bool isInternal;
            UriUtils.ParseUrl(href, baseUri, false, out isInternal);

            return isInternal;
        }

        public static void ForceCanonicalPathAndQuery(this Uri uri)
        {
            // The read makes the Uri parse and cache its path and query before the not-canonical
            // bits are cleared.
            string paq = uri.PathAndQuery; // need to access PathAndQuery
            // Reads and writes the private m_Flags field of the .NET Framework Uri through
            // reflection; the cast to ulong relies on that field's type.
            FieldInfo flagsFieldInfo = typeof(Uri).GetField("m_Flags", BindingFlags.Instance | BindingFlags.NonPublic);
            ulong flags = (ulong)flagsFieldInfo.GetValue(uri);
            flags &= ~((ulong)0x30); // Flags.PathNotCanonical|Flags.QueryNotCanonical
            flagsFieldInfo.SetValue(uri, flags);
        }


        #endregion urlProperties
    }
}
