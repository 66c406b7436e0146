using System.Collections.ObjectModel;

namespace SeoToolsUI.TaskPaneWizard.Parameters.Lists
{
    /// <summary>
    /// A parameter chosen from Items; SelectedItem is null when nothing is chosen.
    /// </summary>
    public abstract class UIListParameterModel<TItem> : UIParameterModel where TItem : UIListParameterItem
    {
        private ObservableCollection<TItem> _items;
        private TItem _selectedItem;

        public ObservableCollection<TItem> Items { get { return _items; } set { Set(ref _items, value); } }
        public TItem SelectedItem { get { return _selectedItem; } set { Set(ref _selectedItem, value); } }
    }
}
