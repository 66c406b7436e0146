using System.Collections.ObjectModel;

namespace SeoToolsUI.Spider.Columns.Http
{
    /// <summary>
    /// Which status an HTTP status column reports; the same names as the add-in's
    /// HttpStatusColumn.Mode: the first response's or the final one after redirects.
    /// </summary>
    public enum StatusMode
    {
        First,
        Final
    }

    /// <summary>
    /// HTTP status: the status mode and the part of the status shown, chosen from Parts.
    /// </summary>
    public class UIHttpStatusColumn : UISpiderColumn
    {
        private StatusMode _statusMode;
        private string _selectedPart;

        public ObservableCollection<string> Parts { get; set; }
        public StatusMode StatusMode { get { return _statusMode; } set { Set(ref _statusMode, value); } }
        public string SelectedPart { get { return _selectedPart; } set { Set(ref _selectedPart, value); } }
    }
}
