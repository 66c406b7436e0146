using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Numeric
{
    public class NumericUpDownParameter : Parameter
    {
        public int Value { get; set; }

        public int DefaultValue { get; set; }

        public int Minimum { get; set; }

        public int Maximum { get; set; }

        public int Increment { get; set; } = 1;

        public override XElement SaveConfig()
        {
            var result = base.SaveConfig();
            result.SetValue(this.Value.ToString());
            return result;
        }

        /// <summary>
        /// Throws on text that is not a whole number, such as "2.5".
        /// </summary>
        protected override void LoadConfigFromNode(XElement xNode) => this.Value = int.Parse(xNode.Value);

        public override void Reset() => this.Value = this.DefaultValue;

        public override object[] GetValues() => new object[] { this.Value };

        public override Type[] GetValueTypes() => new[] { typeof(int) };

        public override string[] GetValueNames() => null;

        /// <summary>
        /// Convert.ToInt32 rounds half to even, so 2.5 becomes 2 and 3.5 becomes 4; a null first
        /// value changes nothing.
        /// </summary>
        public override void SetValues(object[] values)
        {
            if (values[0] != null) this.Value = Convert.ToInt32(values[0]);
        }

        public override void ValidateValues(List<ValidationError> errors, object[] values)
        {
        }

        /// <summary>
        /// Never reports errors, even for values outside Minimum to Maximum.
        /// </summary>
        public override IEnumerable<ValidationError> Validate() => Enumerable.Empty<ValidationError>();
    }
}
