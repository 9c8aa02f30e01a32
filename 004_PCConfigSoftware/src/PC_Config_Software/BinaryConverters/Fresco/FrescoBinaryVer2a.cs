using PC_Config_Software.HardwareTree;
using System.Runtime.InteropServices;
using PC_Config_Software.Utility;
using PC_Config_Software.Frescos;
using System;
using System.IO;
using System.Net;
using System.Reflection;
using PC_Config_Software.HardwareModels;
using PC_Config_Software.LibraryLoaders;
using System.Diagnostics;
using PC_Config_Software.App;
using PC_Config_Software.Area;

namespace PC_Config_Software.BinaryConverters.Fresco
{
    /// <summary>
    /// Module to read and write the "Settings.BIN" file. This is the primary configuration file 
    /// shared with the unit firmware. 
    /// </summary>
    public static class FrescoBinaryVer2a
    {
        /// <summary>
        /// Written as the first byte of every file this class produces; ReadBinary reads that byte
        /// back but does not check it.
        /// </summary>
        private static readonly Byte ConverterVersion = 2;

        /// <summary>
        /// 
        /// Structure defining the binary format of the 'Settings.BIN' file.
        /// 
        /// This structure definition is also used in the firmware. 
        /// 
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FirmwareSettingsStruct
        {
            /// <summary>
            /// 16 bit CRC of all elements following this element
            /// </summary>
            public UInt16 CRC16;

            /// <summary>
            /// 8 bit Network ID
            /// </summary>
            public Byte NetworkId;

            /// <summary>
            /// 8 bit Bus ID
            /// </summary>
            public Byte BusId;

            /// <summary>
            /// The Default Main level the controller is set to when main is commanded.
            /// Note that is this is set to '0', then the controller should use 100. 
            /// </summary>
            public Byte Brightness;

            /// <summary>
            /// The Default Nightlight Level for the unit. Note that this value is only valid
            /// only when DefaultDimness is greater than 1 and less than the DefaultBrightness.
            /// These conditions are checked on firmware load and if found to not comply with
            /// the constraints specified, then the settings will be discarded and the firmware
            /// will continue to use the factory defaults. 
            /// </summary>
            public Byte Dimness;

            /// <summary>
            /// The first half word is the area the controller belongs to, and the second half
            /// 16 bits specifies the room within that area.
            /// </summary>
            public UInt32 AreaAndRoomId;

            /// <summary>
            /// Amount of time (ms) that the PC needs to be disconnected to revert to activity timeouts
            /// </summary>
            public UInt32 ScreenTimeout;

            /// <summary>
            /// Amount of Time (ms) of activity before switching to the "Backlight Dim" level
            /// </summary>
            public UInt32 BacklightDim;

            /// <summary>
            /// Amount of Time (ms) of activity before switching to the "Backlight OFF" level
            /// </summary>
            public UInt32 BacklightOff;

            /// <summary>
            /// ALS Level (Note this is actually ALS+1000 between 0-4000) Used in determining the brightness
            /// </summary>
            public UInt16 ProximityThreshold;

            /// <summary>
            /// Configuration flags as captured by the Firmware Attribute structure
            /// </summary>
            public UInt16 AttributeFlags;

            /// <summary>
            /// Offset in hours applied to rollover from 12am Sunday, to align users preference for this event, or week to start earlier.
            /// </summary>
            public Int16 ScheduleRoll;

            /// <summary>
            /// Byte value indicating the speed to revert to using DMX based light level messages. 
            /// </summary>
            public FrescoFileUtilities.FirmwareDMXSpeed DMXSpeed;

            /// <summary>
            /// Whether to acquire a static IP, or a DHCP address
            /// </summary>
            public FrescoFileUtilities.FirmwareIPType IpType;

            /// <summary>
            /// Static network adress to use, ONLY if an static network address used
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] IPAddress;

            /// <summary>
            /// Network Subnet Mask to use, ONLY if an static network address used
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] IPSubNet;

            /// <summary>
            /// Network Broadcast address to use, ONLY if an static network address used
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] IPBroadcast;

            /// <summary>
            /// A meta data field for Property Managers, installers to identify this controller 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public char[] Name;

            /// <summary>
            /// Required byte to explicitly pad the structure 
            /// </summary>
            public Byte Pad1;

            /// <summary>
            /// BACnet Unique ID if enabled 
            /// </summary>
            public UInt32 BACnetID;
            
            /// <summary>
            /// BACnet Port if enabled 
            /// </summary>
            public UInt16 BACnetPort;
        }

        /// <summary>
        /// Fixed width of the Name field. It must equal SizeConst on Name so the padded array fills
        /// the marshalled slot exactly.
        /// </summary>
        private const byte MaxNameLen = 32;

        /// <summary>
        /// Reads a the controllers "Settings.bin" file read.
        /// </summary>
        /// <param name="path">starting path to find file</param>
        /// <param name="controllerNode">Receives the controller node read from the file</param>
        /// <param name="systemData">Data model of entire system</param>
        /// <param name="displayError">Use to hide standard errors if file is missing</param>
        /// <param name="addNodeToTree">Whether to add the controller to the hardware tree</param>
        /// <returns>System model node found in the file</returns>
        internal static HardwareNode ReadBinary(string path, ref HardwareNode controllerNode, SystemDataModel systemData, bool displayError, bool addNodeToTree = true)
        {
            // Filled from each record in turn. Only records with a nonzero CRC that also matches
            // are copied into the model.
            FirmwareSettingsStruct lController;
            // Counts only records that fail the CRC check, so the number in the message is the nth
            // bad record, not the record's position in the file.
            var count = 0;
            var length = (short)0;
            FrescoModel fresco = null;

            // Cleared first so that a missing file, an empty file or a file with no valid record
            // gives the caller null through the ref argument.
            controllerNode = null;

            // When displayError is false, the same messages are logged at Information level, so a
            // missing file can be an expected case rather than an error.
            var infoLevel = TraceEventType.Error;
            if (!displayError)
                infoLevel = TraceEventType.Information;

            try
            {
                if (!System.IO.File.Exists(path + "Settings.bin"))
                {
                    ErrorHandler.ErrorMessage(
                    "Can locate setting file. (" + path + "Settings.bin)",
                    ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, null, infoLevel);

                    return null;
                }


                // The reader wraps the stream, so disposing it in the using block also closes the
                // file handle.
                var file = new BinaryReader(File.Open(path + "Settings.bin", FileMode.Open, FileAccess.Read));

                using (file)
                {
                    // An empty file returns null with no message, unlike a missing file, which is
                    // reported.
                    if (file.BaseStream.Length < 1)
                    {
                        file.Close();
                        return null;
                    }

                    // Version byte written by WriteBinary. It is consumed only to reach the length
                    // field, so files from either converter are read the same way.
                    file.ReadByte(); // this is only place we can validate the Firmware version.
                    // BinaryReader reads little-endian. The value excludes the 2-byte CRC, so each
                    // record on disk is length + 2 bytes long.
                    length = file.ReadInt16(); // read the length

                    // A negative length would make length + 2 invalid for the allocations below.
                    // Zero is still allowed, and each pass then reads 2 bytes.
                    if (length < 0)
                    {
                        ErrorHandler.ErrorMessage("Invalid record length in Settings file. (" + path + "Settings.bin)",
                            ErrorTypes.CorruptedData,
                            MethodBase.GetCurrentMethod().Name, null, infoLevel);
                        file.Close();
                        return null;
                    }

                    // Size of the marshalled structure including CRC16 and the BACnet fields. It
                    // is the minimum buffer PtrToStructure may read from.
                    var size = Marshal.SizeOf(typeof(FirmwareSettingsStruct));

                    {
                        // Reads records back to back until end of stream. Every valid record
                        // replaces controllerNode, so the last valid record is the one returned.
                        while (file.BaseStream.Position != file.BaseStream.Length)
                        {
                            var dataBytes = new Byte[length + 2];
                            // ReadBytes returns fewer bytes at end of stream, so a truncated final
                            // record yields a short array rather than an exception.
                            dataBytes = file.ReadBytes(length + 2);

                            // Padded to at least the structure size, so a short or older record
                            // leaves the missing trailing fields as zero instead of reading past
                            // the buffer. For example, with length + 2 equal to size - 6, BACnetID
                            // and BACnetPort come back as 0.
                            var recordBytes = new Byte[Math.Max(length + 2, size)];
                            Buffer.BlockCopy(dataBytes, 0, recordBytes, 0, dataBytes.Length);

                            // Pinned so the address stays fixed while PtrToStructure copies from
                            // it. The handle is freed straight after the copy.
                            var handle = GCHandle.Alloc(recordBytes, GCHandleType.Pinned);
                            lController = (FirmwareSettingsStruct)(Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(FirmwareSettingsStruct)));
                            handle.Free();

                            // A record whose CRC16 is zero is skipped without any message and does
                            // not add to count.
                            if (lController.CRC16 != 0)
                            {
                                // The checksum is taken over the bytes actually read, not over the
                                // zero-padded buffer.
                                var checkCRC = FrescoFileUtilities.GetCRC16(dataBytes);
                                if (lController.CRC16 != checkCRC)
                                {
                                    ErrorHandler.ErrorMessage("Error in CRC calculation in Settings file for record #" + (++count),
                                        ErrorTypes.CorruptedData,
                                        MethodBase.GetCurrentMethod().Name, null, infoLevel);
                                }
                                else
                                {
                                    //Read the controller setting from library
                                    var controllerItem = ControllerLibrary.GetNode("1");

                                    //Load all values into the controller
                                    if (controllerItem != null)
                                    {

                                        // Only the constructor that takes systemData is used when
                                        // the node will join the system tree.
                                        if (addNodeToTree)
                                            fresco = new FrescoModel(controllerItem, systemData);
                                        else
                                            fresco = new FrescoModel(controllerItem);

                                        fresco.NetworkId = lController.NetworkId;
                                        fresco.ControllerId = lController.BusId;

                                        // The file has no device ID field, so every controller
                                        // read from it gets device 0.
                                        fresco.DeviceId = 0;//This always must be set to Zero

                                        fresco.BrightnessLevel = lController.Brightness;
                                        fresco.DimnessLevel = lController.Dimness;
                                        fresco.AreaNumber = FrescoFileUtilities.DecodeControllerArea(lController.AreaAndRoomId);
                                        fresco.RoomNumber = FrescoFileUtilities.DecodeControllerRoom(lController.AreaAndRoomId);
                                        fresco.ActivityTimeout = lController.ScreenTimeout;
                                        fresco.ScreenTimeoutToDim = lController.BacklightDim;
                                        fresco.ScreenTimeoutToOff = lController.BacklightOff;
                                        fresco.ProximityThreshold = lController.ProximityThreshold;
                                        // The raw 16-bit flag word is expanded by the model,
                                        // including any bits that WriteBinary clears on output.
                                        fresco.ParseBinaryAttributeFlags(lController.AttributeFlags);
                                        fresco.DMXSpeed = lController.DMXSpeed;
                                        // The 32-char Name field is NUL-padded on write, and
                                        // CleanString turns it back into the model's name.
                                        fresco.Name = FrescoFileUtilities.CleanString(lController.Name);
                                        fresco.RolloverOffset = lController.ScheduleRoll;
                                        fresco.IPType = lController.IpType;
                                        // Each address array holds exactly 4 bytes from the
                                        // fixed-size field, so IPAddress always builds an IPv4
                                        // address here.
                                        fresco.IP = new IPAddress(lController.IPAddress);
                                        fresco.IPSubnet = new IPAddress(lController.IPSubNet);
                                        fresco.IPBroadcast = new IPAddress(lController.IPBroadcast);

                                        fresco.FormattedBACnetID = lController.BACnetID;
                                        fresco.FormattedBACnetPort = lController.BACnetPort;

                                        // Bytes beyond the structure are kept as UndefinedData so
                                        // a later WriteBinary can write them back unchanged. For
                                        // example, with length = size + 8, diff is 10 and bytes
                                        // size to size + 9 of the record are kept.
                                        if (length > size - 2)
                                        {
                                            var diff = length - (size - 2);
                                            fresco.UndefinedData = new byte[diff];
                                            Buffer.BlockCopy(recordBytes, size, fresco.UndefinedData, 0, diff);
                                        }
                                        else if (Constants.CreatePhatFiles)
                                        {
                                            // With no trailing bytes and CreatePhatFiles set, this
                                            // fixed 9-byte block becomes the extra data.
                                            fresco.UndefinedData = new byte[] {0x50, 0x68, 0x61, 0x74, 32, 0x46, 0x69, 0x6c, 0x65};
                                        }

                                        controllerNode = new HardwareNode(fresco);

                                        if (addNodeToTree)
                                        {
                                            // Create a network master for this node, if it does not already exists
                                            var masterNode = systemData.HardwareNodes.GetMasterNode(lController.NetworkId);

                                            // Outside merge mode, a missing network master is
                                            // created along with the node. In merge mode, the node
                                            // is added under whatever GetMasterNode returned and
                                            // no parent is created.
                                            if (!systemData.IsMergeData)
                                            {
                                                if (masterNode == null)
                                                    systemData.HardwareNodes.AddNodeAndCreateParentIfNeeded(controllerNode, systemData);
                                                else
                                                    systemData.HardwareNodes.AddHardwareNode(masterNode, controllerNode);
                                            }
                                            else
                                                systemData.HardwareNodes.AddHardwareNode(masterNode, controllerNode);

                                            // Makes sure the decoded area exists in the area list
                                            // before the model is used further.
                                            CreateDefaultAreaAndZone(fresco.AreaNumber, fresco.RoomNumber, systemData);
                                        }
                                    }
                                    else
                                    {
                                        ErrorHandler.ErrorMessage("Can not find item #1 in the Controller Library.",
                                                ErrorTypes.LibraryEntryMissingError,
                                                MethodBase.GetCurrentMethod().Name, null, infoLevel);
                                    }
                                }
                            }
                        }
                    }

                    // The file is closed before leaving the using block, and the using block then
                    // disposes it again.
                    file.Close();
                    file.Dispose();
                }
            }
            catch (IOException ex)
            {
                ErrorHandler.ErrorMessage("Error loading setting file. (" + path + "Settings.bin)",
                        ErrorTypes.FileError,
                        MethodBase.GetCurrentMethod().Name, ex, infoLevel);
                return null;
            }

            return controllerNode;
        }

        /// <summary>
        /// Writes the "Settings.BIN" file to the desired path.
        /// </summary>
        /// <param name="path">Full path where Settings file will be written</param>
        /// <param name="clusterControllerNode">Controller node to write</param>
        /// <param name="extraDataSize">Number of extra bytes appended after the structure</param>
        /// <returns>1 if successful, -1 otherwise</returns>
        internal static int WriteBinary(string path, HardwareNode clusterControllerNode, UInt16 extraDataSize)
        {
            // Both checks return -1 before the file is opened, so a rejected node leaves any
            // existing Settings.bin untouched.
            if (clusterControllerNode == null)
            {
                ErrorHandler.ErrorMessage("Error writing the setting file, Controller Node is null.",
                    ErrorTypes.InvalidData,
                    MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);

                return (-1);
            }

            if (!Constants.IsController(clusterControllerNode.NodeType))
            {
                ErrorHandler.ErrorMessage("Error writing the setting file, Passed Node is not a controller.",
                    ErrorTypes.InvalidData,
                    MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);

                return (-1);
            }

            Byte[] data;
            GCHandle handle;

            // Create the "global" controller struct
            var fLibrary = new FirmwareSettingsStruct();

            try
            {
                //Write data to the file
                var file = new BinaryWriter(File.Open(path + "Settings.bin", FileMode.Create));

                using (file)
                {
                    // The cast assumes every controller node passing IsController carries a
                    // FrescoModel. If it does not, the exception is reported as a file error and
                    // -1 is returned.
                    var nodeDataRecord = (FrescoModel)clusterControllerNode.DataObject;

                    file.Write(ConverterVersion); //Version #2 Converter


                    //Set the length to the size of the structure
                    var length = (Int16)(Marshal.SizeOf(typeof(FirmwareSettingsStruct)) - sizeof(UInt16));
                    // Length written to the header = structure size minus the CRC word plus
                    // extraDataSize. For example, with extraDataSize 10 the reader then takes size
                    // + 10 bytes as one record.
                    file.Write((Int16)(length + extraDataSize));

                    fLibrary.NetworkId = nodeDataRecord.NetworkId;
                    fLibrary.BusId = nodeDataRecord.ControllerId;

                    // Narrowed to a byte. Only the low 8 bits of the model's level reach the file.
                    fLibrary.Brightness = (Byte)nodeDataRecord.BrightnessLevel;
                    fLibrary.Dimness = (Byte)nodeDataRecord.DimnessLevel;

                    fLibrary.AreaAndRoomId = FrescoFileUtilities.EncodeAreaAndRoom(nodeDataRecord.AreaNumber, nodeDataRecord.RoomNumber);

                    fLibrary.ScreenTimeout = nodeDataRecord.ActivityTimeout;
                    fLibrary.BacklightDim = nodeDataRecord.ScreenTimeoutToDim;
                    fLibrary.BacklightOff = nodeDataRecord.ScreenTimeoutToOff;

                    fLibrary.ProximityThreshold = (ushort)nodeDataRecord.ProximityThreshold;

                    // Both flags below are cleared on every write. Ver2a keeps BACnetEnable as the
                    // model holds it.
                    var flags = (ControllerModel.BinaryAttributeFlags)nodeDataRecord.GetBinaryAttributeFlags();
                    // clear bits no longer in use in Firmware 

                    flags &= ~ControllerModel.BinaryAttributeFlags.AudioEnable;


                    flags &= ~ControllerModel.BinaryAttributeFlags.AutoupdateEnabled;

                    fLibrary.AttributeFlags = (ushort)flags;

                    fLibrary.DMXSpeed = nodeDataRecord.DMXSpeed;

                    // NUL padding fills the 32-char field. The reader strips it again with
                    // CleanString.
                    fLibrary.Name = nodeDataRecord.Name.PadRight(MaxNameLen, '\0').ToCharArray();

                    fLibrary.ScheduleRoll = nodeDataRecord.RolloverOffset;

                    fLibrary.IpType = nodeDataRecord.IPType;

                    // GetAddressBytes gives 4 bytes for IPv4, which matches the 4-byte SizeConst
                    // of each address field.
                    fLibrary.IPAddress = nodeDataRecord.IP.GetAddressBytes();

                    fLibrary.IPSubNet = nodeDataRecord.IPSubnet.GetAddressBytes();

                    fLibrary.IPBroadcast = nodeDataRecord.IPBroadcast.GetAddressBytes();

                    // Only the controller with bus ID 1 carries BACnet settings. Every other
                    // controller writes zero for both fields.
                    if (nodeDataRecord.ControllerId == 1)
                    {
                        fLibrary.BACnetID = nodeDataRecord.NativeBACnetID;
                        fLibrary.BACnetPort = nodeDataRecord.NativeBACnetPort;
                    }
                    else
                    {
                        fLibrary.BACnetID = 0;
                        fLibrary.BACnetPort = 0;
                    }

                    //size all to be written
                    data = new Byte[Marshal.SizeOf((fLibrary).GetType()) + extraDataSize];

                    // The handle is pinned so StructureToPtr can write into the managed array in
                    // place.
                    handle = GCHandle.Alloc(data, GCHandleType.Pinned);

                    // First pass with CRC16 still zero, so the checksum below is computed over a
                    // buffer whose CRC word is zero.
                    Marshal.StructureToPtr(fLibrary, handle.AddrOfPinnedObject(), true);

                    // At most extraDataSize bytes are copied. If UndefinedData is shorter or null,
                    // the rest of the extra area stays zero.
                    if (nodeDataRecord.UndefinedData != null)
                        Buffer.BlockCopy(nodeDataRecord.UndefinedData, 0, 
                            data, Marshal.SizeOf((fLibrary).GetType()),
                            System.Math.Min(nodeDataRecord.UndefinedData.Length, extraDataSize));

                    //now compute and store the checksums
                    fLibrary.CRC16 = FrescoFileUtilities.GetCRC16(data);

                    //Now that the checksum has been updated, copy our structure into the buffer
                    Marshal.StructureToPtr(fLibrary, handle.AddrOfPinnedObject(), true);

                    //Write our structure
                    file.Write(data, 0, data.Length);

                    handle.Free();

                    file.Close();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorMessage("Error writing the setting file (" + path + "Settings.bin).",
                     ErrorTypes.FileError,
                     MethodBase.GetCurrentMethod().Name, ex, TraceEventType.Error);
                return (-1);
            }

            return 1;
        }


        /// <summary>
        /// Adds an area named "Area " plus the ID, for example "Area 3", only when no area with
        /// that ID exists yet. Existing areas are left unchanged.
        /// </summary>
        private static void CreateDefaultAreaAndZone(Byte areaId, uint roomId, SystemDataModel systemData)
        {
            var area = systemData.Areas.GetArea(areaId);
            if (area == null)
            {
                area = new AreaModel();
                area.Id = areaId;
                area.Name = "Area " + areaId;

                systemData.Areas.Add(area, false);
            }

        }
    }

}
