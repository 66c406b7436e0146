using System.Windows.Input;
using SeoToolsUI.MVVM;

namespace SeoToolsUI.TaskPaneWizard.Parameters.TextBox
{
    /// <summary>
    /// A text parameter. Select (enabled when HasSelect) picks a value from a list. When
    /// IsRefEditEnabled, setting IsRefEditing starts picking a cell reference in Excel and
    /// clearing it stops; IsAcceptRange allows a range rather than one cell. IsHidden is the
    /// Visibility of the box as text ("Visible" or "Collapsed"). Syntax, when set, is the pattern
    /// the value must follow, explained by SyntaxHelpText.
    /// </summary>
    public class UITextBoxParameterModel : UIParameterModel
    {
        private string _value, _syntax, _syntaxHelpText, _isHidden = "Visible";
        private bool _hasSelect, _isMultiline, _isPassword, _isAcceptRange, _isRefEditEnabled, _isRefEditing;
        private int _maxLength;

        public ICommand Select { get; set; }

        public string Value { get { return _value; } set { Set(ref _value, value); } }
        public bool HasSelect { get { return _hasSelect; } set { Set(ref _hasSelect, value); } }
        public bool IsMultiline { get { return _isMultiline; } set { Set(ref _isMultiline, value); } }
        public string Syntax { get { return _syntax; } set { Set(ref _syntax, value); } }
        public string SyntaxHelpText { get { return _syntaxHelpText; } set { Set(ref _syntaxHelpText, value); } }
        public bool IsPassword { get { return _isPassword; } set { Set(ref _isPassword, value); } }
        public int MaxLength { get { return _maxLength; } set { Set(ref _maxLength, value); } }
        public bool IsAcceptRange { get { return _isAcceptRange; } set { Set(ref _isAcceptRange, value); } }
        public string IsHidden { get { return _isHidden; } set { Set(ref _isHidden, value); } }
        public bool IsRefEditEnabled { get { return _isRefEditEnabled; } set { Set(ref _isRefEditEnabled, value); } }
        public bool IsRefEditing { get { return _isRefEditing; } set { Set(ref _isRefEditing, value); } }
    }
}
