using System.Windows;
using System.Windows.Controls;

namespace SeoToolsUI.TaskPaneWizard.Parameters.TextBox
{
    /// <summary>
    /// A password parameter shows a PasswordBox instead of the text box; its text goes into the
    /// model's Value (PasswordBox.Password cannot be bound).
    /// </summary>
    public partial class UITextBoxParameterView : UserControl
    {
        public UITextBoxParameterView()
        {
            InitializeComponent();
            DataContextChanged += (s, e) =>
            {
                if (e.NewValue is UITextBoxParameterModel model && model.IsPassword)
                {
                    Text.Visibility = Visibility.Collapsed;
                    Password.Password = model.Value ?? string.Empty;
                }
            };
        }

        private void Password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is UITextBoxParameterModel model && model.IsPassword)
            {
                model.Value = Password.Password;
            }
        }
    }
}
