/*
 * Extends the generic task pane wizard controller for connectors. Show hands the suite to the
 * connector wizard before the base class shows the requested view. A Reload raised by the wizard
 * shows the panel again at the connector identifier the event carries.
 */
using SeoTools.Connectors;
using SeoTools.UI.TaskPaneWizard.Parameters;
using SeoTools.UI.TaskPaneWizard.Settings;
using SeoTools.Utils;

namespace SeoTools.UI.TaskPaneWizard.Connectors
{
    public class ConnectorWizardController : TaskPaneWizardController
    {
        private readonly ConnectorWizard _connectorWizard;

        public ConnectorWizardController(ConnectorWizard wizard, IParameterControllerFactory parameterFactory, TaskPaneWizardConfigurationStorage storage) : base(wizard, parameterFactory, storage)
        {
            _connectorWizard = wizard;
            _connectorWizard.Reload += ConnectorWizardOnReload;
        }

        public void Show(Suite suite, string initialView)
        {
            _connectorWizard.Init(suite);

            base.Show(initialView);
        }

        private void ConnectorWizardOnReload(object sender, ConnectorReloadEventArgs e)
        {
            // Reloading calls only base.Show, not Init, so the suite from the last Show call stays
            // in effect.
            base.Show(e.ConnectorId);
        }
    }
}
