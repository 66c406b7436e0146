#region

using SeoTools.Connectors;
using SeoTools.UI.TaskPaneWizard.Connectors;
using SeoTools.UI.TaskPaneWizard.Parameters;

#endregion

namespace SeoTools.UI.TaskPaneWizard {
    /// <summary>
    /// Every Show call builds a fresh wizard and controller. The parameter controller factory and
    /// the preset storage are shared by all of them.
    /// </summary>
    public class TaskPaneWizardManager {
        private static TaskPaneWizardManager instance;

        public static TaskPaneWizardManager Instance => instance ?? (instance = new TaskPaneWizardManager());

        private readonly IParameterControllerFactory parameterControllerFactory =
            new ParameterControllerFactory();

        private readonly TaskPaneWizardConfigurationStorage taskPaneWizardConfigurationStorage =
            new TaskPaneWizardConfigurationStorage();

        public void ShowConnector(string connectorId) {
            ShowConnector(ConnectorManager.Instance.Value.GetInitializedConnector(connectorId));
        }

        public void ShowConnector(AbstractConnector connector) {
            var wizardController = new ConnectorWizardController(
                new ConnectorWizard(),
                parameterControllerFactory,
                taskPaneWizardConfigurationStorage);
            wizardController.Show(connector.Suite, connector.Identifier);
        }

        /// <summary>
        /// T needs a public parameterless constructor because each call creates a new wizard
        /// instance.
        /// </summary>
        public void Show<T>() where T : TaskPaneWizard, new() {
            var taskPaneWizardController = new TaskPaneWizardController(
                new T(),
                parameterControllerFactory,
                taskPaneWizardConfigurationStorage);

            taskPaneWizardController.Show();
        }
    }
}
