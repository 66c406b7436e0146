using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SeoTools.Utils;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Button
{
    public class ButtonParameter : Parameter
    {
        private Type mValueType;
        private EventHandler mOnSelect;
        private ITaskPaneWizardValueType mDefaultValue;
        private ITaskPaneWizardValueType mValue;

        public Type ValueType
        {
            get => mValueType;
            set => mValueType = value;
        }

        public EventHandler OnSelect
        {
            get => mOnSelect;
            set => mOnSelect = value;
        }

        public ITaskPaneWizardValueType DefaultValue
        {
            get => mDefaultValue;
            set => mDefaultValue = value;
        }

        public ITaskPaneWizardValueType Value
        {
            get => mValue;
            set => mValue = value;
        }

        protected override void LoadConfigFromNode(XElement xNode)
        {
            // Without a ValueType the current value is kept. The type needs a public parameterless
            // constructor for Activator.CreateInstance.
            if (ValueType != null)
            {
                Value = (ITaskPaneWizardValueType)Activator.CreateInstance(ValueType);
                Value.DeserializeFromXml(xNode);
            }
        }

        public override void Reset()
        {
            // Assigns the default object itself, so later changes to Value's state also show in
            // DefaultValue.
            Value = DefaultValue;
        }

        public override object[] GetValues()
        {
            return new object[] { Value };
        }

        /// <summary>
        /// Passed values are ignored. Value changes only through loading, Reset or the property.
        /// </summary>
        public override void SetValues(object[] values)
        {

        }

        public override Type[] GetValueTypes()
        {
            return new[] {typeof (ITaskPaneWizardValueType)};
        }

        public override string[] GetValueNames()
        {
            return null;
        }

        public override void ValidateValues(List<ValidationError> errors, object[] values)
        {
            // Ignores the passed values and checks the stored Value. Only null counts as missing.
            errors.AddRange(Validate());
        }

        public override IEnumerable<ValidationError> Validate()
        {
            return (this.Required && Value == null) ? new ValidationError[] { new ValidationError { ErrorText = $"Параметер {Title} обьязательный", Parameter = this } } : Enumerable.Empty<ValidationError>();
        }
    }
}
