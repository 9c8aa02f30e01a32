/*
 * Reads and writes the Dmx.bin file that lists the DMX devices on one controller: a one-byte
 * format version, a 16-bit record size, then a run of fixed-size records. ReadBinary turns each
 * record into a DMXModel, registers it with the system data through AddOutputForDmx, creates any
 * missing zone it names, and adds a new HardwareNode under the controller's DMX bus node.
 * WriteBinary walks the same tree in reverse: DMX bus nodes under a ZENROTRO controller, their
 * DMXDevice children, and one record per output view model that the system data returns for each
 * device. Both sides use FirmwareDMXOutputStruct as the record layout. Bytes past that layout are
 * kept in each model's UndefinedData, so longer records survive a round trip.
 */
using System;
using System.Linq;
using System.IO;
using System.Runtime.InteropServices;
using PC_Config_Software.Utility;
using PC_Config_Software.HardwareModels;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.LibraryLoaders;
using PC_Config_Software.Zone;
using PC_Config_Software.App;
using NLog;

namespace PC_Config_Software.BinaryConverters.DmxDevices
{
    /// <summary>
    /// DMX device binary converter.
    /// </summary>
    public static class DmxDeviceBinaryVer2
    {
        #region Variables
        /// <summary>
        /// Written as the first byte of the file, and ReadBinary refuses any file whose first byte
        /// differs, so changing this value makes files already written with it unreadable here.
        /// </summary>
        private const byte ConverterVersion = 2;

        /// <summary>
        /// Used only to warn when a record names a zone that does not exist yet.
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

            // This check runs before the file is looked at, so a null controller returns false
            // even when no file exists.
            if (controllerNode == null)
            {
                // No controller node
                ErrorHandler.ErrorMessage("Error locating the controller that the DMX device is attached to.", ErrorTypes.FileError, System.Reflection.MethodBase.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Error);
                return false;
            }

            FirmwareDMXOutputStruct fileData;
            // Counts every record read so far, including ones later skipped for a bad CRC or an
            // unknown fixture, so error messages give a record's position in the file.
            ushort recordNumber = 0;

            // A missing file, an empty file, a version mismatch and a read error all return false,
            // so the result alone does not tell them apart.
            if (!File.Exists(fileFullPath))
            {
                return false;
            }

            try
            {
                // Load the library
                DeviceDMXLibrary library = DeviceDMXLibrary.ReadLibrary();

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
                    if (versionNumber != ConverterVersion)
                    {
                        ErrorHandler.ErrorMessage($"The DMX device file version is {versionNumber}, expecting {ConverterVersion}.", ErrorTypes.IncompatibleVersion, System.Reflection.MethodBase.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Error);
                        return false;
                    }

                    // Get the expected size
                    var expectedFileSize = reader.ReadInt16();
                    // With Pack = 1 the struct is 2+4+4+2+2 = 14 bytes. The size in the file
                    // header leaves out the 2-byte CRC, so a plain record has a header size of 12
                    // and takes 14 bytes on disk.
                    var expectedReadSize = Marshal.SizeOf(typeof(FirmwareDMXOutputStruct));
                    // A header size below 12, including any negative Int16, leaves too few bytes
                    // to fill the struct, so the whole file is refused. A larger value is allowed,
                    // and the extra bytes are kept as undefined data.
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
                        // A short read means the file ends mid-record. The loop stops, every
                        // record already added is kept, and the method still returns true.
                        if (bytes.Length < expectedFileSize + 2)
                        {
                            ErrorHandler.ErrorMessage("Incomplete record in DMX output file after record #" + recordNumber, ErrorTypes.CorruptedData, System.Reflection.MethodBase.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Error);
                            break;
                        }

                        // Allocate some memory handle for the data
                        var bufferHandle = GCHandle.Alloc(bytes, GCHandleType.Pinned);

                        // Get the object
                        fileData = (FirmwareDMXOutputStruct)Marshal.PtrToStructure(bufferHandle.AddrOfPinnedObject(), typeof(FirmwareDMXOutputStruct));
                        // The pin only has to last while the struct is copied out of the array, so
                        // it is released right away.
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
                                // A record with a bad CRC is skipped entirely: no zone is created
                                // and no device is added. A stored CRC of 0 bypasses this check.
                                continue;
                            }
                        }

                        // Create a Zone if it doesn't already exist.
                        if (fileData.Zone != UInt32.MaxValue && fileData.Zone != UInt16.MaxValue && systemData.Zones.GetZone(fileData.Zone) == null)
                        {
                            // Zone values equal to UInt32.MaxValue or UInt16.MaxValue never get a
                            // zone here, yet they are still copied to the output's ZoneId below.
                            // Any other unknown id, for example 7, gets a new zone named "Zone 7".
                            Log.Warn(String.Format("No zone with Id {0} was found for DMX Id {1}. Creating a new one", fileData.Zone, fileData.DMXId));
                            var zone = new ZoneModel(fileData.Zone, "Zone " + fileData.Zone.ToString());
                            systemData.Zones.AddZone(zone, true);
                        }

                        // A fixture id of 0 produces no device, so only the zone step above runs
                        // for such a record.
                        if (fileData.DMXFixtureId != 0)
                        {
                            // lookup the module
                            DeviceDMXLibraryNode device = library.GetNodeByModelId(fileData.DMXFixtureId);
                            // An id missing from the DMX library skips this record with an error,
                            // and reading carries on with the next one.
                            if (device == null)
                            {
                                ErrorHandler.ErrorMessage("Error looking up DMX record for id" + fileData.DMXFixtureId + ".", ErrorTypes.FileError, System.Reflection.MethodBase.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Error);
                                continue;
                            }

                            // Load the data
                            DMXModel output = new DMXModel(device, controllerNode.DataObject.NetworkId, controllerNode.DataObject.ControllerId, (int)FrescoFileUtilities.DecodeDMXObjectId(fileData.DMXId))
                            {
                                StartAddress = (short)fileData.StartSlot,
                                Universe = FrescoFileUtilities.DecodeDMXUniverseId(fileData.DMXId)
                            };
                            // The zone is stored on the view model returned by AddOutputForDmx,
                            // not on the DMXModel. StartSlot is narrowed to short, and DMXId is
                            // split into object id and universe by the two decode helpers.
                            systemData.AddOutputForDmx(output, device).ZoneId = fileData.Zone;

                            // Check if undefined data present
                            if (expectedFileSize > (expectedReadSize - 2))
                            {
                                // It is, assign it now
                                int sizeOfData = expectedFileSize - (expectedReadSize - 2);
                                // For example, a header size of 16 gives 18-byte records, and 16 -
                                // 12 = 4 extra bytes are copied from offset 14, just past the
                                // struct and its CRC, so WriteBinary can write them back
                                // unchanged.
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
                            // The device goes under the first DMX bus node found. If the
                            // controller has none, the output stays in the system data but gets no
                            // node in the hardware tree.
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
                // Only IOException is caught here; any other exception type propagates to the
                // caller.
                ErrorHandler.ErrorMessage("Error loading DMX device file (" + fileFullPath + ").",
                    ErrorTypes.FileError, System.Reflection.MethodBase.GetCurrentMethod().Name, ex, System.Diagnostics.TraceEventType.Error);
                return false;
            }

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
            string fileFullPath = Path.Combine(path, "Dmx.bin");
            // Counts records written, not devices: one device with two output view models adds 2.
            int objectCounter = 0;

            // Initialize the object
            FirmwareDMXOutputStruct exportData = new FirmwareDMXOutputStruct();

            try
            {
                // Creates the target folder if needed; FileMode.Create then replaces any existing
                // Dmx.bin.
                Directory.CreateDirectory(path);
                using (BinaryWriter writer = new BinaryWriter(File.Open(fileFullPath, FileMode.Create)))
                {
                    // Write out the version
                    writer.Write(ConverterVersion);

                    // Calculate the number bytes the original file had and then add the extra datasize to it
                    short stdLength = (short)(Marshal.SizeOf(typeof(FirmwareDMXOutputStruct)) - 2);
                    // Header size = 12 + extraDataSize, for example 16 when extraDataSize is 4.
                    // Each record then takes 18 bytes, which matches what ReadBinary expects.
                    writer.Write((Int16)(stdLength + extraDataSize));

                    // Only a ZENROTRO controller yields records. For any other node the count
                    // stays zero, so the file is written with just its header and then deleted.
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
                                            // Every output view model of the same device writes
                                            // the same id, fixture and start slot; only the zone
                                            // differs between its records.
                                            exportData.DMXId = FrescoFileUtilities.EncodeDMXId((uint)output.DeviceId, output.Universe);
                                            exportData.Zone = dmxOutputViewModel.ZoneId;
                                            exportData.DMXFixtureId = Convert.ToUInt16(output.LibraryKey);
                                            exportData.StartSlot = (ushort)output.StartAddress;

                                            // Copy to bytes to calculate CRC
                                            byte[] bytes = new byte[Marshal.SizeOf((exportData).GetType()) + extraDataSize];
                                            // The array is pinned so the struct can be marshalled
                                            // straight into its first 14 bytes, with the extra
                                            // bytes following at offset 14.
                                            var bufferHandle = GCHandle.Alloc(bytes, GCHandleType.Pinned);

                                            // Marshal data to array of bytes
                                            Marshal.StructureToPtr(exportData, bufferHandle.AddrOfPinnedObject(), true);
                                            // Undefined data is cut to extraDataSize. If it is
                                            // shorter or null, the rest of the tail stays zero.
                                            if (output.UndefinedData != null)
                                            {
                                                // Copy data to the array
                                                System.Buffer.BlockCopy(output.UndefinedData, 0, bytes, Marshal.SizeOf((exportData).GetType()),
                                                        Math.Min(output.UndefinedData.Length, extraDataSize));
                                            }

                                            // The CRC is taken over the marshalled bytes, and the
                                            // struct is then marshalled again so that the stored
                                            // CRC16 field carries that value.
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

                // A file with no records would hold only the header, so it is removed, and a
                // return of 0 then means no Dmx.bin is left.
                if (objectCounter == 0)
                {
                    File.Delete(fileFullPath);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorMessage("Error loading output file (" + fileFullPath + ").",
                ErrorTypes.FileError, System.Reflection.MethodBase.GetCurrentMethod().Name, ex, System.Diagnostics.TraceEventType.Error);
                // Unlike ReadBinary, every exception type is caught here and turned into -1.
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
            /// Comes first in each record. ReadBinary skips the check when this is 0.
            /// </summary>
            public ushort CRC16;
            /// <summary>
            /// Packed by EncodeDMXId from the device id and universe; ReadBinary splits it again
            /// with the two decode helpers.
            /// </summary>
            public uint DMXId;
            /// <summary>
            /// Copied from and back to the output view model's ZoneId.
            /// </summary>
            public uint Zone;
            /// <summary>
            /// Holds the library model key, written through Convert.ToUInt16 of LibraryKey. On
            /// read, 0 means no device is created.
            /// </summary>
            public ushort DMXFixtureId;
            /// <summary>
            /// Holds the start address, which is read back as a short.
            /// </summary>
            public ushort StartSlot;
        }
        #endregion
    }
}
