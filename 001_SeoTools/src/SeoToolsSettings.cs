/*
 * Holds the add-in's settings as one in-memory XDocument, loaded once by a lazily created
 * singleton and written back to the config file after each change that is meant to persist. Init
 * loads the file, moves a misplaced copy into place, or falls back to built-in defaults. Typed
 * properties read and write that document, and several cache what they parse until the next Init.
 * Secret values are stored with ProtectedData under the current Windows user and Base64-encoded.
 * Named configurations are saved into XML collections through a user prompt, and an XPath-based
 * pair of static methods gives outside callers raw access.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml.XPath;
using SeoTools.Store;
using SeoTools.Utils;
using SeoToolsUI.ViewModels;

namespace SeoTools
{
    /// <summary>
    /// Every member works on the single _settings document, so a change made through one property
    /// is seen by all others at once. Setters that call Save also persist it, while the rest only
    /// change memory.
    /// </summary>
    public sealed class SeoToolsSettings
    {
        /// <summary>
        /// Element name of each saved entry inside a configurations collection;
        /// GetExistConfigurationsNames reads only these elements.
        /// </summary>
        public const string ConfigElementName = "Configuration";
        public const string ConfigNameAttrName = "Name";


        /// <summary>
        /// Serialises Load and Save so a file read and a file write never overlap; property reads
        /// and writes on the document itself are not locked.
        /// </summary>
        readonly object _lockObject = new object();
        /// <summary>
        /// Extra entropy passed to every ProtectedData call here, so values encrypted by this class
        /// decrypt only with the same bytes and the same Windows user.
        /// </summary>
        internal static byte[] ProtectEntropy = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00 };
        public bool AddinUpdateAvailable = false;
        /// <summary>
        /// Caches below are filled on first read from _settings; Init clears _tlds, _defaultTld and
        /// _connectorApiUrl, while _sqlConnectionString and _globalHttpSettings keep their values
        /// across a reload.
        /// </summary>
        Tld _defaultTld;
        Dictionary<string, Tld> _tlds;
        XDocument _settings;
        string _sqlConnectionString;
        HttpSettings _globalHttpSettings;
        Uri _connectorApiUrl;

        static string ConfigFileName { get { return "SeoTools.config.xml"; } }
        /// <summary>
        /// Builds a fresh FileInfo on every access, so Exists reflects the disk at the moment of
        /// the call rather than a cached state.
        /// </summary>
        public static FileInfo ConfigFilePath { get { return new FileInfo(SeoToolsUtils.AppDataSettingsPath().FullName + ConfigFileName); } }

        
        public static object ExternalGet(string expr)
        {
            var result = ((IEnumerable)Instance.GetRoot().XPathEvaluate(expr));
            if (expr.Substring(expr.LastIndexOf('/') + 1).StartsWith("@"))
            {
                return Adjust(result.Cast<XAttribute>().Select(e => e.Value).ToArray().Transpose());
            }
            return Adjust(result.Cast<XElement>().Select(e => e.Value).ToArray().Transpose());
        }
        
        /// <summary>
        /// Turns a null or zero-length 2D array into an empty string and returns any other array
        /// unchanged.
        /// </summary>
        private static object Adjust<T>(T[,] result)
        {
            if (result == null || result.Length == 0)
            {
                return string.Empty;
            }
            return result;
        }
        
        /// <summary>
        /// Writes a value into the first node the XPath expression selects and ignores the rest;
        /// nothing is written when the expression matches nothing. The document is then saved and
        /// reloaded from disk.
        /// </summary>
        public static void ExternalSet(string expr, string value)
        {
            var result = ((IEnumerable)Instance.GetRoot().XPathEvaluate(expr));
            if (expr.Substring(expr.LastIndexOf('/') + 1).StartsWith("@"))
            {
                result.Cast<XAttribute>().FirstOrDefault()?.SetValue(value);
            }
            else
            {
                result.Cast<XElement>().FirstOrDefault()?.SetValue(value);
            }
            // Save comes before Init because Init rereads the file; in the other order the change
            // would be lost. The reload also drops the cached TLD and connector URL values so they
            // pick up the new XML.
            Instance.Save();
            Instance.Init();
        }


        #region Singleton
        /// <summary>
        /// Private so the only instance is the one held by Nested; construction loads the settings
        /// at once.
        /// </summary>
        private SeoToolsSettings()
        {
            Init();
        }

        /// <summary>
        /// Holds the instance in a nested type so it is built when Nested is first initialised,
        /// which the runtime does once and thread-safely, rather than when SeoToolsSettings itself
        /// is touched.
        /// </summary>
        class Nested
        {
            internal static readonly SeoToolsSettings NestedInstance = new SeoToolsSettings();
        }

        public static SeoToolsSettings Instance
        {
            get { return Nested.NestedInstance; }
        }
        #endregion
        /// <summary>
        /// Loads the settings from disk, or with reset replaces them with Defaults.SeoToolsConfig
        /// and saves that. Any failure while loading shows a message box and then calls Init(true);
        /// a failure during a reset is swallowed without a message, so the recursion is at most one
        /// level deep.
        /// </summary>
        public void Init(bool reset = false)
        {
            // Cleared first so that every lazy property rebuilds from the document loaded below,
            // including after a reset.
            _tlds = null;
            _defaultTld = null;
            _connectorApiUrl = null;

            try
            {
                // Saving the defaults right away overwrites whatever file was unreadable, so the
                // next start loads them cleanly.
                if (reset)
                {
                    _settings = XDocument.Parse(Defaults.SeoToolsConfig);
                    Save();
                    return;
                }

                // If the config doesn't exist see if it does exist in a subfolder
                if (!ConfigFilePath.Exists)
                {
                    // May move a file into ConfigFilePath, or throw FileNotFoundException, which
                    // the catch below turns into a reset.
                    SearchForAndMoveExistingConfigFile();
                }


                if (ConfigFilePath.Exists)
                {
                    _settings = Load(ConfigFilePath);
                }
                else
                {
                    // Reached when recovery returned without producing the file; the catch turns
                    // this into a reset to defaults.
                    throw new FileNotFoundException("Unable to find config file: " + ConfigFilePath.FullName);
                }


            }
            catch (Exception ex)
            {
                if (!reset)
                {
                    System.Windows.Forms.MessageBox.Show(
                        string.Format("Unable to load config file.{0}{0}Resetting to factory default settings", Environment.NewLine),
                        "SeoTools Config File", System.Windows.Forms.MessageBoxButtons.OK);
                    // Runs with reset set, so this call cannot prompt again or recurse further.
                    Init(true);
                }
            }
        }

        /// <summary>
        /// Method to recover SEOTools config file in the event that it is pulled from the AppDataRoot() to a subfolder. We just check where the file is located and move it back to this location.
        /// </summary>
        private void SearchForAndMoveExistingConfigFile()
        {
            // Two places are searched: the SeoTools root and SeoToolsFunctions.Path. Whichever
            // copy is chosen is moved into ConfigFilePath, which must not exist yet, because
            // FileInfo.MoveTo fails when the destination exists.
            FileInfo rootFile = SeoToolsUtils.ResolveInSeoToolsRoot(ConfigFileName);
            FileInfo pathFile = new FileInfo(SeoToolsFunctions.Path.FullName + @"\" + ConfigFileName);

            // When both candidates are the same file it is considered only once, as rootFile.
            if (rootFile.FullName == pathFile.FullName)
            {
                pathFile = null;
            }

            bool rootFileExists = rootFile.Exists;
            bool pathFileExists = pathFile != null && pathFile.Exists;

            if (rootFileExists || pathFileExists)
            {
                FileInfo sourceFile = null;
                // With two copies the newer one wins, and a tie goes to the root copy: a root file
                // written at 10:00 and a path file written at 09:00 moves the root file, and the
                // older one stays where it is.
                if (rootFileExists && pathFileExists)
                {
                    sourceFile = rootFile.LastWriteTimeUtc >= pathFile.LastWriteTimeUtc
                        ? rootFile
                        : pathFile;
                }
                else
                {
                    sourceFile = rootFileExists
                        ? rootFile
                        : pathFile;
                }
                sourceFile.MoveTo(ConfigFilePath.FullName);
                return;
            }

            // Reached only when neither candidate exists; Init catches this and falls back to
            // defaults.
            throw new FileNotFoundException("Unable to find useable config file in root or path");
        }

        /// <summary>
        /// Writes the whole document to ConfigFilePath. Errors are reported through
        /// SeoToolsUtils.Error and are not rethrown, so callers cannot tell whether the write
        /// succeeded.
        /// </summary>
        public void Save()
        {
            try
            {
                lock (_lockObject)
                {
                    // Because of recover scenario check to see if the directories exist first
                    if (ConfigFilePath.Directory != null && !ConfigFilePath.Directory.Exists)
                    {
                        ConfigFilePath.Directory.Create();
                    }
                    _settings.Save(ConfigFilePath.FullName);
                }
            }
            catch (Exception ex)
            {
                SeoToolsUtils.Error("SeoTools.config.xml", "Unable to save " + ConfigFilePath.FullName + ". " + ex.Message);
            }

        }


        /// <summary>
        /// Returns null when the document has no SeoTools element, though Load rejects such files
        /// and the defaults are expected to have one.
        /// </summary>
        public XElement GetRoot()
        {
            return _settings.Element("SeoTools");
        }

        public int ConcurrentRequests
        {
            // A missing element gives 300, but text that is present and not an integer makes
            // int.Parse throw.
            get { return int.Parse(_settings.Element("SeoTools")?.Element("ConcurrentRequests")?.Value ?? "300"); }
        }

        public int ConcurrentHostRequests
        {
            get { return int.Parse(_settings.Element("SeoTools")?.Element("ConcurrentHostRequests")?.Value ?? "10"); }
        }

        public bool CheckLatestVersionOnStartup
        {
            // Only the exact, case-sensitive text "true" enables it; a missing attribute or "True"
            // gives false.
            get { return _settings.Element("SeoTools")?.Attribute("CheckLatestVersionOnStartup")?.Value.Equals("true") == true; }
        }

        public bool ShowStartWindowIfPro
        {
            // Defaults to true: a missing attribute compares as null, which is not false. Only a
            // present value other than exactly "true" turns it off, so "True" reads as false.
            get { return _settings.Element("SeoTools")?.Attribute("ShowStartWindowIfPro")?.Value.Equals("true") != false; }
            // Creates the attribute when it is absent and saves immediately; the same
            // add-or-update-then-save pattern is used by the version and statistics setters below.
            set
            {
                var xElement = _settings.Element("SeoTools");
                if (xElement == null)
                {
                    throw new Exception("Node \"SeoTools\" is not found in the settings XML file");
                }
                var xAttribute = xElement.Attribute("ShowStartWindowIfPro");
                if (xAttribute == null)
                {
                    xAttribute = new XAttribute("ShowStartWindowIfPro", value ? "true" : "false");
                    xElement.Add(xAttribute);
                }
                else
                {
                    xAttribute.SetValue(value ? "true" : "false");
                }
                Save();
            }
        }

        public bool DebugMode
        {
            get { return _settings.Element("SeoTools")?.Attribute("DebugMode")?.Value.Equals("true") == true; }
        }

        /// <summary>
        /// Returns null when the attribute is absent; the setter stores the value as given and
        /// saves.
        /// </summary>
        public string PromptLatestVersionWhenGreaterThan
        {
            get
            {
                var xAttribute = _settings.Element("SeoTools")?.Attribute("PromptLatestVersionWhenGreaterThan");
                return xAttribute?.Value;
            }
            set
            {
                var xElement = _settings.Element("SeoTools");
                if (xElement == null)
                {
                    throw new Exception("Node \"SeoTools\" is not found in the settings XML file");
                }
                var xAttribute = xElement.Attribute("PromptLatestVersionWhenGreaterThan");
                if (xAttribute == null)
                {
                    xAttribute = new XAttribute("PromptLatestVersionWhenGreaterThan", value);
                    xElement.Add(xAttribute);
                }
                else
                {
                    xAttribute.SetValue(value);
                }
                Save();
            }
        }

        public string ShowWelcomeDialogWhenGreaterThan
        {
            get
            {
                var xAttribute = _settings.Element("SeoTools")?.Attribute("ShowWelcomeDialogWhenGreaterThan");
                return xAttribute?.Value;
            }
            set
            {
                var xElement = _settings.Element("SeoTools");
                if (xElement == null)
                {
                    throw new Exception("Node \"SeoTools\" is not found in the settings XML file");
                }
                var xAttribute = xElement.Attribute("ShowWelcomeDialogWhenGreaterThan");
                if (xAttribute == null)
                {
                    xAttribute = new XAttribute("ShowWelcomeDialogWhenGreaterThan", value);
                    xElement.Add(xAttribute);
                }
                else
                {
                    xAttribute.SetValue(value);
                }
                Save();
            }
        }

        /// <summary>
        /// AttributeValueOrDefault supplies true when the attribute is missing.
        /// </summary>
        public bool CacheFingerPrint
        {
            get { return _settings.Element("SeoTools").AttributeValueOrDefault("CacheFingerPrint", true); }
        }

        public bool SendUsageStatistics
        {
            // Reads with a default of true; the setter writes lowercase "true" or "false" and
            // saves.
            get { return _settings.Element("SeoTools").AttributeValueOrDefault("SendUsageStatistics", true); }
            set
            {
                var xElement = GetRoot();
                if (xElement == null)
                {
                    throw new Exception("Node \"SeoTools\" is not found in the settings XML file");
                }
                var xAttribute = xElement.Attribute("SendUsageStatistics");
                if (xAttribute == null)
                {
                    xElement.Add(new XAttribute("SendUsageStatistics", value ? "true" : "false"));
                }
                else
                {
                    xAttribute.SetValue(value ? "true" : "false");
                }
                Save();
            }
        }

        public bool HideConnectorVersionWarnings
        {
            // bool.Parse ignores case, so "True" works, but any text other than true or false
            // throws, while a missing attribute gives false.
            get { return bool.Parse(_settings.Element("SeoTools")?.Attribute("HideConnectorVersionWarnings")?.Value ?? "false"); }
        }

        /// <summary>
        /// Stored DPAPI-protected for the current user and Base64-encoded as element text. Any
        /// failure, such as text that is not Base64 or a file copied from another Windows account,
        /// makes the getter return null instead of throwing.
        /// </summary>
        public string CachedFingerPrint
        {
            get
            {
                try
                {
                    var element = GetRoot().Element("CachedFingerPrint");
                    if (!string.IsNullOrEmpty(element?.Value))
                    {
                        // UTF-16 is used both here and in the setter; changing the encoding on
                        // only one side would garble existing values.
                        return Encoding.Unicode.GetString(ProtectedData.Unprotect(Convert.FromBase64String(element.Value), ProtectEntropy, DataProtectionScope.CurrentUser));
                    }
                }
                catch (Exception)
                {
                    // Return null
                }
                // Null covers three cases alike: no element, empty text and undecryptable text.
                return null;
            }
            set
            {
                var node = GetRoot().Element("CachedFingerPrint");
                if (node == null)
                {
                    GetRoot().Add(node = new XElement("CachedFingerPrint"));
                }
                // Null is stored as empty text, which the getter reports as null again; the
                // element is kept rather than removed.
                node.Value = value != null ? Convert.ToBase64String(ProtectedData.Protect(Encoding.Unicode.GetBytes(value), ProtectEntropy, DataProtectionScope.CurrentUser)) : "";
                Save();
            }
        }

        /// <summary>
        /// Missing element means false; present text must parse as a bool or this throws.
        /// </summary>
        public bool RunAsyncUdfsSynchronously => bool.Parse(_settings.Element("SeoTools")?.Element("RunAsyncUdfsSynchronously")?.Value ?? "false");

        /// <summary>
        /// Loads with whitespace kept so a later Save leaves the file's layout intact, and rejects
        /// any document lacking a SeoTools root, which sends Init into its reset path.
        /// </summary>
        XDocument Load(FileInfo file)
        {
            lock (_lockObject)
            {
                var settings = XDocument.Load(file.FullName, LoadOptions.PreserveWhitespace);
                if (settings.Element("SeoTools") == null)
                {
                    throw new Exception("Invalid configuration.");
                }
                return settings;
            }
        }

        /// <summary>
        /// Built once from every Tld element under Tlds, at any depth, and keyed by the Name
        /// attribute; a missing Tlds element gives an empty dictionary that stays cached. Callers
        /// edit this dictionary in place and then call SaveTlds to persist it.
        /// </summary>
        public Dictionary<string, Tld> Tlds
        {
            get
            {
                if (_tlds != null)
                {
                    return _tlds;
                }
                _tlds = new Dictionary<string, Tld>();
                var xTlds = _settings.Element("SeoTools")?.Element("Tlds");
                if (xTlds == null)
                {
                    return _tlds;
                }
                // Each Tld must carry a Name and a WhoIsDelayMs attribute: a null name makes the
                // dictionary lookup throw and a missing delay makes int.Parse throw, either of
                // which aborts the whole build.
                foreach (var xTld in xTlds.Descendants("Tld"))
                {
                    var tldName = (string)xTld.Attribute(ConfigNameAttrName);
                    // On duplicate names the first entry in document order wins and later ones are
                    // skipped.
                    if (_tlds.ContainsKey(tldName))
                    {
                        continue;
                    }
                    _tlds.Add(tldName, new Tld
                        {
                            Name = tldName,
                            WhoIsNotFoundRegexPattern = (string)xTld.Attribute("WhoIsNotFoundRegex"),
                            WhoIsCreatedRegexPattern = (string)xTld.Attribute("WhoIsCreatedRegex"),
                            WhoIsCreatedDateFormat = (string)xTld.Attribute("WhoIsCreatedDateFormat"),
                            WhoIsUpdatedRegexPattern = (string)xTld.Attribute("WhoIsUpdatedRegex"),
                            WhoIsUpdatedDateFormat = (string)xTld.Attribute("WhoIsUpdatedDateFormat"),
                            WhoIsExpiresRegexPattern = (string)xTld.Attribute("WhoIsExpiresRegex"),
                            WhoIsExpiresDateFormat = (string)xTld.Attribute("WhoIsExpiresDateFormat"),
                            WhoIsErrorRegexPattern = (string)xTld.Attribute("WhoIsErrorRegex"),
                            WhoIsServer = (string)xTld.Attribute("WhoIsServer"),
                            WhoIsServerParams = (string)xTld.Attribute("WhoIsServerParams"),
                            WhoIsDelayMs = int.Parse((string)xTld.Attribute("WhoIsDelayMs")),
                            TestDomain = xTld.AttributeValueOrDefault<string>("TestDomain"),
                            TestDomainNotFound = xTld.AttributeValueOrDefault<string>("TestDomainNotFound"),
                        });
                }
                return _tlds;
            }
        }

        public Tld DefaultTld
        {
            get
            {
                // The fallback TLD is cached only once it exists; while the DefaultTld/Tld element
                // is missing every read rechecks the XML and returns null.
                if (_defaultTld == null)
                {
                    var xDefaultTld = _settings.Element("SeoTools")?.Element("DefaultTld")?.Element("Tld");
                    if (xDefaultTld != null)
                    {
                        _defaultTld = new Tld
                        {
                            Name = "default",
                            WhoIsNotFoundRegexPattern = (string)xDefaultTld.Attribute("WhoIsNotFoundRegex"),
                            WhoIsCreatedRegexPattern = (string)xDefaultTld.Attribute("WhoIsCreatedRegex"),
                            WhoIsUpdatedRegexPattern = (string)xDefaultTld.Attribute("WhoIsUpdatedRegex"),
                            WhoIsExpiresRegexPattern = (string)xDefaultTld.Attribute("WhoIsExpiresRegex"),
                            WhoIsErrorRegexPattern = (string)xDefaultTld.Attribute("WhoIsErrorRegex"),
                            WhoIsServer = (string)xDefaultTld.Attribute("WhoIsServer"),
                            WhoIsServerParams = (string)xDefaultTld.Attribute("WhoIsServerParams"),
                            WhoIsDelayMs = int.Parse((string)xDefaultTld.Attribute("WhoIsDelayMs"))
                        };
                    }
                    else
                    {
                        return null;
                    }
                }
                return _defaultTld;
            }
        }

        /// <summary>
        /// Rebuilds the Tlds element from the in-memory dictionary, ordered by name, and then
        /// saves. If Tlds has not been read yet, reading it here first loads it from the same XML
        /// that is about to be cleared.
        /// </summary>
        public void SaveTlds()
        {
            var tldNames = from tld in Tlds.Keys
                           orderby tld ascending
                           select tld;

            var xTlds = _settings.Element("SeoTools").GetOrBuildChildNodes("Tlds");
            // RemoveAll drops both child elements and attributes of Tlds, so nothing from the old
            // XML survives except what the dictionary holds.
            xTlds.RemoveAll();

            foreach (var tldName in tldNames)
            {
                var tld = Tlds[tldName];
                // Null text values become empty attributes. Regex patterns are only trimmed, as
                // lowercasing would turn \D into \d; server values and test domains are trimmed and
                // lowercased, while the error regex and the date formats are written exactly as held.
                xTlds.Add(
                    new XElement("Tld",
                        new XAttribute(ConfigNameAttrName, tld.Name),
                        new XAttribute("WhoIsNotFoundRegex", (tld.WhoIsNotFoundRegexPattern ?? "").Trim()),
                        new XAttribute("WhoIsCreatedRegex", (tld.WhoIsCreatedRegexPattern ?? "").Trim()),
                        new XAttribute("WhoIsCreatedDateFormat", (tld.WhoIsCreatedDateFormat ?? "")),
                        new XAttribute("WhoIsUpdatedRegex", (tld.WhoIsUpdatedRegexPattern ?? "").Trim()),
                        new XAttribute("WhoIsUpdatedDateFormat", (tld.WhoIsUpdatedDateFormat ?? "")),
                        new XAttribute("WhoIsExpiresRegex", (tld.WhoIsExpiresRegexPattern ?? "").Trim()),
                        new XAttribute("WhoIsExpiresDateFormat", (tld.WhoIsExpiresDateFormat ?? "")),
                        new XAttribute("WhoIsErrorRegex", (tld.WhoIsErrorRegexPattern ?? "")),
                        new XAttribute("WhoIsServer", (tld.WhoIsServer ?? "").Trim().ToLower()),
                        new XAttribute("WhoIsServerParams", (tld.WhoIsServerParams ?? "").Trim().ToLower()),
                        new XAttribute("WhoIsDelayMs", tld.WhoIsDelayMs),
                        new XAttribute("TestDomain", (tld.TestDomain ?? "").Trim().ToLower()),
                        new XAttribute("TestDomainNotFound", (tld.TestDomainNotFound ?? "").Trim().ToLower())
                    ));
            }
            Save();
        }

        /// <summary>
        /// One TLD's WHOIS lookup rules: a server, request parameters, a delay and regex patterns
        /// for reading a response, plus test domains.
        /// </summary>
        public class Tld
        {
            private Regex _whoIsNotFoundRegex;
            private Regex _whoIsCreatedRegex;
            private Regex _whoIsUpdatedRegex;
            private Regex _whoIsExpiresRegex;
            private Regex _whoIsErrorRegex;

            public string Name { get; set; }
            public string WhoIsServer { get; set; }
            public string WhoIsServerParams { get; set; }
            
            /// <summary>
            /// Compiled with IgnoreCase on first read and cached from then on; null while the
            /// pattern is null, empty or whitespace. The created, updated, expires and error
            /// regexes below follow the same rule.
            /// </summary>
            public Regex WhoIsNotFoundRegex
            {
                get
                {
                    if (_whoIsNotFoundRegex == null && !string.IsNullOrWhiteSpace(WhoIsNotFoundRegexPattern))
                    {
                        _whoIsNotFoundRegex = new Regex(WhoIsNotFoundRegexPattern,
                            RegexOptions.Compiled | RegexOptions.IgnoreCase);
                    }
                    return _whoIsNotFoundRegex;
                }
            }

            public string WhoIsNotFoundRegexPattern { get; set; }

            public Regex WhoIsCreatedRegex
            {
                get
                {
                    if (_whoIsCreatedRegex == null && !string.IsNullOrWhiteSpace(WhoIsCreatedRegexPattern))
                    {
                        _whoIsCreatedRegex = new Regex(WhoIsCreatedRegexPattern,
                            RegexOptions.Compiled | RegexOptions.IgnoreCase);
                    }
                    return _whoIsCreatedRegex;
                }
            }

            public string WhoIsCreatedRegexPattern { get; set; }
            public string WhoIsCreatedDateFormat { get; set; }


            public Regex WhoIsUpdatedRegex
            {
                get
                {
                    if (_whoIsUpdatedRegex == null && !string.IsNullOrWhiteSpace(WhoIsUpdatedRegexPattern))
                    {
                        _whoIsUpdatedRegex = new Regex(WhoIsUpdatedRegexPattern,
                            RegexOptions.Compiled | RegexOptions.IgnoreCase);
                    }
                    return _whoIsUpdatedRegex;
                }
            }

            public string WhoIsUpdatedRegexPattern { get; set; }

            public string WhoIsUpdatedDateFormat { get; set; }


            public Regex WhoIsExpiresRegex
            {
                get
                {
                    if (_whoIsExpiresRegex == null && !string.IsNullOrWhiteSpace(WhoIsExpiresRegexPattern))
                    {
                        _whoIsExpiresRegex = new Regex(WhoIsExpiresRegexPattern,
                            RegexOptions.Compiled | RegexOptions.IgnoreCase);
                    }
                    return _whoIsExpiresRegex;
                }
            }

            public string WhoIsExpiresRegexPattern { get; set; }
            public string WhoIsExpiresDateFormat { get; set; }

            public string WhoIsErrorRegexPattern { get; set; }
            public Regex WhoIsErrorRegex
            {
                get
                {
                    if (_whoIsErrorRegex == null && !string.IsNullOrWhiteSpace(WhoIsErrorRegexPattern))
                    {
                        _whoIsErrorRegex = new Regex(WhoIsErrorRegexPattern,
                            RegexOptions.Compiled | RegexOptions.IgnoreCase);
                    }
                    return _whoIsErrorRegex;
                }
            }

            public string TestDomain { get; set; }
            public string TestDomainNotFound { get; set; }

            public int WhoIsDelayMs { get; set; }


            /// <summary>
            /// Copies the listed settings into a new Tld; the copy starts with no compiled regexes
            /// and builds its own on first use.
            /// </summary>
            public Tld Clone()
            {
                return new Tld
                {
                    Name = Name,
                    WhoIsServer = WhoIsServer,
                    WhoIsServerParams = WhoIsServerParams,
                    WhoIsNotFoundRegexPattern = WhoIsNotFoundRegexPattern,
                    WhoIsCreatedRegexPattern = WhoIsCreatedRegexPattern,
                    WhoIsCreatedDateFormat = WhoIsCreatedDateFormat,
                    WhoIsUpdatedRegexPattern = WhoIsUpdatedRegexPattern,
                    WhoIsUpdatedDateFormat = WhoIsUpdatedDateFormat,
                    WhoIsExpiresRegexPattern = WhoIsExpiresRegexPattern,
                    WhoIsExpiresDateFormat = WhoIsExpiresDateFormat,
                    WhoIsErrorRegexPattern = WhoIsErrorRegexPattern,
                    WhoIsDelayMs = WhoIsDelayMs,
                    TestDomain = TestDomain,
                    TestDomainNotFound = TestDomainNotFound
                };
            }
        }

        /// <summary>
        /// Gets or sets the settings for the StoreProxy Settings page and saves it permanently on the user
        /// </summary>
        public UIProxyModel StoreProxy
        {
            // A missing proxy element gives Auto mode with no server or credentials.
            get
            {
                // Looks up the proxy through a dotted path helper on the root element, while the
                // setter writes it under a Store child.
                var xProxy = _settings.Root.GetElement("Store.Proxy");

                if(xProxy == null)
                {
                    return new UIProxyModel { Mode = UIProxyModel.ProxyMode.Auto };
                }

                return new UIProxyModel
                {
                    Mode = xProxy.AttributeValueOrDefault("Mode", "Auto") == "Auto" ? UIProxyModel.ProxyMode.Auto : UIProxyModel.ProxyMode.Manual,
                    Server = xProxy.AttributeValueOrDefault("Server", ""),
                    Username = xProxy.AttributeValueOrDefault("Username", ""),
                    Password = xProxy.AttributeValueOrDefault("Password", ""),

                };
            }
            // Builds a fresh Proxy element with trimmed values and puts it in place of any
            // existing one under Store. Nothing is saved here, so the change stays in memory until
            // something calls Save.
            set
            {
                var xStore = _settings.Root.GetOrBuildChildNodes("Store");

                var xProxy = new XElement("Proxy");
                xProxy.Add(new XAttribute("Mode", value.Mode == UIProxyModel.ProxyMode.Auto ? "Auto" : "Manual"));
                xProxy.Add(new XAttribute("Server", value.Server?.Trim() ?? ""));
                xProxy.Add(new XAttribute("Username", value.Username?.Trim() ?? ""));
                xProxy.Add(new XAttribute("Password", value.Password?.Trim() ?? ""));

                xStore.ReplaceOrAdd(xProxy);
            }
        }

        /// <summary>
        /// The activation object is serialised to XML, protected for the current user and stored
        /// Base64-encoded under SeoTools/Store/Activation. The getter returns null when the value
        /// is empty or cannot be decrypted or deserialised.
        /// </summary>
        public StoreActivation StoreActivation
        {
            get
            {
                try
                {
                    var xml = _settings
                        .Element("SeoTools")
                        ?.Element("Store")
                        ?.Element("Activation");
                    if (!string.IsNullOrEmpty(xml?.Value))
                    {
                        var decrypt = Encoding.Unicode.GetString(ProtectedData.Unprotect(Convert.FromBase64String(xml.Value), ProtectEntropy, DataProtectionScope.CurrentUser));
                        if (decrypt.IsNotNullOrEmpty())
                        {
                            return XmlUtils.DeserializeFromString<StoreActivation>(decrypt);
                        }
                    }
                }
                catch (Exception)
                {
                    // Return null
                }
                return null;
            }
            set
            {
                var seoToolsElement = _settings.Element("SeoTools");
                if (seoToolsElement == null)
                {
                    // Without a SeoTools root the value is dropped silently.
                    return;
                }

                var storeElement = seoToolsElement.Element("Store");
                if (storeElement == null)
                {
                    seoToolsElement.Add(storeElement = new XElement("Store"));
                }

                var activationElement = storeElement.Element("Activation");
                if (activationElement == null)
                {
                    storeElement.Add(activationElement = new XElement("Activation"));
                }

                // Null clears the element text, which the getter then reads as null. Like the
                // proxy setter, this does not call Save.
                if (value != null)
                {
                    var xml = XmlUtils.SerializeToString(value);
                    activationElement.Value = Convert.ToBase64String(ProtectedData.Protect(Encoding.Unicode.GetBytes(xml), ProtectEntropy, DataProtectionScope.CurrentUser));
                }
                else
                {
                    activationElement.Value = "";
                }
            }
        }


        /// <summary>
        /// Cached once found; while the SqlConnection element or its attribute is missing, every
        /// read rechecks the XML and returns null.
        /// </summary>
        public string SqlConnectionString
        {
            get
            {
                if (_sqlConnectionString != null)
                {
                    return _sqlConnectionString;
                }
                var xCache = _settings.Element("SeoTools")?.Element("SqlConnection");
                if (xCache != null)
                {
                    _sqlConnectionString = (string)xCache.Attribute("ConnectionString");
                }
                return _sqlConnectionString;
            }
        }
        #region GoogleAnalytics

        /// <summary>
        /// Same protect-and-encode scheme as CachedFingerPrint, under
        /// GoogleAnalytics/EncryptedRefreshToken. The setter creates missing elements, stores null
        /// as empty text and saves.
        /// </summary>
        public string GoogleAnalyticsRefreshToken
        {
            get
            {
                try
                {
                    var element = _settings.Element("SeoTools")?.Element("GoogleAnalytics")?.Element("EncryptedRefreshToken");
                    if (!string.IsNullOrEmpty(element?.Value))
                    {
                        return Encoding.Unicode.GetString(ProtectedData.Unprotect(Convert.FromBase64String(element.Value), ProtectEntropy, DataProtectionScope.CurrentUser));
                    }
                }
                catch (Exception)
                {
                    // Return null
                }
                return null;
            }
            set
            {
                var seoToolsElement = _settings.Element("SeoTools");
                if (seoToolsElement == null)
                {
                    return;
                }
                var googleAnalyticsElement = seoToolsElement.Element("GoogleAnalytics");
                if (googleAnalyticsElement == null)
                {
                    seoToolsElement.Add(googleAnalyticsElement = new XElement("GoogleAnalytics"));
                }
                var encryptedRefreshTokenElement = googleAnalyticsElement.Element("EncryptedRefreshToken");
                if (encryptedRefreshTokenElement == null)
                {
                    googleAnalyticsElement.Add(encryptedRefreshTokenElement = new XElement("EncryptedRefreshToken"));
                }
                encryptedRefreshTokenElement.Value = value != null ? Convert.ToBase64String(ProtectedData.Protect(Encoding.Unicode.GetBytes(value), ProtectEntropy, DataProtectionScope.CurrentUser)) : "";
                Save();
            }
        }

        /// <summary>
        /// An empty attribute is treated the same as a missing one and gives null; the client
        /// secret below follows the same rule.
        /// </summary>
        public string GoogleAnalyticsOAuthClientIdentifier
        {
            get
            {
                var attributeValue = _settings.Element("SeoTools")?.Element("GoogleAnalytics")?.Attribute("OAuthClientIdentifier");
                if (string.IsNullOrEmpty(attributeValue?.Value))
                {
                    return null;
                }
                return attributeValue.Value;
            }
        }

        public string GoogleAnalyticsOAuthClientSecret
        {
            get
            {
                var attributeValue = _settings.Element("SeoTools")?.Element("GoogleAnalytics")?.Attribute("OAuthClientSecret");
                if (string.IsNullOrEmpty(attributeValue?.Value))
                {
                    return null;
                }
                return attributeValue.Value;
            }
        }

        public bool GoogleAnalyticsStayAuthenticated
        {
            get
            {
                var attributeValue = _settings.Element("SeoTools")?.Element("GoogleAnalytics")?.Attribute("StayAuthenticated");
                // Compared after lowercasing, so "TRUE" counts as true here, unlike the root-level
                // flags above.
                return attributeValue?.Value.ToLower().Equals("true") == true;
            }
        }

        #endregion GoogleAnalytics

        #region TaskPaneWizard

        /// <summary>
        /// Returns the live Configurations element, creating TaskPaneWizard and Configurations when
        /// they are absent. Created nodes are not saved until something calls Save.
        /// </summary>
        public XElement TaskPaneWizardConfigurations
        {
            get
            {
                var seoTools = _settings.Element("SeoTools");
                if (seoTools == null)
                    throw new Exception("Node \"SeoTools\" is not found in the settings XML file");

                var taskPaneWizard = seoTools.Element("TaskPaneWizard");
                
                // TaskPaneWizard is shared with TaskPaneWizardSettings, so whichever getter runs
                // first creates it and the other reuses it.
                if (taskPaneWizard == null)
                {
                    taskPaneWizard = new XElement("TaskPaneWizard");
                    seoTools.Add(taskPaneWizard);
                }

                var configurations = taskPaneWizard.Element("Configurations");
                if (configurations != null)
                    return configurations;

                configurations = new XElement("Configurations");
                taskPaneWizard.Add(configurations);
                return configurations;
            }
        }

        /// <summary>
        /// Same find-or-create pattern as TaskPaneWizardConfigurations, for the Settings child of
        /// the same TaskPaneWizard node.
        /// </summary>
        public XElement TaskPaneWizardSettings
        {
            get
            {
                var seoTools = _settings.Element("SeoTools");
                if (seoTools == null)
                    throw new Exception("Node \"SeoTools\" is not found in the settings XML file");

                var taskPaneWizard = seoTools.Element("TaskPaneWizard");

                if (taskPaneWizard == null)
                {
                    taskPaneWizard = new XElement("TaskPaneWizard");
                    seoTools.Add(taskPaneWizard);
                }

                var settings = taskPaneWizard.Element("Settings");
                if (settings != null)
                    return settings;

                settings = new XElement("Settings");
                taskPaneWizard.Add(settings);
                return settings;
            }
        }

        #endregion

        #region Http Settings

        public HttpSettings GlobalHttpSettings
        {
            get
            {
                // Parsed once from HttpDownloader/GlobalSettings over a fresh HttpSettings and
                // kept until the setter replaces it.
                return _globalHttpSettings ?? (_globalHttpSettings =
                SeoTools.HttpSettings.Parse(
                    _settings.Element("SeoTools").GetOrBuildChildNodes("HttpDownloader", "GlobalSettings"),
                    new HttpSettings(), null));
            }
            // The cache becomes the given object itself, so later changes to that object are seen
            // by readers but reach the file only through another set.
            set
            {
                _globalHttpSettings = value;
                var xGlobalSettings = _settings.Element("SeoTools").GetOrBuildChildNodes("HttpDownloader", "GlobalSettings");
                // The old children and attributes are removed first so SerializeAsXml writes into
                // an empty element instead of adding to stale content.
                xGlobalSettings.RemoveAll();
                _globalHttpSettings.SerializeAsXml(xGlobalSettings);
                Save();
            }
        }

        /// <summary>
        /// The live per-use HTTP settings element; it is created on demand and not saved by this
        /// getter.
        /// </summary>
        public XElement HttpSettings
        {
            get { return _settings.Element("SeoTools").GetOrBuildChildNodes("HttpDownloader", "HttpSettings"); }
        }

        #endregion

        #region Spider

        /// <summary>
        /// Live collection for spider configurations, suitable as the configurations argument of
        /// SaveConfiguration.
        /// </summary>
        public XElement SpiderConfigurations
        {
            get { return _settings.Element("SeoTools").GetOrBuildChildNodes("Spider", "Configurations"); }
        }

        #endregion Spider

        #region Scrapers

        public XElement Scrapers
        {
            get { return _settings.Element("SeoTools").GetOrBuildChildNodes("Scrapers"); }
        }

        #endregion Scrapers

        #region Connectors
        /// <summary>
        /// Live Connectors element, also the source of the Api and WizardPath attributes read
        /// below.
        /// </summary>
        public XElement Connectors => this._settings.Element("SeoTools").GetOrBuildChildNodes("Connectors");
        /// <summary>
        /// Cached after the first successful read. A missing Api attribute falls back to a built-in
        /// absolute URI, and a present value that is not an absolute URI throws on every read
        /// because nothing is cached.
        /// </summary>
        public Uri ConnectorApiUrl
        {
            get
            {
                if (_connectorApiUrl != null)
                {
                    return _connectorApiUrl;
                }

                var urlValue = Connectors.Attribute("Api");

                if (urlValue == null)
                {
                    return _connectorApiUrl = new Uri(SeoToolsConfig.URL_CONNECTOR_API);
                }

                var urlString = urlValue.Value;
                if (Uri.TryCreate(urlString, UriKind.Absolute, out Uri url))
                {
                    return _connectorApiUrl = url;
                }

                throw new Exception($"Invalid connector API URL {urlString}");

            }
        }

        /// <summary>
        /// Used whenever the WizardPath attribute is absent; the placeholder in it is left as
        /// written and is not expanded here.
        /// </summary>
        const string ConnectorWizardPathDefault = "%home%\\connectors\\";
        public string ConnectorWizardPath => Connectors.Attribute("WizardPath")?.Value ?? ConnectorWizardPathDefault;
        #endregion

        #region String Builder

        /// <summary>
        /// Goes through Instance rather than this, which is the same object because the class has
        /// only one instance.
        /// </summary>
        public XElement StringBilderConfigurations => Instance.GetRoot().GetOrBuildChildNodes("StringGenerator", "Configurations");

        #endregion String Builder

        /// <summary>
        /// Saves configuration from the given session.
        /// </summary>
        public static bool SaveConfiguration(XElement configurations, Func<string, XElement> getConfigurationFunc, string defaultName = "")
        {
            // Save flow: collect the existing names, prompt the user for a name, let the caller
            // build the XML for that name, then replace any entry of the same name and write the
            // file. It returns false only when the prompt yields null, and in that case nothing
            // changes.
            var existNames = GetExistConfigurationsNames(configurations);
            var name = GetSavedConfigurationName(existNames, defaultName);
            if (name == null)
            {
                return false;
            }
            // The callback receives the chosen name and should put it in the Name attribute,
            // because ReplaceOrAddConfiguration matches on that attribute.
            var configuration = getConfigurationFunc(name);
            ReplaceOrAddConfiguration(configurations, configuration);
            return true;
        }
        /// <summary>
        /// Reads Name from every Configuration child through AttributeValueOrThrow, and an empty
        /// collection gives null rather than an empty array.
        /// </summary>
        static string[] GetExistConfigurationsNames(XElement xConfigurations)
        {
            var configurationsNames = xConfigurations.Elements(ConfigElementName)
                .Select(x => x.AttributeValueOrThrow(ConfigNameAttrName)).ToArray();
            if (configurationsNames.Length == 0)
            {
                configurationsNames = null;
            }
            return configurationsNames;
        }

        /// <summary>
        /// Shows a modal prompt prefilled with value and given the existing names, and returns the
        /// text the user confirmed.
        /// </summary>
        static string GetSavedConfigurationName(string[] configurationsNames, string value)
        {
            var uiController = new SeoTools.UI.WPF.Controllers.UIPromptController(
                "Save configuration", "Save configuration as?", value, false, configurationsNames);
            var name = uiController.Prompt();
            return name;
        }

        /// <summary>
        /// Replaces by name and saves: with entries A, B and C, saving a new B removes the old B
        /// and appends the new one, leaving A, C, B.
        /// </summary>
        static void ReplaceOrAddConfiguration(XElement xConfigurations, XElement xConfiguration)
        {
            var configurationName = xConfiguration.Attribute(ConfigNameAttrName)?.Value;
            // Searches every child element, not only Configuration ones, and removes just the
            // first match; a configuration without a Name matches the first child that also has
            // none.
            var existConfiguration = xConfigurations.Elements().FirstOrDefault(x => x.Attribute(ConfigNameAttrName)?.Value == configurationName);
            existConfiguration?.Remove();
            // Appending always puts the saved configuration last, so a replaced entry moves to the
            // end of the collection.
            xConfigurations.Add(xConfiguration);
            Instance.Save();
        }
    }
}
