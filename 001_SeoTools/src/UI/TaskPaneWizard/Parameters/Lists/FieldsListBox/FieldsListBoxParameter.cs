/*
 * Holds a multi-select, orderable field list: Value is the checked subset, AllValuesOrder the full
 * order, and both round-trip through comma-joined identifier strings. SaveConfig writes the two
 * strings as attributes and LoadConfigFromNode reads them back. GetValues and SetValues pass only
 * the checked list, as one string. Items must be set before loading, because parsing matches the
 * text against it.
 */
using SeoTools.Utils;
using SeoToolsUI.TaskPaneWizard.Parameters;
using SeoToolsUI.TaskPaneWizard.Parameters.Lists;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Lists.FieldsListBox
{
    public class FieldsListBoxParameter : Parameter
    {
        public IEnumerable<IFieldsListParameterItem> Items { get; set; }

        public IEnumerable<IListParameterItem> Value { get; set; }
        public IEnumerable<IListParameterItem> AllValuesOrder { get; set; }

        public IEnumerable<IListParameterItem> DefaultValue { get; set; }


        public override XElement SaveConfig()
        {
            var element = base.SaveConfig();

            element.Add(
                    new XAttribute("SelectedFields", CommaStringValue),
                    new XAttribute("AllFieldsOrder", CommaStringAllFieldsOrder)
            );
            return element;

        }
        protected override void LoadConfigFromNode(XElement xNode)
        {
            // A node without AllFieldsOrder holds the checked identifiers as its text. Order is
            // read first because that setter reorders Items, and the selected-list setter then
            // filters the reordered Items, so Value comes out in saved order.
            if (xNode.Attribute("AllFieldsOrder") == null)
            {
                CommaStringValue = xNode.Value;
            }
            else
            {
                CommaStringAllFieldsOrder = xNode.Attribute("AllFieldsOrder").Value;
                CommaStringValue = xNode.Attribute("SelectedFields").Value;

            }

        }

        public override void Reset()
        {
            
            // ToArray takes a fixed copy, and missing defaults or items give empty sequences
            // rather than null.
            Value = DefaultValue?.ToArray()?? Enumerable.Empty<IListParameterItem>();
            AllValuesOrder=Items?.ToArray()?? Enumerable.Empty<IListParameterItem>();
        }

        public override object[] GetValues()
        {
            return new object[] {CommaStringValue };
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
            if (values[0] != null)
            { 
                 CommaStringValue = Convert.ToString(values[0]);
            }
        }

        public override void ValidateValues(List<ValidationError> errors, object[] values)
        {
            errors.AddRange(Validate(Convert.ToString(values[0])));
        }

        public override IEnumerable < ValidationError > Validate()
        {
            return Validate(CommaStringValue);
        }

        private IEnumerable<ValidationError> Validate(string value)
        {
            // No error unless the field is required and nothing is checked; a required field with
            // an empty comma string yields one error.
            if (!Required || !string.IsNullOrEmpty(value))
                return Enumerable.Empty<ValidationError>();

            return new[]
            {
                new ValidationError{ ErrorText = $"Select at least one '{Title}'.", Parameter = this },
            };
        }

        private string CommaStringValue
        {
            get => string.Join(",", Value.Select(item => item.Identifier));

            set
            {
                // Matching trims and ignores case, and Value keeps Items' order, not the string's:
                // "B, a" over items a,b,c selects a then b. The query is deferred and runs again
                // on each enumeration.
                var identifiers = value.Split(',').Select(e => e.Trim().ToLower());
                Value = Items?.Where(item => identifiers.Contains(item.Identifier.ToString().ToLower()));

            }
        }

        private string CommaStringAllFieldsOrder
        {
            
            get => string.Join(",", AllValuesOrder.Select(item => item.Identifier));
            set 
            {
                var FieldsOrderArray = value.Split(',').Select(e => e.Trim().ToLower()).ToArray();
                // Items are sorted by their position in the saved list. Unlisted identifiers get
                // index -1 and move to the front in their old relative order, so "b,a" over a,b,c
                // gives c,b,a.
                Items = Items.OrderBy(a => Array.IndexOf(FieldsOrderArray, a.Identifier.Trim().ToLower())).ToArray();
                AllValuesOrder = Items;


            }

            
        }

        public override void UpdateDefaultValue(IParameter setting)
        {
        }

        public override void UpdateHelpText()
        {
            
        }
    }


}
