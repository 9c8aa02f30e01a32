using System;
using System.Threading.Tasks;

namespace EldaLia.Utility
{
	public static class TaskUtilities
	{
		/// <summary>
		/// This sends and forgets a task and optionally reports any errors back.
		/// This takes sub parameters and returns "async void" method
		/// Where Error handling doesn't go back to the caller
		/// Make sure it is safe to await BEFORE calling this
		/// Make sure you eat the exception here or else all the app will crash
		/// This is useful in cases where async void is needed (Task does not work in this case and return async void is the entire point)
		/// Remember, this is not like async fire and forget because guarantees this always completes, and if it does not we will process the error
		/// Warning!!!!
		/// Calling this in a normal non-awaitable function means you do not have guarantee its always running and you should instead use async await all the way down
		/// Or else your app is crash prone
		/// </summary>
		/// <param name="task">The task.</param>
		/// <param name="handler">The handler.</param>
		public static async void FireAndForgetSafeAsync(this Task task, IErrorHandler handler = null)
		{
			// Every exception is caught because an async void method has no Task to carry it back
			// to the caller.
			try
			{
				await task;
			}
			catch (Exception ex)
			{
				// With no handler, the exception is dropped without being logged.
				handler?.HandleError(ex);
			}
		}
	}
}
