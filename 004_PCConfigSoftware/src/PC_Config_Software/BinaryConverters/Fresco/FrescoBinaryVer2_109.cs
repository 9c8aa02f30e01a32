/*
 * Reads and writes Settings.bin for a Fresco controller in converter format 2. The file starts
 * with a version byte and a 16-bit record size that leaves out the 2-byte CRC. Each record is the
 * packed FirmwareSettingsStruct followed by any extra bytes. ReadBinary turns records into
 * FrescoModel controllers, keeps unknown trailing bytes in UndefinedData, and can place each
 * controller in the hardware tree and make sure its area exists. WriteBinary writes one record
 * from a FrescoModel and puts those saved bytes back after the struct, so both methods depend on
 * the same struct layout and header scheme.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using PC_Config_Software.App;
using PC_Config_Software.Area;
using PC_Config_Software.Frescos;
using PC_Config_Software.HardwareModels;
using static PC_Config_Software.HardwareModels.ControllerModel;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.LibraryLoaders;
using PC_Config_Software.Model;
using PC_Config_Software.Utility;

#pragma warning disable 649, 169

namespace PC_Config_Software.BinaryConverters.Fresco
{
    public static class FrescoBinaryVer2_109
    {
        /// <summary>
        /// Written as the file's first byte.
        /// </summary>
        private const byte ConverterVersion = 2;

        #region Read Binary
        /// <summary>
        /// controllerNode acts as an output: it is cleared first and then set for each parsed
        /// record, so the caller gets the last valid controller, or null if none was read.
        /// displayError false lowers every message to Information level. addNodeToTree false builds
        /// the model without system data and leaves the tree untouched.
        /// </summary>
        internal static HardwareNode ReadBinary(string path, ref HardwareNode controllerNode, SystemDataModel systemData, bool displayError, bool addNodeToTree = true)
        {
            string binaryFile = Path.Combine(path, "Settings.bin");
            FirmwareSettingsStruct bin;
            int recordCount = 0;

            controllerNode = null;
            var elevel = TraceEventType.Error;
            if (displayError == false)
                elevel = TraceEventType.Information;

            try
            {
                if (!File.Exists(binaryFile))
                {
                    ErrorHandler.ErrorMessage("Can locate setting file. (" + binaryFile + ")", ErrorTypes.FileError, System.Reflection.MethodBase.GetCurrentMethod().Name, null, elevel);
                    return null;
                }

                using (BinaryReader Writer = new BinaryReader(File.Open(binaryFile, FileMode.Open, FileAccess.Read)))
                {
                    // An empty file yields null without any message.
                    if (Writer.BaseStream.Length < 1)
                    {
                        return null;
                    }
                    byte binFileVersion = Writer.ReadByte();      // Converter Version
                    // This is the header's record size, which counts the record without its 2-byte
                    // CRC, as WriteBinary writes it.
                    short extraDataSize = Writer.ReadInt16();     // Extra Byte Size

                    var structSize = Marshal.SizeOf(typeof(FirmwareSettingsStruct));

                    // A record shorter than the struct cannot be decoded, so the whole file is
                    // rejected; longer records are allowed and keep their surplus bytes.
                    if (extraDataSize < structSize - 2)
                    {
                        ErrorHandler.ErrorMessage("Invalid record size (" + extraDataSize + ") in Settings file.", ErrorTypes.CorruptedData, System.Reflection.MethodBase.GetCurrentMethod().Name, null, elevel);
                        return null;
                    }

                    // Each record spans extraDataSize + 2 bytes. If the struct marshaled to 60
                    // bytes and the header said 62, each record would be 64 bytes and its last 4
                    // bytes would go to UndefinedData.
                    while (Writer.BaseStream.Position != Writer.BaseStream.Length)
                    {
                        byte[] data = Writer.ReadBytes(extraDataSize + 2);
                        if (data.Length != extraDataSize + 2)
                        {
                            ErrorHandler.ErrorMessage("Incomplete record #" + (recordCount + 1) + " in Settings file.", ErrorTypes.CorruptedData, System.Reflection.MethodBase.GetCurrentMethod().Name, null, elevel);
                            break;
                        }
                        GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
                        bin = (FirmwareSettingsStruct)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(FirmwareSettingsStruct));
                        handle.Free();
                        ++recordCount;

                        // A zero CRC marks an empty record, which is skipped silently.
                        if (bin.CRC16 == 0)
                            continue;

                        if (bin.CRC16 != FrescoFileUtilities.GetCRC16(data))
                        {
                            ErrorHandler.ErrorMessage("Error in CRC calculation in Settings file for record #" + recordCount, ErrorTypes.CorruptedData, System.Reflection.MethodBase.GetCurrentMethod().Name, null, elevel);
                            continue;
                        }

                        // Every controller is built from Controller Library item 1; if that item
                        // is missing, the record is skipped.
                        ControllerLibraryNode libNode = ControllerLibrary.GetNode("1");
                        if (libNode == null)
                        {
                            ErrorHandler.ErrorMessage("Can not find item #1 in the Controller Library.", ErrorTypes.LibraryEntryMissingError, System.Reflection.MethodBase.GetCurrentMethod().Name, null, elevel);
                            continue;
                        }

                        FrescoModel aControllerModel;
                        if (addNodeToTree)
                            aControllerModel = new FrescoModel(libNode, systemData);
                        else
                            aControllerModel = new FrescoModel(libNode);

                        aControllerModel.NetworkId = bin.NetworkId;
                        aControllerModel.ControllerId = bin.BusId;
                        aControllerModel.DeviceId = 0;

                        aControllerModel.BrightnessLevel = bin.Brightness;
                        aControllerModel.DimnessLevel = bin.Dimness;

                        // Area and room share one 32-bit field, split by the FrescoFileUtilities
                        // decoders; this mirrors EncodeAreaAndRoom in WriteBinary.
                        aControllerModel.AreaNumber = FrescoFileUtilities.DecodeControllerArea(bin.AreaAndRoomId);

                        aControllerModel.RoomNumber = FrescoFileUtilities.DecodeControllerRoom(bin.AreaAndRoomId);
                        aControllerModel.ActivityTimeout = bin.ScreenTimeout;
                        aControllerModel.ScreenTimeoutToDim = bin.BacklightDim;
                        aControllerModel.ScreenTimeoutToOff = bin.BacklightOff;
                        aControllerModel.ProximityThreshold = bin.ProximityThreshold;
                        aControllerModel.ParseBinaryAttributeFlags(bin.AttributeFlags);
                        aControllerModel.DMXSpeed = bin.DMXSpeed;
                        // Name is a fixed 32-char field converted through FixedLengthString.
                        aControllerModel.Name = (string)(FixedLengthString)bin.Name;
                        aControllerModel.RolloverOffset = bin.ScheduleRoll;

                        aControllerModel.IPType = bin.IpType;
                        // Each address comes from a four-byte array, so the result is an IPv4
                        // address.
                        aControllerModel.IP = new System.Net.IPAddress(bin.IPAddress);
                        aControllerModel.IPSubnet = new System.Net.IPAddress(bin.IPSubNet);
                        aControllerModel.IPBroadcast = new System.Net.IPAddress(bin.IPBroadcast);

                        // Bytes past the struct are kept verbatim so WriteBinary can write them
                        // back. A surplus of 4 copies data[structSize] through data[structSize +
                        // 3].
                        if (extraDataSize > structSize - 2)
                        {
                            var sizeDif = extraDataSize - (structSize - 2);
                            aControllerModel.UndefinedData = new byte[sizeDif];
                            Buffer.BlockCopy(data, structSize, aControllerModel.UndefinedData, 0, sizeDif);
                        }
                        else if (Constants.CreatePhatFiles)
                        {
                            aControllerModel.UndefinedData = new byte[9] { 80, 104, 97, 116, 32, 70, 105, 108, 101 };
                        }

                        controllerNode = new HardwareNode(aControllerModel);
                        if (addNodeToTree)
                        {
                            HardwareNode master = systemData.HardwareNodes.GetMasterNode(bin.NetworkId);
                            // Outside merge mode, a missing master for the network is created
                            // along with the node. In merge mode, the node goes straight under
                            // whatever GetMasterNode returned.
                            if (!systemData.IsMergeData)
                            {
                                if (master == null)
                                    systemData.HardwareNodes.AddNodeAndCreateParentIfNeeded(controllerNode, systemData);
                                else
                                    systemData.HardwareNodes.AddHardwareNode(master, controllerNode);
                            }
                            else
                            {
                                systemData.HardwareNodes.AddHardwareNode(master, controllerNode);
                            }

                            CreateDefaultAreaAndZone(aControllerModel.AreaNumber, systemData);
                        }
                    }
                }
            }
            catch (IOException e)
            {
                // Only IOException is caught here; other exceptions reach the caller.
                ErrorHandler.ErrorMessage("Error loading setting file. (" + binaryFile + ")", ErrorTypes.FileError, System.Reflection.MethodBase.GetCurrentMethod().Name, e, elevel);
                return null;
            }
            return controllerNode;
        }

        /// <summary>
        /// Makes sure the controller's area exists, adding one named after its id, so area 3
        /// becomes "Area 3". An existing area is left as it is.
        /// </summary>
        private static void CreateDefaultAreaAndZone(byte areaId, SystemDataModel systemData)
        {
            AreaModel area = systemData.Areas.GetArea(areaId);
            if (area == null)
            {
                area = new AreaModel { Id = areaId, Name = "Area " + areaId };
                systemData.Areas.Add(area, false);
            }
        }
        #endregion

        #region Firmware Structure

        /// <summary>
        /// Packed with no padding and in the file's byte order. The leading 2-byte CRC is why
        /// header sizes are the struct size minus 2.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FirmwareSettingsStruct
        {
            public UInt16 CRC16;
            public byte NetworkId;
            public byte BusId;
            public byte Brightness;
            public byte Dimness;
            /// <summary>
            /// Area and room packed together; see EncodeAreaAndRoom and the matching decoders.
            /// </summary>
            public UInt32 AreaAndRoomId;
            public UInt32 ScreenTimeout;
            public UInt32 BacklightDim;
            public UInt32 BacklightOff;
            public UInt16 ProximityThreshold;
            public UInt16 AttributeFlags;
            public Int16 ScheduleRoll;
            public FrescoFileUtilities.FirmwareDMXSpeed DMXSpeed;
            public FrescoFileUtilities.FirmwareIPType IpType;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] IPAddress;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] IPSubNet;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] IPBroadcast;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public char[] Name;
            public byte Pad1;
        }
        #endregion
         
        #region Write Binary
        /// <summary>
        /// Writes a single-record Settings.bin and returns 1. Returns -1 when the node is null or
        /// not a controller, or when any exception occurs, such as a data object that is not a
        /// FrescoModel or a folder that does not exist. extraDataSize sets how many bytes follow
        /// the struct in the record.
        /// </summary>
        internal static int WriteBinary(string path, HardwareNode clusterControllerNode, ushort extraDataSize)
        {
            string binaryFile = Path.Combine(path, "Settings.bin");
            FirmwareSettingsStruct writeBin = new FirmwareSettingsStruct();

            if (clusterControllerNode == null)
            {
                ErrorHandler.ErrorMessage("Error writing the setting file, Controller Node is null.", ErrorTypes.InvalidData, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return -1;
            }
            if (!Constants.IsController(clusterControllerNode.NodeType))
            {
                ErrorHandler.ErrorMessage("Error writing the setting file, Passed Node is not a controller.", ErrorTypes.InvalidData, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return -1;
            }
            try
            {
                using (BinaryWriter Writer = new BinaryWriter(File.Open(binaryFile, FileMode.Create)))
                {
                    FrescoModel aFrescoModel = (FrescoModel)clusterControllerNode.DataObject;

                    Writer.Write(ConverterVersion);      // Converter Version
                    // The header size leaves out the CRC, matching the check and the record length
                    // that ReadBinary uses.
                    Int16 StructSize = (Int16)(Marshal.SizeOf(typeof(FirmwareSettingsStruct)) - 2);
                    Writer.Write((Int16)(StructSize + extraDataSize));   // Record Size

                    writeBin.NetworkId = aFrescoModel.NetworkId;
                    writeBin.BusId = aFrescoModel.ControllerId;
                    writeBin.Brightness = (byte)aFrescoModel.BrightnessLevel;
                    writeBin.Dimness = (byte)aFrescoModel.DimnessLevel;
                    writeBin.AreaAndRoomId = FrescoFileUtilities.EncodeAreaAndRoom(aFrescoModel.AreaNumber, aFrescoModel.RoomNumber);
                    writeBin.ScreenTimeout = aFrescoModel.ActivityTimeout;
                    writeBin.BacklightDim = aFrescoModel.ScreenTimeoutToDim;
                    writeBin.BacklightOff = aFrescoModel.ScreenTimeoutToOff;
                    writeBin.ProximityThreshold = (UInt16)aFrescoModel.ProximityThreshold;

                    // IsGroup, AlwaysOn and AlwaysOff are cleared, so these bits are always zero
                    // in the file.
                    BinaryAttribute flags = (BinaryAttribute)aFrescoModel.GetBinaryAttributeFlags();
                    flags &= ~BinaryAttribute.IsGroup;
                    flags &= ~BinaryAttribute.AlwaysOn;
                    flags &= ~BinaryAttribute.AlwaysOff;
                    writeBin.AttributeFlags = (ushort) flags;
                    writeBin.DMXSpeed = aFrescoModel.DMXSpeed;
                    // Pads the name to the 32-char Name field with NULs.
                    writeBin.Name = aFrescoModel.Name.PadRight(32, '\0').ToCharArray();
                    writeBin.ScheduleRoll = aFrescoModel.RolloverOffset;
                    writeBin.IpType = aFrescoModel.IPType;
                    writeBin.IPAddress = aFrescoModel.IP.GetAddressBytes();
                    writeBin.IPSubNet = aFrescoModel.IPSubnet.GetAddressBytes();
                    writeBin.IPBroadcast = aFrescoModel.IPBroadcast.GetAddressBytes();

                    // The buffer holds the struct plus room for extraDataSize bytes, which stay
                    // zero unless filled below.
                    byte[] data = new byte[Marshal.SizeOf(writeBin.GetType()) + extraDataSize];
                    GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
                    Marshal.StructureToPtr(writeBin, handle.AddrOfPinnedObject(), true);

                    if (aFrescoModel.UndefinedData != null)
                    {
                        // Saved bytes are cut or zero-padded to fit. With 9 saved bytes and an
                        // extraDataSize of 4, the first 4 are kept; with an extraDataSize of 12,
                        // the last 3 bytes stay zero.
                        Buffer.BlockCopy(aFrescoModel.UndefinedData, 0, data, Marshal.SizeOf(writeBin.GetType()), Math.Min(aFrescoModel.UndefinedData.Length, extraDataSize));
                    }

                    // writeBin is new, so its CRC16 is still 0 in the first marshal. The CRC is
                    // computed from those bytes, then marshaled again into place.
                    writeBin.CRC16 = FrescoFileUtilities.GetCRC16(data);
                    Marshal.StructureToPtr(writeBin, handle.AddrOfPinnedObject(), true);

                    Writer.Write(data, 0, data.Length);
                    handle.Free();
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorMessage("Error writing the setting file (" + binaryFile + ").", ErrorTypes.FileError, System.Reflection.MethodBase.GetCurrentMethod().Name, e);
                return -1;
            }

            return 1;
        }

        #endregion
    }
}
