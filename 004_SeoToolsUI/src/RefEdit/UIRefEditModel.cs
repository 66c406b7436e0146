using System.Windows.Input;
using SeoToolsUI.MVVM;

namespace SeoToolsUI.RefEdit
{
    /// <summary>
    /// Picking a cell range in Excel: Address follows the selection, Select accepts it.
    /// </summary>
    public class UIRefEditModel : ViewModelBase
    {
        private string _address;

        public ICommand Select { get; set; }

        public string Address { get { return _address; } set { Set(ref _address, value); } }
    }
}
