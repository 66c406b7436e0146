using System.Collections.ObjectModel;

namespace SeoToolsUI.Spider.Columns.Http
{
    /// <summary>
    /// HTTP header: the response header read, chosen from HttpHeaders or typed.
    /// </summary>
    public class UIHttpHeaderColumn : UISpiderColumn
    {
        private string _httpHeader;

        public ObservableCollection<string> HttpHeaders { get; set; }
        public string HttpHeader { get { return _httpHeader; } set { Set(ref _httpHeader, value); } }
    }
}
