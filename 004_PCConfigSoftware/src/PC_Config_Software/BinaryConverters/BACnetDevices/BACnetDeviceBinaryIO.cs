using System;
using System.IO;
using System.Linq;
using System.Reflection;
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
        public const string BACnetDeviceFileName = "bacdev.bin";

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FirmwareBACnetDeviceStruct : ICrc
        {
            public ushort CRC16;
            public byte DeviceId;
            public uint ObjectInstance;

            public ushort CRC { get { return CRC16; } set { CRC16 = value; } }
        }

        internal static HardwareNode BACnetBus(HardwareNode controllerNode) => controllerNode.Children()
            .FirstOrDefault(child => child.NodeType == Constants.HardwareNodeType.Bus && child.DataObject.Bus == Constants.BusTypes.BACnet);

        public static bool ReadBinary(string path, HardwareNode clusterControllerNode, SystemDataModel systemData)
        {
            var file = Path.Combine(path, BACnetDeviceFileName);
            var version = FrescoFileUtilities.GetVersionNumber(file);
            var bus = BACnetBus(clusterControllerNode);
            if (version == -100 || bus == null) return true;
            if (version != 0 && version != 2)
            {
                ErrorHandler.ErrorMessage("Unsupported file version (" + version + "), can not read BACnet device file", ErrorTypes.IncompatibleVersion, MethodBase.GetCurrentMethod().Name);
                return false;
            }
            try
            {
                foreach (var (record, extra) in FrescoFileUtilities.ReadRecords<FirmwareBACnetDeviceStruct>(file))
                {
                    if (clusterControllerNode.GetAttachedDevice(Constants.BusTypes.BACnet, record.DeviceId) != null) continue;
                    var device = new BACnetClientDeviceViewModel(clusterControllerNode.DataObject.NetworkId, clusterControllerNode.DataObject.ControllerId, record.DeviceId, record.ObjectInstance);
                    systemData.HardwareNodes.AddHardwareNode(bus, new HardwareNode(device));
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorMessage("Error loading BACnet device file (" + file + ").", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, ex);
                return false;
            }
            return true;
        }

        public static int WriteBinary(string path, HardwareNode clusterControllerNode, InfoTxtModel infoTxt)
        {
            var file = Path.Combine(path, BACnetDeviceFileName);
            var devices = BACnetBus(clusterControllerNode)?.Children().Select(n => n.DataObject).OfType<BACnetClientDeviceViewModel>().ToList();
            if (devices == null || devices.Count == 0) return 0;
            byte version;
            switch (infoTxt.BACnetDeviceFileVersion)
            {
                case 0:
                case 1:
                    version = 0;
                    break;
                case 2:
                    version = 2;
                    break;
                default:
                    ErrorHandler.ErrorMessage("Unsupported Firmware version (" + infoTxt.BACnetDeviceFileVersion + "), can not write BACnet device file", ErrorTypes.IncompatibleVersion, MethodBase.GetCurrentMethod().Name);
                    return -1;
            }
            try
            {
                return FrescoFileUtilities.WriteRecords(file, version,
                    devices.Select(d => (new FirmwareBACnetDeviceStruct { DeviceId = (byte)d.DeviceId, ObjectInstance = d.ObjectInstance }, (byte[])null)),
                    FrescoFileUtilities.UnknownDataSize<FirmwareBACnetDeviceStruct>(infoTxt.BACnetDeviceFileRecordSize));
            }
            catch (IOException ex)
            {
                ErrorHandler.ErrorMessage("Error writing the BACnet device file (" + file + ").", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, ex);
                return -1;
            }
        }
    }
}
