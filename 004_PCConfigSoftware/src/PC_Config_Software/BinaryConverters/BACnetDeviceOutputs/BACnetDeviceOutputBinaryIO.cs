using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using FrescoService.FirmwareInfo;
using FrescoService.Utility;
using PC_Config_Software.App;
using PC_Config_Software.BACNet.ViewModel;
using PC_Config_Software.BinaryConverters.BACnetDevices;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Outputs.ViewModel;
using PC_Config_Software.Utility;

namespace PC_Config_Software.BinaryConverters.BACnetDeviceOutputs
{
    /// <summary>
    /// Reads and writes Local\bacout.bin: the outputs of the BACnet client devices on the cluster
    /// controller's BACnet bus, one record each (device id, output index, zone).
    /// </summary>
    public static class BACnetDeviceOutputBinaryIO
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FirmwareBACnetDeviceOutputStruct : ICrc
        {
            public ushort CRC16;
            public byte DeviceId;
            public uint OutputIndex;
            public uint ZoneId;

            public ushort CRC { get { return CRC16; } set { CRC16 = value; } }
        }

        public static bool ReadBinary(string pathAndFileName, HardwareNode clusterControllerNode, SystemDataModel systemData, InfoTxtModel infoTxt)
        {
            var version = FrescoFileUtilities.GetVersionNumber(pathAndFileName);
            if (version == -100) return true;
            if (version != 0 && version != 2)
            {
                ErrorHandler.ErrorMessage("Unsupported file version (" + version + "), can not read BACnet output file", ErrorTypes.IncompatibleVersion, MethodBase.GetCurrentMethod().Name);
                return false;
            }
            try
            {
                foreach (var (record, _) in FrescoFileUtilities.ReadRecords<FirmwareBACnetDeviceOutputStruct>(pathAndFileName))
                {
                    var device = clusterControllerNode.GetAttachedDevice(Constants.BusTypes.BACnet, record.DeviceId);
                    if (device == null || systemData.Outputs.GetOutputs(device.DataObject).Any(o => o.Index == record.OutputIndex)) continue;
                    systemData.Outputs.Add(new OutputViewModel(device.DataObject) { Index = record.OutputIndex, ZoneId = record.ZoneId }, false);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorMessage("Error loading BACnet output file (" + pathAndFileName + ").", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, ex);
                return false;
            }
            return true;
        }

        public static int WriteBinary(string pathAndFileName, HardwareNode clusterControllerNode, InfoTxtModel infoTxt, SystemDataModel systemData)
        {
            var outputs = (BACnetDeviceBinaryIO.BACnetBus(clusterControllerNode)?.Children().Select(n => n.DataObject).OfType<BACnetClientDeviceViewModel>()
                    .SelectMany(d => systemData.Outputs.GetOutputs(d)) ?? Enumerable.Empty<OutputViewModel>()).ToList();
            if (outputs.Count == 0) return 0;
            byte version;
            switch (infoTxt.BACnetDeviceOutputFileVersion)
            {
                case 0:
                case 1:
                    version = 0;
                    break;
                case 2:
                    version = 2;
                    break;
                default:
                    ErrorHandler.ErrorMessage("Unsupported Firmware version (" + infoTxt.BACnetDeviceOutputFileVersion + "), can not write BACnet output file", ErrorTypes.IncompatibleVersion, MethodBase.GetCurrentMethod().Name);
                    return -1;
            }
            try
            {
                return FrescoFileUtilities.WriteRecords(pathAndFileName, version,
                    outputs.Select(o => (new FirmwareBACnetDeviceOutputStruct { DeviceId = (byte)o.ParentDevice.DeviceId, OutputIndex = o.Index, ZoneId = o.ZoneId }, (byte[])null)),
                    FrescoFileUtilities.UnknownDataSize<FirmwareBACnetDeviceOutputStruct>(infoTxt.BACnetDeviceOutputFileRecordSize));
            }
            catch (IOException ex)
            {
                ErrorHandler.ErrorMessage("Error writing the BACnet output file (" + pathAndFileName + ").", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, ex);
                return -1;
            }
        }
    }
}
