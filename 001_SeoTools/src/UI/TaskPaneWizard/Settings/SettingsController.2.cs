using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using SeoTools.Localization;
using SeoTools.UI.TaskPaneWizard.Parameters;
using SeoTools.UI.WPF.Controllers;
using SeoToolsUI.MVVM;
using SeoToolsUI.Shared;
using SeoToolsUI.TaskPaneWizard.Parameters;
using SeoToolsUI.TaskPaneWizard.Settings;

namespace SeoTools.UI.TaskPaneWizard.Settings
{
    public class SettingsController : ViewControllerBase
    {
        private readonly UISettingsModel _model;
        private UISettingsModel Model => _model;

        private readonly UISettingsWindow _view;
        private UISettingsWindow View => _view;

        public SettingsController(IParameterControllerFactory factory, IEnumerable<IParameter> parameters, string title, string error, string helpLink, string helpText)
        {
            if (factory == null)
                throw new ArgumentNullException(nameof(factory));

            var hasError = !string.IsNullOrEmpty(error);
            // The help link shows only when both the link and the text are non-empty.
            var hasHelpLink = !string.IsNullOrEmpty(helpLink) && !string.IsNullOrEmpty(helpText);

            var model = new UISettingsModel(
                new DelegateCommand(o => Confirm(), o => CanConfirm()),
                new DelegateCommand(o => Cancel(), null)
            )
            {
                Title = title,
                HasError = hasError,
                Error = hasError ? error : null,
                HasHelpLink = hasHelpLink,
                HelpLink = new UILinkViewModel(helpLink, string.IsNullOrEmpty(helpText) ? null : new Uri(helpText), new DelegateCommand(o => NavigateHelp((Uri)o), null)),
                Parameters = new ObservableCollection<UIParameterModel>(
                    parameters?.Select(p => factory.Create(p, null).Model) ?? Enumerable.Empty<UIParameterModel>()
                ),
            };

            _model = model;

            var view = new UISettingsWindow();

            view.DataContext = Model;

            _view = view;
        }

        /// <summary>
        /// Blocks until the window closes. A null DialogResult, as when the window is closed from
        /// its title bar, counts as cancel.
        /// </summary>
        public bool ShowDialog()
        {
            WindowFactory.PrepareOwnedWindow(View).ShowDialog();

            var result = View.DialogResult;

            return result ?? false;
        }


        private void Confirm()
        {
            // DialogResult is set before closing so ShowDialog returns true for confirm.
            View.DialogResult = true;
            View.Close();
        }
        private bool CanConfirm() { return true; }

        private void Cancel()
        {
            View.DialogResult = false;
            View.Close();
        }

        private void NavigateHelp(Uri link)
        {
            if (link != null)
            SeoToolsUtils.ExecuteLink(link.OriginalString);
        }

        public Window GetWindow() => View;
    }
}
