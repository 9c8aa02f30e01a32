/*
 * ICommand that runs a supplied delegate, with an optional predicate deciding whether it may run.
 * CanExecuteChanged is hooked to CommandManager.RequerySuggested, so WPF re-queries CanExecute on
 * its own schedule rather than the command raising the event.
 */
using System;
using System.Windows.Input;

namespace FrescoUI.Utility
{
	public class DelegateCommand : ICommand
	{
		private readonly Action<object> _execute;
		private readonly Predicate<object> _canExecute;
		
		public DelegateCommand(Action<object> execute):this(execute, null)
		{}
		
		public DelegateCommand(Action<object> execute, Predicate<object> canExecute)
		{
			// execute is required. canExecute may be null, which CanExecute treats as always
			// allowed.
			if(execute == null)
			{
				throw new ArgumentNullException("execute");
			}
			
			_execute = execute;
			_canExecute = canExecute;
		}
		
		public void Execute(object parameter)
		{
			_execute(parameter);
		}

		public bool CanExecute(object parameter)
		{
			return _canExecute == null || _canExecute(parameter);
		}

		public event EventHandler CanExecuteChanged
		{
		    add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
	}
}
