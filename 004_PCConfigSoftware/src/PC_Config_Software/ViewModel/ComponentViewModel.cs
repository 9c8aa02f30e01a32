/*
 * Base class for hardware nodes. It holds address parts, names, hardware type, serial address and
 * library key, raises PropertyChanged when they change, and writes and reads them as XML
 * attributes. The address and serial setters raise the extended event carrying old and new values
 * under EVENT_* names rather than the property name, so a listener must match on those names.
 * DeviceName and Bus raise plain events under their property names. LoadFromXml reads back each
 * attribute SaveToXml writes, by the same key, and leaves the current value wherever an attribute
 * is missing.
 */
using System;
using System.ComponentModel;
using System.Xml;
using PC_Config_Software.App;
using PC_Config_Software.Utility;

namespace PC_Config_Software.ViewModel
{
    /// <summary>
    /// Base of every model behind a hardware tree node: its address (network, controller, bus,
    /// device), its names and the attributes every node writes to the project XML. SaveToXml writes
    /// attributes only; the element is opened by the subclass and closed by the tree walk, after
    /// the node's children.
    /// </summary>
    public class ComponentViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Subscribers receive both plain PropertyChangedEventArgs and
        /// PropertyChangedExtendedEventArgs&lt;T&gt;; the extended kind carries old and new values.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Holds only an explicitly set name; while it is null or empty, Name shows DefaultName
        /// instead.
        /// </summary>
        private string name;
        private string deviceName;
        private byte networkId;
        private byte controllerId;
        private int deviceId;
        private uint serialAddress;
        private Constants.BusTypes bus;

        public virtual string Name
        {
            get { return string.IsNullOrEmpty(name) ? DefaultName : name; }
            set
            {
                // Compares against the stored field, not the shown name. Example: with name empty
                // and DefaultName "Relay 1.2.3", setting "Relay 1.2.3" still stores it and raises
                // an event whose old and new values are both "Relay 1.2.3".
                if (string.Equals(name, value, StringComparison.Ordinal)) return;
                // The old value is read through the getter, so it is the name that was shown,
                // possibly the default one.
                var oldVal = Name;
                name = value;
                NotifyPropertyChanged("EVENT_NAME_CHANGED", oldVal, Name);
            }
        }

        public virtual string DeviceName
        {
            get { return deviceName; }
            // Raises an event on every set, even when the value does not change.
            set { deviceName = value; NotifyPropertyChanged(nameof(DeviceName)); }
        }

        public virtual string DefaultNamePreamble { get; set; }

        /// <summary>
        /// Example: preamble "Relay" on a device node with ids 1, 2 and 3 gives "Relay 1.2.3". With
        /// no preamble, the device name is used.
        /// </summary>
        public virtual string DefaultName => string.IsNullOrEmpty(DefaultNamePreamble) ? DeviceName : $"{DefaultNamePreamble} {HotelNumber}";

        public byte NetworkId
        {
            get { return networkId; }
            set
            {
                if (networkId == value) return;
                var oldVal = networkId;
                networkId = value;
                // Example: changing the network id from 1 to 4 raises EVENT_NETWORK_ID_CHANGED
                // with old value 1 and new value 4. Setting the same value raises nothing.
                NotifyPropertyChanged("EVENT_NETWORK_ID_CHANGED", oldVal, value);
            }
        }

        public byte ControllerId
        {
            get { return controllerId; }
            set
            {
                if (controllerId == value) return;
                var oldVal = controllerId;
                controllerId = value;
                NotifyPropertyChanged("EVENT_CONTROLLER_ID_CHANGED", oldVal, value);
            }
        }

        public int DeviceId
        {
            get { return deviceId; }
            set
            {
                if (deviceId == value) return;
                var oldVal = deviceId;
                deviceId = value;
                NotifyPropertyChanged("EVENT_DEVICE_ID_CHANGED", oldVal, value);
            }
        }

        public Constants.BusTypes Bus
        {
            get { return bus; }
            set { if (bus == value) return; bus = value; NotifyPropertyChanged(nameof(Bus)); }
        }

        public Constants.HardwareNodeType HardwareType { get; set; }

        /// <summary>Network.Controller for a controller, Network.Controller.Device for a device.</summary>
        public virtual string HotelNumber => HardwareType.IsDevice() ? $"{NetworkId}.{ControllerId}.{DeviceId}" : $"{NetworkId}.{ControllerId}";

        public uint SerialAddress
        {
            get { return serialAddress; }
            set
            {
                if (serialAddress == value) return;
                var oldVal = serialAddress;
                serialAddress = value;
                NotifyPropertyChanged("EVENT_SERIAL_ADDRESS_CHANGED", oldVal, value);
            }
        }

        /// <summary>The serial address as 8 hex digits; set from hex text.</summary>
        public string SerialAddressAsString
        {
            // Eight upper-case hex digits with leading zeros; 305419896 gives "12345678".
            get { return SerialAddress.ToString("X8"); }
            // Takes bare hex with no "0x" prefix. Text that is not hex throws FormatException, and
            // a value above FFFFFFFF throws OverflowException.
            set { SerialAddress = uint.Parse(value, System.Globalization.NumberStyles.HexNumber); }
        }

        public bool IsVirtual { get; set; }

        public string LibraryKey { get; set; }

        /// <summary>
        /// The default empty name tells WPF bindings that every property may have changed.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        public void NotifyPropertyChanged<T>(string propertyName, T oldValue, T newValue) => PropertyChanged?.Invoke(this, new PropertyChangedExtendedEventArgs<T>(propertyName, oldValue, newValue));

        public virtual bool IsEqual(object value)
        {
            // Compares Name through its getter, so two nodes showing the same default name count
            // as equal. Equals is not overridden, so collections still compare nodes by reference.
            return value is ComponentViewModel other && Name == other.Name && DeviceName == other.DeviceName && NetworkId == other.NetworkId
                && ControllerId == other.ControllerId && DeviceId == other.DeviceId && Bus == other.Bus && HardwareType == other.HardwareType
                && SerialAddress == other.SerialAddress && IsVirtual == other.IsVirtual && LibraryKey == other.LibraryKey;
        }

        public virtual void SaveToXml(XmlWriter writer, SystemDataModel systemData)
        {
            // Writes the raw field, not Name, so a name that is only the default is never saved.
            // Trim removes NUL characters from both ends.
            if (!string.IsNullOrEmpty(name)) writer.WriteAttributeString("Name", name.Trim('\0'));
            if (deviceName != null) writer.WriteAttributeString("DeviceName", deviceName);
            if (DefaultNamePreamble != null) writer.WriteAttributeString("DefaultNamePreamble", DefaultNamePreamble);
            writer.WriteAttributeString("NetworkId", NetworkId.ToString());
            writer.WriteAttributeString("ControllerId", ControllerId.ToString());
            writer.WriteAttributeString("DeviceId", DeviceId.ToString());
            writer.WriteAttributeString("Bus", Bus.ToString());
            writer.WriteAttributeString("HardwareType", HardwareType.ToString());
            // Written in decimal, unlike SerialAddressAsString; LoadFromXml reads it back with
            // Convert.ToUInt32, which also expects decimal.
            writer.WriteAttributeString("SerialAddress", SerialAddress.ToString());
            // Written as "True" or "False", which Convert.ToBoolean reads back.
            writer.WriteAttributeString("IsVirtual", IsVirtual.ToString());
            if (LibraryKey != null) writer.WriteAttributeString("LibraryKey", LibraryKey);
        }

        public virtual bool LoadFromXml(XmlNode xmlNode, SystemDataModel systemData)
        {
            try
            {
                // Gives null both when the attribute is missing and when the node has no
                // attributes, so either case leaves the value unchanged.
                string Attr(string key) => xmlNode.Attributes?[key]?.Value;
                // Name and DeviceName are set on the fields directly, so loading them raises no
                // events. The other values go through their setters and raise events when they
                // differ from the current values.
                if (Attr("Name") != null) name = Attr("Name");
                if (Attr("DeviceName") != null) deviceName = Attr("DeviceName");
                if (Attr("DefaultNamePreamble") != null) DefaultNamePreamble = Attr("DefaultNamePreamble");
                if (Attr("NetworkId") != null) NetworkId = Convert.ToByte(Attr("NetworkId"));
                if (Attr("ControllerId") != null) ControllerId = Convert.ToByte(Attr("ControllerId"));
                if (Attr("DeviceId") != null) DeviceId = Convert.ToInt32(Attr("DeviceId"));
                // Parsing ignores case and accepts the enum names that SaveToXml writes.
                if (Attr("Bus") != null) Bus = (Constants.BusTypes)Enum.Parse(typeof(Constants.BusTypes), Attr("Bus"), true);
                if (Attr("HardwareType") != null) HardwareType = (Constants.HardwareNodeType)Enum.Parse(typeof(Constants.HardwareNodeType), Attr("HardwareType"), true);
                if (Attr("SerialAddress") != null) SerialAddress = Convert.ToUInt32(Attr("SerialAddress"));
                if (Attr("IsVirtual") != null) IsVirtual = Convert.ToBoolean(Attr("IsVirtual"));
                if (Attr("LibraryKey") != null) LibraryKey = Attr("LibraryKey");
                return true;
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException)
            {
                // Attributes read before the bad one stay applied, and the ones after it keep
                // their earlier values.
                ErrorHandler.ErrorMessage("Error loading component.", ErrorTypes.FileError, nameof(LoadFromXml), e, System.Diagnostics.TraceEventType.Error);
                return false;
            }
        }
    }
}
