using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Lists.FieldsListBox
{
    public class FieldsListBoxParameter : Parameter
    {
        public IEnumerable<IFieldsListParameterItem> Items { get; set; }
        public IEnumerable<IListParameterItem> Value { get; set; }

        public IEnumerable<IListParameterItem> AllValuesOrder { get; set; }
        public IEnumerable<IListParameterItem> DefaultValue { get; set; }

        /// <summary>
        /// Setting matches identifiers case-insensitively after trimming; unknown ones are dropped,
        /// and Value keeps the Items order, not the string's order.
        /// </summary>
        private string CommaStringValue
        {
            get
            {
                return string.Join(",", Value.Select(v => v.Identifier));
            }
            set
            {
                // split the values by comma
                var identifiers = value.Split(',').Select(v => v.Trim().ToLower());

                // go through the keys to find which is the right one
                var newValues = Items?.Where(i => identifiers.Contains(i.Identifier.ToString().ToLower()));
                // Stays null when Items is null.
                this.Value = newValues;
            }
        }

        private string CommaStringAllFieldsOrder
        {
            get
            {
                return string.Join(",", AllValuesOrder.Select(v => v.Identifier));
            }
            set
            {
                // split the values by comma
                var identifiers = value.Split(',').Select(v => v.Trim().ToLower()).ToArray();

                // sort the Items by the order this string is
                Items = Items.OrderBy(i => Array.IndexOf(identifiers, i.Identifier.Trim().ToLower())).ToArray();
                AllValuesOrder = Items;
            }
        }

        public override XElement SaveConfig()
        {
            var node = base.SaveConfig();
            node.Add(
                new XAttribute("val", CommaStringValue),
                new XAttribute("AllFieldsOrder", CommaStringAllFieldsOrder)
            );
            return node;
        }

        /// <summary>
        /// Without AllFieldsOrder, the element text is read as the selection and the item order is
        /// left unchanged.
        /// </summary>
        protected override void LoadConfigFromNode(XElement xNode)
        {
            if (xNode.Attribute("AllFieldsOrder") != null)
            {
                // Assumes "val" exists whenever AllFieldsOrder does; otherwise this throws. The
                // order is read first, so the selection filters the reordered Items.
                CommaStringAllFieldsOrder = xNode.Attribute("AllFieldsOrder").Value;
                CommaStringValue = xNode.Attribute("val").Value;
            }
            else
            {
                CommaStringValue = xNode.Value;
            }
        }

        /// <summary>
        /// The default serves as both selection and full order; a null default gives empty
        /// sequences.
        /// </summary>
        public override void Reset()
        {
            Value = DefaultValue?.ToArray() ?? Enumerable.Empty<IListParameterItem>();
            AllValuesOrder = DefaultValue?.ToArray() ?? Enumerable.Empty<IListParameterItem>();
        }

        public override object[] GetValues()
        {
            return new object[] { CommaStringValue };
        }

        public override Type[] GetValueTypes()
        {
            return new[] { typeof(string) };
        }

        public override string[] GetValueNames()
        {
            return null;
        }

        public override void SetValues(object[] values)
        {
            // A null value leaves the current selection unchanged.
            if (values[0] != null)
            {
                CommaStringValue = Convert.ToString(values[0]);
            }
        }

        public override void ValidateValues(List<ValidationError> errors, object[] values)
        {
            errors.AddRange(ValidateMultiple(Convert.ToString(values[0])));
        }

        public override IEnumerable<ValidationError> Validate()
        {
            return ValidateMultiple(this.CommaStringValue);
        }


        /// <summary>
        /// Only a required, null or empty value fails; a whitespace-only string passes.
        /// </summary>
        private IEnumerable<ValidationError> ValidateMultiple(string value)
        {
            if (Required)
            {
                if (string.IsNullOrEmpty(value))
                {
                    return new[] {
                        new ValidationError
                        {
                            ErrorText = LanguageResources.RequiredFieldInvalid + ": " + Title + " " + LanguageResources.RequiredFieldInvalid2,
                            Parameter = this
                        }
                    };
                }
            }

            return Enumerable.Empty<ValidationError>();
        }
    }
}
