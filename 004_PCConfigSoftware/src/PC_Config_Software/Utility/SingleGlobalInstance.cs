/*
 * Holds a named, machine-wide mutex for the life of the object, so that another process using the
 * same guid waits or fails while the first holds it. The constructor creates the mutex and waits
 * for it, throwing SingleGlobalInstanceException on timeout. Dispose releases the mutex only if it
 * was acquired, so disposing the object, typically through a using block, ends the hold.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;

namespace PC_Config_Software.Utility
{
    public class SingleGlobalInstance : IDisposable
    {
        public const String ExceptionWaitingForMutex = "EXCEPTION WAITING FOR MUTEX";

        public SingleGlobalInstance(Int32 timeOut) : this(timeOut, null) { }

        /// <summary>
        /// Names the mutex after the given guid (EldaLia passes its own); null takes the executing assembly's.
        /// </summary>
        public SingleGlobalInstance(Int32 timeOut, String guid)
        {
            InitMutex(guid);
            try
            {
                // A negative timeout waits without limit, zero tests once without waiting, and any
                // other value is a wait in milliseconds.
                if (timeOut < 0) hasHandle = mutex.WaitOne(Timeout.Infinite, false);
                else hasHandle = mutex.WaitOne(timeOut, false);
                if (hasHandle == false) throw new SingleGlobalInstanceException(ExceptionWaitingForMutex);
            }
            catch (AbandonedMutexException)
            {
                // A mutex left held by a thread or process that ended without releasing it is
                // still acquired by this wait, so it counts as owned.
                hasHandle = true;
            }
        }

        public void Dispose()
        {
            if (mutex != null)
            {
                // ReleaseMutex throws unless called on the thread that acquired the mutex, so
                // Dispose has to run on the constructing thread.
                if (hasHandle) mutex.ReleaseMutex();
                mutex.Dispose();
            }
        }

        private void InitMutex(String appGuid)
        {
            // Without a guid, requires a GuidAttribute on the executing assembly; GetValue(0)
            // throws if it is absent.
            appGuid = appGuid ??
                ((GuidAttribute)Assembly.GetExecutingAssembly().
                    GetCustomAttributes(typeof(GuidAttribute), false).GetValue(0)).Value.ToString();

            // The doubled braces are literal braces, so guid abc gives Global\{abc}; the Global\
            // prefix makes the name visible across sessions.
            String mutexId = String.Format("Global\\{{{0}}}", appGuid);
            mutex = new Mutex(false, mutexId);

            // Grants every user full control, so processes under other accounts can open the same
            // mutex.
            var allowEveryoneRule =
                new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                    MutexRights.FullControl, AccessControlType.Allow);
            var securitySettings = new MutexSecurity();
            securitySettings.AddAccessRule(allowEveryoneRule);
            try
            {
                mutex.SetAccessControl(securitySettings);
            }
            catch (PlatformNotSupportedException)
            {
                // Mono keeps no access rules on a mutex; the mutex itself still works.
            }
        }

        public class SingleGlobalInstanceException : Exception
        {
            public SingleGlobalInstanceException() { }
            public SingleGlobalInstanceException(string message) : base(message) { }
            public SingleGlobalInstanceException(string message, Exception inner) : base(message, inner) { }

        }
        private bool hasHandle = false;
        private Mutex mutex;
    }
}
