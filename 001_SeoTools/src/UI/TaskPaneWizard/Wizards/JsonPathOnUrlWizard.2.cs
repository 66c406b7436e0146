using System.Collections.Generic;
using SeoTools.UI.TaskPaneWizard.Parameters;
using SeoTools.UI.TaskPaneWizard.Parameters.Button;
using SeoTools.UI.TaskPaneWizard.Parameters.TextBox;
using SeoTools.UI.TaskPaneWizard.Views;
using SeoTools.Utils;
using SeoToolsUI.Utils;
using SeoToolsUI.ViewModels;
using SeoToolsUI.ViewModels.UIHttpSettings;
using SeoTools.UI.WPF.Controllers;
using SeoTools.UI.WPF.Views;

namespace SeoTools.UI.TaskPaneWizard.Wizards
{
    /// <summary>
    /// Wizard with a single view that reads the values at a JSON path from a URL's response and
    /// returns them as a table.
    /// </summary>
    public class JsonPathOnUrlWizard : TaskPaneWizard
    {
        public override string Identifier => "JsonPathOnUrl";

        public override string Title => "JSON Path";

        public override bool RequirePro => true;

        public override string CustomIconId => string.Empty;

        public override bool IsSponsored => false;

        public override IEnumerable<TaskPaneWizardView> GetViews()
        {
            var view = new TaskPaneWizardView()
            {
                Title = "Input Parameters",
                Identifier = "JsonPath",
                HelpText = "",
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

            view.Parameters.Add(new TextBoxParameter()
            {
                Title = "Path",
                Identifier = "Path",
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
                    // The stored value must be null or an HttpSettings, or the cast throws. Null
                    // opens the dialog on default settings.
                    var settingsController = new UIHttpSettingsController(
                        (HttpSettings)param.Value ?? new HttpSettings(), showSelectUserAgent: false,
                        showFollowRedirect: true, showProxies: true, showThreads: false,
                        useRandomUserAgent: false, resultMode: UIResultMode.Text);

                    var settingsResult = settingsController.Show();
                    // A null result keeps the previous value, so dismissing the dialog keeps
                    // earlier settings.
                    if (settingsResult != null)
                        param.Value = settingsResult;
                },
                ValueType = typeof(HttpSettings)
            });
            // Inputs arrive by position in Add order: 0 URL, 1 path, 2 HTTP settings. Inserting a
            // parameter before the settings would make index 2 hold another value. The as cast
            // would then yield null and quietly fall back to default settings.
            view.GetResultAsync = async (inputVals, b, arg3, ct) =>
            {
                // Runs before any input is read or any request is made.
                Initialize.EnsureMinVersion("9.0.0");
                var url = inputVals[0] as string;
                var path = inputVals[1] as string;
                var settingsWrapper = inputVals[2] as UIHttpSettingsWrapper;
                var settings = (settingsWrapper == null) ? new HttpSettings() : settingsWrapper.Value;
                // The awaited result becomes a string table and then an object array, the same
                // shape as the other wizards.
                return (await AwaitReturn.WrapInTask(RunQuery.JsonPath(url, path, settings, ct))).ToStringTable().AsObjectArray();
            };
            return new[] { view };
        }
    }
}
