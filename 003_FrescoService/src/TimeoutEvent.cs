using System;
using System.Threading;

namespace FrescoService
{
    /// <summary>
    /// This is to provide a cross-platform way of handling timeouts,
    /// since the Windows only ManualResetEvent class has the compatible
    /// timeout functionality on Windows, and the Unix Mono no longer does!
    /// </summary>
    public class TimeoutEvent
    {
        /// <summary>
        /// The timer only flags the timeout and signals the event, so the wait ends on whichever of
        /// Set or the timer comes first.
        /// </summary>
        private Timer timeoutTimer;
        private bool timertimeout;

        private AutoResetEvent responseEvent = new AutoResetEvent(false);

        public TimeoutEvent()
        {
            TimerCallback timerDelegate = new TimerCallback(TimerCallbackHandler);
            timeoutTimer = new Timer(timerDelegate, this, Timeout.Infinite, Timeout.Infinite);
        }
        public bool WaitOne(int timeout)
        {
            // The timer is armed before the flag is cleared, so a very short timeout can fire in
            // between and be reported as a normal wake.
            timeoutTimer.Change(timeout, Timeout.Infinite);
            timertimeout = false;
            // This waits with no limit of its own; the timer's Set is the only thing that bounds
            // the wait.
            responseEvent.WaitOne();
            timeoutTimer.Change(Timeout.Infinite, Timeout.Infinite);
            // Returns true when Set woke the waiter and false when the timer did. An earlier Set
            // left unreset makes this return at once.
            return !timertimeout;
        }
        public void Update()
        {
        }
        public void Reset()
        {
            responseEvent.Reset();
        }
        public void Set()
        {
            responseEvent.Set();
        }

        public void TimerCallbackHandler(Object state)
        {
            timertimeout = true;
            responseEvent.Set();
        }

    }
}
