namespace SeoToolsUI.Spider.Columns.Page
{
    /// <summary>
    /// Is found on page: the text searched for and case sensitivity.
    /// </summary>
    public class UIIsFoundOnPageColumn : UISpiderColumn
    {
        private string _text;
        private bool _caseSensitive;

        public string Text { get { return _text; } set { Set(ref _text, value); } }
        public bool CaseSensitive { get { return _caseSensitive; } set { Set(ref _caseSensitive, value); } }
    }
}
