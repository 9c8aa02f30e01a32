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


namespace PC_Config_Software.BinaryConverters.NetworkedControllers
{
    /// <summary>
    /// A class used to read and write networked controller binary files.
    /// This one is used to read and write version 0.
    /// </summary>
    public static class NetworkedControllersBinaryVer0
    {
        #region Constants

        /// <summary>
        /// The converter version
        /// </summary>
        const byte ConverterVersion = 0;

        #endregion 

        #region Binary file structures

        /// <summary>
        /// Structure of the networked controller binary file
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Pack=1)]
        private struct FirmwareNetworkedControllerStruct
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
            /// Used if the networked device is a Button Station.
            /// </summary>
            [FieldOffset(8)]
            public byte StatusLED;

            /// <summary>
            /// Used if the networked device is an AVI Connected device.
            /// </summary>
			[FieldOffset(12)]
			public byte Driver;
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
            // The version 0 file layout is one version byte, then fixed 13-byte records with no
            // size header.
            var fileName = Path.Combine(path, NetworkedControllersBinaryIO.NetworkedControllersFileName);

            // The new node if it is the first read, any additional reads will use the same node and just
            // add children to it.
            HardwareNode newNode = null;

            // If the fileController is null then we don't want to try to read from the file.
            if (clusterControllerNode == null)
            {
                // Nodes built from the file need the cluster controller's network id and a parent
                // in the tree.
                ErrorHandler.ErrorMessage("Error locating the controller that the networked device is attached to.", ErrorTypes.FileError, MethodInfo.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Error);
                return newNode;
            }

            // If the file doesn't exist do nothing.
            if (!File.Exists(fileName))
            {
                // A missing file means no networked controller is attached, so it is not reported.
                return newNode;
            }

            try
            {
                using (BinaryReader binReader = new BinaryReader(File.Open(fileName, FileMode.Open, FileAccess.Read)))
                {
                    // If the file byte length is 0 or 1, it isn't a valid file because it
                    // is just the version of the file.
                    if (binReader.BaseStream.Length < 1)
                    {
                        return newNode;
                    }

                    // The version byte is checked again so this reader also works when called
                    // directly. Version 1 has the same records.
                    int fileVersion = binReader.ReadByte();
                    if (fileVersion != ConverterVersion && fileVersion != 1)
                    {
                        string msg = "The networked controller file version is " + fileVersion
                                + ", expecting " + ConverterVersion + ".";
						ErrorHandler.ErrorMessage(msg, ErrorTypes.IncompatibleVersion, MethodInfo.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Error);
                        return newNode;
                    }

                    // Loop until the end of the file
                    while (binReader.BaseStream.Position != binReader.BaseStream.Length)
                    {
                        // Read the contents of the file as a byte array.
                        int fileRecordByteSize = Marshal.SizeOf(typeof(FirmwareNetworkedControllerStruct));
                        // The structure is 13 bytes: the driver byte sits at offset 12. Baud and
                        // status LED share offset 8, so a record holds one or the other, depending
                        // on its type.
                        byte[] buffer = binReader.ReadBytes(fileRecordByteSize);

                        // A record cut short at the end of the file can not be read.
                        if (buffer.Length < fileRecordByteSize)
                        {
                            // Nodes added before the short record stay in the tree.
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

                        // A zero checksum marks an unused slot, which is skipped silently.
                        if (serNetCon.CRC16 == 0)
                        {
                            continue;
                        }

						// Controller id 0 ends the whole read with null, even if nodes were
						// already added.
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

                        // Other controller types add nothing to the tree.
                        switch (serNetCon.ControllerType)
                        {
                            case FirmwareConstants.FirmwareControllerType.TypeFrescoButton:

                                // It is a button station of some sort
                                newNode = new HardwareNode(new ButtonStationViewModel(ControllerLibrary.GetNode("FCS_RB_8B"), systemData)
                                {
                                    Bus = Constants.BusTypes.Fresco,
                                    ControllerId = serNetCon.ControllerId,
                                    ControllerLibraryKey = "FCS_RB_8B",
                                    DeviceId = 0,
                                    HardwareType = Constants.HardwareNodeType.Button_Station,
                                    LibraryKey = "FCS_RB_8B",
                                    NetworkId = clusterControllerNode.DataObject.NetworkId,
                                    SerialAddress = serNetCon.Serial,
                                    StatusLedBrightness = serNetCon.StatusLED
                                });

                                // Each valid record adds a child. The node returned is the one
                                // from the last record.
                                systemData.HardwareNodes.AddHardwareNode(clusterControllerNode, newNode);

                                break;

                            case FirmwareConstants.FirmwareControllerType.TypeFrescoAV:

                                // It is an AVI Controller
                                var avi = new AVIControllerModel(ControllerLibrary.GetNode("AVI"), systemData)
                                {
                                    Baud = serNetCon.Baud,
                                    Bus = Constants.BusTypes.Fresco,
                                    ControllerId = serNetCon.ControllerId,
                                    ControllerLibraryKey = "AVI",
                                    DeviceId = 0,
                                    HardwareType = Constants.HardwareNodeType.AVIController,
                                    LibraryKey = "AVI",
                                    Driver = (AVIControllerModel.AviDriver)serNetCon.Driver,
                                    NetworkId = clusterControllerNode.DataObject.NetworkId,
                                    SerialAddress = serNetCon.Serial
                                };

                                // Default inputs and outputs are created before the node is added
                                // to the tree.
                                avi.CreateDefaultIO(systemData);

                                newNode = new HardwareNode(avi);
                                systemData.HardwareNodes.AddHardwareNode(clusterControllerNode, newNode);

                                break;
                        }

                        #endregion
                    }
                }
            }
            catch (IOException ex)
            {
                // Only I/O errors are caught. Nodes already added stay in the tree.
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
        /// <returns>The number of networked controllers written out.</returns>
        internal static int WriteBinary(string path, HardwareNode node)
        {
            // Keep track of how many networked controllers are written out.
            int x = 0;

            // The file is rewritten with FileMode.Create and holds at most one record, for the
            // given node.
            string fileName = Path.Combine(path, NetworkedControllersBinaryIO.NetworkedControllersFileName);

            // The fresh structure has a zero CRC, so the checksum below is computed with the CRC
            // bytes at zero.
            FirmwareNetworkedControllerStruct networkedController = new FirmwareNetworkedControllerStruct(); 

            try
            {
                // Make sure that the directory path exists.
                Directory.CreateDirectory(path);

                using (BinaryWriter binWriter = new BinaryWriter(File.Open(fileName, FileMode.Create)))
                {
                    // Write the file version number to the file.
                    binWriter.Write(ConverterVersion);

                    // Node types other than button station and AV controller leave just the
                    // version byte, and that file is deleted below.
                    switch (node.NodeType)
                    {
                        case Constants.HardwareNodeType.Button_Station:

                            var bs = (ButtonStationViewModel)node.DataObject;

                            networkedController.ControllerId = bs.ControllerId;
                            networkedController.ControllerType = Utility.FirmwareConstants.FirmwareControllerType.TypeFrescoButton;
                            networkedController.Serial = bs.SerialAddress;
                            // Status LED shares offset 8 with baud. Only the field for the node's
                            // own type is set, so the other never overwrites it.
                            networkedController.StatusLED = bs.StatusLedBrightness;

                            var bytes = new byte[Marshal.SizeOf(networkedController.GetType())];

                            // Pin the byte array in memory.
                            var handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);

                            // Copy our structure to the pinned byte array.
                            Marshal.StructureToPtr(networkedController, handle.AddrOfPinnedObject(), true);

                            // The checksum covers all 13 bytes with the CRC field still zero.
                            networkedController.CRC16 = FrescoFileUtilities.GetCRC16(bytes);

                            // A second marshal puts the computed CRC into the first two bytes of
                            // the buffer.
                            Marshal.StructureToPtr(networkedController, handle.AddrOfPinnedObject(), true);

                            binWriter.Write(bytes, 0, bytes.Length);

                            // Release the byte array.
                            handle.Free();

                            x += 1;

                            break;

						case Constants.HardwareNodeType.AVIController:

							var avc = (AVIControllerModel)node.DataObject;

							networkedController.ControllerId = avc.ControllerId;
							networkedController.ControllerType = Utility.FirmwareConstants.FirmwareControllerType.TypeFrescoAV;
							networkedController.Serial = avc.SerialAddress;
							networkedController.Baud = avc.Baud;
							// This layout has no area, room or extra data, so those AV controller
							// settings are not saved.
							networkedController.Driver = (byte)avc.Driver;

							// The buffer and handle variables from the button-station case are
							// reused here.
							bytes = new byte[Marshal.SizeOf(networkedController.GetType())];

							// Pin the byte array in memory.
							handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);

							// Copy our structure to the pinned byte array.
							Marshal.StructureToPtr(networkedController, handle.AddrOfPinnedObject(), true);

							// The checksum is computed with the CRC bytes still zero.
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
                    // A file holding only its version byte would read as empty, so it is removed
                    // and the count of 0 matches a missing file.
                    File.Delete(fileName);
                }
            }

            catch (Exception ex)
            {
                // Any exception is reported and -1 returned. A partly written file is left on
                // disk.
                ErrorHandler.ErrorMessage("Error writing networked controller binary file (" + fileName + ").", ErrorTypes.FileError, MethodInfo.GetCurrentMethod().Name, ex, System.Diagnostics.TraceEventType.Error);
                return -1;
            }

            return x;
        }

        #endregion
    }
}
