namespace SeoToolsUI.TaskPaneWizard.Parameters.Lists.ItemsListBox
{
    /// <summary>
    /// A list of check boxes; the chosen values are the items with IsSelected.
    /// </summary>
    public class UIItemsListBoxParameterModel : UIListParameterModel<UIItemsListBoxParameterItem>
    {
    }
}
