/*
 * Holds a single string input with its default, display options and rules. The value is saved as
 * the element's text and restored from it. Validate applies the required, line-count and regex
 * rules in that order and reports only the first that fails. UpdateDefaultValue and UpdateHelpText
 * adjust the default and the tooltip from outside settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using SeoTools.Utils;

namespace SeoTools.UI.TaskPaneWizard.Parameters.TextBox
{
    public class TextBoxParameter : Parameter
    {
        public string DefaultValue { get; set; }
        public string Syntax { get; set; }
        public string SyntaxHelpText { get; set; }
        public string InsertFieldsFromConnector { get; set; }
        public string Value { get; set; }
        public bool Password { get; set; }
        public bool Hidden { get; set; }
        public int MaxLength { get; set; }
        public bool Multiline { get; set; }
        public int MaxLines { get; set; }
        public bool AcceptRange { get; set; }
        /// <summary>
        /// Optional picker; when set, the controller offers a Select command that calls it.
        /// </summary>
        public SelectValueDelegate SelectValue { get; set; } = null;

        public override XElement SaveConfig()
        {
            var xElement = base.SaveConfig();
            // An empty value writes an empty element, which LoadConfig then skips, so after
            // loading the value is whatever Reset or the default left.
            if (!string.IsNullOrEmpty(Value))
            {
                xElement.SetValue(Value ?? "");
            }
            return xElement;
        }

        protected override void LoadConfigFromNode(XElement xNode)
        {
            Value = xNode.Value.FixLonelyLf();
        }

        public override void Reset()
        {
            Value = DefaultValue;
        }

        public override object[] GetValues()
        {
            return new object[]{Value};
        }

        public override System.Type[] GetValueTypes()
        {
            return new[]{typeof(string)};
        }

        public override string[] GetValueNames()
        {
            return null;
        }

        public override void SetValues(object[] values)
        {
            // A null entry keeps the current value; anything else is turned into text with
            // Convert.ToString.
            if(values[0] != null)
                Value = Convert.ToString(values[0]);
        }

        public override void ValidateValues(List<ValidationError> errors, object[] values)
        {
            // Checks the given value rather than the stored one, so values can be validated before
            // SetValues stores them.
            errors.AddRange(Validate(Convert.ToString(values[0])));
        }

        public override IEnumerable<ValidationError> Validate()
        {
            return Validate(Value);
        }

        public IEnumerable<ValidationError> Validate(string value)
        {
            if (Required && string.IsNullOrEmpty(value))
            {
                return new[]{new ValidationError{ErrorText = $"'{Title}' is required.", Parameter = this}};
            }
            if (Multiline && MaxLines > 0)
            {
                // Lines are counted after trimming, so a trailing newline adds none but blank
                // inner lines count. "a\nb\n\nc\n" gives 4, which with MaxLines 3 reports
                // "Allowed: 3, Provided: 4". An empty value counts as one line.
                long lines = (value ?? "").Trim().Split('\n').Count();
                if (lines > MaxLines)
                {
                    return new[]{new ValidationError{ErrorText = $"Too many items in textbox... {Environment.NewLine}Allowed: {MaxLines}, Provided: {lines}", Parameter = this}};
                }
            }
            if (!string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(Syntax) && IsInvalidSyntax(value))
            {
                return new[]{new ValidationError{ErrorText = $"'{Title}' input format is invalid.{Environment.NewLine}{GetSyntaxHelpText()}", Parameter = this}};
            }
            return Enumerable.Empty<ValidationError>();
        }

        private bool IsInvalidSyntax(string value)
        {
            try
            {
                // Multi-line text is checked line by line, each line trimmed, with blank lines
                // dropped; single-line text is matched whole.
                var lines = Multiline
                    ? value.Trim().Split('\n').Select(e => e.Trim()).Where(e => !string.IsNullOrEmpty(e))
                        .ToArray()
                    : new[] {value};
                var regexSyntax = new Regex(Syntax);
                // IsMatch searches anywhere in the line unless Syntax is anchored, so \d+ accepts
                // "a1" while ^\d+$ does not.
                return lines.Any(e => !regexSyntax.IsMatch(e));
            }
            catch (Exception)
            {
                // A pattern that fails to build, or any other exception here, makes the check
                // report the input as valid.
                return false;
            }
        }

        private string GetSyntaxHelpText()
        {
            if (!string.IsNullOrEmpty(SyntaxHelpText)) return SyntaxHelpText;
            // Only this exact pattern gets the plain-language message; any other pattern is shown
            // as the raw regex.
            if (Syntax == @"^\d+$")
            {
                return Multiline ? "All lines must be numerical." : "Must be numerical.";
            }
            return Multiline ? $"Required regex syntax for all lines: {Syntax}" : $"Required regex syntax: {Syntax}";
        }

        public override void UpdateDefaultValue(IParameter setting)
        {
            if (setting == null) return;
            // Takes the first value of the other setting as text, with null becoming an empty
            // string, and makes it both the default and the current value.
            var value = (setting.GetValues().FirstOrDefault() ?? "").ToString();
            DefaultValue = value;
            Value = value;
        }

        public override void UpdateHelpText()
        {
            if (MaxLines > 0)
            {
              // Each call appends again, with a blank line in front when a tooltip already exists,
              // so two calls add the line twice.
              HelpTooltip += (!string.IsNullOrEmpty(HelpTooltip) ? Environment.NewLine + Environment.NewLine : string.Empty) + "Max items allowed: " + MaxLines;
            }
        }
    }
}
