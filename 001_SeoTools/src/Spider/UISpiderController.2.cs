#nullable enable

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using Microsoft.Win32;
using SeoTools.Spider.Columns;
using SeoTools.Tracking;
using SeoTools.UI.WPF.Controllers;
using SeoTools.Utils;
using SeoToolsUI.MVVM;
using SeoToolsUI.Spider;
using SeoToolsUI.Spider.Modes;

using SeoToolsUI.ViewModels;
using UIHttpSettingsController = SeoTools.UI.WPF.Controllers.UIHttpSettingsController;
using UITextController = SeoTools.UI.WPF.Controllers.UITextController;

namespace SeoTools.Spider {
	/// <summary>
	/// Copies values between the dialog's view model and SpiderSettings and stores named
	/// configurations as Configuration elements in the SpiderConfigurations XML.
	/// </summary>
	public class UISpiderController : UI.RefEdit.IModalWindowController {
		#region Fields

		private readonly IColumnsFactory _columnsFactory;
		private readonly ColumnsController _columnsController;
		private readonly UI.RefEdit.ModalWindowWithRefEditController _modalRefEditController;
		private readonly UISpiderModel _model;
		private SpiderSettings _settings;
		private UISpiderWindow? _window;

		#endregion Fields

		#region Constructors

		public UISpiderController(IEnumerable<ColumnMetadata> columnMetadata, IControllersFactory controllersFactory, IColumnsFactory columnsFactory) {
			if (columnMetadata == null) {
				throw new ArgumentNullException(nameof(columnMetadata));
			}
			if (controllersFactory == null) {
				throw new ArgumentNullException(nameof(controllersFactory));
			}
			_columnsFactory = (columnsFactory ?? throw new ArgumentNullException(nameof(columnsFactory)));
			_columnsController = new ColumnsController(columnMetadata, controllersFactory, null);
			_settings = new SpiderSettings(true);

			_modalRefEditController = new UI.RefEdit.ModalWindowWithRefEditController(this);

			var model = new UISpiderModel(new DelegateCommand(_ => ExecuteLaunch(), null), new DelegateCommand(_ => CloseWindow(false), null), new DelegateCommand(_ => ExecuteHttpSettings(), null), new DelegateCommand(_ => SaveModel(), null), new DelegateCommand(_ => ExecuteLoad(), null), new DelegateCommand(_ => ExecuteReset(), null));

			// These canExecute lambdas read _model when evaluated, and _model is only assigned
			// further down.
			var spiderMode = new UISpiderMode(new DelegateCommand(_ => ExecuteIncludeFilters(), _ => _model.Mode == SpiderMode.Spider), new DelegateCommand(_ => ExecuteExcludeFilters(), _ => _model.Mode == SpiderMode.Spider));
			model.SpiderMode = spiderMode;

			var listMode = new UIListMode(new DelegateCommand(_ => ExecuteBrowse(), _ => _model.Mode == SpiderMode.List));
			model.ListMode = listMode;

			var workbookMode = new UIWorkbookMode();
			workbookMode.Select = new DelegateCommand(_ => ExecuteSelectWorkbook(), _ => _model.Mode == SpiderMode.Workbook);
			model.WorkbookMode = workbookMode;

			model.Columns = _columnsController.Model;

			_model = model;
			// Runs after _model is set, because it writes into the mode sub-models created above.
			ResetModel();
		}

		/// <summary>
		/// Returns the same settings instance the dialog edited, or null when the dialog ends
		/// without a true result.
		/// </summary>
		public async Task<ISpiderSettings?> ConfigureAsync() {
			if (await _modalRefEditController.ShowDialog() == true) {
				return _settings;
			}
			else {
				return null;
			}
		}

		#endregion Constructors

		#region Methods

		private void ExecuteBrowse() {
			var openFileDialog = new OpenFileDialog();
			if (openFileDialog.ShowDialog() is true) {
				_model.ListMode.ListPath = openFileDialog.FileName;
			}
		}

		/// <summary>
		/// Cancelling the range pick keeps the previous address.
		/// </summary>
		private async void ExecuteSelectWorkbook() {
			try {
				var workbookMode = _model.WorkbookMode;
				workbookMode.Address = await _modalRefEditController.SelectAsync(_model.WorkbookMode.Address);
			}
			catch (OperationCanceledException) {
			}
		}

		private async void ExecuteLaunch() {
			await LaunchAsync();
		}

		/// <summary>
		/// The window closes with true only after validation, preparation of every column and, if
		/// requested, a successful save. A failed save leaves the dialog open, with _settings
		/// already updated from the form.
		/// </summary>
		private async Task LaunchAsync() {
			if (!ValidateModel()) {
				return;
			}

			var columns = _columnsController.GetColumns();
			if (!await LoadColumnsAsync(columns)) {
				return;
			}

			Tracker.Track("SeoToolsUI_Spider_UISpiderController_ExecuteLaunch", null, 1);

			// Must come before SaveSettings, which serialises _settings, not the form.
			SaveColumns();
			if (_model.SaveConfiguration && !SaveSettings()) {
				return;
			}
			CloseWindow(true);
		}

		private bool ValidateModel() {
			switch (_model.Mode) {
				case SpiderMode.Spider: {
						string url = _model.SpiderMode.Url.Trim();
						if (string.IsNullOrWhiteSpace(url) || !Uri.TryCreate(url, UriKind.Absolute, out _)) {
							MessageBox.Show("Please enter a valid URL.");
							return false;
						}
						break;
					}
				case SpiderMode.List: {
						string listPath = _model.ListMode.ListPath;
						if (string.IsNullOrEmpty(listPath) || !File.Exists(listPath)) {
							MessageBox.Show("Please select an existing list file.");
							return false;
						}
						break;
					}
				case SpiderMode.Workbook: {
						if (string.IsNullOrEmpty(_model.WorkbookMode.Address)) {
							MessageBox.Show("Please select a workbook range.");
							return false;
						}
						break;
					}
			}

			// Applies to every mode.
			if (!_model.Columns.SelectedColumns.Any()) {
				MessageBox.Show("Please select at least one column.");
				return false;
			}
			return true;
		}

		private void ExecuteHttpSettings() {
			// Uses the global settings when this crawl has none. A null result means cancel and
			// keeps the current value.
			var httpSettingsController = new UIHttpSettingsController(_settings.HttpSettings ?? SeoToolsSettings.Instance.GlobalHttpSettings, false, false, false, false, false, UIHttpSettings.UIResultMode.List);
			var httpSettings = httpSettingsController.Show();
			if (httpSettings != null) {
				_settings.HttpSettings = httpSettings;
			}
		}

		private void ExecuteIncludeFilters() {
			_settings.IncludeFilters = SelectFilters(_settings.IncludeFilters, "Include", "SpiderUrl");
		}

		private void ExecuteExcludeFilters() {
			_settings.ExcludeFilters = SelectFilters(_settings.ExcludeFilters, "Exclude", "SpiderUrl");
		}

		private void ExecuteLoad() {
			var settings = LoadSettings();
			if (settings != null) {
				// Replaces filters and HTTP settings as well, which the form does not show.
				_settings = settings;
				ResetModel();
			}
		}

		private void ExecuteReset() {
			// Also discards filters and HTTP settings.
			_settings = new SpiderSettings(true);
			ResetModel();
		}

		private List<Filter> SelectFilters(IReadOnlyCollection<Filter>? filters, string windowTitle, string displayName) {
			string text;
			if (filters is null) {
				text = string.Empty;
			}
			else {
				text = string.Join(Environment.NewLine, filters.Select(f => f.Expr).ToArray());
			}
			string old = text;
			// Repeats until every line becomes a Filter. On an exception the dialog reopens with
			// the user's last text, so edits are not lost. Blank and whitespace-only lines are
			// dropped.
			while (true) {
				var uiTextController = new UITextController(windowTitle, displayName);
				old = uiTextController.ShowDialog(old, text);
				try {
					return old.Split(new[] { Environment.NewLine }, StringSplitOptions.None)
						.Select(f => f.Trim())
						.Where(f => !string.IsNullOrEmpty(f))
						.Select(f => new Filter {
							Expr = f
						}).ToList();
				}
				catch (Exception ex) {
					SeoToolsUtils.HandleException("Invalid Filter Expression", null, ex, null, true);
				}
			}
		}

		private async Task<bool> LoadColumnsAsync(IEnumerable<Column> columns) {
			foreach (var column in columns) {
				Tracker.Track("SeoToolsUI_Spider_UISpiderController_ExecuteLaunch" + column.GetType().Name, null, 1);
				// Stops at the first column whose Prepare returns false; later columns are not
				// prepared.
				if (!await column.Prepare()) {
					return false;
				}
			}
			return true;
		}

		public bool? ShowDialog() {
			var spiderWindow = new UISpiderWindow();
			spiderWindow.DataContext = _model;
			_window = spiderWindow;

			return WindowFactory.PrepareOwnedWindow(_window).ShowDialog();
		}

		public void Close() {
			// _window is only set by ShowDialog, so this and CloseWindow need it to have run
			// first.
			_window.Close();
		}

		private void CloseWindow(bool dialogResult) {
			_window.DialogResult = dialogResult;
			_window.Close();
		}

		private void ResetModel() {
			_model.ReportName = _settings.ReportName;
			_model.Mode = _settings.CurrentMode;

			var spiderMode = _model.SpiderMode;
			spiderMode.Url = _settings.Url;
			spiderMode.IsLimitSearchTotalEnabled = _settings.SearchTotal.HasValue;
			// With no limit the field still shows 100, but SaveColumns stores null while the
			// checkbox is off, so null survives the round trip.
			spiderMode.LimitSearchTotal = _settings.SearchTotal.GetValueOrDefault(100);
			spiderMode.IsLimitSearchDepthEnabled = _settings.SearchDepth.HasValue;
			spiderMode.LimitSearchDepth = _settings.SearchDepth.GetValueOrDefault(1);
			spiderMode.AreExternalLinksIgnored = _settings.IgnoreExternalLinks;

			var listMode = _model.ListMode;
			listMode.ListPath = _settings.ListPath;

			var workbookMode = _model.WorkbookMode;
			workbookMode.Address = _settings.WorkbookAddress;

			_columnsController.SetColumns(_settings.SelectedColumns);
		}

		private void SaveColumns() {
			_settings.ReportName = _model.ReportName;
			_settings.CurrentMode = _model.Mode;

			var spiderMode = _model.SpiderMode;
			_settings.Url = spiderMode.Url;
			_settings.SearchTotal = spiderMode.IsLimitSearchTotalEnabled ? spiderMode.LimitSearchTotal : default(int?);
			_settings.SearchDepth = spiderMode.IsLimitSearchDepthEnabled ? spiderMode.LimitSearchDepth : default(int?);
			_settings.IgnoreExternalLinks = spiderMode.AreExternalLinksIgnored;

			var listMode = _model.ListMode;
			_settings.ListPath = listMode.ListPath;

			var workbookMode = _model.WorkbookMode;
			_settings.WorkbookAddress = workbookMode.Address;

			_settings.SelectedColumns = _columnsController.GetColumns().ToList();
		}

		private void SaveModel() {
			// Saves without validation or column preparation.
			SaveColumns();
			SaveSettings();
		}

		private SpiderSettings? LoadSettings() {
			XElement spiderConfigurations = SeoToolsSettings.Instance.SpiderConfigurations;

			XElement[] configurationsArray = spiderConfigurations.Elements("Configuration").ToArray();
			// Rename and delete are saved at once, so they persist even when the user then cancels
			// the load.
			var uiSelectDialogController = new UISelectDialogController("Load Configuration", configurationsArray.Select(c => c.Attribute("name")?.Value), (index, name) => {
				var attribute = spiderConfigurations.Elements("Configuration").ElementAt(index).Attribute("name");
				if (attribute != null) {
					attribute.Value = name;
					SeoToolsSettings.Instance.Save();
				}
			}, index => {
				spiderConfigurations.Elements("Configuration").ElementAt(index).Remove();
				SeoToolsSettings.Instance.Save();
			});
			int? selectedIndex = uiSelectDialogController.Select();

			if (!selectedIndex.HasValue) {
				return null;
			}

			// Indexes the live Configuration list, which no longer holds any entries removed in
			// the dialog, as the rename and delete callbacks do.
			var restoreDate = spiderConfigurations.Elements("Configuration").ElementAt(selectedIndex.Value);

			var settings = new SpiderSettings(false);
			// A configuration without an HttpSettings element leaves this null, so the HTTP
			// settings dialog falls back to the global settings.
			settings.HttpSettings = restoreDate.Element("HttpSettings") != null ? new HttpSettings() : null;

			var reportName = restoreDate.Element("ReportName");
			if (reportName != null) {
				settings.ReportName = reportName.Value;
			}

			SpiderMode currentMode = SpiderMode.Spider;
			var currentModeElement = restoreDate.Element("CurrentMode");
			if (currentModeElement != null) {
				// On failure TryParse sets currentMode to the enum's default value, not the Spider
				// assigned above. Parsing ignores case because SaveConfiguration writes the mode
				// name in lower case.
				Enum.TryParse(currentModeElement.Value, true, out currentMode);
			}
			settings.CurrentMode = currentMode;
			// Only the saved mode's fields are restored, since SaveModeConfiguration writes only
			// those; the other modes keep the values of SpiderSettings(false).
			switch (currentMode) {
				case SpiderMode.Spider: {
						var url = restoreDate.Element("Url");
						if (url != null) {
							settings.Url = url.Value;
						}

						var searchTotal = restoreDate.Element("SearchTotal");
						if (searchTotal != null) {
							// "unlimited" maps to no limit; "250" gives 250, and any other
							// non-numeric text makes int.Parse throw.
							settings.SearchTotal = searchTotal.Value.Equals("unlimited") ? default(int?) : int.Parse(searchTotal.Value);
						}

						var searchDepth = restoreDate.Element("SearchDepth");
						if (searchDepth != null) {
							settings.SearchDepth = searchDepth.Value.Equals("unlimited") ? default(int?) : int.Parse(searchDepth.Value);
						}

						var ignoreExternalLinks = restoreDate.Element("IgnoreExternalLinks");
						if (ignoreExternalLinks != null) {
							// Only the exact lower-case "true" written on save counts as true;
							// "True" reads as false.
							settings.IgnoreExternalLinks = ignoreExternalLinks.Value.Equals("true");
						}

						settings.IncludeFilters = XmlUtils.GetElements(restoreDate, "IncludeFilters/Filter", null).Select(Filter.ReadXml).ToList();
						settings.ExcludeFilters = XmlUtils.GetElements(restoreDate, "ExcludeFilters/Filter", null).Select(Filter.ReadXml).ToList();
						break;
					}
				case SpiderMode.List: {
						var listPath = restoreDate.Element("ListPath");
						if (listPath != null) {
							settings.ListPath = listPath.Value;
						}
						break;
					}
				case SpiderMode.Workbook: {
						var workbookAddress = restoreDate.Element("WorkbookAddress");
						if (workbookAddress != null) {
							settings.WorkbookAddress = workbookAddress.Value;
						}
						break;
					}
			}

			var httpSettings = restoreDate.Element("HttpSettings");
			if (httpSettings != null) {
				settings.HttpSettings.DeserializeFromXml(httpSettings);
			}

			var columns = restoreDate.Element("Columns");
			if (columns == null) {
				return settings;
			}

			foreach (var element in columns.Elements("Column")) {
				// A missing name goes to CanCreate as an empty string; types the factory cannot
				// create are skipped without notice.
				string type = element.Attribute("name")?.Value ?? string.Empty;
				if (_columnsFactory.CanCreate(type)) {
					var column = _columnsFactory.Create(type);
					settings.SelectedColumns.Add(column);
					column.LoadConfiguration(element);
				}
			}

			return settings;
		}

		private bool SaveSettings() {
			// The name chosen for the configuration goes into its name attribute; ReportName is
			// stored as its own element.
			return SeoToolsSettings.SaveConfiguration(SeoToolsSettings.Instance.SpiderConfigurations, SaveConfiguration, _settings.ReportName);
		}

		private XElement SaveConfiguration(string configurationName) {
			var applicationRestore = new XElement("Configuration"
				, new XAttribute("name", configurationName)
					, new XElement("ReportName", _settings.ReportName)
					, new XElement("CurrentMode", _settings.CurrentMode.ToString().ToLower()));
			SaveModeConfiguration(applicationRestore, _settings);
			SaveHttpSettings(applicationRestore, _settings);
			SaveColumnsConfiguration(applicationRestore, _settings);
			return applicationRestore;
		}

		private void SaveModeConfiguration(XElement applicationRestore, ISpiderSettings settings) {
			switch (settings.CurrentMode) {
				case SpiderMode.Spider:
					SaveSpiderConfiguration(applicationRestore, settings);
					break;
				case SpiderMode.List:
					applicationRestore.Add(new XElement("ListPath", settings.ListPath));
					break;
				case SpiderMode.Workbook:
					applicationRestore.Add(new XElement("WorkbookAddress", settings.WorkbookAddress));
					break;
			}
		}

		private void SaveSpiderConfiguration(XElement applicationRestore, ISpiderSettings settings) {
			XmlUtils.ReplaceOrAdd(applicationRestore, new XElement("Url", settings.Url));
			XmlUtils.ReplaceOrAdd(applicationRestore, new XElement("SearchTotal", settings.SearchTotal?.ToString() ?? "unlimited"));
			XmlUtils.ReplaceOrAdd(applicationRestore, new XElement("SearchDepth", settings.SearchDepth?.ToString() ?? "unlimited"));
			XmlUtils.ReplaceOrAdd(applicationRestore, new XElement("IgnoreExternalLinks", settings.IgnoreExternalLinks ? "true" : "false"));
			// Empty filter lists are not written.
			if (settings.IncludeFilters != null && settings.IncludeFilters.Any()) {
				XmlUtils.ReplaceOrAdd(applicationRestore, new XElement("IncludeFilters", settings.IncludeFilters.Select(f => f.WriteXml())));
			}
			if (settings.ExcludeFilters != null && settings.ExcludeFilters.Any()) {
				XmlUtils.ReplaceOrAdd(applicationRestore, new XElement("ExcludeFilters", settings.ExcludeFilters.Select(f => f.WriteXml())));
			}
		}

		private void SaveHttpSettings(XElement applicationRestore, ISpiderSettings settings) {
			if (settings.HttpSettings != null) {
				var httpSettings = new XElement("HttpSettings");
				settings.HttpSettings.SerializeAsXml(httpSettings);
				XmlUtils.ReplaceOrAdd(applicationRestore, httpSettings);
			}
		}

		private void SaveColumnsConfiguration(XElement applicationRestore, ISpiderSettings settings) {
			var columns = new XElement("Columns");
			foreach (IColumn column in settings.SelectedColumns) {
				columns.Add(column.SaveConfiguration());
			}
			XmlUtils.ReplaceOrAdd(applicationRestore, columns);
		}

		#endregion Methods
	}
}
