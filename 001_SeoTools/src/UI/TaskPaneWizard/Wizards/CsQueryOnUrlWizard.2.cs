using System.Collections.Generic;
using SeoTools.UI.TaskPaneWizard.Parameters;
using SeoTools.UI.TaskPaneWizard.Parameters.Button;
using SeoTools.UI.TaskPaneWizard.Parameters.Lists;
using SeoTools.UI.TaskPaneWizard.Parameters.Lists.RadioButtons;
using SeoTools.UI.TaskPaneWizard.Parameters.TextBox;
using SeoTools.UI.TaskPaneWizard.Views;
using SeoTools.Utils;
using SeoToolsUI.Utils;
using SeoToolsUI.ViewModels.UIHttpSettings;

namespace SeoTools.UI.TaskPaneWizard.Wizards
{
    /// <summary>
    /// Wizard with a single view that runs a CSS selector against a page and returns the matches as
    /// a table.
    /// </summary>
    public class CsQueryOnUrlWizard : TaskPaneWizard
    {
        public override string Identifier => "CsQueryOnUrl";

        public override string Title => "CSS Query on URL";

        public override bool RequirePro => true;

        public override string CustomIconId => string.Empty;

        public override bool IsSponsored => false;

        public override IEnumerable<TaskPaneWizardView> GetViews()
        {
            var view = new TaskPaneWizardView()
            {
                Title = "Input",
                Identifier = "Input",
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
                Title = "Selector",
                Identifier = "Selector",
                HelpTooltip = "",
                HelpUrl = "",
                Required = true
            });

            view.Parameters.Add(new TextBoxParameter()
            {
                Title = "Attribute",
                Identifier = "Attribute",
                HelpTooltip = "",
                HelpUrl = "",
                Required = false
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
                    // The stored value must be null or an HttpSettings, or this cast throws. Null
                    // opens the dialog on default settings.
                    var settingsController = new WPF.Controllers.UIHttpSettingsController(
                        (HttpSettings)param.Value ?? new HttpSettings(), showSelectUserAgent: false,
                        showFollowRedirect: true, showProxies: true, showThreads: false,
                        useRandomUserAgent: false, resultMode: UIResultMode.Object);

                    var settingsResult = settingsController.Show();
                    // A null result keeps the previous value, so dismissing the dialog does not
                    // clear settings chosen earlier.
                    if (settingsResult != null)
                        param.Value = settingsResult;
                },
                ValueType = typeof(HttpSettings)

            });

            // Kept in a variable so the same instance is both the first item and the default,
            // which makes Text the initial choice.
            var ctsListItem = new ListParameterItem()
            {
                Identifier = "T",
                Title = "Text"
            };

            view.Parameters.Add(new RadioButtonsParameter()
            {
                Title = "CTS",
                Identifier = "Cts",
                Required = false,
                Items = new[]
                {
                    ctsListItem,
                    new ListParameterItem()
                    {
                        Identifier = "H",
                        Title = "HTML"
                    }
                },
                DefaultValue = ctsListItem
            });

            // Inputs arrive by position, in the order the parameters were added: 0 URL, 1
            // selector, 2 attribute, 3 HTTP settings, 4 CTS. Reordering the Add calls shifts these
            // indices.
            view.GetResultAsync = async (inputVals, b, arg3, ct) =>
            {
                // Runs before any input is read or any request is made.
                Initialize.EnsureMinVersion("9.0.0");
                var arg = inputVals;
                var url = arg[0] as string;
                var strVal = arg[1] as string;
                var listItemWrapper = arg[4] as ListParameterItemWrapper;
                // No selection falls back to "T", the same value as the default item.
                var cts = listItemWrapper == null ? "T" : listItemWrapper.Value.Identifier;
                // An unset attribute goes on as a one-element array holding null, not as an empty
                // array.
                var attr = arg[2] as string;
                var settingsWrapper = arg[3] as UIHttpSettingsWrapper;
                // With no settings chosen, this call gets a fresh default HttpSettings.
                var settings = (settingsWrapper == null) ? new HttpSettings() : settingsWrapper.Value;

                return (await AwaitReturn.WrapInTask(RunQuery.CsQuery(url, strVal, cts, new[] { attr }, settings, ct)))
                    .ToStringTable()
                    .AsObjectArray();
            };

            return new[] { view };
        }
    }
}
