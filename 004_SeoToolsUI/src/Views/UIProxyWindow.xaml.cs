using System;
using System.Windows;
using System.Windows.Input;
using SeoToolsUI.ViewModels;

namespace SeoToolsUI.Views
{
    /// <summary>
    /// Edits the given proxy model in place. Test runs the caller's check with the model and
    /// shows the HTTP status it returns (200 means the store could be reached).
    /// </summary>
    public partial class UIProxyWindow : Window
    {
        private readonly UIProxyModel _model;
        private readonly Func<UIProxyModel, int> _test;

        public UIProxyWindow(UIProxyModel model, Func<UIProxyModel, int> test)
        {
            InitializeComponent();
            DataContext = _model = model;
            _test = test;
        }

        private void Test_Click(object sender, RoutedEventArgs e)
        {
            if (_test == null) return;
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                var status = _test(_model);
                TestResult.Text = status == 200 ? "OK" : $"Failed ({status})";
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
