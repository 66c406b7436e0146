using System.Collections.Generic;
using System.Xml.Linq;

namespace SeoTools.UI.TaskPaneWizard.Parameters
{
    public interface IParameterFactory
    {
        IParameter Create(XElement xElement);
        /// <summary>
        /// This overload lets callers supply the builder for the value-picker callback, and the
        /// parameters built so far.
        /// </summary>
        IParameter Create(XElement xElement, BuildSelectValueDelegate buildSelectValueDelegate, List<IParameter> Settings = null);
    }
}
