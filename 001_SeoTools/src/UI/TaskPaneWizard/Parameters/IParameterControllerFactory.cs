using SeoTools.UI.RefEdit;

namespace SeoTools.UI.TaskPaneWizard.Parameters
{
    public interface IParameterControllerFactory
    {
        /// <summary>
        /// The cell-reference manager is optional and is null when omitted.
        /// </summary>
        IParameterController Create(IParameter parameter, IRefEditManager refEditManager=null);
    }
}
