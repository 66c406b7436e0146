namespace SeoTools.UI.NotificationPopup
{
    using System;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Forms;
    using System.Windows.Threading;
    using System.Windows.Interop;

    using Button = System.Windows.Forms.Button;
    using Clipboard = System.Windows.Clipboard;
    using MessageBox = System.Windows.Forms.MessageBox;

    /// <summary>
    /// Holds the popup text and hides the owning window through that window's dispatcher.
    /// </summary>
    public class NotificationPopupViewModel : ViewModelBase
    {
        private readonly Window window;

        private string displayText;

        private ICommand hidePopupCommand;

        public string DisplayText
        {
            get
            {
                return this.displayText;
            }

            set
            {
                this.displayText = value;
                // Null or empty text starts the hide check.
                if (string.IsNullOrEmpty(value))
                {
                    this.StartCountDownForDisapear();
                }

                this.OnPropertyChanged(nameof(this.DisplayText));
            }
        }

        public ICommand HidePopupCommand
        {
            get
            {
                if (this.hidePopupCommand == null)
                {
                    // Created on first access and cached, so every read returns the same command.
                    this.hidePopupCommand = new RelayCommand2(this.Save, this.CanSaveExecute);
                }

                return this.hidePopupCommand;
            }
        }

        private void BlackListProjectId()
        {
            // Only Yes turns the status bar notifications off, through the shared settings
            // instance. No leaves the setting unchanged.
            if (MessageBox.Show(CacheConstants.qzl, CacheConstants.ran, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                var setting = SeoToolsSettings.Instance;

                setting.GlobalHttpSettings.ShowStatusbar = false;
            }
        }

        private void StartCountDownForDisapear()
        {
            var cancellationToken = SeoToolsFunctions.ayc.Token;

            // The body reads DisplayText when it runs, so only null text at that moment hides the
            // popup. If the token is already cancelled, the body never runs and the task ends
            // cancelled. The OnlyOnCanceled continuation then hides the popup; normal completion
            // skips it.
            Task.Run(() =>
            {
                if (this.DisplayText == null)
                {
                    this.HideWindow();
                }
            }, cancellationToken).ContinueWith(
                (t) =>
                    {
                        this.HideWindow();
                    },
                TaskContinuationOptions.OnlyOnCanceled);
        }

        private void HideWindow()
        {
            // Hide has to run on the window's thread. BeginInvoke returns without waiting for it.
            this.window.Dispatcher.BeginInvoke(
                DispatcherPriority.Normal,
                new Action(
                    () =>
                        {
                            this.window.Hide();
                        }));
        }

        public NotificationPopupViewModel(string displayText, Window window)
        {
            this.DisplayText = displayText;
            this.window = window;
        }

        /// <summary>
        /// The update display text.
        /// </summary>
        /// <param name="displayText">
        /// The display text.
        /// </param>
        public void UpdateDisplayText(string displayText)
        {
            this.DisplayText = displayText;
        }

        public override void OnClosing()
        {
        }

        private void Save(object param)
        {
            this.BlackListProjectId();
        }

        private bool CanSaveExecute(object param)
        {
            return this.window != null;
        }
    }

    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so one lock serializes the flag across all view model instances.
        /// </summary>
        private static readonly object _lock = new object();
        private bool _disableCommand;

        public event PropertyChangedEventHandler PropertyChanged;
        public abstract void OnClosing();

        internal bool DisableCommand
        {
            get
            {
                lock (_lock)
                {
                    return this._disableCommand;
                }
            }
            set
            {
                lock (_lock)
                {
                    this._disableCommand = value;
                }
            }
        }

        /// <summary>
        /// Atomic test-and-set: the first caller gets true, and later callers get false until
        /// DisableCommand is set back to false.
        /// </summary>
        internal bool TryDisableCommand()
        {
            lock (_lock)
            {
                if (_disableCommand)
                {
                    return false;
                }
                _disableCommand = true;
                return true;
            }
        }

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
