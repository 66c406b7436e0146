/*
 * One check-list entry: identifier, display title and default checked state.
 */
namespace SeoTools.UI.TaskPaneWizard.Parameters.Lists.ItemsListBox
{
	public class ItemsListParameterItem
	{
		public string Identifier { get; set; }
		public string Title { get; set; }
		public bool IsSelected { get; set; }
	}
}
