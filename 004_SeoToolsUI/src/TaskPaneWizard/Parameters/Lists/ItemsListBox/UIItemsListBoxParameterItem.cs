namespace SeoToolsUI.TaskPaneWizard.Parameters.Lists.ItemsListBox
{
    /// <summary>
    /// A checkable item; several may be selected.
    /// </summary>
    public class UIItemsListBoxParameterItem : UIListParameterItem
    {
        private bool _isSelected;

        public bool IsSelected { get { return _isSelected; } set { Set(ref _isSelected, value); } }
    }
}
