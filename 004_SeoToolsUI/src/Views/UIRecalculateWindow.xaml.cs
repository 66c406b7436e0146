using System;
using System.Windows;
using System.Windows.Controls;
using SeoToolsUI.ViewModels;

namespace SeoToolsUI.Views
{
    /// <summary>
    /// Interaction logic for UIRecalculateWindow.xaml
    /// </summary>
    public partial class UIRecalculateWindow : Window
    {
        private readonly UIRecalculateModel _model;

        public UIRecalculateWindow(UIRecalculateModel model)
        {
            InitializeComponent();
            DataContext = _model = model;

            Title = "Recalculate";

            _model.CloseRequested += OnCloseRequested;
            _model.CancelAndCloseRequested += OnCancelAndCloseRequested;
            Closed += OnClosed;
        }

        private void OnCancelAndCloseRequested(object sender, EventArgs e)
        {
            // ShowDialog returns false here, meaning cancelled; setting DialogResult requires
            // ShowDialog.
            DialogResult = false;
            Close();
        }

        private void OnCloseRequested(object sender, EventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void OnClosed(object sender, EventArgs eventArgs)
        {
            // Unsubscribing drops the model's references to this closed window, so a model that
            // outlives it neither keeps it alive nor closes it again.
            _model.CloseRequested -= OnCloseRequested;
            _model.CancelAndCloseRequested -= OnCancelAndCloseRequested;
        }
    }
}
