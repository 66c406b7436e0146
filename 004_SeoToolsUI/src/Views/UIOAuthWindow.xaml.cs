using System;
using System.Threading;
using System.Windows;
using SeoToolsUI.ViewModels;

namespace SeoToolsUI.Views
{
    /// <summary>
    /// Closing the window (Cancel or the close box) cancels the sign-in through the given token
    /// source; CloseWithoutCancelling closes it when the sign-in is done.
    /// </summary>
    public partial class UIOAuthWindow : Window
    {
        private readonly UIOAuthModel _model;
        private readonly CancellationTokenSource _cancellationTokenSource;
        private bool _cancelOnClose = true;

        public UIOAuthWindow(UIOAuthModel model, CancellationTokenSource cancellationTokenSource)
        {
            InitializeComponent();
            _model = model;
            _cancellationTokenSource = cancellationTokenSource;
            DataContext = model;
        }

        public void CloseWithoutCancelling()
        {
            _cancelOnClose = false;
            Close();
        }

        public void UpdateMessage(string message)
        {
            _model.Message = message;
        }

        protected override void OnClosed(EventArgs e)
        {
            if (_cancelOnClose)
            {
                _cancellationTokenSource?.Cancel();
            }
            base.OnClosed(e);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
