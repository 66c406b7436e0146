using System.Collections.ObjectModel;

namespace SeoToolsUI.Spider.Columns.Url
{
    /// <summary>
    /// URL property: the part of the URL shown, chosen from Properties, and the query parameter.
    /// </summary>
    public class UIUrlPropertyColumn : UISpiderColumn
    {
        private string _property;
        private string _queryParam;

        public ObservableCollection<string> Properties { get; set; }
        public string Property { get { return _property; } set { Set(ref _property, value); } }
        public string QueryParam { get { return _queryParam; } set { Set(ref _queryParam, value); } }
    }
}
