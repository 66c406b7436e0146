/*
 * Runs the crawl setup dialog. ConfigureAsync shows the window through the RefEdit-aware modal
 * controller and returns the filled SpiderSettings only when the dialog closes with true;
 * otherwise it returns null. State lives in two places, the bound UISpiderModel and the
 * SpiderSettings object, and UpdateModelFromSettings and UpdateSettingsFromModel copy it between
 * them. Filters and HTTP options skip the model and are written into the settings directly. Named
 * setups are stored as Configuration XML elements in the shared SeoToolsSettings and read back
 * into a new SpiderSettings. Generate runs validation, column preparation, the model-to-settings
 * copy and an optional save in that order before closing.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace SeoTools.Spider
{
    public class UISpiderController : UI.RefEdit.IModalWindowController
    {
        /// <summary>
        /// Creates column instances by name when a saved configuration is loaded.
        /// </summary>
        private readonly Columns.IColumnsFactory _columnsFactory;
        private readonly Columns.ColumnsController _columnsController;
        private readonly UI.RefEdit.ModalWindowWithRefEditController _modalWithRefEditController;
        /// <summary>
        /// Set by ShowDialog; both Close methods need it to be set first.
        /// </summary>
        private SeoToolsUI.Spider.UISpiderWindow _view;
        private readonly SeoToolsUI.Spider.UISpiderModel _model;
        /// <summary>
        /// Not readonly: Load and Reset replace the whole object, and the model is then refreshed
        /// from the new one.
        /// </summary>
        private SpiderSettings _spiderSettings;

        public UISpiderController(System.Collections.Generic.IEnumerable<SeoTools.Spider.Columns.ColumnMetadata> columnMetadata, SeoTools.Spider.Columns.IControllersFactory controllersFactory, SeoTools.Spider.Columns.IColumnsFactory columnsFactory)
        {
            if (columnMetadata == null)
            {
                throw new System.ArgumentNullException("columnMetadata");
            }
            if (controllersFactory == null)
            {
                throw new System.ArgumentNullException("controllersFactory");
            }
            this._columnsFactory = columnsFactory ?? throw new System.ArgumentNullException("columnsFactory");
            this._columnsController = new SeoTools.Spider.Columns.ColumnsController(columnMetadata, controllersFactory);
            this._modalWithRefEditController = new SeoTools.UI.RefEdit.ModalWindowWithRefEditController(this);
            // These starting settings are copied into the model at the end of the constructor, so
            // the form opens showing them.
            this._spiderSettings = new SpiderSettings(true);
            // The six commands are passed in order as generate, cancel, HTTP settings, save, load
            // and reset.
            this._model = new SeoToolsUI.Spider.UISpiderModel(new SeoToolsUI.MVVM.DelegateCommand(async delegate (object _)
            {
                await this.Generate();
            }), new SeoToolsUI.MVVM.DelegateCommand(delegate (object _)
            {
                this.Close(false);
            }), new SeoToolsUI.MVVM.DelegateCommand(delegate (object _)
            {
                this.SetHttpSettings();
            }), new SeoToolsUI.MVVM.DelegateCommand(delegate (object _)
            {
                this.Save();
            }), new SeoToolsUI.MVVM.DelegateCommand(delegate (object _)
            {
                this.Load();
            }), new SeoToolsUI.MVVM.DelegateCommand(delegate (object _)
            {
                this.Reset();
            }))
            {
                // Each mode's commands can execute only while that mode is selected. So the
                // include and exclude filters work only in Spider mode, the list browse only in
                // List mode and range selection only in Workbook mode.
                SpiderMode = new SeoToolsUI.Spider.Modes.UISpiderMode(new SeoToolsUI.MVVM.DelegateCommand(delegate (object _)
                {
                    this.IncludeLinks();
                }, (object _) => _model.Mode == SeoToolsUI.Spider.SpiderMode.Spider), new SeoToolsUI.MVVM.DelegateCommand(delegate (object _)
                {
                    this.ExcludeLinks();
                }, (object _) => _model.Mode == SeoToolsUI.Spider.SpiderMode.Spider)),
                ListMode = new SeoToolsUI.Spider.Modes.UIListMode(new SeoToolsUI.MVVM.DelegateCommand(delegate (object _)
                {
                    this.SelectListPath();
                }, (object _) => _model.Mode == SeoToolsUI.Spider.SpiderMode.List)),
                WorkbookMode = new SeoToolsUI.Spider.Modes.UIWorkbookMode()
                {
                    Select = new SeoToolsUI.MVVM.DelegateCommand(delegate (object _)
                    {
                        this.SelectWorkbookUrls();
                    }, (object _) => _model.Mode == SeoToolsUI.Spider.SpiderMode.Workbook)
                },
                Columns = this._columnsController.Model
            };
            this.UpdateModelFromSettings();
        }

        public async Task<SeoTools.Spider.ISpiderSettings> ConfigureAsync()
        {
            bool? latest = await Utils.ExcelTaskUtil.FixSyncContext(this._modalWithRefEditController.ShowDialog());
            // A null or false dialog result both give null. On true, the same settings instance
            // last filled by Generate is returned, not a copy.
            return latest.GetValueOrDefault() ? this._spiderSettings : null;
        }

        private void SelectListPath()
        {
            var dialog = new Microsoft.Win32.OpenFileDialog();
            // A false or null result from the file dialog leaves ListPath as it was.
            if (dialog.ShowDialog().GetValueOrDefault())
            {
                this._model.ListMode.ListPath = dialog.FileName;
            }
        }

        private async void SelectWorkbookUrls()
        {
            try
            {
                var workbookModel = this._model.WorkbookMode;
                // The current address is offered as the starting selection. Cancelling the pick
                // throws OperationCanceledException, which is swallowed so the address stays
                // unchanged.
                var address = await Utils.ExcelTaskUtil.FixSyncContext(this._modalWithRefEditController.SelectAsync(this._model.WorkbookMode.Address));
                workbookModel.Address = address;
            }
            catch (System.OperationCanceledException)
            {
            }
        }

        private void SetHttpSettings()
        {
            // The editor starts from this crawl's own HTTP settings, or from the global ones when
            // none are set yet. A null result keeps the previous value. An accepted result gives
            // the crawl its own settings, which are then saved with it.
            var controller = new SeoTools.UI.WPF.Controllers.UIHttpSettingsController(this._spiderSettings.HttpSettings ?? SeoTools.SeoToolsSettings.Instance.GlobalHttpSettings);
            var settings = controller.Show();
            if (settings != null)
            {
                this._spiderSettings.HttpSettings = settings;
            }
        }

        private void IncludeLinks()
        {
            this._spiderSettings.IncludeFilters = ShowFilters(this._spiderSettings.IncludeFilters, "Specify urls to include in spider using regular expressions:", "Include urls");
        }

        private void ExcludeLinks()
        {
            this._spiderSettings.ExcludeFilters = ShowFilters(this._spiderSettings.ExcludeFilters, "Specify urls to exclude in spider using regular expressions:", "Exclude urls");
        }

        private System.Collections.Generic.List<SeoTools.Utils.Filter> ShowFilters(System.Collections.Generic.IReadOnlyCollection<SeoTools.Utils.Filter> currentFilters, string description, string title)
        {
            // Existing filters are shown one expression per line; null shows an empty box.
            string initValue = currentFilters != null ? string.Join(Environment.NewLine, currentFilters.Select(f => f.Expr).ToArray()) : "";
            var currentValue = initValue;
            // Loops until the entered text converts. If building a filter throws, the error is
            // reported and the dialog reopens with the text just entered. initValue stays the text
            // the dialog first opened with.
            while (true)
            {
                var controller = new SeoTools.UI.WPF.Controllers.UITextController(description, title);
                currentValue = controller.ShowDialog(currentValue, initValue);
                try
                {
                    // Lines are trimmed and blank ones dropped, so the lines "a.*", an empty line
                    // and " /blog " give two filters, "a.*" and "/blog". An empty box gives an
                    // empty list, not null.
                    return currentValue.Split(new[] { Environment.NewLine }, StringSplitOptions.None).Select(f => f.Trim()).Where(f => !System.String.IsNullOrEmpty(f)).Select(f => new SeoTools.Utils.Filter { Expr = f }).ToList();
                }
                catch (Exception ex)
                {
                    SeoTools.Utils.SeoToolsUtils.Error("Invalid regular expression", ex: ex);
                }
            }
        }

        private async Task Generate()
        {
            // Each step below can return early and leave the dialog open for correction.
            if (!this.Validate())
            {
                return;
            }

            var columns = this._columnsController.GetColumns();
            // Columns are prepared before any settings are written, so a column that declines
            // preparation leaves the settings untouched.
            var prepareResult = await this.PrepareColumns(columns);
            if (!prepareResult)
            {
                return;
            }

            // Settings are copied only after the checks pass, so SaveConfiguration and the
            // returned result both see the screen values.
            this.UpdateSettingsFromModel();
            if (this._model.SaveConfiguration)
            {
                // A save that returns false keeps the dialog open instead of starting the crawl.
                if (!this.SaveConfiguration())
                {
                    return;
                }
            }

            this.Close(true);
        }

        private bool Validate()
        {
            // Only the inputs of the selected mode are checked; the other modes' fields may be
            // blank. The first failing rule shows its message and returns false.
            string address;
            switch (this._model.Mode)
            {
                case SeoToolsUI.Spider.SpiderMode.Spider:
                    address = this._model.SpiderMode.Url.Trim();
                    if (string.IsNullOrWhiteSpace(address) || !Uri.TryCreate(address, UriKind.Absolute, out _))
                    {
                        System.Windows.MessageBox.Show("Enter a valid Url.");
                        return false;
                    }
                    break;
                case SeoToolsUI.Spider.SpiderMode.List:
                    // The list file must exist when Generate runs; its contents are not read here.
                    if (string.IsNullOrEmpty(this._model.ListMode.ListPath) || !System.IO.File.Exists(this._model.ListMode.ListPath))
                    {
                        System.Windows.MessageBox.Show("Enter a list with your urls.");
                        return false;
                    }
                    break;
                case SeoToolsUI.Spider.SpiderMode.Workbook:
                    // The workbook address is only checked for being non-empty, not parsed.
                    if (string.IsNullOrEmpty(this._model.WorkbookMode.Address))
                    {
                        System.Windows.MessageBox.Show("Enter or select an Excel cell(s) address.");
                        return false;
                    }
                    break;
            }

            if (string.IsNullOrWhiteSpace(this._model.ReportName))
            {
                System.Windows.MessageBox.Show("Enter a report name.");
                return false;
            }

            if (!this._model.Columns.SelectedColumns.Any())
            {
                System.Windows.MessageBox.Show("Select at least one column.");
                return false;
            }

            return true;
        }

        private async Task<bool> PrepareColumns(System.Collections.Generic.IEnumerable<SeoTools.Spider.Columns.Column> columns)
        {
            // Columns prepare one after another. The first that returns false stops the loop, so
            // later columns are not prepared. An empty sequence gives true.
            foreach (var column in columns)
            {
                if (!await column.Prepare())
                {
                    return false;
                }
            }

            return true;
        }

        private void UpdateModelFromSettings()
        {
            // Pushes the settings into the model and the column list; it runs after construction,
            // Load and Reset.
            this._model.ReportName = this._spiderSettings.ReportName;
            this._model.Mode = (SeoToolsUI.Spider.SpiderMode)this._spiderSettings.CurrentMode;
            this._model.SpiderMode.Url = this._spiderSettings.Url;
            this._model.SpiderMode.IsLimitSearchTotalEnabled = this._spiderSettings.SearchTotal.HasValue;
            // A missing limit shows as an unchecked box with a fallback value. SearchTotal null
            // gives the box off with 100 in the field; SearchDepth null gives it off with 1.
            this._model.SpiderMode.LimitSearchTotal = this._spiderSettings.SearchTotal ?? 100;
            this._model.SpiderMode.IsLimitSearchDepthEnabled = this._spiderSettings.SearchDepth.HasValue;
            this._model.SpiderMode.LimitSearchDepth = this._spiderSettings.SearchDepth ?? 1;
            this._model.SpiderMode.AreExternalLinksIgnored = this._spiderSettings.IgnoreExternalLinks;
            this._model.ListMode.ListPath = this._spiderSettings.ListPath;
            this._model.WorkbookMode.Address = this._spiderSettings.WorkbookAddress;
            this._columnsController.SetColumns(this._spiderSettings.SelectedColumns);
        }

        private void UpdateSettingsFromModel()
        {
            // Filters and HTTP settings are not copied here, because their commands write into the
            // settings directly.
            this._spiderSettings.ReportName = this._model.ReportName;
            this._spiderSettings.CurrentMode = (SpiderMode)this._model.Mode;

            this._spiderSettings.Url = this._model.SpiderMode.Url;
            // A limit whose box is unchecked becomes null and its typed value is dropped.
            // Unchecking the total with 250 typed stores null, and reopening shows 100.
            this._spiderSettings.SearchTotal = this._model.SpiderMode.IsLimitSearchTotalEnabled ? this._model.SpiderMode.LimitSearchTotal : default(int?);
            this._spiderSettings.SearchDepth = this._model.SpiderMode.IsLimitSearchDepthEnabled ? this._model.SpiderMode.LimitSearchDepth : default(int?);
            this._spiderSettings.IgnoreExternalLinks = this._model.SpiderMode.AreExternalLinksIgnored;

            this._spiderSettings.ListPath = this._model.ListMode.ListPath;

            this._spiderSettings.WorkbookAddress = this._model.WorkbookMode.Address;

            // ToList takes a new list of the currently selected columns.
            this._spiderSettings.SelectedColumns = this._columnsController.GetColumns().ToList();
        }

        private void Save()
        {
            // The model is copied first so the saved configuration reflects what is on screen; the
            // dialog stays open.
            this.UpdateSettingsFromModel();
            this.SaveConfiguration();
        }

        private void Load()
        {
            var settings = this.LoadConfiguration();
            // Null means the picker was cancelled; the current settings are kept.
            if (settings == null)
            {
                return;
            }

            this._spiderSettings = settings;
            this.UpdateModelFromSettings();
        }

        private void Reset()
        {
            // Fresh settings drop the filters and HTTP settings as well, and the model is then
            // refilled from them.
            this._spiderSettings = new SpiderSettings(true);
            this.UpdateModelFromSettings();
        }

        private void Close(bool result)
        {
            // DialogResult must be set before Close for the modal result to be true or false. This
            // needs the window that ShowDialog created.
            this._view.DialogResult = result;
            this._view.Close();
        }

        private bool SaveConfiguration()
        {
            // Passes the stored configuration collection, GetConfiguration as the element builder
            // and the report name. The name the builder receives becomes the Name attribute, and
            // the bool result lets Generate abort.
            return SeoTools.SeoToolsSettings.SaveConfiguration(SeoTools.SeoToolsSettings.Instance.SpiderConfigurations, this.GetConfiguration, this._spiderSettings.ReportName);
        }

        private System.Xml.Linq.XElement GetConfiguration(string name)
        {
            // Builds a Configuration element holding ReportName, the lowercase Mode, the active
            // mode's inputs, optional HttpSettings and Columns. A lowercase mode such as
            // "workbook" reads back because LoadConfiguration parses it case-insensitively.
            var xConfiguration = new System.Xml.Linq.XElement("Configuration");
            xConfiguration.Add(new System.Xml.Linq.XAttribute("Name", name));
            xConfiguration.Add(new System.Xml.Linq.XElement("ReportName", this._spiderSettings.ReportName));
            xConfiguration.Add(new System.Xml.Linq.XElement("Mode", this._spiderSettings.CurrentMode.ToString().ToLower()));
            this.AddModeConfiguration(xConfiguration, this._spiderSettings);
            this.AddHttpConfiguration(xConfiguration, this._spiderSettings);
            this.AddColumnsConfiguration(xConfiguration, this._spiderSettings);
            return xConfiguration;
        }

        private void AddModeConfiguration(System.Xml.Linq.XElement xConfiguration, SeoTools.Spider.ISpiderSettings settings)
        {
            // Only the active mode's inputs are stored, so a setup saved in List mode keeps no
            // URL, limits or filters.
            switch (settings.CurrentMode)
            {
                case SpiderMode.Spider:
                    this.AddSpiderConfiguration(xConfiguration, settings);
                    break;
                case SpiderMode.List:
                    xConfiguration.Add(new System.Xml.Linq.XElement("ListPath", settings.ListPath));
                    break;
                case SpiderMode.Workbook:
                    xConfiguration.Add(new System.Xml.Linq.XElement("WorkbookAddress", settings.WorkbookAddress));
                    break;
            }
        }

        private void AddSpiderConfiguration(System.Xml.Linq.XElement xConfiguration, SeoTools.Spider.ISpiderSettings settings)
        {
            Utils.XmlUtils.ReplaceOrAdd(xConfiguration, new System.Xml.Linq.XElement("Url", settings.Url));
            // Missing limits are stored as the literal text "null" and booleans as "true" or
            // "false", the forms LoadConfiguration checks for. A total of 250 is written as "250".
            Utils.XmlUtils.ReplaceOrAdd(xConfiguration, new System.Xml.Linq.XElement("SearchTotal", settings.SearchTotal != null ? settings.SearchTotal.Value.ToString() : "null"));
            Utils.XmlUtils.ReplaceOrAdd(xConfiguration, new System.Xml.Linq.XElement("SearchDepth", settings.SearchDepth != null ? settings.SearchDepth.Value.ToString() : "null"));
            Utils.XmlUtils.ReplaceOrAdd(xConfiguration, new System.Xml.Linq.XElement("IgnoreExternalLinks", settings.IgnoreExternalLinks ? "true" : "false"));

            // Null or empty filter sets write no element.
            if (settings.IncludeFilters != null && settings.IncludeFilters.Any())
            {
                Utils.XmlUtils.ReplaceOrAdd(xConfiguration, new System.Xml.Linq.XElement("Include", settings.IncludeFilters.Select(f => f.WriteXml())));
            }

            if (settings.ExcludeFilters != null && settings.ExcludeFilters.Any())
            {
                Utils.XmlUtils.ReplaceOrAdd(xConfiguration, new System.Xml.Linq.XElement("Exclude", settings.ExcludeFilters.Select(f => f.WriteXml())));
            }
        }

        private void AddHttpConfiguration(System.Xml.Linq.XElement xConfiguration, SeoTools.Spider.ISpiderSettings settings)
        {
            // No element is written when the crawl has no HTTP settings of its own. Loading such a
            // setup leaves HttpSettings as the SpiderSettings constructor set it.
            if (settings.HttpSettings == null)
            {
                return;
            }

            var xHttp = new System.Xml.Linq.XElement("HttpSettings");
            settings.HttpSettings.SerializeAsXml(xHttp);
            Utils.XmlUtils.ReplaceOrAdd(xConfiguration, xHttp);
        }

        private void AddColumnsConfiguration(System.Xml.Linq.XElement xConfiguration, SeoTools.Spider.ISpiderSettings settings)
        {
            var xColumns = new System.Xml.Linq.XElement("Columns");
            foreach (var column in settings.SelectedColumns)
            {
                // Each column writes its own element, which by default is a Column element with a
                // Name attribute and a Header.
                xColumns.Add(column.SaveConfiguration());
            }

            Utils.XmlUtils.ReplaceOrAdd(xConfiguration, xColumns);
        }

        private SeoTools.Spider.SpiderSettings LoadConfiguration()
        {
            // Rename and delete act on this live collection and save it at once, whether or not a
            // configuration is then loaded.
            var xConfigurations = SeoTools.SeoToolsSettings.Instance.SpiderConfigurations;

            // A snapshot taken before the picker opens; the rename and delete callbacks index into
            // this list, and a delete removes its entry so that it follows the picker's list.
            var xs = xConfigurations.Elements("Configuration").ToList();

            var selectController = new UI.WPF.Controllers.UISelectDialogController(
                "Load configuration",
                xs.Select(e => e.Attribute("Name")?.Value),
                (index, name) =>
                {
                    var xName = xs.ElementAt(index).Attribute("Name");
                    // An element without a Name attribute cannot be renamed, and the call does
                    // nothing.
                    if (xName == null)
                    {
                        return;
                    }

                    xName.Value = name;
                    SeoTools.SeoToolsSettings.Instance.Save();
                },
                index =>
                {
                    xs.ElementAt(index).Remove();
                    xs.RemoveAt(index);
                    SeoTools.SeoToolsSettings.Instance.Save();
                });

            var selectedItemIndex = selectController.Select();
            if (!selectedItemIndex.HasValue)
            {
                return null;
            }

            var settings = new SeoTools.Spider.SpiderSettings(false);
            // The chosen index is applied to a fresh enumeration of the stored elements, which no
            // longer holds any removed by the delete callback.
            var xConfiguration = xConfigurations.Elements("Configuration").ElementAt(selectedItemIndex.Value);

            var xReportName = xConfiguration.Element("ReportName");
            if (xReportName != null)
            {
                settings.ReportName = xReportName.Value;
            }

            // With no Mode element the setup loads as Spider; matching ignores case.
            var currentMode = SeoTools.Spider.SpiderMode.Spider;
            var xMode = xConfiguration.Element("Mode");
            if (xMode != null)
            {
                Enum.TryParse(xMode.Value, true, out currentMode);
            }
            settings.CurrentMode = currentMode;

            // Only the active mode's elements are read, mirroring AddModeConfiguration.
            switch (currentMode)
            {
                case SeoTools.Spider.SpiderMode.Spider:
                    var xUrl = xConfiguration.Element("Url");
                    if (xUrl != null)
                    {
                        settings.Url = xUrl.Value;
                    }
                    var xSearchTotal = xConfiguration.Element("SearchTotal");
                    if (xSearchTotal != null)
                    {
                        // "null" restores no limit; any other text is parsed as an int.
                        settings.SearchTotal = xSearchTotal.Value.Equals("null") ? null : (int?)int.Parse(xSearchTotal.Value);
                    }
                    var xSearchDepth = xConfiguration.Element("SearchDepth");
                    if (xSearchDepth != null)
                    {
                        settings.SearchDepth = xSearchDepth.Value.Equals("null") ? null : (int?)int.Parse(xSearchDepth.Value);
                    }
                    var xIgnoreExternalLinks = xConfiguration.Element("IgnoreExternalLinks");
                    if (xIgnoreExternalLinks != null)
                    {
                        // Only the exact text "true" enables it; anything else reads as false.
                        settings.IgnoreExternalLinks = xIgnoreExternalLinks.Value.Equals("true");
                    }

                    // Reads the filters from the Include and Exclude elements written on save,
                    // each through Filter.ReadXml.
                    settings.IncludeFilters = SeoTools.Utils.XmlUtils.GetElements(xConfiguration, "Include.Filter").Select(SeoTools.Utils.Filter.ReadXml).ToList();
                    settings.ExcludeFilters = SeoTools.Utils.XmlUtils.GetElements(xConfiguration, "Exclude.Filter").Select(SeoTools.Utils.Filter.ReadXml).ToList();
                    break;
                case SeoTools.Spider.SpiderMode.List:
                    var xListPath = xConfiguration.Element("ListPath");
                    if (xListPath != null)
                    {
                        settings.ListPath = xListPath.Value;
                    }
                    break;
                case SeoTools.Spider.SpiderMode.Workbook:
                    var xAddress = xConfiguration.Element("WorkbookAddress");
                    if (xAddress != null)
                    {
                        settings.WorkbookAddress = xAddress.Value;
                    }
                    break;
            }

            var xHttpSettings = xConfiguration.Element("HttpSettings");
            if (xHttpSettings != null)
            {
                settings.HttpSettings = new SeoTools.HttpSettings();
                settings.HttpSettings.DeserializeFromXml(xHttpSettings);
            }

            var xColumns = xConfiguration.Element("Columns");
            // A setup without a Columns element keeps whatever column list the new settings
            // started with.
            if (xColumns == null)
            {
                return settings;
            }

            foreach (var xColumn in xColumns.Elements("Column"))
            {
                // Columns whose name is missing or unknown to the factory are skipped, so a setup
                // listing an unavailable column still loads without it.
                var name = xColumn.Attribute("Name")?.Value ?? string.Empty;
                if (!this._columnsFactory.CanCreate(name))
                {
                    continue;
                }

                var column = this._columnsFactory.Create(name);
                // The column is added first, then LoadConfiguration restores its saved fields such
                // as Header.
                settings.SelectedColumns.Add(column);
                column.LoadConfiguration(xColumn);
            }

            return settings;
        }

        public bool? ShowDialog()
        {
            // A new window is created on each call, bound to the same model, and kept in _view for
            // the Close methods.
            this._view = new SeoToolsUI.Spider.UISpiderWindow { DataContext = this._model };

            return SeoTools.UI.WPF.Controllers.WindowFactory.SetupWindow(this._view).ShowDialog();
        }

        public void Close()
        {
            // Unlike Close(bool), this leaves DialogResult untouched.
            this._view.Close();
        }
    }
}
