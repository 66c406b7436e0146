/*
 * Holds the add-in's shared constants: product links, third-party credits, store endpoints,
 * telemetry settings, feature descriptions and the values returned to worksheet cells in error or
 * special states. Store URLs are properties rebuilt from STORE_DOMAIN on every read, while feature
 * objects capture their URL once, when the static fields are initialized. The two telemetry
 * settings read environment variables once, at type initialization, and fall back to the shipped
 * values.
 */
using System;
using ExcelDna.Integration;
using Newtonsoft.Json.Linq;
using SeoTools.Store;

namespace SeoTools
{
    internal static class SeoToolsConfig
    {

        /// <summary>
        /// Read-only view of _STORE_DOMAIN. Every store URL property is built on it, so reassigning
        /// _STORE_DOMAIN at runtime changes them all on their next read.
        /// </summary>
        internal static string STORE_DOMAIN {
            get { return _STORE_DOMAIN; }
        }

        /// <summary>
        /// Credit entries for bundled libraries, each a title paired with its link.
        /// </summary>
        internal static ThirdPartySoftware[] THIRD_PARTY_SOFTWARE = new ThirdPartySoftware[]
        {
            new ThirdPartySoftware {Title = "Excel-DNA", Url = "https://excel-dna.net/"},
            new ThirdPartySoftware {Title = "Html Agility Pack", Url = "https://html-agility-pack.net/"},
            new ThirdPartySoftware {Title = "JSON.NET", Url = "https://www.newtonsoft.com/json"},
            new ThirdPartySoftware {Title = "NCalc", Url = "https://github.com/ncalc/ncalc"},
            new ThirdPartySoftware {Title = "NVelocity", Url = "https://www.castleproject.org/others/nvelocity/index.html"},
            new ThirdPartySoftware {Title = "RestSharp", Url = "https://restsharp.org/"},
            new ThirdPartySoftware {Title = "RazorTemplates", Url = "https://github.com/volkovku/RazorTemplates"},
            new ThirdPartySoftware {Title = "CsQuery", Url = "https://github.com/jamietre/CsQuery"},
            new ThirdPartySoftware {Title = "BouncyCastle", Url = "https://www.bouncycastle.org/"},
            new ThirdPartySoftware {Title = "ExifLib", Url = "https://www.codeproject.com/Articles/36342/ExifLib-A-Fast-Exif-Data-Extractor-for-NET"},
            new ThirdPartySoftware {Title = "FontAwesome.WPF", Url = "https://github.com/charri/Font-Awesome-WPF"},
            new ThirdPartySoftware {Title = "LiteDB", Url = "https://www.litedb.org/"},
            new ThirdPartySoftware {Title = "Log4Net", Url = "https://logging.apache.org/log4net/"},
            new ThirdPartySoftware {Title = "Zlib", Url = "https://www.zlib.net/"},
        };
        
        internal static readonly string URL_PURCHASE = "https://links.vendor.example/purchase";

        internal static readonly string URL_LOGO = "https://links.vendor.example/logo";

        internal static readonly string URL_DOCUMENTATION = "https://links.vendor.example/documentation";

        internal static readonly string URL_ERRORS = "https://links.vendor.example/errors";

        /// <summary>
        /// Contains a {0} format placeholder, so it must pass through string.Format before use.
        /// </summary>
        internal static readonly string URL_LATEST_VERSION = Override("SEOTOOLS_LATEST_VERSION_URL", "https://vendor.example/api/latestversion.txt?v={0}");

        internal static readonly string URL_LATEST = "https://links.vendor.example/latest";

        internal static readonly string URL_NEW_VERSION_MATERIAL_INFO = "https://links.vendor.example/newversion";

        internal static readonly string UrlLatestManual32 = Override("SEOTOOLS_LATEST_MANUAL32_URL", "https://links.vendor.example/latestmanual32");

        internal static readonly string UrlLatestManual64 = Override("SEOTOOLS_LATEST_MANUAL64_URL", "https://links.vendor.example/latestmanual64");

        internal static readonly string URL_DOTNET = "https://links.vendor.example/dotnet";

        internal static readonly string URL_DONATE = "https://links.vendor.example/donate";

        internal static readonly string URL_FACEBOOK = "https://links.vendor.example/facebook";

        internal static readonly string URL_SUGGESTIONS = "https://links.vendor.example/suggestions";

        internal static readonly string URL_SPONSOR_NEXT_RELEASE = "mailto:info@vendor.example";

        internal static readonly string URL_ANALYTICS_PROMO = "https://links.vendor.example/analyticspromo";
        
        internal static readonly string URL_CONNECTORS_PROMO = "https://links.vendor.example/connectors";

        internal static readonly string URL_PURCHASE_PROXIES = "https://links.vendor.example/purchaseproxies";

        internal static readonly int DEFAULT_CTP_WIDTH = 300;

        /// <summary>
        /// A relative registry path ending in a backslash, so subkey names can be appended
        /// directly.
        /// </summary>
        internal static readonly string REGISTRY_KEY_BASE = @"Brilavo Interactive AB\SeoTools for Excel\";

        internal class ThirdPartySoftware {
            public string Title { get; set; }
            public string Url { get; set; }
        }

        /// <summary>
        /// Excel-DNA error values that cells show: not-found and aborted give #NULL!, exceptions
        /// and bad arguments both give #VALUE!, and a pending async call gives #GETTING_DATA.
        /// </summary>
        internal static object ERROR_VALUE_NOT_FOUND = ExcelError.ExcelErrorNull;
        internal static object ERROR_EXCEPTION = ExcelError.ExcelErrorValue;
        internal static object ERROR_ARGUMENT = ExcelError.ExcelErrorValue;
        /// <summary>
        /// In the function wizard or when unregistered, functions return an empty string, which
        /// leaves the cell blank instead of showing an error. These fields are not readonly, so
        /// they can be reassigned at runtime.
        /// </summary>
        internal static object RETURN_IF_IN_FUNCTION_WIZARD = string.Empty;
        internal static object RETURN_IF_NOT_REGISTERED = string.Empty;
        internal static object RETURN_IF_ABORTED = ExcelError.ExcelErrorNull;
        internal static object RETURN_IF_ASYNC = ExcelError.ExcelErrorGettingData;


        internal static int STORE_START_WINDOW_FORCED_DISPLAY_SECS = 6;


#region endpoints
        internal static string _STORE_DOMAIN = Override("SEOTOOLS_STORE_DOMAIN", "https://store.vendor.example");
        internal static string _STORE_DOMAIN_PLAYGROUND = "http://localhost:51320";

        /// <summary>
        /// Rebuilt on each read as STORE_DOMAIN followed by "/purchase/pro", so it follows any
        /// change to _STORE_DOMAIN.
        /// </summary>
        internal static string STORE_PURCHASE_URL {
            get { return STORE_DOMAIN + "/purchase/pro"; }
        }

        internal static string STORE_START_AD_URL {
            get { return STORE_DOMAIN + "/ads/start"; }
        }

        internal static string STORE_ACTIVATIONS_URL {
            get { return STORE_DOMAIN + "/activations"; }
        }

        /// <summary>
        /// Stored as a path only, without a domain, unlike the URL properties above.
        /// </summary>
        internal static string STORE_PURCHASE_CONFIRM_PATH = "/purchase/confirm";
        
        internal static string STORE_SECRET = "YOUR_STORE_SECRET";

        internal static Guid STORE_PRODUCT_ID = Guid.Parse("00000000-0000-0000-0000-000000000000");

        // Telemetry. Env vars SEOTOOLS_POSTHOG_KEY / SEOTOOLS_POSTHOG_HOST override these.
        internal static string POSTHOG_API_KEY = Override("SEOTOOLS_POSTHOG_KEY", "YOUR_POSTHOG_API_KEY");
        /// <summary>
        /// Both values are resolved once, when the class is initialized, so changing the
        /// environment variable later has no effect within the running process.
        /// </summary>
        internal static string POSTHOG_HOST = Override("SEOTOOLS_POSTHOG_HOST", "https://eu.i.posthog.com");
        internal static string URL_CONNECTOR_API = Override("SEOTOOLS_CONNECTOR_API_URL", "https://connectors.addin-service.example/");

        /// <summary>
        /// Unset, empty or whitespace-only values count as missing; for example, a variable set to
        /// "  abc " yields "abc", and one set to "   " keeps the shipped value.
        /// </summary>
        private static string Override(string variable, string shipped) {
            var value = System.Environment.GetEnvironmentVariable(variable);
            return string.IsNullOrWhiteSpace(value) ? shipped : value.Trim();
        }
#endregion

#region features
        /// <summary>
        /// Static field initializers run in textual order, so this field relies on _STORE_DOMAIN
        /// above it already being set; if it were moved above that field, its URL would be just
        /// "/purchase/pro".
        /// </summary>
        internal static StoreFeature STORE_FEATURE_GOOGLE_ANALYTICS = new StoreFeature
        {
            Title = "Google Analytics",
            Url = STORE_PURCHASE_URL
        };

        internal static StoreFeature STORE_FEATURE_CONNECTORS = new StoreFeature
        {
            Title = "Connectors",
            Url = URL_CONNECTORS_PROMO
        };

        internal static StoreFeature STORE_FEATURE_WHOIS = new StoreFeature
        {
            Title = "WhoIs",
            Url = URL_DOCUMENTATION
        };

        internal static StoreFeature STORE_FEATURE_HTTP = new StoreFeature
        {
            Title = "Http",
            Url = URL_DOCUMENTATION
        };

        internal static StoreFeature STORE_FEATURE_DEFAULT = new StoreFeature
        {
            Title = "Feature",
            Url = URL_PURCHASE
        };

        /// <summary>
        /// The match is case-sensitive, and only "WhoIs" and "Http" have their own entries. Any
        /// other key, including null and the titles of the other features, returns the default
        /// feature.
        /// </summary>
        public static StoreFeature GetStoreFeature(string key) {
            switch (key) {
                case "WhoIs":
                    return STORE_FEATURE_WHOIS;
                case "Http":
                    return STORE_FEATURE_HTTP;
                default:
                    return STORE_FEATURE_DEFAULT;
            }
        }

#endregion

#region title

        internal static string APPLICATION_SHORT_NAME = "SeoTools";
        internal static string APPLICATION_LONG_NAME = "SeoTools for Excel";

        internal static string[] SPONSORED_CONNECTORS = new string[]
        {
            "https://enterprise.majesticseo.com/"
        };

#endregion

    }
}
