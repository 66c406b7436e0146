/*
 * Shows a modal text-input dialog with a title and description. It returns the entered text, or on
 * cancel returns cancelText, falling back to the starting text.
 */
using System.Windows;
using SeoToolsUI.MVVM;
using SeoToolsUI.ViewModels;
using SeoToolsUI.Views;

namespace SeoTools.UI.WPF.Controllers
{
	public class UITextController : IWindowController
	{
		public UITextController(string description, string title) {
			Model = new UITextModel
			{
				Description = description,
				Title = title
			};

		    View = new UITextWindow(Model);
		}

		private UITextWindow View { get; set; }

		private UITextModel Model { get; set; }

		public Window GetWindow() { return View; }

		public string ShowDialog(string text, string cancelText = null)
		{
			Model.Text = text;
			// ShowDialog returns a nullable bool, and only true counts as acceptance.
			return WindowFactory.SetupWindow(GetWindow())
				       .ShowDialog()
			       ==true ? Model.Text :
				       cancelText ?? text;
		}
	}
}
