/*
 * Shows a modal window where the supplied delegate turns Razor text into a template. That template
 * is rendered against the connector model, and the trimmed output is displayed.
 */
using System;
using System.Windows;
using System.Windows.Input;
using SeoTools.Razor;
using SeoTools.UI;
using SeoToolsUI.MVVM;
using SeoTools.UI.WPF.Controllers;

namespace SeoTools.Connectors.UI
{
	public class UIRazorEditorController : IWindowController
	{
		private readonly ConnectorModel _model;
		private SeoToolsUI.Connectors.UIRazorEditorModel UIModel { get; }
		private SeoToolsUI.Connectors.UIRazorEditorWindow View { get; }
		/// <summary>
		/// Converts the editor's Razor text into the template that gets rendered.
		/// </summary>
		public delegate String GetRazorTemplateDelegate(String razor);

		private readonly GetRazorTemplateDelegate _getRazorTemplate;
		public UIRazorEditorController(ConnectorModel model, GetRazorTemplateDelegate getRazorTemplate)
		{
			this._getRazorTemplate = getRazorTemplate;
			_model = model;
			UIModel = new SeoToolsUI.Connectors.UIRazorEditorModel
			{
				Render = new DelegateCommand((_) =>
				{
					Render(); }) as ICommand
			};
			View = new SeoToolsUI.Connectors.UIRazorEditorWindow
			{
				DataContext = UIModel
			};
		}

		public void ShowDialog()
		{
			WindowFactory.SetupWindow(GetWindow()).ShowDialog();
		}

		/// <summary>
		/// Any failure in conversion or rendering is reported as an error message, and the previous
		/// Result stays in place.
		/// </summary>
		private void Render()
		{
			try
			{
				UIModel.Result = RazorMethods.Render(_getRazorTemplate(UIModel.Razor), _model).Trim();
			}
			catch (Exception e)
			{
				SeoToolsUtils.Error("Ouch!", null, e);
			}
		}

		public Window GetWindow() => View;
	}
}
