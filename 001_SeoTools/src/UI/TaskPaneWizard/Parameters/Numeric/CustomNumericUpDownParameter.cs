using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Numeric
{
    /// <summary>
    /// Decimal spinner parameter; the value goes to XML as plain text via ToString and comes back
    /// through double.Parse.
    /// </summary>
    public class CustomNumericUpDownParameter : Parameter
    {
        public double Value { get; set; }

        public double DefaultValue { get; set; }

        public double Minimum { get; set; }

        public double Maximum { get; set; }

        public double Increment { get; set; } = 1;

        /// <summary>
        /// Display format for the spinner; "0" shows whole numbers unless changed.
        /// </summary>
        public string Format { get; set; } = "0";

        public override XElement SaveConfig()
        {
            var result = base.SaveConfig();
            result.SetValue(this.Value.ToString());
            return result;
        }

        protected override void LoadConfigFromNode(XElement xNode) => this.Value = double.Parse(xNode.Value);

        public override void Reset() => this.Value = this.DefaultValue;

        public override object[] GetValues() => new object[] { this.Value };

        public override Type[] GetValueTypes() => new[] { typeof(double) };

        public override string[] GetValueNames() => null;

        /// <summary>
        /// A null first value keeps the current value; Minimum and Maximum are not applied here.
        /// </summary>
        public override void SetValues(object[] values)
        {
            if (values[0] != null) this.Value = Convert.ToDouble(values[0]);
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
