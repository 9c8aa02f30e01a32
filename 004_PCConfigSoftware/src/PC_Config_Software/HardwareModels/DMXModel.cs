/*
 * Describes one DMX fixture in the hardware tree. The constructor copies the library fixture's
 * record number and name and fixes the bus and node type to DMX. The model saves and loads its
 * start slot, its universe and the record bytes it does not understand as XML attributes, ahead of
 * the base component's data; on load, attributes that are absent leave the current values in
 * place.
 */
using System;
using System.Xml;
using PC_Config_Software.App;
using PC_Config_Software.LibraryLoaders;
using PC_Config_Software.Utility;
using PC_Config_Software.ViewModel;

namespace PC_Config_Software.HardwareModels
{
    /// <summary>A DMX fixture on a controller's DMX bus: its library fixture, universe and start slot.</summary>
    public class DMXModel : ComponentViewModel
    {
        public const string XmlNodeName = "dmx_device";

        public DMXModel(DeviceDMXLibraryNode libraryNode, byte networkId, byte controllerId, int deviceId)
        {
            // libraryNode may be null: the ?. then leaves LibraryKey and both names null, while
            // LibraryNode still stores the null.
            LibraryNode = libraryNode;
            LibraryKey = libraryNode?.RecordNumber.ToString();
            DeviceName = libraryNode?.Name;
            DefaultNamePreamble = libraryNode?.Name;
            NetworkId = networkId;
            ControllerId = controllerId;
            DeviceId = deviceId;
            Bus = Constants.BusTypes.DMX;
            HardwareType = Constants.HardwareNodeType.DMXDevice;
        }

        public DeviceDMXLibraryNode LibraryNode { get; }

        private short startAddress;

        /// <summary>The first slot (1-512); a change reaches the project like the other models' changes.</summary>
        public short StartAddress
        {
            get => startAddress;
            set
            {
                // Only a real change notifies, so loading the same value raises nothing.
                if (startAddress == value) return;
                startAddress = value;
                NotifyPropertyChanged(nameof(StartAddress));
            }
        }

        /// <summary>
        /// Unlike StartAddress, a change of universe raises no notification.
        /// </summary>
        public byte Universe { get; set; }

        /// <summary>Bytes of the controller's record this version does not understand, written back unchanged.</summary>
        public byte[] UndefinedData { get; set; }

        public override void SaveToXml(XmlWriter writer, SystemDataModel systemData)
        {
            // The element is opened here and its attributes are written before base.SaveToXml,
            // because XmlWriter accepts attributes only before the element's content; this method
            // does not close the element.
            writer.WriteStartElement(XmlNodeName);
            writer.WriteAttributeString("StartAddress", StartAddress.ToString());
            writer.WriteAttributeString("Universe", Universe.ToString());
            // Base64 keeps the raw bytes intact inside an attribute, and FromBase64String in
            // LoadFromXml restores them.
            if (UndefinedData != null) writer.WriteAttributeString("UndefinedData", Convert.ToBase64String(UndefinedData));
            base.SaveToXml(writer, systemData);
        }

        public override bool LoadFromXml(XmlNode xmlNode, SystemDataModel systemData)
        {
            // Goes through the setter, so a loaded start slot notifies just like an edit.
            if (xmlNode.Attributes?["StartAddress"] != null) StartAddress = Convert.ToInt16(xmlNode.Attributes["StartAddress"].Value);
            if (xmlNode.Attributes?["Universe"] != null) Universe = Convert.ToByte(xmlNode.Attributes["Universe"].Value);
            if (xmlNode.Attributes?["UndefinedData"] != null) UndefinedData = Convert.FromBase64String(xmlNode.Attributes["UndefinedData"].Value);
            return base.LoadFromXml(xmlNode, systemData);
        }
    }
}
