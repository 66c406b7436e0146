using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Lists.ComboBox
{
    /// <summary>
    /// List parameter whose items may include a custom entry. When that entry is chosen, the free
    /// text in CustomValue is the effective value.
    /// </summary>
    public class GroupedComboBoxCustomValueParameter : ListParameter<IGroupedComboBoxCustomValueParameterItem>
    {
        private string customValue;
        private string initialCustomValue;
        public string CustomValue
        {
            get
            {
                return customValue;
            }
            set
            {
                customValue = value;
            }
        }
        /// <summary>
        /// The controller puts this text into the field when the custom entry is picked while the
        /// field is still empty.
        /// </summary>
        public string InitialCustomValue
        {
            get
            {
                return initialCustomValue;
            }
            set
            {
                initialCustomValue = value;
            }
        }
        public override XElement SaveConfig()
        {
            XElement a = base.SaveConfig();
            // Nothing is written when no item is selected. For the custom entry the typed text is
            // stored, otherwise the identifier.
            if (Value != null)
                SetElementValue(a, Value.IsCustom ? CustomValue : Value.Identifier);
            return a;
        }
        protected override void LoadConfigFromNode(XElement xNode)
        {
            IGroupedComboBoxCustomValueParameterItem customItem = default;
            while (true)
            {
                // Identifiers are matched first, and only unmatched text falls back to the custom
                // entry. With no match and no custom entry, Value ends up null.
                Value = Items?.FirstOrDefault(i => i.Identifier == xNode.Value);
                if (Value != null)
                    break;
                customItem = Items?.FirstOrDefault(i => i.IsCustom);
                if (customItem != null)
                {
                    Value = customItem;
                    CustomValue = GetElementValue(xNode);
                    break;
                }
                break;
            }
        }
        public override void Reset()
        {
            base.Reset();
            while (true)
            {
                CustomValue = null;
                break;
            }
        }
        public override object[] GetValues()
        {
            // Always returns one element: the text for the custom entry, the identifier otherwise,
            // or null when nothing is selected.
            return new object[] {Value?.IsCustom ?? false ? CustomValue : Value?.Identifier};
        }
        public override void SetValues(object[] values)
        {
            IGroupedComboBoxCustomValueParameterItem customItem = default;
            while (true)
            {
                // A null first value leaves the selection unchanged. An unknown string with no
                // custom entry clears it.
                if (values[0] == null)
                    break;
                Value = Items?.FirstOrDefault(i => i.Identifier == (string)values[0]);
                if (Value != null)
                    break;
                customItem = Items?.FirstOrDefault(i => i.IsCustom);
                if (customItem == null)
                    break;
                Value = customItem;
                CustomValue = (string)values[0];
                break;
            }
        }
        protected override IEnumerable<ValidationError> Validate(object value)
        {
            var a = new List<ValidationError>();
            if (Required)
            {
                while (true)
                {
                    // The value is read as a string, and both null and empty text count as
                    // missing.
                    if (!IsEmptyText((string)value))
                        break;
                    a.Add(new ValidationError {ErrorText = JoinParts(Module1.adc<string>(1788539856u), Title, Module1.adg<string>(393340276u)), Parameter = this});
                    break;
                }
            }
            return a;
        }
        internal static void SetElementValue(XElement a, object e)
        {
            a.SetValue(e);
        }
        internal static string GetElementValue(XElement a) {
            return a.Value;
        }
        internal static bool IsEmptyText(string a) {
            return string.IsNullOrEmpty(a);
        }
        internal static string JoinParts(string a, string e, string i) {
            return a + e + i;
        }
    }
}
