using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.XPath;
using SeoTools.Store;
using SeoTools.UI.WPF.Controllers;
using SeoTools.Utils;
using SeoToolsUI.ViewModels;
using Extensions = System.Xml.XPath.Extensions;

namespace SeoTools
{
    public sealed class SeoToolsSettings
    {
        public const string ConfigElementName = "Configuration";
        public const string ConfigNameAttrName = "Name";

        private static string ConfigFileName { get { return "Configuration.xml"; } }

        public static FileInfo ConfigFilePath
        {
            get
            {
                // The file name is appended with no separator. The result is correct only if the
                // directory's FullName already ends with one.
                return new FileInfo(SeoToolsUtils.GetCommonApplicationDataPath().FullName + ConfigFileName);
            }
        }

        readonly static object lock_object = new object();
        /// <summary>
        /// Optional extra entropy for every ProtectedData call in this class. The same value must
        /// be in place when data is protected and unprotected, or the getters below fall into their
        /// catch blocks and return null.
        /// </summary>
        internal static byte[] ProtectionEntropy;

        XDocument _config;

        public static object ExternalGet(string expr)
        {
            // The expression must select nodes. XPathEvaluate returns a double or bool for numeric
            // and boolean expressions, and those fail this cast.
            var nodes = (IEnumerable)Instance.GetRoot().XPathEvaluate(expr);
            // When the expression contains the literal "@??" every selected node must be an
            // attribute. For any other expression, selected attributes and elements are both
            // read by value.
            if (expr.Contains("@??"))
            {
                return ArrayUtils.Transpose(nodes.Cast<XAttribute>().Select(x => x.Value).ToArray());
            }
            return ArrayUtils.Transpose(nodes.Cast<XObject>().Select(x => x is XAttribute ? ((XAttribute)x).Value : ((XElement)x).Value).ToArray());
        }

        private static object ProcessSetterValue<T>(T[,] value)
        {
            // A null or zero-length array becomes an empty string, so callers never get back an
            // empty 2-D array.
            if (value == null || (value.Length <= 0))
            {
                return string.Empty;
            }
            return value;
        }

        public static void ExternalSet(string expr, string value)
        {
            var nodes = (IEnumerable)Instance.GetRoot().XPathEvaluate(expr);
            // Any expression containing "/@" is treated as an attribute selection. Only the first
            // match is updated, and nothing is created when nothing matches.
            if (expr.Contains("/@"))
            {
                var attribute = nodes.Cast<XAttribute>().FirstOrDefault();
                if (attribute != null)
                    attribute.SetValue(value);
            }
            else
            {
                var element = nodes.Cast<XElement>().FirstOrDefault();
                if (element != null)
                    element.SetValue(value);
            }

            // Save must come before Init, because Init reloads the document from disk. If Save
            // fails it only shows a dialog, and the reload then discards the in-memory edit.
            Instance.Save();
            // Reloading also clears the Tld and connector URL caches, so readers see the new
            // value.
            Instance.Init();
        }

        /// <summary>
        /// Construction runs Init, which can show a message box and rewrite the file when loading
        /// fails.
        /// </summary>
        private SeoToolsSettings()
        {
            Init();
        }

        public static SeoToolsSettings Instance
        {
            get
            {
                return Nested.Instance3;
            }
        }

        /// <summary>
        /// This method is used to reset &amp; initialize default values in XML
        /// </summary>
        /// <param name="reset">Whether to reset the file to the defaults or not</param>
        public void Init(bool reset = false)
        {
            // Only these three caches are tied to the loaded document. _cachedSqlConnectionString
            // and _globalHttpSettings are not cleared here, so they keep values read before a
            // reload.
            _cachedTlds = null;
            _cachedDefaultTld = null;
            _cachedConnectorApiUrl = null;

            try
            {
                // Reset replaces the document with the built-in defaults and writes them over the
                // file before any load is tried.
                if (reset)
                {
                    // Use static configuration snapshot
                    _config = XDocument.Parse(Defaults.XML);
                    Save();
                    return;
                }

                // If the file is missing, SetDefaultSettings moves the local or install copy into
                // place. When neither exists it throws, and the catch below resets to defaults.
                if (!ConfigFilePath.Exists)
                {
                    SetDefaultSettings();
                }

                if (ConfigFilePath.Exists)
                {
                    // load configuration from XML
                    _config = LoadConfigFromFile(ConfigFilePath);
                }
                else
                {
                    throw new FileNotFoundException("Configuration file not found: " + ConfigFilePath.FullName);
                }
            }
            catch (Exception)
            {
                // Any failure in loading ends up here: bad XML, a missing Configuration root, a
                // failed move, or no source file. The user is told, and the file is then
                // overwritten with the built-in defaults.
                MessageBox.Show(string.Format("Error accessing configuration file.{0}Attempting to restore defaults.", Environment.NewLine), @"Error", MessageBoxButtons.OK);
                Init(true);
            }
        }

        private void SetDefaultSettings()
        {
            FileInfo configFile = SeoToolsUtils.GetLocalFileInfo(ConfigFileName);

            // Try copying the config file from the install folder.
            FileInfo installConfigFile = new FileInfo(SeoToolsFunctions.Path.FullName
                + Path.DirectorySeparatorChar
                + ConfigFileName);

            // When both paths point to the same file there is only one candidate, so the date
            // comparison below is skipped.
            if (configFile.FullName == installConfigFile.FullName)
            {
                installConfigFile = null;
            }

            bool fileExists = configFile.Exists;
            bool installFileExists = installConfigFile != null && installConfigFile.Exists;

            if (fileExists || installFileExists)
            {
                FileInfo sourceFile;
                if (fileExists && installFileExists)
                {
                    // Compare file dates and use the newer file.
                    sourceFile = configFile.LastWriteTimeUtc >= installConfigFile.LastWriteTimeUtc ? configFile : installConfigFile;
                }
                else
                {
                    sourceFile = fileExists ? configFile : installConfigFile;
                }

                // MoveTo removes the source file rather than copying it. This only runs when the
                // target is missing, so the move cannot collide with an existing file. If the
                // target directory does not exist, the exception goes to Init's catch and defaults
                // are restored.
                sourceFile.MoveTo(ConfigFilePath.FullName);
                return;
            }

            throw new FileNotFoundException("Unable to set defaults.");
        }

        /// <summary>
        /// Saves the config file
        /// </summary>
        public void Save()
        {
            // Errors are shown to the user and swallowed, so callers cannot tell whether the write
            // happened.
            try
            {
                // Lock the configs - This is simple thread locking, there may be other, more optimal
                // ways to do this. However we are not expecting major contention as this is a low use 
                // application.
                lock (lock_object)
                {
                    // Make sure the dirs exists
                    if (ConfigFilePath.Directory != null)
                    {
                        ConfigFilePath.Directory.Create();
                    }

                    _config.Save(ConfigFilePath.FullName);
                }
            } catch (Exception ex)
            {
                SeoToolsUtils.ShowErrorDialog(ConfigFileName, "An error occurred loading configs: " + ConfigFilePath.FullName + ": " + ex.Message, null, null, true);
            }
        }

        /// <summary>
        /// Returns the root xml config element
        /// </summary>
        /// <returns></returns>
        public XElement GetRoot()
        {
            // Returns null when the root is absent. LoadConfigFromFile checks for the root, but
            // the reset path parses Defaults.XML without that check.
            return _config.Element("Configuration");
        }

        /// <summary>
        /// Gets the # of concurrent requests.
        /// </summary>
        /// <value>
        /// The concurrent requests.
        /// </value>
        public int ConcurrentRequests
        {
            get
            {
                var root = _config.Element("Configuration");
                var concurrent = root != null ? root.Element("Concurrent") : null;
                var value = concurrent != null ? concurrent.Value : null;
                // Default = 4
                return int.Parse(value ?? "4");
            }
        }

        /// <summary>
        /// Gets the concurrent requests allowed per server (host).
        /// </summary>
        /// <value>
        /// The concurrent host requests.
        /// </value>
        public int ConcurrentHostRequests
        {
            get
            {
                var root = _config.Element("Configuration");
                var concurrent = root != null ? root.Element("ConcurrentPerHost") : null;
                var value = concurrent != null ? concurrent.Value : null;
                // Default = 2
                return int.Parse(value ?? "2");
            }
        }

        public bool CheckLatestVersionOnStartup
        {
            get
            {
                var root = _config.Element("Configuration");
                var check = root != null ? root.Attribute("CheckLatestVersionOnStartup") : null;
                if (check != null)
                {
                    // Only the exact lowercase text "true" counts. "True" or "1" read as false.
                    switch (check.Value)
                    {
                        case "true":
                            return true;
                        default:
                            return false;
                    }
                }
                return false;
            }
        }

        public bool ShowStartWindowIfPro
        {
            get
            {
                var root = _config.Element("Configuration");
                var show = root != null ? root.Attribute("ShowStartWindowIfPro") : null;
                if (show != null)
                {
                    switch (show.Value)
                    {
                        case "true":
                            return true;
                        default:
                            return false;
                    }
                }
                // Unlike the other flags, a missing attribute means true, while any value other
                // than "true" means false.
                return true;
            }
            set
            {
                XAttribute attribute;
                var root = _config.Element("Configuration");
                if (root == null)
                    throw new Exception("Unable to read configuration!");

                attribute = root.Attribute("ShowStartWindowIfPro");
                if (attribute == null)
                {
                    attribute = new XAttribute("ShowStartWindowIfPro", value ? "true" : "false");
                    root.Add(attribute);
                }
                else
                {
                    attribute.SetValue(value ? "true" : "false");
                }
                Save();
            }
        }

        public bool DebugMode
        {
            get
            {
                var root = _config.Element("Configuration");
                var debug = root != null ? root.Attribute("DebugMode") : null;
                if (debug != null)
                {
                    switch (debug.Value)
                    {
                        case "true":
                            return true;
                        default:
                            return false;
                    }
                }
                return false;
            }
        }

        public string PromptLatestVersionWhenGreaterThan
        {
            get
            {
                var root = _config.Element("Configuration");
                var value = root != null ? root.Attribute("PromptLatestVersionWhenGreaterThan") : null;

                return value != null ? value.Value : null;
            }
            set
            {
                XAttribute attribute;
                var root = _config.Element("Configuration");
                if (root == null)
                    throw new Exception("Unable to read configuration!");

                attribute = root.Attribute("PromptLatestVersionWhenGreaterThan");
                if (attribute == null)
                {
                    // A null value makes both the XAttribute constructor and SetValue throw
                    // ArgumentNullException, so this setter cannot remove the attribute.
                    attribute = new XAttribute("PromptLatestVersionWhenGreaterThan", value);
                    root.Add(attribute);
                }
                else
                {
                    attribute.SetValue(value);
                }
                Save();
            }
        }

        public string ShowWelcomeDialogWhenGreaterThan
        {
            get
            {
                var root = _config.Element("Configuration");
                var value = root != null ? root.Attribute("ShowWelcomeDialogWhenGreaterThan") : null;

                return value != null ? value.Value : null;
            }
            set
            {
                XAttribute attribute;
                var root = _config.Element("Configuration");
                if (root == null)
                    throw new Exception("Unable to read configuration!");

                attribute = root.Attribute("ShowWelcomeDialogWhenGreaterThan");
                if (attribute == null)
                {
                    attribute = new XAttribute("ShowWelcomeDialogWhenGreaterThan", value);
                    root.Add(attribute);
                }
                else
                {
                    attribute.SetValue(value);
                }
                Save();
            }
        }

        /// <summary>
        /// Gets whether internet data caches should use a finger-print
        /// to invalidate and auto-refresh existing cached results for this machine.
        /// </summary>
        public bool CacheFingerPrint
        {
            get
            {
                // True is passed as the fallback, so fingerprinting stays on unless the attribute
                // says otherwise.
                return GetRoot().AttributeValueOrDefault<bool>("CacheFingerPrint", true);
            }
        }

        public bool HideConnectorVersionWarnings
        {
            get
            {
                var root = _config.Element("Configuration");
                var value = (root != null) ? root.Attribute("HideConnectorVersionWarnings") : null;

                // bool.Parse ignores case and surrounding whitespace, unlike the switch-based
                // flags above. Any text other than true or false throws FormatException.
                return bool.Parse((value != null) ? value.Value : "false");
            }
        }

        public string CachedFingerPrint
        {
            get
            {
                try
                {
                    var element = GetRoot().Element("CachedFingerPrint");
                    while (element != null)
                    {
                        var value = element.Value;
                        if (string.IsNullOrEmpty(value))
                        {
                            break;
                        }
                        // The loop body runs at most once and acts as an if: empty text means
                        // nothing is stored. Decoding or unprotect errors are swallowed, and null
                        // is returned.
                        return Encoding.Unicode.GetString(ProtectedData.Unprotect(Convert.FromBase64String(element.Value), ProtectionEntropy, DataProtectionScope.CurrentUser));
                    }
                } catch { }
                return null;
            }
            set
            {
                var element = GetRoot().Element("CachedFingerPrint");
                if (element == null)
                {
                    GetRoot().Add(element = new XElement("CachedFingerPrint"));
                }
                // Null is stored as an empty string, which the getter treats as absent. Unlike
                // StoreActivation, this setter saves at once.
                element.Value = (value != null) ? Convert.ToBase64String(ProtectedData.Protect(Encoding.Unicode.GetBytes(value), ProtectionEntropy, DataProtectionScope.CurrentUser)) : "";
                Save();
            }
        }


        /// <summary>
        /// Gets whether or not the application should run all UDF requests serially, preventing any concurrency in the UDFs.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [run async udfs synchronously]; otherwise, <c>false</c>.
        /// </value>
        public bool RunAsyncUdfsSynchronously
        {
            get
            {
                var root = _config.Element("Configuration");
                // The value comes from the RunAsyncUdfsAsync element. A missing element means
                // false, and any text other than true or false throws.
                var value = root != null ? root.Element("RunAsyncUdfsAsync") : null;
                // Default = false
                return bool.Parse(value != null ? value.Value : "false");
            }
        }

        /// <summary>
        /// Loads the config from the config file.
        /// </summary>
        /// <param name="configFile">The config file.</param>
        /// <returns></returns>
        private XDocument LoadConfigFromFile(FileInfo configFile)
        {
            XDocument newConfig = null;
            // This shares the lock with Save, so a load in this process never overlaps a write of
            // the same file.
            lock (lock_object)
            {
                XDocument config = XDocument.Load(configFile.FullName, LoadOptions.PreserveWhitespace);

                // If there's no root, then config is broken.
                if (config.Element(ConfigElementName) == null)
                {
                    throw new Exception("Unable to load configuration file");
                }

                newConfig = config;
            }

            return newConfig;
        }

        Dictionary<String, Tld> _cachedTlds;

        /// <summary>
        /// Callers receive the cached dictionary itself. SaveTlds writes whatever is in it, so
        /// edits go through this instance.
        /// </summary>
        public Dictionary<String, Tld> Tlds
        {
            get
            {

                if (_cachedTlds != null)
                    return _cachedTlds;

                _cachedTlds = new Dictionary<String, Tld>();

                var seoToolsElement = _config.Element("Configuration");

                XElement tldsElement = null;
                if (seoToolsElement != null)
                {
                    tldsElement = seoToolsElement.Element("Tlds");
                }

                // An empty dictionary is still cached here, so entries callers add to it survive
                // until SaveTlds or a reload.
                if (tldsElement == null)
                    return _cachedTlds;

                //if multiple TLDs exist with the same name, then skip them.
                foreach (var tldElement in tldsElement.Descendants("TLD"))
                {
                    var name = (string)tldElement.Attribute("Name");
                    // When names repeat, the first element wins. The dictionary compares keys
                    // case-sensitively, so "COM" and "com" are kept as separate entries.
                    if (!_cachedTlds.ContainsKey(name))
                    {
                        _cachedTlds.Add(name, new Tld
                        {
                            Name = name,
                            WhoIsNotFoundRegexPattern = (string)tldElement.Attribute("NotFoundRegEx"),
                            WhoIsCreatedRegexPattern = (string)tldElement.Attribute("CreatedRegEx"),
                            WhoIsCreatedDateFormat = (string)tldElement.Attribute("CreatedDateFormat"),
                            WhoIsUpdatedRegexPattern = (string)tldElement.Attribute("UpdatedRegEx"),
                            WhoIsUpdatedDateFormat = (string)tldElement.Attribute("UpdatedDateFormat"),
                            WhoIsExpiresRegexPattern = (string)tldElement.Attribute("ExpiresRegEx"),
                            WhoIsExpiresDateFormat = (string)tldElement.Attribute("ExpiresDateFormat"),
                            WhoIsErrorRegexPattern = (string)tldElement.Attribute("ErrorRegEx"),
                            WhoIsServer = (string)tldElement.Attribute("WhoIsServer"),
                            WhoIsServerParams = (string)tldElement.Attribute("WhoIsServerParams"),
                            WhoIsDelayMs = int.Parse((string)tldElement.Attribute("WhoIsDelayMs")),
                            TestDomain = tldElement.AttributeValueOrDefault<string>("TestDomain"),
                            TestDomainNotFound = tldElement.AttributeValueOrDefault<string>("TestDomainNotFound")
                        });
                    }
                }

                return _cachedTlds;
            }
        }

        Tld _cachedDefaultTld;

        public Tld DefaultTld
        {
            get
            {

                if (_cachedDefaultTld != null)
                    return _cachedDefaultTld;

                var seoToolsElement = _config.Element("Configuration");

                XElement defaultTld = null;
                if (seoToolsElement != null)
                {
                    var tools = seoToolsElement.Element("Tools");
                    if (tools != null)
                    {
                        defaultTld = tools.Element("Tld");
                    }
                }

                // A missing Tools/Tld element is not cached, so the lookup repeats on every call.
                // Only the fields below are read: the default entry has no date formats or test
                // domains.
                if (defaultTld == null)
                    return null;

                _cachedDefaultTld = new Tld
                {
                    Name = "Default",
                    WhoIsNotFoundRegexPattern = (string)defaultTld.Attribute("NotFoundRegEx"),
                    WhoIsCreatedRegexPattern = (string)defaultTld.Attribute("CreatedRegEx"),
                    WhoIsUpdatedRegexPattern = (string)defaultTld.Attribute("UpdatedRegEx"),
                    WhoIsExpiresRegexPattern = (string)defaultTld.Attribute("ExpiresRegEx"),
                    WhoIsErrorRegexPattern = (string)defaultTld.Attribute("ErrorRegEx"),
                    WhoIsServer = (string)defaultTld.Attribute("WhoIsServer"),
                    WhoIsServerParams = (string)defaultTld.Attribute("WhoIsServerParams"),
                    WhoIsDelayMs = int.Parse((string)defaultTld.Attribute("WhoIsDelayMs"))
                };

                return _cachedDefaultTld;
            }
        }

        public void SaveTlds()
        {
            // Keys are sorted with the default string comparer, which is culture-sensitive, so the
            // file order can vary with the current culture.
            var orderedTLds = Tlds.Keys.OrderBy(x => x);

            var tldsElement = _config.Element("Configuration").GetOrBuildChildNodes("Tlds");
            // RemoveAll drops the attributes of Tlds as well as its children, so the element keeps
            // only what is rebuilt below.
            tldsElement.RemoveAll();  //clear the entire list of tlds.

            foreach (var domain in orderedTLds)
            {
                var tld = Tlds[domain];
                tldsElement.Add(new XElement("TLD",
                    new XAttribute("Name", tld.Name),
                    new XAttribute("NotFoundRegEx", (tld.WhoIsNotFoundRegexPattern ?? "").Trim()),
                    new XAttribute("CreatedRegEx", (tld.WhoIsCreatedRegexPattern ?? "").Trim()),
                    new XAttribute("CreatedDateFormat", tld.WhoIsCreatedDateFormat ?? ""),
                    new XAttribute("UpdatedRegEx", (tld.WhoIsUpdatedRegexPattern ?? "").Trim()),
                    new XAttribute("UpdatedDateFormat", tld.WhoIsUpdatedDateFormat ?? ""),
                    new XAttribute("ExpiresRegEx", (tld.WhoIsExpiresRegexPattern ?? "").Trim()),
                    new XAttribute("ExpiresDateFormat", tld.WhoIsExpiresDateFormat ?? ""),
                    new XAttribute("ErrorRegEx", tld.WhoIsErrorRegexPattern ?? ""),
                    new XAttribute("WhoIsServer", (tld.WhoIsServer ?? "").Trim().ToLower()),
                    new XAttribute("WhoIsServerParams", (tld.WhoIsServerParams ?? "").Trim().ToLower()),
                    new XAttribute("WhoIsDelayMs", tld.WhoIsDelayMs),
                    new XAttribute("TestDomain", (tld.TestDomain ?? "").Trim().ToLower()),
                    new XAttribute("TestDomainNotFound", (tld.TestDomainNotFound ?? "").Trim().ToLower())
                    )
                );
            }

            Save();
        }

        public UIProxyModel StoreProxy
        {
            get
            {
                var node = XmlUtils.GetElement(_config.Root, "Proxy", null);
                if (node == null)
                {
                    return new UIProxyModel { Mode = UIProxyModel.ProxyMode.System };
                }

                return new UIProxyModel
                {
                    Mode = string.Equals(node.AttributeValueOrDefault<string>("Mode", UIProxyModel.ProxyMode.System.ToString(), null), "System") ? UIProxyModel.ProxyMode.System : UIProxyModel.ProxyMode.Custom,
                    Server = node.AttributeValueOrDefault<string>("Server", "", null),
                    Username = node.AttributeValueOrDefault<string>("Username", "", null),
                    Password = node.AttributeValueOrDefault<string>("Password", "", null)
                };
            }
            // Unlike the other setters, this one does not call Save. The proxy change stays in
            // memory until some later Save writes the whole document.
            set
            {
                XElement elem = _config.Root.GetOrBuildChildNodes("Proxy");
                XElement proxy = new XElement("__proxy__");
                // Mode is stored as the enum name. The getter maps exactly "System" back to System
                // and any other text to Custom.
                proxy.Add(new XAttribute("Mode", (value.Mode == UIProxyModel.ProxyMode.System ? UIProxyModel.ProxyMode.System.ToString() : UIProxyModel.ProxyMode.Custom.ToString())));
                proxy.Add(new XAttribute("Server", value.Server != null ? value.Server.Trim() : ""));
                proxy.Add(new XAttribute("Username", value.Username != null ? value.Username.Trim() : ""));
                proxy.Add(new XAttribute("Password", value.Password != null ? value.Password.Trim() : ""));

                elem.ReplaceOrAdd(proxy);
            }
        }


        public StoreActivation StoreActivation
        {
            get
            {
                try
                {
                    var root = _config.Element("Configuration");
                    var activation = root != null ? root.Element("StoreActivation") : null;
                    var element = activation != null ? activation.Element("Content") : null;
                    // Missing or empty Content means no activation. Bad Base64, another user's
                    // data or a different entropy makes Unprotect throw, and the catch turns that
                    // into null.
                    if (element == null || string.IsNullOrEmpty(element.Value))
                    {
                        return null;
                    }
                    var value = Encoding.Unicode.GetString(ProtectedData.Unprotect(Convert.FromBase64String(element.Value), ProtectionEntropy, DataProtectionScope.CurrentUser));
                    return value.IsNotNullOrEmpty() ? XmlUtils.DeserializeFromString<StoreActivation>(value) : null;
                }
                catch { }
                return null;
            }
            // If the Configuration root is missing, the value is dropped without notice. A null
            // value stores an empty Content, which the getter reads back as null.
            set
            {
                // Setting Activation requires calling Save().
                var root = _config.Element("Configuration");
                if (root == null)
                    return;

                // Grab or create the StoreActivation element.
                var element = root.Element("StoreActivation");
                if (element == null)
                {
                    root.Add(element = new XElement("StoreActivation"));
                }

                // Grab or create the inner element that actually holds the content.
                var inner = element.Element("Content");
                if (inner == null)
                {
                    element.Add(inner = new XElement("Content"));
                }

                if (value == null)
                {
                    inner.Value = "";
                    return;
                }

                // Serialize value to string.
                var str = XmlUtils.SerializeToString<StoreActivation>(value);
                // The value is stored as XML-serialized text, encoded as UTF-16, protected for the
                // current user and stored as Base64. The getter reverses each step in the opposite
                // order.
                inner.Value = Convert.ToBase64String(ProtectedData.Protect(Encoding.Unicode.GetBytes(str), ProtectionEntropy, DataProtectionScope.CurrentUser));
            }
        }


        string _cachedSqlConnectionString;

        /// <summary>
        /// The SqlConnection String
        /// </summary>
        public string SqlConnectionString
        {
            get
            {
                // Only a non-null string is cached. When the attribute or Database element is
                // missing, the lookup repeats on every call.
                if (_cachedSqlConnectionString != null)
                    return _cachedSqlConnectionString;

                var root = _config.Element("Configuration");
                var database = root != null ? root.Element("Database") : null;
                if (database != null)
                    _cachedSqlConnectionString = (string)database.Attribute("SqlConnectionString");

                return _cachedSqlConnectionString;

            }
        }

        public string GoogleAnalyticsRefreshToken
        {
            get
            {
                try
                {
                    var root = _config.Element("Configuration");
                    var analytics = root != null ? root.Element("Analytics") : null;
                    var element = analytics != null ? analytics.Element("RefreshToken") : null;
                    while (element != null)
                    {
                        var value = element.Value;
                        if (string.IsNullOrEmpty(value))
                        {
                            break;
                        }

                        // Same storage format as CachedFingerPrint: UTF-16 text, protected for the
                        // current user, stored as Base64. Any failure yields null.
                        return Encoding.Unicode.GetString(ProtectedData.Unprotect(Convert.FromBase64String(element.Value), ProtectionEntropy, DataProtectionScope.CurrentUser));
                    }
                }
                catch { }
                return null;
            }
            set
            {
                var root = _config.Element("Configuration");
                // With no Configuration root the token is dropped without notice and nothing is
                // saved.
                if (root == null)
                    return;

                var element = root.Element("Analytics");
                if (element == null)
                {
                    root.Add(element = new XElement("Analytics"));
                }
                var refreshtoken = element.Element("RefreshToken");
                if (refreshtoken == null)
                {
                    element.Add(refreshtoken = new XElement("RefreshToken"));
                }
                refreshtoken.Value = (value != null) ? Convert.ToBase64String(ProtectedData.Protect(Encoding.Unicode.GetBytes(value), ProtectionEntropy, DataProtectionScope.CurrentUser)) : "";
                Save();
            }
        }

        public string GoogleAnalyticsOAuthClientIdentifier
        {
            get
            {
                var root = _config.Element("Configuration");
                var element = root != null ? root.Element("Analytics") : null;
                var attribute = element != null ? element.Attribute("ClientId") : null;
                // The loop runs at most once and acts as an if. An empty attribute is reported as
                // null, the same as a missing one.
                while (attribute != null)
                {
                    var value = (string)attribute.Value;
                    if (string.IsNullOrEmpty(value))
                    {
                        break;
                    }
                    return attribute.Value;
                }
                return null;
            }
        }

        public string GoogleAnalyticsOAuthClientSecret
        {
            get
            {
                var root = _config.Element("Configuration");
                var element = root != null ? root.Element("Analytics") : null;
                var attribute = element != null ? element.Attribute("ClientSecret") : null;
                while (attribute != null)
                {
                    var value = (string)attribute.Value;
                    if (string.IsNullOrEmpty(value))
                    {
                        break;
                    }
                    return attribute.Value;
                }
                return null;
            }
        }

        public bool GoogleAnalyticsStayAuthenticated
        {
            get
            {
                var root = _config.Element("Configuration");
                var element = root != null ? root.Element("Authorizations") : null;
                var attribute = element == null ? null : element.Attribute("RememberGoogleAnalyticsSingleSignOut");
                if (attribute != null)
                {
                    // The comparison ignores case here, so "True" is accepted, unlike the
                    // switch-based flags.
                    return attribute.Value.ToLower() == "true";
                }
                return false;
            }
        }

        public XElement TaskPaneWizardConfigurations
        {
            get
            {
                // Missing TaskPaneWizardSettings and Configurations elements are created in memory
                // only. They reach the file on the next Save.
                var element = _config.Element("Configuration");
                if (element == null)
                {
                    throw new Exception("TaskPaneWizardSettings missing!");
                }
                var minerSettings = element.Element("TaskPaneWizardSettings");
                if (minerSettings == null)
                {
                    element.Add(minerSettings = new XElement("TaskPaneWizardSettings"));
                }
                var element2 = minerSettings.Element("Configurations");
                if (element2 == null)
                {
                    minerSettings.Add(element2 = new XElement("Configurations"));
                }
                return element2;
            }
        }

        public XElement TaskPaneWizardSettings
        {
            get
            {
                var element = _config.Element("Configuration");
                if (element == null)
                {
                    throw new Exception("Unable to read configuration!");
                }
                var element2 = element.Element("TaskPaneWizardSettings");
                if (element2 == null)
                {
                    element.Add(element2 = new XElement("TaskPaneWizardSettings"));
                }
                var element3 = element2.Element("Settings");
                if (element3 == null)
                {
                    element2.Add(element3 = new XElement("Settings"));
                }

                return element3;
            }
        }

        HttpSettings _globalHttpSettings;

        public HttpSettings GlobalHttpSettings
        {
            get
            {
                // Parsed once and then cached. Edits made straight to the HttpSettings element
                // below do not reach this cached object.
                return _globalHttpSettings ?? (_globalHttpSettings = SeoTools.HttpSettings.Parse(_config.Element("Configuration").GetOrBuildChildNodes("Network", "HttpSettings"), new HttpSettings(), null));
            }
            set
            {
                _globalHttpSettings = value;
                // The cache is replaced first. The element is then emptied of children and
                // attributes, so only what SerializeAsXml writes remains before saving.
                var settings = _config.Element("Configuration").GetOrBuildChildNodes("Network", "HttpSettings");
                settings.RemoveAll();
                _globalHttpSettings.SerializeAsXml(settings);
                Save();
            }
        }

        public XElement HttpSettings
        {
            get
            {
                return _config.Element("Configuration").GetOrBuildChildNodes("Network", "HttpSettings");
            }
        }

        public XElement SpiderConfigurations
        {
            get
            {
                return _config.Element("Configuration").GetOrBuildChildNodes("SpiderSettings", "Configurations");
            }
        }

        public XElement Scrapers
        {
            get
            {
                return _config.Element("Configuration").GetOrBuildChildNodes("Scrapers");
            }
        }

        public XElement Connectors
        {
            get
            {
                return _config.Element("Configuration").GetOrBuildChildNodes("Connectors");
            }
        }

        Uri _cachedConnectorApiUrl;

        public Uri ConnectorApiUrl
        {
            get
            {
                if (_cachedConnectorApiUrl != null)
                {
                    return _cachedConnectorApiUrl;
                }

                XAttribute attribute = this.Connectors.Attribute("ApiUrl");
                string _temp;

                if (attribute == null)
                {
                    return _cachedConnectorApiUrl = new Uri("https://connectors.example/api/");
                }

                _temp = attribute.Value;

                Uri uri;
                // A present but non-absolute or malformed ApiUrl throws on every call, since only
                // a successfully parsed Uri is cached.
                if (Uri.TryCreate(_temp, UriKind.Absolute, out uri))
                {
                    return _cachedConnectorApiUrl = uri;
                }

                throw new Exception("Unable to instantiate configured Connector API Uri: " + _temp);
            }
        }

        public string ConnectorWizardPath
        {
            get
            {
                var setting = this.Connectors.Attribute("InstallerWizardPath");
                // This getter does no caching and no validation, so the text is returned exactly
                // as stored.
                return setting != null ? setting.Value : "https://connectors.example/wizard/";
            }
        }

        public XElement StringBilderConfigurations
        {
            get
            {
                // Instance is the same object as this, because the constructor is private and only
                // Nested creates one.
                return Instance.GetRoot().GetOrBuildChildNodes("StringBilderConfigurations", "Configurations");
            }
        }

        public static bool SaveConfiguration(XElement configurations, Func<String, XElement> getConfigurationFunc, String defaultName = "")
        {
            string[] existingConfigurations = GetConfigurationNamesAs(configurations);

            var configurationName = GetConfigurationNameFromUser(existingConfigurations, defaultName);

            // A null name means the user cancelled the prompt, and nothing is changed.
            if (configurationName == null)
                return false;

            // The callback must put the chosen name into the element's Name attribute.
            // MergeConfigurations matches on that attribute, not on configurationName.
            var configuration = getConfigurationFunc(configurationName);
            MergeConfigurations(configurations, configuration);

            return true;
        }

        static string[] GetConfigurationNamesAs(XElement configurationsElement)
        {
            var names = configurationsElement.Elements("Configuration").Select(x => x.AttributeValueOrThrow<string>("Name")).ToArray();
            // Null rather than an empty array is passed on when no configurations exist.
            return names.Length != 0 ? names : null;
        }

        static string GetConfigurationNameFromUser(string[] existingConfigurations, string defaultName)
        {
            // Prompt the user for the configuration name
            UIPromptController configurationNamePrompt = new UIPromptController("Save Configuration As", "Please enter a valid configuration name below",
                defaultName, false, existingConfigurations);

            return configurationNamePrompt.Prompt();
        }

        static void MergeConfigurations(XElement configurations, XElement configuration)
        {
            var configurationName = configuration.AttributeValueOrDefault<string>("Name", null);

            // Once user picked a name, then get rid of the old configuration with same name and save the new one
            foreach (var cfg in configurations.Elements().Where(x => x.AttributeValueOrDefault<string>("Name", null) == configurationName))
            {
                cfg.Remove();
                break;
            }

            // Add the configuration into the configurations and save the settings to the disk
            configurations.Add(configuration);
            SeoToolsSettings.Instance.Save();
        }

        #region Nested type: Nested

        /// <summary>
        /// Instance3 is built by the type initializer of Nested, which the runtime runs at most
        /// once, so only one SeoToolsSettings exists.
        /// </summary>
        private static class Nested
        {
            internal static readonly SeoToolsSettings Instance3 = new SeoToolsSettings();
        }

        /// <summary>
        /// Holds one domain's WHOIS rules. The Regex objects are built on first access with
        /// Compiled and IgnoreCase options. A blank pattern gives null, and an invalid pattern
        /// throws ArgumentException on first access.
        /// </summary>
        public class Tld
        {
            string _name;
            string _whoIsServer;
            string _whoIsServerParams;
            string _whoIsNotFoundRegexPattern;
            string _whoIsCreatedRegexPattern;
            string _whoIsCreatedDateFormat;
            string _whoIsUpdatedRegexPattern;
            string _whoIsUpdatedDateFormat;
            string _whoIsExpiresRegexPattern;
            string _whoIsExpiresDateFormat;
            string _whoIsErrorRegexPattern;

            Regex _whoIsNotFoundRegex;
            Regex _whoIsCreatedRegex;
            Regex _whoIsUpdatedRegex;
            Regex _whoIsExpiresRegex;
            Regex _whoIsErrorRegex;

            string _testDomain;
            string _testDomainNotFound;

            int _whoIsDelayMs;

            public string Name { get { return _name; } set { _name = value; } }

            public string WhoIsServer { get { return _whoIsServer; } set { _whoIsServer = value; } }

            public string WhoIsServerParams { get { return _whoIsServerParams; } set { _whoIsServerParams = value; } }

            public Regex WhoIsNotFoundRegex
            {
                get
                {
                    if (_whoIsNotFoundRegex == null)
                    {
                        _whoIsNotFoundRegex = (string.IsNullOrWhiteSpace(WhoIsNotFoundRegexPattern)) ? null : new Regex(WhoIsNotFoundRegexPattern, RegexOptions.Compiled | RegexOptions.IgnoreCase);
                    }

                    return _whoIsNotFoundRegex;
                }
            }

            public string WhoIsNotFoundRegexPattern { get { return _whoIsNotFoundRegexPattern; } set { _whoIsNotFoundRegexPattern = value; } }

            public Regex WhoIsCreatedRegex
            {
                get
                {
                    // A null result is not stored, so a blank pattern is re-checked on each
                    // access.
                    return _whoIsCreatedRegex ?? (_whoIsCreatedRegex = (string.IsNullOrWhiteSpace(WhoIsCreatedRegexPattern)) ? null : new Regex(WhoIsCreatedRegexPattern, RegexOptions.Compiled | RegexOptions.IgnoreCase));
                }
            }

            public string WhoIsCreatedRegexPattern { get { return _whoIsCreatedRegexPattern; } set { _whoIsCreatedRegexPattern = value; } }

            public string WhoIsCreatedDateFormat { get { return _whoIsCreatedDateFormat; } set { _whoIsCreatedDateFormat = value; } }

            public Regex WhoIsUpdatedRegex
            {
                get
                {
                    if (_whoIsUpdatedRegex == null)
                    {
                        _whoIsUpdatedRegex = (string.IsNullOrWhiteSpace(WhoIsUpdatedRegexPattern)) ? null : new Regex(WhoIsUpdatedRegexPattern, RegexOptions.Compiled | RegexOptions.IgnoreCase);
                    }

                    return _whoIsUpdatedRegex;
                }
            }

            public string WhoIsUpdatedRegexPattern { get { return _whoIsUpdatedRegexPattern; } set { _whoIsUpdatedRegexPattern = value; } }

            public string WhoIsUpdatedDateFormat { get { return _whoIsUpdatedDateFormat; } set { _whoIsUpdatedDateFormat = value; } }

            public Regex WhoIsExpiresRegex
            {
                get
                {
                    return _whoIsExpiresRegex ?? (_whoIsExpiresRegex = (string.IsNullOrWhiteSpace(WhoIsExpiresRegexPattern)) ? null : new Regex(WhoIsExpiresRegexPattern, RegexOptions.Compiled | RegexOptions.IgnoreCase));
                }
            }

            public string WhoIsExpiresRegexPattern { get { return _whoIsExpiresRegexPattern; } set { _whoIsExpiresRegexPattern = value; } }

            public string WhoIsExpiresDateFormat { get { return _whoIsExpiresDateFormat; } set { _whoIsExpiresDateFormat = value; } }

            public string WhoIsErrorRegexPattern { get { return _whoIsErrorRegexPattern; } set { _whoIsErrorRegexPattern = value; } }

            public Regex WhoIsErrorRegex
            {
                get
                {
                    if (_whoIsErrorRegex == null)
                    {
                        _whoIsErrorRegex = (string.IsNullOrWhiteSpace(WhoIsErrorRegexPattern)) ? null : new Regex(WhoIsErrorRegexPattern, RegexOptions.Compiled | RegexOptions.IgnoreCase);
                    }

                    return _whoIsErrorRegex;
                }
            }

            public string TestDomain { get { return _testDomain; } set { _testDomain = value; } }

            public string TestDomainNotFound { get { return _testDomainNotFound; } set { _testDomainNotFound = value; } }

            public int WhoIsDelayMs { get { return _whoIsDelayMs; } set { _whoIsDelayMs = value; } }

            /// <summary>
            /// The Regex caches are not copied; the clone builds its own on first use.
            /// </summary>
            public Tld Clone()
            {
                return new Tld()
                {
                    Name = this.Name,
                    WhoIsServer = this.WhoIsServer,
                    WhoIsServerParams = this.WhoIsServerParams,
                    WhoIsNotFoundRegexPattern = this.WhoIsNotFoundRegexPattern,
                    WhoIsCreatedRegexPattern = this.WhoIsCreatedRegexPattern,
                    WhoIsCreatedDateFormat = this.WhoIsCreatedDateFormat,
                    WhoIsUpdatedRegexPattern = this.WhoIsUpdatedRegexPattern,
                    WhoIsUpdatedDateFormat = this.WhoIsUpdatedDateFormat,
                    WhoIsExpiresRegexPattern = this.WhoIsExpiresRegexPattern,
                    WhoIsExpiresDateFormat = this.WhoIsExpiresDateFormat,
                    WhoIsErrorRegexPattern = this.WhoIsErrorRegexPattern,
                    WhoIsDelayMs = this.WhoIsDelayMs,
                    TestDomain = this.TestDomain,
                    TestDomainNotFound = this.TestDomainNotFound
                };
            }
        }
        #endregion
    }
}
