using System;
using SeoTools.UI.TaskPaneWizard.Parameters.Button;
using SeoTools.UI.TaskPaneWizard.Parameters.Lists;
using SeoTools.UI.TaskPaneWizard.Parameters.TextBox;
using SeoTools.UI.TaskPaneWizard.Views;
using SeoTools.UI.WPF.Controllers;
using SeoTools.Utils;
using SeoToolsUI.ViewModels.UIHttpSettings;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace SeoTools.UI.TaskPaneWizard.Wizards
{
	/// <summary>
	/// Wizard that reads values from a downloaded page with an XPath query. As in the regexp
	/// wizard, results depend on the parameter order.
	/// </summary>
	public class XPathOnUrlWizard : TaskPaneWizard
	{
		public override string Identifier => WizardIdentifiers.WIZARD_XPATH_QUERY;

		public override string Title => "OnPage - XPath Query";

		public override bool RequirePro => true;

		public override string CustomIconId => string.Empty;

		public override bool IsSponsored => false;

		public override System.Collections.Generic.IEnumerable<TaskPaneWizardView> GetViews()
		{
			var view = new TaskPaneWizardView
			{
				Title = "URL settings",
				Identifier = WizardIdentifiers.WIZARD_URL_SETTINGS,
				HelpText = "",
				RequirePro = true
			};

			view.Parameters.Add(new TextBoxParameter
			{
				Title = "URL",
				Identifier = "url",
				HelpTooltip = "",
				HelpUrl = "",
				Required = true
			});

			view.Parameters.Add(new TextBoxParameter
			{
				Title = "XPath Query",
				Identifier = "xpath",
				HelpTooltip = "",
				HelpUrl = "",
				Required = true
			});

			view.Parameters.Add(new TextBoxParameter
			{
				Title = "Attribute",
				Identifier = "attribute",
				HelpTooltip = "",
				HelpUrl = "",
				Required = false
			});

			view.Parameters.Add(new ButtonParameter
			{
				Title = "HTTP Settings",
				Identifier = "http_settings",
				HelpTooltip = "",
				HelpUrl = "",
				Required = false,
				OnSelect = (sender, e) =>
				{
					var param = (ButtonParameter)sender;
					var settings = (HttpSettings)param.Value;
					if (settings == null)
					{
						param.Value = new UIHttpSettingsController(
							settings: new HttpSettings(),
							persistRunnerPopup: false,
							persistSavingOptionsMenu: true,
							disableImportExport: true,
							isSitemapCrawler: false,
							hideResumeButton: false,
							resultMode: UIResultMode.Path
						).Show();
					}
					else
					{
						var updated = new UIHttpSettingsController(
							settings: settings,
							persistRunnerPopup: false,
							persistSavingOptionsMenu: true,
							disableImportExport: true,
							isSitemapCrawler: false,
							hideResumeButton: false,
							resultMode: UIResultMode.Path
						).Show();
						if (updated != null)
						{
							param.Value = updated;
						}
					}
				},
				ValueType = typeof(HttpSettings)
			});

			// Held in a variable so that DefaultValue is the same instance as the first entry in
			// Items.
			var queryTypeParam = new ListParameterItem
			{
				Identifier = "specific",
				Title = "Specific"
			};

			view.Parameters.Add(new global::SeoTools.UI.TaskPaneWizard.Parameters.Lists.RadioButtons.RadioButtonsParameter
			{
				Title = "Query Type",
				Identifier = "query_type",
				Required = false,
				Items = new[] {
					queryTypeParam,
					new ListParameterItem
					{
						Identifier = "value",
						Title = "Value"
					},
					new ListParameterItem
					{
						Identifier = "exists",
						Title = "Exists"
					}
				},
				DefaultValue = queryTypeParam
			});

			// Index order is url 0, xpath 1, attribute 2, http settings 3, query_type 4. The query
			// type is passed second. Settings get no default here, so null is passed on if the
			// dialog was never opened.
			view.GetResultAsync = async (values, simpleValue, pageCursor, cancellationToken) =>
			{
				return await Task.Run(() => PlugInUtils.FilterByXPath(values[0].ToString(), (string)values[4], (string)values[1], (string)values[2], (HttpSettings)values[3]));
			};

			return new[]
			{
				view
			};
		}
	}

}
