using System.Collections.ObjectModel;

namespace SeoToolsUI.Spider.Columns.Page
{
    /// <summary>
    /// How a find-on-page column returns its matches; the same names as the add-in's
    /// FindOnPageColumn.Mode.
    /// </summary>
    public enum OutputMode
    {
        All,
        First,
        Delimited
    }

    /// <summary>
    /// Find on page: the item searched for (chosen from Items), the output mode and, for
    /// Delimited, the separator. ShowSeparator is the Visibility of the separator box as text
    /// ("Visible" or "Hidden").
    /// </summary>
    public class UIFindOnPageColumn : UISpiderColumn
    {
        private OutputMode _outputMode;
        private string _selectedItem, _separator, _showSeparator;

        public ObservableCollection<string> Items { get; set; }
        public string SelectedItem { get { return _selectedItem; } set { Set(ref _selectedItem, value); } }
        public OutputMode OutputMode { get { return _outputMode; } set { Set(ref _outputMode, value); } }
        public string Separator { get { return _separator; } set { Set(ref _separator, value); } }
        public string ShowSeparator { get { return _showSeparator; } set { Set(ref _showSeparator, value); } }
    }
}
