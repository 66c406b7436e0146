/*
 * View model for the popup. Its DisplayText drives the bound text, and setting the text to null or
 * empty starts hiding the owning window. HidePopupCommand asks the user whether to stop showing
 * the popup and, on yes, turns off the ShowStatusbar setting. ViewModelBase provides change
 * notification and a lock-guarded DisableCommand flag with a test-and-set helper. RelayCommand
 * wraps delegates as an ICommand.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Windows.Threading;
using SeoTools.Properties;

#pragma warning disable CS1659
#pragma warning disable 1591

namespace SeoTools.UI.NotificationPopup
{
    public class NotificationPopupViewModel : ViewModelBase
    {
        private readonly Window _ownerWindow;
        private string _displayText;
        private ICommand _hidePopup;

        public string DisplayText
        {
            get => _displayText;
            set
            {
                    // The field is stored before StartWindowHide runs, so its background check
                    // sees the new value.
                    this._displayText = value;
                    if (string.IsNullOrEmpty(value))
                    {
                        StartWindowHide();
                    }
                    OnPropertyChanged();
            }
        }

        public ICommand HidePopupCommand
        {
            get
            {
                // The command is created once on first read, and it can execute only when an owner
                // window is present.
                return _hidePopup ?? (_hidePopup = new RelayCommand(
                    param => this.HidePopup(),
                    param => (this._ownerWindow != null)));
            }
        }

        private void HidePopup()
        {
            // The popup is switched off only on an explicit Yes; No leaves the setting unchanged.
            var result = System.Windows.Forms.MessageBox.Show(Resources.HideUrlProcessingPopupMessage, Resources.SeoToolsPopupTitle, MessageBoxButtons.YesNo);
            if (result == DialogResult.Yes)
            {
                SeoToolsSettings.Instance.GlobalHttpSettings.ShowStatusbar = false;
            }
        }

        #region Constructor
        public NotificationPopupViewModel(string initialDisplayText, Window ownerWindow)
        {
            DisplayText = initialDisplayText;
            // This window is where HideWindow posts its Hide, and it is what enables
            // HidePopupCommand.
            _ownerWindow = ownerWindow;
        }
        #endregion

        #region DisplayText management
        public void UpdateDisplayText(string displayText)
        {
            DisplayText = displayText;
        }

        /// <summary>
        /// If the app-level token is already cancelled, Task.Run never runs the delegate, the task
        /// ends cancelled, and the OnlyOnCanceled continuation hides the window. Otherwise the
        /// delegate hides the window only when DisplayText is still null as it runs, so an empty
        /// string set here does not hide it. The delegate does not check the token, so cancelling
        /// it mid-run still lets the task finish normally.
        /// </summary>
        private void StartWindowHide()
        {
            Task.Run(() =>
            {
                if (DisplayText == null)
                {
                    HideWindow();
                }
                return;
            }, SeoToolsFunctions.ApplicationLevelUdfCancellationTokenSource.Token)
            .ContinueWith(t => HideWindow(), TaskContinuationOptions.OnlyOnCanceled);
        }

        /// <summary>
        /// Callers may be on a thread-pool thread, so Hide is posted to the window's own
        /// dispatcher.
        /// </summary>
        private void HideWindow()
        {
           _ownerWindow.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(()=> { _ownerWindow.Hide();}));
        }
        #endregion

        /// <summary>
        /// The override is empty, but the abstract base requires it.
        /// </summary>
        public override void OnClosing()
        {
        }
    }

    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public abstract void OnClosing();

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        /// <summary>
        /// The lock object is static and shared by every view model instance, while the flag it
        /// guards belongs to each instance.
        /// </summary>
        private static readonly object LockCommand = new object();

        private bool _disableCommand;

        internal bool DisableCommand
        {
            get
            {
                lock (LockCommand)
                {
                    return _disableCommand;
                }
            }
            set
            {
                lock (LockCommand)
                {
                    _disableCommand = value;
                }
            }
        }

        /// <summary>
        /// Testing and setting happen under one lock, so when two callers race, only the one that
        /// moves the flag from false to true gets true back.
        /// </summary>
        internal bool SetDisableCommandTrueIfFalse()
        {
            lock (LockCommand)
            {
                if (_disableCommand == false)
                {
                    _disableCommand = true;
                    return true;
                }
                return false;
            }
        }
    }

    internal class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }
        /// <summary>
        /// A null execute action is traced and rejected; a null canExecute means the command is
        /// always executable.
        /// </summary>
        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            if (execute == null)
            {
                Trace.TraceError("execute null in RelayCommand");
                throw new ArgumentNullException(nameof(execute));
            }
            _execute = execute;
            _canExecute = canExecute;
        }

        #region ICommand Members

        [DebuggerStepThrough]
        public bool CanExecute(object parameters)
        {
            return _canExecute == null || _canExecute(parameters);
        }

        /// <summary>
        /// Handlers are attached to WPF's CommandManager.RequerySuggested, so CanExecute is queried
        /// again whenever WPF raises that event, not through a call on this class.
        /// </summary>
        public event System.EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameters)
        {
            _execute(parameters);
        }
        #endregion

    }

}
