using System.Windows.Input;
using SeoToolsUI.MVVM;

namespace SeoToolsUI.ViewModels
{
    /// <summary>
    /// The start window. Without Pro the window cannot be closed for IfNotProShowFor seconds.
    /// HideOnStartup runs with the check box state (a boxed bool); Closed runs when the window
    /// has closed.
    /// </summary>
    public class UIStartModel : ViewModelBase
    {
        private bool _isPro;

        public string AdUrl { get; set; }
        public string ApplicationName { get; set; }
        public string ApplicationVersion { get; set; }
        public int IfNotProShowFor { get; set; }
        public bool IsHideOnStartup { get; set; }

        public bool IsPro
        {
            get { return _isPro; }
            set { Set(ref _isPro, value); }
        }

        public ICommand Closed { get; set; }
        public ICommand Register { get; set; }
        public ICommand HideOnStartup { get; set; }
        public ICommand WhatsNew { get; set; }
    }
}
