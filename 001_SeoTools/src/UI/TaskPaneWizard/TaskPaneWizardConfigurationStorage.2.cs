using System;
using System.Linq;
using System.Xml.Linq;
using SeoTools.UI.TaskPaneWizard.Views;

namespace SeoTools.UI.TaskPaneWizard
{
    /// <summary>
    /// Presets are Configuration elements under the shared settings node. Every index argument
    /// counts only the elements whose Identifier and ViewIdentifier match this wizard and view, in
    /// document order.
    /// </summary>
    public class TaskPaneWizardConfigurationStorage
    {
        public string[] GetConfigurations(TaskPaneWizard wizard, TaskPaneWizardView view)
        {
            return GetConfigurationNodes(SeoToolsSettings.Instance.TaskPaneWizardConfigurations, wizard, view)
                .Select(x => x.Attribute("Name").Value)
                .ToArray();
        }

        /// <summary>
        /// Replaces any preset of the same name for this wizard and view, compared
        /// case-sensitively. The new one is appended, so it moves to the end and later indices
        /// shift down by one.
        /// </summary>
        public void Save(TaskPaneWizard wizard, TaskPaneWizardView view, string configurationName)
        {
            XElement configurations = SeoToolsSettings.Instance.TaskPaneWizardConfigurations;

            var configuration = new XElement("Configuration",
                new XAttribute("Name", configurationName),
                new XAttribute("Identifier", wizard.Identifier),
                new XAttribute("ViewIdentifier", view.Identifier),
                new XElement("ValuesMode", wizard.ValuesMode ? "True" : "False"),
                new XElement("FormulaMode", wizard.FormulaMode ? "True" : "False"),
                new XElement("Dump", wizard.Dump ? "True" : "False"),
                new XElement("Transpose", wizard.Transpose ? "True" : "False"));
            foreach (var parameter in view.Parameters)
            {
                configuration.Add(parameter.SaveConfig());
            }

            // Runs only after every parameter's SaveConfig has succeeded, so a throw there leaves
            // the old preset in place.
            GetConfigurationNodes(configurations, wizard, view)
                .Where(x => x.Attribute("Name").Value.Equals(configurationName))
                .Remove();

            configurations.Add(configuration);

            SeoToolsSettings.Instance.Save();
        }

        /// <summary>
        /// An index outside the filtered list throws from ElementAt.
        /// </summary>
        public void Rename(TaskPaneWizard wizard, TaskPaneWizardView view, int index, string newName)
        {
            XElement configurations = SeoToolsSettings.Instance.TaskPaneWizardConfigurations;
            GetConfigurationNodes(configurations, wizard, view)
                .ElementAt(index)
                .Attribute("Name")
                .Value = newName;

            SeoToolsSettings.Instance.Save();
        }

        public void Remove(TaskPaneWizard wizard, TaskPaneWizardView view, int index)
        {
            XElement configurations = SeoToolsSettings.Instance.TaskPaneWizardConfigurations;

            System.Collections.Generic.IEnumerable<XElement> configurationNodes = GetConfigurationNodes(configurations, wizard, view);
            XElement node = configurationNodes.ElementAt(index);
            node.Remove();

            SeoToolsSettings.Instance.Save();
        }

        /// <summary>
        /// Changes only the wizard in memory. Nothing is written back to settings.
        /// </summary>
        public void Load(TaskPaneWizard wizard, TaskPaneWizardView view, int index)
        {
            XElement configurations = SeoToolsSettings.Instance.TaskPaneWizardConfigurations;

            System.Collections.Generic.IEnumerable<XElement> configurationNodes = GetConfigurationNodes(configurations, wizard, view);

            // Reset runs first so anything the preset omits falls back to defaults rather than
            // keeping values from the previous preset.
            wizard.Reset();

            XElement configuration = configurationNodes.ElementAt(index);
            foreach (var parameter in view.Parameters)
            {
                parameter.LoadConfig(configuration);
            }

            // A preset without this element keeps the reset value. Any text other than exactly
            // "True" reads as false.
            XElement valuesModeNode = configuration.Element("ValuesMode");
            if (valuesModeNode != null)
            {
                wizard.ValuesMode = valuesModeNode.Value.Equals("True");
            }

            XElement formulaModeNode = configuration.Element("FormulaMode");
            if (formulaModeNode != null)
            {
                wizard.FormulaMode = formulaModeNode.Value.Equals("True");
            }

            XElement dumpNode = configuration.Element("Dump");
            if (dumpNode != null)
            {
                wizard.Dump = dumpNode.Value.Equals("True");
            }

            XElement transposeNode = configuration.Element("Transpose");
            if (transposeNode != null)
            {
                wizard.Transpose = transposeNode.Value.Equals("True");
            }
        }

        /// <summary>
        /// The query is lazy and rereads the XML on each enumeration. A Configuration missing
        /// either identifier attribute throws NullReferenceException.
        /// </summary>
        private System.Collections.Generic.IEnumerable<XElement> GetConfigurationNodes(XElement configurations, TaskPaneWizard wizard, TaskPaneWizardView view)
        {
            return configurations.Elements("Configuration")
                .Where(x => x.Attribute("Identifier").Value.Equals(wizard.Identifier)
                            && x.Attribute("ViewIdentifier").Value.Equals(view.Identifier));
        }
    }
}
