/*
 * Adapts one wizard view to the panel's view model. The constructor creates one parameter
 * controller per view parameter and wraps each view command in a delegate command. It then calls
 * SyncModel, which pushes the parameter state and the view's title, group and help link into
 * Model. SyncModel can be called again later to refresh the model from the view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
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
        public UIWizardViewModel Model { get; }

        private readonly TaskPaneWizardView _wizardView;
        private readonly IEnumerable<IParameterController> _parameterControllers;

        public TaskPaneWizardViewController(TaskPaneWizard wizard, TaskPaneWizardView wizardView, IParameterControllerFactory parameterFactory)
        {
            _wizardView = wizardView ?? throw new ArgumentNullException(nameof(wizardView));
            if (parameterFactory == null) throw new ArgumentNullException(nameof(parameterFactory));

            // ToArray creates the controllers once. Model.Parameters and SyncModel then work on
            // the same instances, whereas a lazy Select would call the factory again on every
            // enumeration. A null Parameters list yields no controllers.
            _parameterControllers = _wizardView.Parameters?.Select(p => parameterFactory.Create(p, RefEditManager.Instance)).ToArray() ?? Enumerable.Empty<IParameterController>();

            Model = new UIWizardViewModel
            {
                Parameters = new ObservableCollection<UIParameterModel>(_parameterControllers.Select(c => c.Model)),
                Commands = new ObservableCollection<UICommandModel>(_wizardView.Commands.Select(cmd => new UICommandModel(
                    new DelegateCommand(_ =>
                    {
                        // Each command handler gets the owning wizard and this view, so a command
                        // can read or change the view's parameters.
                        cmd.CommandHandler.Invoke(wizard, _wizardView);
                    })){
                    Text = cmd.Title,
                    Tooltip = cmd.HelpTooltip,
                }))
            };

            // The model is filled once here so the panel shows parameter state and titles before
            // any external sync.
            SyncModel();
        }

        public void SyncModel()
        {
            foreach (var controller in _parameterControllers)
                controller.SyncModel();

            Model.Title = _wizardView.Title;

            var group = _wizardView.Group;
            Model.Group = group;

            // With an empty HelpUrl the link has neither a Uri nor a command. A non-empty HelpUrl
            // must be an absolute URI, because new Uri(string) throws otherwise.
            Model.HelpLink = new UILinkViewModel(_wizardView.HelpText,
                            !string.IsNullOrEmpty(_wizardView.HelpUrl) ? new Uri(_wizardView.HelpUrl) : null,
                            !string.IsNullOrEmpty(_wizardView.HelpUrl) ? new DelegateCommand(_ =>
                            {
                                SeoToolsUtils.OpenWebpage(_wizardView.HelpUrl);
                            }) : null);
        }
    }
}
