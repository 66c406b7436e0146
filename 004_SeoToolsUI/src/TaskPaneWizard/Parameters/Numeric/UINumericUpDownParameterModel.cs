namespace SeoToolsUI.TaskPaneWizard.Parameters.Numeric
{
    /// <summary>
    /// A whole number between Minimum and Maximum, stepped by Increment.
    /// </summary>
    public class UINumericUpDownParameterModel : UIParameterModel
    {
        private int _value, _minimum, _maximum, _increment = 1;

        public int Value { get { return _value; } set { Set(ref _value, value); } }
        public int Minimum { get { return _minimum; } set { Set(ref _minimum, value); } }
        public int Maximum { get { return _maximum; } set { Set(ref _maximum, value); } }
        public int Increment { get { return _increment; } set { Set(ref _increment, value); } }
    }
}
