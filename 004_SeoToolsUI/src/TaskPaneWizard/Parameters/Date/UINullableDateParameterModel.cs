using System;

namespace SeoToolsUI.TaskPaneWizard.Parameters.Date
{
    /// <summary>
    /// A date that may be left empty (null).
    /// </summary>
    public class UINullableDateParameterModel : UIParameterModel
    {
        private DateTime? _value;

        public DateTime? Value { get { return _value; } set { Set(ref _value, value); } }
    }
}
