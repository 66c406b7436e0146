/*
 * Defines a pro-only wizard with one view that takes a required URL and optional HTTP settings.
 * Its result comes from invoking the _GetTextOnUrl method by reflection. SimpleValue is set, so
 * the controller disables dump and transpose for this view.
 */
using SeoTools.UI.TaskPaneWizard.Parameters;
using SeoTools.UI.TaskPaneWizard.Parameters.Button;
using SeoTools.UI.TaskPaneWizard.Parameters.TextBox;
using SeoTools.UI.TaskPaneWizard.Views;
using SeoTools.UI.WPF.Controllers;
using SeoTools.Utils;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using SeoToolsUI.ViewModels;

namespace SeoTools.UI.TaskPaneWizard.Wizards
{
    public class GetTextOnUrlWizard : TaskPaneWizard
    {
        public override string Identifier => "GetTextOnUrl";
        public override string Title => "GetTextOnUrl";
        public override bool RequirePro => true;
        public override string CustomIconId => string.Empty;
        public override bool IsSponsored => false;

        public override IEnumerable<TaskPaneWizardView> GetViews()
        {
            TaskPaneWizardView view = new TaskPaneWizardView {
                Title = "GetTextOnUrl",
                Identifier = "GetTextOnUrl",
                HelpText = "",
                SimpleValue = true,
                RequirePro = true
            };
            view.Parameters.Add(new TextBoxParameter {
                Title = "Url",
                Identifier = "Url",
                HelpTooltip = "",
                HelpUrl = "",
                Required = true
            });
            // Works like the query wizard's settings button, except the dialog opens in text
            // result mode; a null result leaves the stored settings as they were.
            view.Parameters.Add(new ButtonParameter {
                Title = "Http settings",
                Identifier = "HttpSettings",
                HelpTooltip = "",
                HelpUrl = "",
                Required = false,
                OnSelect = (s, e) => {
                    var frmHttpSettings = new UIHttpSettingsController((HttpSettings)((ButtonParameter)s).Value ?? new HttpSettings(), false, true, true, false, false, SeoToolsUI.ViewModels.UIHttpSettings.UIResultMode.Text);
                    var httpSettings = frmHttpSettings.Show();
                    if (httpSettings != null)
                        ((ButtonParameter)s).Value = httpSettings;
                },
                ValueType = typeof(HttpSettings)
            });
            // Values are passed by position with the cancellation token last, and the awaited
            // two-dimensional array is converted into result cells.
            view.GetResultAsync = async (values, hideStatusBar, cursor, cancelToken) => (TaskPaneWizardUtils.ConvertToResultCellArray(
                await (Task<object[,]>) typeof(SeoToolsFunctions).GetMethod("_GetTextOnUrl").Invoke(null, ArrayUtils.Append(values, cancelToken))));
            return new[] { view };
        }
    }
}
