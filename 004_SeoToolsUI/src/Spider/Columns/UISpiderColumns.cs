using System.Collections.ObjectModel;
using System.Windows.Input;
using SeoToolsUI.MVVM;

namespace SeoToolsUI.Spider.Columns
{
    /// <summary>
    /// The column picker: the available types and the chosen columns, each with its highlighted
    /// item, and the commands that add, remove and move columns.
    /// </summary>
    public class UISpiderColumns : ViewModelBase
    {
        private ObservableCollection<UISpiderColumnType> _availableColumnTypes;
        private ObservableCollection<UISpiderColumn> _selectedColumns;
        private UISpiderColumnType _selectedAvailableColumnType;
        private UISpiderColumn _selectedSelectedColumn;

        public UISpiderColumns(ICommand select, ICommand remove, ICommand moveUp, ICommand moveDown)
        {
            _SelectCommand = select;
            _RemoveCommand = remove;
            _MoveUpCommand = moveUp;
            _MoveDownCommand = moveDown;
        }

        public ICommand _SelectCommand { get; }
        public ICommand _RemoveCommand { get; }
        public ICommand _MoveUpCommand { get; }
        public ICommand _MoveDownCommand { get; }

        public ObservableCollection<UISpiderColumnType> AvailableColumnTypes { get { return _availableColumnTypes; } set { Set(ref _availableColumnTypes, value); } }
        public ObservableCollection<UISpiderColumn> SelectedColumns { get { return _selectedColumns; } set { Set(ref _selectedColumns, value); } }
        public UISpiderColumnType SelectedAvailableColumnType { get { return _selectedAvailableColumnType; } set { Set(ref _selectedAvailableColumnType, value); } }
        public UISpiderColumn SelectedSelectedColumn { get { return _selectedSelectedColumn; } set { Set(ref _selectedSelectedColumn, value); } }
    }
}
