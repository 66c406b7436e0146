using System;
using System.Diagnostics;
using System.Windows.Input;

internal class RelayCommand2 : ICommand
{
	private readonly Action<object> execute;

	private readonly Predicate<object> canExecute;

	public RelayCommand2(Action<object> execute)
		: this(execute, null)
	{
	}

	public RelayCommand2(Action<object> execute, Predicate<object> canExecute)
	{
		// A missing action is rejected here, so Execute never calls null.
		if (execute == null)
		{
			throw CreateArgumentNullException(Module1.ade<string>(3437814604u));
		}
		this.execute = execute;
		this.canExecute = canExecute;
	}

	[DebuggerStepThrough]
	public bool CanExecute(object parameters)
	{
		Predicate<object> obj = canExecute;
		// With no condition, the command is always enabled.
		return obj == null || obj(parameters);
	}

	/// <summary>
	/// Handlers go to WPF's CommandManager.RequerySuggested, so availability is re-checked whenever
	/// WPF suggests a requery, not when the condition's inputs change.
	/// </summary>
	public event EventHandler CanExecuteChanged
	{
		add
		{
			AddRequerySuggestedHandler(value);
		}
		remove
		{
			RemoveRequerySuggestedHandler(value);
		}
	}

	public void Execute(object parameters)
	{
		execute(parameters);
	}

	internal static ArgumentNullException CreateArgumentNullException(string paramName)
	{
		return new ArgumentNullException(paramName);
	}

	internal static void AddRequerySuggestedHandler(EventHandler value)
	{
		CommandManager.RequerySuggested += value;
	}

	internal static void RemoveRequerySuggestedHandler(EventHandler value)
	{
		CommandManager.RequerySuggested -= value;
	}
}
