/*
 * Defines a pro-only wizard with one view, whose parameters are a required Url and Query, an
 * optional Attribute, an optional HTTP settings button and a text/html mode. Its result comes from
 * invoking the _CsQueryOnUrl method by reflection with the collected values plus a cancellation
 * token. The awaited two-dimensional array is converted into result cells. Without SimpleValue,
 * this view lets the controller offer dump and transpose.
 */
using SeoTools.UI.TaskPaneWizard.Parameters;
using SeoTools.UI.TaskPaneWizard.Parameters.Button;
using SeoTools.UI.TaskPaneWizard.Parameters.Lists;
using SeoTools.UI.TaskPaneWizard.Parameters.Lists.RadioButtons;
using SeoTools.UI.TaskPaneWizard.Parameters.TextBox;
using SeoTools.UI.TaskPaneWizard.Views;
using SeoTools.UI.WPF.Controllers;
using SeoTools.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using SeoToolsUI.ViewModels;

namespace SeoTools.UI.TaskPaneWizard.Wizards
{
    public class CsQueryOnUrlWizard : TaskPaneWizard
    {
        public override string Identifier => "CsQueryOnUrlWizard";
        public override string Title => "CsQueryOnUrl";
        public override bool RequirePro => true;
        public override string CustomIconId => string.Empty;
        public override bool IsSponsored => false;

        /// <summary>
        /// Parameters are added in a fixed order; Invoke passes the values by position, with the
        /// cancellation token appended last.
        /// </summary>
        public override IEnumerable<TaskPaneWizardView> GetViews()
        {
            TaskPaneWizardView view = new TaskPaneWizardView {
                Title = "CsQueryOnUrl",
                Identifier = "CsQueryOnUrl",
                HelpText = "",
                RequirePro = true
            };
            view.Parameters.Add(new TextBoxParameter {
                Title = "Url",
                Identifier = "Url",
                HelpTooltip = "",
                HelpUrl = "",
                Required = true
            });
            view.Parameters.Add(new TextBoxParameter {
                Title = "Query",
                Identifier = "Query",
                HelpTooltip = "",
                HelpUrl = "",
                Required = true
            });
            view.Parameters.Add(new TextBoxParameter {
                Title = "Attribute",
                Identifier = "Attribute",
                HelpTooltip = "",
                HelpUrl = "",
                Required = false
            });
            // The button's value is a HttpSettings object. On click, the settings dialog opens
            // with the current value or fresh defaults. A null result means cancel and leaves the
            // value unchanged.
            view.Parameters.Add(new ButtonParameter {
                Title = "Http settings",
                Identifier = "HttpSettings",
                HelpTooltip = "",
                HelpUrl = "",
                Required = false,
                OnSelect = (s, e) => {
                    var frmHttpSettings = new UIHttpSettingsController((HttpSettings)((ButtonParameter)s).Value ?? new HttpSettings(), false, true, true, false, false, SeoToolsUI.ViewModels.UIHttpSettings.UIResultMode.Default);
                    var httpSettings = frmHttpSettings.Show();
                    if (httpSettings != null)
                        ((ButtonParameter)s).Value = httpSettings;
                },
                ValueType = typeof(HttpSettings)
            });

            // Kept in a variable so the same item object is both listed and used as the default,
            // which makes Text preselected.
            ListParameterItem textItem = new ListParameterItem {
                Identifier = "text",
                Title = "Text"
            };
            view.Parameters.Add(new RadioButtonsParameter {
                Title = "Mode",
                Identifier = "Mode",
                Required = false,
                Items = new[] {
                    textItem,
                    new ListParameterItem {
                        Identifier = "html",
                        Title = "Html"
                    }
                },
                DefaultValue = textItem
            });
            // The method is found by name and invoked with a null target, so it must be static.
            // Its result is cast to a Task of a two-dimensional object array, awaited and
            // converted into cells.
            view.GetResultAsync = async (values, hideStatusBar, cursor, cancelToken) => (TaskPaneWizardUtils.ConvertToResultCellArray(
                await (Task<object[,]>) typeof(SeoToolsFunctions).GetMethod("_CsQueryOnUrl").Invoke(null, ArrayUtils.Append(values, cancelToken))));
            return new[] {
                view
            };
        }
    }
}
