/*
 * Models a BACnet bus device as a configurable component and adds one value, the device's object
 * instance number, on top of the base component. The constructors set the bus and hardware type
 * and default names, and the value survives a project save and load as an XML attribute. The rest
 * of the XML handling is passed to the base class.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Xml;
using static PC_Config_Software.Utility.Constants;
using PC_Config_Software.App;
using PC_Config_Software.ViewModel;
using PC_Config_Software.Utility;

namespace PC_Config_Software.BACNet.ViewModel
{
    public class BACnetClientDeviceViewModel : ComponentViewModel
    {
        /// <summary>
        /// Element name that SaveToXml opens for each device.
        /// </summary>
        public const string XmlNodeName = "bacnet_bus_device";

        public BACnetClientDeviceViewModel() : base()
        {
            Bus = Utility.Constants.BusTypes.BACnet;
            HardwareType = Utility.Constants.HardwareNodeType.BACnetBusDevice;
            DeviceName = "BACnet Device";
            DefaultNamePreamble = "BACnet Device";
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the bus, hardware type and default names are
        /// set before the IDs are assigned.
        /// </summary>
        public BACnetClientDeviceViewModel(Byte networkId, Byte controllerId, Int32 deviceId, uint objectInstance) : this()
        {
            NetworkId = networkId;
            ControllerId = controllerId;
            DeviceId = deviceId;
            ObjectInstance = objectInstance;
        }

        private uint objectInstance;
        public uint ObjectInstance
        {
            get
            {
                return this.objectInstance;
            }
            set
            {
                // Raises a change notice only when the value actually differs, so setting the same
                // number again notifies no one.
                if (this.objectInstance != value)
                {
                    this.objectInstance = value;
                    this.NotifyPropertyChanged(nameof(ObjectInstance));
                }
            }
        }

        public override void SaveToXml(XmlWriter writer, SystemDataModel systemData)
        {
            writer.WriteStartElement(XmlNodeName);
            // XmlWriter needs attributes right after the start element, so this attribute is
            // written before the base call.
            writer.WriteAttributeString("ObjectInstance", ObjectInstance.ToString());

            base.SaveToXml(writer, systemData);
        }

        public override bool LoadFromXml(XmlNode xmlNode, SystemDataModel systemData)
        {
            try
            {
                // If the attribute is missing, ObjectInstance keeps its current value, which is 0
                // for a new device.
                if (xmlNode.Attributes["ObjectInstance"] != null)
                {
                    ObjectInstance = Convert.ToUInt32(xmlNode.Attributes["ObjectInstance"].Value);
                }

                base.LoadFromXml(xmlNode, systemData);
            }
            catch (IOException ioe)
            {
                // Only IOException is caught here; it is reported and the method returns false.
                ErrorHandler.ErrorMessage("Error reading project file.", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, ioe, TraceEventType.Error);
                return false;
            }

            return true;
        }
    }
}
