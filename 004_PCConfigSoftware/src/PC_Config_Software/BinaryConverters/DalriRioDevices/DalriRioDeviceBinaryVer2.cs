/*
 * Reads and writes the version 2 dalriRio device file, nDevices.bin, which holds one fixed-size
 * binary record per device on a controller's dalriRio bus. The file starts with the version byte 2
 * and an Int16 giving the bytes per record after the 2-byte CRC, and the records follow back to
 * back until the end of the file. ReadBinary lays each record over the
 * FirmwareDalriRioDevicesStruct layout and checks its CRC. It then looks the model number up in
 * the dalriRio library and attaches a DalriRioDeviceModel node under the controller's first
 * dalriRio bus. WriteBinary packs each DalriRioDevice node of every dalriRio bus into the same
 * layout, appends extraDataSize bytes taken from UndefinedData, and deletes the file when it wrote
 * nothing. Bytes past the known layout travel through UndefinedData, so a record can be longer
 * than the struct this reader defines.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using Core;
using NLog;
using PC_Config_Software.HardwareModels;
using PC_Config_Software.Utility;

namespace PC_Config_Software.BinaryConverters.DalriRioDevices
{
    public static class DalriRioDeviceBinaryVer2
    {
        /// <summary>
        /// Written as the first byte of the file; ReadBinary stops with an IncompatibleVersion
        /// error on any other value.
        /// </summary>
        private const byte ConverterVersion = 2;

        /// <summary>
        /// Explicit offsets fix the on-disk bytes with no padding: CRC at 0, Id at 2, model number
        /// at 3, serial at 7, an 8-byte hardware-specific block at 11 and the grace period at 19.
        /// The photocell and GFX blocks share offset 11, so they are two views of the same bytes,
        /// and the library node's IsGFX result decides which one a record uses.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Pack = 1)]
        internal struct FirmwareDalriRioDevicesStruct
        {
            /// <summary>
            /// The CRC takes the first two bytes, and the header's record size leaves these two
            /// bytes out, which is why the code adds or subtracts 2 around Marshal.SizeOf.
            /// </summary>
            [FieldOffset(0)]
            public UInt16 CRC16;
            /// <summary>
            /// A record with a zero Id, like one with a zero CRC, is skipped by ReadBinary without
            /// any message. WriteBinary fills this field by casting DeviceId to Byte, which keeps
            /// only its low 8 bits.
            /// </summary>
            [FieldOffset(2)]
            public Byte Id;
            /// <summary>
            /// Key for DalriRioLibrary.GetNode. Zero passes the CRC check but creates no device,
            /// and a value missing from the library makes ReadBinary return false.
            /// </summary>
            [FieldOffset(3)]
            public UInt32 ModelNumber;
            [FieldOffset(7)]
            public UInt32 Serial;
            // The rest differs with hardware
            [FieldOffset(11)]
            public FirmwareDalriRioPhotocellStruct FirmwareDalriRioPhotocell;
            /// <summary>
            /// Overlays the photocell block at the same offset, so writing either view overwrites
            /// the other's bytes in this struct.
            /// </summary>
            [FieldOffset(11)]
            public FirmwareDalriRioGFXStruct FirmwareDalriRioGFX;

            /// <summary>
            /// Follows the 8-byte block directly (11 + 8 = 19) and is shared by both hardware
            /// kinds, so it is read and written for every device.
            /// </summary>
            [FieldOffset(19)]
            public FrescoFileUtilities.DalriRioMicrophonicsGracePeriod MicrophonicsGracePeriod;
        }

        /// <summary>
        /// Filler brings this view up to the 8 bytes the parent layout reserves before offset 19;
        /// neither ReadBinary nor WriteBinary assigns it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FirmwareDalriRioGFXStruct
        {
            /// <summary>
            /// ReadBinary passes each field of this view through DefaultIfNotDefined with its own
            /// fallback, and WriteBinary copies the model's values back as they are.
            /// </summary>
            public FrescoFileUtilities.FirmwareDalriRioScreenSaverMode ScreenSaverMode;   // 11
            public FrescoFileUtilities.FirmwareDalriRioGfxActiveScreenBrightness ActiveScreenBrightness;  // 12
            public FrescoFileUtilities.FirmwareDalriRioGfxScreenTimeout ScreenSaverTimeout;  // 13
            public FrescoFileUtilities.FirmwareDalriRioGfxScreenTimeout ScreenBacklightTimeout;  // 14
            public FrescoFileUtilities.FirmwareDalriRioGfxIdleScreenBrightness IdleScreenBrightness;  // 15
            /// <summary>
            /// Maps to the model's ScreenOffTimeout in both ReadBinary and WriteBinary.
            /// </summary>
            public FrescoFileUtilities.FirmwareDalriRioGfxScreenTimeout SetupScreenTimeout; // 16
            public FrescoFileUtilities.FirmwareDalriRioGfxPasswordProtectionType PasswordProtection;  // 17
            public byte Filler; // 18
        };  // total size 8 bytes

        /// <summary>
        /// Photocell view of bytes 11 to 18, used when the library node is not GFX; all eight bytes
        /// carry a setting.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FirmwareDalriRioPhotocellStruct
        {
            public FrescoFileUtilities.DalriRioSunlightDiscountValue SunlightDiscountFactor;      // 11
            public FrescoFileUtilities.DalriRioPhotocellTransitionTime PhotocellTransitionOn;     // 12
            public FrescoFileUtilities.DalriRioPhotocellTransitionTime PhotocellTransitionOff;    // 13
            public FrescoFileUtilities.DalriRioADCPhotocellOnOffEnabled ADCPhotocellOnOffEnabled; // 14
            public FrescoFileUtilities.DalriRioEnabledState CloudDetection;                       // 15
            public FrescoFileUtilities.DalriRioPhotocellMode PhotocellMode;                       // 16
            public FrescoFileUtilities.DalriRioPhotocellDualZoneMode DualZonePhotocellMode;       // 17
            public FrescoFileUtilities.DalriRioDualZoneOffPoint DualZoneOffPoint;                 // 18
        };  // total size 8 bytes

        private static Logger Log { get; } = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Adds one device node under the controller's first dalriRio bus for each record that
        /// passes the checks. Returns false when the controller is null, the file is missing or
        /// empty, the version or record size is wrong, a model number is unknown, or an exception
        /// is thrown. CRC failures, a truncated last record and a missing bus are reported but
        /// still return true. Records read before an unknown model stay in the tree even when the
        /// result is false.
        /// </summary>
        internal static Boolean ReadBinary(String path, HardwareTree.HardwareNode controllerNode, App.SystemDataModel systemData)
        {
            // Same file name as the version 0 converter, so only the version byte tells the two
            // formats apart.
            String fileName = Path.Combine(path, "nDevices.bin");

            // Checked before the file is touched because every device model needs the controller's
            // NetworkId and ControllerId.
            if (controllerNode == null)
            {
                ErrorHandler.ErrorMessage("Error locating the controller that the dalriRio device is attached to.",
                    ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Error);
                return false;
            }

            Boolean unknownDevices = false;
            Int32 deviceNumber = 0;
            FirmwareDalriRioDevicesStruct firmwareStructFromFile;

            // A missing file returns false with no message.
            if (!File.Exists(fileName))
            {
                return false;
            }

            try
            {
                // Loaded before the file is opened; a failure here is caught below and reported as
                // a file loading error.
                LibraryLoaders.DalriRioLibrary dalriRioLibrary = LibraryLoaders.DalriRioLibrary.ReadLibrary();

                // try to read the device file
                //
                using (BinaryReader deviceFile = new BinaryReader(File.Open(fileName, FileMode.Open, FileAccess.Read)))
                {
                    // is the file is empty?
                    //
                    if (deviceFile.BaseStream.Length < 1)
                    {
                        // An empty file returns false with no message, unlike a wrong version.
                        return false;
                    }

                    // is the device file version correct?
                    //
                    Byte version = deviceFile.ReadByte();
                    if (version != ConverterVersion)
                    {
                        ErrorHandler.ErrorMessage("The dalriRio device file version is " + version + ", expecting " +
                            ConverterVersion + ".", ErrorTypes.IncompatibleVersion, MethodBase.GetCurrentMethod().Name, 
                            null, System.Diagnostics.TraceEventType.Error);
                        return false;
                    }

                    // Bytes per record after the CRC. A file shorter than three bytes makes this
                    // read throw, and the catch turns that into a false result.
                    short numBytesPerDevice = deviceFile.ReadInt16();
                    // A record must hold at least the known layout. For example, if the struct
                    // marshals to 20 bytes, any header value below 18 is rejected, and so is a
                    // negative one.
                    if (numBytesPerDevice < Marshal.SizeOf(typeof(FirmwareDalriRioDevicesStruct)) - 2)
                    {
                        ErrorHandler.ErrorMessage("The dalriRio device file record size " + numBytesPerDevice + " is invalid.",
                            ErrorTypes.CorruptedData, MethodBase.GetCurrentMethod().Name,
                            null, System.Diagnostics.TraceEventType.Error);
                        return false;
                    }

                    // Runs until the position lands exactly on the end of the stream; each pass
                    // either consumes one full record or breaks out, so the loop always ends.
                    while (deviceFile.BaseStream.Position != deviceFile.BaseStream.Length)
                    {
                        // read dalriRio structure
                        //
                        byte[] firmwareDevice = deviceFile.ReadBytes(numBytesPerDevice + 2);
                        // A short last record means the file ends partway through it; its partial
                        // bytes are dropped, and the records before it are kept.
                        if (firmwareDevice.Length < numBytesPerDevice + 2)
                        {
                            ErrorHandler.ErrorMessage("Incomplete record #" + (deviceNumber + 1) + " in Device file.",
                                ErrorTypes.CorruptedData, MethodBase.GetCurrentMethod().Name,
                                null, System.Diagnostics.TraceEventType.Error);
                            break;
                        }
                        // The buffer stays pinned only while PtrToStructure copies its first
                        // Marshal.SizeOf bytes into the struct; bytes past that stay in the array
                        // for the extra-data copy below.
                        GCHandle pinnedPacket = GCHandle.Alloc(firmwareDevice, GCHandleType.Pinned);
                        firmwareStructFromFile = (FirmwareDalriRioDevicesStruct)Marshal.PtrToStructure(
                            pinnedPacket.AddrOfPinnedObject(), typeof(FirmwareDalriRioDevicesStruct));
                        pinnedPacket.Free();

                        // check that the data is valid
                        //
                        if (firmwareStructFromFile.CRC16 == 0 || firmwareStructFromFile.Id == 0)
                        {
                            // this is likely not valid data
                        }
                        else
                        {
                            // verify the integrity of the file
                            //
                            if (firmwareStructFromFile.CRC16 != FrescoFileUtilities.GetCRC16(firmwareDevice))
                            {
                                // A bad CRC drops only this record, and the loop goes on with the
                                // next one.
                                ErrorHandler.ErrorMessage("Error in CRC calculation in Device file for record #" +
                                    (++deviceNumber), ErrorTypes.CorruptedData, MethodBase.GetCurrentMethod().Name, 
                                    null, System.Diagnostics.TraceEventType.Error);
                            }
                            else if (firmwareStructFromFile.ModelNumber != 0)
                            {
                                // A model number missing from the library sets unknownDevices and
                                // skips this record; the method reads the rest of the file and
                                // then returns false.
                                LibraryLoaders.DalriRioLibraryNode node = dalriRioLibrary.GetNode(firmwareStructFromFile.ModelNumber);
                                if (node == null)
                                {
                                    Log.Warn("Unable to find node in dalriRio library");
                                    unknownDevices = true;
                                }
                                else
                                {
                                    // Network and controller ids come from the controller node and
                                    // the device id comes from the record; the grace period is
                                    // read for every device, GFX or not.
                                    var model = new DalriRioDeviceModel(node, controllerNode.DataObject.NetworkId,
                                        controllerNode.DataObject.ControllerId, firmwareStructFromFile.Id, systemData, true)
                                    {
                                        SerialAddress = firmwareStructFromFile.Serial,
                                        MicrophonicsGracePeriod = firmwareStructFromFile.MicrophonicsGracePeriod
                                            .DefaultIfNotDefined(FrescoFileUtilities.DalriRioMicrophonicsGracePeriod.Zero)
                                    };
                                    // The library entry, not anything stored in the record,
                                    // decides which view of bytes 11 to 18 is read.
                                    if (!node.IsGFX())
                                    {
                                        // Each photocell setting goes through DefaultIfNotDefined
                                        // with its own fallback before it reaches the model.
                                        model.SunlightDiscountFactor = firmwareStructFromFile.FirmwareDalriRioPhotocell.SunlightDiscountFactor
                                            .DefaultIfNotDefined(FrescoFileUtilities.DalriRioSunlightDiscountValue.Five);
                                        model.PhotocellTransitionOn = firmwareStructFromFile.FirmwareDalriRioPhotocell.PhotocellTransitionOn
                                            .DefaultIfNotDefined(FrescoFileUtilities.DalriRioPhotocellTransitionTime.FiveMinutes);
                                        model.PhotocellTransitionOff = firmwareStructFromFile.FirmwareDalriRioPhotocell.PhotocellTransitionOff
                                            .DefaultIfNotDefined(FrescoFileUtilities.DalriRioPhotocellTransitionTime.FiveMinutes);
                                        model.AdcPhotocellOnOffEnabled = firmwareStructFromFile.FirmwareDalriRioPhotocell.ADCPhotocellOnOffEnabled
                                            .DefaultIfNotDefined(FrescoFileUtilities.DalriRioADCPhotocellOnOffEnabled.Enabled);
                                        model.CloudDetection = firmwareStructFromFile.FirmwareDalriRioPhotocell.CloudDetection
                                            .DefaultIfNotDefined(FrescoFileUtilities.DalriRioEnabledState.Disabled);
                                        model.PhotocellMode = firmwareStructFromFile.FirmwareDalriRioPhotocell.PhotocellMode
                                            .DefaultIfNotDefined(FrescoFileUtilities.DalriRioPhotocellMode.OnOff);
                                        model.DualZonePhotocellMode = firmwareStructFromFile.FirmwareDalriRioPhotocell.DualZonePhotocellMode
                                            .DefaultIfNotDefined(FrescoFileUtilities.DalriRioPhotocellDualZoneMode.Default);
                                        model.DualZoneOffPoint = firmwareStructFromFile.FirmwareDalriRioPhotocell.DualZoneOffPoint
                                            .DefaultIfNotDefined(FrescoFileUtilities.DalriRioDualZoneOffPoint.OneHundedTenPercent);
                                    }
                                    else
                                    {
                                        // GFX devices take their seven screen settings from the
                                        // same bytes; the eighth byte, Filler, is not read.
                                        model.ScreenSaverMode = firmwareStructFromFile.FirmwareDalriRioGFX.ScreenSaverMode
                                            .DefaultIfNotDefined(FrescoFileUtilities.FirmwareDalriRioScreenSaverMode.DalriRioLogo);
                                        model.ScreenBrightness = firmwareStructFromFile.FirmwareDalriRioGFX.ActiveScreenBrightness
                                            .DefaultIfNotDefined(FrescoFileUtilities.FirmwareDalriRioGfxActiveScreenBrightness.OneHundredPercent);
                                        model.ScreenSaverTimeout = firmwareStructFromFile.FirmwareDalriRioGFX.ScreenSaverTimeout
                                            .DefaultIfNotDefined(FrescoFileUtilities.FirmwareDalriRioGfxScreenTimeout.TenMinutes);
                                        model.BacklightTimeout = firmwareStructFromFile.FirmwareDalriRioGFX.ScreenBacklightTimeout
                                            .DefaultIfNotDefined(FrescoFileUtilities.FirmwareDalriRioGfxScreenTimeout.TenMinutes);
                                        model.IdleScreenBrightness = firmwareStructFromFile.FirmwareDalriRioGFX.IdleScreenBrightness
                                            .DefaultIfNotDefined(FrescoFileUtilities.FirmwareDalriRioGfxIdleScreenBrightness.OneHundredPercent);
                                        model.ScreenOffTimeout = firmwareStructFromFile.FirmwareDalriRioGFX.SetupScreenTimeout
                                            .DefaultIfNotDefined(FrescoFileUtilities.FirmwareDalriRioGfxScreenTimeout.TenMinutes);
                                        model.GfxPasswordProtection = firmwareStructFromFile.FirmwareDalriRioGFX.PasswordProtection
                                            .DefaultIfNotDefined(FrescoFileUtilities.FirmwareDalriRioGfxPasswordProtectionType.Always);
                                    }

                                    // read additional data
                                    //
                                    var structUsedSize = Marshal.SizeOf(typeof(FirmwareDalriRioDevicesStruct));
                                    // Keeps bytes this layout does not define so that WriteBinary
                                    // can write them back. For example, a 20-byte struct and a
                                    // header of 22 give 22 - 18 = 4 extra bytes, copied from
                                    // offset 20 of the 24-byte record. When there are no extra
                                    // bytes and Constants.CreatePhatFiles is set, a fixed 9-byte
                                    // array is stored instead.
                                    if (numBytesPerDevice > structUsedSize - 2)
                                    {
                                        var undefinedDataSize = numBytesPerDevice - (structUsedSize - 2);
                                        model.UndefinedData = new byte[undefinedDataSize];
                                        // The source offset is the full struct size, CRC included,
                                        // because the buffer starts with the CRC bytes.
                                        Buffer.BlockCopy(firmwareDevice, structUsedSize, model.UndefinedData, 0, undefinedDataSize);
                                    }
                                    else if (Constants.CreatePhatFiles)
                                    {
                                        // set the parameter to a value, so that the file gets created
                                        //
                                        model.UndefinedData = new byte[] {0x50, 0x68, 0x61, 0x74, 0x20, 0x46, 0x69, 0x6C, 0x65 };     // "Phat File" ASCII
                                    }

                                    var deviceNode = new HardwareTree.HardwareNode(model);

                                    // add the device to the data model
                                    //
                                    Boolean dalriRioBusFound = false;
                                    // Same bus lookup as in version 0. Without an dalriRio bus, the
                                    // device is reported but not attached.
                                    foreach (HardwareTree.HardwareNode node1 in controllerNode.Nodes)
                                    {
                                        // Only the first dalriRio bus receives devices, while
                                        // WriteBinary writes devices from every dalriRio bus, so
                                        // after a write and a read all devices end up on the first
                                        // bus.
                                        if (node1.NodeType == Constants.HardwareNodeType.Bus && node1.DataObject.Bus == Constants.BusTypes.dalriRio)
                                        {
                                            // add the new dalriRio device node to the hardware tree
                                            //
                                            systemData.HardwareNodes.AddHardwareNode(node1, deviceNode);
                                            dalriRioBusFound = true;
                                            break;
                                        }
                                    }

                                    if (!dalriRioBusFound)
                                    {
                                        // The built node is left unattached, and the method can
                                        // still return true.
                                        ErrorHandler.ErrorMessage("Controller is missing dalriRio bus node.", ErrorTypes.CorruptedData,
                                            MethodBase.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Error);
                                    }
                                }
                            }
                        }


                    }  // while not at the end of the file
                }

                // if any of the devices couldn't be determined, report it to the user
                //
                if (unknownDevices)
                {
                    // Reported once after the loop rather than for each record, so every readable
                    // record has been processed first.
                    ErrorHandler.ErrorMessage("Some devices could not be identified and have been skipped.",
                        ErrorTypes.LibraryEntryMissingError, MethodBase.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Error);
                    return false;
                }
            }
            catch (Exception any)
            {
                // Covers library load failures, header reads past the end and anything thrown
                // while building models; nodes that were already attached stay in the tree.
                ErrorHandler.ErrorMessage("Error loading binary device file (" + fileName + ").", ErrorTypes.FileError,
                    MethodBase.GetCurrentMethod().Name, any, System.Diagnostics.TraceEventType.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes the controller's dalriRio devices in the version 2 layout, with extraDataSize
        /// bytes appended to each record. Returns the number of records, 0 when there were none
        /// (the file is then deleted), or -1 when any exception is thrown.
        /// </summary>
        internal static Int32 WriteBinary(String path, HardwareTree.HardwareNode clusterControllerNode, UInt16 extraDataSize)
        {
            String fileName = Path.Combine(path, "nDevices.bin");
            Boolean unknownDevices = false;
            Int32 deviceCount = 0;
            byte[] buffer;
            GCHandle pinnedBuffer;
            // One struct is reused for every device, so any field not assigned for a device keeps
            // the value left by the device before it.
            FirmwareDalriRioDevicesStruct firmwareDeviceStruct = new FirmwareDalriRioDevicesStruct();

            try
            {
                // Creates the folder if needed; FileMode.Create then truncates any existing
                // nDevices.bin.
                Directory.CreateDirectory(path);
                using (BinaryWriter deviceFile = new BinaryWriter(File.Open(fileName, FileMode.Create)))
                {
                    // write version number
                    //
                    deviceFile.Write(ConverterVersion);

                    // Record size without the 2-byte CRC, the same value ReadBinary checks
                    // against.
                    var numBytesPerDevice = (short)(Marshal.SizeOf(typeof(FirmwareDalriRioDevicesStruct)) - 2);
                    // The sum is cast to short, so the layout size plus extraDataSize must stay
                    // within Int16 range for ReadBinary to read back the true size. For example,
                    // with a 20-byte struct and extraDataSize 4, the header is 22 and each record
                    // below is 24 bytes.
                    deviceFile.Write((short)(numBytesPerDevice + extraDataSize));

                    // Walks every dalriRio bus under the controller, not only the first one, and
                    // within each bus only the DalriRioDevice nodes.
                    foreach (HardwareTree.HardwareNode hardwareNode in clusterControllerNode.Nodes)
                    {
                        if (hardwareNode.NodeType == Constants.HardwareNodeType.Bus &&
                            hardwareNode.DataObject.Bus == Constants.BusTypes.dalriRio)
                        {
                            foreach (HardwareTree.HardwareNode deviceNode in hardwareNode.Nodes)
                            {
                                if (deviceNode.NodeType == Constants.HardwareNodeType.DalriRioDevice)
                                {
                                    // A data object of any other type throws InvalidCastException
                                    // here, and the catch below turns that into -1 for the whole
                                    // file.
                                    DalriRioDeviceModel model = (DalriRioDeviceModel)deviceNode.DataObject;

                                    firmwareDeviceStruct.Id = (Byte)model.DeviceId;
                                    // Convert.ToUInt32 throws if LibraryKey cannot be converted,
                                    // which also ends the write with -1.
                                    firmwareDeviceStruct.ModelNumber = Convert.ToUInt32(model.LibraryKey);
                                    firmwareDeviceStruct.Serial = model.SerialAddress;
                                    firmwareDeviceStruct.MicrophonicsGracePeriod = model.MicrophonicsGracePeriod;

                                    // The model's library node picks which view to fill, matching
                                    // the IsGFX branch in ReadBinary.
                                    if (!model.LibraryNode.IsGFX())
                                    {
                                        firmwareDeviceStruct.FirmwareDalriRioPhotocell.SunlightDiscountFactor = model.SunlightDiscountFactor;     // 11
                                        firmwareDeviceStruct.FirmwareDalriRioPhotocell.PhotocellTransitionOn = model.PhotocellTransitionOn;   // 12
                                        firmwareDeviceStruct.FirmwareDalriRioPhotocell.PhotocellTransitionOff = model.PhotocellTransitionOff;  // 13
                                        firmwareDeviceStruct.FirmwareDalriRioPhotocell.ADCPhotocellOnOffEnabled = model.AdcPhotocellOnOffEnabled; // 14
                                        firmwareDeviceStruct.FirmwareDalriRioPhotocell.CloudDetection = model.CloudDetection;       // 15
                                        firmwareDeviceStruct.FirmwareDalriRioPhotocell.PhotocellMode = model.PhotocellMode;     // 16
                                        firmwareDeviceStruct.FirmwareDalriRioPhotocell.DualZonePhotocellMode = model.DualZonePhotocellMode;   // 17
                                        firmwareDeviceStruct.FirmwareDalriRioPhotocell.DualZoneOffPoint = model.DualZoneOffPoint;        // 18
                                    }
                                    else
                                    {
                                        firmwareDeviceStruct.FirmwareDalriRioGFX.ScreenSaverMode = model.ScreenSaverMode;   // 11
                                        firmwareDeviceStruct.FirmwareDalriRioGFX.ActiveScreenBrightness = model.ScreenBrightness;  // 12
                                        firmwareDeviceStruct.FirmwareDalriRioGFX.ScreenSaverTimeout = model.ScreenSaverTimeout;  // 13
                                        firmwareDeviceStruct.FirmwareDalriRioGFX.ScreenBacklightTimeout = model.BacklightTimeout;  // 14
                                        firmwareDeviceStruct.FirmwareDalriRioGFX.IdleScreenBrightness = model.IdleScreenBrightness;  // 15
                                        firmwareDeviceStruct.FirmwareDalriRioGFX.SetupScreenTimeout = model.ScreenOffTimeout; // 16
                                        firmwareDeviceStruct.FirmwareDalriRioGFX.PasswordProtection = model.GfxPasswordProtection;  // 17
                                    }

                                    // The buffer is the struct size plus extraDataSize, so its
                                    // length equals the header value plus the 2 CRC bytes that
                                    // ReadBinary reads for each record.
                                    buffer = new Byte[Marshal.SizeOf(firmwareDeviceStruct.GetType()) + extraDataSize];
                                    pinnedBuffer = GCHandle.Alloc(buffer, GCHandleType.Pinned);
                                    Marshal.StructureToPtr(firmwareDeviceStruct, pinnedBuffer.AddrOfPinnedObject(), true);

                                    // copy extra data below struct
                                    //
                                    if (model.UndefinedData != null)
                                    {
                                        // Extra bytes go right after the struct and are cut to
                                        // extraDataSize; when UndefinedData is shorter or null,
                                        // the remaining bytes stay zero.
                                        Buffer.BlockCopy(model.UndefinedData, 0, buffer, Marshal.SizeOf(firmwareDeviceStruct.GetType()),
                                            Math.Min(model.UndefinedData.Length, extraDataSize));
                                    }

                                    // The CRC is taken after the extra data is in place so that it
                                    // covers the whole record, as ReadBinary's check over the full
                                    // buffer needs. The struct is then marshalled again to store
                                    // the CRC, which rewrites only the struct part of the buffer.
                                    firmwareDeviceStruct.CRC16 = FrescoFileUtilities.GetCRC16(buffer);
                                    Marshal.StructureToPtr(firmwareDeviceStruct, pinnedBuffer.AddrOfPinnedObject(), true);

                                    deviceFile.Write(buffer, 0, buffer.Length);
                                    pinnedBuffer.Free();
                                    deviceCount++;
                                }
                            }
                        }
                    }
                }

                // if we didn't write anything, then get rid of the file
                //
                if (deviceCount == 0)
                {
                    // Runs after the using block has closed the writer, so the file handle is
                    // released before the delete; the caller then gets 0 and finds no file.
                    File.Delete(fileName);
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorMessage("Error writing binary device file (" + fileName + ").", ErrorTypes.FileError,
                    MethodBase.GetCurrentMethod().Name, e, System.Diagnostics.TraceEventType.Error);
                return -1;
            }

            if (unknownDevices)
            {
                ErrorHandler.ErrorMessage("Some devices could not be identified and have been skipped.",
                    ErrorTypes.LibraryEntryMissingError, MethodBase.GetCurrentMethod().Name, null, 
                    System.Diagnostics.TraceEventType.Error);
                return -1;
            } 

            return deviceCount;
        }
    }
}
