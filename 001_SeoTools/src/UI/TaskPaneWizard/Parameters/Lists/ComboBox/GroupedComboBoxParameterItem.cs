/*
 * Settable entry for the grouped drop-down: identifier, display title and the group it is listed
 * under.
 */
using SeoTools.UI.TaskPaneWizard.Parameters.Lists.ComboBox;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Lists.ComboBox
{
	public class GroupedComboBoxParameterItem : IGroupedComboBoxParameterItem
	{
		public string Identifier { get; set; }
		public string Title { get; set; }
		public string Group { get; set; }
	}
}
