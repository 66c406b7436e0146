using System.Windows.Input;
using SeoToolsUI.MVVM;

namespace SeoToolsUI.ViewModels.ItemViewModels
{
    /// <summary>One entry of UISelectDialogModel; a double click runs _SelectCommand.</summary>
    public class UISelectDialogItemModel : ViewModelBase
    {
        private string _item;

        public UISelectDialogItemModel(string item, ICommand select)
        {
            _item = item;
            _SelectCommand = select;
        }

        public string Item { get { return _item; } set { Set(ref _item, value); } }

        public ICommand _SelectCommand { get; }
    }
}
