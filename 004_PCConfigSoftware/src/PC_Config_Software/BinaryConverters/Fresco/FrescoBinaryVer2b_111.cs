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
    public static class FrescoBinaryVer2b_111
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

            /// <summary>
            /// This is the Fresco Network Port ID
            /// The Fresco network protocol uses an IP writable port number
            /// for Inter Controller polling behavior.
            /// </summary>
            public UInt16 FrescoPort;

            /// <summary>
            /// This is the database Revision ID
            /// </summary>
            public UInt32 BACnetDatabaseRevision;

            /// <summary>
            /// This IP address is the current default gateway
            /// on this controller.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] DefaultGateway;
        }

        /// <summary>
        /// This function reads in the key pad firmware and converts it into Controller Model objects
        /// </summary>
        internal static HardwareNode ReadBinary(string path, ref HardwareNode controllerNode, SystemDataModel systemData, Version firmwareVersion, bool displayError, bool addNodeToTree = true)
        {
            // Reads a settings file whose header is a one-byte converter version, then a 16-bit
            // record length minus two. It returns the last record that passed its CRC check. A
            // file holding several records therefore yields only the final controller as the
            // result, though every valid record is still added to the tree when addNodeToTree is
            // set.
            String filePath = Path.Combine(path, "Settings.bin");
            FirmwareSettingsStruct fss;
            int cnt = 0;
            short fileExtraSize = 0;

            // Cleared first so every early return and error path leaves the caller with null, not
            // a node from an earlier call.
            controllerNode = null;

            // When displayError is false, the same messages are still sent but at Information
            // level, so a probing load does not surface as an error.
            TraceEventType myerror = TraceEventType.Error;
            if (!displayError)
            {
                myerror = TraceEventType.Information;
            }

            try
            {
                // A missing file is reported and returns null without throwing, so callers must
                // check the return value.
                if (!File.Exists(filePath))
                {
                    ErrorHandler.ErrorMessage("Can locate setting file. (" + filePath + ")", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, null, myerror);
                    return null;
                }

                // FileMode.Open with default sharing opens the file for read/write. The file must
                // be writable and not locked by another writer.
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

                    fileExtraSize = rdr.ReadInt16();

                    /////////////////////////////////////////////////////////
                    // Main loop to read out all the settings entries     //


                    int size = Marshal.SizeOf(typeof(FirmwareSettingsStruct));
                    // The loop runs until the stream position equals the length exactly. Each pass
                    // consumes up to fileExtraSize + 2 bytes. With fileExtraSize at -2 each read
                    // is zero bytes and the loop never advances.
                    while (rdr.BaseStream.Position != rdr.BaseStream.Length) // read a bunch
                    {
                        // The header stores the record length minus two, so two is added back. If
                        // the struct is 100 bytes, the header holds 98 and 100 bytes are read. The
                        // final record may come back shorter than requested when the file is
                        // truncated.
                        byte[] bdata = rdr.ReadBytes(fileExtraSize + 2);

                        // The buffer is widened to at least the struct size so PtrToStructure
                        // never reads past it when the record is shorter than the struct. Missing
                        // trailing fields then read as zero, which is how files without a
                        // DefaultGateway load.
                        byte[] test = new byte[Math.Max(fileExtraSize + 2, size)];

                        bdata.CopyTo(test, 0);

                        // Pinning keeps the array from moving while its address is handed to the
                        // marshaller. It is freed straight after the copy.
                        GCHandle gch = GCHandle.Alloc(test, GCHandleType.Pinned);
                        fss = (FirmwareSettingsStruct)Marshal.PtrToStructure(gch.AddrOfPinnedObject(), typeof(FirmwareSettingsStruct));
                        gch.Free();

                        // This CRC16 is special in that the whole structures is 
                        // known ahead of time, calculate it.
                        // If the CRC16 is zero ignore this field.
                        if (fss.CRC16 != 0)
                        {
                            // The CRC is taken over the whole record as read, including the stored
                            // CRC field itself, and any extra bytes past the struct. This matches
                            // the writer, which computes it while the CRC field is still zero. The
                            // stored value must be 0 for that check to pass, so this comparison
                            // only holds for records whose bytes were hashed with a zero CRC
                            // field.
                            if (fss.CRC16 != FrescoFileUtilities.GetCRC16(bdata))
                            {
                                // cnt is only incremented here, so the number in the message
                                // counts failed records, not the position of the record in the
                                // file.
                                ErrorHandler.ErrorMessage("Error in CRC calculation in Settings file for record #" + (cnt += 1),
                                                                    ErrorTypes.CorruptedData, MethodBase.GetCurrentMethod().Name, null, myerror);
                            }
                            else
                            {

                                // Every record is built from library entry "1", whatever
                                // controller type the record came from.
                                ControllerLibraryNode libNode = ControllerLibrary.GetNode("1");

                                if (libNode != null)
                                {
                                    FrescoModel ctrl;
                                    // The two constructors differ only in whether systemData is
                                    // passed. The node is attached to the tree further down only
                                    // in the first case.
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
                                    // DeviceId is not stored in the file and is always reset to 0
                                    // on load.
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
                                    // Name is 32 characters padded with NUL on write. The
                                    // FixedLengthString conversion turns it back into a string.
                                    ctrl.Name = (string)(FixedLengthString)fss.Name;
                                    ctrl.RolloverOffset = fss.ScheduleRoll;

                                    ctrl.IPType = fss.IpType;
                                    ctrl.IP = new IPAddress(fss.IPAddress);
                                    ctrl.IPSubnet = new IPAddress(fss.IPSubNet);
                                    ctrl.IPBroadcast = new IPAddress(fss.IPBroadcast);
                                    // Read into the Formatted properties, while the writer takes
                                    // the Native ones, so the two may not be symmetric.
                                    ctrl.FormattedBACnetID = fss.BACnetID;
                                    ctrl.FormattedBACnetPort = fss.BACnetPort;
                                    ctrl.FrescoPort = fss.FrescoPort;
                                    // Stored as read. The writer adds one on every save, so a load
                                    // then save advances it by one.
                                    ctrl.BACnetRevision = fss.BACnetDatabaseRevision;
                    

                                    // Only firmware from version 201.16 carries a valid gateway.
                                    // For older firmware the zero-filled or unrelated bytes in
                                    // this position are ignored.
                                    if (firmwareVersion >= new Version(201, 16))
                                    {
                                        ctrl.DefaultGateway = new IPAddress(fss.DefaultGateway);
                                    }

                                    // Any bytes beyond the struct are kept in UndefinedData so
                                    // they can be written back unchanged. For example, with a
                                    // 100-byte struct and a header of 110, 12 bytes are copied
                                    // starting at offset 100.
                                    if (fileExtraSize > (size - 2))
                                    {
                                        int bytesSize = fileExtraSize - (size - 2);
                                        ctrl.UndefinedData = new byte[bytesSize];

                                        // Copy the data out of the buffer into UndefinedData
                                        Buffer.BlockCopy(bdata, size, ctrl.UndefinedData, 0, (int)bytesSize);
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
                                        // Looked up before the merge check because both branches
                                        // use it. In merge mode it is passed on even when it is
                                        // null.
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
                // Only IOException is caught. Marshalling or IPAddress errors from a malformed
                // record propagate to the caller.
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

            // Writes one record for the given controller, overwriting any existing Settings.bin.
            // The return value is 1 on success and -1 on any failure.
            string filePath = Path.Combine(path, "Settings.bin");

            if (clusterControllerNode == null)
            {
                ErrorHandler.ErrorMessage("Error writing the setting file, Controller Node is null.", ErrorTypes.InvalidData,
                                                MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
                return -1;
            }

            // This check only covers node type. The later cast to FrescoModel throws if DataObject
            // is some other controller model, and that exception is caught and turned into -1.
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
                    // The header stores struct size minus two plus extraDataSize, matching what
                    // ReadBinary adds two back to. Once the sum exceeds 32767 the short cast wraps
                    // negative.
                    b.Write((short)(fileExtraSize + extraDataSize));

                    ////////////////////////////////////////////////////////////
                    // Last write out the actual data for this file entry     //

                    fss.NetworkId = cluster.NetworkId;
                    fss.BusId = cluster.ControllerId;
                    // The casts keep only the low bits of each level.
                    fss.Brightness = (byte)cluster.BrightnessLevel;
                    fss.Dimness = (byte)cluster.DimnessLevel;
                    fss.AreaAndRoomId = FrescoFileUtilities.EncodeAreaAndRoom(cluster.AreaNumber, cluster.RoomNumber);
                    fss.ScreenTimeout = cluster.ActivityTimeout;
                    fss.BacklightDim = cluster.ScreenTimeoutToDim;
                    fss.BacklightOff = cluster.ScreenTimeoutToOff;
                    fss.ProximityThreshold = (UInt16)cluster.ProximityThreshold;
                    ControllerModel.BinaryAttribute ba = (ControllerModel.BinaryAttribute)cluster.GetBinaryAttributeFlags();
                    // These two bits are always cleared before writing, so they are never stored
                    // even if set in the model.
                    ba = ba & ~ControllerModel.BinaryAttribute.SecurityTrippedX;    // Can't see as to what this bit is.
                    ba = ba & ~ControllerModel.BinaryAttribute.Temp_Display_Fehrnheit; // This is an invalid bit, so it makes no sense for Frescos.

                    fss.AttributeFlags = (UInt16)ba;
                    fss.DMXSpeed = cluster.DMXSpeed;
                    // The name must fit in 32 characters. A longer name yields a longer array,
                    // which will not match the fixed 32-slot field when marshalled.
                    fss.Name = cluster.Name.PadRight(32, '\0').ToCharArray();
                    fss.ScheduleRoll = cluster.RolloverOffset;

                    fss.IpType = cluster.IPType;
                    fss.IPAddress = cluster.IP.GetAddressBytes();
                    fss.IPSubNet = cluster.IPSubnet.GetAddressBytes();
                    fss.IPBroadcast = cluster.IPBroadcast.GetAddressBytes();
                    // Written for every firmware version, though the reader only uses it from
                    // 201.16 on.
                    fss.DefaultGateway = cluster.DefaultGateway.GetAddressBytes();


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

                    fss.FrescoPort = cluster.FrescoPort;
                    // Incremented on every save so the device sees the database as changed.
                    fss.BACnetDatabaseRevision = cluster.BACnetRevision + 1;    // increment the database revision number so when the Fresco reads back in the keypad config, it will say the database/controller has changed


                    // The buffer is sized as the struct plus extraDataSize. The extra area stays
                    // zero unless UndefinedData fills it.
                    dataBuffer = new byte[Marshal.SizeOf(fss.GetType()) + extraDataSize];

                    handle = GCHandle.Alloc(dataBuffer, GCHandleType.Pinned);
                    // The first marshal runs with CRC16 still 0, so the CRC below is computed over
                    // a zero CRC field. The reader's comparison relies on this.
                    Marshal.StructureToPtr(fss, handle.AddrOfPinnedObject(), true);

                    // Now that the CRC is calculated correct, go back and write the CRC correctly.
                    // Previously, it was zero at this point, which the CRC was calculated around.

                    if (cluster.UndefinedData != null)
                    {
                        // At most extraDataSize bytes are copied. Longer UndefinedData is cut
                        // short, and shorter data leaves the rest of the area zero.
                        Buffer.BlockCopy(cluster.UndefinedData, 0, dataBuffer, Marshal.SizeOf(fss.GetType()), Math.Min(cluster.UndefinedData.Length, extraDataSize));
                    }

                    // Computed over the struct and the extra bytes together. It must come after
                    // the block copy, or the extra bytes would not be covered.
                    fss.CRC16 = FrescoFileUtilities.GetCRC16(dataBuffer);
                    // The struct is marshalled again so the computed CRC overwrites the zero in
                    // the first two bytes. Other bytes are unchanged.
                    Marshal.StructureToPtr(fss, handle.AddrOfPinnedObject(), true);

                    b.Write(dataBuffer, 0, dataBuffer.Length);
                    // Skipped if an exception occurs after Alloc, which leaves the handle pinned.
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

            // Only adds an area when none with this id exists. An existing area's name is left as
            // is.
            area = systemData.Areas.GetArea(areaId);

            if (area == null)
            {
                area = new AreaModel();
                area.Id = areaId;
                area.Name = "Area " + areaId;
                // New areas get a default name such as "Area 5" for id 5.
                systemData.Areas.Add(area, false);
            }
        }

    }
}
