using SeoToolsUI.ViewModels;
using SeoToolsUI.Views;
using System.Windows;

namespace SeoTools.UI.WPF.Controllers
{
    public class UITextController : ControllerBase
    {
        private UITextWindow View { get; set; }
        private UITextModel Model { get; set; }

        public UITextController(string description, string title)
        {
            var model = new UITextModel
            {
                Description = description,
                Title = title
            };

            Model = model;

            View = new UITextWindow(Model);
        }

        public Window GetWindow() => View;

        /// <summary>
        /// Returns the edited text only when the dialog result is true. Otherwise it returns
        /// cancelText, or the original text when cancelText is null.
        /// </summary>
        public string ShowDialog(string text, string cancelText = null)
        {
            Model.Text = text;

            bool? result = WindowFactory.PrepareOwnedWindow(GetWindow()).ShowDialog();
            if (result == true)
            {
                return Model.Text;
            }

            return cancelText ?? text;
        }
    }
}
