using System.Collections.ObjectModel;

namespace SeoToolsUI.Spider.Columns.Page
{
    /// <summary>
    /// Find on page: the item searched for (chosen from Items), the output mode and, for
    /// Delimited, the separator. ShowSeparator is the Visibility of the separator box as text
    /// ("Visible" or "Hidden").
    /// </summary>
    public class UIFindOnPageColumn : UISpiderColumn
    {
        /// <summary>
        /// How the matches are returned; the same names and order as the add-in's
        /// FindOnPageColumn.Mode.
        /// </summary>
        public enum Mode
        {
            All,
            First,
            Delimited
        }

        private Mode _outputMode;
        private string _selectedItem, _separator, _showSeparator;

        public ObservableCollection<string> Items { get; set; }
        public string SelectedItem { get { return _selectedItem; } set { Set(ref _selectedItem, value); } }
        public Mode OutputMode { get { return _outputMode; } set { Set(ref _outputMode, value); } }
        public string Separator { get { return _separator; } set { Set(ref _separator, value); } }
        public string ShowSeparator { get { return _showSeparator; } set { Set(ref _showSeparator, value); } }
    }
}
