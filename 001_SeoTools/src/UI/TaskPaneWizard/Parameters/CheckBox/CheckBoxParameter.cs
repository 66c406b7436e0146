/*
 * Holds a yes/no wizard parameter as a bool, written to its XML element as "true" or "false" and
 * read back, while the controller mirrors it into a check-box model. SetModelFromParameter pushes
 * Value into the model's IsChecked and OnModelPropertyChanged copies IsChecked back, so the two
 * stay equal in both directions. Validation always reports no errors.
 */
using System.Xml.Linq;
using SeoToolsUI.TaskPaneWizard.Parameters.CheckBox;

namespace SeoTools.UI.TaskPaneWizard.Parameters.CheckBox
{
    /// <summary>
    /// Parameter with backing model being System.Windows.Controls.CheckBox.
    /// </summary>
    public class CheckBoxParameter : Parameter
    {
        public bool Value { get; set; }

        public bool DefaultValue { get; set; }

        public override XElement SaveConfig()
        {
            XElement xGroup = base.SaveConfig();

            xGroup.SetValue(Value ? "true" : "false");

            return xGroup;
        }

        protected override void LoadConfigFromNode(XElement xNode)
        {
            // The comparison ignores case, so "TRUE" reads as true, but any other text, including
            // "1" or an empty element, reads as false rather than failing.
            Value = xNode.Value.ToLower().Equals("true");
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
            return new[] { typeof(bool) };
        }

        public override string[] GetValueNames()
        {
            return null;
        }

        /// <summary>
        /// A null first entry leaves Value unchanged; Convert.ToBoolean takes a bool, treats a
        /// non-zero number as true, accepts the text "True" or "False", and throws FormatException
        /// for other strings.
        /// </summary>
        public override void SetValues(object[] values)
        {
            if (values[0] != null)
                Value = System.Convert.ToBoolean(values[0]);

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

    public class CheckBoxParameterController : ParameterController<CheckBoxParameter, UICheckBoxParameterModel>
    {
        public CheckBoxParameterController(CheckBoxParameter parameter) : base(parameter)
        {

        }

        protected override UICheckBoxParameterModel CreateModel()
        {
            return new UICheckBoxParameterModel();
        }

        protected override void SetModelFromParameter()
        {
            base.SetModelFromParameter();

            Model.IsChecked = Parameter.Value;
        }

        protected override void OnModelPropertyChanged(string property)
        {
            switch (property)
            {
                case nameof(Model.IsChecked):
                    // Only IsChecked is written back; changes to other model properties are
                    // ignored.
                    Parameter.Value = Model.IsChecked;
                    break;

            }
        }
    }
}
