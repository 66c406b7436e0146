using System.Collections.ObjectModel;

namespace SeoToolsUI.Spider.Columns.Html
{
    /// <summary>
    /// Html meta: the meta tag read, chosen from Metas.
    /// </summary>
    public class UIHtmlMetaColumn : UISpiderColumn
    {
        private string _meta;

        public ObservableCollection<string> Metas { get; set; }
        public string Meta { get { return _meta; } set { Set(ref _meta, value); } }
    }
}
