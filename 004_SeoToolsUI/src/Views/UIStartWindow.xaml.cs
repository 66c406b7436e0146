using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using SeoToolsUI.ViewModels;

namespace SeoToolsUI.Views
{
    /// <summary>
    /// Without Pro the window stays open for IfNotProShowFor seconds: the Close button counts
    /// down and closing is refused until then. StopTimer ends the wait (after registering).
    /// Model.Closed runs once the window has closed.
    /// </summary>
    public partial class UIStartWindow : Window
    {
        private readonly UIStartModel _model;
        private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        private int _secondsLeft;

        public UIStartWindow(UIStartModel model)
        {
            InitializeComponent();
            DataContext = _model = model;

            _secondsLeft = model.IsPro ? 0 : model.IfNotProShowFor;
            _timer.Tick += (s, e) => { _secondsLeft--; UpdateCloseButton(); };
            UpdateCloseButton();
            if (_secondsLeft > 0) _timer.Start();

            Loaded += (s, e) => { if (!string.IsNullOrEmpty(model.AdUrl)) Ad.Navigate(model.AdUrl); };
            Closing += OnClosing;
            Closed += (s, e) =>
            {
                _timer.Stop();
                if (_model.Closed != null && _model.Closed.CanExecute(null)) _model.Closed.Execute(null);
            };
        }

        public void StopTimer()
        {
            _secondsLeft = 0;
            UpdateCloseButton();
        }

        private void UpdateCloseButton()
        {
            if (_secondsLeft <= 0) _timer.Stop();
            CloseButton.IsEnabled = _secondsLeft <= 0;
            CloseButton.Content = _secondsLeft > 0 ? $"Close ({_secondsLeft})" : "Close";
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (_secondsLeft > 0) e.Cancel = true;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
