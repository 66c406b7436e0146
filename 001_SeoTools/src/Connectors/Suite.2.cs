using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CsQuery.ExtensionMethods;
using RestSharp.Extensions;
using SeoTools.Connectors.Authenticators;
using SeoTools.UI;
using SeoTools.Utils;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.UI.TaskPaneWizard.Parameters;
using SeoTools.UI.TaskPaneWizard.Settings;
using SeoTools.UI.TaskPaneWizard.Views;
using System.Threading.Tasks;
using System.Threading;
using System.Drawing;

namespace SeoTools.Connectors
{
    public class Suite
    {
        public string Identifier { get; set; }
        public string Title { get; set; }
        public string Category { get; set; }
        public string RequireVersion { get; set; }
        public bool IsCustomIcon { get; set; }
        public string CustomIconId { get; set; }
        public string AuthorName { get; set; }
        public string AuthorUrl { get; set; }
        public string HelpText { get; set; }
        public string HelpUrl { get; set; }
        public string SourceUrl { get; set; }
        public bool Hidden { get; set; }
        public IDictionary<string, AbstractConnector> Connectors { get; set; }
        public List<IParameter> Settings { get; set; }
        public string SettingsHelpText { get; set; }
        public string SettingsHelpUrl { get; set; }
        public bool IsSponsored { get; set; }
        public string HasUpdate { get; set; }
        public string RazorFunctions { get; set; }
        public AbstractAuthenticator Authenticator { get; set; }
        public string LogoBase64 { get; set; }
        public Lazy<Image> Logo { get; set; }
        public bool Initialized { get; set; }
        public static string HasUpdates = null;
        public string GitFileHash { get; set; }

        private readonly SemaphoreSlim _loginLock = new SemaphoreSlim(1, 1);

        public XElement XmlDefinition { get; set; }

        private TaskPaneWizardCommand _AuthorCommand;
        private TaskPaneWizardCommand _helpCommand;
        private TaskPaneWizardCommand _settingsCommand;
        private TaskPaneWizardCommand _sourceCommand;

        /// <summary>
        /// Logo decodes LogoBase64 on first read and Lazy keeps that result, so a read before Init
        /// sets LogoBase64 stays null.
        /// </summary>
        protected Suite()
        {
            Logo = new Lazy<Image>(() =>
            {
                if (LogoBase64 == null)
                {
                    return null;
                }
                return DrawingUtils.ImageFromBase64(LogoBase64.Trim());
            });
        }

        /// <summary>
        /// Runs Init first, so the returned connector has been initialized. An unknown identifier
        /// gives null rather than throwing.
        /// </summary>
        public AbstractConnector GetInitializedConnector(string identifier)
        {
            Init();
            if (!Connectors.ContainsKey(identifier))
            {
                return null;
            }
            return Connectors[identifier];
        }

        /// <summary>
        /// Build a suite instance from an xml definition
        /// </summary>
        /// <param name="xmlDefinition">The xml definition</param>
        /// <param name="HideVersionWarnings">Should version incompatibilities be skipped (true) or throw an exception (false)</param>
        /// <returns>A suite</returns>
        /// <exception cref="Exception">when a version incompatibility occurs and $hideVersionWarnings is false</exception>
        public static Suite Build(XElement xmlDefinition, bool HideVersionWarnings = false)
        {
            // Identifier falls back to the title attribute and throws only when both are absent.
            var suite = new Suite
            {
                RequireVersion = xmlDefinition.AttributeValueOrDefault<string>("require_version"),
                CustomIconId = xmlDefinition.AttributeValueOrDefault<string>("custom_icon_id"),
                Identifier = xmlDefinition.AttributeValueOrDefault<string>("identifier") ??
                             xmlDefinition.AttributeValueOrThrow<string>("title", false),
                XmlDefinition = xmlDefinition,
            };

            // sanity check on version compatibilities
            if (suite.RequireVersion != null &&
                new Version(suite.RequireVersion) > SeoToolsFunctions.ayg)
            {
                if (!HideVersionWarnings)
                {
                    throw new Exception(
                        "Suite \"" + suite.Identifier + "\" requires SEO Tools " + suite.RequireVersion);
                }
            }

            suite.Title = xmlDefinition.AttributeValueOrDefault<string>("title", suite.Identifier);
            suite.Category = xmlDefinition.AttributeValueOrDefault<string>("category");
            suite.Hidden = xmlDefinition.AttributeValueOrDefault("hidden", false);

            var overwritesRoot = xmlDefinition.Element("overwrites");
            if (overwritesRoot != null)
            {
                // The block is detached before searching, so its own overwrite children are
                // neither matched as placeholders nor counted by the check below.
                overwritesRoot.Remove();

                var overwrites = overwritesRoot
                    .Elements("overwrite")
                    .ToList();

                foreach (var o in overwrites)
                {
                    var identifier = o.AttributeValueOrDefault<string>("identifier") ??
                                     o.AttributeValueOrThrow<string>("title", false);

                    var connectorXml = xmlDefinition
                        .Descendants("overwrite")
                        .Where(
                            a => (a.AttributeValueOrDefault<string>("identifier") ??
                                  a.AttributeValueOrThrow<string>("title", false))
                                 .Equals(identifier)
                        )
                        .ToList();

                    foreach (var c in connectorXml)
                    {
                        // Each placeholder in the definition is swapped for the child elements of
                        // the matching overwrite. A placeholder can only be replaced once, because
                        // it leaves the tree.
                        c.ReplaceWith(o.Elements());
                    }
                }

                // validation
                // Check the overwrites and see if one can't be found.
                if (xmlDefinition.Descendants("overwrite").Any()) {
                    throw new Exception(
                        "Suite \"" + suite.Identifier + "\" defines an overwrite without a source connector in the source"
                    );
                }
            }

            var connectors = xmlDefinition.Elements()
                .Where(a => a.Name.LocalName.EndsWith("connector"))
                .Select(a => ConnectorFactory.Build(a, suite));

            // Null builds are dropped. For duplicate identifiers the first connector in document
            // order wins, without an error.
            suite.Connectors = new Dictionary<string, AbstractConnector>(connectors
                .Where(a => a != null)
                .GroupBy(a => a.Identifier)
                .Select(a => a.First())
                .ToDictionary(a => a.Identifier, a => a));
            // An empty suite is never sponsored. Every connector must be a RestConnector whose
            // trimmed UrlTemplate starts with one shared excluded path.
            suite.IsSponsored = suite.Connectors.Any() && suite.Connectors.All(a => a.Value is RestConnector) &&
                                SeoToolsConfig.ExcludedPaths.Any(a =>
                                    suite.Connectors.All(b => (b.Value as RestConnector).UrlTemplate.Trim().StartsWith(a)));

            return suite;
        }

        /// <summary>
        /// Runs once; later calls return at once. Settings must exist before LoadValues fills them
        /// from the saved configuration.
        /// </summary>
        public void Init()
        {
            if (Initialized)
            {
                return;
            }

            // helptext takes precedence over help_text.
            HelpText = XmlDefinition.AttributeValueOrDefault<string>("helptext", XmlDefinition.AttributeValueOrDefault<string>("help_text"));
            HelpUrl = XmlDefinition.AttributeValueOrDefault<string>("helpurl");
            SourceUrl = XmlDefinition.AttributeValueOrDefault<string>("sourceurl");
            LogoBase64 = XmlDefinition.ChildValueOrDefault<string>("embedded_image");
            RazorFunctions = XmlDefinition.ChildValueOrDefault<string>("razor_functions");


            var paramFactory = new ParameterFactory();
            var settingsXml = XmlDefinition.Element("settings");
            var header = XmlDefinition.Element("header");
            AuthorName = header?.AttributeValueOrDefault<string>("authorname");
            AuthorUrl = header?.AttributeValueOrDefault<string>("authorurl");

            SettingsHelpUrl = settingsXml?.AttributeValueOrDefault<string>("helpurl");
            SettingsHelpText = settingsXml?.AttributeValueOrDefault<string>("helptext");

            Settings = XmlDefinition.GetElements("settings")
                .Select(paramFactory.Create)
                .ToList();
            LoadValues();
            Authenticator = XmlDefinition.Elements()
                .Where(a => a.Name.LocalName.EndsWith("authenticator"))
                .Select(a => AuthenticatorFactory.Build(a, this))
                .FirstOrDefault();

            // Connectors are initialized only after the suite's own settings and authenticator are
            // set up.
            Connectors.ForEach(a => a.Value.Init());

            Initialized = true;
        }

        public List<TaskPaneWizardView> GetWizardViews()
        {
            return Connectors
                .Values
                .Where(a => !a.Hidden)
                .Select(a => a.GetWizardView())
                .OrderBy(a => a.Title)
                .ToList();
        }

        /// <summary>
        /// Commands are built on first call and cached, so titles and handlers reflect the values
        /// at that moment. The author command is withheld for sponsored suites.
        /// </summary>
        public TaskPaneWizardCommand GetAuthorCommand()
        {
            if (!String.IsNullOrEmpty(AuthorName) && !IsSponsored)
            {
                return _AuthorCommand ?? (_AuthorCommand = new TaskPaneWizardCommand()
                {
                    Title = "Author: " + AuthorName,
                    CommandHandler = delegate { SeoToolsUtils.OpenUrl(AuthorUrl); },
                });
            }
            return null;
        }

        public TaskPaneWizardCommand GetHelpCommand()
        {
            if (!String.IsNullOrEmpty(HelpUrl))
            {
                return _helpCommand ?? (_helpCommand = new TaskPaneWizardCommand()
                {
                    Title = HelpText ?? "Help",
                    CommandHandler = delegate { SeoToolsUtils.OpenUrl(HelpUrl); },
                });
            }
            return null;
        }


        public TaskPaneWizardCommand GetSettingsCommand()
        {
            if (Settings.Any())
            {
                return _settingsCommand ?? (_settingsCommand = new TaskPaneWizardCommand()
                {
                    Title = "Settings",
                    CommandHandler = delegate { ShowSettings(); },
                });
            }
            return null;
        }

        public TaskPaneWizardCommand GetSourceCommand()
        {
            if (!String.IsNullOrEmpty(SourceUrl))
            {
                return _sourceCommand ?? (_sourceCommand = new TaskPaneWizardCommand()
                {
                    Title = "Goto source",
                    CommandHandler = delegate { SeoToolsUtils.OpenUrl(SourceUrl); },
                });
            }
            return null;
        }

        /// <summary>
        /// Settings are validated first, which may open the settings dialog. A suite without an
        /// authenticator, or one already signed in, succeeds at once.
        /// </summary>
        public async Task<bool> Authenticate(CancellationTokenSource cancellationTokenSource)
        {
            ValidateSettings();

            var auth = Authenticator;
            if (auth == null)
            {
                return true;
            }

            if (auth.IsAuthenticated())
            {
                return true;
            }

            // Only the caller that takes the lock runs Login. A concurrent caller skips it, and
            // the lock below makes it wait before reading the result.
            if (_loginLock.Wait(0))
            {
                try
                {
                    await auth.Login(cancellationTokenSource);
                }
                catch (CancelledException)
                {
                    // A cancelled login reports false. Other exceptions from Login propagate.
                    return false;
                }
                finally
                {
                    _loginLock.Release();
                }
            }

            await _loginLock.WaitAsync();
            try
            {
                return auth.IsAuthenticated();
            }
            finally
            {
                _loginLock.Release();
            }
        }

        /// <summary>
        /// Returns false when the dialog was confirmed and saved. Returns true when it was
        /// cancelled or, if the lock is busy, when validation errors remain.
        /// </summary>
        public bool ShowSettings(string error = null)
        {
            if (Monitor.TryEnter(this))
            {
                try
                {
                    var settings = new SettingsController(new ParameterControllerFactory(), Settings, Title, error,
                        SettingsHelpText, SettingsHelpUrl);
                    if (settings.ShowDialog())
                    {
                        SaveValues();
                        return false;
                    }
                    else
                    {
                        // Cancelling reloads the stored values, discarding edits made in the
                        // dialog.
                        LoadValues();
                        return true;
                    }
                }
                finally
                {
                    Monitor.Exit(this);
                }
            }

            // Another caller is already showing the dialog or logging in. Wait for it, then report
            // the current validation state without a dialog.
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                return GetValidationErrors().Any();
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }

        }

        /// <summary>
        /// Repeats the dialog while errors remain and the user keeps saving. Returns true only when
        /// no errors are left; a cancel returns false.
        /// </summary>
        public bool ValidateSettings()
        {
            List<ValidationError> errors = GetValidationErrors();

            if (errors.Any())
            {
                var error = String.Join(Environment.NewLine, errors.Select(a => a.ErrorText).ToArray());
                if (!ShowSettings(error))
                {
                    // Saved values are validated again, so each failed save opens the dialog once
                    // more.
                    return ValidateSettings();
                }

                return false;
            }

            return true;
        }

        private List<ValidationError> GetValidationErrors()
        {
            List<ValidationError> errors = new List<ValidationError>();
            Settings.Each((a, i) => a.ValidateValues(errors, a.GetValues()));
            return errors;
        }

        /// <summary>
        /// Always returns an element. A missing suite entry is created and attached to the shared
        /// settings without saving them.
        /// </summary>
        public XElement GetXmlSetting()
        {
            var setting = SeoToolsSettings.Instance.TaskPaneWizardSettings;
            var suite =
                setting
                    .Elements("suite")
                    .FirstOrDefault(a => a.Attribute("identifier").Value.Equals(Identifier));
            if (suite == null)
            {
                suite = new XElement("suite", new XAttribute("identifier", Identifier));
                setting.Add(suite);
            }

            return suite;
        }

        private void LoadValues()
        {
            var xml = GetXmlSetting();
            foreach (var a in Settings)
            {
                // Reset first so a parameter absent from the stored entry falls back to its
                // default instead of keeping an earlier value.
                a.Reset();
                if (xml != null)
                {
                    a.LoadConfig(xml);
                }
            }
        }

        private void SaveValues()
        {
            var settings = SeoToolsSettings.Instance;
            var xml = settings.TaskPaneWizardSettings;
            XElement suite = GetXmlSetting();
            foreach (var a in Settings)
            {
                // Each parameter's saved element replaces its previous one in the suite entry, so
                // repeated saves do not accumulate duplicates.
                suite.ReplaceOrAdd(a.SaveConfig());
            }
            settings.Save();
        }

        public List<KeyValuePair<string, object>> GetSettings()
        {
            // Only the first value of each parameter is returned, so every parameter must yield at
            // least one value.
            return Settings.Select(a => new KeyValuePair<string, object>(a.Identifier, a.GetValues()[0])).ToList();
        }
    }
}
