using SeoToolsUI.TaskPaneWizard.Components;

/// <summary>
/// One map entry in TaskPaneNavigator. The controller's CtpId decides whether re-registering
/// releases the old pane.
/// </summary>
internal class PaneRegistration
{
    private string key;
    private UIWizardViewModel viewModel;
    private SeoTools.UI.TaskPaneWizard.TaskPaneWizardController controller;
    internal string Key
    {
        get { return key; }
        set { key = value; }
    }

    internal UIWizardViewModel ViewModel
    {
        get { return viewModel; }
        set { viewModel = value; }
    }

    internal SeoTools.UI.TaskPaneWizard.TaskPaneWizardController Controller
    {
        get { return controller; }
        set { controller = value; }
    }

    public PaneRegistration()
    {
    }
}
