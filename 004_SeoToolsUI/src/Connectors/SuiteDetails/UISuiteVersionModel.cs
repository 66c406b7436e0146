using System;
using SeoToolsUI.MVVM;

namespace SeoToolsUI.Connectors.SuiteDetails
{
    /// <summary>
    /// A published version of a suite; IsInstalled marks the installed one.
    /// </summary>
    public class UISuiteVersionModel : ViewModelBase
    {
        private bool _isInstalled;

        public string Version { get; set; }
        public DateTime Date { get; set; }
        public bool IsInstalled { get { return _isInstalled; } set { Set(ref _isInstalled, value); } }
    }
}
