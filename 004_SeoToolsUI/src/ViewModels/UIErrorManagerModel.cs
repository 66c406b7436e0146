using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace SeoToolsUI.ViewModels
{
    /// <summary>
    /// The error-rule editor. Rules are edited in place; the caller reads them back only when the
    /// window returns true.
    /// </summary>
    public class UIErrorManagerModel
    {
        public enum Scope { Session, Permanent }

        /// <summary>
        /// One rule: for a function name and exception type (patterns), the value to return and
        /// whether to show the alert; a session rule is not stored.
        /// </summary>
        public class Rule
        {
            public string MatchFunction { get; set; }
            public string MatchException { get; set; }
            public string ReturnValue { get; set; }
            public bool ShowMessage { get; set; }
            public Scope Scope { get; set; }
        }

        private ObservableCollection<Rule> _rules = new ObservableCollection<Rule>();

        public string WindowTitle { get; set; }

        /// <summary>Kept as an editable collection, so rows can be added and removed in the window.</summary>
        public IEnumerable<Rule> Rules
        {
            get { return _rules; }
            set { _rules = new ObservableCollection<Rule>(value ?? new Rule[0]); }
        }

        public ICommand _OpenHelp { get; set; }
    }
}
