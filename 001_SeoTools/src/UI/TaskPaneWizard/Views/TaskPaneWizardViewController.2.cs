using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SeoTools.Localization;
using SeoTools.UI.RefEdit;
using SeoTools.UI.TaskPaneWizard.Parameters;
using SeoToolsUI.MVVM;
using SeoToolsUI.Shared;
using SeoToolsUI.TaskPaneWizard.Components;
using SeoToolsUI.TaskPaneWizard.Parameters;

namespace SeoTools.UI.TaskPaneWizard.Views
{
    public class TaskPaneWizardViewController
    {
        private readonly TaskPaneWizardView _view;
        private readonly IEnumerable<IParameterController> _parameters;
        private readonly UIWizardViewModel _model;
        public UIWizardViewModel Model => _model;

        public TaskPaneWizardViewController(
            TaskPaneWizard parent,
            TaskPaneWizardView view,
            IParameterControllerFactory factory)
        {
            _view = view ?? throw new ArgumentNullException(nameof(view));

            if (factory == null)
                throw new ArgumentNullException(nameof(factory));

            // ToArray builds each parameter controller once, so the models listed here and the
            // ones SyncModel refreshes are the same objects. A null Parameters list gives no
            // parameters.
            _parameters = _view.Parameters
                ?.Select(param => factory.Create(param, RefEditManager.Instance))
                .ToArray() ?? Enumerable.Empty<IParameterController>();

            var commands = new ObservableCollection<UICommandModel>(
                _view.Commands.Select(command =>
                    new UICommandModel(new DelegateCommand(o => command.CommandHandler(parent, _view), null))
                    {
                        Text = command.Title,
                        Tooltip = command.HelpTooltip,
                    }));

            var model = new UIWizardViewModel()
            {
                Parameters = new ObservableCollection<UIParameterModel>(_parameters.Select(c => c.Model)),
                Commands = commands,
            };

            _model = model;

            // The constructor syncs once so title, group and help link are filled before the view
            // is first shown.
            SyncModel();
        }


        /// <summary>
        /// Re-reads the view and its parameters, so this can be called again to refresh the model.
        /// </summary>
        public void SyncModel()
        {
            foreach (var parameter in _parameters)
                parameter.SyncModel();

            Model.Title = _view.Title;
            Model.Group = _view.Group;
            // An empty HelpUrl gives a link with no Uri and no command. A non-empty value must be
            // an absolute URI, or the Uri constructor throws.
            Model.HelpLink = new UILinkViewModel(
                _view.HelpText,
                string.IsNullOrEmpty(_view.HelpUrl) ? null : new Uri(_view.HelpUrl),
                string.IsNullOrEmpty(_view.HelpUrl) ? null : new DelegateCommand(o => SeoToolsUtils.ExecuteLink(_view.HelpUrl), null)
            );
        }
    }
}
