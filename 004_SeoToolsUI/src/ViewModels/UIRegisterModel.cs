using System;
using System.Windows.Input;
using SeoToolsUI.MVVM;

namespace SeoToolsUI.ViewModels
{
    /// <summary>
    /// The licence window: the stored activation (Registered, Email, LicenseKey, Expires,
    /// CustomerName), an optional feature the user tried (FeatureTitle, FeatureUrl), the busy flag
    /// while the store is asked, and the commands. Close runs when the window has closed.
    /// </summary>
    public class UIRegisterModel : ViewModelBase
    {
        private bool _registered;
        private bool _registering;
        private string _email;
        private string _licenseKey;
        private DateTime? _expires;
        private string _customerName;
        private string _featureTitle;
        private string _featureUrl;

        public bool Registered { get { return _registered; } set { Set(ref _registered, value); } }
        public bool Registering { get { return _registering; } set { Set(ref _registering, value); } }
        public string Email { get { return _email; } set { Set(ref _email, value); } }
        public string LicenseKey { get { return _licenseKey; } set { Set(ref _licenseKey, value); } }
        public DateTime? Expires { get { return _expires; } set { Set(ref _expires, value); } }
        public string CustomerName { get { return _customerName; } set { Set(ref _customerName, value); } }
        public string FeatureTitle { get { return _featureTitle; } set { Set(ref _featureTitle, value); } }
        public string FeatureUrl { get { return _featureUrl; } set { Set(ref _featureUrl, value); } }

        public UIProxyModel ProxySettings { get; set; }

        public ICommand Purchase { get; set; }
        public ICommand Register { get; set; }
        public ICommand Unregister { get; set; }
        public ICommand Trial { get; set; }
        public ICommand OpenFeatureUrl { get; set; }
        public ICommand OpenProxySettings { get; set; }
        /// <summary>Opens the web address given as the (string) command parameter.</summary>
        public ICommand OpenWebsite { get; set; }
        public ICommand Close { get; set; }

        /// <summary>Back to the unregistered state: no activation details, not busy.</summary>
        public void Reset()
        {
            Registered = false;
            Registering = false;
            Email = null;
            LicenseKey = null;
            Expires = null;
            CustomerName = null;
        }
    }
}
