using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Linq;
using System.Reflection;

using PC_Config_Software.App;
using PC_Config_Software.AVI;
using PC_Config_Software.ButtonStation.ViewModel;
using PC_Config_Software.HardwareModels;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.LibraryLoaders;
using PC_Config_Software.Utility;

using Core;

namespace PC_Config_Software.BinaryConverters.NetworkedControllers
{
    /// <summary>
    /// A class used to read and write networked controller binary files.
    /// This one is used to read and write version 2.
    /// </summary>
    public static class NetworkedControllersBinaryVer2
    {
        #region Constants

        /// <summary>
        /// The converter version
        /// </summary>
        const byte ConverterVersion = 2;

        #endregion 

        #region Binary file structures

        /// <summary>
        /// Structure of the networked controller binary file
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Pack=1)]
        internal struct FirmwareNetworkedControllerStruct
		{
			/// <summary>
            /// CRC16 checksum of the record.
            /// </summary>
            [FieldOffset(0)]
			public ushort CRC16;

            /// <summary>
            /// ID of the controller this networked controller is attached to.
            /// </summary>
            [FieldOffset(2)]
            public byte ControllerId;

			/// <summary>
            /// The Networked Controller that is connected to the SyviVan Fresco bus.
            /// </summary>
            [FieldOffset(3), MarshalAs(UnmanagedType.U1)]
            public Utility.FirmwareConstants.FirmwareControllerType ControllerType;

            /// <summary>
            /// The serial address for the device.  This is used for the dalriRio address.
            /// </summary>
            [FieldOffset(4)]
            public uint Serial;

            /// <summary>
            /// Used if the networked device is an AVI Connected device.
            /// </summary>
            [FieldOffset(8)]
            public uint Baud;

            /// <summary>
            /// Depending on the connected device.
            /// 
            /// For a button station this would be a driver id, for an AVI Connected
            /// device it is the driver.
            /// </summary>
            [FieldOffset(12)]
            public byte DriverOrModel;

            /// <summary>
            /// Used if the networked device is an AVI Connected device.
            /// </summary>
            [FieldOffset(13)]
            public byte Area;

            /// <summary>
            /// Used if the networked device is an AVI Connected device.
            /// </summary>
            [FieldOffset(14)]
            public uint RoomID;

            /// <summary>
            /// If the networked controller is a button station this is the status LED
            /// brightness level.
            /// </summary>
            [FieldOffset(18)]
            public byte StatusLED;

            /// <summary>
            /// If the networked controller is a button station this is the button count.
            /// </summary>
            [FieldOffset(19)]
            public byte ButtonCount;
        }

        #endregion

        #region Binary file read

        /// <summary>
        /// Reads binary Networked Controllers data from a file.
        /// </summary>
        /// <param name="path">Path to the Networked Controllers file.</param>
        /// <param name="clusterControllerNode">The cluster controller node that the networked node is attached to.</param>
        /// <param name="systemData">The system data container.</param>
        /// <returns>The hardware node that represents the Networked Controller read from the input file.</returns>
        internal static HardwareNode ReadBinary(string path, HardwareNode clusterControllerNode, SystemDataModel systemData)
        {
            // The version 2 file layout is one version byte, then a 16-bit record size, then
            // fixed-size records back to back until the end of the file.
            var fileName = Path.Combine(path, NetworkedControllersBinaryIO.NetworkedControllersFileName);

            // The new node if it is the first read, any additional reads will use the same node and just
            // add children to it.
            HardwareNode newNode = null;

            // If the fileController is null then we don't want to try to read from the file.
            if (clusterControllerNode == null)
            {
                // Every node built here needs the cluster controller's network id and a parent in
                // the tree, so nothing can be read without it.
                ErrorHandler.ErrorMessage("Error locating the controller that the networked device is attached to.", ErrorTypes.FileError, MethodInfo.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Error);
                return newNode;
            }

            // If the file doesn't exist do nothing.
            if (!File.Exists(fileName))
            {
                // A missing file is a normal case meaning no networked controller is attached, so
                // it is not reported.
                return newNode;
            }

            try
            {
                // FileMode.Open throws if the file vanished after the existence check; that
                // IOException is caught below.
                using (BinaryReader binReader = new BinaryReader(File.Open(fileName, FileMode.Open, FileAccess.Read)))
                {
                    // If the file byte length is 0 or 1, it isn't a valid file because it
                    // is just the version of the file.
                    if (binReader.BaseStream.Length < 1)
                    {
                        return newNode;
                    }

                    // The caller picked this reader from the version byte, but the byte is checked
                    // again so the reader can be called on its own.
                    int fileVersion = binReader.ReadByte();
                    if (fileVersion != ConverterVersion)
                    {
                        string msg = "The networked controller file version is " + fileVersion
                                + ", expecting " + ConverterVersion + ".";
                        ErrorHandler.ErrorMessage(msg, ErrorTypes.IncompatibleVersion, MethodInfo.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Error);
                        return newNode;
                    }

                    // Read the size of the current data file entry
                    short fileRecordByteSize = binReader.ReadInt16();

                    // The structure is 20 bytes: the last field sits at offset 19 and the layout
                    // is packed. The stored record size counts the bytes after the 2-byte CRC, so
                    // the smallest valid stored size is 18.
                    int frescoControllerByteSize = Marshal.SizeOf(typeof(FirmwareNetworkedControllerStruct));

                    // Each record must at least hold the known items of the firmware structure.
                    if (fileRecordByteSize + 2 < frescoControllerByteSize)
                    {
                        ErrorHandler.ErrorMessage("Invalid record size (" + fileRecordByteSize + ") in networked controller file", ErrorTypes.CorruptedData, MethodInfo.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Error);
                        return newNode;
                    }

                    // Loop until the end of the file
                    while (binReader.BaseStream.Position != binReader.BaseStream.Length)
                    {
                        // Read the contents of the file as a byte array.
                        byte[] buffer = binReader.ReadBytes(fileRecordByteSize + 2);

                        // A record cut short at the end of the file can not be read.
                        if (buffer.Length < fileRecordByteSize + 2)
                        {
                            // Entries already added to the tree before the short record stay in
                            // place, and the last node built is still returned.
                            ErrorHandler.ErrorMessage("Incomplete record in networked controller file", ErrorTypes.CorruptedData, MethodInfo.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Error);
                            break;
                        }

                        // Pin the byte array in memory.
                        GCHandle handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);

                        // Copy the bytes to our structure of type FirmwareNetworkedControllerStruct.
                        FirmwareNetworkedControllerStruct serNetCon = (FirmwareNetworkedControllerStruct)
                            Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(FirmwareNetworkedControllerStruct));

                        // The handle is freed right after the copy. If PtrToStructure threw, the
                        // pin would not be released.
                        handle.Free();

                        // A zero checksum marks an unused record slot. It is skipped without a
                        // checksum test or an error.
                        if (serNetCon.CRC16 == 0)
                        {
                            continue;
                        }

						// A used record with controller id 0 ends the whole read with null, even
						// if earlier records already added nodes to the tree.
						if (serNetCon.ControllerId == 0)
						{
							return null;
						}

                        // Make sure our CRC16 value matches what is store in the file.  If they don't 
                        // match either the save didn't happen completely, or the file itself might have
                        // been corrupted.
                        if (serNetCon.CRC16 != FrescoFileUtilities.GetCRC16(buffer))
                        {
                            ErrorHandler.ErrorMessage("Error in CRC calculation in networked controller file", ErrorTypes.CorruptedData, MethodInfo.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Error);
                            continue;
                        }

                        #region Create control nodes

                        // Controller types other than button station and AV controller are read
                        // and checked but add nothing to the tree.
                        switch (serNetCon.ControllerType)
                        {
                            case FirmwareConstants.FirmwareControllerType.TypeFrescoButton:

                                // add the button station
                                ButtonStationViewModel newButtonStation = new ButtonStationViewModel(ControllerLibrary.GetNode(((FirmwareConstants.FirmwareFcsRbType)serNetCon.DriverOrModel).ToString()), systemData)
                                {
                                    Bus = Constants.BusTypes.Fresco,
                                    ControllerId = serNetCon.ControllerId,
                                    ControllerLibraryKey = serNetCon.DriverOrModel.ToString(),
                                    DeviceId = 0,
                                    HardwareType = Constants.HardwareNodeType.Button_Station,
                                    LibraryKey = serNetCon.DriverOrModel.ToString(),
                                    NetworkId = clusterControllerNode.DataObject.NetworkId,
                                    SerialAddress = serNetCon.Serial,
                                    Area = serNetCon.Area,
                                    RoomID = serNetCon.RoomID
                                };

                                // This overrides the numeric key set in the initializer with the
                                // type name, so the tree stores the name form. The writer parses
                                // that name back into the byte.
                                newButtonStation.ControllerLibraryKey = ((FirmwareConstants.FirmwareFcsRbType)serNetCon.DriverOrModel).ToString();
                                newButtonStation.StatusLedBrightness = serNetCon.StatusLED;

                                // The undefined data is all the data after the known items, the size of firmware structure.
                                if (fileRecordByteSize > frescoControllerByteSize - 2)
                                {
                                    int k = fileRecordByteSize - (frescoControllerByteSize - 2);
                                    newButtonStation.UndefinedData = new byte[k];
                                    Buffer.BlockCopy(buffer, frescoControllerByteSize, newButtonStation.UndefinedData, 0, k);
                                }
                                else
                                {
                                    // When the record has no extra bytes and the global setting is
                                    // on, a fixed 9-byte filler is stored as the undefined data
                                    // instead.
                                    if (Constants.CreatePhatFiles)
                                    {
                                        newButtonStation.UndefinedData = new byte[] { 80, 104, 97, 116, 32, 70, 105, 108, 101 };
                                    }
                                }

                                // Add the controller to the tree
                                newNode = new HardwareNode(newButtonStation);
                                // Each valid record adds a new child under the cluster controller.
                                // The returned node is the one from the last record that built
                                // one.
                                systemData.HardwareNodes.AddHardwareNode(clusterControllerNode, newNode);

                                break;

                            case FirmwareConstants.FirmwareControllerType.TypeFrescoAV:

                                // It is an AVI Controller
                                AVIControllerModel avi = new AVIControllerModel(ControllerLibrary.GetNode("AVI"), systemData)
                                {
                                    Area = serNetCon.Area,
                                    RoomID = serNetCon.RoomID,
                                    Baud = serNetCon.Baud,
                                    Bus = Constants.BusTypes.Fresco,
                                    ControllerId = serNetCon.ControllerId,
                                    ControllerLibraryKey = "AVI",
                                    DeviceId = 0,
                                    HardwareType = Constants.HardwareNodeType.AVIController,
                                    LibraryKey = "AVI",
                                    Driver = (AVIControllerModel.AviDriver)serNetCon.DriverOrModel,
                                    NetworkId = clusterControllerNode.DataObject.NetworkId,
                                    SerialAddress = serNetCon.Serial

                                };

                                // Default inputs and outputs are created before the node is added,
                                // so the AV controller enters the tree already populated.
                                avi.CreateDefaultIO(systemData);

                                // The undefined data is all the data after the known items, the size of firmware structure.
                                if (fileRecordByteSize > frescoControllerByteSize - 2)
                                {
                                    int k = fileRecordByteSize - (frescoControllerByteSize - 2);
                                    avi.UndefinedData = new byte[k];
                                    Buffer.BlockCopy(buffer, frescoControllerByteSize, avi.UndefinedData, 0, k);
                                }
                                else
                                {
                                    if (Constants.CreatePhatFiles)
                                    {
                                        avi.UndefinedData = new byte[] { 80, 104, 97, 116, 32, 70, 105, 108, 101 };
                                    }
                                }

                                // Add the controller to the tree
                                newNode = new HardwareNode(avi);
                                // As with button stations, a later record replaces the node that
                                // will be returned.
                                systemData.HardwareNodes.AddHardwareNode(clusterControllerNode, newNode);

                                break;
                        }

                        #endregion
                    }
                }
            }
            catch (IOException ex)
            {
                // Only I/O errors are caught here. Nodes added before the error stay in the tree,
                // and the last one built is returned.
                ErrorHandler.ErrorMessage("Error loading networked controllers file (" + fileName + ").", ErrorTypes.FileError, MethodInfo.GetCurrentMethod().Name, ex, System.Diagnostics.TraceEventType.Error);
                return newNode;
            }

            return newNode;
        }

        #endregion

        #region Binary file write

        /// <summary>
        /// Write the binary configuration file.
        /// </summary>
        /// <param name="path">Path to the configuration file.</param>
        /// <param name="node">The HardwareNode with the configuration data to be written.</param>
        /// <param name="extraDataSize">The size of the data after the known items of each record.</param>
        /// <returns>The number of networked controllers written out.</returns>
        internal static int WriteBinary(string path, HardwareNode node, ushort extraDataSize)
        {
            // Keep track of how many networked controllers are written out.
            int x = 0;

            // The whole file is rewritten with FileMode.Create on every call, and it holds at most
            // one record: the one for the given node.
            string fileName = Path.Combine(path, NetworkedControllersBinaryIO.NetworkedControllersFileName);

            // A fresh structure starts with every field zero, including the CRC. The checksum
            // below is therefore computed with the CRC bytes at zero.
            FirmwareNetworkedControllerStruct networkedController = new FirmwareNetworkedControllerStruct(); 

            try
            {
                // Make sure that the directory path exists.
                Directory.CreateDirectory(path);

                // Opening with FileMode.Create truncates any existing settings file before
                // anything is written.
                using (BinaryWriter binWriter = new BinaryWriter(File.Open(fileName, FileMode.Create)))
                {
                    // Write the file version number to the file.
                    binWriter.Write(ConverterVersion);

                    // The record size in the header excludes the 2 CRC bytes: 20 - 2 = 18, plus
                    // the extra data size. With 4 extra bytes the header holds 22.
                    short recordSize = (short)(Marshal.SizeOf(typeof(FirmwareNetworkedControllerStruct)) - 2);
                    binWriter.Write((short)(recordSize + extraDataSize));

                    // Only button stations and AV controllers are written. Any other node type
                    // leaves just the 3-byte header, and that file is then deleted below.
                    switch (node.NodeType)
                    {
                        case Constants.HardwareNodeType.Button_Station:

                            var bs = (ButtonStationViewModel)node.DataObject;

                            networkedController.ControllerId = bs.ControllerId;
                            networkedController.ControllerType = Utility.FirmwareConstants.FirmwareControllerType.TypeFrescoButton;
                            networkedController.Serial = bs.SerialAddress;
                            networkedController.StatusLED = bs.StatusLedBrightness;
                            // The displayed input count is cast to a byte, so only its low 8 bits
                            // are stored.
                            networkedController.ButtonCount = (byte)bs.NumberOfInputsToDisplay;
                            networkedController.Area = bs.Area;
                            networkedController.RoomID = bs.RoomID;

                            try
                            {
                                // The Button Station driver is a subset of what firmware has, firmware locks
                                // the 0x08 area for Auto Detect so AVAlink could have the same selections.
                                networkedController.DriverOrModel = (byte)(FirmwareConstants.FirmwareFcsRbType)EnumUtils.NonFancyEnumValueOf(bs.ControllerLibraryKey, typeof(FirmwareConstants.FirmwareFcsRbType));
                            }
                            catch
                            {
                                // If this fails fall back to driver 4
                                networkedController.DriverOrModel = 4;
                            }


                            // The record buffer is the full structure, CRC included, plus the
                            // extra space. With 4 extra bytes it is 24 bytes.
                            var bytes = new byte[Marshal.SizeOf(networkedController.GetType()) + extraDataSize];

                            // Pin the byte array in memory.
                            var handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);

                            // Copy our structure to the pinned byte array.
                            Marshal.StructureToPtr(networkedController, handle.AddrOfPinnedObject(), true);

                            if (bs.UndefinedData != null)
                            {
                                // Undefined data longer than the extra space is cut to fit.
                                // Shorter data leaves the rest of the space zero.
                                Buffer.BlockCopy(bs.UndefinedData, 0, bytes, Marshal.SizeOf(networkedController.GetType()), Math.Min(bs.UndefinedData.Length, extraDataSize));
                            }

                            // The checksum covers the whole record, extra bytes included, while
                            // the CRC field is still zero.
                            networkedController.CRC16 = FrescoFileUtilities.GetCRC16(bytes);

                            // The structure is marshalled a second time so the buffer carries the
                            // computed CRC in its first two bytes.
                            Marshal.StructureToPtr(networkedController, handle.AddrOfPinnedObject(), true);

                            binWriter.Write(bytes, 0, bytes.Length);

                            // Release the byte array.
                            handle.Free();

                            // At most one record is written per call, so the count is 0 or 1.
                            x += 1;

                            break;

                        case Constants.HardwareNodeType.AVIController:

                            var avc = (AVIControllerModel)node.DataObject;


                            networkedController.ControllerId = avc.ControllerId;
                            networkedController.ControllerType = Utility.FirmwareConstants.FirmwareControllerType.TypeFrescoAV;
                            networkedController.Serial = avc.SerialAddress;
                            networkedController.Area = avc.Area;
                            networkedController.RoomID = avc.RoomID;
                            networkedController.Baud = avc.Baud;
                            networkedController.DriverOrModel = (byte)avc.Driver;

                            // The buffer and pinned handle declared for the button-station case
                            // are reused here, since both cases share the switch scope.
                            bytes = new byte[Marshal.SizeOf(networkedController.GetType()) + extraDataSize];

                            // Pin the byte array in memory.
                            handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);

                            // Copy our structure to the pinned byte array.
                            Marshal.StructureToPtr(networkedController, handle.AddrOfPinnedObject(), true);

                            if (avc.UndefinedData != null)
                            {
                                // As for button stations, the extra space is filled from the kept
                                // undefined data, cut to fit.
                                Buffer.BlockCopy(avc.UndefinedData, 0, bytes, Marshal.SizeOf(networkedController.GetType()), Math.Min(avc.UndefinedData.Length, extraDataSize));
                            }

                            // Computed over the record while the CRC field is still zero, with the
                            // extra bytes in place.
                            networkedController.CRC16 = FrescoFileUtilities.GetCRC16(bytes);

                            Marshal.StructureToPtr(networkedController, handle.AddrOfPinnedObject(), true);

                            binWriter.Write(bytes, 0, bytes.Length);

                            // Release the byte array.
                            handle.Free();

                            x += 1;

                            break;
                    }
                }

                // If no networked controllers were written out on this pass then delete the output file.
                if (x == 0)
                {
                    // A file left with only its header would read as having no records, so it is
                    // removed. The caller's count of 0 then matches a missing file.
                    File.Delete(fileName);
                }
            }

            catch (Exception ex)
            {
                // Any exception, not only I/O, is reported here. A file that was already truncated
                // or partly written is left as it is.
                ErrorHandler.ErrorMessage("Error writing networked controller binary file (" + fileName + ").", ErrorTypes.FileError, MethodInfo.GetCurrentMethod().Name, ex, System.Diagnostics.TraceEventType.Error);
                return -1;
            }

            return x;
        }

        #endregion
    }
}
