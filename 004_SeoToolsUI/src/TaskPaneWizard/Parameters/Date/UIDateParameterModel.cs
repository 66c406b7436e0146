using System;

namespace SeoToolsUI.TaskPaneWizard.Parameters.Date
{
    public class UIDateParameterModel : UIParameterModel
    {
        private DateTime _value;

        public DateTime Value { get { return _value; } set { Set(ref _value, value); } }
    }
}
