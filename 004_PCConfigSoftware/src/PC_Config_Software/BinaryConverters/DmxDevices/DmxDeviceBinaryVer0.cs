/*
 * Reads and writes the version-0 layout of Dmx.bin: one version byte followed by fixed 14-byte
 * records, each describing one DMX output of a device on a controller's DMX bus. ReadBinary turns
 * each valid record into a DMXModel built from its DeviceDMXLibrary entry. It registers the output
 * with the system data, creates any missing zone and places the device under the controller's
 * first DMX bus. WriteBinary walks the same tree shape the other way and emits one record per
 * output. The record layout and the DMX id encode and decode helpers must therefore stay in step
 * between the two.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using NLog;
using PC_Config_Software.App;
using PC_Config_Software.HardwareModels;
using static PC_Config_Software.HardwareModels.ControllerModel;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.LibraryLoaders;
using PC_Config_Software.Outputs.ViewModel;
using PC_Config_Software.Utility;
using PC_Config_Software.Zone;

namespace PC_Config_Software.BinaryConverters.DmxDevices
{
    #pragma warning disable 0169
    public static class DmxDeviceBinaryVer0
    {
        private static Logger Log { get; } = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Written as the first byte of the file and required to match on read.
        /// </summary>
        private const byte ConverterVersion = 0;

        /// <summary>
        /// Pack = 1 gives an on-disk size of 2+4+4+2+2 = 14 bytes with no padding; the field order
        /// is the record's byte order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FirmwareDMXOutputStruct
        {
            /// <summary>
            /// Zero marks a record to be skipped; otherwise it must equal the CRC computed from the
            /// record bytes.
            /// </summary>
            public UInt16 CRC16;
            /// <summary>
            /// Packs the device id and the universe; FrescoFileUtilities encodes and decodes both.
            /// </summary>
            public UInt32 DMXId;
            public UInt32 Zone;
            public UInt16 DMXFixtureId;
            public UInt16 StartSlot;
        }

        #region Read Binary
        /// <summary>
        /// Returns false when the controller is null, the file is missing or empty, the version
        /// byte differs, or an IOException occurs; other exceptions are not caught here. A bad
        /// record is reported and skipped while the rest still load.
        /// </summary>
        internal static bool ReadBinary(string path, HardwareNode controllerNode, SystemDataModel systemData)
        {
            string binaryFile = Path.Combine(path, "Dmx.bin");
            if (controllerNode == null)
            {
                ErrorHandler.ErrorMessage("Error locating the controller that the DMX device is attached to.", ErrorTypes.FileError, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            if (!File.Exists(binaryFile))
                return false;

            FirmwareDMXOutputStruct bin;
            ushort deviceId = 0;
            try
            {
                DeviceDMXLibrary library = DeviceDMXLibrary.ReadLibrary();
                using (BinaryReader Reader = new BinaryReader(File.Open(binaryFile, FileMode.Open, FileAccess.Read)))
                {
                    if (Reader.BaseStream.Length < 1)
                        return false;
                    var binFileVersion = Reader.ReadByte(); // Converter Version
                    if (binFileVersion != ConverterVersion)
                    {
                        ErrorHandler.ErrorMessage("The DMX device file version is " + binFileVersion + ", expecting " + ConverterVersion + ".", ErrorTypes.IncompatibleVersion, System.Reflection.MethodBase.GetCurrentMethod().Name);
                        return false;
                    }

                    // Records follow the version byte back to back. A 43-byte file is 1 + 3 × 14,
                    // so it yields three records. A trailing partial record is reported and ends
                    // the loop.
                    while (Reader.BaseStream.Position != Reader.BaseStream.Length)
                    {
                        var size = Marshal.SizeOf(typeof(FirmwareDMXOutputStruct));
                        byte[] data = Reader.ReadBytes(size);
                        if (data.Length != size)
                        {
                            ErrorHandler.ErrorMessage("Incomplete record #" + (deviceId + 1) + " in DMX output file.", ErrorTypes.CorruptedData, System.Reflection.MethodBase.GetCurrentMethod().Name);
                            break;
                        }
                        // The buffer is pinned so PtrToStructure can read it as the packed struct,
                        // then released at once.
                        GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
                        bin = (FirmwareDMXOutputStruct)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(FirmwareDMXOutputStruct));
                        handle.Free();
                        // deviceId counts every record, including skipped ones, so error messages
                        // give the record's position in the file.
                        ++deviceId;

                        if (bin.CRC16 != 0)
                        {
                            if (bin.CRC16 != FrescoFileUtilities.GetCRC16(data))
                            {
                                ErrorHandler.ErrorMessage("Error in CRC calculation in DMX output file for record #" + deviceId, ErrorTypes.CorruptedData, System.Reflection.MethodBase.GetCurrentMethod().Name);
                                continue;
                            }

                            // uint.MaxValue and ushort.MaxValue both mean no zone. Any other
                            // unknown id gets a new zone, so zone 5 becomes "Zone 5".
                            if (bin.Zone != uint.MaxValue && bin.Zone != ushort.MaxValue && systemData.Zones.GetZone(bin.Zone) == null)
                            {
                                Log.Warn($"No zone with Id {bin.Zone} was found for DMX Id {bin.DMXId}. Creating a new one");
                                var newZone = new ZoneModel(bin.Zone, $"Zone {bin.Zone}");
                                systemData.Zones.AddZone(newZone, true);
                            }

                            // A fixture id of 0 leaves no device to create, so the record is
                            // passed over without an error.
                            if (bin.DMXFixtureId != 0)
                            {
                                DeviceDMXLibraryNode entry = library.GetNodeByModelId(bin.DMXFixtureId);
                                if (entry == null)
                                {
                                    ErrorHandler.ErrorMessage("Error looking up DMX record for id" + bin.DMXFixtureId + ".", ErrorTypes.FileError, System.Reflection.MethodBase.GetCurrentMethod().Name);
                                    continue;
                                }
                                // The network and controller ids come from the owning controller;
                                // only the device id and the universe come from the record.
                                DMXModel dmx = new DMXModel(entry, controllerNode.DataObject.NetworkId, controllerNode.DataObject.ControllerId, (int)FrescoFileUtilities.DecodeDMXObjectId(bin.DMXId))
                                {
                                    StartAddress = (short)bin.StartSlot,
                                    Universe = FrescoFileUtilities.DecodeDMXUniverseId(bin.DMXId)
                                };

                                var dmxOutput = systemData.AddOutputForDmx(dmx, entry);
                                dmxOutput.ZoneId = bin.Zone;
                                var hwNode = new HardwareNode(dmx);
                                // The device goes under the first DMX bus found. If the controller
                                // has none, the output stays registered but the device is not
                                // added to the hardware tree.
                                foreach (HardwareNode busNode in controllerNode.Nodes)
                                {
                                    if (busNode.NodeType == Constants.HardwareNodeType.Bus && busNode.DataObject.Bus == Constants.BusTypes.DMX)
                                    {
                                        systemData.HardwareNodes.AddHardwareNode(busNode, hwNode);
                                        break;
                                    };
                                }
                            }
                        }
                    }
                }
            }
            catch (IOException e)
            {
                ErrorHandler.ErrorMessage("Error loading DMX device file (" + binaryFile + ").", ErrorTypes.FileError, System.Reflection.MethodBase.GetCurrentMethod().Name, e);
                return false;
            }
            return true;
        }

        #endregion

        #region Write Binary

        /// <summary>
        /// Writes one record per output of each DMX device on each DMX bus of an ZENROTRO controller,
        /// and returns the record count or -1 on error.
        /// </summary>
        internal static int WriteBinary(string path, HardwareNode controllerNode, SystemDataModel systemData)
        {
            string binaryFile = Path.Combine(path, "Dmx.bin");
            // Counts the records written; a count of zero deletes the file so no Dmx.bin is left
            // behind.
            int ledId = 0;
            FirmwareDMXOutputStruct bin = new FirmwareDMXOutputStruct();
            try
            {
                // Creates the output folder if needed; this has no effect when the folder already
                // exists.
                Directory.CreateDirectory(path);
                using (BinaryWriter Writer = new BinaryWriter(File.Open(binaryFile, FileMode.Create)))
                {
                    Writer.Write(ConverterVersion);      // Converter Version
                    // Any other controller type writes only the version byte, and the file is then
                    // deleted as empty.
                    if (controllerNode.NodeType == Constants.HardwareNodeType.ZENROTROController)
                    {
                        foreach (HardwareNode child in controllerNode.Nodes)
                        {
                            if (child.NodeType == Constants.HardwareNodeType.Bus && child.DataObject.Bus == Constants.BusTypes.DMX)
                            {
                                foreach (HardwareNode grandChild in child.Nodes)
                                {
                                    if (grandChild.NodeType == Constants.HardwareNodeType.DMXDevice)
                                    {
                                        DMXModel sendDMX = (DMXModel)grandChild.DataObject;
                                        // Each output of a device becomes its own record, so the
                                        // device fields repeat and only the zone differs between
                                        // them.
                                        foreach (OutputViewModel item in systemData.Outputs.GetOutputs(sendDMX))
                                        {
                                            bin.DMXId = FrescoFileUtilities.EncodeDMXId((uint)sendDMX.DeviceId, sendDMX.Universe);
                                            bin.Zone = item.ZoneId;
                                            // A library key that cannot convert to a 16-bit value
                                            // throws here; the catch below handles it and the
                                            // method returns -1.
                                            bin.DMXFixtureId = Convert.ToUInt16(sendDMX.LibraryKey);
                                            bin.StartSlot = (UInt16)sendDMX.StartAddress;

                                            // Marshals the struct, computes the CRC from those
                                            // bytes, then marshals again so the stored record
                                            // carries the CRC.
                                            byte[] data = new byte[Marshal.SizeOf(bin.GetType())];
                                            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
                                            Marshal.StructureToPtr(bin, handle.AddrOfPinnedObject(), true);
                                            bin.CRC16 = FrescoFileUtilities.GetCRC16(data);
                                            Marshal.StructureToPtr(bin, handle.AddrOfPinnedObject(), true);
                                            Writer.Write(data, 0, data.Length);
                                            handle.Free();
                                            ledId++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The IO front end treats a missing Dmx.bin as nothing to load, which matches a
                // write that produced no records.
                if (ledId == 0)
                    File.Delete(binaryFile);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorMessage("Error loading output file (" + binaryFile + ").", ErrorTypes.FileError, System.Reflection.MethodBase.GetCurrentMethod().Name, e);
                return -1;
            }

            return ledId;
        }
        #endregion
    }
}
