using SeoToolsUI.TaskPaneWizard.Parameters;

namespace SeoTools.UI.TaskPaneWizard.Parameters
{
    public interface IParameterController
    {
        /// <summary>
        /// Get-only here; callers read the model but cannot swap it through this interface.
        /// </summary>
        UIParameterModel Model { get; }

        void SyncModel();
    }
}
