/*
 * Runs a modal settings window. Its parameter models come from the parameter controller factory,
 * and it can show an error and a help link. The constructor builds the view model with Save and
 * Cancel commands and attaches it to a UISettingsWindow. ShowDialog blocks until one of those
 * commands sets DialogResult and closes the window, then reports whether Save was chosen.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using SeoTools.UI.TaskPaneWizard.Parameters;
using SeoTools.UI.WPF.Controllers;
using SeoToolsUI.MVVM;
using SeoToolsUI.Shared;
using SeoToolsUI.TaskPaneWizard.Parameters;
using SeoToolsUI.TaskPaneWizard.Settings;

namespace SeoTools.UI.TaskPaneWizard.Settings
{
    public class SettingsController : IWindowController
    {
        private UISettingsModel Model { get; }
        private UISettingsWindow View { get; }

        public SettingsController(IParameterControllerFactory controllerFactory, System.Collections.Generic.IEnumerable<IParameter> parameters, string title, string error, string helpText, string helpUrl)
        {
            if (controllerFactory == null) throw new ArgumentNullException(nameof(controllerFactory));

            var hasError = !string.IsNullOrEmpty(error);
            // The help link is flagged visible only when both the text and the URL are non-empty.
            // The link object itself is always built.
            var hasHelpLink = !string.IsNullOrEmpty(helpText) && !string.IsNullOrEmpty(helpUrl);

            Model = new UISettingsModel(
                new DelegateCommand(_ => Save(), _ => CanSave()),
                new DelegateCommand(_ => Cancel()))
            {
                Title = title,
                HasError = hasError,
                Error = hasError ? error : null,
                HasHelpLink = hasHelpLink,
                HelpLink = new UILinkViewModel(helpText, !string.IsNullOrEmpty(helpUrl) ? new Uri(helpUrl) : null, new DelegateCommand(url =>
                {
                    OpenHelpLink((Uri)url);
                })),
                Parameters = new ObservableCollection<UIParameterModel>(parameters?.Select(p => controllerFactory.Create(p, null).Model) ?? Enumerable.Empty<UIParameterModel>())
            };

            View = new UISettingsWindow()
            {
                DataContext = Model
            };
        }

        public bool ShowDialog()
        {
            WindowFactory.SetupWindow(View).ShowDialog();

            // If the window is closed any other way, DialogResult stays null and this returns
            // false. Only Save yields true.
            return View.DialogResult.GetValueOrDefault();
        }

        private void Save()
        {
            View.DialogResult = true;
            View.Close();
        }

        private bool CanSave()
        {
            // Save is always enabled, so the dialog does no validation before closing.
            return true;
        }

        private void Cancel()
        {
            View.DialogResult = false;
            View.Close();
        }

        private void OpenHelpLink(Uri url)
        {
            // A null link is ignored, and OriginalString passes the URL on exactly as it was
            // written.
            if (url != null)
                SeoToolsUtils.OpenWebpage(url.OriginalString);
        }

        public Window GetWindow()
        {
            return View;
        }
    }
}
