namespace SeoToolsUI.Spider.Columns.Misc
{
    /// <summary>
    /// Regular-expression match test on the URL: the pattern and case sensitivity.
    /// </summary>
    public class UIRegexpIsMatchOnUrlColumn : UISpiderColumn
    {
        private string _regexp;
        private bool _regexpCaseSensitive;

        public string Regexp { get { return _regexp; } set { Set(ref _regexp, value); } }
        public bool RegexpCaseSensitive { get { return _regexpCaseSensitive; } set { Set(ref _regexpCaseSensitive, value); } }
    }
}
