using System.Windows.Input;
using SeoToolsUI.MVVM;

namespace SeoToolsUI.Spider.Modes
{
    /// <summary>
    /// Workbook mode: the address of the cells holding the URLs; Select picks it in Excel.
    /// </summary>
    public class UIWorkbookMode : ViewModelBase
    {
        private string _address;

        public ICommand Select { get; set; }

        public string Address { get { return _address; } set { Set(ref _address, value); } }
    }
}
