/*
 * Turns an XML connector-suite definition into a Suite. Build reads the identity and version
 * attributes, inlines shared Resource blocks and creates the connectors. Init runs once, on
 * demand, and reads help, author, settings, authenticator and logo, then initializes every
 * connector. Settings are parameters whose values are loaded from and saved to a per-suite Setting
 * element in the global wizard settings. Authenticate and ShowSettings each hold their own lock,
 * so only one login and one settings dialog run at a time and other callers wait for its
 * outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CsQuery.ExtensionMethods;
using SeoTools.Connectors.Authenticators;
using SeoTools.UI;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.UI.TaskPaneWizard.Parameters;
using SeoTools.UI.TaskPaneWizard.Settings;
using SeoTools.UI.TaskPaneWizard.Views;
using SeoTools.Utils;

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
		/// <summary>
		/// Reads LogoBase64 on first access and caches the result, so reading it before Init has
		/// set LogoBase64 yields null for good.
		/// </summary>
		public Lazy<System.Drawing.Image> Logo { get; set; }
		public bool Initialized { get; set; }
		public bool IsFromDirectory { get; set; } = false;

		public string GitFileHash { get; set; }

		private readonly System.Threading.SemaphoreSlim _loginLock = new System.Threading.SemaphoreSlim(1, 1);

		public XElement XmlDefinition { get; set; }
		public static string HasUpdates;

		protected Suite()
		{
			Logo = new Lazy<System.Drawing.Image>(() =>
			{
				if (LogoBase64 == null) return null;
				return DrawingUtils.ImageFromBase64(LogoBase64.Trim());
			});
		}

		/// <summary>
		/// Runs Init first so the connector is ready, and returns null for an unknown identifier
		/// instead of throwing.
		/// </summary>
		public AbstractConnector GetInitializedConnector(string identifier)
		{
			Init();
			return Connectors.ContainsKey(identifier) ? Connectors[identifier] : null;
		}

		/// <summary>
		/// Only the cheap attributes and the connectors are built here; the rest waits for Init.
		/// "Id" takes precedence over "Identifier", and a definition with neither throws.
		/// </summary>
		public static Suite Build(XElement xmlDefinition, bool HideVersionWarnings = false)
		{
			var result = new Suite
			{
				RequireVersion = xmlDefinition.AttributeValueOrDefault<string>("RequireVersion"),
				CustomIconId = xmlDefinition.AttributeValueOrDefault<string>("LoginButton"),
				Identifier =
					xmlDefinition.AttributeValueOrDefault<string>("Id") ??
					xmlDefinition.AttributeValueOrThrow<string>("Identifier"),
				XmlDefinition = xmlDefinition
			};

			// Throws when the suite needs a newer add-in, e.g. RequireVersion "5.2" against an
			// installed 5.1; a malformed version string makes the Version constructor throw as
			// well.
			if (result.RequireVersion != null && !HideVersionWarnings &&
			    new Version(result.RequireVersion) > SeoToolsFunctions.VERSION_INSTALLED)
				throw new Exception($"Connector suite '{result.Identifier}' requires version {result.RequireVersion} of SeoTools for Excel.");

			result.Hidden = result.XmlDefinition.AttributeValueOrDefault<bool>("Hidden");
			result.Title = result.XmlDefinition.AttributeValueOrDefault("Title", result.Identifier);
			result.Category = result.XmlDefinition.AttributeValueOrDefault<string>("Category");

			// The Resources block is detached first so its own Resource definitions are not
			// treated as placeholders. Each placeholder Resource elsewhere is then replaced by the
			// children of the definition with the same id.
			var rXResources = result.XmlDefinition.Element("Resources");
			if (rXResources != null)
			{
				rXResources.Remove();
				foreach (var xResource in rXResources.Elements("Resource").ToList())
				{
					var id = xResource.AttributeValueOrDefault<string>("Id") ??
					         xResource.AttributeValueOrThrow<string>("Identifier");
					foreach (var rXResource in result.XmlDefinition.Descendants("Resource").Where(e =>
						(e.AttributeValueOrDefault<string>("Id") ?? e.AttributeValueOrThrow<string>("Identifier")).Equals(id)).ToList())
					{
						rXResource.ReplaceWith(xResource.Elements());
					}
				}

				// Any Resource element still present here had no matching definition.
				if (result.XmlDefinition.Descendants("Resource").Any())
					throw new Exception($"Unmatched resources in connector suite '{result.Identifier}'.");
			}

			Func<XElement, AbstractConnector> factory = (e) => ConnectorFactory.Build(e, result);

			// Every child element whose name ends in "Connector" goes through the factory. Null
			// results are dropped, and when identifiers repeat the first one wins.
			var connectors = xmlDefinition.Elements().Where(e => e.Name.LocalName.EndsWith("Connector")).Select(factory).ToList();
			result.Connectors = connectors.Where(e => e != null).GroupBy(e => e.Identifier).Select((e) => e.First()).ToDictionary(e => e.Identifier);
			// The suite is sponsored only when it has at least one connector, all of them are
			// RestConnector, and one sponsored prefix starts every non-empty UrlTemplate.
			// Connectors without a template don't affect the prefix test.
			result.IsSponsored = result.Connectors.Any() &&
				result.Connectors.All(e => e.Value is RestConnector) &&
				SeoToolsConfig.SPONSORED_CONNECTORS.Any(f => result.Connectors.Where(e => !string.IsNullOrEmpty((e.Value as RestConnector).UrlTemplate)).All(e => (e.Value as RestConnector).UrlTemplate.Trim().StartsWith(f)));

			return result;
		}

		public void Init()
		{
			// Later calls return at once, so the XML is parsed and the connectors are initialized
			// only once.
			if (Initialized) return;

			// "HelpTooltip" takes precedence over "HelpText".
			HelpText = XmlDefinition.AttributeValueOrDefault<string>("HelpTooltip", XmlDefinition.AttributeValueOrDefault<string>("HelpText"));
			HelpUrl = XmlDefinition.AttributeValueOrDefault<string>("HelpUrl");

			var authorXml = XmlDefinition.Element("Author");
			if (authorXml != null)
			{
				AuthorName = authorXml.AttributeValueOrDefault<string>("Name");
				AuthorUrl = authorXml.AttributeValueOrDefault<string>("Url");
			}
			SourceUrl = XmlDefinition.AttributeValueOrDefault<string>("SourceUrl");
			RazorFunctions = XmlDefinition.ChildValueOrDefault<string>("RazorFunctions");
			var paramFactory = new ParameterFactory();
			Settings = XmlDefinition.GetElements("Settings.*")
				.Select(e => paramFactory.Create(e))
				.ToList();
			// Stored values are applied right after the parameters are created, before the
			// connectors initialize.
			_LoadSettings();
			var rXSettings = XmlDefinition.Element("Settings");
			if (rXSettings != null)
			{
				SettingsHelpUrl = rXSettings.AttributeValueOrDefault<string>("HelpUrl");
				SettingsHelpText = rXSettings.AttributeValueOrDefault<string>("HelpText");
			}
			// Only the first element ending in "Authenticator" is used. If there is none,
			// Authenticator stays null, which Authenticate treats as no login needed.
			Authenticator = XmlDefinition.Elements().Where(e => e.Name.LocalName.EndsWith("Authenticator"))
				.Select(e => AuthenticatorFactory.Build(e, this)).FirstOrDefault();
			LogoBase64 = XmlDefinition.ChildValueOrDefault<string>("Logo");

			Connectors.ForEach((e) => e.Value.Init());

			Initialized = true;
		}

		/// <summary>
		/// Hidden connectors get no wizard view, and the views are sorted by title.
		/// </summary>
		public List<TaskPaneWizardView> GetWizardViews() => Connectors.Values.Where(e => !e.Hidden).Select(e => e.GetWizardView()).OrderBy(e => e.Title).ToList();

		private TaskPaneWizardCommand _authorCommand;
		/// <summary>
		/// Commands are created once and cached. Each getter returns null when its command does not
		/// apply; here that is when there is no author name or the suite is sponsored.
		/// </summary>
		public TaskPaneWizardCommand GetAuthorCommand() => !string.IsNullOrEmpty(AuthorName) && !IsSponsored ? _authorCommand = _authorCommand ?? new TaskPaneWizardCommand
		{
			Title = $"Created by {AuthorName}",
			CommandHandler = (wizard, _) =>
			{
				SeoToolsUtils.OpenWebpage(AuthorUrl);
			}
		} : null;

		private TaskPaneWizardCommand _helpCommand;
		public TaskPaneWizardCommand GetHelpCommand() => !string.IsNullOrEmpty(HelpUrl) ? _helpCommand = _helpCommand ?? new TaskPaneWizardCommand
		{
			Title = HelpText ?? "Help",
			CommandHandler = (wizard, _) =>
			{
				SeoToolsUtils.OpenWebpage(HelpUrl);
			}
		} : null;

		private TaskPaneWizardCommand _settingsCommand;
		public TaskPaneWizardCommand GetSettingsCommand() => Settings.Any() ? _settingsCommand = _settingsCommand ?? new TaskPaneWizardCommand
		{
			Title = "Settings",
			CommandHandler = (wizard, _) =>
			{
				ShowSettings();
			}
		} : null;

		private TaskPaneWizardCommand _sourceCommand;
		public TaskPaneWizardCommand GetSourceCommand() => !string.IsNullOrEmpty(SourceUrl) ? _sourceCommand = _sourceCommand ?? new TaskPaneWizardCommand
		{
			Title = "Edit on GitHub",
			CommandHandler = (wizard, _) =>
			{
				SeoToolsUtils.OpenWebpage(SourceUrl);
			}
		} : null;

		/// <summary>
		/// Settings are validated first, which may open the settings dialog. Returns false when the
		/// login is cancelled.
		/// </summary>
		public async System.Threading.Tasks.Task<bool> Authenticate(System.Threading.CancellationTokenSource cancellationTokenSource)
		{
			ValidateSettings();
			var auth = Authenticator;
			if (auth == null) return true;
			if (!auth.IsAuthenticated())
			{
				// Only one caller runs the login. A caller that finds the lock taken falls through
				// to the lock below, waits for that login to finish and reports its outcome.
				if (_loginLock.Wait(0))
				{
					try
					{
						await auth.Login(cancellationTokenSource);
					}
					catch (CancelledException)
					{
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

			return true;
		}

		/// <summary>
		/// Returns false when the dialog is accepted, saved and pushed into connector defaults.
		/// Returns true when it is cancelled and the stored values are reloaded to discard edits.
		/// If another thread holds the lock, no dialog opens: the call waits, then returns whether
		/// validation errors remain.
		/// </summary>
		public bool ShowSettings(string error = null)
		{
			if (System.Threading.Monitor.TryEnter(this))
			{
				try
				{
					var controller = new SettingsController(new ParameterControllerFactory(), Settings, Title, error, SettingsHelpText, SettingsHelpUrl);
					if (controller.ShowDialog())
					{
						_SaveSettings();
						UpdateDefaultValuesFromSettings();
						return false;
					}
					_LoadSettings();
					return true;
				}
				finally
				{
					System.Threading.Monitor.Exit(this);
				}
			}

			lock (this)
			{
				return _ValidateSettings().Any();
			}
		}

		/// <summary>
		/// Copies a setting's values into every connector parameter whose DefaultSettings names
		/// that setting's identifier; unknown names are skipped.
		/// </summary>
		private void UpdateDefaultValuesFromSettings()
		{
			foreach (var connector in Connectors)
			{
				foreach (var parameter in connector.Value.Parameters)
				{
					if (parameter.DefaultSettings != null)
					{
						var settings = Settings.FirstOrDefault(e => e.Identifier == parameter.DefaultSettings);
						if (settings != null)
						{
							parameter.UpdateDefaultValue(settings);
						}
					}
				}
			}
		}

		/// <summary>
		/// Keeps reopening the settings dialog with the joined error texts until validation passes
		/// (true) or the user cancels (false).
		/// </summary>
		public bool ValidateSettings()
		{
			var errors = _ValidateSettings();
			if (errors.Any())
			{
				var message = string.Join(Environment.NewLine, errors.Select(e => e.ErrorText).ToArray());
				if (ShowSettings(message)) return false;
				return ValidateSettings();
			}
			return true;
		}

		/// <summary>
		/// Each setting appends the errors for its current values to the shared list; an empty list
		/// means valid.
		/// </summary>
		private List<ValidationError> _ValidateSettings()
		{
			var errors = new List<ValidationError>();
			Settings.Each((e, i) =>
			{ e.ValidateValues(errors, e.GetValues()); });

			return errors;
		}

		/// <summary>
		/// Finds this suite's Setting element by Id, creating and appending it when absent, so
		/// callers always receive an element.
		/// </summary>
		public XElement GetXmlSetting()
		{
			var xml = SeoToolsSettings.Instance.TaskPaneWizardSettings;
			var rXSetting = xml.Elements("Setting").FirstOrDefault(e => e.Attribute("Id").Value.Equals(Identifier));
			if (rXSetting == null)
			{
				rXSetting = new XElement("Setting", new XAttribute("Id", Identifier));
				xml.Add(rXSetting);
			}

			return rXSetting;
		}
		/// <summary>
		/// Reset runs first so values missing from the stored XML fall back to defaults rather than
		/// keeping earlier edits.
		/// </summary>
		private void _LoadSettings()
		{
			var rSetting = GetXmlSetting();
			Settings.ForEach(e =>
			{
				e.Reset();
				if (rSetting != null) e.LoadConfig(rSetting);
			});
		}

		private void _SaveSettings()
		{
			var _ = SeoToolsSettings.Instance.TaskPaneWizardSettings;
			var rSetting = GetXmlSetting();
			// Each parameter's saved config replaces its earlier element or is added, then the
			// whole settings store is written.
			Settings.ForEach(e => rSetting.ReplaceOrAdd(e.SaveConfig()));
			SeoToolsSettings.Instance.Save();
		}

		/// <summary>
		/// Pairs each setting's identifier with only the first of its values.
		/// </summary>
		public List<KeyValuePair<string, object>> GetSettings() => Settings.Select(parameter => new KeyValuePair<string, object>(parameter.Identifier, parameter.GetValues()[0])).ToList();
	}
}
