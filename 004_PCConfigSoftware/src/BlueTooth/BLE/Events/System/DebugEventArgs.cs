/*
 * Wraps a byte payload as event arguments for debug events.
 */
using System;

namespace BlueTooth.BLE.Events.System
{
   public class DebugEventArgs : EventArgs
    {
       public readonly byte[] data;
       public DebugEventArgs(byte[] data)
        {
           // Keeps the caller's array reference without copying it.
           this.data = data;
        }
    }
}
