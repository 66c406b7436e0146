using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SeoToolsUI.MVVM
{
    /// <summary>
    /// An ICommand that runs an asynchronous delegate. It cannot execute again while a run is
    /// still going, so a second click does not start the same work twice.
    /// </summary>
    public class AsyncDelegateCommand : ICommand
    {
        private readonly Func<object, Task> _execute;
        private readonly Func<object, bool> _canExecute;
        private bool _isRunning;

        public AsyncDelegateCommand(Func<object, Task> execute, Func<object, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter) => !_isRunning && (_canExecute == null || _canExecute(parameter));

        public async void Execute(object parameter)
        {
            _isRunning = true;
            CommandManager.InvalidateRequerySuggested();
            try
            {
                await _execute(parameter);
            }
            finally
            {
                _isRunning = false;
                CommandManager.InvalidateRequerySuggested();
            }
        }
    }
}
