using System.Xml.Linq;

namespace SeoTools.UI.TaskPaneWizard.Parameters
{
    public interface IParameterFactory
    {
        IParameter Create(XElement xElement);
        /// <summary>
        /// This overload lets callers supply the builder for the value-picker callback.
        /// </summary>
        IParameter Create(XElement xElement, BuildSelectValueDelegate buildSelectValueDelegate);
    }
}
