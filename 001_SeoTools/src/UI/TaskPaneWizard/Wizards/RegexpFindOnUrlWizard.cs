/*
 * Builds the side panel for the formula that downloads a URL and runs a regular expression over
 * it. GetViews declares one view with these parameters in order: URL and pattern (both required),
 * a match group index, HTTP settings and a case-sensitivity flag. The result callback appends a
 * cancellation token to the collected values and hands them by position, through reflection, to
 * _RegexpFindOnUrl. The two-dimensional result is then converted to result cells.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SeoTools.UI.TaskPaneWizard.Parameters.Button;
using SeoTools.UI.TaskPaneWizard.Parameters.CheckBox;
using SeoTools.UI.TaskPaneWizard.Parameters.Numeric;
using SeoTools.UI.TaskPaneWizard.Parameters.TextBox;
using SeoTools.UI.TaskPaneWizard.Views;
using SeoTools.Utils;

namespace SeoTools.UI.TaskPaneWizard.Wizards
{
	public class RegexpFindOnUrlWizard : TaskPaneWizard
	{
		public override string Identifier => "RegexpFindOnUrlWizard";

		public override string Title => "RegexpFindOnUrl";

		public override bool RequirePro => true;

		public override string CustomIconId => String.Empty;

		public override bool IsSponsored => false;

		public override System.Collections.Generic.IEnumerable<TaskPaneWizardView> GetViews()
		{
			var view = new TaskPaneWizardView()
			{
				Title = "RegexpFindOnUrl",
				Identifier = "RegexpFindOnUrl",
				HelpText = "",
				RequirePro = true
			};

            view.Parameters.Add(new TextBoxParameter
            {
                Title = "Url",
                Identifier = "Url",
                HelpTooltip = "",
                HelpUrl = "",
                Required = true
            });
            view.Parameters.Add(new TextBoxParameter
            {
                Title = "Regular expression",
                Identifier = "Regexp",
                HelpTooltip = "",
                HelpUrl = "",
                Required = true
            });
            // The group index is bounded to 0..int.MaxValue, so negative indices cannot be
            // entered. It falls back to 0 when the user leaves it alone.
            view.Parameters.Add(new NumericUpDownParameter
            {
                Title = "Matched group",
                Identifier = "Group",
                Minimum = 0,
                Maximum = int.MaxValue,
                DefaultValue = 0,
                HelpTooltip = "",
                HelpUrl = "",
                Required = false
            });
            view.Parameters.Add(new ButtonParameter
            {
                Title = "Http settings",
                Identifier = "HttpSettings",
                HelpTooltip = "",
                HelpUrl = "",
                Required = false,
                OnSelect = (s, e) =>
                {
                    var button = (ButtonParameter)s;
                    // As in the other on-URL panels, the dialog opens on the current settings or
                    // on new defaults, in Collection result mode.
                    var ctrl = new UI.WPF.Controllers.UIHttpSettingsController((HttpSettings)button.Value ?? new HttpSettings(), false, true, true, false, false, SeoToolsUI.ViewModels.UIHttpSettings.UIResultMode.Collection);
                    var httpSettings = ctrl.Show();

                    // Cancelling, which makes Show return null, keeps the previous settings.
                    if (httpSettings != null)
                        button.Value = httpSettings;
                },
                ValueType = typeof(HttpSettings)
            });
            // The flag is declared last, so its value comes after the HTTP settings in the values,
            // with only the cancellation token after it. Moving it changes the argument positions
            // seen by _RegexpFindOnUrl.
            view.Parameters.Add(new CheckBoxParameter
            {
                Title = "Case Sensitive",
                Identifier = "CaseSensitive",
                DefaultValue = false
            });

			view.GetResultAsync = async (values, hideStatusBar, cursor, cancelToken) =>
			{
				// Reflection binds the arguments by position with no compile-time check. Adding,
				// removing or reordering a parameter above needs a matching change to
				// _RegexpFindOnUrl's signature.
				var result = await (Task<object[,]>)typeof(SeoToolsFunctions).GetMethod("_RegexpFindOnUrl").Invoke(null, ArrayUtils.Append<object>(values, cancelToken));
				return TaskPaneWizardUtils.ConvertToResultCellArray(result);
			};

		return new[] { view };
		}
	}
}
