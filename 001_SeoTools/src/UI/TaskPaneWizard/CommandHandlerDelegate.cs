using SeoTools.UI.TaskPaneWizard.Views;

namespace SeoTools.UI.TaskPaneWizard
{
    /// <summary>
    /// Handlers receive both the wizard and the view that was active when invoked.
    /// </summary>
    public delegate void CommandHandlerDelegate(TaskPaneWizard wizard, TaskPaneWizardView currentView);
}
