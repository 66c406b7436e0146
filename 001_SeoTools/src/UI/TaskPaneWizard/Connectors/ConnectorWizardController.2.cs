using SeoTools.UI.TaskPaneWizard.Parameters;

namespace SeoTools.UI.TaskPaneWizard.Connectors
{
    public class ConnectorWizardController : TaskPaneWizardController
    {
        private readonly SeoTools.Connectors.ConnectorWizard _wizard;

        public ConnectorWizardController(SeoTools.Connectors.ConnectorWizard wizard, IParameterControllerFactory factory, TaskPaneWizardConfigurationStorage storage)
            : base(wizard, factory, storage)
        {
            _wizard = wizard;

            // A reload shows the given connector view without calling Init again, so the suite
            // from the last Show stays in use.
            _wizard.Reload += (sender, e) => base.Show(e.ConnectorId);
        }


        public void Show(SeoTools.Connectors.Suite suite, string initialView)
        {
            // The wizard has to be initialised with the suite before the initial view is shown.
            _wizard.Init(suite);
            base.Show(initialView);
        }
    }
}
