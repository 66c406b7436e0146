/*
 * Holds numeric wizard parameters, one for whole numbers and one for decimals with a display
 * format, each saved as the element's text and restored by parsing it. Each controller pushes
 * value, bounds, increment and, for decimals, the format into its model, and copies only Value
 * back when the model reports a change. Minimum and Maximum reach only the model: Value is not
 * clamped when loaded from XML or set through SetValues, and validation always returns no errors.
 */
using System.Xml.Linq;
using SeoToolsUI.TaskPaneWizard.Parameters.Numeric;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Numeric
{
    /// <summary>
    /// Parameter with backing value being integer.
    /// </summary>
    public class NumericUpDownParameter : Parameter
    {
        public int Value { get; set; }

        public int DefaultValue { get; set; }

        public int Minimum { get; set; }

        public int Maximum { get; set; }

        /// <summary>
        /// Defaults to 1 so a new parameter steps by one unless configured; Minimum and Maximum
        /// start at 0.
        /// </summary>
        public int Increment { get; set; } = 1;

        public override XElement SaveConfig()
        {
            XElement xGroup = base.SaveConfig();

            xGroup.SetValue(Value.ToString());

            return xGroup;
        }

        protected override void LoadConfigFromNode(XElement xNode)
        {
            // int.Parse throws FormatException for empty or non-integer text such as "2.5", so a
            // bad saved value makes the load throw.
            Value = int.Parse(xNode.Value);

        }

        public override void Reset()
        {
            Value = DefaultValue;

        }

        #region API

        public override object[] GetValues()
        {
            return new object[] { Value };
        }

        public override System.Type[] GetValueTypes()
        {
            return new[] { typeof(int) };
        }

        public override string[] GetValueNames()
        {
            return null;
        }

        /// <summary>
        /// Convert.ToInt32 rounds a double to the nearest even integer, so 2.5 becomes 2 and 3.5
        /// becomes 4, while the string "2.5" throws FormatException; a null entry keeps the current
        /// Value.
        /// </summary>
        public override void SetValues(object[] values)
        {
            if (values[0] != null)
                Value = System.Convert.ToInt32(values[0]);


        }

        public override void ValidateValues(System.Collections.Generic.List<ValidationError> errors, object[] values)
        {


        }

        #endregion

        public override System.Collections.Generic.IEnumerable<ValidationError> Validate()
        {
            return System.Linq.Enumerable.Empty<ValidationError>();
        }

        public override void UpdateDefaultValue(IParameter setting)
        {

        }

        public override void UpdateHelpText()
        {

        }
    }

    public class NumericUpDownParameterController : ParameterController<NumericUpDownParameter, UINumericUpDownParameterModel>
    {
        public NumericUpDownParameterController(NumericUpDownParameter parameter) : base(parameter)
        {

        }

        protected override UINumericUpDownParameterModel CreateModel()
        {
            return new UINumericUpDownParameterModel();
        }

        protected override void SetModelFromParameter()
        {
            base.SetModelFromParameter();

            Model.Value = Parameter.Value;
            Model.Minimum = Parameter.Minimum;
            Model.Maximum = Parameter.Maximum;
            // Bounds and increment flow only from parameter to model; changes to them on the model
            // are not copied back.
            Model.Increment = Parameter.Increment;
        }

        protected override void OnModelPropertyChanged(string property)
        {
            switch (property)
            {
                case nameof(Model.Value):
                    Parameter.Value = Model.Value;
                    break;

            }
        }
    }

    public class CustomNumericUpDownParameter : Parameter
    {
        public double Value { get; set; }

        public double DefaultValue { get; set; }

        public double Minimum { get; set; }

        public double Maximum { get; set; }

        public double Increment { get; set; } = 1;

        /// <summary>
        /// Passed to the model unchanged; "G" is the general .NET numeric format.
        /// </summary>
        public string Format { get; set; } = "G";

        public override XElement SaveConfig()
        {
            XElement xGroup = base.SaveConfig();

            // ToString here and double.Parse in LoadConfigFromNode both use the current culture,
            // so the saved text reads back as the same number only under a culture with the same
            // decimal separator.
            xGroup.SetValue(Value.ToString());

            return xGroup;
        }

        protected override void LoadConfigFromNode(XElement xNode)
        {
            Value = double.Parse(xNode.Value);

        }

        public override void Reset()
        {
            Value = DefaultValue;

        }

        #region API

        public override object[] GetValues()
        {
            return new object[] { Value };
        }

        public override System.Type[] GetValueTypes()
        {
            return new[] { typeof(double) };
        }

        public override string[] GetValueNames()
        {
            return null;
        }

        public override void SetValues(object[] values)
        {
            if (values[0] != null)
                Value = System.Convert.ToDouble(values[0]);


        }

        public override void ValidateValues(System.Collections.Generic.List<ValidationError> errors, object[] values)
        {


        }

        #endregion

        public override System.Collections.Generic.IEnumerable<ValidationError> Validate()
        {
            return System.Linq.Enumerable.Empty<ValidationError>();
        }

        public override void UpdateDefaultValue(IParameter setting)
        {

        }

        public override void UpdateHelpText()
        {

        }
    }

    public class CustomNumericUpDownParameterController : ParameterController<CustomNumericUpDownParameter, UICustomNumericUpDownParameterModel>
    {
        public CustomNumericUpDownParameterController(CustomNumericUpDownParameter parameter) : base(parameter)
        {

        }

        protected override UICustomNumericUpDownParameterModel CreateModel()
        {
            return new UICustomNumericUpDownParameterModel();
        }

        protected override void SetModelFromParameter()
        {
            base.SetModelFromParameter();

            Model.Value = Parameter.Value;
            Model.Minimum = Parameter.Minimum;
            Model.Maximum = Parameter.Maximum;
            Model.Increment = Parameter.Increment;
            // As in the integer controller, only Value is written back in OnModelPropertyChanged;
            // bounds, increment and format are one-way.
            Model.Format = Parameter.Format;
        }

        protected override void OnModelPropertyChanged(string property)
        {
            switch (property)
            {
                case nameof(Model.Value):
                    Parameter.Value = Model.Value;
                    break;

            }
        }
    }
}
