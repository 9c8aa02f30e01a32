using System;
using System.Linq;
using System.IO;
using System.Runtime.InteropServices;
using PC_Config_Software.Utility;
using PC_Config_Software.HardwareModels;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.LibraryLoaders;
using PC_Config_Software.Outputs.ViewModel;
using PC_Config_Software.Zone;
using PC_Config_Software.App;
using NLog;

namespace PC_Config_Software.BinaryConverters.DmxDevices
{
    /// <summary>
    /// DMX device binary converter.
    /// </summary>
    public static class DmxDeviceBinaryVer2a
    {
        #region Variables
        /// <summary>
        /// Both this and the version 2 converter write and accept version byte 2, so the file
        /// header alone cannot tell the two record layouts apart.
        /// </summary>
        private const byte ConverterVersion = 2;

        /// <summary>
        /// One logger per class, created once and shared by every call.
        /// </summary>
        private static NLog.Logger Log { get; } = LogManager.GetCurrentClassLogger();
        #endregion

        #region Read
        /// <summary>
        /// Initialize the system dmx node data
        /// </summary>
        /// <param name="path">path containing "Dmx.bin" file to process</param>
        /// <param name="controllerNode">The controller that contains the dmx node</param>
        /// <param name="systemData">The system data object to add the nodes to.</param>
        /// <returns></returns>
        static internal bool ReadBinary(string path, HardwareNode controllerNode, SystemDataModel systemData)
        {
            string fileFullPath = Path.Combine(path, "Dmx.bin");

            // A missing controller is reported and the file is left unread, because every device
            // built from it needs the controller's network and controller ids.
            if (controllerNode == null)
            {
                // No controller node
                ErrorHandler.ErrorMessage("Error locating the controller that the DMX device is attached to.", ErrorTypes.FileError, System.Reflection.MethodBase.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Error);
                return false;
            }

            FirmwareDMXOutputStruct fileData;
            ushort recordNumber = 0;

            // A missing file returns false without reporting an error, so the caller cannot tell
            // it apart from a read that failed.
            if (!File.Exists(fileFullPath))
            {
                return false;
            }

            try
            {
                // Load the library
                DeviceDMXLibrary library = DeviceDMXLibrary.ReadLibrary();

                // Opened read-only, but with the default share mode another process
                // holding the file causes an IOException, which the catch below reports.
                using (BinaryReader reader = new BinaryReader(File.Open(fileFullPath, FileMode.Open, FileAccess.Read)))
                {
                    // See if there is any data
                    if (reader.BaseStream.Length < 1)
                    {
                        // No data return
                        return false;
                    }

                    // Get the version number
                    byte versionNumber = reader.ReadByte();
                    // Any other version byte stops the read before any records are touched, so no
                    // partial data is added.
                    if (versionNumber != ConverterVersion)
                    {
                        ErrorHandler.ErrorMessage($"The DMX device file version is {versionNumber}, expecting {ConverterVersion}.", ErrorTypes.IncompatibleVersion, System.Reflection.MethodBase.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Error);
                        return false;
                    }

                    // Get the expected size
                    var expectedFileSize = reader.ReadInt16();
                    // The packed struct size includes the leading 2-byte CRC field, which the
                    // record size in the header leaves out. With Pack = 1 this struct is
                    // 2+4+4+2+2+1+1 = 16 bytes, so the smallest valid header size is 14.
                    var expectedReadSize = Marshal.SizeOf(typeof(FirmwareDMXOutputStruct));
                    // A smaller record size would mean fewer bytes per record than PtrToStructure
                    // reads, so the file is refused.
                    if (expectedFileSize < (expectedReadSize - 2))
                    {
                        ErrorHandler.ErrorMessage($"The DMX device file record size is {expectedFileSize}, expecting at least {expectedReadSize - 2}.", ErrorTypes.CorruptedData, System.Reflection.MethodBase.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Error);
                        return false;
                    }

                    // Keep loading the file as there is more data
                    while (reader.BaseStream.Position != reader.BaseStream.Length)
                    {
                        // Read in the data and convert it to the struct
                        var bytes = reader.ReadBytes(expectedFileSize + 2);
                        // A short final read means the file ends partway through a record. Records
                        // already read stay in the model, and the method still returns true.
                        if (bytes.Length < expectedFileSize + 2)
                        {
                            ErrorHandler.ErrorMessage("Incomplete record in DMX output file after record #" + recordNumber, ErrorTypes.CorruptedData, System.Reflection.MethodBase.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Error);
                            break;
                        }

                        // Allocate some memory handle for the data
                        var bufferHandle = GCHandle.Alloc(bytes, GCHandleType.Pinned);

                        // Get the object
                        fileData = (FirmwareDMXOutputStruct)Marshal.PtrToStructure(bufferHandle.AddrOfPinnedObject(), typeof(FirmwareDMXOutputStruct));
                        // The handle is freed straight after the copy. If PtrToStructure threw,
                        // the buffer would stay pinned, because this is not in a finally block.
                        bufferHandle.Free();

                        // Increment the record number
                        recordNumber++;

                        // Process the output
                        // Validate the record
                        if (fileData.CRC16 != 0)
                        {
                            // ignore last 2 bytes of data
                            if (fileData.CRC16 != FrescoFileUtilities.GetCRC16(bytes))
                            {
                                // Error in the checksum
                                ErrorHandler.ErrorMessage("Error in CRC calculation in DMX output file for record #" + recordNumber, ErrorTypes.CorruptedData, System.Reflection.MethodBase.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Error);
                                // A record whose CRC does not match is skipped and the following
                                // records are still read. A stored CRC of zero is taken to mean no
                                // CRC, and the check is not made.
                                continue;
                            }
                        }

                        // Create a Zone if it doesn't already exist.
                        if (fileData.Zone != UInt32.MaxValue && fileData.Zone != UInt16.MaxValue && systemData.Zones.GetZone(fileData.Zone) == null)
                        {
                            // Both 0xFFFFFFFF and 0xFFFF are treated as "no zone" and never create
                            // a zone. Any other unknown id creates a zone named after the number.
                            Log.Warn(String.Format("No zone with Id {0} was found for DMX Id {1}. Creating a new one", fileData.Zone, fileData.DMXId));
                            var zone = new ZoneModel(fileData.Zone, "Zone " + fileData.Zone.ToString());
                            systemData.Zones.AddZone(zone, true);
                        }

                        // A fixture id of zero marks an unused slot. Such records can still create
                        // a zone above, but they add no device.
                        if (fileData.DMXFixtureId != 0)
                        {
                            // lookup the module
                            DeviceDMXLibraryNode device = library.GetNodeByModelId(fileData.DMXFixtureId);
                            if (device == null)
                            {
                                // An id that is not in the fixture library is reported and only
                                // that record is dropped.
                                ErrorHandler.ErrorMessage("Error looking up DMX record for id" + fileData.DMXFixtureId + ".", ErrorTypes.FileError, System.Reflection.MethodBase.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Error);
                                continue;
                            }

                            // Load the data
                            DMXModel output = new DMXModel(device, controllerNode.DataObject.NetworkId, controllerNode.DataObject.ControllerId, (int)FrescoFileUtilities.DecodeDMXObjectId(fileData.DMXId))
                            {
                                StartAddress = (short)fileData.StartSlot,
                                Universe = FrescoFileUtilities.DecodeDMXUniverseId(fileData.DMXId)
                            };
                            // The zone and dual-zone settings go on the output view model returned
                            // here, not on the DMXModel itself.
                            var outputViewModel = systemData.AddOutputForDmx(output, device);
                            outputViewModel.ZoneId = fileData.Zone;
                            outputViewModel.DualZoneOffset = fileData.DualZoneOffset;
                            outputViewModel.FollowPhotocellMode = fileData.FollowPhotocellMode;

                            // Check if undefined data present
                            if (expectedFileSize > (expectedReadSize - 2))
                            {
                                // It is, assign it now
                                int sizeOfData = expectedFileSize - (expectedReadSize - 2);
                                // Bytes past the known fields are kept unchanged, so that a later
                                // write can give them back to firmware with a larger record. For
                                // example, a header size of 20 leaves 20 - 14 = 6 extra bytes,
                                // starting at offset 16.
                                output.UndefinedData = new byte[sizeOfData];
                                Buffer.BlockCopy(bytes, expectedReadSize, output.UndefinedData, 0, sizeOfData);
                            }
                            else if (Constants.CreatePhatFiles)
                            {
                                // Create phat file to test for this
                                output.UndefinedData = new byte[] { 0x50, 0x68, 0x61, 0x74, 0x20, 0x46, 0x69, 0x6C, 0x65 };
                            }

                            // Add to the hardware tree
                            var node = new HardwareNode(output);
                            // The device is added only under the first DMX bus of the controller.
                            // With no DMX bus, the output is still registered but does not appear
                            // in the tree.
                            foreach (HardwareNode nd in controllerNode.Nodes)
                            {
                                if (nd.NodeType == Constants.HardwareNodeType.Bus && nd.DataObject.Bus == Constants.BusTypes.DMX)
                                {
                                    // This is the DMX bus node.  Add the DMX device node
                                    systemData.HardwareNodes.AddHardwareNode(nd, node);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (IOException ex)
            {
                // Only IOException is caught here. Marshalling or library errors go up to the
                // caller.
                ErrorHandler.ErrorMessage("Error loading DMX device file (" + fileFullPath + ").",
                    ErrorTypes.FileError, System.Reflection.MethodBase.GetCurrentMethod().Name, ex, System.Diagnostics.TraceEventType.Error);
                return false;
            }

            // True is returned even when records were skipped for a bad CRC or an unknown fixture.
            return true;
        }
        #endregion

        #region Write
        /// <summary>
        /// Write out the dmx file to the resource attached to the current data stream.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="controllerNode"></param>
        /// <param name="extraDataSize"></param>
        /// <param name="systemData"></param>
        /// <returns>Number of DMX devices exported, -1 on a failure</returns>
        static internal int WriteBinary(string path, HardwareNode controllerNode, UInt16 extraDataSize, SystemDataModel systemData)
        {
            // Both DMX converters use the same file name, so a write replaces whatever either one
            // wrote before.
            string fileFullPath = Path.Combine(path, "Dmx.bin");
            // Counts written records, not devices: one device with several outputs adds one for
            // each output.
            int objectCounter = 0;

            // Initialize the object
            FirmwareDMXOutputStruct exportData = new FirmwareDMXOutputStruct();

            try
            {
                // Creates the target folder if needed, so the first export to a new path works.
                Directory.CreateDirectory(path);
                using (BinaryWriter writer = new BinaryWriter(File.Open(fileFullPath, FileMode.Create)))
                {
                    // Write out the version
                    writer.Write(ConverterVersion);

                    // Calculate the number bytes the original file had and then add the extra datasize to it
                    short stdLength = (short)(Marshal.SizeOf(typeof(FirmwareDMXOutputStruct)) - 2);
                    // The header stores the record length without the CRC field, which matches how
                    // ReadBinary adds 2 back. For example, 14 + 4 extra bytes gives 18. A sum
                    // above 32767 wraps when cast to Int16.
                    writer.Write((Int16)(stdLength + extraDataSize));

                    // Only controllers of the ZENROTRO type get records. For any other node a file
                    // holding just the header is written and then deleted, because the count stays
                    // zero.
                    if (controllerNode.NodeType == Constants.HardwareNodeType.ZENROTROController)
                    {
                        foreach (HardwareNode node in controllerNode.Nodes)
                        {
                            if (node.NodeType == Constants.HardwareNodeType.Bus && node.DataObject.Bus == Constants.BusTypes.DMX)
                            {
                                foreach (HardwareNode outputNode in node.Nodes)
                                {
                                    if (outputNode.NodeType == Constants.HardwareNodeType.DMXDevice)
                                    {
                                        // DMX Device Found
                                        var output = (DMXModel)outputNode.DataObject;

                                        // At least 2 are required to operate in dual zone mode
                                        foreach (var dmxOutputViewModel in systemData.Outputs.GetOutputs(output))
                                        {
                                            // exportData is reused for every record and its CRC16
                                            // field is not cleared. The stale value from the
                                            // previous record is marshalled into the buffer before
                                            // the new CRC is worked out over it.
                                            exportData.DMXId = FrescoFileUtilities.EncodeDMXId((uint)output.DeviceId, output.Universe);
                                            exportData.Zone = dmxOutputViewModel.ZoneId;
                                            exportData.DualZoneOffset = dmxOutputViewModel.DualZoneOffset;
                                            exportData.FollowPhotocellMode = dmxOutputViewModel.FollowPhotocellMode;
                                            // LibraryKey must convert to a ushort. Otherwise
                                            // Convert throws, and the whole export returns -1
                                            // through the catch.
                                            exportData.DMXFixtureId = Convert.ToUInt16(output.LibraryKey);
                                            exportData.StartSlot = (ushort)output.StartAddress;

                                            // Copy to bytes to calculate CRC
                                            byte[] bytes = new byte[Marshal.SizeOf((exportData).GetType()) + extraDataSize];
                                            // The buffer is pinned so StructureToPtr can write the
                                            // struct straight into the array.
                                            var bufferHandle = GCHandle.Alloc(bytes, GCHandleType.Pinned);

                                            // Marshal data to array of bytes
                                            Marshal.StructureToPtr(exportData, bufferHandle.AddrOfPinnedObject(), true);
                                            // Extra data is cut to extraDataSize. If it is
                                            // shorter, the rest stays zero, so every record has
                                            // the length given in the header.
                                            if (output.UndefinedData != null)
                                            {
                                                // Copy data to the array
                                                System.Buffer.BlockCopy(output.UndefinedData, 0, bytes, Marshal.SizeOf((exportData).GetType()),
                                                        Math.Min(output.UndefinedData.Length, extraDataSize));
                                            }

                                            // The CRC is worked out over the whole record, with
                                            // the CRC field still holding its old value. It is
                                            // then written into the first two bytes.
                                            exportData.CRC16 = FrescoFileUtilities.GetCRC16(bytes);

                                            // Get the structure again with the CRC
                                            Marshal.StructureToPtr(exportData, bufferHandle.AddrOfPinnedObject(), true);

                                            // now we can write it out
                                            writer.Write(bytes, 0, bytes.Length);

                                            // Free the memory
                                            bufferHandle.Free();

                                            // Count it
                                            objectCounter += 1;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // A file with no records is removed instead of being left as a header with no
                // records.
                if (objectCounter == 0)
                {
                    File.Delete(fileFullPath);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one part way through the writing, returns -1 and can
                // leave a partly written file in place.
                ErrorHandler.ErrorMessage("Error loading output file (" + fileFullPath + ").",
                ErrorTypes.FileError, System.Reflection.MethodBase.GetCurrentMethod().Name, ex, System.Diagnostics.TraceEventType.Error);
                return -1;
            }

            return objectCounter;
        }
        #endregion

        #region Structures
        /// <summary>
        /// Firmware structure
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FirmwareDMXOutputStruct
        {
            /// <summary>
            /// Layout must match the firmware byte for byte. Pack = 1 removes padding, and the
            /// field order sets the offsets.
            /// </summary>
            public ushort CRC16;
            public uint DMXId;
            public uint Zone;
            public ushort DMXFixtureId;
            public ushort StartSlot;
            /// <summary>
            /// The dual-zone and photocell fields each take one byte, and these two bytes are what
            /// separate this record from the version 2 one.
            /// </summary>
            public FrescoFileUtilities.DalriRioDualZoneOffset DualZoneOffset; // uint8
            public FrescoFileUtilities.DalriRioFollowPhotocellMode FollowPhotocellMode; // uint8
        }
        #endregion
    }
}
