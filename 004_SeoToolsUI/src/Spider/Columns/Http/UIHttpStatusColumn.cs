using System.Collections.ObjectModel;

namespace SeoToolsUI.Spider.Columns.Http
{
    /// <summary>
    /// HTTP status: the status mode and the part of the status shown, chosen from Parts.
    /// </summary>
    public class UIHttpStatusColumn : UISpiderColumn
    {
        /// <summary>
        /// The first response's status or the final one after redirects; the same names and order
        /// as the add-in's HttpStatusColumn.Mode.
        /// </summary>
        public enum Mode
        {
            First,
            Final
        }

        private Mode _statusMode;
        private string _selectedPart;

        public ObservableCollection<string> Parts { get; set; }
        public Mode StatusMode { get { return _statusMode; } set { Set(ref _statusMode, value); } }
        public string SelectedPart { get { return _selectedPart; } set { Set(ref _selectedPart, value); } }
    }
}
