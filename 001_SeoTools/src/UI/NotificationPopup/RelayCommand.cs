/*
 * Wraps an execute delegate and an optional can-execute predicate as a WPF ICommand, so a view
 * model can bind controls to plain methods. Execute passes the command parameter straight to the
 * delegate, and CanExecute treats a missing predicate as always enabled.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;

namespace SeoTools.UI.NotificationPopup
{
    /// <summary>
    /// A command whose sole purpose is to delegate its functionality to corresponding delegates
    /// </summary>
    internal class RelayCommand : ICommand
    {
        #region Fields

        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new command that can always execute.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            // A null execute delegate is traced and then rejected, so Execute can call _execute
            // later without its own null check.
            if (execute == null)
            {
                Trace.TraceError("execute null in RelayCommand");

                throw new ArgumentNullException("execute");
            }
          
            _execute = execute;

            _canExecute = canExecute;
        }

        #endregion

        #region ICommand Members

        [DebuggerStepThrough]
        public bool CanExecute(object parameters)
        {
            return _canExecute == null || _canExecute(parameters);
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers are forwarded to CommandManager.RequerySuggested, so WPF re-queries
            // CanExecute when it sees fit, and this class never raises the event itself.
            add => CommandManager.RequerySuggested += value;

            remove => CommandManager.RequerySuggested -= value;
        }

        public void Execute(object parameters)
        {
            _execute(parameters);
        }

        #endregion
    }
}
