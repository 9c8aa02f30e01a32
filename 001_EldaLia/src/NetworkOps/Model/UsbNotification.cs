/*
 * Registers a window to receive device-change messages for USB device interfaces and keeps the
 * returned handle in a static field so a later call can unregister it; the public constants let
 * the window's message handler recognise arrival and removal.
 */
using System;
using System.Runtime.InteropServices;

namespace EldaLia.NetworkOps.Model
{
    /// <summary>
    /// Asks Windows to send WM_DEVICECHANGE to a window when a USB device arrives or leaves.
    /// </summary>
    internal static class UsbNotification
    {
        public const int WmDevicechange = 0x0219;
        public const int DbtDevicearrival = 0x8000;
        public const int DbtDeviceremovecomplete = 0x8004;
        private const int DbtDevtypDeviceinterface = 5;
        private static readonly Guid GuidDevinterfaceUsbDevice = new Guid("A5DCBF10-6530-11D2-901F-00C04FB951ED");
        /// <summary>
        /// Only one registration is held; a second Register call overwrites the handle of the
        /// first.
        /// </summary>
        private static IntPtr notificationHandle;

        public static void RegisterUsbDeviceNotification(IntPtr windowHandle)
        {
            var filter = new DevBroadcastDeviceinterface { DeviceType = DbtDevtypDeviceinterface, ClassGuid = GuidDevinterfaceUsbDevice };
            // Size must hold the struct's unmanaged size, measured on the filled-in struct, before
            // it is copied out.
            filter.Size = Marshal.SizeOf(filter);
            IntPtr buffer = Marshal.AllocHGlobal(filter.Size);
            try
            {
                Marshal.StructureToPtr(filter, buffer, false);
                // Flags 0 marks the recipient as a window handle; the filter goes through
                // unmanaged memory because the API takes a pointer to it.
                notificationHandle = RegisterDeviceNotification(windowHandle, buffer, 0);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        public static void UnregisterUsbDeviceNotification() => UnregisterDeviceNotification(notificationHandle);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr recipient, IntPtr notificationFilter, int flags);

        [DllImport("user32.dll")]
        private static extern bool UnregisterDeviceNotification(IntPtr handle);

        [StructLayout(LayoutKind.Sequential)]
        private struct DevBroadcastDeviceinterface
        {
            internal int Size;
            internal int DeviceType;
            internal int Reserved;
            internal Guid ClassGuid;
            internal short Name;
        }
    }
}
