using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Lists
{
    /// <summary>
    /// A single choice from Items, stored, passed in and validated by the chosen item's Identifier.
    /// </summary>
    public abstract class ListParameter<TItems> : Parameter where TItems : class, IListParameterItem
    {
        public IEnumerable<TItems> Items { get; set; }

        public TItems Value { get; set; }

        public TItems DefaultValue { get; set; }

        public override XElement SaveConfig()
        {
            var result = base.SaveConfig();
            if (this.Value != null) result.SetValue(this.Value.Identifier);
            return result;
        }

        /// <summary>
        /// An identifier not found in Items, or Items being null, leaves Value null.
        /// </summary>
        protected override void LoadConfigFromNode(XElement xNode) => this.Value = this.Items?.FirstOrDefault(r => r.Identifier == xNode.Value);

        /// <summary>
        /// Needs a DefaultValue or at least one item, since First throws on an empty list.
        /// </summary>
        public override void Reset() => this.Value = this.DefaultValue ?? this.Items.First();

        public override object[] GetValues() => new object[] { this.Value?.Identifier };

        public override Type[] GetValueTypes() => new[] { typeof(string) };

        public override string[] GetValueNames() => null;

        public override void SetValues(object[] values)
        {
            // A null first value keeps the choice; an identifier not in Items clears it to null.
            if (values[0] != null) this.Value = this.Items?.FirstOrDefault(r => r.Identifier == Convert.ToString(values[0]));
        }

        public override void ValidateValues(List<ValidationError> errors, object[] values) => errors.AddRange(this.Validate(Convert.ToString(values[0])));

        public override IEnumerable<ValidationError> Validate() => this.Validate(this.Value?.Identifier);

        /// <summary>
        /// Checks nothing unless Required; the value must be a string or null for the cast below.
        /// </summary>
        protected virtual IEnumerable<ValidationError> Validate(object value)
        {
            var result = new List<ValidationError>();
            if (this.Required)
            {
                var values = this.Items.Select(r => r.Identifier);
                // An empty value adds only the required error; other values are tested against
                // the identifiers.
                if (string.IsNullOrEmpty((string)value)) result.Add(new ValidationError { ErrorText = Resources.RequiredTranslatableString + @": " + this.Title + Resources.HasNotBeenSpecifiedTranslatableString, Parameter = this });
                // Uses string equality, so identifiers match case-sensitively.
                else if (!((IEnumerable<object>)values).Contains(value)) result.Add(new ValidationError { ErrorText = string.Format(Resources.InvalidValueTranslatableString, value, this.Title), Parameter = this });
            }
            return result;
        }
    }
}
