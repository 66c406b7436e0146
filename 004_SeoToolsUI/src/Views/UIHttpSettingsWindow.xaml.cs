using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SeoToolsUI.Views
{
    /// <summary>Its DataContext is a UIHttpSettingsModel, set by the caller.</summary>
    public partial class UIHttpSettingsWindow : Window
    {
        public UIHttpSettingsWindow()
        {
            InitializeComponent();
            Closing += OnClosing;
        }

        /// <summary>
        /// On OK the caller reads the model after the window has closed, so a value still being
        /// typed (in a text box or a grid cell) is written into the model first.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (DialogResult != true) return;
            (Keyboard.FocusedElement as TextBox)?.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            HeadersGrid.CommitEdit(DataGridEditingUnit.Row, true);
            FormGrid.CommitEdit(DataGridEditingUnit.Row, true);
            ProxiesGrid.CommitEdit(DataGridEditingUnit.Row, true);
        }
    }
}
