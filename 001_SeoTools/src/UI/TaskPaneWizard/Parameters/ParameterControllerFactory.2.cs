using SeoTools.UI.RefEdit;
using SeoTools.UI.TaskPaneWizard.Parameters.Button;
using SeoTools.UI.TaskPaneWizard.Parameters.CheckBox;
using SeoTools.UI.TaskPaneWizard.Parameters.Date;
using SeoTools.UI.TaskPaneWizard.Parameters.Lists.ComboBox;
using SeoTools.UI.TaskPaneWizard.Parameters.Lists.FieldsListBox;
using SeoTools.UI.TaskPaneWizard.Parameters.Lists.ItemsListBox;
using SeoTools.UI.TaskPaneWizard.Parameters.Lists.RadioButtons;
using SeoTools.UI.TaskPaneWizard.Parameters.Numeric;
using SeoTools.UI.TaskPaneWizard.Parameters.TextBox;
using System;

namespace SeoTools.UI.TaskPaneWizard.Parameters
{
    public class ParameterControllerFactory : IParameterControllerFactory
    {
        public IParameterController Create(IParameter parameter, IRefEditManager refEditManager)
        {
            // Matching is on the exact runtime type, so a subclass of a listed type never reaches
            // its base type's case and ends in the exception. Case order therefore has no effect.
            // A null parameter throws NullReferenceException here, not ArgumentException.
            switch (parameter.GetType())
            {
                case System.Type type when type == typeof(TextBoxParameter):
                    // Only the text box controller gets the RefEdit manager. Every other
                    // controller is built from the parameter alone.
                    return new TextBoxParameterController((TextBoxParameter)parameter, refEditManager);
                case System.Type type when type == typeof(ButtonParameter):
                    return new ButtonParameterController((ButtonParameter)parameter);
                case System.Type type when type == typeof(ComboBoxParameter):
                    return new ComboBoxParameterController((ComboBoxParameter)parameter);
                case System.Type type when type == typeof(GroupedComboBoxParameter):
                    return new GroupedComboBoxParameterController((GroupedComboBoxParameter)parameter);
                case System.Type type when type == typeof(GroupedComboBoxCustomValueParameter):
                    return new GroupedComboBoxCustomValueParameterController((GroupedComboBoxCustomValueParameter)parameter);
                case System.Type type when type == typeof(CheckBoxParameter):
                    return new CheckBoxParameterController((CheckBoxParameter)parameter);
                case System.Type type when type == typeof(RadioButtonsParameter):
                    return new RadioButtonsParameterController((RadioButtonsParameter)parameter);
                case System.Type type when type == typeof(FieldsListBoxParameter):
                    return new FieldsListBoxParameterController((FieldsListBoxParameter)parameter);
                case System.Type type when type == typeof(ItemsListBoxParameter):
                    return new ItemsListBoxParameterController((ItemsListBoxParameter)parameter);
                case System.Type type when type == typeof(DateParameter):
                    return new DateParameterController((DateParameter)parameter);
                case System.Type type when type == typeof(DateIntervalParameter):
                    return new DateIntervalParameterController((DateIntervalParameter)parameter);
                case System.Type type when type == typeof(NumericUpDownParameter):
                    return new NumericUpDownParameterController((NumericUpDownParameter)parameter);
                case System.Type type when type == typeof(CustomNumericUpDownParameter):
                    return new CustomNumericUpDownParameterController((CustomNumericUpDownParameter)parameter);

                // Each new parameter type needs its own case above. Otherwise it is rejected here,
                // with its type name in the message.
                default:
                    throw new ArgumentException(string.Format("Unknown parameter type:{0}!", parameter.GetType()), nameof(parameter));
            }
        }
    }
}
