using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace SeoToolsUI.TaskPaneWizard
{
    /// <summary>
    /// The wizard task pane; the caller sets DataContext to a UITaskPaneWizardModel. The two
    /// output radio buttons stand for UITaskPaneWizardModel.OutputMode and follow it both ways.
    /// </summary>
    public partial class UITaskPaneWizardView : UserControl
    {
        public UITaskPaneWizardView()
        {
            InitializeComponent();
            DataContextChanged += (s, e) =>
            {
                if (e.OldValue is UITaskPaneWizardModel oldModel) oldModel.PropertyChanged -= Model_PropertyChanged;
                if (e.NewValue is UITaskPaneWizardModel newModel)
                {
                    newModel.PropertyChanged += Model_PropertyChanged;
                    ShowOutputMode(newModel.OutputMode);
                }
            };
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(UITaskPaneWizardModel.OutputMode))
            {
                ShowOutputMode(((UITaskPaneWizardModel)sender).OutputMode);
            }
        }

        private void ShowOutputMode(UIOutputMode mode)
        {
            FormulaOption.IsChecked = mode == UIOutputMode.Formula;
            ValuesOption.IsChecked = mode == UIOutputMode.Values;
        }

        private void FormulaOption_Checked(object sender, RoutedEventArgs e)
        {
            if (DataContext is UITaskPaneWizardModel model) model.OutputMode = UIOutputMode.Formula;
        }

        private void ValuesOption_Checked(object sender, RoutedEventArgs e)
        {
            if (DataContext is UITaskPaneWizardModel model) model.OutputMode = UIOutputMode.Values;
        }
    }
}
