/*
 * Reads and writes the BACnet client device file: each record names a device id and its BACnet
 * object instance, and becomes a BACnetClientDeviceViewModel under the cluster controller's BACnet
 * bus. BACnetBus finds that bus for both directions and is also used by
 * BACnetDeviceOutputBinaryIO.
 */
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using FrescoService.FirmwareInfo;
using FrescoService.Utility;
using PC_Config_Software.App;
using PC_Config_Software.BACNet.ViewModel;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Utility;

namespace PC_Config_Software.BinaryConverters.BACnetDevices
{
    /// <summary>
    /// Reads and writes Local\bacdev.bin: the BACnet client devices on the cluster controller's
    /// BACnet bus, one record each (device id, BACnet object instance).
    /// </summary>
    public static class BACnetDeviceBinaryIO
    {
        /// <summary>
        /// Unlike the other converters here, both methods take a folder and join this name to it.
        /// </summary>
        public const string BACnetDeviceFileName = "bacdev.bin";

        /// <summary>
        /// Packed with no padding: 2 + 1 + 4 gives 7 bytes per record.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FirmwareBACnetDeviceStruct : ICrc
        {
            public ushort CRC16;
            public byte DeviceId;
            public uint ObjectInstance;

            public ushort CRC { get { return CRC16; } set { CRC16 = value; } }
        }

        /// <summary>
        /// Takes the first child that is a Bus node of BACnet type, or null when the controller has
        /// none.
        /// </summary>
        internal static HardwareNode BACnetBus(HardwareNode controllerNode) => controllerNode.Children()
            .FirstOrDefault(child => child.NodeType == Constants.HardwareNodeType.Bus && child.DataObject.Bus == Constants.BusTypes.BACnet);

        public static bool ReadBinary(string path, HardwareNode clusterControllerNode, SystemDataModel systemData)
        {
            var bus = BACnetBus(clusterControllerNode);
            // Without a BACnet bus there is nowhere to put devices, so the file is not opened and
            // the read still counts as a success.
            return bus == null || FrescoFileUtilities.ReadRecordFile<FirmwareBACnetDeviceStruct>(Path.Combine(path, BACnetDeviceFileName), "BACnet device", (record, extra) =>
            {
                // An id that is already attached is skipped, which keeps a second read from adding
                // the same device twice.
                if (clusterControllerNode.GetAttachedDevice(Constants.BusTypes.BACnet, record.DeviceId) != null) return;
                // The new device takes its network and controller ids from the cluster controller
                // it sits under.
                var device = new BACnetClientDeviceViewModel(clusterControllerNode.DataObject.NetworkId, clusterControllerNode.DataObject.ControllerId, record.DeviceId, record.ObjectInstance);
                systemData.HardwareNodes.AddHardwareNode(bus, new HardwareNode(device));
            });
        }

        public static int WriteBinary(string path, HardwareNode clusterControllerNode, InfoTxtModel infoTxt)
        {
            var devices = BACnetBus(clusterControllerNode)?.Children().ComponentsOfType<BACnetClientDeviceViewModel>().ToList();
            // No bus or no devices returns 0 and writes no file.
            return devices == null || devices.Count == 0 ? 0 :
                FrescoFileUtilities.WriteRecordFile(Path.Combine(path, BACnetDeviceFileName), "BACnet device", infoTxt.BACnetDeviceFileVersion, infoTxt.BACnetDeviceFileRecordSize,
                    devices.Select(d => (new FirmwareBACnetDeviceStruct { DeviceId = (byte)d.DeviceId, ObjectInstance = d.ObjectInstance }, (byte[])null)));
        }
    }
}
