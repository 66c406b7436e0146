using System.Collections.Generic;
using SeoTools.UI.TaskPaneWizard.Parameters;
using SeoTools.UI.TaskPaneWizard.Parameters.Button;
using SeoTools.UI.TaskPaneWizard.Parameters.TextBox;
using SeoTools.UI.TaskPaneWizard.Views;
using SeoTools.Utils;
using SeoToolsUI.Utils;
using SeoToolsUI.ViewModels.UIHttpSettings;

namespace SeoTools.UI.TaskPaneWizard.Wizards
{
    /// <summary>
    /// Wizard with a single view that fetches a page's text and returns it as a table.
    /// </summary>
    public class GetTextOnUrlWizard : TaskPaneWizard
    {
        public override string Identifier => "GetTextOnUrl";

        public override string Title => "Text on URL";

        public override bool RequirePro => true;

        public override string CustomIconId => string.Empty;

        public override bool IsSponsored => false;

        public override IEnumerable<TaskPaneWizardView> GetViews()
        {
            var view = new TaskPaneWizardView()
            {
                Title = "Text On URL",
                Identifier = "TextOnUrl",
                HelpText = "",
                SimpleValue = true,
                RequirePro = true

            };

            view.Parameters.Add(new TextBoxParameter()
            {
                Title = "URL",
                Identifier = "Url",
                HelpTooltip = "",
                HelpUrl = "",
                Required = true
            });

            view.Parameters.Add(new ButtonParameter()
            {
                Title = "HTTP Settings",
                Identifier = "HttpSettings",
                HelpTooltip = "",
                HelpUrl = "",
                Required = false,
                OnSelect = (sender, e) =>
                {
                    var param = (ButtonParameter)sender;
                    // The stored value must be null or an HttpSettings, or the cast throws. Unlike
                    // the CSS query wizard, the dialog here uses Text result mode.
                    var settingsController = new WPF.Controllers.UIHttpSettingsController(
                        (HttpSettings)param.Value ?? new HttpSettings(), showSelectUserAgent: false,
                        showFollowRedirect: true, showProxies: true, showThreads: false,
                        useRandomUserAgent: false, resultMode: UIResultMode.Text);

                    var settingsResult = settingsController.Show();
                    // A null result keeps the earlier value, so cancelling changes nothing.
                    if (settingsResult != null)
                        param.Value = settingsResult;
                },
                ValueType = typeof(HttpSettings)

            });
            // Inputs arrive by position in Add order: 0 URL, 1 HTTP settings.
            view.GetResultAsync = async (inputVals, b, arg3, ct) =>
            {
                Initialize.EnsureMinVersion("9.0.0");

                var url = inputVals[0] as string;
                var settingsWrapper = inputVals[1] as UIHttpSettingsWrapper;
                // Anything other than a settings wrapper at index 1 also falls back to defaults,
                // because of the as cast.
                var settings = (settingsWrapper == null) ? new HttpSettings() : settingsWrapper.Value;
                
                // The awaited result is converted to a string table and then to an object array
                // for the sheet.
                return (await AwaitReturn.WrapInTask(RunQuery.GetText(url, settings, ct))).ToStringTable().AsObjectArray();
            };
            return new[] { view };
        }
    }
}
