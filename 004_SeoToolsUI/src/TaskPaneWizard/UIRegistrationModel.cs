using System.Windows.Input;
using SeoToolsUI.MVVM;

namespace SeoToolsUI.TaskPaneWizard
{
    /// <summary>
    /// Whether the user may use the wizard; when not, _PurchaseCommand offers the upgrade.
    /// </summary>
    public class UIRegistrationModel : ViewModelBase
    {
        private bool _isRegistered;

        public UIRegistrationModel(ICommand purchase)
        {
            _PurchaseCommand = purchase;
        }

        public ICommand _PurchaseCommand { get; }

        public bool IsRegistered { get { return _isRegistered; } set { Set(ref _isRegistered, value); } }
    }
}
