/*
 * Holds a private cancellation source that callers can trip with Cancel and later poll to see
 * whether cancellation was requested.
 */
using System.Threading;

namespace FrescoService
{
    public class TaskState
    {
        private readonly CancellationTokenSource tokensource;

        public TaskState()
        {
            tokensource = new CancellationTokenSource();
        }

        public void Cancel()
        {
            tokensource.Cancel();
        }

        /// <summary>
        /// Stays true once Cancel has run.
        /// </summary>
        public bool IsCancellationRequested => tokensource.IsCancellationRequested;
    }
}
