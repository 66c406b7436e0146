/*
 * Settable entry for the custom-value drop-down; IsCustom marks the entry whose choice makes the
 * controller fill in the initial custom value.
 */
using SeoTools.UI.TaskPaneWizard.Parameters.Lists.ComboBox;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Lists.ComboBox
{
	public class GroupedComboBoxCustomValueParameterItem : IGroupedComboBoxCustomValueParameterItem
	{
		public string Identifier { get; set; }
		public string Title { get; set; }
		public string Group { get; set; }
        public bool IsCustom { get; set; }
    }
}
