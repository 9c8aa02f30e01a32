using PC_Config_Software.App;
using PC_Config_Software.Area;
using PC_Config_Software.Frescos;
using PC_Config_Software.HardwareModels;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.LibraryLoaders;
using PC_Config_Software.Model;
using PC_Config_Software.Utility;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;

namespace PC_Config_Software.BinaryConverters.Fresco
{
    /// <summary>
    ///  Reads and writes out the Keypad settings file of the Fresco controller
    /// </summary>
    public static class FrescoBinaryVer2a_110
    {
        private const byte ConverterVersion = 2; 


        /// <summary>
        /// This represents the raw settings structure inside the controller node.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FirmwareSettingsStruct
        {
            /// <summary>
            /// This is a cyclic redundancy check for all the data in this structure
            /// field is important for proper import) So set this variable to zero!
            /// </summary>
            public UInt16 CRC16;
            /// <summary>
            /// This the network this controller resides on
            /// </summary>
            public byte NetworkId;
            /// <summary>
            /// This is the bus ID of the controller
            /// </summary>
            public byte BusId;
            /// <summary>
            /// This the level value of this Controller in Brightness mode
            /// </summary>
            public byte Brightness;
            /// <summary>
            /// This the level value of this Controller in Dimness mode
            /// </summary>
            public byte Dimness;
            /// <summary>
            /// This is the combonation of the encoded Area number in the upper 3 nibbles
            /// and the encoded room number in the lower 5 nibbles
            /// </summary>
            public UInt32 AreaAndRoomId;
            /// <summary>
            /// How long to wait until Controller goes to sleep.
            /// Measured in (ticks x 100ms)    Note: 600 = 1 minute
            /// A value of zero means that it should never timeout and 
            /// go to sleep.                (default 1 minute).
            /// </summary>
            public UInt32 ScreenTimeout;
            /// <summary>
            /// How long to wait before auto dimming the controller
            /// after the user is not pressing any buttons.
            /// Measured in (ticks x 100ms)
            /// A value of zero means that it should never timeout and 
            /// go to sleep.                (default 60 seconds).
            /// </summary>
            public UInt32 BacklightDim;
            /// <summary>
            /// How long to wait before fully turning off the 
            /// controller back light. MUST BE after backlight Dim
            /// Measured in (ticks x 100ms)
            /// A value of zero means that it should never auto timeout and 
            /// go to sleep.                (default 3 minutes).
            /// 
            /// THIS must be >= ScreenTimeOut
            /// </summary>
            public UInt32 BacklightOff;
            /// <summary>
            /// This threshold value in raw proximity senser counts is
            /// specifies the needed reading to turn on this controller.
            /// A zero value means the state machine hasn't calibrated the
            /// required value, or the controller is a newer model that doesn't
            /// have the support of a proximity sensor.
            /// 250 is the maximum value of this variable.
            /// </summary>
            public UInt16 ProximityThreshold;
            /// <summary>
            /// This the bit flag for various items to set and clear
            /// look at the ControllerModel in "TempHeatCool = (1 << 0) 
            /// For some reason one of the bits were invertly
            /// and another bit wasn't clear as to what it did, but this 
            /// was never used in normal programming setup. 
            /// Its only a few bits, and as long as you keep this in sync
            /// you should be in good shape. </summary>
            public UInt16 AttributeFlags;
            /// <summary>
            /// This is the offset (in minutes) from the UTC clock 
            /// that each controller will use to calculate they're 
            /// local timezone offset for using the master schedule 
            /// </summary>
            public Int16 ScheduleRoll;
            /// <summary>
            /// This in the type of DMX test speed to use.
            /// </summary>
            public Utility.FrescoFileUtilities.FirmwareDMXSpeed DMXSpeed;
            /// <summary>
            ///  This is how this Controller was told to acquire it's IP address
            /// </summary>
            public Utility.FrescoFileUtilities.FirmwareIPType IpType;
            /// <summary>
            /// This is the controller IP address
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] IPAddress;
            /// <summary>
            /// This is the controller Subnet mask
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] IPSubNet;
            /// <summary>
            /// This is the controller IP broadcast address
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] IPBroadcast;
            /// <summary>
            /// This is the ASSCII name of this controller
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public char[] Name;
            /// <summary>
            /// Hold for padding will always be zero when saved.
            /// </summary>
            public byte Pad1; 
            /// <summary>
            /// This the BACnet Device instance ID for the master controller
            /// Only used for the Master IP controller, otherwise this
            /// field should be zero.
            /// </summary>
            public UInt32 BACnetID;
            /// <summary>
            /// This the BACnet Port ID for the master controller
            /// Only used for the Master IP controller, otherwise this
            /// field should be zero.
            /// </summary>
            public UInt16 BACnetPort;
        }

        /// <summary>
        /// This function reads in the key pad firmware and converts it into Controller Model objects
        /// </summary>
        internal static HardwareNode ReadBinary(string path, ref HardwareNode controllerNode, SystemDataModel systemData, bool displayError, bool addNodeToTree = true)
        {
            // Reads a settings file with a one-byte converter version, then a 16-bit record length
            // minus two. This layout ends at BACnetPort and has no Fresco port, database revision
            // or gateway. It returns the last record that passed its CRC check.
            String filePath = Path.Combine(path, "Settings.bin");
            FirmwareSettingsStruct fss;
            int cnt = 0;

            // Cleared first so every early return and error path leaves the caller with null.
            controllerNode = null;

            TraceEventType myerror = TraceEventType.Error;
            // When displayError is false, messages are logged at Information level instead of
            // Error.
            if (!displayError)
            {
                myerror = TraceEventType.Information;
            }

            try
            {
                if (!File.Exists(filePath))
                {
                    ErrorHandler.ErrorMessage("Can locate setting file. (" + filePath + ")", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, null, myerror);
                    return null;
                }

                using (BinaryReader rdr = new BinaryReader(File.Open(filePath, FileMode.Open, FileAccess.Read)))
                {
                    // Check for strange File size zero
                    if (rdr.BaseStream.Length < 1)
                    {
                        // An empty file returns null without any message, unlike a missing file.
                        return null;
                    }

                    /////////////////////////////////////////////////////////
                    // First read out the File converter Version          //

                    #pragma warning disable 0219
                    byte converterVersion = rdr.ReadByte();
                    #pragma warning restore 0219

                    /////////////////////////////////////////////////////////
                    // Second read out the File extra size byte            //

                    short fileExtraSize = rdr.ReadInt16();

                    /////////////////////////////////////////////////////////
                    // Main loop to read out all the settings entries     //


                    int size = Marshal.SizeOf(typeof(FirmwareSettingsStruct));
                    // The loop runs until the position equals the length exactly. A header of -2
                    // would make each read zero bytes and stop the loop from advancing.
                    while (rdr.BaseStream.Position != rdr.BaseStream.Length) // read a bunch
                    {
                        // The header holds the record length minus two, so two is added back
                        // before reading.
                        byte[] bdata = rdr.ReadBytes(fileExtraSize + 2);

                        // The buffer is sized from the bytes actually read, at least the struct
                        // size. A short last record is then zero-padded instead of overrunning.
                        byte[] test = new byte[Math.Max(bdata.Length, size)];

                        bdata.CopyTo(test, 0);

                        GCHandle gch = GCHandle.Alloc(test, GCHandleType.Pinned);
                        fss = (FirmwareSettingsStruct)Marshal.PtrToStructure(gch.AddrOfPinnedObject(), typeof(FirmwareSettingsStruct));
                        gch.Free();

                        // This CRC16 is special in that the whole structures is 
                        // known ahead of time, calculate it.
                        // If the CRC16 is zero ignore this field.
                        if (fss.CRC16 != 0)
                        {
                            // The CRC covers the whole record as read, including the stored CRC
                            // field. The writer hashes it while that field is zero.
                            if (fss.CRC16 != FrescoFileUtilities.GetCRC16(bdata))
                            {
                                // cnt only counts failed records, not the record position.
                                ErrorHandler.ErrorMessage("Error in CRC calculation in Settings file for record #" + (cnt += 1),
                                                                    ErrorTypes.CorruptedData, MethodBase.GetCurrentMethod().Name, null, myerror);
                            }
                            else
                            {

                                // Every record is built from library entry "1".
                                ControllerLibraryNode libNode = ControllerLibrary.GetNode("1");

                                if (libNode != null)
                                {
                                    FrescoModel ctrl;
                                    if (addNodeToTree)
                                    {
                                        ctrl = new FrescoModel(libNode, systemData);
                                    }
                                    else
                                    {
                                        ctrl = new FrescoModel(libNode);
                                    }

                                    ctrl.NetworkId = fss.NetworkId;
                                    ctrl.ControllerId = fss.BusId;
                                    // DeviceId is not stored in the file and is reset to 0.
                                    ctrl.DeviceId = 0;
                                    ctrl.BrightnessLevel = fss.Brightness;
                                    ctrl.DimnessLevel = fss.Dimness;
                                    ctrl.AreaNumber = FrescoFileUtilities.DecodeControllerArea(fss.AreaAndRoomId);
                                    ctrl.RoomNumber = FrescoFileUtilities.DecodeControllerRoom(fss.AreaAndRoomId);
                                    ctrl.ActivityTimeout = fss.ScreenTimeout;
                                    ctrl.ScreenTimeoutToDim = fss.BacklightDim;
                                    ctrl.ScreenTimeoutToOff = fss.BacklightOff;
                                    ctrl.ProximityThreshold = fss.ProximityThreshold;
                                    ctrl.ParseBinaryAttributeFlags(fss.AttributeFlags);
                                    ctrl.DMXSpeed = fss.DMXSpeed;
                                    ctrl.Name = (string)(FixedLengthString)fss.Name;
                                    ctrl.RolloverOffset = fss.ScheduleRoll;

                                    ctrl.IPType = fss.IpType;
                                    ctrl.IP = new IPAddress(fss.IPAddress);
                                    ctrl.IPSubnet = new IPAddress(fss.IPSubNet);
                                    ctrl.IPBroadcast = new IPAddress(fss.IPBroadcast);
                                    // Read into the Formatted properties, while the writer takes
                                    // the Native ones.
                                    ctrl.FormattedBACnetID = fss.BACnetID;
                                    ctrl.FormattedBACnetPort = fss.BACnetPort;

                                    // Bytes past the struct are kept so they can be written back
                                    // unchanged. For example, a 90-byte struct with a header of 98
                                    // gives 10 extra bytes.
                                    if (fileExtraSize > (size - 2))
                                    {
                                        // The short arithmetic limits the extra area to what a
                                        // 16-bit header can describe.
                                        short bytesSize = (short)(fileExtraSize - (short)(size - 2));
                                        ctrl.UndefinedData = new byte[bytesSize];

                                        // Copy the data out of the buffer into UndefinedData
                                        Buffer.BlockCopy(bdata, size, ctrl.UndefinedData, 0, bytesSize);
                                    }
                                    else if (Constants.CreatePhatFiles)
                                    {
                                        // A fixed 9-byte filler is attached instead when no extra
                                        // bytes exist and the constant enables it.
                                        ctrl.UndefinedData = new byte[9] { 0x50, 0x68, 0x61, 0x74, 0x20, 0x46, 0x69, 0x6C, 0x65 };
                                    }


                                    // Add the node to the hardware tree.
                                    controllerNode = new HardwareNode(ctrl);

                                    if (addNodeToTree)  // If the loaded data is the view one.
                                    {
                                        // In merge mode this may be null and is still passed on.
                                        HardwareNode masterNode = systemData.HardwareNodes.GetMasterNode(fss.NetworkId);

                                        if (systemData.IsMergeData == false)
                                        {
                                            if (masterNode == null)
                                            {
                                                systemData.HardwareNodes.AddNodeAndCreateParentIfNeeded(controllerNode, systemData);
                                            }
                                            else
                                            {
                                                systemData.HardwareNodes.AddHardwareNode(masterNode, controllerNode);
                                            }
                                        }
                                        else  // IF merge, we know that the parent is the cluster, so just add
                                        {
                                            systemData.HardwareNodes.AddHardwareNode(masterNode, controllerNode);
                                        }

                                        // Create the Area object.
                                        CreateDefaultAreaAndZone(ctrl.AreaNumber, systemData);
                                    }
                                }
                                else
                                {
                                    ErrorHandler.ErrorMessage("Can not find item #1 in the Controller Library.",
                                                                    ErrorTypes.LibraryEntryMissingError, MethodBase.GetCurrentMethod().Name, null, myerror);
                                }
                            }
                        }
                        #pragma warning disable 0162
                    }
                    #pragma warning restore 0162
                }
            }
            catch (IOException e)
            {
                // Only IOException is caught. Other failures propagate.
                ErrorHandler.ErrorMessage("Error loading setting file. (" + filePath + ")", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, e, myerror);
                return null;
            }

            return controllerNode;
        }



        /// <summary>
        /// This function converts the controller model objects into a BINary file
        /// </summary>
        internal static int WriteBinary(string path, HardwareNode clusterControllerNode, ushort extraDataSize)
        {

            // Overwrites Settings.bin with one record. It returns 1 on success and -1 on failure.
            string filePath = Path.Combine(path, "Settings.bin");

            if (clusterControllerNode == null)
            {
                ErrorHandler.ErrorMessage("Error writing the setting file, Controller Node is null.", ErrorTypes.InvalidData,
                                                MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
                return -1;
            }

            if (!Constants.IsController(clusterControllerNode.NodeType))
            {
                ErrorHandler.ErrorMessage("Error writing the setting file, Passed Node is not a controller.", ErrorTypes.InvalidData,
                                                    MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
                return -1;
            }

            byte[] dataBuffer;
            GCHandle handle;
            FirmwareSettingsStruct fss;

            fss = new FirmwareSettingsStruct();

            try
            {
                using (BinaryWriter b = new BinaryWriter(File.Open(filePath, FileMode.Create)))
                {
                    FrescoModel cluster = (FrescoModel)clusterControllerNode.DataObject;

                    ////////////////////////////////////////////////////////////
                    // First write out the File converter Version            //

                    b.Write(ConverterVersion);

                    ////////////////////////////////////////////////////////////
                    // Second write out the File extra size                  //

                    short fileExtraSize = (short)(Marshal.SizeOf(typeof(FirmwareSettingsStruct)) - 2);
                    // The header is struct size minus two plus extraDataSize, and is read back by
                    // adding two.
                    b.Write((short)(fileExtraSize + extraDataSize));

                    ////////////////////////////////////////////////////////////
                    // Last write out the actual data for this file entry     //

                    fss.NetworkId = cluster.NetworkId;
                    fss.BusId = cluster.ControllerId;
                    fss.Brightness = (byte)cluster.BrightnessLevel;
                    fss.Dimness = (byte)cluster.DimnessLevel;
                    fss.AreaAndRoomId = FrescoFileUtilities.EncodeAreaAndRoom(cluster.AreaNumber, cluster.RoomNumber);
                    fss.ScreenTimeout = cluster.ActivityTimeout;
                    fss.BacklightDim = cluster.ScreenTimeoutToDim;
                    fss.BacklightOff = cluster.ScreenTimeoutToOff;
                    fss.ProximityThreshold = (UInt16)cluster.ProximityThreshold;
                    ControllerModel.BinaryAttribute ba = (ControllerModel.BinaryAttribute)cluster.GetBinaryAttributeFlags();
                    // These bits are always cleared before writing.
                    ba = ba & ~ControllerModel.BinaryAttribute.SecurityTrippedX;    // Can't see as to what this bit is.
                    ba = ba & ~ControllerModel.BinaryAttribute.Temp_Display_Fehrnheit; // This is an invalid bit, so it makes no sense for Frescos.

                    fss.AttributeFlags = (UInt16)ba;
                    fss.DMXSpeed = cluster.DMXSpeed;
                    // The name must fit in 32 characters to match the fixed field.
                    fss.Name = cluster.Name.PadRight(32, '\0').ToCharArray();
                    fss.ScheduleRoll = cluster.RolloverOffset;

                    fss.IpType = cluster.IPType;
                    fss.IPAddress = cluster.IP.GetAddressBytes();
                    fss.IPSubNet = cluster.IPSubnet.GetAddressBytes();
                    fss.IPBroadcast = cluster.IPBroadcast.GetAddressBytes();


                    // only write this if this is the Original Master Fresco
                    if (cluster.ControllerId == 0x01)
                    {
                        fss.BACnetID = cluster.NativeBACnetID;
                        fss.BACnetPort = cluster.NativeBACnetPort;
                    }
                    else
                    {
                        fss.BACnetID = 0;
                        fss.BACnetPort = 0x0000;
                    }


                    // The buffer is the struct plus extraDataSize, and the extra area is
                    // zero-filled by default.
                    dataBuffer = new byte[Marshal.SizeOf(fss.GetType()) + extraDataSize];

                    handle = GCHandle.Alloc(dataBuffer, GCHandleType.Pinned);
                    // The first marshal runs with CRC16 still 0, so the CRC is computed over a
                    // zero CRC field.
                    Marshal.StructureToPtr(fss, handle.AddrOfPinnedObject(), true);

                    // Now that the CRC is calculated correct, go back and write the CRC correctly.
                    // Previously, it was zero at this point, which the CRC was calculated around.

                    if (cluster.UndefinedData != null)
                    {
                        // At most extraDataSize bytes of UndefinedData are copied.
                        Buffer.BlockCopy(cluster.UndefinedData, 0, dataBuffer, Marshal.SizeOf(fss.GetType()), Math.Min(cluster.UndefinedData.Length, extraDataSize));
                    }

                    // Must follow the block copy so the extra bytes are included in the CRC.
                    fss.CRC16 = FrescoFileUtilities.GetCRC16(dataBuffer);
                    // Marshalled again only to place the computed CRC in the first two bytes.
                    Marshal.StructureToPtr(fss, handle.AddrOfPinnedObject(), true);

                    b.Write(dataBuffer, 0, dataBuffer.Length);
                    handle.Free();
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorMessage("Error writing the setting file (" + filePath + ").", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, e, TraceEventType.Error);
                return -1;
            }

            return 1;
        }



        /// <summary>
        /// This function is used when reading in the database settings. Which will make sure
        /// that each keypad/Controller resides in an area with a name and id. 
        /// </summary>
        private static void CreateDefaultAreaAndZone(byte areaId, SystemDataModel systemData)
        {
            AreaModel area;

            area = systemData.Areas.GetArea(areaId);

            // Only adds an area when the id is new. An existing one is left as is.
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
