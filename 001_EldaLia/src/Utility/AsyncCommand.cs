/*
 * Wraps an asynchronous delegate as a WPF command: while a run is in progress CanExecute returns
 * false, CanExecuteChanged fires when a run starts and when it ends so bound controls update, and
 * Execute hands the task to FireAndForgetSafeAsync with the error handler, which defaults to
 * logging a warning.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using NLog;

namespace EldaLia.Utility
{
	/// <summary>
	/// Receives the exceptions of commands run with FireAndForgetSafeAsync.
	/// </summary>
	public interface IErrorHandler
	{
		void HandleError(Exception ex);
	}

	/// <summary>
	/// An ICommand running a Task; it cannot run twice at once, and errors go to the error handler (logged by default).
	/// </summary>
	public class AsyncCommand : ICommand
	{
		private readonly Func<object, Task> execute;
		private readonly Func<object, bool> canExecute;
		private readonly IErrorHandler errorHandler;
		private bool isExecuting;

		/// <summary>
		/// Parameterless delegates are adapted to ignore the parameter; a missing canExecute stays
		/// null, so only the running flag decides.
		/// </summary>
		public AsyncCommand(Func<Task> execute, Func<bool> canExecute = null, IErrorHandler errorHandler = null)
			: this(_ => execute(), canExecute == null ? (Func<object, bool>)null : _ => canExecute(), errorHandler) { }

		protected AsyncCommand(Func<object, Task> execute, Func<object, bool> canExecute, IErrorHandler errorHandler)
		{
			this.execute = execute;
			this.canExecute = canExecute;
			this.errorHandler = errorHandler ?? LogErrorHandler.Instance;
		}

		public event EventHandler CanExecuteChanged;

		public bool CanExecute(object parameter) => !isExecuting && (canExecute?.Invoke(parameter) ?? true);

		public void Execute(object parameter) => ExecuteAsync(parameter).FireAndForgetSafeAsync(errorHandler);

		public async Task ExecuteAsync(object parameter)
		{
			// Checked again here because ExecuteAsync can be called directly, bypassing a
			// binding's CanExecute; a blocked call just returns.
			if (!CanExecute(parameter))
			{
				return;
			}
			try
			{
				isExecuting = true;
				RaiseCanExecuteChanged();
				await execute(parameter);
			}
			finally
			{
				// In finally so the command is enabled again even when the task throws; the
				// exception still reaches whoever awaits the task.
				isExecuting = false;
				RaiseCanExecuteChanged();
			}
		}

		public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

		private class LogErrorHandler : IErrorHandler
		{
			public static readonly LogErrorHandler Instance = new LogErrorHandler();
			private static Logger Log { get; } = LogManager.GetCurrentClassLogger();

			public void HandleError(Exception ex) => Log.Warn(ex, "Command failed");
		}
	}

	/// <summary>
	/// An AsyncCommand whose parameter is of type T.
	/// </summary>
	public class AsyncCommand<T> : AsyncCommand
	{
		/// <summary>
		/// Execute casts the parameter, so with no canExecute a parameter of another type throws
		/// InvalidCastException inside the task; with one, a parameter that is not a T, null
		/// included, makes CanExecute false.
		/// </summary>
		public AsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null, IErrorHandler errorHandler = null)
			: base(o => execute((T)o), canExecute == null ? (Func<object, bool>)null : o => o is T t && canExecute(t), errorHandler) { }
	}
}
