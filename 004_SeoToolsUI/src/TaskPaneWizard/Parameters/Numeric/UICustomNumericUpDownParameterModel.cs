namespace SeoToolsUI.TaskPaneWizard.Parameters.Numeric
{
    /// <summary>
    /// A decimal number between Minimum and Maximum, stepped by Increment and shown with the .NET
    /// number Format (for example "G" or "0.00").
    /// </summary>
    public class UICustomNumericUpDownParameterModel : UIParameterModel
    {
        private double _value, _minimum, _maximum, _increment = 1;
        private string _format = "G";

        public double Value { get { return _value; } set { Set(ref _value, value); } }
        public double Minimum { get { return _minimum; } set { Set(ref _minimum, value); } }
        public double Maximum { get { return _maximum; } set { Set(ref _maximum, value); } }
        public double Increment { get { return _increment; } set { Set(ref _increment, value); } }
        public string Format { get { return _format; } set { Set(ref _format, value); } }
    }
}
