/*
 * Maps each wizard parameter object to the controller that drives its on-screen editor, by
 * comparing the parameter's exact runtime type against a fixed set of known types. The caller
 * passes in a parameter and the shared ref-edit manager. The matching controller is built around
 * that same parameter reference, and only the text box controller also receives the manager. A
 * parameter whose type matches none of the checks reaches the end of the chain and causes an
 * ArgumentException.
 */
using System;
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
using SeoTools.UI.TaskPaneWizard.Parameters;

namespace SeoTools.UI.TaskPaneWizard.Parameters
{
    public class ParameterControllerFactory : IParameterControllerFactory
    {
        /// <summary>
        /// Matching uses GetType() equality rather than is or as, so a class derived from one of
        /// these parameter types matches no branch and is rejected. For the same reason, the order
        /// of the checks does not change the result. A null parameter fails at the first GetType()
        /// call with a NullReferenceException, not with the ArgumentException below.
        /// </summary>
        public IParameterController Create(IParameter parameter, IRefEditManager refEditManager)
        {
            if (parameter.GetType() == typeof(ButtonParameter))
            {
                return new ButtonParameterController((ButtonParameter)parameter);
            }
            if (parameter.GetType() == typeof(TextBoxParameter))
            {
                // The text box controller is the only controller given the ref-edit manager; every
                // other branch leaves it unused.
                return new TextBoxParameterController((TextBoxParameter)parameter, refEditManager);
            }
            if (parameter.GetType() == typeof(RadioButtonsParameter))
            {
                return new RadioButtonsParameterController((RadioButtonsParameter)parameter);
            }
            if (parameter.GetType() == typeof(ComboBoxParameter))
            {
                return new ComboBoxParameterController((ComboBoxParameter)parameter);
            }
            if (parameter.GetType() == typeof(FieldsListBoxParameter))
            {
                return new FieldsListBoxParameterController((FieldsListBoxParameter)parameter);
            }
            if (parameter.GetType() == typeof(ItemsListBoxParameter))
            {
                return new ItemsListBoxParameterController((ItemsListBoxParameter)parameter);
            }
            // Because matching is exact, each grouped combo box type needs its own check, even if
            // the types are related.
            if (parameter.GetType() == typeof(GroupedComboBoxParameter))
            {
                return new GroupedComboBoxParameterController((GroupedComboBoxParameter)parameter);
            }
            if (parameter.GetType() == typeof(GroupedComboBoxCustomValueParameter))
            {
                return new GroupedComboBoxCustomValueParameterController((GroupedComboBoxCustomValueParameter)parameter);
            }
            if (parameter.GetType() == typeof(CheckBoxParameter))
            {
                return new CheckBoxParameterController((CheckBoxParameter)parameter);
            }
            if (parameter.GetType() == typeof(DateIntervalParameter))
            {
                return new DateIntervalParameterController((DateIntervalParameter)parameter);
            }
            if (parameter.GetType() == typeof(DateParameter))
            {
                return new DateParameterController((DateParameter)parameter);
            }
            if (parameter.GetType() == typeof(NumericUpDownParameter))
            {
                return new NumericUpDownParameterController((NumericUpDownParameter)parameter);
            }
            if (parameter.GetType() == typeof(CustomNumericUpDownParameter))
            {
                return new CustomNumericUpDownParameterController((CustomNumericUpDownParameter)parameter);
            }
            // The message embeds the unmatched runtime type, and the second argument names the
            // parameter argument as the cause.
            throw new ArgumentException(string.Format("Unsupported parameter type {0}", parameter.GetType()), "parameter");
        }
    }
}
