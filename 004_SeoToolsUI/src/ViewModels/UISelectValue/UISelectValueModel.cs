using System.Collections.ObjectModel;
using System.Windows.Input;
using SeoToolsUI.MVVM;

namespace SeoToolsUI.ViewModels.UISelectValue
{
    /// <summary>
    /// A table of rows (a key and up to four more columns, headed Header1..Header5) to pick one
    /// from, loaded page by page when ShowPaginationControls is set. IdHeader and TitleHeader name
    /// the first two columns.
    /// </summary>
    public class UISelectValueModel : ViewModelBase
    {
        private ObservableCollection<UISelectItemModel> _items;
        private bool _hasMorePages;
        private string _paginationInfo;

        public UISelectValueModel(ICommand ok, ICommand cancel, ICommand nextPage = null)
        {
            _OkCommand = ok;
            _CancelCommand = cancel;
            _NextPageCommand = nextPage;
        }

        public ICommand _OkCommand { get; }
        public ICommand _CancelCommand { get; }
        public ICommand _NextPageCommand { get; }

        public string Title { get; set; }
        public string Header1 { get; set; }
        public string Header2 { get; set; }
        public string Header3 { get; set; }
        public string Header4 { get; set; }
        public string Header5 { get; set; }
        public string IdHeader { get { return Header1; } set { Header1 = value; } }
        public string TitleHeader { get { return Header2; } set { Header2 = value; } }

        public ObservableCollection<UISelectItemModel> Items { get { return _items; } set { Set(ref _items, value); } }
        public UISelectItemModel SelectedItem { get; set; }

        public bool ShowPaginationControls { get; set; }
        public bool HasMorePages { get { return _hasMorePages; } set { Set(ref _hasMorePages, value); } }
        public string PaginationInfo { get { return _paginationInfo; } set { Set(ref _paginationInfo, value); } }
    }
}
