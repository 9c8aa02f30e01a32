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
    public static class FrescoBinaryVer2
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
        }

        /// <summary>
        /// Fixed width of the Name field. It must match the SizeConst of 32 on Name.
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
            FirmwareSettingsStruct lController;
            var count = 0;
            var length = (short)0;
            FrescoModel fresco = null;

            // Reset at the start so any early return leaves the caller holding null.
            controllerNode = null;

            // When displayError is false, the same messages drop to Information level.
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


                var file = new BinaryReader(File.Open(path + "Settings.bin", FileMode.Open, FileAccess.Read));

                using (file)
                {
                    // An empty file returns null without a message.
                    if (file.BaseStream.Length < 1)
                    {
                        file.Close();
                        return null;
                    }

                    // This version byte is read and discarded. The next field is the little-endian
                    // Int16 record length, which excludes the 2-byte CRC.
                    file.ReadByte(); // this is only place we can validate the Firmware version.
                    length = file.ReadInt16(); // read the length

                    // A negative length is rejected before it is used to size the buffers.
                    if (length < 0)
                    {
                        ErrorHandler.ErrorMessage("Invalid record length in Settings file. (" + path + "Settings.bin)",
                            ErrorTypes.CorruptedData,
                            MethodBase.GetCurrentMethod().Name, null, infoLevel);
                        file.Close();
                        return null;
                    }

                    // This structure has no BACnet fields, so its size is smaller than the one in
                    // FrescoBinaryVer2a.
                    var size = Marshal.SizeOf(typeof(FirmwareSettingsStruct));

                    {
                        // Reads consecutive records to end of stream. A later valid record
                        // overwrites controllerNode from an earlier one.
                        while (file.BaseStream.Position != file.BaseStream.Length)
                        {
                            var dataBytes = new Byte[length + 2];
                            // A truncated last record comes back short, because ReadBytes stops at
                            // end of stream.
                            dataBytes = file.ReadBytes(length + 2);

                            // Zero-padding up to the structure size keeps PtrToStructure within
                            // the buffer for short records.
                            var recordBytes = new Byte[Math.Max(length + 2, size)];
                            Buffer.BlockCopy(dataBytes, 0, recordBytes, 0, dataBytes.Length);

                            var handle = GCHandle.Alloc(recordBytes, GCHandleType.Pinned);
                            lController = (FirmwareSettingsStruct)(Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(FirmwareSettingsStruct)));
                            handle.Free();

                            // Records with CRC16 equal to zero are skipped silently.
                            if (lController.CRC16 != 0)
                            {
                                // The CRC is computed over the unpadded bytes read from disk.
                                var checkCRC = FrescoFileUtilities.GetCRC16(dataBytes);
                                if (lController.CRC16 != checkCRC)
                                {
                                    // count increases only on CRC failures, so it numbers the bad
                                    // records.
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

                                        if (addNodeToTree)
                                            fresco = new FrescoModel(controllerItem, systemData);
                                        else
                                            fresco = new FrescoModel(controllerItem);

                                        fresco.NetworkId = lController.NetworkId;
                                        fresco.ControllerId = lController.BusId;

                                        // The file has no device ID field, so the device ID is
                                        // always forced to 0.
                                        fresco.DeviceId = 0;//This always must be set to Zero

                                        fresco.BrightnessLevel = lController.Brightness;
                                        fresco.DimnessLevel = lController.Dimness;
                                        fresco.AreaNumber = FrescoFileUtilities.DecodeControllerArea(lController.AreaAndRoomId);
                                        fresco.RoomNumber = FrescoFileUtilities.DecodeControllerRoom(lController.AreaAndRoomId);
                                        fresco.ActivityTimeout = lController.ScreenTimeout;
                                        fresco.ScreenTimeoutToDim = lController.BacklightDim;
                                        fresco.ScreenTimeoutToOff = lController.BacklightOff;
                                        fresco.ProximityThreshold = lController.ProximityThreshold;
                                        fresco.ParseBinaryAttributeFlags(lController.AttributeFlags);
                                        fresco.DMXSpeed = lController.DMXSpeed;
                                        fresco.Name = FrescoFileUtilities.CleanString(lController.Name);
                                        fresco.RolloverOffset = lController.ScheduleRoll;
                                        fresco.IPType = lController.IpType;
                                        // Each field holds exactly 4 bytes, so each of these
                                        // becomes an IPv4 address.
                                        fresco.IP = new IPAddress(lController.IPAddress);
                                        fresco.IPSubnet = new IPAddress(lController.IPSubNet);
                                        fresco.IPBroadcast = new IPAddress(lController.IPBroadcast);

                                        // Trailing bytes past the structure are saved in
                                        // UndefinedData so WriteBinary can write them back. A file
                                        // written by Ver2a has BACnetID and BACnetPort at this
                                        // point, so they are kept here as raw bytes.
                                        if (length > size - 2)
                                        {
                                            var diff = length - (size - 2);
                                            fresco.UndefinedData = new byte[diff];
                                            Buffer.BlockCopy(recordBytes, size, fresco.UndefinedData, 0, diff);
                                        }
                                        else if (Constants.CreatePhatFiles)
                                        {
                                            // When there is no trailing data and CreatePhatFiles
                                            // is set, this fixed 9-byte block is used as the extra
                                            // data.
                                            fresco.UndefinedData = new byte[] {0x50, 0x68, 0x61, 0x74, 32, 0x46, 0x69, 0x6c, 0x65};
                                        }

                                        controllerNode = new HardwareNode(fresco);

                                        if (addNodeToTree)
                                        {
                                            // Create a network master for this node, if it does not already exists
                                            var masterNode = systemData.HardwareNodes.GetMasterNode(lController.NetworkId);

                                            // In merge mode, the node goes under the existing
                                            // master lookup result with no parent creation.
                                            if (!systemData.IsMergeData)
                                            {
                                                if (masterNode == null)
                                                    systemData.HardwareNodes.AddNodeAndCreateParentIfNeeded(controllerNode, systemData);
                                                else
                                                    systemData.HardwareNodes.AddHardwareNode(masterNode, controllerNode);
                                            }
                                            else
                                                systemData.HardwareNodes.AddHardwareNode(masterNode, controllerNode);

                                            // Creates the area for the decoded area number if it
                                            // is missing.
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
                    var nodeDataRecord = (FrescoModel)clusterControllerNode.DataObject;

                    file.Write(ConverterVersion); //Version #2 Converter


                    //Set the length to the size of the structure
                    var length = (Int16)(Marshal.SizeOf(typeof(FirmwareSettingsStruct)) - sizeof(UInt16));
                    // Header length = struct size minus the 2 CRC bytes plus extraDataSize, which
                    // matches the length + 2 bytes the reader consumes per record.
                    file.Write((Int16)(length + extraDataSize));

                    fLibrary.NetworkId = nodeDataRecord.NetworkId;
                    fLibrary.BusId = nodeDataRecord.ControllerId;

                    fLibrary.Brightness = (Byte)nodeDataRecord.BrightnessLevel;
                    fLibrary.Dimness = (Byte)nodeDataRecord.DimnessLevel;

                    fLibrary.AreaAndRoomId = FrescoFileUtilities.EncodeAreaAndRoom(nodeDataRecord.AreaNumber, nodeDataRecord.RoomNumber);

                    fLibrary.ScreenTimeout = nodeDataRecord.ActivityTimeout;
                    fLibrary.BacklightDim = nodeDataRecord.ScreenTimeoutToDim;
                    fLibrary.BacklightOff = nodeDataRecord.ScreenTimeoutToOff;

                    fLibrary.ProximityThreshold = (ushort)nodeDataRecord.ProximityThreshold;

                    // AudioEnable, BACnetEnable and AutoupdateEnabled are always written as
                    // cleared, whatever the model holds.
                    var flags = (ControllerModel.BinaryAttributeFlags)nodeDataRecord.GetBinaryAttributeFlags();
                    // clear bits no longer in use in Firmware 

                    flags &= ~ControllerModel.BinaryAttributeFlags.AudioEnable;

                    flags &= ~ControllerModel.BinaryAttributeFlags.BACnetEnable;

                    flags &= ~ControllerModel.BinaryAttributeFlags.AutoupdateEnabled;

                    fLibrary.AttributeFlags = (ushort)flags;

                    fLibrary.DMXSpeed = nodeDataRecord.DMXSpeed;

                    // NUL padding fills out the 32-char field.
                    fLibrary.Name = nodeDataRecord.Name.PadRight(MaxNameLen, '\0').ToCharArray();

                    fLibrary.ScheduleRoll = nodeDataRecord.RolloverOffset;

                    fLibrary.IpType = nodeDataRecord.IPType;

                    fLibrary.IPAddress = nodeDataRecord.IP.GetAddressBytes();

                    fLibrary.IPSubNet = nodeDataRecord.IPSubnet.GetAddressBytes();

                    fLibrary.IPBroadcast = nodeDataRecord.IPBroadcast.GetAddressBytes();

                    //size all to be written
                    data = new Byte[Marshal.SizeOf((fLibrary).GetType()) + extraDataSize];

                    handle = GCHandle.Alloc(data, GCHandleType.Pinned);

                    // Marshalled once with CRC16 zero, so the checksum is taken over a zero CRC
                    // word. It is then marshalled again carrying the result.
                    Marshal.StructureToPtr(fLibrary, handle.AddrOfPinnedObject(), true);

                    // UndefinedData is copied up to extraDataSize bytes. Any unfilled tail, or the
                    // whole tail when UndefinedData is null, is written as zeros.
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
        /// Adds an area named "Area " plus the ID only if that area ID is not already present.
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
