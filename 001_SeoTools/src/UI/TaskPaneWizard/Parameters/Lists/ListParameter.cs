/*
 * Shared logic for parameters whose value is one item chosen from a list, stored and exchanged as
 * the item's Identifier string. Saving writes the chosen identifier; loading, SetValues and
 * UpdateDefaultValue look an identifier up in Items and keep the matching item, and validation
 * checks the identifier against the same list.
 */
using System.Collections.Generic;
using System.Linq;
using SeoTools.Utils;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Lists
{
    public class ListParameterItem : IListParameterItem
    {
        public string Identifier { get; set; }

        public string Title { get; set; }
    }

    public abstract class ListParameter<TItems> : Parameter where TItems : class, IListParameterItem
    {
        public IEnumerable<TItems> Items { get; set; }

        public TItems Value { get; set; }

        public TItems DefaultValue { get; set; }

        public override System.Xml.Linq.XElement SaveConfig()
        {
            var xGroup = base.SaveConfig();

            // With no value or an empty identifier the element keeps whatever content
            // base.SaveConfig gave it.
            if (!string.IsNullOrEmpty(Value?.Identifier))
                xGroup.SetValue(Value.Identifier);

            return xGroup;
        }

        protected override void LoadConfigFromNode(System.Xml.Linq.XElement xNode)
        {
            // An identifier not found in Items, or null Items, sets Value to null instead of
            // keeping the previous choice.
            Value = Items?.FirstOrDefault(i => i.Identifier == xNode.Value);

        }

        public override void Reset()
        {
            // Falls back to the first item when no default is set; First throws if Items is empty
            // or null.
            Value = DefaultValue ?? Items.First();
        }

        public override void UpdateDefaultValue(IParameter setting)
        {
            if (setting != null)
            {
                // The other parameter's first value is matched by its ToString against
                // identifiers; on a match both the default and the current value move to that
                // item, otherwise neither changes.
                var settingsValue = setting.GetValues().FirstOrDefault();
                if (settingsValue == null)
                    return;

                var item = Items.FirstOrDefault(id => id.Identifier == settingsValue.ToString());
                if (item != null)
                    DefaultValue = Value = item;
            }
        }

        public override void UpdateHelpText()
        {
        }

        #region API

        public override object[] GetValues()
        {
            return new object[] { Value?.Identifier };
        }

        public override System.Type[] GetValueTypes()
        {
            return new[] { typeof(string) };
        }

        public override string[] GetValueNames()
        {
            return null;
        }

        public override void SetValues(object[] values)
        {
            if (values[0] != null)
                Value = Items?.FirstOrDefault(i => i.Identifier == System.Convert.ToString(values[0]));

        }

        public override void ValidateValues(System.Collections.Generic.List<ValidationError> errors, object[] values)
        {
            // Convert.ToString turns a null entry into an empty string, which Validate reports as
            // missing when the parameter is required.
            errors.AddRange(Validate(System.Convert.ToString(values[0])));

        }

        #endregion

        public override System.Collections.Generic.IEnumerable<ValidationError> Validate()
        {
            return Validate(Value?.Identifier);

        }

        protected virtual System.Collections.Generic.IEnumerable<ValidationError> Validate(object value)
        {
            var errors = new System.Collections.Generic.List<ValidationError>();


            // Only required parameters are checked, so a non-required one reports nothing even for
            // an unknown identifier. With identifiers "a" and "b", null or "" gives the "is
            // required" error and "c" gives "'c' is not a valid value for ...".
            if (Required)
            {
                if (string.IsNullOrEmpty((string)value))
                {
                    errors.Add(new ValidationError
                    {
                        ErrorText = "'" + Title + "' is required.",
                        Parameter = this
                    });
                }
                else
                {
                    if (Items.Select(i => i.Identifier).Contains(value) == false)
                        errors.Add(new ValidationError
                        {
                            ErrorText = $"'{value}' is not a valid value for '{Title}'.",
                            Parameter = this
                        });
                }
            }

            return errors;
        }
    }
}
