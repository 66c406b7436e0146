namespace SeoTools.UI.TaskPaneWizard.Parameters.CheckBox
{
    /// <summary>
    /// Boolean parameter stored as text in its config element. It never reports validation errors.
    /// </summary>
    public class CheckBoxParameter : Parameter
    {
        private bool value;
        private bool defaultValue;
        public bool Value
        {
            get { return this.value; }
            set { this.value = value; }
        }
        public bool DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; }
        }
        public override System.Xml.Linq.XElement SaveConfig()
        {
            // SetValue replaces the whole content of the element returned by the base with the
            // flag's text.
            System.Xml.Linq.XElement element = base.SaveConfig();
            SetElementValue(element, Value ? Module1.ade<string>(2420736202u) : Module1.ade<string>(4125005068u));
            return element;
        }
        protected override void LoadConfigFromNode(System.Xml.Linq.XElement xNode)
        {
            // Only text that equals the true string once lower-cased reads as true, and any other
            // text reads as false. ToLower uses the current culture.
            Value = TextEquals(ToLowerText(GetElementText(xNode)), Module1.ade<string>(2420736202u));
        }
        public override void Reset()
        {
            // Falls back to DefaultValue, which is false unless set.
            Value = DefaultValue;
        }
        public override object[] GetValues()
        {
            return new object[]{Value};
        }
        public override System.Type[] GetValueTypes()
        {
            return new System.Type[]{GetTypeFromHandle(typeof(bool).TypeHandle)};
        }
        public override string[] GetValueNames()
        {
            // No value names are supplied: the result is null, not an empty array.
            return null;
        }
        /// <summary>
        /// Only the first entry is read, so the array needs at least one element, and a null entry
        /// leaves Value unchanged. Convert.ToBoolean treats a nonzero number as true and throws
        /// FormatException for strings other than "True" or "False".
        /// </summary>
        public override void SetValues(object[] values)
        {
            if (values[0] != null)
            {
                Value = ToBoolean(values[0]);
            }
        }
        public override void ValidateValues(System.Collections.Generic.List<ValidationError> errors, object[] values)
        {
        }
        public override System.Collections.Generic.IEnumerable<ValidationError> Validate()
        {
            return System.Linq.Enumerable.Empty<ValidationError>();
        }
        public CheckBoxParameter()
        {
        }
        internal static void SetElementValue(System.Xml.Linq.XElement element, object content)
        {
            element.SetValue(content);
        }
        internal static string GetElementText(System.Xml.Linq.XElement element)
        {
            return element.Value;
        }
        internal static string ToLowerText(string text)
        {
            return text.ToLower();
        }
        internal static bool TextEquals(string left, string right)
        {
            return left.Equals(right);
        }
        internal static System.Type GetTypeFromHandle(System.RuntimeTypeHandle handle)
        {
            return System.Type.GetTypeFromHandle(handle);
        }
        internal static bool ToBoolean(object value)
        {
            return System.Convert.ToBoolean(value);
        }
    }
}
