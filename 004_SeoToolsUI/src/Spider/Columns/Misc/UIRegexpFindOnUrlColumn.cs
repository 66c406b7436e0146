namespace SeoToolsUI.Spider.Columns.Misc
{
    /// <summary>
    /// Regular-expression find on the URL: the pattern, the group returned and case sensitivity.
    /// </summary>
    public class UIRegexpFindOnUrlColumn : UISpiderColumn
    {
        private string _regexp;
        private int _regexpGroup;
        private bool _regexpCaseSensitive;

        public string Regexp { get { return _regexp; } set { Set(ref _regexp, value); } }
        public int RegexpGroup { get { return _regexpGroup; } set { Set(ref _regexpGroup, value); } }
        public bool RegexpCaseSensitive { get { return _regexpCaseSensitive; } set { Set(ref _regexpCaseSensitive, value); } }
    }
}
