/*
 * Reads and writes the nDevices.bin file that holds dalriRio sub-bus device settings for one
 * controller. The file is one version byte, a 16-bit header giving each record's length minus two,
 * then fixed-length records that are each marshalled to and from FirmwareDalriRioDevicesStruct.
 * ReadBinary checks each record's CRC16, looks up its model number in the dalriRio library, builds
 * a DalriRioDeviceModel and attaches it under the controller's first dalriRio bus. WriteBinary
 * walks those bus nodes and writes one record per device. Bytes past the struct in each record are
 * kept in the model's UndefinedData, so a read followed by a write carries them through.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Core;
using NLog;
using PC_Config_Software.App;
using PC_Config_Software.HardwareModels;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.LibraryLoaders;
using PC_Config_Software.Utility;

namespace PC_Config_Software.BinaryConverters.DalriRioDevices
{
    /// <summary>
    /// Holds no state of its own. Both methods share ConverterVersion and the struct layouts below,
    /// so a change to any layout changes the record format for reading and writing alike.
    /// </summary>
    public static class DalriRioDeviceBinaryVer2a
    {
        /// <summary>
        /// WriteBinary writes this as the first byte, and ReadBinary requires an exact match. A
        /// file with any other version is rejected, not converted.
        /// </summary>
        private const byte ConverterVersion = 2;
        private static Logger Log { get; } = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Fixed byte offsets pin the record format: CRC16 at 0, Id at 2, ModelNumber at 3 and
        /// Serial at 7, with the device-specific settings from offset 11. Marshal.SizeOf of this
        /// type gives the base record length used by both methods.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Pack = 1)]
        internal struct FirmwareDalriRioDevicesStruct
        {
            [FieldOffset(0)] public UInt16 CRC16;   // CRC over this entire structure (not counting this member), rounded up to the size of the structure
            [FieldOffset(2)] public byte Id;        // Device Id (also know as device address) of the device on the subbus
            [FieldOffset(3)] public UInt32 ModelNumber;     // Model Number
            [FieldOffset(7)] public UInt32 Serial;          // Serial address within subbus
            /// <summary>
            /// The photocell and GFX views share offset 11, so the same bytes are read as one or
            /// the other. Which view applies is chosen per record by the library model's IsGFX, not
            /// by anything stored in the record.
            /// </summary>
            [FieldOffset(11)] public FirmwareDalriRioPhotocellStruct FirmwareDalriRioPhotocell;
            [FieldOffset(11)] public FirmwareDalriRioGFXStruct FirmwareDalriRioGFX;
        }

        /// <summary>
        /// Packed with no padding, so the field order and the enum sizes define the bytes from
        /// offset 11 for photocell models.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FirmwareDalriRioPhotocellStruct
        {
            public FrescoFileUtilities.DalriRioSunlightDiscountValue SunlightDiscountFactor;
            public FrescoFileUtilities.DalriRioPhotocellTransitionTime PhotocellTransitionOn;
            public FrescoFileUtilities.DalriRioPhotocellTransitionTime PhotocellTransitionOff;
            public FrescoFileUtilities.DalriRioADCPhotocellOnOffEnabled ADCPhotocellOnOffEnabled;
            public FrescoFileUtilities.DalriRioEnabledState CloudDetection;
            public FrescoFileUtilities.DalriRioPhotocellMode PhotocellMode;
            public FrescoFileUtilities.DalriRioPhotocellDualZoneMode DualZonePhotocellMode;
            public FrescoFileUtilities.DalriRioDualZoneOffPoint DualZoneOffPoint;
        }

        /// <summary>
        /// Packed the same way and overlaying the photocell view at the same offset.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FirmwareDalriRioGFXStruct
        {
            public FrescoFileUtilities.FirmwareDalriRioScreenSaverMode ScreenSaverMode;
            public FrescoFileUtilities.FirmwareDalriRioGfxActiveScreenBrightness ActiveScreenBrightness;
            public FrescoFileUtilities.FirmwareDalriRioGfxScreenTimeout ScreenSaverTimeout;
            public FrescoFileUtilities.FirmwareDalriRioGfxScreenTimeout ScreenBacklightTimeout;
            public FrescoFileUtilities.FirmwareDalriRioGfxIdleScreenBrightness IdleScreenBrightness;
            public FrescoFileUtilities.FirmwareDalriRioGfxScreenTimeout SetupScreenTimeout;
            public FrescoFileUtilities.FirmwareDalriRioGfxPasswordProtectionType PasswordProtection;
            public byte Filler;
        }

        /// <summary>
        /// Returns true only when the file was read with no fatal error and no unknown model. Blank
        /// records, CRC failures, model number 0 and devices with no bus node are skipped while
        /// reading goes on. Devices already added stay in the tree even when the method later
        /// returns false.
        /// </summary>
        internal static bool ReadBinary(string path, HardwareNode controllerNode, SystemDataModel systemData)
        {
            string filename = Path.Combine(path, "nDevices.bin");

            // This is checked before the file, so a missing controller is reported even when no
            // file exists.
            if (controllerNode == null)
            {
                ErrorHandler.ErrorMessage("Error locating the controller that the dalriRio device is attached to.", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
                return false;
            }
            bool warningsFound = false;
            FirmwareDalriRioDevicesStruct firmwareDalriRioDevices;
            int recordNumber = 0;
            // A missing file returns false without any error message.
            if (!File.Exists(filename))
                return false;

            try
            {
                // The library is loaded once per call and then used to resolve every record's
                // model number.
                DalriRioLibrary dalriRioLibrary = DalriRioLibrary.ReadLibrary();
                using (var reader = new BinaryReader(File.Open(filename, FileMode.Open, FileAccess.Read)))
                {
                    // An empty file lacks even the version byte and is treated as unreadable.
                    if (reader.BaseStream.Length < 1)
                        return false;

                    // From Version 1 and onwards, we write a version byte at the start of every devices binary file.
                    var version = reader.ReadByte();
                    if (version != ConverterVersion)
                    {
                        ErrorHandler.ErrorMessage("The dalriRio device file version is " + version + ", expecting " + ConverterVersion + ".", ErrorTypes.IncompatibleVersion, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
                        return false;
                    }

                    // Every block in the file has a size of the block's defined structure plus any extra data size in this file.
                    short extraDataSize = reader.ReadInt16();
                    // The stored header value is the record length minus two, so each record takes
                    // extraDataSize + 2 bytes. Say the struct were 20 bytes and the writer used 4
                    // extra bytes: the header holds 22 and each record is 24 bytes.
                    int firmSize = Marshal.SizeOf(typeof(FirmwareDalriRioDevicesStruct));
                    // A header shorter than the struct would leave struct fields unread, so the
                    // whole file is rejected.
                    if (extraDataSize + 2 < firmSize)
                    {
                        ErrorHandler.ErrorMessage("The dalriRio device file record size " + extraDataSize + " is smaller than expected.", ErrorTypes.CorruptedData, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
                        return false;
                    }
                    // Records are read back to back until the stream ends exactly. A trailing
                    // partial record is caught by the length check below.
                    while (reader.BaseStream.Position != reader.BaseStream.Length)
                    {

                        byte[] rawData = reader.ReadBytes((extraDataSize + 2));
                        if (rawData.Length != extraDataSize + 2)
                        {
                            ErrorHandler.ErrorMessage("Incomplete record at the end of Device file.",
                                ErrorTypes.CorruptedData, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
                            return false;
                        }
                        // The buffer is pinned so its address stays fixed while PtrToStructure
                        // copies only the first struct-sized bytes. Bytes beyond the struct are
                        // handled further down.
                        var pinnedRawData = GCHandle.Alloc(rawData, GCHandleType.Pinned);
                        firmwareDalriRioDevices = (FirmwareDalriRioDevicesStruct)Marshal.PtrToStructure(
                            pinnedRawData.AddrOfPinnedObject(), typeof(FirmwareDalriRioDevicesStruct));
                        pinnedRawData.Free();

                        // A zero CRC or a zero device Id marks an unused slot, which is skipped
                        // with no CRC check and no message.
                        if (firmwareDalriRioDevices.CRC16 == 0 || firmwareDalriRioDevices.Id == 0)
                            continue;

                        // The CRC is computed over the whole raw record, extra bytes included,
                        // just as WriteBinary computes it over its whole buffer.
                        UInt16 calculatedCRC = FrescoFileUtilities.GetCRC16(rawData);
                        if (firmwareDalriRioDevices.CRC16 != calculatedCRC)
                        {
                            ErrorHandler.ErrorMessage("Error in CRC calculation in Device file for record #" + ++recordNumber,
                                ErrorTypes.CorruptedData, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
                            // A bad record is reported and dropped, but reading goes on, and the
                            // method can still return true.
                            continue;
                        }
                        // Records with model number 0 are skipped silently.
                        if (firmwareDalriRioDevices.ModelNumber == 0)
                            continue;

                        DalriRioLibraryNode dalririoModel = dalriRioLibrary.GetNode(firmwareDalriRioDevices.ModelNumber);
                        // An unknown model only sets warningsFound. The remaining records are
                        // still loaded, and the failure is reported once after the loop.
                        if (dalririoModel == null)
                        {
                            Log.Warn("Unable to find node in dalriRio library");
                            warningsFound = true;
                            continue;
                        }
                        // The network and controller ids come from the controller node; the device
                        // Id and serial come from the record.
                        DalriRioDeviceModel hardwareDalriRioDevice = new DalriRioDeviceModel(dalririoModel, controllerNode.DataObject.NetworkId,
                            controllerNode.DataObject.ControllerId, firmwareDalriRioDevices.Id, systemData, true)
                        { SerialAddress = firmwareDalriRioDevices.Serial };

                        // Each stored photocell value goes through DefaultIfNotDefined with its
                        // own fallback, such as twenty-five minutes for both transition times.
                        // Only the photocell view of the shared bytes is read for non-GFX models.
                        if (!dalririoModel.IsGFX())
                        {
                            hardwareDalriRioDevice.SunlightDiscountFactor = firmwareDalriRioDevices.FirmwareDalriRioPhotocell.SunlightDiscountFactor
                                .DefaultIfNotDefined(FrescoFileUtilities.DalriRioSunlightDiscountValue.One);
                            hardwareDalriRioDevice.PhotocellTransitionOn = firmwareDalriRioDevices.FirmwareDalriRioPhotocell.PhotocellTransitionOn
                                .DefaultIfNotDefined(FrescoFileUtilities.DalriRioPhotocellTransitionTime.TwentyFiveMinutes);
                            hardwareDalriRioDevice.PhotocellTransitionOff = firmwareDalriRioDevices.FirmwareDalriRioPhotocell.PhotocellTransitionOff
                                .DefaultIfNotDefined(FrescoFileUtilities.DalriRioPhotocellTransitionTime.TwentyFiveMinutes);
                            hardwareDalriRioDevice.AdcPhotocellOnOffEnabled = firmwareDalriRioDevices.FirmwareDalriRioPhotocell.ADCPhotocellOnOffEnabled
                                .DefaultIfNotDefined(FrescoFileUtilities.DalriRioADCPhotocellOnOffEnabled.Enabled);
                            hardwareDalriRioDevice.CloudDetection = firmwareDalriRioDevices.FirmwareDalriRioPhotocell.CloudDetection
                                .DefaultIfNotDefined(FrescoFileUtilities.DalriRioEnabledState.Disabled);
                            hardwareDalriRioDevice.PhotocellMode = firmwareDalriRioDevices.FirmwareDalriRioPhotocell.PhotocellMode
                                .DefaultIfNotDefined(FrescoFileUtilities.DalriRioPhotocellMode.OnOff);
                            hardwareDalriRioDevice.DualZonePhotocellMode = firmwareDalriRioDevices.FirmwareDalriRioPhotocell.DualZonePhotocellMode
                                .DefaultIfNotDefined(FrescoFileUtilities.DalriRioPhotocellDualZoneMode.Default);
                            hardwareDalriRioDevice.DualZoneOffPoint = firmwareDalriRioDevices.FirmwareDalriRioPhotocell.DualZoneOffPoint
                                .DefaultIfNotDefined(FrescoFileUtilities.DalriRioDualZoneOffPoint.OneHundedTenPercent);
                        }
                        else
                        {
                            // GFX models read the same bytes through the screen view. The three
                            // timeouts fall back to one minute and both brightness values to one
                            // hundred percent.
                            hardwareDalriRioDevice.ScreenSaverMode = firmwareDalriRioDevices.FirmwareDalriRioGFX.ScreenSaverMode
                                .DefaultIfNotDefined(FrescoFileUtilities.FirmwareDalriRioScreenSaverMode.DalriRioLogo);
                            hardwareDalriRioDevice.ScreenBrightness = firmwareDalriRioDevices.FirmwareDalriRioGFX.ActiveScreenBrightness
                                .DefaultIfNotDefined(FrescoFileUtilities.FirmwareDalriRioGfxActiveScreenBrightness.OneHundredPercent);
                            hardwareDalriRioDevice.ScreenSaverTimeout = firmwareDalriRioDevices.FirmwareDalriRioGFX.ScreenSaverTimeout
                                .DefaultIfNotDefined(FrescoFileUtilities.FirmwareDalriRioGfxScreenTimeout.OneMinute);
                            hardwareDalriRioDevice.BacklightTimeout = firmwareDalriRioDevices.FirmwareDalriRioGFX.ScreenBacklightTimeout
                                .DefaultIfNotDefined(FrescoFileUtilities.FirmwareDalriRioGfxScreenTimeout.OneMinute);
                            hardwareDalriRioDevice.IdleScreenBrightness = firmwareDalriRioDevices.FirmwareDalriRioGFX.IdleScreenBrightness
                                .DefaultIfNotDefined(FrescoFileUtilities.FirmwareDalriRioGfxIdleScreenBrightness.OneHundredPercent);
                            hardwareDalriRioDevice.ScreenOffTimeout = firmwareDalriRioDevices.FirmwareDalriRioGFX.SetupScreenTimeout
                                .DefaultIfNotDefined(FrescoFileUtilities.FirmwareDalriRioGfxScreenTimeout.OneMinute);
                            hardwareDalriRioDevice.GfxPasswordProtection = firmwareDalriRioDevices.FirmwareDalriRioGFX.PasswordProtection
                                .DefaultIfNotDefined(FrescoFileUtilities.FirmwareDalriRioGfxPasswordProtectionType.Never);
                        }
                        

                        // Extra bytes start at offset firmSize, and there are extraDataSize -
                        // (firmSize - 2) of them. With a 20-byte struct and a header of 22,
                        // offsets 20 to 23 are copied, which is 4 bytes.
                        if (extraDataSize > (firmSize - 2))
                        {
                            // There is more data than the basic Struct, we need to preserve that data
                            int punDataSize = extraDataSize - (firmSize - 2);
                            hardwareDalriRioDevice.UndefinedData = new byte[punDataSize];
                            Buffer.BlockCopy(rawData, firmSize, hardwareDalriRioDevice.UndefinedData, 0, punDataSize);
                        }
                        else if (Constants.CreatePhatFiles)
                        {
                            // When the record has no extra bytes and CreatePhatFiles is set, a
                            // fixed byte sequence is stored instead. WriteBinary appends it after
                            // the struct, cut to whatever room extraDataSize allows.
                            hardwareDalriRioDevice.UndefinedData = new byte[]
                            { 0x50, 0x68, 0x61, 0x74, 0x20, 0x46, 0x69, 0x6C, 0x65 };
                        }

                        // The node is created before the bus search, so a device with no bus is
                        // built and then dropped.
                        HardwareNode dalriRioDeviceNode = new HardwareNode(hardwareDalriRioDevice);
                        bool foundDalriRioBusNode = false;
                        // The device is attached to the first dalriRio bus under the controller. Any
                        // other dalriRio buses are ignored.
                        foreach (HardwareNode node in controllerNode.Nodes)
                        {
                            if ((node.NodeType == Constants.HardwareNodeType.Bus) && (node.DataObject.Bus == Constants.BusTypes.dalriRio))
                            {
                                systemData.HardwareNodes.AddHardwareNode(node, dalriRioDeviceNode);
                                foundDalriRioBusNode = true;
                                break;
                            }
                        }
                        // Without an dalriRio bus the device is reported and dropped, and the loop
                        // goes on with the next record.
                        if (foundDalriRioBusNode == false)
                        {
                            ErrorHandler.ErrorMessage("Controller is missing dalriRio bus node.", ErrorTypes.CorruptedData, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
                        }
                    }
                }
                // Reached only after the whole file was read. Any unknown model turns the result
                // to false, even though the identified devices were added.
                if (warningsFound)
                {
                    // There is a warning message in this section.
                    ErrorHandler.ErrorMessage("Some devices could not be identified and have been skipped.", ErrorTypes.LibraryEntryMissingError, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including I/O errors and library loading failures, is reported
                // with the file name and yields false.
                ErrorHandler.ErrorMessage("Error loading binary device file (" + filename + ").", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, ex, TraceEventType.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the number of records written, or -1 on any exception. extraDataSize bytes
        /// follow each struct, so every record has the same length, which the header states for
        /// ReadBinary.
        /// </summary>
        internal static int WriteBinary(string path, HardwareNode clusterControllerNode, ushort extraDataSize)
        {
            string filename = Path.Combine(path, "nDevices.bin");
            bool warningsFound = false;
            int totalRecords = 0;

            FirmwareDalriRioDevicesStruct firmwareDalriRioDevices = new FirmwareDalriRioDevicesStruct();

            try
            {
                // Creating the directory first lets the file be written into a folder that does
                // not exist yet. FileMode.Create truncates any earlier file.
                Directory.CreateDirectory(path);

                using (var writer = new BinaryWriter(File.Open(filename, FileMode.Create)))
                {
                    // Write out a version byte as the first byte in the file.
                    writer.Write(ConverterVersion);
                    int firmSize = Marshal.SizeOf(typeof(FirmwareDalriRioDevicesStruct));
                    // Stored as a signed 16-bit value holding the record length minus two, so
                    // firmSize - 2 + extraDataSize must fit in a short for ReadBinary to accept
                    // it.
                    writer.Write((short)(firmSize - 2 + extraDataSize));

                    // Only devices directly under dalriRio bus nodes of this controller are written,
                    // in tree order.
                    foreach (HardwareNode controllerNode in clusterControllerNode.Nodes)
                    {
                        if ((controllerNode.NodeType == Constants.HardwareNodeType.Bus) && (controllerNode.DataObject.Bus == Constants.BusTypes.dalriRio))
                        {
                            foreach (HardwareNode node in controllerNode.Nodes)
                            {
                                // Only direct children of type DalriRioDevice are written; other
                                // child nodes are passed over.
                                if (node.NodeType == Constants.HardwareNodeType.DalriRioDevice)
                                {
                                    var hardwareDalriRioDevice = (DalriRioDeviceModel)node.DataObject;

                                    firmwareDalriRioDevices.Id = (byte)hardwareDalriRioDevice.DeviceId;
                                    // LibraryKey must convert to a UInt32. A conversion failure
                                    // here is reported by the catch below.
                                    firmwareDalriRioDevices.ModelNumber = Convert.ToUInt32(hardwareDalriRioDevice.LibraryKey);
                                    firmwareDalriRioDevices.Serial = hardwareDalriRioDevice.SerialAddress;

                                    // The model's library node picks which overlapping view gets
                                    // assigned for this record. The other view's fields are not
                                    // assigned.
                                    if (!hardwareDalriRioDevice.LibraryNode.IsGFX())
                                    {
                                        firmwareDalriRioDevices.FirmwareDalriRioPhotocell.SunlightDiscountFactor = hardwareDalriRioDevice.SunlightDiscountFactor;
                                        firmwareDalriRioDevices.FirmwareDalriRioPhotocell.PhotocellTransitionOn = hardwareDalriRioDevice.PhotocellTransitionOn;
                                        firmwareDalriRioDevices.FirmwareDalriRioPhotocell.PhotocellTransitionOff = hardwareDalriRioDevice.PhotocellTransitionOff;
                                        firmwareDalriRioDevices.FirmwareDalriRioPhotocell.ADCPhotocellOnOffEnabled = hardwareDalriRioDevice.AdcPhotocellOnOffEnabled;
                                        firmwareDalriRioDevices.FirmwareDalriRioPhotocell.CloudDetection = hardwareDalriRioDevice.CloudDetection;
                                        firmwareDalriRioDevices.FirmwareDalriRioPhotocell.PhotocellMode = hardwareDalriRioDevice.PhotocellMode;
                                        firmwareDalriRioDevices.FirmwareDalriRioPhotocell.DualZonePhotocellMode = hardwareDalriRioDevice.DualZonePhotocellMode;
                                        firmwareDalriRioDevices.FirmwareDalriRioPhotocell.DualZoneOffPoint = hardwareDalriRioDevice.DualZoneOffPoint;
                                    }
                                    else
                                    {
                                        firmwareDalriRioDevices.FirmwareDalriRioGFX.ScreenSaverMode = hardwareDalriRioDevice.ScreenSaverMode;
                                        firmwareDalriRioDevices.FirmwareDalriRioGFX.ActiveScreenBrightness = hardwareDalriRioDevice.ScreenBrightness;
                                        firmwareDalriRioDevices.FirmwareDalriRioGFX.ScreenSaverTimeout = hardwareDalriRioDevice.ScreenSaverTimeout;
                                        firmwareDalriRioDevices.FirmwareDalriRioGFX.ScreenBacklightTimeout = hardwareDalriRioDevice.BacklightTimeout;
                                        firmwareDalriRioDevices.FirmwareDalriRioGFX.IdleScreenBrightness = hardwareDalriRioDevice.IdleScreenBrightness;
                                        firmwareDalriRioDevices.FirmwareDalriRioGFX.SetupScreenTimeout = hardwareDalriRioDevice.ScreenOffTimeout;
                                        firmwareDalriRioDevices.FirmwareDalriRioGFX.PasswordProtection = hardwareDalriRioDevice.GfxPasswordProtection;
                                    }

                                    // The buffer length is the struct size plus extraDataSize, the
                                    // same record size stated in the header.
                                    byte[] rawData = new byte[Marshal.SizeOf(firmwareDalriRioDevices.GetType()) + extraDataSize];
                                    GCHandle pinnedRawData = GCHandle.Alloc(rawData, GCHandleType.Pinned);

                                    // Copy the struct to the array.
                                    Marshal.StructureToPtr(firmwareDalriRioDevices, pinnedRawData.AddrOfPinnedObject(), true);

                                    // Copy any bytes from here to the end of the list.
                                    if (hardwareDalriRioDevice.UndefinedData != null)
                                    {
                                        // UndefinedData is cut to extraDataSize, and if it is
                                        // shorter the rest stays zero. With extraDataSize 4, a
                                        // 6-byte UndefinedData keeps its first 4 bytes, and a
                                        // 2-byte one is followed by 2 zero bytes.
                                        Buffer.BlockCopy(hardwareDalriRioDevice.UndefinedData, 0, rawData, Marshal.SizeOf(firmwareDalriRioDevices.GetType()),
                                            Math.Min(hardwareDalriRioDevice.UndefinedData.Length, extraDataSize));
                                    }

                                    // The CRC is taken once the extra bytes are in place, so it
                                    // covers them as ReadBinary expects. The struct is then
                                    // marshalled again, so the buffer's first two bytes carry that
                                    // CRC while the extra bytes after the struct stay as they are.
                                    firmwareDalriRioDevices.CRC16 = FrescoFileUtilities.GetCRC16(rawData);

                                    // Copy the struct to the array.
                                    Marshal.StructureToPtr(firmwareDalriRioDevices, pinnedRawData.AddrOfPinnedObject(), true);
                                    // The buffer stays pinned across the write, and a record is
                                    // counted only after it has been written.
                                    writer.Write(rawData, 0, rawData.Length);
                                    pinnedRawData.Free();

                                    totalRecords++;
                                }
                            }
                        }
                    }
                }

                // Clean up if no data written
                if (totalRecords == 0)
                    File.Delete(filename);
            }
            catch (Exception ex)
            {
                // Any exception, including a LibraryKey that does not convert to UInt32, stops the
                // whole write with -1. Records already written stay in the file.
                ErrorHandler.ErrorMessage("Error writing binary device file (" + filename + ").", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, ex, TraceEventType.Error);
                return -1;
            }
            if (warningsFound)
            {
                // There is a warning message in this section.
                ErrorHandler.ErrorMessage("Some devices could not be identified and have been skipped.", ErrorTypes.LibraryEntryMissingError, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
                return -1;
            }
            // Zero means no device was found and the file was removed.
            return totalRecords;
        }
    }
}
