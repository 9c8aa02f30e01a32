/*
 * Two data holders keep connection and device records entirely as strings. Each constructor copies
 * its arguments one-for-one into public settable properties, with no parsing, validation or state
 * shared between the classes.
 */
using System;

namespace bltest.Model
{
    class BLEconnectionModel
    {
        /// <summary>
        /// Values such as interval, timeout and latency keep whatever text the caller passes, and
        /// null is stored as is.
        /// </summary>
        public BLEconnectionModel(string _connectionHandle, string _flags, string _conn_interval, string _timeout, string _latency)
        {
            this.ConnectionHandle = _connectionHandle;
            this.Flags = _flags;
            this.Conn_interval = _conn_interval;
            this.Timeout = _timeout;
            this.Latency = _latency;
        }

        public string ConnectionHandle { get; set; }
        public string Flags{ get; set; }
        public string Conn_interval { get; set; }
        public string Timeout { get; set; }
        public string Latency { get; set; }
    }

    class BLEdeviceModel
    {
        /// <summary>
        /// Arguments map to properties by position, so swapping two string arguments at a call site
        /// still compiles but fills the wrong properties.
        /// </summary>
        public BLEdeviceModel(string _rssi, string _address, string _manufacturerID, string _deviceSN, 
                              string _handle, string _deviceUUID, string _deviceName)
        {
            this.RSSI = _rssi;
            this.Address = _address;
            this.ManufacturerID = _manufacturerID;
            this.DeviceSN = _deviceSN;
            this.Handle = _handle;
            this.DeviceUUID = _deviceUUID;
            this.DeviceName = _deviceName;
        }

        public string RSSI { get; set; }
        public string Address { get; set; }
        public string ManufacturerID { get; set; }
        public string DeviceSN { get; set; }
        public string Handle { get; set; }
        public string DeviceUUID { get; set; }
        public string DeviceName { get; set; }
    }
}
