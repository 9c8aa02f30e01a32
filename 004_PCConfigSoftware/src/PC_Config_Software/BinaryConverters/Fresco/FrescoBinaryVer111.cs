/*
 * Reads and writes a controller's Settings.bin, a file of fixed-length binary records, each laid
 * out as FirmwareSettingsStruct followed by optional trailing bytes. ReadBinary skips a version
 * byte and reads a record size. It then marshals each record from a pinned byte buffer, checks its
 * CRC16 and copies the fields into a new FrescoModel. It can also attach that model to the
 * hardware tree under its network's master node and make sure its area exists. WriteBinary does
 * the reverse for one controller node: it writes the same header and a single record whose CRC is
 * computed after the trailing bytes are in place. Both methods share the struct layout and one
 * size rule: the header value is the record length minus two.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;

using PC_Config_Software.App;
using PC_Config_Software.Area;
using PC_Config_Software.BinaryConverters.Fresco;
using PC_Config_Software.Frescos;
using PC_Config_Software.HardwareModels;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.LibraryLoaders;
using PC_Config_Software.Utility;

namespace PC_Config_Software.BinaryConverters.Fresco
{
    /// <summary>
    /// The class holds no state; both entry points work only through the struct layout and the two
    /// constants below.
    /// </summary>
    public static class FrescoBinaryVer111
    {
        /// <summary>
        /// Pack = 1 removes alignment padding, so field offsets and Marshal.SizeOf are the plain
        /// sum of field sizes in declaration order; reader and writer both treat the struct as the
        /// leading bytes of each record.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FirmwareSettingsStruct
        {
            /// <summary>
            /// A zero value marks a record that ReadBinary skips without error; the writer fills
            /// this field last, after computing the CRC over the record while the field is still
            /// zero.
            /// </summary>
            public UInt16 CRC16;

            public byte NetworkId;
            public byte BusId;

            public byte Brightness;
            public byte Dimness;

            /// <summary>
            /// Holds area and room numbers packed together; they are split by DecodeControllerArea
            /// and DecodeControllerRoom on read and combined by EncodeAreaAndRoom on write.
            /// </summary>
            public UInt32 AreaAndRoomId;

            public uint ScreenTimeout;

            public uint BacklightDim;
            public uint BacklightOff;

            public UInt16 ProximityThreshold;
            public UInt16 AttributeFlags;
            public short ScheduleRoll;
            public FrescoFileUtilities.FirmwareDMXSpeed DMXSpeed;

            public FrescoFileUtilities.FirmwareIPType IpType;

            /// <summary>
            /// Each ByValArray is marshalled inline as a fixed count of elements, here four address
            /// bytes, which match what IPAddress.GetAddressBytes returns for IPv4.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] 
            public byte[] IPAddress;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] 
            public byte[] IPSubNet;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] 
            public byte[] IPBroadcast;

            /// <summary>
            /// Fixed 32-element name field; the writer pads and cuts the name to MaxNameLen so it
            /// fills this length exactly, and the reader passes it through CleanString.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public char[] Name;

            /// <summary>
            /// Explicit filler byte that keeps the later fields at their offsets; this class never
            /// reads or sets it.
            /// </summary>
            public byte Pad1;

            public uint BACnetID;
            public UInt16 BACnetPort;

            public UInt16 FrescoPort;

            /// <summary>
            /// Written for every controller, unlike BACnetID and BACnetPort, which only controller
            /// 1 carries.
            /// </summary>
            public uint BACnetRevision;
        }

        /// <summary>
        /// Must equal the SizeConst of Name, because WriteBinary pads and truncates the name to
        /// this many chars before marshalling.
        /// </summary>
        private const byte MaxNameLen = 32;
        /// <summary>
        /// Written as the first byte of Settings.bin; ReadBinary reads past this byte without
        /// checking its value.
        /// </summary>
        private static readonly byte ConverterVersion = 2;

        /// <summary>
        /// Loads every record in path + "Settings.bin" and returns the node built from the last
        /// valid record, also placed in controllerNode. Path is used as a plain prefix, so it must
        /// already end with its separator. Returns null when the file is missing, empty, declares a
        /// record size smaller than the struct, raises an IOException, or holds no record that
        /// passes its checks.
        /// </summary>
        internal static HardwareNode ReadBinary(string path, ref HardwareNode controllerNode, SystemDataModel systemData, bool displayError, bool addNodeToTree = true)
        {
            FirmwareSettingsStruct temp;

            int numRecords = 0;
            short extraDataSize = 0;

            FrescoModel newController = null;
            // Cleared first so the caller sees null on every early return and when no record is
            // usable.
            controllerNode = null;
            
            // When displayError is false, the same messages are logged at Information level
            // instead of Error.
            TraceEventType errorLevel = TraceEventType.Error;
            if (!displayError)
                errorLevel = TraceEventType.Information;

            try
            {
                if (!File.Exists(path + "Settings.bin"))
                {
                    ErrorHandler.ErrorMessage("Can locate setting file. (" + path + "Settings.bin)", ErrorTypes.FileError, System.Reflection.MethodBase.GetCurrentMethod().Name, null, errorLevel);
                    return null;
                }

                using (BinaryReader settingsInputFile = new BinaryReader(File.Open(path + "Settings.bin", FileMode.Open, FileAccess.Read)))
                {
                    if (settingsInputFile.BaseStream.Length < 1)
                    {
                        settingsInputFile.Close();
                        return null;
                    }

                    // Skips the converter version byte.
                    settingsInputFile.ReadByte();
                    // The header value leaves out two bytes, so each record is extraDataSize + 2
                    // long; for a struct of S bytes, a writer with 10 extra bytes stores S - 2 +
                    // 10, giving records of S + 10 bytes.
                    extraDataSize = settingsInputFile.ReadInt16();
                    int fileSize = Marshal.SizeOf(typeof(FirmwareSettingsStruct));

                    // Rejects records too short to hold the whole struct, since PtrToStructure
                    // reads the full struct size from the buffer.
                    if ((extraDataSize + 2) < fileSize)
                    {
                        ErrorHandler.ErrorMessage("Invalid record size in Settings file. (" + path + "Settings.bin)", ErrorTypes.CorruptedData, System.Reflection.MethodBase.GetCurrentMethod().Name, null, errorLevel);
                        return null;
                    }

                    // Reads records back to back until the stream ends; a trailing partial record
                    // stops the loop with an error but keeps the node built from earlier records.
                    while (settingsInputFile.BaseStream.Position != settingsInputFile.BaseStream.Length)
                    {
                        byte[] buffer = new byte[(extraDataSize) + 2];

                        buffer = settingsInputFile.ReadBytes((extraDataSize) + 2);

                        if (buffer.Length < (extraDataSize) + 2)
                        {
                            ErrorHandler.ErrorMessage("Incomplete record in Settings file for record #" + (numRecords + 1), ErrorTypes.CorruptedData, System.Reflection.MethodBase.GetCurrentMethod().Name, null, errorLevel);
                            break;
                        }

                        // Pinning stops the array from moving while its address is used for
                        // marshalling; the handle is freed right after the copy.
                        GCHandle PinnedStructure = GCHandle.Alloc(buffer, GCHandleType.Pinned);
                        temp = (FirmwareSettingsStruct)(Marshal.PtrToStructure(PinnedStructure.AddrOfPinnedObject(), typeof(FirmwareSettingsStruct)));
                        PinnedStructure.Free();

                        // Records whose CRC field is zero are treated as empty and skipped
                        // silently.
                        if (temp.CRC16 != 0)
                        {
                            // The stored CRC is compared with GetCRC16 over the record bytes; a
                            // mismatch logs an error and drops only this record, and later records
                            // are still read.
                            if (temp.CRC16 != FrescoFileUtilities.GetCRC16(buffer))
                                ErrorHandler.ErrorMessage("Error in CRC calculation in Settings file for record #" + ++numRecords, ErrorTypes.CorruptedData, System.Reflection.MethodBase.GetCurrentMethod().Name, null, errorLevel);
                            else
                            {
                                // Every record uses Controller Library entry "1" as its template;
                                // if that entry is absent, the record is logged and skipped.
                                ControllerLibraryNode libraryItem = ControllerLibrary.GetNode("1");

                                if (libraryItem != null)
                                {
                                    // The constructor that takes systemData is used only when the
                                    // node is meant for the tree; the other form builds a model
                                    // without it.
                                    if (addNodeToTree)
                                        newController = new FrescoModel(libraryItem, systemData);
                                    else
                                        newController = new FrescoModel(libraryItem);
                                        
                                    newController.NetworkId = temp.NetworkId;
                                    newController.ControllerId = temp.BusId;
                                    // DeviceId is not stored in the file and is reset to zero on
                                    // every read.
                                    newController.DeviceId = 0;
                                    newController.BrightnessLevel = temp.Brightness;
                                    newController.DimnessLevel = temp.Dimness;
                                    newController.AreaNumber = FrescoFileUtilities.DecodeControllerArea(temp.AreaAndRoomId);
                                    newController.RoomNumber = FrescoFileUtilities.DecodeControllerRoom(temp.AreaAndRoomId);
                                    newController.ActivityTimeout = temp.ScreenTimeout;
                                    newController.ScreenTimeoutToDim = temp.BacklightDim;
                                    newController.ScreenTimeoutToOff = temp.BacklightOff;
                                    newController.ProximityThreshold = temp.ProximityThreshold;
                                    newController.ParseBinaryAttributeFlags(temp.AttributeFlags);
                                    newController.DMXSpeed = temp.DMXSpeed;
                                    newController.Name = FrescoFileUtilities.CleanString(temp.Name);
                                    newController.RolloverOffset = temp.ScheduleRoll;
                                    newController.IPType = temp.IpType;
                                    // Building IPAddress from a four-byte array yields an IPv4
                                    // address.
                                    newController.IP = new IPAddress(temp.IPAddress);
                                    newController.IPSubnet = new IPAddress(temp.IPSubNet);
                                    newController.IPBroadcast = new IPAddress(temp.IPBroadcast);
                                    newController.FormattedBACnetID = temp.BACnetID;
                                    newController.FormattedBACnetPort = temp.BACnetPort;
                                    newController.FrescoPort = temp.FrescoPort;
                                    newController.BACnetRevision = temp.BACnetRevision;

                                    // This is the start of the undefined data
                                    if ((extraDataSize) > (fileSize - 2))
                                    {
                                        int tempSize = (int)(extraDataSize) - (fileSize - 2);

                                        newController.UndefinedData = new byte[tempSize];
                                        Buffer.BlockCopy(buffer, fileSize, newController.UndefinedData, 0, tempSize);
                                    }
                                    else if (Constants.CreatePhatFiles)
                                        newController.UndefinedData = new byte[] { 0x50, 0x68, 0x61, 0x74, 0x20, 0x46, 0x69, 0x6c, 0x65 };

                                    // Once we are sure we can move forward then create the node in the Hardware Tree
                                    controllerNode = new HardwareNode(newController);

                                    // With addNodeToTree false, the node is built and returned,
                                    // but neither the tree nor the area list is touched.
                                    if (addNodeToTree)
                                    {
                                        // Get the master node (it might not be created yet) or create a new one
                                        HardwareNode masterNode = systemData.HardwareNodes.GetMasterNode(temp.NetworkId);

                                        // Outside a merge, a network with no master yet is handled
                                        // by AddNodeAndCreateParentIfNeeded; during a merge the
                                        // node is attached to whatever GetMasterNode returned.
                                        if (!systemData.IsMergeData)
                                        {
                                            if (masterNode == null)
                                            {
                                                systemData.HardwareNodes.AddNodeAndCreateParentIfNeeded(controllerNode, systemData);
                                            }
                                            else
                                                systemData.HardwareNodes.AddHardwareNode(masterNode, controllerNode);
                                        }
                                        else
                                        {
                                            systemData.HardwareNodes.AddHardwareNode(masterNode, controllerNode);
                                        }

                                        // This looks to see if the Area exists, if it does not then create a new default area.
                                        CreateDefaultAreaAndZone(newController.AreaNumber, newController.RoomNumber, systemData);
                                    }
                                }
                                else
                                    ErrorHandler.ErrorMessage("Can not find item #1 in the Controller Library.", ErrorTypes.LibraryEntryMissingError, System.Reflection.MethodBase.GetCurrentMethod().Name, null, errorLevel);
                            }
                        }
                    }

                    settingsInputFile.Close();
                    settingsInputFile.Dispose();
                }
            }
            catch (IOException ex)
            {
                ErrorHandler.ErrorMessage("Error loading setting file. (" + path + "Settings.bin)", ErrorTypes.FileError, System.Reflection.MethodBase.GetCurrentMethod().Name, ex, errorLevel);
                return null;
            }

            return controllerNode;
        }

        /// <summary>
        /// Writes a single record for one controller node to path + "Settings.bin", replacing any
        /// existing file, and reserves extraDataSize trailing bytes after the struct. Returns 1 on
        /// success and -1 when the node is null, is not a controller, or any exception occurs while
        /// writing, including a DataObject that is not a FrescoModel.
        /// </summary>
        internal static int WriteBinary(string path, HardwareNode clusterControllerNode, ushort extraDataSize)
        {
            // Do a quick check to make sure there isn't a problem
            if (clusterControllerNode == null)
            {
                ErrorHandler.ErrorMessage("Error writing the setting file, Controller Node is null.", ErrorTypes.InvalidData, System.Reflection.MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
                return -1;
            }
            else if (Constants.IsController(clusterControllerNode.NodeType) == false)
            {
                ErrorHandler.ErrorMessage("Error writing the setting file, Passed Node is not a controller.", ErrorTypes.InvalidData, System.Reflection.MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
                return -1;
            }

            byte[] crcBuffer;
            GCHandle PinnedStructure;
            FirmwareSettingsStruct st = new FirmwareSettingsStruct();

            try
            {
                using (BinaryWriter binWriter = new BinaryWriter(File.Open(path + "Settings.bin", FileMode.Create)))
                {
                    FrescoModel controller = (FrescoModel)clusterControllerNode.DataObject;

                    // The header is one version byte, then the record length minus two, which
                    // matches ReadBinary's ReadByte, ReadInt16 and its extraDataSize + 2 record
                    // length.
                    binWriter.Write(ConverterVersion);

                    short structSize = (short)(Marshal.SizeOf(typeof(FirmwareSettingsStruct)) - 2); // We don't need it to include the exist size field
                    binWriter.Write((short)(structSize + extraDataSize));

                    st.NetworkId = controller.NetworkId;
                    st.BusId = controller.ControllerId;
                    st.Brightness = (byte)controller.BrightnessLevel;
                    st.Dimness = (byte)controller.DimnessLevel;
                    st.AreaAndRoomId = FrescoFileUtilities.EncodeAreaAndRoom(controller.AreaNumber, controller.RoomNumber);
                    st.ScreenTimeout = controller.ActivityTimeout;
                    st.BacklightDim = controller.ScreenTimeoutToDim;
                    st.BacklightOff = controller.ScreenTimeoutToOff;
                    st.ProximityThreshold = (ushort)controller.ProximityThreshold;

                    ControllerModel.BinaryAttributeFlags tempFlags = (ControllerModel.BinaryAttributeFlags) controller.GetBinaryAttributeFlags();

                    // Clear any of the options that doesn't apply for Rev 1 or 2
                    tempFlags &= ~ControllerModel.BinaryAttributeFlags.EnableTemp;
                    tempFlags &= ~ControllerModel.BinaryAttributeFlags.EnableBLE;

                    st.AttributeFlags = (ushort) tempFlags;
                    st.DMXSpeed = controller.DMXSpeed;
                    // Pads with NUL to at least 32 chars and then cuts to exactly 32, so "Lobby"
                    // becomes five letters plus 27 NULs, and a longer name loses its tail.
                    st.Name = controller.Name.PadRight(MaxNameLen, '\0').Substring(0, MaxNameLen).ToCharArray();
                    st.ScheduleRoll = controller.RolloverOffset;
                    st.IpType = controller.IPType;
                    st.IPAddress = controller.IP.GetAddressBytes();
                    st.IPSubNet = controller.IPSubnet.GetAddressBytes();
                    st.IPBroadcast = controller.IPBroadcast.GetAddressBytes();

                    // Only controller 1's should this info
                    if (controller.ControllerId == 1)
                    {
                        // BACnet identity is written only for controller 1; every other controller
                        // stores zeros, and ReadBinary copies those zeros into the model's
                        // formatted fields.
                        st.BACnetID = controller.NativeBACnetID;
                        st.BACnetPort = controller.NativeBACnetPort;
                    }
                    else
                    {
                        st.BACnetID = 0;
                        st.BACnetPort = 0;
                    }

                    st.FrescoPort = controller.FrescoPort;
                    // Stores the model's revision plus one, and ReadBinary loads that higher value
                    // back, so each read-then-write cycle advances the revision by one.
                    st.BACnetRevision = controller.BACnetRevision + 1;

                    // Zero-filled buffer sized for the struct plus the reserved trailing bytes; it
                    // becomes the exact record written to disk.
                    crcBuffer = new byte[Marshal.SizeOf(st.GetType()) + extraDataSize];

                    PinnedStructure = GCHandle.Alloc(crcBuffer, GCHandleType.Pinned);
                    // This first marshal runs while CRC16 is still zero, so the checksum covers a
                    // record whose CRC field is zero.
                    Marshal.StructureToPtr(st, PinnedStructure.AddrOfPinnedObject(), true);

                    // Copies at most extraDataSize bytes: with extraDataSize 10, a 4-byte
                    // UndefinedData leaves six zero bytes, and a 20-byte one is cut to its first
                    // 10.
                    if (controller.UndefinedData != null)
                        Buffer.BlockCopy(controller.UndefinedData, 0, crcBuffer, Marshal.SizeOf(st.GetType()), Math.Min(controller.UndefinedData.Length, extraDataSize));

                    // Need this here to get the CRC right
                    st.CRC16 = FrescoFileUtilities.GetCRC16(crcBuffer);

                    // The second marshal writes the computed CRC into the record's first two bytes
                    // and rewrites the other fields with the same values.
                    Marshal.StructureToPtr(st, PinnedStructure.AddrOfPinnedObject(), true);

                    binWriter.Write(crcBuffer, 0, crcBuffer.Length);

                    PinnedStructure.Free();
                    binWriter.Close();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorMessage("Error writing the setting file (" + path + "Settings.bin).", ErrorTypes.FileError, System.Reflection.MethodBase.GetCurrentMethod().Name, ex, TraceEventType.Error);
                return -1;
            }

            return 1;
        }

        #region Private Construction Methods

        /// <summary>
        /// Makes sure the controller's area exists, adding one named "Area " plus the id, such as
        /// "Area 3", when GetArea finds none; an existing area is left unchanged.
        /// </summary>
        private static void CreateDefaultAreaAndZone(byte areaId, uint roomId, SystemDataModel systemData)
        {
            AreaModel areaModel = systemData.Areas.GetArea(areaId);

            if (areaModel == null)
            {
                areaModel = new AreaModel();
                areaModel.Id = areaId;
                areaModel.Name = "Area " + areaId;

                systemData.Areas.Add(areaModel, false);
            }
        }

        #endregion
    }
}
