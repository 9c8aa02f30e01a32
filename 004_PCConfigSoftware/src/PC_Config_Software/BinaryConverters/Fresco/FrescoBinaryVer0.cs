/*
 * Converts a controller's settings between FrescoModel objects and the version 0 Settings.bin
 * layout: one version byte followed by fixed-size, byte-packed FirmwareSettingsStruct records,
 * each carrying a CRC16. ReadBinary walks every record and skips empty or corrupt ones. For each
 * remaining record it builds a FrescoModel from controller library entry "1" and, when asked, adds
 * it under its network's master node and makes sure its area exists. WriteBinary does the reverse
 * for one controller node and writes exactly one record. Both sides marshal the struct through a
 * pinned byte buffer, so the field order and sizes here are the file format.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using PC_Config_Software.App;
using PC_Config_Software.Area;
using PC_Config_Software.Frescos;
using static PC_Config_Software.HardwareModels.ControllerModel;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.LibraryLoaders;
using PC_Config_Software.Model;
using PC_Config_Software.Utility;

namespace PC_Config_Software.BinaryConverters.Fresco {
    public static class FrescoBinaryVer0 {
        #region Binary Structs

        /// <summary>
        /// Pack = 1 removes padding, so the marshalled size is the sum of the field sizes. Both the
        /// read stride and the written record length depend on that size, and reordering or
        /// resizing any field changes the file format.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FirmwareSettingsStruct {
            public UInt16 CRC16;
            public byte NetworkId;
            public byte BusId;
            public byte Brightness;
            public byte Dimness;
            /// <summary>
            /// Area and room share one 32-bit value, packed by
            /// FrescoFileUtilities.EncodeAreaAndRoom and split again by DecodeControllerArea and
            /// DecodeControllerRoom.
            /// </summary>
            public UInt32 AreaAndRoomId;

            public UInt32 ScreenTimeout;
            public UInt32 BacklightDim;
            public UInt32 BacklightOff;
            public UInt16 ProximityThreshold;
            /// <summary>
            /// Holds BinaryAttribute bits; the writer clears three of them before storing.
            /// </summary>
            public UInt16 AttributeFlags;
            public Int16 ScheduleRoll;

            public FrescoFileUtilities.FirmwareDMXSpeed DMXSpeed;

            public FrescoFileUtilities.FirmwareIPType IpType;

            /// <summary>
            /// Four bytes each, converted to and from System.Net.IPAddress, so these hold IPv4
            /// addresses.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] IPAddress;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] IPSubNet;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] IPBroadcast;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public Char[] Name;
            public byte Pad1;
        }

        #endregion

        /// <summary>
        /// Written as the first byte of the file; the reader skips that byte without checking it.
        /// </summary>
        private const byte ConverterVersion = 0x00;

        #region Reader

        /// <summary>
        /// Read Fresco settings file
        /// </summary>
        /// <param name="path"></param>
        /// <param name="controllerNode">This is an out parameter. This will contain the added node</param>
        /// <param name="systemData"></param>
        /// <param name="displayError"></param>
        /// <param name="addNodeToTree"></param>
        /// <returns></returns>
        internal static HardwareNode ReadBinary(string path, ref HardwareNode controllerNode, SystemDataModel systemData, bool displayError, bool addNodeToTree = true)
        {
            var fileName = Path.Combine(path, "Settings.bin");
            FirmwareSettingsStruct firmwareSettings;
            var numRecords = 0;

            // Clearing the caller's node first keeps it null when the file is missing, empty or
            // unreadable, or holds no usable record. Otherwise it ends up as the node from the
            // last record that produced one.
            controllerNode = null;
            

            //Parameter displayError means that the error can not be ignored. Thus if we can not do the conversion we need to alert the user
            var errorEvent = TraceEventType.Error;
            // With displayError false, failures are still reported, but at Information level
            // instead of Error.
            if (displayError == false)
                errorEvent = TraceEventType.Information;

            try {
                if (!File.Exists(fileName)) {
                    ErrorHandler.ErrorMessage("Can locate setting file. (" + fileName + ")", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, null, errorEvent);
                    return null;
                }
                using (var br = new BinaryReader(File.Open(fileName, FileMode.Open, FileAccess.Read)))
                //Do the following till the end of the file
                {
                    // A zero-length file has no version byte, so it yields null.
                    if (br.BaseStream.Length < 1)
                        return null;
                    br.ReadByte(); //Ignore the version number

                    // A Ver0 settings file has no record-length header, so each read takes the
                    // struct size.
                    var recordSize = (short)(Marshal.SizeOf(typeof(FirmwareSettingsStruct)));
                    // Each pass reads one record; the loop ends when the position equals the
                    // stream length exactly.
                    while (br.BaseStream.Position != br.BaseStream.Length) {
                        var sizeOfFwSettings = Marshal.SizeOf(typeof(FirmwareSettingsStruct));
                        // The whole record is one stride and is included in the CRC.
                        var headerBuffer = br.ReadBytes(recordSize);
                        // The buffer is pinned so PtrToStructure can read it at a fixed address;
                        // the handle is freed as soon as the struct is copied out.
                        var handle = GCHandle.Alloc(headerBuffer, GCHandleType.Pinned);
                        firmwareSettings = (FirmwareSettingsStruct)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(FirmwareSettingsStruct));
                        handle.Free();

                        // A record whose stored CRC is zero is skipped silently, with no CRC check
                        // and no report.
                        if (firmwareSettings.CRC16 == 0) continue;
                        if (firmwareSettings.CRC16 != FrescoFileUtilities.GetCRC16(headerBuffer)) {
                            // numRecords is increased only on this path, so the first failing
                            // record reports #1, the second #2, and so on.
                            ErrorHandler.ErrorMessage("Error in CRC calculation in Settings file for record #" + ++numRecords, ErrorTypes.CorruptedData,
                                MethodBase.GetCurrentMethod().Name, null, errorEvent);
                            continue;
                        }

                        // Every controller read from this format is based on controller library
                        // entry "1"; if that entry is missing, the record is reported and skipped.
                        var fControllerNode = ControllerLibrary.GetNode("1");
                        if (fControllerNode != null) {
                            var frescoModel = new FrescoModel(fControllerNode, systemData)
                            {
                                NetworkId = firmwareSettings.NetworkId,
                                ControllerId = firmwareSettings.BusId,
                                DeviceId = 0,
                                BrightnessLevel = firmwareSettings.Brightness,
                                DimnessLevel = firmwareSettings.Dimness,
                                AreaNumber = FrescoFileUtilities.DecodeControllerArea(firmwareSettings.AreaAndRoomId),
                                RoomNumber = FrescoFileUtilities.DecodeControllerRoom(firmwareSettings.AreaAndRoomId),
                                ActivityTimeout = firmwareSettings.ScreenTimeout,
                                ScreenTimeoutToDim = firmwareSettings.BacklightDim,
                                ScreenTimeoutToOff = firmwareSettings.BacklightOff,
                                ProximityThreshold = firmwareSettings.ProximityThreshold
                            };
                            frescoModel.ParseBinaryAttributeFlags(firmwareSettings.AttributeFlags);
                            frescoModel.DMXSpeed = firmwareSettings.DMXSpeed;

                            frescoModel.Name =  (string)(FixedLengthString)firmwareSettings.Name;
                            frescoModel.RolloverOffset = firmwareSettings.ScheduleRoll;

                            frescoModel.IPType = firmwareSettings.IpType;
                            frescoModel.IP = new System.Net.IPAddress(firmwareSettings.IPAddress);
                            frescoModel.IPSubnet = new System.Net.IPAddress(firmwareSettings.IPSubNet);
                            frescoModel.IPBroadcast = new System.Net.IPAddress(firmwareSettings.IPBroadcast);

                            // A new node is made for each usable record, so a file with several
                            // records adds several nodes to the tree but returns only the last
                            // one.
                            controllerNode = new HardwareNode(frescoModel);
                            if (addNodeToTree) {
                                // The node is attached under the master node for its NetworkId,
                                // and an area for its AreaNumber is created if none exists yet.
                                var masterNode = systemData.HardwareNodes.GetMasterNode(firmwareSettings.NetworkId);
                                systemData.HardwareNodes.AddHardwareNode(masterNode, controllerNode);
                                CreateDefaultAreaAndZone(frescoModel.AreaNumber, systemData);
                            }
                        } else {
                            ErrorHandler.ErrorMessage("Can not find item #1 in the Controller Library.", ErrorTypes.LibraryEntryMissingError, MethodBase.GetCurrentMethod().Name, null, errorEvent);
                        }
                    }
                }
            } catch (IOException ioEx) {
                // Only IOException is caught; other exceptions from reading or marshalling reach
                // the caller.
                ErrorHandler.ErrorMessage("Error loading setting file. (" + fileName + ")", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, ioEx, errorEvent);
                return null;
            }

            return controllerNode;
        }

        #endregion

        #region Writer

        /// <summary>
        /// Writes one controller node as the whole file, replacing any existing Settings.bin.
        /// Returns 1 on success, and -1 when the node is null, is not a controller, or any
        /// exception occurs while writing.
        /// </summary>
        internal static int WriteBinary(string path, HardwareNode clusterControllerNode) {
            var fileName = Path.Combine(path, "Settings.bin");

            if (clusterControllerNode == null) {
                ErrorHandler.ErrorMessage("Error writing the setting file, Controller Node is null.", ErrorTypes.InvalidData, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return -1;
            }

            if (!Constants.IsController(clusterControllerNode.NodeType)) {
                ErrorHandler.ErrorMessage("Error writing the setting file, Passed Node is not a controller.", ErrorTypes.InvalidData, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return -1;
            }

            byte[] myByteArray;
            GCHandle handle;
            var firmwareSettings = new FirmwareSettingsStruct();
            try {
                using (var bw = new BinaryWriter(File.Open(fileName, FileMode.Create))) {
                    // The cast expects a FrescoModel; a failed cast is caught below and reported
                    // as a file error.
                    var fresco = (FrescoModel)clusterControllerNode.DataObject;
                    bw.Write(ConverterVersion);
                    firmwareSettings.NetworkId = fresco.NetworkId;
                    firmwareSettings.BusId = fresco.ControllerId;
                    // The byte casts keep only the low 8 bits, so a level of 300 would be stored
                    // as 44.
                    firmwareSettings.Brightness = (byte)fresco.BrightnessLevel;
                    firmwareSettings.Dimness = (byte)fresco.DimnessLevel;
                    firmwareSettings.AreaAndRoomId = FrescoFileUtilities.EncodeAreaAndRoom(fresco.AreaNumber, fresco.RoomNumber);

                    firmwareSettings.ScreenTimeout = fresco.ActivityTimeout;
                    firmwareSettings.BacklightDim = fresco.ScreenTimeoutToDim;
                    firmwareSettings.BacklightOff = fresco.ScreenTimeoutToOff;

                    firmwareSettings.ProximityThreshold = (ushort)fresco.ProximityThreshold;
                    //Need to make sure one of the bits are not set for external outputs and external DMX modules
                    var tempBinaryFlags = (BinaryAttribute)fresco.GetBinaryAttributeFlags();
                    // Clearing uses AND with the complement, leaving every other flag bit as
                    // GetBinaryAttributeFlags returned it.
                    tempBinaryFlags &= ~BinaryAttribute.RequiresOutputDevices;
                    tempBinaryFlags &= ~BinaryAttribute.CustomChannelMapping;
                    tempBinaryFlags &= ~BinaryAttribute.ImmediateOutputModules;
                    firmwareSettings.AttributeFlags = (ushort)tempBinaryFlags;
                    firmwareSettings.DMXSpeed = fresco.DMXSpeed;
                    // Names are padded with NULs to 32 characters. A name longer than 32 is cut
                    // to fit the fixed-size field.
                    firmwareSettings.Name = fresco.Name.PadRight(32, '\0').Substring(0, 32).ToCharArray();
                    firmwareSettings.ScheduleRoll = fresco.RolloverOffset;

                    firmwareSettings.IpType = fresco.IPType;
                    firmwareSettings.IPAddress = fresco.IP.GetAddressBytes();
                    firmwareSettings.IPSubNet = fresco.IPSubnet.GetAddressBytes();
                    firmwareSettings.IPBroadcast = fresco.IPBroadcast.GetAddressBytes();

                    // Only the struct is written here, matching the record size the reader
                    // expects.
                    myByteArray = new byte[Marshal.SizeOf(firmwareSettings.GetType())];
                    // The struct is marshalled twice. The first pass has CRC16 still zero from the
                    // new struct, and the checksum is computed over those bytes. The second pass
                    // puts the computed CRC16 into the buffer before it is written.
                    handle = GCHandle.Alloc(myByteArray, GCHandleType.Pinned);
                    Marshal.StructureToPtr(firmwareSettings, handle.AddrOfPinnedObject(), true);
                    firmwareSettings.CRC16 = FrescoFileUtilities.GetCRC16(myByteArray);
                    Marshal.StructureToPtr(firmwareSettings, handle.AddrOfPinnedObject(), true);
                    bw.Write(myByteArray, 0, myByteArray.Length);
                    handle.Free();
                }

            } catch (Exception e) {
                ErrorHandler.ErrorMessage("Error writing the setting file (" + fileName + ").", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, e);
                return -1;
            }
           return 1;
        }

        #endregion

        /// <summary>
        /// Creates an area named "Area N" when Areas has none with the given id; for example, id 3
        /// becomes "Area 3". An existing area is left unchanged.
        /// </summary>
        private static void CreateDefaultAreaAndZone(byte areaId, SystemDataModel systemData) {
            var area = systemData.Areas.GetArea(areaId);
            if (area == null) {
                area = new AreaModel {
                    Id = areaId,
                    Name = "Area " + areaId,
                };
                systemData.Areas.Add(area, false);
            }
        }
    }
}
