using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using SeoTools.Utils;

namespace SeoTools.UI.TaskPaneWizard.Parameters.TextBox
{
    public class TextBoxParameter : Parameter
    {
        private string mDefaultValue;
        private string mSyntax;
        private string mSyntaxHelpText;
        private string mValue;
        private bool mPassword;
        private bool mHidden;
        private int mMaxLength;
        private bool mMultiline;
        private bool mAcceptRange;
        private SelectValueDelegate mSelectValue;

        public string DefaultValue
        {
            get => mDefaultValue;
            set => mDefaultValue = value;
        }

        public string Syntax
        {
            get => mSyntax;
            set => mSyntax = value;
        }

        public string SyntaxHelpText
        {
            get => mSyntaxHelpText;
            set => mSyntaxHelpText = value;
        }

        public string Value
        {
            get => mValue;
            set => mValue = value;
        }

        public bool Password
        {
            get => mPassword;
            set => mPassword = value;
        }

        public bool Hidden
        {
            get => mHidden;
            set => mHidden = value;
        }

        public int MaxLength
        {
            get => mMaxLength;
            set => mMaxLength = value;
        }

        public bool Multiline
        {
            get => mMultiline;
            set => mMultiline = value;
        }

        public bool AcceptRange
        {
            get => mAcceptRange;
            set => mAcceptRange = value;
        }

        public SelectValueDelegate SelectValue
        {
            get => mSelectValue;
            set => mSelectValue = value;
        }

        public override XElement SaveConfig()
        {
            var config = base.SaveConfig();
            // Null is written as empty text, so a reload gives "" rather than null.
            config.SetValue(Value ?? "");
            return config;
        }

        protected override void LoadConfigFromNode(XElement xNode)
        {
            Value = StringUtils.FixLonelyLf(xNode.Value);
        }

        public override void Reset()
        {
            Value = DefaultValue;
        }

        public override object[] GetValues()
        {
            return new object[] {Value};
        }

        public override Type[] GetValueTypes()
        {
            return new[] {typeof(string)};
        }

        public override string[] GetValueNames()
        {
            return null;
        }

        public override void SetValues(object[] values)
        {
            // A null leaves the current value in place.
            if (values[0] != null)
            {
                Value = Convert.ToString(values[0]);
            }
        }

        public override void ValidateValues(List<ValidationError> errors, object[] values)
        {
            // Checks the passed value, not the stored one. Null converts to an empty string, so it
            // fails only when required.
            errors.AddRange(Validate(Convert.ToString(values[0])));
        }

        public override IEnumerable<ValidationError> Validate()
        {
            return Validate(Value);
        }

        public IEnumerable<ValidationError> Validate(string value)
        {
            // The required check runs first and at most one error is returned. An empty optional
            // value skips the pattern check.
            if (this.Required && string.IsNullOrEmpty(value))
                return new ValidationError[] { new ValidationError { ErrorText = $"Параметер {Title} обьязательный", Parameter = this } };
            if (!string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(this.Syntax) && ValidateSyntax(value))
                return new ValidationError[] { new ValidationError { ErrorText = $"Параметер {Title} не является верной!{Environment.NewLine}{this.GetSyntaxHelpText()}", Parameter = this } };
            return Enumerable.Empty<ValidationError>();
        }

        private bool ValidateSyntax(string a)
        {
            try
            {
                // In multiline mode each line is trimmed, which also drops a trailing \r, and
                // blank lines are skipped. Otherwise the whole value is tested as one string.
                var lines = this.Multiline ? a.Trim().Split('\n').Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)).ToArray() : new[] { a };
                var regex = new Regex(this.Syntax);
                // True means invalid: at least one line failed. IsMatch finds the pattern anywhere
                // in a line unless the pattern anchors it. For example, pattern ^\d+$ with lines
                // "12" and "ab" gives true.
                return lines.Any(s => !regex.IsMatch(s));
            }
            catch (Exception) { }
            // A pattern that fails to compile or to match lands here, and the value passes.
            return false;
        }

        private string GetSyntaxHelpText()
        {
            // Custom help text wins. The pattern "<URL>" gets built-in hints instead of echoing
            // the pattern.
            if (!string.IsNullOrEmpty(this.SyntaxHelpText))
                return this.SyntaxHelpText;
            else if (this.Syntax == "<URL>")
                return this.Multiline ? "выбрать файл .txt" : "Пример: http://урл адрес страницы";
            else if (this.Multiline)
                return "Cвойство (каждая строка): " + this.Syntax;
            return "Cвойство: " + this.Syntax;
        }
    }
}
