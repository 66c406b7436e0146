using System.Windows.Input;
using SeoToolsUI.MVVM;

namespace SeoToolsUI.TaskPaneWizard
{
    /// <summary>
    /// Sign-in to the wizard's service. The commands are null for wizards without a service
    /// login. IsAuthenticating is set while a sign-in runs; UserName is the signed-in account.
    /// </summary>
    public class UIAuthenticationModel : ViewModelBase
    {
        private bool _isAuthenticationRequired, _isAuthenticating;
        private string _userName;

        public UIAuthenticationModel(ICommand login, ICommand logout)
        {
            _LoginCommand = login;
            _LogoutCommand = logout;
        }

        public ICommand _LoginCommand { get; }
        public ICommand _LogoutCommand { get; }

        public bool IsAuthenticationRequired { get { return _isAuthenticationRequired; } set { Set(ref _isAuthenticationRequired, value); } }
        public bool IsAuthenticating { get { return _isAuthenticating; } set { Set(ref _isAuthenticating, value); } }
        public string UserName { get { return _userName; } set { Set(ref _userName, value); } }
    }
}
