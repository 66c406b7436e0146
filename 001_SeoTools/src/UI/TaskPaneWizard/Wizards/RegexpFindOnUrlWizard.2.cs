using System.Threading;
using System.Threading.Tasks;
using SeoTools.UI.TaskPaneWizard.Parameters.Button;
using SeoTools.UI.TaskPaneWizard.Parameters.CheckBox;
using SeoTools.UI.TaskPaneWizard.Parameters.Numeric;
using SeoTools.UI.TaskPaneWizard.Parameters.TextBox;
using SeoTools.Utils;
using SeoToolsUI.ViewModels.UIHttpSettings;

namespace SeoTools.UI.TaskPaneWizard.Wizards
{
    /// <summary>
    /// Wizard that downloads a URL and searches it with a regular expression. Its values are passed
    /// by position, so the parameter order below is load-bearing.
    /// </summary>
    public class RegexpFindOnUrlWizard : TaskPaneWizard
    {
        public override string Identifier => "regex_findonurl";

        public override string Title => "Regexp find on URL";

        public override bool RequirePro => true;

        public override string CustomIconId => string.Empty;

        public override bool IsSponsored => false;

        public override System.Collections.Generic.IEnumerable<SeoTools.UI.TaskPaneWizard.Views.TaskPaneWizardView> GetViews()
        {
	        var regexpFindOnUrlWizardView = new SeoTools.UI.TaskPaneWizard.Views.TaskPaneWizardView
            {
                Title = "URL settings",
                Identifier = SeoTools.Utils.WizardIdentifiers.WIZARD_URL_SETTINGS,
                HelpText = "",
                RequirePro = true
            };
            regexpFindOnUrlWizardView.Parameters.Add(new SeoTools.UI.TaskPaneWizard.Parameters.TextBox.TextBoxParameter
            {
                Title = "URL",
                Identifier = "url",
                HelpTooltip = "",
                HelpUrl = "",
                Required = true
            });
            regexpFindOnUrlWizardView.Parameters.Add(new SeoTools.UI.TaskPaneWizard.Parameters.TextBox.TextBoxParameter
            {
                Title = "Regular Expression",
                Identifier = "regexp",
                HelpTooltip = "",
                HelpUrl = "",
                Required = true
            });
            // Maximum is int.MaxValue, and GetResultAsync casts this value straight to int.
            regexpFindOnUrlWizardView.Parameters.Add(new SeoTools.UI.TaskPaneWizard.Parameters.Numeric.NumericUpDownParameter
            {
                Title = "Timeout",
                Identifier = "timeout",
                Minimum = 0,
                Maximum = 2147483647,
                DefaultValue = 0,
                HelpTooltip = "",
                HelpUrl = "",
                Required = false
            });
            regexpFindOnUrlWizardView.Parameters.Add(new SeoTools.UI.TaskPaneWizard.Parameters.Button.ButtonParameter
            {
                Title = "HTTP Settings",
                Identifier = "http_settings",
                HelpTooltip = "",
                HelpUrl = "",
                Required = false,
                OnSelect = delegate(object sender, System.EventArgs e)
                {
                    var buttonParameter = (SeoTools.UI.TaskPaneWizard.Parameters.Button.ButtonParameter)sender;
                    var httpSettings = (HttpSettings)buttonParameter.Value;
                    if (httpSettings != null)
                    {
                        var uIHttpSettingsController = new SeoTools.UI.WPF.Controllers.UIHttpSettingsController(httpSettings, persistRunnerPopup: false, persistSavingOptionsMenu: true, disableImportExport: true, isSitemapCrawler: false, hideResumeButton: false, resultMode: SeoToolsUI.ViewModels.UIHttpSettings.UIResultMode.Auto);
                        var editedSettings = uIHttpSettingsController.Show();
                        if (editedSettings != null)
                        {
                            buttonParameter.Value = editedSettings;
                        }
                    }
                    else
                    {
                        var uIHttpSettingsController2 = new SeoTools.UI.WPF.Controllers.UIHttpSettingsController(new HttpSettings(), persistRunnerPopup: false, persistSavingOptionsMenu: true, disableImportExport: true, isSitemapCrawler: false, hideResumeButton: false, resultMode: UIResultMode.Auto);
                        buttonParameter.Value = uIHttpSettingsController2.Show();
                    }
                },
                ValueType = typeof(HttpSettings)
            });
            regexpFindOnUrlWizardView.Parameters.Add(new SeoTools.UI.TaskPaneWizard.Parameters.CheckBox.CheckBoxParameter
            {
                Title = "CaseInsensitive",
                Identifier = "case_insensitive",
                DefaultValue = false
            });
            // Indices follow the order in which parameters are added: url 0, regexp 1, timeout 2,
            // http settings 3, case_insensitive 4. Reordering or inserting a parameter shifts
            // every index.
            regexpFindOnUrlWizardView.GetResultAsync = async delegate (object[] values, bool simpleValue, SeoTools.Utils.PageCursor pageCursor, CancellationToken cancellationToken)
            {
	            // If fewer than five values arrive, the case flag is true, unlike the checkbox
	            // default of false. If fewer than three arrive, the timeout is 30. A null settings
	            // value becomes a new HttpSettings.
	            return await Task.Run(() => SeoTools.Utils.PlugInUtils.FindOnUrl(values[0].ToString(),
		            values[1].ToString(),
		            values.Length <= 4 || (bool)values[4],
		            values.Length <= 2 ? 30 : (int)values[2],
		            1,
		            (HttpSettings)values[3] ?? new HttpSettings()));
            };
            return new[]
            {
                regexpFindOnUrlWizardView
            };
        }
    }
}
