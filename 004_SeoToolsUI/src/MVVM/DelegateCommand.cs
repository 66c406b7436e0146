using System;
using System.Windows.Input;

namespace SeoToolsUI.MVVM
{
    /// <summary>
    /// An ICommand that runs a delegate. CanExecute is asked again whenever WPF re-queries
    /// commands (focus, keyboard and mouse input), so a predicate that reads model state enables
    /// the bound button as soon as that state changes.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public DelegateCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);

        public void Execute(object parameter) => _execute(parameter);
    }
}
