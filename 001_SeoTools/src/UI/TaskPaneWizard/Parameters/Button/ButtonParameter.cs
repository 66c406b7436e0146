/*
 * Holds an input whose value is an object set from outside, such as by an OnSelect handler, rather
 * than typed in. Loading needs ValueType set first: it creates an instance of that type and lets
 * that instance read itself from the element, where saving had it write itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Button
{
    public class ButtonParameter : Parameter
    {
        public Type ValueType { get; set; } = null;
        public EventHandler OnSelect { get; set; }

        public ITaskPaneWizardValueType DefaultValue { get; set; }
        public ITaskPaneWizardValueType Value { get; set; }

        public override XElement SaveConfig()
        {
            var xElement = base.SaveConfig();
            Value?.SerializeAsXml(xElement);
            return xElement;
        }

        protected override void LoadConfigFromNode(XElement xNode)
        {
            if (ValueType != null)
            {
                // Activator.CreateInstance needs a public parameterless constructor on ValueType.
                // Without ValueType the stored data is ignored and Value is unchanged.
                Value = (ITaskPaneWizardValueType)Activator.CreateInstance(ValueType);
                Value.DeserializeFromXml(xNode);
            }
        }

        public override void Reset()
        {
            Value = DefaultValue;
        }

        public override object[] GetValues()
        {
            return new object[] { Value };
        }

        /// <summary>
        /// Values passed in are ignored; Value changes only through loading, Reset or direct
        /// assignment.
        /// </summary>
        public override void SetValues(object[] values)
        {
        }

        public override System.Type[] GetValueTypes()
        {
            return new System.Type[] { typeof(ITaskPaneWizardValueType) };
        }

        public override string[] GetValueNames()
        {
            return null;
        }

        public override void ValidateValues(List<ValidationError> errors, object[] values)
        {
            // Ignores the given values and checks the stored Value instead.
            errors.AddRange(Validate());
        }

        public override IEnumerable<ValidationError> Validate()
        {
            return Required && Value == null
                ? new[]
                {
                    new ValidationError {ErrorText = $"'{Title}' is required.", Parameter = this}
                }
                : Enumerable.Empty<ValidationError>();
        }

        public override void UpdateDefaultValue(IParameter setting)
        {
        }

        public override void UpdateHelpText()
        {
        }
    }
}
