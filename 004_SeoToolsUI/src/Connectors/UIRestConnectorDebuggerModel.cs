using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Windows.Input;
using SeoToolsUI.MVVM;

namespace SeoToolsUI.Connectors
{
    /// <summary>
    /// The REST connector debugger: the request sent (URL, headers, form and body), the response
    /// body and the parser XML, both editable, and Results, the table _ParseCommand parses from
    /// them.
    /// </summary>
    public class UIRestConnectorDebuggerModel : ViewModelBase
    {
        private string _responseBody, _responseParser;
        private DataTable _results;

        public UIRestConnectorDebuggerModel(ICommand parse)
        {
            _ParseCommand = parse;
        }

        public ICommand _ParseCommand { get; }

        public Uri RequestUrl { get; set; }
        public string RequestBody { get; set; }
        public string RequestForm { get; set; }
        public ObservableCollection<HeaderModel> RequestHeaders { get; set; }

        public string ResponseBody { get { return _responseBody; } set { Set(ref _responseBody, value); } }
        public string ResponseParser { get { return _responseParser; } set { Set(ref _responseParser, value); } }
        public DataTable Results { get { return _results; } set { Set(ref _results, value); } }
    }
}
