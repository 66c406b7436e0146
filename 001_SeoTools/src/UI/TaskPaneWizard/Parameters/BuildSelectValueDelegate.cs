using System.Xml.Linq;
using SeoTools.UI.TaskPaneWizard.Parameters.TextBox;

namespace SeoTools.UI.TaskPaneWizard.Parameters
{
    /// <summary>
    /// Builds the value-picker callback for a parameter from its XML definition.
    /// </summary>
    public delegate SelectValueDelegate BuildSelectValueDelegate(XElement xElement, IParameter p);
}
