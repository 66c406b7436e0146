namespace SeoToolsUI.Spider.Columns.Misc
{
    /// <summary>
    /// CsQuery on the URL: the CSS selector and the optional attribute read from the matches.
    /// </summary>
    public class UICsQueryOnUrlColumn : UISpiderColumn
    {
        private string _query, _attribute;

        public string Query { get { return _query; } set { Set(ref _query, value); } }
        public string Attribute { get { return _attribute; } set { Set(ref _attribute, value); } }
    }
}
