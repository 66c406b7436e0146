using System.Xml.Linq;

namespace SeoTools.UI.TaskPaneWizard.Parameters
{
    /// <summary>
    /// A value serializes two ways: as formula text and into XML settings.
    /// </summary>
    public interface ITaskPaneWizardValueType
    {
        string SerializeAsFormula();
        void SerializeAsXml(XElement xSettings );
        void DeserializeFromXml( XElement xSettings );
    }
}
