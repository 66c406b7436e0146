namespace SeoToolsUI.Spider.Columns.Misc
{
    /// <summary>
    /// JsonPath on the URL: the JSONPath expression.
    /// </summary>
    public class UIJsonPathOnUrlColumn : UISpiderColumn
    {
        private string _jsonPath;

        public string JsonPath { get { return _jsonPath; } set { Set(ref _jsonPath, value); } }
    }
}
