/*
 * Builds the one-view side panel for the formula that downloads a URL and applies a JSON path to
 * it. GetViews declares the view, its parameters in order and a result callback. The callback
 * passes the collected values, followed by a cancellation token, by position to _JsonPathOnUrl
 * through reflection. The HTTP settings button keeps whatever its dialog returns as its value, so
 * the settings travel with the other values.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SeoTools.UI.TaskPaneWizard.Parameters.Button;
using SeoTools.UI.TaskPaneWizard.Parameters.TextBox;
using SeoTools.UI.TaskPaneWizard.Views;
using SeoTools.Utils;

namespace SeoTools.UI.TaskPaneWizard.Wizards
{
	public class JsonPathOnUrlWizard : TaskPaneWizard
	{
		public override string Identifier => "JsonPathOnUrlWizard";

		public override string Title => "JsonPathOnUrl";

		public override bool RequirePro => true;

		public override string CustomIconId => String.Empty;

		public override bool IsSponsored => false;

		/// <summary>
		/// Only one view is produced, and its Identifier is what the shared view code uses to build
		/// and parse the formula. The order of the Parameters.Add calls below is therefore the
		/// argument order.
		/// </summary>
		public override System.Collections.Generic.IEnumerable<TaskPaneWizardView> GetViews()
		{
			var view = new TaskPaneWizardView()
			{
				Title = "JsonPathOnUrl",
				Identifier = "JsonPathOnUrl",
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
                Title = "JSON path",
                Identifier = "JsonPath",
                HelpTooltip = "",
                HelpUrl = "",
                Required = true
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
                    // The dialog starts from the settings chosen earlier, or from a fresh
                    // HttpSettings on first use, and runs in Collection result mode.
                    var ctrl = new UI.WPF.Controllers.UIHttpSettingsController((HttpSettings)button.Value ?? new HttpSettings(), false, true, true, false, false, SeoToolsUI.ViewModels.UIHttpSettings.UIResultMode.Collection);
                    var httpSettings = ctrl.Show();

                    // A null return leaves the earlier value in place, so the button never loses
                    // settings it already holds.
                    if (httpSettings != null)
                        button.Value = httpSettings;
                },
                ValueType = typeof(HttpSettings)
            });

			view.GetResultAsync = async (values, hideStatusBar, cursor, cancelToken) =>
			{
				// GetMethod(string) finds only public members, and Invoke with a null target
				// requires a static method. The arguments match by position, so the values plus
				// the appended token must line up with the method's parameter list. The returned
				// object is cast to Task<object[,]> before it is awaited.
				var result = await (Task<object[,]>)typeof(SeoToolsFunctions).GetMethod("_JsonPathOnUrl").Invoke(null, ArrayUtils.Append<object>(values, cancelToken));
				return TaskPaneWizardUtils.ConvertToResultCellArray(result);
			};

		return new[] { view };
		}
	}
}
