/*
 * Creates one wizard controller per call and gives every controller the same parameter controller
 * factory and configuration storage. It opens either a connector wizard or a new instance of a
 * given wizard type.
 */
using SeoTools.Connectors;
using SeoTools.UI.TaskPaneWizard.Connectors;
using SeoTools.UI.TaskPaneWizard.Parameters;

namespace SeoTools.UI.TaskPaneWizard
{
    public class TaskPaneWizardManager
    {
        private static TaskPaneWizardManager _instance;
        /// <summary>
        /// The instance is created on first access and reused after that.
        /// </summary>
        public static TaskPaneWizardManager Instance => _instance ?? (_instance = new TaskPaneWizardManager());

        private readonly IParameterControllerFactory _paramControllerFactory = new ParameterControllerFactory();
        private readonly TaskPaneWizardConfigurationStorage _storage = new TaskPaneWizardConfigurationStorage();

        public void ShowConnector(string connectorId)
        {
            // The connector is looked up already initialized by its identifier before its wizard
            // is shown.
            ShowConnector(ConnectorManager.Instance.Value.GetInitializedConnector(connectorId));
        }

        public void ShowConnector(AbstractConnector connector)
        {
            var controller = new ConnectorWizardController(new ConnectorWizard(), _paramControllerFactory, _storage);
            // The connector's suite and identifier tell the controller which connector to show.
            controller.Show(connector.Suite, connector.Identifier);
        }

        public void Show<T>() where T : TaskPaneWizard, new()
        {
            var controller = new TaskPaneWizardController(new T(), _paramControllerFactory, _storage);
            controller.Show();
        }


    }
}
