using System.Collections.Generic;
using System.Windows.Input;
using SeoToolsUI.MVVM;

namespace SeoToolsUI.ViewModels
{
    /// <summary>
    /// The WHOIS rule of one TLD as text fields, and the results of testing it on a registered
    /// (TestDomain) and an unregistered (TestDomainNotFound) domain. Load fills the fields from
    /// SelectedTld, Save stores them under it, Test runs the lookups.
    /// </summary>
    public class UITldEditorModel : ViewModelBase
    {
        private string _name, _notFoundRegex, _createdRegex, _updatedRegex, _expiresRegex, _errorRegex;
        private string _dateFormat, _whoIsServer, _whoIsServerParams, _delayMs, _testDomain, _testDomainNotFound;
        private string _testCreated, _testUpdated, _testExpires, _testWhoIs, _testWhoIsNotFound;
        private bool _testIsDomainRegistered, _testNotIsDomainRegistered;

        public ICommand Test { get; set; }
        public ICommand Save { get; set; }
        public ICommand Load { get; set; }

        public List<string> Tlds { get; set; }
        public string SelectedTld { get; set; }

        public string Name { get { return _name; } set { Set(ref _name, value); } }
        public string NotFoundRegex { get { return _notFoundRegex; } set { Set(ref _notFoundRegex, value); } }
        public string CreatedRegex { get { return _createdRegex; } set { Set(ref _createdRegex, value); } }
        public string UpdatedRegex { get { return _updatedRegex; } set { Set(ref _updatedRegex, value); } }
        public string ExpiresRegex { get { return _expiresRegex; } set { Set(ref _expiresRegex, value); } }
        public string ErrorRegex { get { return _errorRegex; } set { Set(ref _errorRegex, value); } }
        public string DateFormat { get { return _dateFormat; } set { Set(ref _dateFormat, value); } }
        public string WhoIsServer { get { return _whoIsServer; } set { Set(ref _whoIsServer, value); } }
        public string WhoIsServerParams { get { return _whoIsServerParams; } set { Set(ref _whoIsServerParams, value); } }
        /// <summary>Delay between lookups in milliseconds, as text.</summary>
        public string DelayMs { get { return _delayMs; } set { Set(ref _delayMs, value); } }
        public string TestDomain { get { return _testDomain; } set { Set(ref _testDomain, value); } }
        public string TestDomainNotFound { get { return _testDomainNotFound; } set { Set(ref _testDomainNotFound, value); } }

        public string TestCreated { get { return _testCreated; } set { Set(ref _testCreated, value); } }
        public string TestUpdated { get { return _testUpdated; } set { Set(ref _testUpdated, value); } }
        public string TestExpires { get { return _testExpires; } set { Set(ref _testExpires, value); } }
        public string TestWhoIs { get { return _testWhoIs; } set { Set(ref _testWhoIs, value); } }
        public string TestWhoIsNotFound { get { return _testWhoIsNotFound; } set { Set(ref _testWhoIsNotFound, value); } }
        public bool TestIsDomainRegistered { get { return _testIsDomainRegistered; } set { Set(ref _testIsDomainRegistered, value); } }
        public bool TestNotIsDomainRegistered { get { return _testNotIsDomainRegistered; } set { Set(ref _testNotIsDomainRegistered, value); } }
    }
}
