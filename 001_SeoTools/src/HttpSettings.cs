/*
 * Holds one set of options for outgoing web requests and converts it to and from three forms: a
 * copy, a worksheet formula string, and XML. The constructor sets the defaults. Both serializers
 * build a fresh instance to compare against and write only the values that differ. Parse reads XML
 * onto an existing instance rather than a new one, so absent elements leave the target's values in
 * place; this is why Parse(string) starts from a clone of the global settings. An optional
 * template transform is applied to most raw strings read from XML before they are trimmed or
 * converted.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using SeoTools.Utils;

namespace SeoTools
{
    /// <summary>
    /// Plain mutable settings object; the nested ProxySettings and OAuthSettings hold grouped
    /// values, and Clone copies or shares them as described there.
    /// </summary>
    public class HttpSettings : UI.TaskPaneWizard.Parameters.ITaskPaneWizardValueType
    {
        /// <summary>
        /// These are the defaults that SerializeAsFormula and SerializeAsXml compare against
        /// through a fresh instance, so changing a value here changes what they leave out.
        /// </summary>
        public HttpSettings()
        {
            Cache = true;
            ShowStatusbar = true;
            // When both ends are zero the formula writer skips the interval argument entirely,
            // including the IfSame choice.
            IntervalBetweenRequestsRandomFrom = 0;
            IntervalBetweenRequestsRandomTo = 0;
            // Host is the starting scope; reading a bare number as the XML element's text switches
            // it to Url.
            IntervalBetweenRequestsIfSame = IntervalBetweenRequestsIfSameOptions.Host;
            Readable = false;
            FailOnHttpError = false;
            CollectCookies = false;
            RequestMethod = "GET";
            RequestEncoding = "UTF-8";
            ResponseEncoding = "UTF-8";
            // No unit conversion is done here; XML stores and reads this as the plain number.
            Timeout = 120_000;
            // A flags value; Parse ORs further components into it, so the Url bit set here stays
            // set after reading XML.
            CacheKeyComponents = CacheKeyComponent.Url;
        }

        public long Timeout { get; set; }
        public bool Cache { get; set; }
        public CacheKeyComponent CacheKeyComponents { get; set; }
        public bool ShowStatusbar { get; set; }
        public int IntervalBetweenRequestsRandomFrom { get; set; }
        public int IntervalBetweenRequestsRandomTo { get; set; }
        public IntervalBetweenRequestsIfSameOptions IntervalBetweenRequestsIfSame { get; set; }
        public bool Readable { get; set; }
        public bool FailOnHttpError { get; set; }
        public bool CollectCookies { get; set; }


        /// <summary>
        /// Parse stores it trimmed and uppercased; both serializers omit it when it equals GET.
        /// </summary>
        public string RequestMethod { get; set; }
        public string RequestContentType { get; set; }
        public string RequestEncoding { get; set; }
        public string ResponseEncoding { get; set; }

        /// <summary>
        /// Null until a caller or Parse creates it; both serializers skip it when null or empty.
        /// </summary>
        public NameValueCollection RequestHeaders { get; set; }
        public NameValueCollection RequestForm { get; set; }
        public string RequestBody { get; set; }

        public List<ProxySettings> Proxies { get; set; }

        /// <summary>
        /// The default is null, so both serializers write any non-empty value.
        /// </summary>
        public string AuthenticateUser { get; set; }
        public string AuthenticatePassword { get; set; }

        public OAuthSettings OAuth { get; set; }
        /// <summary>
        /// Clone gives the copy its own array, so replacing an element in one does not affect the
        /// other.
        /// </summary>
        public string[] ThrowIfMimeTypeNotSupported { get; set; }

        /// <summary>
        /// Copies scalars directly and rebuilds the headers, form, proxy list and OAuth object, so
        /// that adding or removing entries on the copy leaves this instance unchanged.
        /// </summary>
        public HttpSettings Clone()
        {
            var clone = new HttpSettings
            {
                Cache = Cache,
                CacheKeyComponents = CacheKeyComponents,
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
                ThrowIfMimeTypeNotSupported = (string[])ThrowIfMimeTypeNotSupported?.Clone()
            };

            // Copying through the NameValueCollection indexer stores one string per key. A key
            // holding several values reaches the copy as their comma-joined string, e.g. Accept
            // holding text/html and text/plain becomes "text/html,text/plain".
            if (RequestHeaders != null)
            {
                clone.RequestHeaders = new NameValueCollection();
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
            // Only the list is new. Each ProxySettings is the same object in both lists, so
            // editing a proxy's fields shows in both copies, while adding or removing proxies does
            // not.
            if (Proxies != null)
            {
                clone.Proxies = new List<ProxySettings>();
                foreach (var key in Proxies)
                {
                    clone.Proxies.Add(key);
                }
            }
            // OAuth gets a new object with its four strings copied, so the two instances do not
            // share it.
            if (OAuth != null)
            {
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

        /// <summary>
        /// Builds an HttpSettings(...) worksheet call with positional arguments in a fixed order:
        /// Cache, FailOnHttpError, CollectCookies, interval, method, content type, form, headers,
        /// proxies, user, password, request encoding, response encoding, Readable. A comma follows
        /// every slot but the last whether or not it was filled, so an unset value leaves an empty
        /// argument and later arguments keep their positions.
        /// </summary>
        public string SerializeAsFormula()
        {
            // A fresh instance supplies the constructor defaults; a string equal to its default,
            // such as GET or UTF-8, is left out.
            HttpSettings defaultSettings = new HttpSettings();
            StringBuilder sb = new StringBuilder();
            sb.Append("HttpSettings(");
            // Booleans are written only as TRUE, and false leaves the slot empty; Cache defaults
            // to true, so it usually appears.
            if (Cache)
            {
                sb.Append("TRUE");
            }
            sb.Append(",");
            if (FailOnHttpError)
            {
                sb.Append("TRUE");
            }
            sb.Append(",");
            if (CollectCookies)
            {
                sb.Append("TRUE");
            }
            sb.Append(",");
            // From 2, To 5 and IfSame Host give "2|5|Host" as one quoted argument.
            if ((IntervalBetweenRequestsRandomFrom != 0) || (IntervalBetweenRequestsRandomTo != 0))
            {
                sb.Append("\"").Append($"{IntervalBetweenRequestsRandomFrom}|{IntervalBetweenRequestsRandomTo}|{IntervalBetweenRequestsIfSame}").Append("\"");
            }
            sb.Append(",");
            if (!String.IsNullOrEmpty(RequestMethod) && RequestMethod != defaultSettings.RequestMethod)
            {
                sb.Append("\"").Append(ExcelUtils.EscapeString(RequestMethod)).Append("\"");
            }
            sb.Append(",");
            if (!String.IsNullOrEmpty(RequestContentType) && RequestContentType != defaultSettings.RequestContentType)
            {
                sb.Append("\"").Append(ExcelUtils.EscapeString(RequestContentType)).Append("\"");
            }
            sb.Append(",");
            // Form fields go out as a two-column array constant, with a comma between name and
            // value and a semicolon between rows.
            if (RequestForm != null && RequestForm.Count > 0)
            {
                sb.Append("{");
                foreach (string key in RequestForm)
                {
                    sb.Append("\"").Append(ExcelUtils.EscapeString(key)).Append("\",");
                    sb.Append("\"").Append(ExcelUtils.EscapeString(RequestForm[key])).Append("\";");
                }
                // Drops the semicolon after the last row, e.g. a=1 and b=2 give {"a","1";"b","2"}.
                sb.Remove(sb.Length - 1, 1);
                sb.Append("}");
            }
            sb.Append(",");
            if (RequestHeaders != null && RequestHeaders.Count > 0)
            {
                sb.Append("{");
                foreach (string key in RequestHeaders)
                {
                    sb.Append("\"").Append(ExcelUtils.EscapeString(key)).Append("\",");
                    sb.Append("\"").Append(ExcelUtils.EscapeString(RequestHeaders[key])).Append("\";");
                }
                sb.Remove(sb.Length - 1, 1);
                sb.Append("}");
            }
            sb.Append(",");
            // Proxies form a three-column array with address, user and password on each row,
            // separated the same way as the form.
            if (Proxies != null && Proxies.Count > 0)
            {
                sb.Append("{");
                foreach (ProxySettings proxy in Proxies)
                {
                    sb.Append("\"").Append(ExcelUtils.EscapeString(proxy.Address)).Append("\",");
                    sb.Append("\"").Append(ExcelUtils.EscapeString(proxy.User)).Append("\",");
                    sb.Append("\"").Append(ExcelUtils.EscapeString(proxy.Password)).Append("\";");
                }
                sb.Remove(sb.Length - 1, 1);
                sb.Append("}");
            }
            sb.Append(",");
            if (!String.IsNullOrEmpty(AuthenticateUser) && AuthenticateUser != defaultSettings.AuthenticateUser)
            {
                sb.Append("\"").Append(ExcelUtils.EscapeString(AuthenticateUser)).Append("\"");
            }
            sb.Append(",");
            if (!String.IsNullOrEmpty(AuthenticatePassword) && AuthenticatePassword != defaultSettings.AuthenticatePassword)
            {
                sb.Append("\"").Append(ExcelUtils.EscapeString(AuthenticatePassword)).Append("\"");
            }
            sb.Append(",");
            if (!String.IsNullOrEmpty(RequestEncoding) && RequestEncoding != defaultSettings.RequestEncoding)
            {
                sb.Append("\"").Append(ExcelUtils.EscapeString(RequestEncoding)).Append("\"");
            }
            sb.Append(",");
            if (!String.IsNullOrEmpty(ResponseEncoding) && ResponseEncoding != defaultSettings.ResponseEncoding)
            {
                sb.Append("\"").Append(ExcelUtils.EscapeString(ResponseEncoding)).Append("\"");
            }
            sb.Append(",");
            if (Readable)
            {
                sb.Append("TRUE");
            }
            sb.EatLeft(',');
            sb.Append(")");
            return sb.ToString();
        }

        /// <summary>
        /// Appends one child element to xConfig for each value that differs from a fresh instance.
        /// Nothing already in xConfig is removed, so calling it twice on the same element adds the
        /// elements twice.
        /// </summary>
        public void SerializeAsXml(XElement xConfig)
        {
            HttpSettings defaultSettings = new HttpSettings();
            // The three interval values are written together as attributes of one element when any
            // of them differs, e.g. From 0, To 0, IfSame Url still writes RandomFrom=0, RandomTo=0
            // and IfSame=Url.
            if ((IntervalBetweenRequestsRandomFrom != defaultSettings.IntervalBetweenRequestsRandomFrom) || (IntervalBetweenRequestsRandomTo != defaultSettings.IntervalBetweenRequestsRandomTo) || (IntervalBetweenRequestsIfSame != defaultSettings.IntervalBetweenRequestsIfSame))
            {
                xConfig.Add(new XElement("IntervalBetweenRequests"
                    , new XAttribute("RandomFrom", IntervalBetweenRequestsRandomFrom.ToString())
                    , new XAttribute("RandomTo", IntervalBetweenRequestsRandomTo.ToString())
                    , new XAttribute("IfSame", IntervalBetweenRequestsIfSame.ToString())
                ));
            }
            // Booleans are written as lowercase true or false, which Parse compares without regard
            // to case.
            if (Cache != defaultSettings.Cache)
            {
                xConfig.Add(new XElement("Cache", Cache ? "true" : "false"));
            }
            if (CacheKeyComponents != defaultSettings.CacheKeyComponents)
            {
                xConfig.Add(new XElement("CacheKeyComponents", CacheKeyComponents.ToString().Replace(" ", "")));
            }
            if (ShowStatusbar != defaultSettings.ShowStatusbar)
            {
                xConfig.Add(new XElement("ShowStatusbar", ShowStatusbar ? "true" : "false"));
            }
            // Written as decimal text, which Parse reads back with long.Parse.
            if (Timeout != defaultSettings.Timeout)
            {
                xConfig.Add(new XElement("Timeout", Timeout.ToString()));
            }
            if (Readable != defaultSettings.Readable)
            {
                xConfig.Add(new XElement("Readable", Readable ? "true" : "false"));
            }
            if (FailOnHttpError != defaultSettings.FailOnHttpError)
            {
                xConfig.Add(new XElement("FailOnHttpError", FailOnHttpError ? "true" : "false"));
            }
            if (CollectCookies != defaultSettings.CollectCookies)
            {
                xConfig.Add(new XElement("CollectCookies", CollectCookies ? "true" : "false"));
            }
            if (!String.IsNullOrEmpty(AuthenticateUser) && AuthenticateUser != defaultSettings.AuthenticateUser)
            {
                xConfig.Add(new XElement("AuthenticateUser", AuthenticateUser));
            }
            if (!String.IsNullOrEmpty(AuthenticatePassword) && AuthenticatePassword != defaultSettings.AuthenticatePassword)
            {
                xConfig.Add(new XElement("AuthenticatePassword", AuthenticatePassword));
            }
            if (!String.IsNullOrEmpty(RequestMethod) && RequestMethod != defaultSettings.RequestMethod)
            {
                xConfig.Add(new XElement("RequestMethod", RequestMethod));
            }
            // RequestBody has no default, so any non-empty body is written, with its whitespace
            // kept.
            if (!String.IsNullOrEmpty(RequestBody) && RequestBody != defaultSettings.RequestBody)
            {
                xConfig.Add(new XElement("RequestBody", RequestBody));
            }
            if (!String.IsNullOrEmpty(RequestContentType) && RequestContentType != defaultSettings.RequestContentType)
            {
                xConfig.Add(new XElement("RequestContentType", RequestContentType));
            }
            if (!String.IsNullOrEmpty(RequestEncoding) && RequestEncoding != defaultSettings.RequestEncoding)
            {
                xConfig.Add(new XElement("RequestEncoding", RequestEncoding));
            }
            if (!String.IsNullOrEmpty(ResponseEncoding) && ResponseEncoding != defaultSettings.ResponseEncoding)
            {
                xConfig.Add(new XElement("ResponseEncoding", ResponseEncoding));
            }
            // Each header becomes a Header element with the name in an attribute and the value as
            // text; a key with several values is written as their comma-joined string.
            if (RequestHeaders != null && RequestHeaders.Count > 0)
            {
                var headersElem = new XElement("RequestHeaders");
                foreach (string header in RequestHeaders)
                {
                    var headerElem = new XElement("Header", new XAttribute("Name", header), RequestHeaders[header]);
                    headersElem.Add(headerElem);
                }
                xConfig.Add(headersElem);
            }
            if (RequestForm != null && RequestForm.Count > 0)
            {
                var paramsElem = new XElement("RequestForm");
                foreach (string key in RequestForm)
                {
                    var paramElem = new XElement("Param", new XAttribute("Name", key), RequestForm[key]);
                    paramsElem.Add(paramElem);
                }
                xConfig.Add(paramsElem);
            }
            if (Proxies != null && Proxies.Any())
            {
                var proxiesElem = new XElement("Proxies");
                foreach (var proxy in Proxies)
                {
                    // XAttribute rejects a null value, so Address must be set. Missing User and
                    // Password are written as empty strings, which Parse reads back as empty
                    // strings rather than null.
                    var proxyElem = new XElement("Proxy", new XAttribute("Address", proxy.Address)
                                                            , new XAttribute("User", proxy.User ?? "")
                                                            , new XAttribute("Password", proxy.Password ?? ""));
                    proxiesElem.Add(proxyElem);
                }
                xConfig.Add(proxiesElem);
            }
            // Written whenever the object exists, with each null part as an empty element.
            if (OAuth != null)
            {
                var oauthElem = new XElement("OAuth"
                    , new XElement("ConsumerKey", OAuth.ConsumerKey ?? "")
                    , new XElement("ConsumerSecret", OAuth.ConsumerSecret ?? "")
                    , new XElement("Token", OAuth.Token ?? "")
                    , new XElement("TokenSecret", OAuth.TokenSecret ?? "")
                );
                xConfig.Add(oauthElem);
            }
        }

        /// <summary>
        /// Overlays the XML onto this instance with no template transform; values the XML does not
        /// mention keep their current settings.
        /// </summary>
        public void DeserializeFromXml(XElement xSettings)
        {
            Parse(xSettings, this);
        }

        public void DeserializeFromFormula(string formula)
        {
            SeoToolsUtils.ParseFormulaWithDump(
                formula,
                "HttpSettings",
                out bool Cache,
                out bool CollectCookies,
                out bool ShowStatusbar,
                out int IntervalBetweenRequests,
                out string RequestMethod,
                out string RequestContentType,
                out object[,] rh,
                out object[,] rf,
                out object[,] prx,
                out string AuthenticateUser,
                out string AuthenticatePassword,
                out string RequestEncoding,
                out string ResponseEncoding,
                out bool Readable
            );
        }

        /// <summary>
        /// One proxy entry; Parse skips entries without an Address, and SerializeAsXml needs one.
        /// </summary>
        public class ProxySettings
        {
            public string Address { get; set; }
            public string User { get; set; }
            public string Password { get; set; }
        }

        public class OAuthSettings
        {
            public string ConsumerKey { get; set; }
            public string ConsumerSecret { get; set; }
            public string Token { get; set; }
            public string TokenSecret { get; set; }
        }

        /// <summary>
        /// Written to XML and the formula by name, e.g. Host, and parsed back by name.
        /// </summary>
        public enum IntervalBetweenRequestsIfSameOptions { Host, Domain, Url };
        /// <summary>
        /// Url=1 and RequestBody=2 combine to 3 when both are listed.
        /// </summary>
        [Flags]
        public enum CacheKeyComponent { Url=1, RequestBody=2 };

        /// <summary>
        /// Writes the XML values into defaultSettings and returns that same object, so the argument
        /// is the target and is changed, not kept as an untouched template. A null xSettings
        /// returns it unchanged. When templateTransform is omitted it returns its input.
        /// </summary>
        public static HttpSettings Parse(XElement xSettings, HttpSettings defaultSettings, Func<string, string> templateTransform = null)
        {
            templateTransform = templateTransform ?? (s => s);
            if (xSettings != null)
            {
                var intervalBetweenRequestsElement = xSettings.Element("IntervalBetweenRequests");
                if (intervalBetweenRequestsElement != null)
                {
                    int x;
                    // A bare number as the element's text sets both ends to it and the scope to
                    // Url, e.g. <IntervalBetweenRequests>3</IntervalBetweenRequests> gives 3, 3,
                    // Url; the attributes read next can override any of these.
                    if (int.TryParse(templateTransform(intervalBetweenRequestsElement.Value), out x))
                    {
                        defaultSettings.IntervalBetweenRequestsRandomFrom = x;
                        defaultSettings.IntervalBetweenRequestsRandomTo = x;
                        defaultSettings.IntervalBetweenRequestsIfSame = IntervalBetweenRequestsIfSameOptions.Url;
                    }

                    // The current value is passed as the fallback for a missing attribute, so the
                    // bare-number result or the earlier settings survive when the attribute is
                    // absent.
                    defaultSettings.IntervalBetweenRequestsRandomFrom = intervalBetweenRequestsElement.AttributeValueOrDefault("RandomFrom", defaultSettings.IntervalBetweenRequestsRandomFrom, templateTransform);
                    defaultSettings.IntervalBetweenRequestsRandomTo = intervalBetweenRequestsElement.AttributeValueOrDefault("RandomTo", defaultSettings.IntervalBetweenRequestsRandomTo, templateTransform);
                    var v = intervalBetweenRequestsElement.AttributeValueOrDefault<string>("IfSame", null, templateTransform);
                    if (v != null)
                    {
                        // When EnumUtils yields null for the text, the current scope is kept.
                        defaultSettings.IntervalBetweenRequestsIfSame = SeoTools.Utils.EnumUtils.Parse<IntervalBetweenRequestsIfSameOptions>(v) ?? defaultSettings.IntervalBetweenRequestsIfSame;
                    }
                    
                }
                if (xSettings.Element("Cache") != null)
                {
                    // After the transform, anything other than "true" in any letter case counts as
                    // false.
                    defaultSettings.Cache = templateTransform(xSettings.Element("Cache").Value).ToLower().Equals("true");
                }
                // CacheKeyComponents is read only when caching ends up on.
                if (defaultSettings.Cache)
                {
                    var components = xSettings.Element("CacheKeyComponents")?.Value;
                    if (!String.IsNullOrEmpty(components))
                    {
                        // Names split on comma or semicolon are ORed into the existing flags,
                        // e.g. "Url;RequestBody" gives 3. Existing bits are never cleared, and
                        // Enum.Parse throws ArgumentException on an unknown or empty name.
                        components
                            .Split(',', ';')
                            .ToList()
                            .ForEach(s => defaultSettings.CacheKeyComponents |= (CacheKeyComponent) Enum.Parse(typeof(CacheKeyComponent), s));
                    }
                }
                if (xSettings.Element("ShowStatusbar") != null)
                {
                    defaultSettings.ShowStatusbar = templateTransform(xSettings.Element("ShowStatusbar").Value).ToLower().Equals("true");
                }
                if (xSettings.Element("Timeout") != null)
                {
                    // long.Parse throws FormatException on non-numeric text; this ends the whole
                    // parse with the fields before it already applied to the target.
                    defaultSettings.Timeout = long.Parse(templateTransform(xSettings.Element("Timeout").Value));
                }
                if (xSettings.Element("Readable") != null)
                {
                    defaultSettings.Readable = templateTransform(xSettings.Element("Readable").Value).ToLower().Equals("true");
                }
                if (xSettings.Element("FailOnHttpError") != null)
                {
                    defaultSettings.FailOnHttpError = templateTransform(xSettings.Element("FailOnHttpError").Value).ToLower().Equals("true");
                }
                if (xSettings.Element("CollectCookies") != null)
                {
                    defaultSettings.CollectCookies = templateTransform(xSettings.Element("CollectCookies").Value).ToLower().Equals("true");
                }

                // The blank check uses the raw text and the transform runs after it, so a template
                // that expands to whitespace still sets an empty string after Trim.
                if (xSettings.Element("AuthenticateUser") != null && !String.IsNullOrEmpty(xSettings.Element("AuthenticateUser").Value.Trim()))
                {
                    defaultSettings.AuthenticateUser = templateTransform(xSettings.Element("AuthenticateUser").Value).Trim();
                }
                if (xSettings.Element("AuthenticatePassword") != null && !String.IsNullOrEmpty(xSettings.Element("AuthenticatePassword").Value.Trim()))
                {
                    defaultSettings.AuthenticatePassword = templateTransform(xSettings.Element("AuthenticatePassword").Value).Trim();
                }

                if (xSettings.Element("RequestMethod") != null && !String.IsNullOrEmpty(xSettings.Element("RequestMethod").Value.Trim()))
                {
                    // Trimmed and uppercased, so " post" becomes POST.
                    defaultSettings.RequestMethod = templateTransform(xSettings.Element("RequestMethod").Value).Trim().ToUpper();
                }
                if (xSettings.Element("RequestBody") != null && !String.IsNullOrEmpty(xSettings.Element("RequestBody").Value.Trim()))
                {
                    // The body keeps its whitespace; trimming is used only for the blank check.
                    defaultSettings.RequestBody = templateTransform(xSettings.Element("RequestBody").Value);
                }
                if (xSettings.Element("RequestContentType") != null && !String.IsNullOrEmpty(xSettings.Element("RequestContentType").Value.Trim()))
                {
                    defaultSettings.RequestContentType = templateTransform(xSettings.Element("RequestContentType").Value).Trim();
                }

                if (xSettings.Element("RequestEncoding") != null && !String.IsNullOrEmpty(xSettings.Element("RequestEncoding").Value.Trim()))
                {
                    defaultSettings.RequestEncoding = templateTransform(xSettings.Element("RequestEncoding").Value).Trim();
                }
                if (xSettings.Element("ResponseEncoding") != null && !String.IsNullOrEmpty(xSettings.Element("ResponseEncoding").Value.Trim()))
                {
                    defaultSettings.ResponseEncoding = templateTransform(xSettings.Element("ResponseEncoding").Value).Trim();
                }

                // Headers are merged into any existing collection, and a name already present has
                // its value replaced.
                var xRequestHeaders = xSettings.Element("RequestHeaders");
                if (xRequestHeaders != null)
                {
                    if (defaultSettings.RequestHeaders == null)
                    {
                        defaultSettings.RequestHeaders = new NameValueCollection();
                    }
                    foreach (var xHeader in xRequestHeaders.Elements("Header"))
                    {
                        var name = (string)xHeader.Attribute("Name");
                        // Header names are trimmed but not passed through the transform; names
                        // that are empty after trimming are skipped.
                        name = name.Trim();
                        if (!String.IsNullOrEmpty(name))
                        {
                            defaultSettings.RequestHeaders[name] = templateTransform(xHeader.Value);
                        }
                    }
                }
                var xRequestForm = xSettings.Element("RequestForm");
                if (xRequestForm != null)
                {
                    if (defaultSettings.RequestForm == null)
                    {
                        defaultSettings.RequestForm = new NameValueCollection();
                    }
                    foreach (var xParam in xRequestForm.Elements("Param"))
                    {
                        // Unlike header names, form names are trimmed and then transformed; values
                        // are transformed without trimming.
                        var name = templateTransform(((string)xParam.Attribute("Name")).Trim());
                        if (!String.IsNullOrEmpty(name))
                        {
                            defaultSettings.RequestForm[name] = templateTransform(xParam.Value);
                        }
                    }
                }

                // Proxies are appended to the target's list rather than replacing it, so a target
                // that already has proxies ends up with both sets.
                var xProxies = xSettings.Element("Proxies");
                if (xProxies != null)
                {
                    var xProxyList = xProxies.Elements("Proxy").ToList();
                    if (xProxyList.Any())
                    {
                        if (defaultSettings.Proxies == null)
                        {
                            defaultSettings.Proxies = new List<ProxySettings>();
                        }
                        
                        foreach (var xProxy in xProxyList)
                        {
                            // Entries without a non-empty Address are skipped; the check uses the
                            // raw attribute, before the transform.
                            if (xProxy.Attribute("Address") != null && !String.IsNullOrEmpty(xProxy.Attribute("Address").Value))
                            { 
                                var proxy = new HttpSettings.ProxySettings()
                                {
                                    Address = templateTransform(xProxy.Attribute("Address").Value)
                                };
                                if (xProxy.Attribute("User") != null)
                                {
                                    proxy.User = templateTransform(xProxy.Attribute("User").Value);
                                }
                                if (xProxy.Attribute("Password") != null)
                                {
                                    proxy.Password = templateTransform(xProxy.Attribute("Password").Value);
                                }
                                defaultSettings.Proxies.Add(proxy);
                            }
                        }
                    }
                }

                // Replaces any existing OAuth object; null is passed as the fallback for each
                // missing child.
                var xOAuth = xSettings.Element("OAuth");
                if (xOAuth != null)
                {
                    defaultSettings.OAuth = new OAuthSettings()
                    {
                        ConsumerKey = xOAuth.ChildValueOrDefault<string>("ConsumerKey", null, templateTransform),
                        ConsumerSecret = xOAuth.ChildValueOrDefault<string>("ConsumerSecret", null, templateTransform),
                        Token = xOAuth.ChildValueOrDefault<string>("Token", null, templateTransform),
                        TokenSecret = xOAuth.ChildValueOrDefault<string>("TokenSecret", null, templateTransform)
                    };
                }
            }

            // The same object that was passed in, now updated.
            return defaultSettings;
        }

        /// <summary>
        /// Null or empty text returns the global settings object itself, so changing the result
        /// changes the global settings. Otherwise the XML is overlaid on a clone of the global
        /// settings, leaving them unchanged; XElement.Parse throws XmlException on malformed text.
        /// </summary>
        public static HttpSettings Parse(string settings)
        {
            if (!String.IsNullOrEmpty(settings))
            {
                return Parse(XElement.Parse(settings), SeoToolsSettings.Instance.GlobalHttpSettings.Clone());
            }
            return SeoToolsSettings.Instance.GlobalHttpSettings;
        }
    }
}
