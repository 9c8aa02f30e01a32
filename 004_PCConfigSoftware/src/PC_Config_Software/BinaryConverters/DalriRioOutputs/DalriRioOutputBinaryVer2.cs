/*
 * Converts lighting-output settings between the in-memory system model and a fixed-layout binary
 * file, one record per output. The file starts with a version byte and a 16-bit record length,
 * followed by records that each begin with a 16-bit CRC and a packed struct, then any extra bytes.
 * ReadBinary walks the records, finds each output on the controller or on an attached device, and
 * copies zone and type-specific values into that output's view model, creating zones it does not
 * know. WriteBinary gathers outputs from the same devices and passes each to WriteOutput, which
 * builds, checksums and writes the record.
 */
using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Reflection;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Outputs.ViewModel;
using PC_Config_Software.Utility;
using NLog;
using static PC_Config_Software.Utility.Constants;
using static PC_Config_Software.Utility.FrescoFileUtilities;
using static PC_Config_Software.Utility.ErrorHandler;
using PC_Config_Software.App;
using PC_Config_Software.Zone;

namespace PC_Config_Software.BinaryConverters.DalriRioOutputs
{
    public static class DalriRioOutputBinaryVer2
    {
        #region Private Fields

        /// <summary>
        /// Written as the first byte of every file; reading rejects files with a lower version but
        /// accepts higher ones, reading only the fields known here.
        /// </summary>
        private const byte ConverterVersion = 2;

        #endregion

        #region Private Structures

        /// <summary>
        /// Explicit offsets pack the record with no padding; the CRC occupies the first two bytes,
        /// so the header record length written and checked elsewhere is the struct size minus 2.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Pack = 1)]
        internal struct FirmwareDalriRioOutputStruct
        {
            [FieldOffset(0)]
            public UInt16 CRC16;
            [FieldOffset(2)]
            public UInt32 InputOutputId;          // Main NIC Type and ID (Input for switch, pir and photocell, output for dimming, relay)
            /// <summary>
            /// Decides which of the overlapping fields at offset 11 is meaningful, both when
            /// reading and when writing.
            /// </summary>
            [FieldOffset(6)]
            public FirmwareOutputType OutputType;          // Dimmer, relay, shade
            [FieldOffset(7)]
            public UInt32 Zone;                // The zone this goes to
            /// <summary>
            /// The relay, dimmer, shade-serial and AV-threshold fields all start at offset 11 and
            /// share the same bytes, so only the one selected by OutputType carries data.
            /// </summary>
            [FieldOffset(11)]
            public FirmwareDalriRioRelayOutput DalririoRelay;
            [FieldOffset(11)]
            public FirmwareDalriRioDimmerOutput DalririoDimmer;
            [FieldOffset(11)]
            public UInt32 ShadeSerial;          // Serial of the shade this is connected to
            [FieldOffset(11)]
            public UInt32 AVThreshold;          // Threshold for AV outputs
        }

        /// <summary>
        /// Sequential, byte-packed so its size, including the trailing pad, is fixed within the
        /// union at offset 11.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FirmwareDalriRioRelayOutput
        {
            public FirmwareDalriRioRelayType RelayType;
            public byte Threshhold;
            public UInt32 Pad1;
        }

        /// <summary>
        /// Byte-packed so the dimmer settings sit at fixed offsets from offset 11 in the record.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FirmwareDalriRioDimmerOutput
        {
            public FirmwareDalriRioDimmerCurve DimmerCurve;
            public byte HighSet;
            public byte LowSet;
            public DalriRioDualZoneOffset DualZoneOffset;
            public DalriRioFollowPhotocellMode FollowPhotocellMode;
            public DalriRioDimmingRateType DimmingRate;
        }

        #endregion

        /// <summary>
        /// Used for conditions that skip a record without failing the whole load.
        /// </summary>
        private static Logger Log { get; } = LogManager.GetCurrentClassLogger();

        #region Loading Functions

        /// <summary>
        /// Returns false for a missing controller, missing or empty file, old version, short header
        /// length, incomplete record, an output index the device lacks, or an IOException; records
        /// that are blank, fail the CRC or name an unattached device are skipped and loading
        /// continues.
        /// </summary>
        internal static bool ReadBinary(string pathAndFileName, HardwareNode controllerNode, SystemDataModel systemData)
        {
            UInt16 recordNumber = 0;
            OutputViewModel output = null;

            // Checked before the file is touched, because every record must be attached to this
            // node or its devices.
            if (controllerNode == null)
            {
                ErrorMessage("Controller is missing.", ErrorTypes.MissingData, MethodBase.GetCurrentMethod().Name);
                return false;
            }

            // A missing file returns false without an error message, unlike the other failures.
            if (!File.Exists(pathAndFileName))
            {
                return false;
            }

            try
            {
                using (BinaryReader br = new BinaryReader(File.Open(pathAndFileName, FileMode.Open, FileAccess.Read)))
                {
                    // A file of exactly one byte passes this check but ReadInt16 then throws
                    // EndOfStreamException, which is an IOException and so ends in the catch
                    // below.
                    if (br.BaseStream.Length < 1)
                    {
                        return false;
                    }

                    // Only versions below ConverterVersion are refused; a file from a newer writer
                    // is read with this layout.
                    byte version = br.ReadByte();
                    if (version < ConverterVersion)
                    {
                        ErrorMessage("The Outputs file version is " + version + ", expecting " + ConverterVersion + ".", ErrorTypes.IncompatibleVersion, MethodBase.GetCurrentMethod().Name);
                        return false;
                    }
                    // Length of each record's data excluding its 2-byte CRC, as written by
                    // WriteBinary (struct size minus 2 plus any extra data size).
                    short extraDataFieldLength = br.ReadInt16();

                    int structLength = Marshal.SizeOf(typeof(FirmwareDalriRioOutputStruct));
                    // Guarantees every record buffer is at least as long as the struct, so the
                    // PtrToStructure call below never reads past the array.
                    if (extraDataFieldLength < structLength - 2)
                    {
                        ErrorMessage("The Outputs file record length is " + extraDataFieldLength + ", expecting at least " + (structLength - 2) + ".", ErrorTypes.CorruptedData, MethodBase.GetCurrentMethod().Name);
                        return false;
                    }

                    // Records are read back to back until the stream ends exactly on a record
                    // boundary; a partial final record is caught by the length check.
                    while (br.BaseStream.Position != br.BaseStream.Length)
                    {
                        recordNumber++;
                        // Read record adding 2 bytes for CRC
                        byte[] data = br.ReadBytes(extraDataFieldLength + 2);
                        // ReadBytes returns fewer bytes at end of stream instead of throwing, so a
                        // short array means the file was truncated.
                        if (data.Length < extraDataFieldLength + 2)
                        {
                            ErrorMessage("Incomplete record #" + recordNumber + " in output file.", ErrorTypes.CorruptedData, MethodBase.GetCurrentMethod().Name);
                            return false;
                        }

                        // The array is pinned so its address stays fixed while the struct is
                        // copied out, and freed straight after.
                        GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
                        FirmwareDalriRioOutputStruct dalriRioOutput = (FirmwareDalriRioOutputStruct)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(FirmwareDalriRioOutputStruct));
                        handle.Free();

                        // A zero id, the Invalid type or a zero CRC marks a record with nothing to
                        // load, so it is skipped before the CRC is checked.
                        if (dalriRioOutput.InputOutputId == 0 || 
                            dalriRioOutput.OutputType == FirmwareOutputType.Invalid ||
                            dalriRioOutput.CRC16 == 0)
                        {
                            // Empty record, or device is not wired
                            continue;
                        }

                        // A CRC mismatch only skips this record and reports it; later records are
                        // still loaded.
                        if ( dalriRioOutput.CRC16 != FrescoFileUtilities.GetCRC16(data))
                        {
                            ErrorMessage("Error in CRC calculation in output file for record #" + recordNumber, ErrorTypes.CorruptedData, MethodBase.GetCurrentMethod().Name);
                            continue;
                        }

                        // The 32-bit id packs both the device number and the output index; the
                        // index is matched against OutputViewModel.Index below.
                        uint index = DecodeObjectId(dalriRioOutput.InputOutputId);
                        byte deviceId = DecodeDeviceId(dalriRioOutput.InputOutputId);

                        // Get the device and the proper output
                        HardwareNode device;
                        // On a cluster controller the ID selects an attached dalriRio device. Other
                        // controller types own their outputs directly, so the device part of the
                        // ID is not used to look anything up.
                        if (controllerNode.NodeType == HardwareNodeType.ZENROTROController)
                        {
                            // The device part of the id picks which attached dalriRio device owns
                            // this output.
                            device = controllerNode.GetAttachedDevice(BusTypes.dalriRio, deviceId);
                        }
                        else
                        {
                            // AVI, BSTAT are the devices themselves
                            device = controllerNode;
                        }

                        // Skipping here lets a file written for more devices load onto a tree that
                        // has fewer attached.
                        if (device == null)
                        {
                            // Device is not attached
                            Log.Warn("Cannot locate the device to attach the output record to.");
                            continue;
                        }

                        // Reset per record so a match from an earlier record cannot be reused when
                        // no output has this index.
                        output = null;
                        foreach (OutputViewModel o in systemData.Outputs.GetOutputs(device.DataObject)) 
                        {
                            if (o.Index == index)
                            {
                                output = o;
                                break;
                            }
                        }

                        // Unlike the skip cases above, this ends the whole load with false;
                        // outputs already updated by earlier records stay changed.
                        if (output == null)
                        {
                            ErrorMessage("Found an output for the " + device.Text + " device that can not be attached "
                                + "since the device does not have an input #" + index, ErrorTypes.CorruptedData, MethodBase.GetCurrentMethod().Name);
                            return false;
                        }

                        // If the zone is not known (this is possible if xml file is missing), add it as required.
                        if (dalriRioOutput.Zone != uint.MaxValue && dalriRioOutput.Zone != 65535 && systemData.Zones.GetZone(dalriRioOutput.Zone) == null)
                        {
                            // Both uint.MaxValue and 65535 mean no zone, so neither is created;
                            // for example Zone 12 with no existing zone gets a new zone named
                            // "Zone 12".
                            Log.Warn($"No zone with Id {dalriRioOutput.Zone} was found for dalriRio Output Id {dalriRioOutput.InputOutputId}. Creating a new one");

                            ZoneModel newZone = new ZoneModel(dalriRioOutput.Zone, "Zone " + dalriRioOutput.Zone);
                            systemData.Zones.AddZone(newZone, true);
                        }

                        // Both no-zone encodings are stored as 65535, so a value read as
                        // uint.MaxValue is written back later as 65535.
                        if (dalriRioOutput.Zone == uint.MaxValue || dalriRioOutput.Zone == 65535)
                        {
                            output.ZoneId = 65535;
                        }
                        else
                        {
                            output.ZoneId = dalriRioOutput.Zone;
                        }
                        
                        // Only the fields for the stored type are copied; the other union views
                        // hold the same bytes read differently and are ignored.
                        switch (dalriRioOutput.OutputType)
                        {
                            case FirmwareOutputType.DalririoRelay:
                                output.Threshold = dalriRioOutput.DalririoRelay.Threshhold;
                                output.DalriRioRelay = dalriRioOutput.DalririoRelay.RelayType;
                                break;
                            case FirmwareOutputType.DalririoDimmer:
                            case FirmwareOutputType.DalririoLowVoltageDimmer:
                                output.HighSet = dalriRioOutput.DalririoDimmer.HighSet;
                                output.LowSet = dalriRioOutput.DalririoDimmer.LowSet;
                                output.DalriRioDimmerCurve = dalriRioOutput.DalririoDimmer.DimmerCurve;
                                output.DualZoneOffset = dalriRioOutput.DalririoDimmer.DualZoneOffset;
                                output.FollowPhotocellMode = dalriRioOutput.DalririoDimmer.FollowPhotocellMode;
                                output.DimmerRateType = dalriRioOutput.DalririoDimmer.DimmingRate;
                                break;
                            case FirmwareOutputType.Shade:
                                output.AvSerial = dalriRioOutput.ShadeSerial;
                                break;
                            case FirmwareOutputType.AV:
                                output.Threshold = (int)dalriRioOutput.AVThreshold;
                                break;
                            // An unknown type is reported but the record still keeps the zone
                            // already assigned above and any extra data below.
                            default:
                                ErrorMessage("Unplanned output type found, type value is " + dalriRioOutput.OutputType + ".", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name);
                                break;
                        }

                        // Copy any data beyond the known struct.
                        if(extraDataFieldLength > structLength - 2) // Skip the CRC length
                        {
                            // Extra bytes start right after the struct, at offset structLength in
                            // the buffer; for example a header length of structLength + 2 gives 4
                            // extra bytes copied from data[structLength] onward.
                            int undefinedDataLength = extraDataFieldLength - (structLength - 2);
                            output.UndefinedData = new byte[undefinedDataLength];
                            Buffer.BlockCopy(data, structLength, output.UndefinedData, 0, undefinedDataLength);
                        }
                        else if (CreatePhatFiles)
                        {
                            // With CreatePhatFiles set and no extra bytes in the file, the output
                            // gets this fixed 9-byte array as its extra data instead, so a later
                            // write includes it up to the extra data size.
                            output.UndefinedData = new byte[] { 0x50, 0x68, 0x61, 0x74, 0x20, 0x46, 0x69, 0x6c, 0x65 };
                        }
                    }
                }
            }
            catch (IOException ex)
            {
                ErrorMessage("Error loading output file (" + pathAndFileName + ").", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, ex);
                return false;
            }
            // True even when some records were skipped for CRC errors, blank contents or missing
            // devices.
            return true;
        }

        #endregion

        #region Writing Functions

        /// <summary>
        /// Returns the number of records written, or -1 on an IOException; when no record is
        /// written the file is deleted, so callers should not expect it to exist after a 0 return.
        /// </summary>
        internal static int WriteBinary(string pathAndFileName, HardwareNode clusterControllerNode, UInt16 extraDataSize, SystemDataModel systemData)
        {
            int numberRecordsWritten = 0;

            try
            {
                // Creates the target folder first, since File.Open with FileMode.Create does not
                // create missing directories.
                Directory.CreateDirectory(Path.GetDirectoryName(pathAndFileName));

                using (BinaryWriter bw = new BinaryWriter(File.Open(pathAndFileName, FileMode.Create), Encoding.ASCII))
                {
                    // File version and data length
                    bw.Write(ConverterVersion);
                    // The 2 bytes removed are the CRC, matching the check ReadBinary makes against
                    // structLength - 2.
                    short dataLength = (short)((Marshal.SizeOf(typeof(FirmwareDalriRioOutputStruct)) - 2));
                    // Each record written by WriteOutput is therefore this length plus 2 bytes,
                    // the struct size plus extraDataSize.
                    bw.Write((short)(dataLength + extraDataSize));

                    // Only dalriRio devices on dalriRio buses are written for a cluster controller.
                    // Other controller types are not handled and produce an empty file, which is
                    // then deleted.
                    if (clusterControllerNode.NodeType == HardwareNodeType.ZENROTROController)
                    {
                        // Only child nodes that are dalriRio buses are searched, and only
                        // DalriRioDevice nodes on them contribute records.
                        foreach (HardwareNode bus in clusterControllerNode.Nodes)
                        {
                            if (bus.NodeType == HardwareNodeType.Bus && bus.DataObject.Bus == BusTypes.dalriRio)
                            {
                                foreach (HardwareNode node in bus.Nodes)
                                {
                                    if (node.NodeType == HardwareNodeType.DalriRioDevice)
                                    {
                                        numberRecordsWritten += WriteOutput(bw, node, extraDataSize, systemData);
                                    }
                                }
                            }
                        }
                    }
                    else if (clusterControllerNode.NodeType == HardwareNodeType.AVIController || clusterControllerNode.NodeType == HardwareNodeType.Button_Station)
                    {
                        // AVI controllers and button stations hold their outputs on the controller
                        // node itself, so no bus walk is needed.
                        numberRecordsWritten += WriteOutput(bw, clusterControllerNode, extraDataSize, systemData);
                    }
                }

                // The header is always written, so a file with no records is deleted instead of
                // being left holding only the header.
                if (numberRecordsWritten == 0)
                {
                    File.Delete(pathAndFileName);
                }
            }
            catch (IOException ex)
            {
                ErrorMessage("Error writing version 1 output binary file (" + pathAndFileName + ").", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, ex);
                return -1;
            }
            return numberRecordsWritten;
        }

        /// <summary>
        /// Writes one record per output returned for the node and returns how many were written;
        /// the struct is built once and reused across all of them.
        /// </summary>
        private static int WriteOutput(BinaryWriter bw, HardwareNode node, int extraDataLength, SystemDataModel systemData)
        {
            int numberRecordsWritten = 0;
            FirmwareDalriRioOutputStruct dalriRioOutput = new FirmwareDalriRioOutputStruct();

            foreach (OutputViewModel o in systemData.Outputs.GetOutputs(node.DataObject))
            {
                // AVI controllers store the bare output index as the id; other nodes combine the
                // device id and index, which ReadBinary splits with DecodeDeviceId and
                // DecodeObjectId.
                if (node.NodeType == HardwareNodeType.AVIController)
                {
                    dalriRioOutput.InputOutputId = o.Index;
                }
                else
                {
                    // The device id is cast to byte, so only its low 8 bits are encoded.
                    dalriRioOutput.InputOutputId = FrescoFileUtilities.EncodeInputOutputId((byte)o.DeviceId, o.Index);
                }

                // Written unchanged, so a no-zone value of 65535 is stored as 65535.
                dalriRioOutput.Zone = o.ZoneId;

                // Threshold, LowSet and HighSet are cast to byte here, so a value above 255 keeps
                // only its low 8 bits when written.
                if (o.OutputType == OutputTypeEnum.DalriRioRelay)
                {
                    dalriRioOutput.OutputType = FirmwareOutputType.DalririoRelay;
                    dalriRioOutput.DalririoRelay.RelayType = o.DalriRioRelay;
                    dalriRioOutput.DalririoRelay.Threshhold = (byte)o.Threshold;
                }
                else if (o.OutputType == OutputTypeEnum.DalriRioDimmer)
                {
                    dalriRioOutput.OutputType = FirmwareOutputType.DalririoDimmer;
                    dalriRioOutput.DalririoDimmer.DimmerCurve = o.DalriRioDimmerCurve;
                    dalriRioOutput.DalririoDimmer.LowSet = (byte)o.LowSet;
                    dalriRioOutput.DalririoDimmer.HighSet = (byte)o.HighSet;
                    dalriRioOutput.DalririoDimmer.DualZoneOffset = o.DualZoneOffset;
                    dalriRioOutput.DalririoDimmer.FollowPhotocellMode = o.FollowPhotocellMode;
                    dalriRioOutput.DalririoDimmer.DimmingRate = o.DimmerRateType;
                }
                else if (o.OutputType == OutputTypeEnum.DalriRioLowVoltageDimmer)
                {
                    dalriRioOutput.OutputType = FirmwareOutputType.DalririoLowVoltageDimmer;
                    dalriRioOutput.DalririoDimmer.DimmerCurve = o.DalriRioDimmerCurve;
                    dalriRioOutput.DalririoDimmer.LowSet = (byte)o.LowSet;
                    dalriRioOutput.DalririoDimmer.HighSet = (byte)o.HighSet;
                    dalriRioOutput.DalririoDimmer.DualZoneOffset = o.DualZoneOffset;
                    dalriRioOutput.DalririoDimmer.FollowPhotocellMode = o.FollowPhotocellMode;
                    dalriRioOutput.DalririoDimmer.DimmingRate = o.DimmerRateType;
                }
                else if (o.OutputType == OutputTypeEnum.ShadeOutput)
                {
                    dalriRioOutput.OutputType = FirmwareOutputType.Shade;
                    dalriRioOutput.ShadeSerial = o.AvSerial;
                }
                else if (o.OutputType == OutputTypeEnum.AviOutput)
                {
                    dalriRioOutput.OutputType = FirmwareOutputType.AV;
                    dalriRioOutput.AVThreshold = (uint)o.Threshold;
                }

                // The buffer holds the struct, CRC included, followed by the extra data area,
                // whose unused bytes stay zero.
                byte[] array = new byte[(Marshal.SizeOf(dalriRioOutput.GetType()) + extraDataLength)];

                GCHandle handle = GCHandle.Alloc(array, GCHandleType.Pinned);
                // The struct is marshalled once so the CRC can be computed over the finished
                // record bytes, including the extra data copied next.
                Marshal.StructureToPtr(dalriRioOutput, handle.AddrOfPinnedObject(), true);

                // Copy in additional data
                if (o.UndefinedData != null)
                {
                    // Extra data longer than the header's extra size is cut to fit, and shorter
                    // data leaves the remaining bytes zero.
                    Buffer.BlockCopy(o.UndefinedData, 0, array, Marshal.SizeOf(dalriRioOutput.GetType()), Math.Min(o.UndefinedData.Length, extraDataLength));
                }
                // Computed over the whole buffer with the CRC field as it was first marshalled.
                dalriRioOutput.CRC16 = FrescoFileUtilities.GetCRC16(array);

                // Marshalling again writes the new CRC into the first two bytes; only the struct
                // area is overwritten, so the extra data copied above is kept.
                Marshal.StructureToPtr(dalriRioOutput, handle.AddrOfPinnedObject(), true);
                bw.Write(array, 0, array.Length);

                // Freed only after the write because the pinned array is what gets written.
                handle.Free();

                numberRecordsWritten++;
            }

            return numberRecordsWritten;
        }

        #endregion
    }
}
