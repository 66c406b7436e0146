using System.Collections.ObjectModel;
using System.Windows.Input;
using SeoToolsUI.ViewModels.ItemViewModels;

namespace SeoToolsUI.ViewModels
{
    /// <summary>
    /// A list of named entries to pick, rename or delete; SelectedIndex is -1 when nothing is
    /// selected.
    /// </summary>
    public class UISelectDialogModel
    {
        public UISelectDialogModel(ICommand rename, ICommand delete, ICommand ok, ICommand cancel)
        {
            _RenameCommand = rename;
            _DeleteCommand = delete;
            _OkCommand = ok;
            _CancelCommand = cancel;
        }

        public ICommand _RenameCommand { get; }
        public ICommand _DeleteCommand { get; }
        public ICommand _OkCommand { get; }
        public ICommand _CancelCommand { get; }

        public string Title { get; set; }
        public ObservableCollection<UISelectDialogItemModel> Items { get; set; }
        public int SelectedIndex { get; set; } = -1;
    }
}
