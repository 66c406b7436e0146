using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using SeoToolsUI.ViewModels;

namespace SeoToolsUI.Views
{
    /// <summary>
    /// Shown while a sign-in runs in the browser. Closing it (Cancel or the close box) cancels the
    /// sign-in through the token source; CloseWithoutCancelling closes it when the sign-in is done.
    /// </summary>
    public partial class UIOAuthWindow : Window
    {
        private readonly CancellationTokenSource _cancellationTokenSource;
        private bool _cancelOnClose = true;

        public UIOAuthWindow(UIOAuthModel model, CancellationTokenSource cancellationTokenSource = null)
        {
            InitializeComponent();
            DataContext = model;
            _cancellationTokenSource = cancellationTokenSource;
        }

        public void CloseWithoutCancelling()
        {
            _cancelOnClose = false;
            Close();
        }

        public void UpdateMessage(string message)
        {
            ((UIOAuthModel)DataContext).Message = message;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (_cancelOnClose)
            {
                _cancellationTokenSource?.Cancel();
            }
            base.OnClosing(e);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
