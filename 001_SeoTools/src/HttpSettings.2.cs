#nullable enable
namespace SeoTools{
    using ExcelDna.Integration;
    using SeoTools.UI.TaskPaneWizard.Parameters;
    using SeoTools.Utils;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Text;
    using System.Xml.Linq;

    /// <summary>
    /// Holds the request options. They can be copied, read from XML into an existing object,
    /// written back as XML holding only non-default values, and written as formula text.
    /// </summary>
    public class HttpSettings : ITaskPaneWizardValueType
    {
        public long Timeout { get;  set; }

        public bool Cache { get;  set; }

        public int IntervalBetweenRequestsRandomFrom { get;  set; }

        public int IntervalBetweenRequestsRandomTo { get;  set; }

        public IntervalBetweenRequestsIfSameOptions IntervalBetweenRequestsIfSame { get;  set; }

        public bool Readable { get;  set; }

        public bool FailOnHttpError { get;  set; }

        public bool CollectCookies { get;  set; }

        public bool ShowStatusbar { get;  set; }

        public string RequestMethod { get;  set; }

        public string RequestContentType { get;  set; }

        public string RequestEncoding { get;  set; }

        public string ResponseEncoding { get;  set; }

        public NameValueCollection? RequestHeaders { get;  set; }

        public NameValueCollection? RequestForm { get;  set; }

        public string RequestBody { get;  set; }

        public List<ProxySettings>? Proxies { get;  set; }

        public string AuthenticateUser { get;  set; }

        public string AuthenticatePassword { get;  set; }

        public OAuthSettings? OAuth { get;  set; }

        public string[]? ThrowIfMimeTypeNotSupported { get;  set; }

        public HttpSettings()
        {
            this.Cache = true;
            // Timeout is counted in milliseconds.
            this.Timeout = 120000; // = 2 min
            this.IntervalBetweenRequestsRandomFrom = 0;
            this.IntervalBetweenRequestsRandomTo = 0;
            this.IntervalBetweenRequestsIfSame = IntervalBetweenRequestsIfSameOptions.Host;
            this.CollectCookies = false;
            this.Readable = false;
            this.FailOnHttpError = false;

            this.ShowStatusbar = true;

            this.RequestMethod = "GET";
            this.RequestEncoding = "UTF-8";
            // An empty ResponseEncoding counts as the default, so it is never serialized.
            this.ResponseEncoding = "";
        }

        public HttpSettings Clone()
        {
            var clone = new HttpSettings
            {
                Cache = Cache,
                ShowStatusbar = ShowStatusbar,
                Timeout = Timeout,
                CollectCookies = CollectCookies,
                IntervalBetweenRequestsRandomFrom = IntervalBetweenRequestsRandomFrom,
                IntervalBetweenRequestsRandomTo = IntervalBetweenRequestsRandomTo,
                IntervalBetweenRequestsIfSame = IntervalBetweenRequestsIfSame,
                Readable = Readable,
                FailOnHttpError = FailOnHttpError,
                RequestContentType = RequestContentType,
                RequestMethod = RequestMethod,
                RequestBody = RequestBody,
                RequestEncoding = RequestEncoding,
                ResponseEncoding = ResponseEncoding,
                AuthenticateUser = AuthenticateUser,
                AuthenticatePassword = AuthenticatePassword,
                ThrowIfMimeTypeNotSupported = (string[]?)this.ThrowIfMimeTypeNotSupported?.Clone()
            };

            if (RequestHeaders != null)
            {
                clone.RequestHeaders = new NameValueCollection();
                // The indexer returns all values for a key joined by commas, so a key holding
                // several values becomes one single value in the copy.
                foreach (string key in RequestHeaders)
                {
                    clone.RequestHeaders[key] = RequestHeaders[key];
                }
            }

            if (RequestForm != null)
            {
                clone.RequestForm = new NameValueCollection();
                foreach (string key in RequestForm)
                {
                    clone.RequestForm[key] = RequestForm[key];
                }
            }

            if (Proxies != null)
            {
                clone.Proxies = new List<ProxySettings>();
                // Entries are added by reference, so both lists hold the same ProxySettings
                // objects.
                foreach (ProxySettings ps in Proxies)
                {
                    clone.Proxies.Add(ps);
                }
            }
            if (OAuth != null)
            {
                // OAuth gets a new object, so changing the clone's keys does not touch the source.
                clone.OAuth = new OAuthSettings
                {
                    ConsumerKey = OAuth.ConsumerKey,
                    ConsumerSecret = OAuth.ConsumerSecret,
                    Token = OAuth.Token,
                    TokenSecret = OAuth.TokenSecret
                };
            }

            return clone;
        }

        public string SerializeAsFormula()
        {
            StringBuilder formula = new StringBuilder();
            // A fresh instance supplies the defaults. A string equal to its default is left out of
            // the formula.
            HttpSettings df = new HttpSettings();

            // Every option takes one comma-separated slot, in a fixed order. An option left out
            // still adds its comma so later slots keep their positions.
            formula = formula.Append("HttpSettings:");
            // Only true flags are written. A false flag leaves its slot empty.
            if (this.Cache) formula = formula.Append("Cache:true;");
            formula = formula.Append(",");
            if (this.FailOnHttpError) formula = formula.Append("FailOnHttpError:true;");
            formula = formula.Append(",");
            if (this.CollectCookies) formula = formula.Append("CollectCookies:true;");
            formula = formula.Append(",");

            if (this.IntervalBetweenRequestsRandomFrom != 0 || this.IntervalBetweenRequestsRandomTo != 0)
            {
                // This is written as From-To-Scope with the enum name, for example 1-5-Host.
                formula = formula.Append("IntervalBetweenRequestsRandom:").Append(this.IntervalBetweenRequestsRandomFrom).Append("-")
                    .Append(this.IntervalBetweenRequestsRandomTo).Append("-")
                    .Append(this.IntervalBetweenRequestsIfSame).Append(";");
            }
            formula = formula.Append(",");

            if (!string.IsNullOrEmpty(this.RequestMethod) && this.RequestMethod != df.RequestMethod)
            {
                formula = formula.Append("RequestMethod:").Append(SeoTools.Utils.ExcelUtils.EscapeString(this.RequestMethod)).Append(";");
            }
            formula = formula.Append(",");

            if (!string.IsNullOrEmpty(this.RequestContentType) && this.RequestContentType != df.RequestContentType)
            {
                formula = formula.Append("RequestContentType:").Append(SeoTools.Utils.ExcelUtils.EscapeString(this.RequestContentType)).Append(";");
            }
            formula = formula.Append(",");

            if (RequestForm != null && RequestForm.Count > 0)
            {
                formula = formula.Append("RequestForm:");
                foreach (string key in RequestForm)
                {
                    // Each pair becomes [key:value]; with both parts escaped.
                    formula = formula.Append("[").Append(SeoTools.Utils.ExcelUtils.EscapeString(key)).Append(":" + SeoTools.Utils.ExcelUtils.EscapeString(RequestForm[key]) + "];");
                }
                formula = formula.Remove(formula.Length - 1, 1);
                formula = formula.Append(";");
            }
            formula = formula.Append(",");

            if (RequestHeaders != null && RequestHeaders.Count > 0)
            {
                formula = formula.Append("RequestHeaders:");
                foreach (string key in RequestHeaders)
                {
                    formula = formula.Append("[").Append(SeoTools.Utils.ExcelUtils.EscapeString(key)).Append(":" + SeoTools.Utils.ExcelUtils.EscapeString(RequestHeaders[key])).Append("];");
                }
                formula = formula.Remove(formula.Length - 1, 1);
                formula = formula.Append(";");
            }
            formula = formula.Append(",");

            if (Proxies != null && Proxies.Count > 0)
            {
                formula = formula.Append("Proxies:");
                foreach (ProxySettings ps in Proxies)
                {
                    formula = formula.Append("[" + SeoTools.Utils.ExcelUtils.EscapeString(ps.Address) + ":" + SeoTools.Utils.ExcelUtils.EscapeString(ps.User) + ":" + SeoTools.Utils.ExcelUtils.EscapeString(ps.Password) + "];");
                }
                formula = formula.Remove(formula.Length - 1, 1);
                formula = formula.Append(";");
            }
            formula = formula.Append(",");

            if (!string.IsNullOrEmpty(AuthenticateUser) && AuthenticateUser != df.AuthenticateUser)
            {
                formula = formula.Append("AuthenticateUser:").Append(SeoTools.Utils.ExcelUtils.EscapeString(AuthenticateUser)).Append(";");
            }
            formula = formula.Append(",");
            if (!string.IsNullOrEmpty(AuthenticatePassword) && AuthenticatePassword != df.AuthenticatePassword)
            {
                formula = formula.Append("AuthenticatePassword:").Append(SeoTools.Utils.ExcelUtils.EscapeString(AuthenticatePassword)).Append(";");
            }
            formula = formula.Append(",");

            if (!string.IsNullOrEmpty(RequestEncoding) && RequestEncoding != df.RequestEncoding)
                formula = formula.Append("RequestEncoding:").Append(SeoTools.Utils.ExcelUtils.EscapeString(RequestEncoding)).Append(";");
            formula = formula.Append(",");
            if (!string.IsNullOrEmpty(ResponseEncoding) && ResponseEncoding != df.ResponseEncoding)
                formula = formula.Append("ResponseEncoding:").Append(SeoTools.Utils.ExcelUtils.EscapeString(ResponseEncoding)).Append(";");
            formula = formula.Append(",");
            if (Readable) formula = formula.Append("Readable:true;");

            SeoTools.Utils.StringBuilderUtils.EatLeft(formula, ',');
            formula = formula.Append(";");

            return formula.ToString();
        }

        public void SerializeAsXml(XElement xConfig)
        {
            XElement xRequestForms;
            XElement xProxies;

            var dc = new HttpSettings();

            // The element is written when any of the three values differs from the defaults. Its
            // text stays empty, so Parse fails the integer read and takes the From, To and
            // IntervalBetweenRequestsIfSame attributes.
            if (IntervalBetweenRequestsRandomFrom != dc.IntervalBetweenRequestsRandomFrom || IntervalBetweenRequestsRandomTo != dc.IntervalBetweenRequestsRandomTo || IntervalBetweenRequestsIfSame != dc.IntervalBetweenRequestsIfSame)
                xConfig.Add(new XElement("IntervalBetweenRequestsRandom",
                    new XAttribute("From", IntervalBetweenRequestsRandomFrom.ToString()),
                    new XAttribute("To", IntervalBetweenRequestsRandomTo.ToString()),
                    new XAttribute("IntervalBetweenRequestsIfSame", IntervalBetweenRequestsIfSame.ToString())));
            // Only values that differ from a fresh HttpSettings are written. A missing element on
            // reading means the receiving object keeps whatever it already holds.
            if (Cache != dc.Cache) xConfig.Add(new XElement("Cache", Cache ? "true" : "false"));
            if (Timeout != dc.Timeout) xConfig.Add(new XElement("Timeout", Timeout.ToString()));
            if (Readable != dc.Readable) xConfig.Add(new XElement("Readable", Readable ? "true" : "false"));
            if (FailOnHttpError != dc.FailOnHttpError) xConfig.Add(new XElement("FailOnHttpError", FailOnHttpError ? "true" : "false"));
            if (CollectCookies != dc.CollectCookies) xConfig.Add(new XElement("CollectCookies", CollectCookies ? "true" : "false"));

            if (!string.IsNullOrEmpty(AuthenticateUser) && AuthenticateUser != dc.AuthenticateUser)
            {
                xConfig.Add(new XElement("AuthenticateUser", AuthenticateUser));
            }
            if (!string.IsNullOrEmpty(AuthenticatePassword) && AuthenticatePassword != dc.AuthenticatePassword)
            {
                xConfig.Add(new XElement("AuthenticatePassword", AuthenticatePassword));
            }

            if (!string.IsNullOrEmpty(RequestMethod) && RequestMethod != dc.RequestMethod) xConfig.Add(new XElement("RequestMethod", RequestMethod));
            // RequestBody and RequestContentType have no default to compare against, so any
            // non-empty value is written.
            if (!string.IsNullOrEmpty(RequestBody)) xConfig.Add(new XElement("RequestBody", RequestBody));
            if (!string.IsNullOrEmpty(RequestContentType)) xConfig.Add(new XElement("RequestContentType", RequestContentType));
            if (!string.IsNullOrEmpty(RequestEncoding) && RequestEncoding != dc.RequestEncoding) xConfig.Add(new XElement("RequestEncoding", RequestEncoding));
            if (!string.IsNullOrEmpty(ResponseEncoding) && ResponseEncoding != dc.ResponseEncoding) xConfig.Add(new XElement("ResponseEncoding", ResponseEncoding));

            if (RequestHeaders != null && RequestHeaders.Count > 0)
            {
                xRequestForms = new XElement("RequestHeaders");
                foreach (string key in RequestHeaders)
                {
                    // Each entry element reuses the name RequestHeaders inside the RequestHeaders
                    // container, because Parse looks the children up by that name.
                    var xRequestForm = new XElement("RequestHeaders", new XAttribute("Key", key), RequestHeaders[key]);
                    xRequestForms.Add(xRequestForm);
                }
                xConfig.Add(xRequestForms);
            }
            if (RequestForm != null && RequestForm.Count > 0)
            {
                xRequestForms = new XElement("RequestForm");
                foreach (string key in RequestForm)
                {
                    // Entry elements are named RequestForm inside the RequestForm container,
                    // matching the name Parse reads.
                    var xRequestForm = new XElement("RequestForm", new XAttribute("Key", key), RequestForm[key]);
                    xRequestForms.Add(xRequestForm);
                }
                xConfig.Add(xRequestForms);
            }

            if (Proxies != null && Proxies.Any())
            {
                xProxies = new XElement("Proxies");
                foreach (var ps in Proxies)
                {
                    // Address must not be null, because XAttribute rejects a null value. User and
                    // Password fall back to an empty string.
                    var xProxy = new XElement("Proxy",
                        new XAttribute("Address", ps.Address),
                        new XAttribute("User", ps.User ?? ""),
                        new XAttribute("Password", ps.Password ?? ""));
                    xProxies.Add(xProxy);
                }
                xConfig.Add(xProxies);
            }

            if (OAuth != null)
            {
                XElement xOAuth = new XElement("OAuth",
                    new XElement("ConsumerKey", OAuth.ConsumerKey ?? ""),
                    new XElement("ConsumerSecret", OAuth.ConsumerSecret ?? ""),
                    new XElement("Token", OAuth.Token ?? ""),
                    new XElement("TokenSecret", OAuth.TokenSecret ?? ""));
                xConfig.Add(xOAuth);
            }
        }

        /// <summary>
        /// This merges into this instance. Settings absent from the XML keep their current values.
        /// </summary>
        public void DeserializeFromXml(XElement xSettings)
        {
            HttpSettings.Parse(xSettings, this);
        }

        public void DeserializeFromFormula(string formula)
        {
            // The fourteen types follow the comma-separated slots that SerializeAsFormula writes,
            // in the same order: three flags, the interval, method, content type, form, headers,
            // proxies, user, password, the two encodings and Readable. Adding or moving a slot
            // means changing both places.
            SeoToolsUtils.ExtractSettingsParameterValues(
                formula
                , "HttpSettings:"
                , out bool settingsFound
                , out bool syntaxOk
                , new Type[] { typeof(bool), typeof(bool), typeof(bool), typeof(int), typeof(string), typeof(string), typeof(object[,]), typeof(object[,]), typeof(object[,]), typeof(string), typeof(string), typeof(string), typeof(string), typeof(bool) }
                );
        }

        public class ProxySettings
        {
            public string Address { get;  set; }
            public string User { get;  set; }
            public string Password { get;  set; }
        }

        public class OAuthSettings
        {
            public string ConsumerKey { get;  set; }
            public string ConsumerSecret { get;  set; }
            public string Token { get;  set; }
            public string TokenSecret { get;  set; }
        }

        public enum IntervalBetweenRequestsIfSameOptions
        {
            Host,
            Domain,
            Url
        }

        /// <summary>
        /// Creates HttpSettings from xElement. If xSettings is null or elements inside it are not defined, then default values are used.
        /// </summary>
        public static HttpSettings Parse(XElement? xSettings, HttpSettings defaultSettings, Func<string, string>? templateTransform = null)
        {
            // Parse changes defaultSettings in place and returns that same object. Callers that
            // must keep their base settings pass a copy.
            templateTransform ??= s => s;

            if (xSettings != null)
            {
                if (xSettings.Element("Cache") != null)
                    defaultSettings.Cache = templateTransform(xSettings.Element("Cache")!.Value).ToLower().Equals("true") ? true : false;
                if (xSettings.Element("Timeout") != null)
                    defaultSettings.Timeout = long.Parse(templateTransform(xSettings.Element("Timeout")!.Value));
                if (xSettings.Element("CollectCookies") != null)
                    defaultSettings.CollectCookies = templateTransform(xSettings.Element("CollectCookies")!.Value).ToLower().Equals("true") ? true : false;
                XElement? xIrr = xSettings.Element("IntervalBetweenRequestsRandom");
                if (xIrr != null)
                {
                    int intR = 0;
                    // Plain integer text, for example 500, sets From and To both to 500 and
                    // switches the scope to Url. Anything else, including empty text, goes to the
                    // attribute branch. There a missing attribute keeps the value already held.
                    if (int.TryParse(templateTransform(xIrr.Value), out intR))
                    {
                        defaultSettings.IntervalBetweenRequestsRandomFrom = intR;
                        defaultSettings.IntervalBetweenRequestsRandomTo = intR;
                        defaultSettings.IntervalBetweenRequestsIfSame = IntervalBetweenRequestsIfSameOptions.Url;
                    }
                    else
                    {
                        defaultSettings.IntervalBetweenRequestsRandomFrom = xIrr.AttributeValueOrDefault("From", defaultSettings.IntervalBetweenRequestsRandomFrom, templateTransform);
                        defaultSettings.IntervalBetweenRequestsRandomTo = xIrr.AttributeValueOrDefault("To", defaultSettings.IntervalBetweenRequestsRandomTo, templateTransform);
                        string? s = xIrr.AttributeValueOrDefault<string>("IntervalBetweenRequestsIfSame", null, templateTransform);
                        if (s != null)
                            defaultSettings.IntervalBetweenRequestsIfSame = EnumUtils.Parse<IntervalBetweenRequestsIfSameOptions>(s) ?? defaultSettings.IntervalBetweenRequestsIfSame;
                    }
                }
                if (xSettings.Element("Readable") != null)
                    defaultSettings.Readable = templateTransform(xSettings.Element("Readable")!.Value).ToLower().Equals("true") ? true : false;
                if (xSettings.Element("FailOnHttpError") != null)
                    defaultSettings.FailOnHttpError = templateTransform(xSettings.Element("FailOnHttpError")!.Value).ToLower().Equals("true") ? true : false;

                // The blank check looks at the raw text before the transform, so a transform that
                // yields an empty string still overwrites the value.
                if (xSettings.Element("RequestContentType") != null && !string.IsNullOrEmpty(xSettings.Element("RequestContentType")!.Value.Trim()))
                    defaultSettings.RequestContentType = templateTransform(xSettings.Element("RequestContentType")!.Value).Trim();
                if (xSettings.Element("RequestMethod") != null && !string.IsNullOrEmpty(xSettings.Element("RequestMethod")!.Value.Trim()))
                    defaultSettings.RequestMethod = templateTransform(xSettings.Element("RequestMethod")!.Value).Trim().ToUpper();
                if (xSettings.Element("RequestBody") != null && !string.IsNullOrEmpty(xSettings.Element("RequestBody")!.Value.Trim()))
                    defaultSettings.RequestBody = templateTransform(xSettings.Element("RequestBody")!.Value);
                if (xSettings.Element("RequestEncoding") != null && !string.IsNullOrEmpty(xSettings.Element("RequestEncoding")!.Value.Trim()))
                    defaultSettings.RequestEncoding = templateTransform(xSettings.Element("RequestEncoding")!.Value).Trim();
                if (xSettings.Element("ResponseEncoding") != null && !string.IsNullOrEmpty(xSettings.Element("ResponseEncoding")!.Value.Trim()))
                    defaultSettings.ResponseEncoding = templateTransform(xSettings.Element("ResponseEncoding")!.Value).Trim();

                if (xSettings.Element("AuthenticateUser") != null && !string.IsNullOrEmpty(xSettings.Element("AuthenticateUser")!.Value.Trim()))
                    defaultSettings.AuthenticateUser = templateTransform(xSettings.Element("AuthenticateUser")!.Value).Trim();
                if (xSettings.Element("AuthenticatePassword") != null && !string.IsNullOrEmpty(xSettings.Element("AuthenticatePassword")!.Value.Trim()))
                    defaultSettings.AuthenticatePassword = templateTransform(xSettings.Element("AuthenticatePassword")!.Value).Trim();

                XElement? xRequestHeaders = xSettings.Element("RequestHeaders");
                if (xRequestHeaders != null)
                {
                    // Headers are merged into any existing collection. An incoming key replaces
                    // the value stored under the same key, and entries without a non-blank Key
                    // attribute are skipped.
                    if (defaultSettings.RequestHeaders == null)
                        defaultSettings.RequestHeaders = new NameValueCollection();
                    foreach (XElement x in xRequestHeaders.Elements("RequestHeaders"))
                    {
                        string? key = x.Attribute("Key")?.Value.Trim();
                        if (!string.IsNullOrEmpty(key))
                            defaultSettings.RequestHeaders[key] = templateTransform(x.Value);
                    }
                }
                XElement? xRequestForm = xSettings.Element("RequestForm");
                if (xRequestForm != null)
                {
                    if (defaultSettings.RequestForm == null)
                        defaultSettings.RequestForm = new NameValueCollection();
                    foreach (XElement x in xRequestForm.Elements("RequestForm"))
                    {
                        string? key = x.Attribute("Key")?.Value.Trim();
                        if (!string.IsNullOrEmpty(key))
                            defaultSettings.RequestForm[key] = templateTransform(x.Value);
                    }
                }

                XElement? xProxies = xSettings.Element("Proxies");

                if (xProxies != null)
                {
                    List<XElement> xProxyList = xProxies.Elements("Proxy").ToList();
                    if (xProxyList.Any())
                    {
                        // Proxies are appended to any existing list rather than replacing it. An
                        // entry with a missing or empty Address is skipped.
                        if (defaultSettings.Proxies == null)
                            defaultSettings.Proxies = new List<ProxySettings>();
                        foreach (var xProxy in xProxyList)
                        {
                            if (xProxy.Attribute("Address") != null && !string.IsNullOrEmpty(xProxy.Attribute("Address")!.Value))
                            {
                                ProxySettings proxySettings = new ProxySettings();
                                proxySettings.Address = templateTransform(xProxy.Attribute("Address")!.Value);
                                if (xProxy.Attribute("User") != null)
                                    proxySettings.User = templateTransform(xProxy.Attribute("User")!.Value);
                                if (xProxy.Attribute("Password") != null)
                                    proxySettings.Password = templateTransform(xProxy.Attribute("Password")!.Value);
                                defaultSettings.Proxies.Add(proxySettings);
                            }
                        }
                    }
                }

                var xOAuth = xSettings.Element("OAuth");
                if (xOAuth != null)
                {
                    // The OAuth block is replaced as a whole. Children that are missing get the
                    // null fallback.
                    defaultSettings.OAuth = new OAuthSettings
                    {
                        ConsumerKey = xOAuth.ChildValueOrDefault<string>("ConsumerKey", null, templateTransform),
                        ConsumerSecret = xOAuth.ChildValueOrDefault<string>("ConsumerSecret", null, templateTransform),
                        Token = xOAuth.ChildValueOrDefault<string>("Token", null, templateTransform),
                        TokenSecret = xOAuth.ChildValueOrDefault<string>("TokenSecret", null, templateTransform)
                    };
                }
            }

            return defaultSettings;
        }

        public static HttpSettings Parse(string? settings)
        {
            // Only the XML path works on a clone. Omitted elements keep the global values, not the
            // constructor defaults, and the global object itself stays untouched. XElement.Parse
            // throws XmlException on malformed text.
            if (!string.IsNullOrEmpty(settings)) return HttpSettings.Parse(XElement.Parse(settings), SeoToolsSettings.Instance.GlobalHttpSettings.Clone());
            // With no settings text this returns the shared global instance itself, so a caller
            // that changes it changes the global settings.
            return SeoToolsSettings.Instance.GlobalHttpSettings;
        }
    }
}
