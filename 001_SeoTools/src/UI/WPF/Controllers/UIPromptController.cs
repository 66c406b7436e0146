/*
 * Shows a modal text prompt and returns the entered value, or null when it is cancelled. The OK
 * command stays disabled for empty or whitespace-only input unless allowEmptyResult is set. Both
 * commands go through Close, whose dialog result decides what Prompt returns.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using SeoToolsUI.MVVM;
using SeoToolsUI.ViewModels;
using SeoToolsUI.Views;


namespace SeoTools.UI.WPF.Controllers
{
    public class UIPromptController : IWindowController
    {
        public UIPromptController(string title, string text, string value, bool allowEmptyResult, IEnumerable<string> updateIfStr = null)
        {
            // Model is read inside the OK predicate only when the command is evaluated, which
            // happens after the assignment. UpdateIfValues stays null when no list is given.
            Model = new UIPromptModel(
                new DelegateCommand(_ => Close(true), _ => (allowEmptyResult || !string.IsNullOrWhiteSpace(Model.Value))),
                new DelegateCommand(_ => Close(false))) { Title = title, Text = text, Value = value, UpdateIfValues = updateIfStr != null ? new ObservableCollection<string>(updateIfStr):null};
            View = new UIPromptWindow(Model);
        }

        public string Prompt()
        {
            var window = WindowFactory.SetupWindow(GetWindow());
            var result = window.ShowDialog();
            return (result == true) ? Model.Value : null;
        }

        public System.Windows.Window GetWindow()
        {
            return View;
        }

        private UIPromptWindow View { get; set; }

        private UIPromptModel Model { get; set; }

        /// <summary>
        /// Setting the dialog result before closing is what makes ShowDialog return true or false.
        /// </summary>
        private void Close(bool result)
        {
            View.DialogResult = result;
            View.Close();
        }
    }
}
