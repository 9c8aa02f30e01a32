/*
 * Reads and writes the BACnet device outputs file as fixed records, each tying an output index on
 * one BACnet client device to a zone. Reading looks each record's device up among those already
 * attached to the cluster controller's BACnet bus, so the device file (BACnetDeviceBinaryIO) must
 * be read first or every record is dropped. Writing collects the outputs of every BACnet client
 * device under that bus.
 */
using System.Linq;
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
        /// <summary>
        /// Pack = 1 leaves no padding: 2 + 1 + 4 + 4 gives 11 bytes per record, in this field
        /// order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FirmwareBACnetDeviceOutputStruct : ICrc
        {
            public ushort CRC16;
            public byte DeviceId;
            public uint OutputIndex;
            public uint ZoneId;

            public ushort CRC { get { return CRC16; } set { CRC16 = value; } }
        }

        public static bool ReadBinary(string pathAndFileName, HardwareNode clusterControllerNode, SystemDataModel systemData, InfoTxtModel infoTxt) =>
            FrescoFileUtilities.ReadRecordFile<FirmwareBACnetDeviceOutputStruct>(pathAndFileName, "BACnet output", (record, extra) =>
            {
                var device = clusterControllerNode.GetAttachedDevice(Constants.BusTypes.BACnet, record.DeviceId);
                // A record is skipped when its device is not attached or already has an output
                // with that index, so a repeated device and index pair keeps only the first.
                if (device == null || systemData.Outputs.GetOutputs(device.DataObject).Any(o => o.Index == record.OutputIndex)) return;
                systemData.Outputs.Add(new OutputViewModel(device.DataObject) { Index = record.OutputIndex, ZoneId = record.ZoneId }, false);
            });

        public static int WriteBinary(string pathAndFileName, HardwareNode clusterControllerNode, InfoTxtModel infoTxt, SystemDataModel systemData)
        {
            // With no BACnet bus under the controller this gives an empty list instead of null.
            var outputs = (BACnetDeviceBinaryIO.BACnetBus(clusterControllerNode)?.Children().ComponentsOfType<BACnetClientDeviceViewModel>()
                .SelectMany(d => systemData.Outputs.GetOutputs(d)) ?? Enumerable.Empty<OutputViewModel>()).ToList();
            // No outputs means 0 is returned and no file is written.
            return outputs.Count == 0 ? 0 :
                FrescoFileUtilities.WriteRecordFile(pathAndFileName, "BACnet output", infoTxt.BACnetDeviceOutputFileVersion, infoTxt.BACnetDeviceOutputFileRecordSize,
                    outputs.Select(o => (new FirmwareBACnetDeviceOutputStruct { DeviceId = (byte)o.ParentDevice.DeviceId, OutputIndex = o.Index, ZoneId = o.ZoneId }, (byte[])null)));
        }
    }
}
