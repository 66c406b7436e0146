/*
 * Grouped single-choice parameter in which one item may stand for free text. Any saved or passed
 * value that matches no identifier is kept as CustomValue under the custom item. Saving, reading
 * and GetValues all swap the custom item for its text.
 */
using SeoToolsUI.TaskPaneWizard.Parameters.Lists;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Lists.ComboBox
{
    public class GroupedComboBoxCustomValueParameter : ListParameter<IGroupedComboBoxCustomValueParameterItem>
    {
        public string CustomValue { get; set; }
        public string InitialCustomValue { get; set; }

        public override XElement SaveConfig()
        {
            var element = base.SaveConfig();

            if (Value != null && !string.IsNullOrEmpty(Value.Identifier))
            {
                // Writes the typed text for the custom item and the identifier otherwise. With no
                // value, the element keeps only what the base wrote.
                element.SetValue(Value.IsCustom ? CustomValue : Value.Identifier);
            }

            return element;
        }

        protected override void LoadConfigFromNode(XElement xNode)
        {
            // The identifier match is exact and case-sensitive. Only when it fails is the text
            // taken as custom, and with no custom item Value stays null.
            Value = Items?.FirstOrDefault(i => i.Identifier == xNode.Value);
            if (Value == null)
            {
                var customItem = Items?.FirstOrDefault(i => i.IsCustom);
                if (customItem != null)
                {
                    Value = customItem;
                    CustomValue = xNode.Value;
                }

            }
        }

        public override void Reset()
        {
            base.Reset();
            CustomValue = null;
        }

        public override object[] GetValues()
        {
            // Reads as (IsCustom ?? false) ? CustomValue : Identifier, so a null Value yields
            // null.
            return new object[] { Value?.IsCustom ?? false ? CustomValue : Value?.Identifier };
        }

        public override void SetValues(object[] values)
        {
            if (values[0] != null)
            {
                Value = Items?.FirstOrDefault(i => i.Identifier == (string)values[0]);
                if (Value == null)
                {
                    var customItem = Items?.FirstOrDefault(i => i.IsCustom);
                    if (customItem != null)
                    {
                        Value = customItem;
                        CustomValue = (string)values[0];
                    }
                }
            }
        }

        protected override IEnumerable<ValidationError> Validate(object value)
        {
            var result = new List<ValidationError>();

            // A null or empty string is treated as no choice.
            if (Required && string.IsNullOrEmpty((string)value))
            {
                result.Add(new ValidationError { ErrorText = $"'{Title}' is required.", Parameter = this });
            }
            return result;
        }
    }
}
