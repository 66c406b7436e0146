/*
 * Builds the side panel for the formula that downloads a URL and selects nodes with an XPath.
 * GetViews declares one view with these parameters in order: URL and XPath (required), an optional
 * attribute, HTTP settings and an output mode chosen by radio buttons. Unlike the JSON and regex
 * panels, the HTTP settings dialog opens in Single result mode. The result callback passes the
 * values plus a cancellation token by position to _XPathOnUrl through reflection.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SeoTools.UI.TaskPaneWizard.Parameters.Button;
using SeoTools.UI.TaskPaneWizard.Parameters.Lists;
using SeoTools.UI.TaskPaneWizard.Parameters.Lists.RadioButtons;
using SeoTools.UI.TaskPaneWizard.Parameters.TextBox;
using SeoTools.UI.TaskPaneWizard.Views;
using SeoTools.Utils;

namespace SeoTools.UI.TaskPaneWizard.Wizards
{
	public class XPathOnUrlWizard : TaskPaneWizard
	{
		public override string Identifier => "XPathOnUrlWizard";

		public override string Title => "XPathOnUrl";

		public override bool RequirePro => true;

		public override string CustomIconId => String.Empty;

		public override bool IsSponsored => false;

		public override System.Collections.Generic.IEnumerable<TaskPaneWizardView> GetViews()
		{
			var view = new TaskPaneWizardView()
			{
				Title = "XPathOnUrl",
				Identifier = "XPathOnUrl",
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
                Title = "XPath",
                Identifier = "XPath",
                HelpTooltip = "",
                HelpUrl = "",
                Required = true
            });
            // Attribute is optional, so an empty value is allowed here. Its position between XPath
            // and HttpSettings still fixes the argument order.
            view.Parameters.Add(new TextBoxParameter
            {
                Title = "Attribute",
                Identifier = "Attribute",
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
                    // Uses UIResultMode.Single where the other on-URL panels use Collection.
                    // Otherwise the dialog starts from the current settings or new defaults.
                    var ctrl = new UI.WPF.Controllers.UIHttpSettingsController((HttpSettings)button.Value ?? new HttpSettings(), false, true, true, false, false, SeoToolsUI.ViewModels.UIHttpSettings.UIResultMode.Single);
                    var httpSettings = ctrl.Show();

                    if (httpSettings != null)
                        button.Value = httpSettings;
                },
                ValueType = typeof(HttpSettings)
            });
            // The text item is held in a variable so the same instance can sit in Items and serve
            // as DefaultValue. The default is then an item that is actually in the list.
            var textItem = new ListParameterItem { Identifier = "text", Title = "Text" };
            // The mode offers three choices, text, html and formatted, with text as the default.
            // Only the Identifier values are meaningful to the called function, while the Title
            // values are what the user sees.
            view.Parameters.Add(new RadioButtonsParameter
            {
                Title = "Mode",
                Identifier = "Mode",
                Required = false,
                Items = new ListParameterItem[]
                {
                    textItem,
                    new ListParameterItem { Identifier = "html", Title = "Html" },
                    new ListParameterItem { Identifier = "formatted", Title = "Formatted" }
                },
                DefaultValue = textItem
            });

			view.GetResultAsync = async (values, hideStatusBar, cursor, cancelToken) =>
			{
				// The values and the appended token go to _XPathOnUrl by position, so its
				// parameter list must follow the order declared above.
				var result = await (Task<object[,]>)typeof(SeoToolsFunctions).GetMethod("_XPathOnUrl").Invoke(null, ArrayUtils.Append<object>(values, cancelToken));
				return TaskPaneWizardUtils.ConvertToResultCellArray(result);
			};

		return new[] { view };
		}
	}
}
