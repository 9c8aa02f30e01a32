/*
 * Hands one request's result or error between threads: whoever sets RequestResult or RequestError
 * and calls Complete releases every thread blocked in Wait.
 */
using System;
using System.Threading;

namespace FrescoService.Services
{
	public class UpdateOperationState
	{
		public object RequestResult { get; set; }
		public Exception RequestError { get; set; }
		private ManualResetEvent RequestCompleted { get; set; }

		public UpdateOperationState()
		{
			RequestCompleted = new ManualResetEvent(false);
			RequestError = null;
			RequestResult = null;
		}

		public void Wait()
		{
			RequestCompleted.WaitOne();
		}

		/// <summary>
		/// Clears both outputs and re-arms the event, so the object can be reused and Wait blocks
		/// until the next Complete.
		/// </summary>
		public void Reset()
		{
			RequestError = null;
			RequestCompleted.Reset();
			RequestResult = null;
		}

		public void Complete()
		{
			RequestCompleted.Set();
		}
	}
}
