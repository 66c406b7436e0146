using SeoToolsUI.MVVM;

namespace SeoToolsUI.Spider.Columns
{
    /// <summary>
    /// A chosen column: DisplayHeader is the label shown in the list, Header the editable output
    /// header. Subclasses add the options of their column type.
    /// </summary>
    public class UISpiderColumn : ViewModelBase
    {
        private string _header, _displayHeader;

        public string Header { get { return _header; } set { Set(ref _header, value); } }
        public string DisplayHeader { get { return _displayHeader; } set { Set(ref _displayHeader, value); } }
    }
}
