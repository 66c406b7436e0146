/*
 * Stores named wizard setups as Configuration elements in the settings'
 * TaskPaneWizardConfigurations element, keyed by wizard identifier, view identifier and name. Each
 * element holds the four insert toggles and one saved element per parameter. An index used by
 * Rename, Remove and Load is the position among one wizard and view's configurations, in the order
 * GetConfigurations returns the names. Every change ends with a settings save.
 */
using SeoTools.UI.TaskPaneWizard.Views;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace SeoTools.UI.TaskPaneWizard
{
    public class TaskPaneWizardConfigurationStorage
    {
        public string[] GetConfigurations(TaskPaneWizard wizard, TaskPaneWizardView view)
        {
            var root = LoadConfigurations();
            return GetConfigurations(root, wizard, view).Select(e => e.Attribute("Name").Value).ToArray();
        }

        public void Save(TaskPaneWizard wizard, TaskPaneWizardView view, string configurationName)
        {
            var root = LoadConfigurations();
            var configuration = new XElement("Configuration",
                new XAttribute("Name", configurationName),
                new XAttribute("Wizard", wizard.Identifier),
                new XAttribute("View", view.Identifier),
                new XElement("InsertValues", wizard.ValuesMode ? "true" : "false"),
                new XElement("InsertFormula", wizard.FormulaMode ? "true" : "false"),
                new XElement("InsertDump", wizard.Dump ? "true" : "false"),
                new XElement("InsertTranspose", wizard.Transpose ? "true" : "false")
            );
            foreach (var parameter in view.Parameters)
            {
                configuration.Add(parameter.SaveConfig());
            }

            // Any configuration with the same name for this wizard and view is replaced, so names
            // stay unique per view. The new one is appended, so it moves to the end of the index
            // order.
            GetConfigurations(root, wizard, view).Where(e => e.Attribute("Name").Value.Equals(configurationName))
                .Remove();
            root.Add(configuration);

            SeoToolsSettings.Instance.Save();
        }

        public void Rename(TaskPaneWizard wizard, TaskPaneWizardView view, int index, string newName)
        {
            var root = GetConfigurations(LoadConfigurations(), wizard, view);
            // ElementAt throws ArgumentOutOfRangeException when the index is beyond this view's
            // configurations.
            root.ElementAt(index).Attribute("Name").Value = newName;
            SeoToolsSettings.Instance.Save();
        }

        public void Remove(TaskPaneWizard wizard, TaskPaneWizardView view, int index)
        {
            var root = LoadConfigurations();
            GetConfigurations(root, wizard, view).ElementAt(index).Remove();
            SeoToolsSettings.Instance.Save();
        }

        public void Load(TaskPaneWizard wizard, TaskPaneWizardView view, int index)
        {
            var root = LoadConfigurations();
            var configurations = GetConfigurations(root, wizard, view);

            // Reset first, so a parameter or toggle missing from the saved configuration falls
            // back to its default.
            wizard.Reset();
            var configuration = configurations.ElementAt(index);

            foreach (var parameter in view.Parameters)
            {
                parameter.LoadConfig(configuration);
            }

            var insertValues = configuration.Element("InsertValues");
            if (insertValues != null)
            {
                // Only the exact text "true" turns a toggle on; any other text turns it off.
                wizard.ValuesMode = insertValues.Value.Equals("true");
            }

            var insertFormula = configuration.Element("InsertFormula");
            if (insertFormula != null)
            {
                wizard.FormulaMode = insertFormula.Value.Equals("true");
            }

            var insertDump = configuration.Element("InsertDump");
            if (insertDump != null)
            {
                wizard.Dump = insertDump.Value.Equals("true");
            }

            var insertTranspose = configuration.Element("InsertTranspose");
            if (insertTranspose != null)
            {
                wizard.Transpose = insertTranspose.Value.Equals("true");
            }
        }

        private XElement LoadConfigurations()
        {
            return SeoToolsSettings.Instance.TaskPaneWizardConfigurations;
        }

        private IEnumerable<XElement> GetConfigurations(XElement rootElement, TaskPaneWizard wizard, TaskPaneWizardView view)
        {
            return rootElement.Elements("Configuration")
                              .Where(e => e.Attribute("Wizard").Value.Equals(wizard.Identifier) &&
                                          e.Attribute("View").Value.Equals(view.Identifier));
        }
    }
}
