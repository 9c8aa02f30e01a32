/*
 * Loads and saves the outputs of a controller as a binary file: a one-byte version, a 16-bit
 * record length, then fixed-size records marshalled to and from the explicit-layout
 * FirmwareDalriRioOutputStruct. ReadBinary checks the header and then processes each record in
 * turn. It verifies the record's CRC, finds the matching OutputViewModel under the controller
 * (through the dalriRio bus for a cluster controller), creates a zone when the record names an
 * unknown one, and copies the type-specific fields, colour temperature limits and any trailing
 * bytes into the view model. WriteBinary writes the same header, chooses which device nodes to
 * walk by controller type, and calls WriteOutput, which builds one CRC-stamped record per output.
 * Because ReadBinary steps through records by the header's record length, bytes kept in
 * UndefinedData on load can be written back on save.
 */
namespace PC_Config_Software.BinaryConverters.DalriRioOutputs
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using NLog;
    using PC_Config_Software.App;
    using PC_Config_Software.HardwareTree;
    using PC_Config_Software.Outputs.ViewModel;
    using PC_Config_Software.Utility;
    using PC_Config_Software.Zone;

    /// <summary>
    /// Class for outputs Version 2a Binary file load and save:
    ///  - 1 byte file version
    ///  - 1 int16 record length (exclusive of the 2 byte CRC)
    ///  - 27 bytes per output defined plus extra data, see below
    ///    - [0,1]: 2 byte CRC of the remaining bytes in the record.
    ///    - [2,5]: 4 byte ObjectID (3 bytes) + DevID (1 byte)
    ///    - [6]: 1 byte Output type
    ///    - [7,10]: 4 byte uint assigned Zone Id  (dalriRio does not define a Zone, this is a fabricated number that has been assigned to identify the zone to the system)
    ///    - [11,16]: Output specific data: relay type and threshold, dimmer settings, shade serial number or AV threshold
    ///    - [17,18]: 2 byte AttributeFlags, bit value 2 means that the color temperature limits are valid.
    ///    - [19,22]: 4 byte Color temperature lower limit
    ///    - [23,26]: 4 byte Color temperature higher limit
    ///    - [27]: Extra undefined data
    /// </summary>
    public static class DalriRioOutputBinaryVer2a
    {
        /// <summary>
        /// Attribute flag bits. WriteOutput sets both (value 3) when colour temperature is
        /// supported, while ReadBinary tests only the ColorTemp bit (value 2).
        /// </summary>
        private const ushort Intensity = 1;
        private const ushort ColorTemp = 2;
        /// <summary>
        /// Written as the file's first byte and used by ReadBinary as the lowest accepted version,
        /// so files of version 2 or higher load and versions 0 and 1 are refused.
        /// </summary>
        private const byte ConverterVersion = 2;

        private static Logger Log { get; } = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Ten bytes at record offset 17: the 2-byte flag word followed by the two 4-byte colour
        /// temperature limits, ending at offset 27.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FirmwareDalriRioAttributeCapability
        {
            public ushort AttributeFlags;
            public FirmwareDalriRioLimits ColorTemeratureLimits;
        }

        /// <summary>
        /// Dimmer view of the type-specific area at offset 11; its byte count depends on the
        /// underlying sizes of the FrescoFileUtilities enums it holds.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FirmwareDalriRioDimmerOutput
        {
            public FrescoFileUtilities.FirmwareDalriRioDimmerCurve DimmerCurve;
            public byte HighSet;
            public byte LowSet;
            public FrescoFileUtilities.DalriRioDualZoneOffset DualZoneOffset;
            public FrescoFileUtilities.DalriRioFollowPhotocellMode FollowPhotocellMode;
            public FrescoFileUtilities.DalriRioDimmingRateType DimmingRate;
        }

        /// <summary>
        /// Pack = 1 keeps the two ints back to back with no padding, so the pair takes exactly 8
        /// bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FirmwareDalriRioLimits
        {
            public int Lower;
            public int Upper;
        }

        /// <summary>
        /// One record as stored on disk. The relay, dimmer, shade serial and AV threshold fields
        /// all start at offset 11 and overlap, so only the one selected by OutputType is
        /// meaningful. Marshal.SizeOf of this struct is the record size including the 2-byte CRC,
        /// and it is at least 27 bytes because the attribute block ends there.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Pack = 1)]
        internal struct FirmwareDalriRioOutputStruct
        {
            [FieldOffset(0)]
            public ushort CRC16;
            /// <summary>
            /// Packed object id and device id, decoded and encoded through FrescoFileUtilities,
            /// except for AVI controllers, where WriteOutput stores the plain output index.
            /// </summary>
            [FieldOffset(2)]
            public uint InputOutputId;
            [FieldOffset(6)]
            public FrescoFileUtilities.FirmwareOutputType OutputType;
            /// <summary>
            /// On read, UInt32.MaxValue or UInt16.MaxValue here means the output has no zone.
            /// </summary>
            [FieldOffset(7)]
            public uint Zone;
            [FieldOffset(11)]
            public FirmwareDalriRioRelayOutput DalririoRelay;
            [FieldOffset(11)]
            public FirmwareDalriRioDimmerOutput DalririoDimmer;
            [FieldOffset(11)]
            public uint ShadeSerial;
            [FieldOffset(11)]
            public uint AVThreshold;
            [FieldOffset(17)]
            public FirmwareDalriRioAttributeCapability AttributeCapability;
        }

        /// <summary>
        /// Relay view of the area at offset 11: relay type, threshold and four padding bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FirmwareDalriRioRelayOutput
        {
            public FrescoFileUtilities.FirmwareDalriRioRelayType RelayType;
            public byte Threshhold;
            public uint Pad1;
        }

        /// <summary>
        /// Reads an outputs file into the view models already present under controllerNode. Returns
        /// false for a null controller, a missing or empty file, a version below ConverterVersion,
        /// a header record length shorter than the struct, an output index the device does not
        /// have, or an IOException. Other bad records are reported or logged and skipped, and
        /// records applied before a failure stay applied.
        /// </summary>
        internal static bool ReadBinary(string pathAndFileName, HardwareNode controllerNode, SystemDataModel systemData)
        {
            ushort record = 0;

            OutputViewModel output = null;

            if (controllerNode == null)
            {
                ErrorHandler.ErrorMessage("Controller is missing.", ErrorTypes.MissingData);
                return false;
            }

            if (!File.Exists(pathAndFileName))
            {
                return false;
            }

            try
            {
                // FileShare.ReadWrite allows the file to be opened while another handle holds it
                // open for reading or writing.
                BinaryReader br = new BinaryReader(File.Open(pathAndFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                using (System.IO.BinaryReader reader = br)
                {
                    if (br.BaseStream.Length < 1)
                    {
                        return false;
                    }

                    // Test the file version
                    byte fileVersion = br.ReadByte();
                    if (fileVersion < ConverterVersion)
                    {
                        ErrorHandler.ErrorMessage($"The Outputs file version is {fileVersion}, expecting {ConverterVersion}.", ErrorTypes.IncompatibleVersion);
                        return false;
                    }

                    // Read the record length
                    short recordLength = br.ReadInt16();
                    int definedBytes = Marshal.SizeOf(typeof(FirmwareDalriRioOutputStruct));
                    // The header length excludes the 2-byte CRC, so it must be at least the struct
                    // size minus 2; longer lengths are accepted and the surplus bytes are kept per
                    // record.
                    if (recordLength < definedBytes - 2)
                    {
                        ErrorHandler.ErrorMessage($"The Outputs file record length is {recordLength}, expecting at least {definedBytes - 2}.", ErrorTypes.CorruptedData);
                        return false;
                    }

                    FirmwareDalriRioOutputStruct outputData;
                    // Each pass consumes exactly recordLength + 2 bytes, so the loop ends once the
                    // last full record has been read.
                    while (br.BaseStream.Position != br.BaseStream.Length)
                    {
                        record++;
                        byte[] byteData = br.ReadBytes(recordLength + 2);
                        // A short read means the file ended mid-record; reading stops, the records
                        // before it remain applied and the method still returns true.
                        if (byteData.Length < recordLength + 2)
                        {
                            ErrorHandler.ErrorMessage($"Output file record #{record} is incomplete.", ErrorTypes.CorruptedData);
                            break;
                        }

                        // The array is pinned so the marshaller can read it through a stable
                        // pointer. Bytes past the struct size are ignored here and handled at the
                        // end of the loop.
                        GCHandle handle = GCHandle.Alloc(byteData, GCHandleType.Pinned);
                        outputData = (FirmwareDalriRioOutputStruct)
                        Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(FirmwareDalriRioOutputStruct));
                        handle.Free();
                        // A zero id, zero type or zero CRC marks an unused record, which is
                        // skipped without a message and without a CRC check. WriteOutput leaves
                        // the type at zero for output types it does not map.
                        if (outputData.InputOutputId == 0 || outputData.OutputType == 0 || outputData.CRC16 == 0)
                        {
                            continue;
                        }
                        else
                        {
                            // The CRC is computed over the whole record buffer, extra bytes
                            // included; on a mismatch the record is reported and skipped.
                            if (outputData.CRC16 != FrescoFileUtilities.GetCRC16(byteData))
                            {
                                ErrorHandler.ErrorMessage($"Error in CRC calculation in output file for record #{record}", ErrorTypes.CorruptedData);
                                continue;
                            }
                        }

                        UInt32 objectId = FrescoFileUtilities.DecodeObjectId(outputData.InputOutputId);
                        byte deviceId = FrescoFileUtilities.DecodeDeviceId(outputData.InputOutputId);

                        HardwareNode deviceNode;
                        // Only a cluster controller looks up the device by its id on the dalriRio
                        // bus. Other controllers own the outputs themselves, so the decoded device
                        // id is not used for them.
                        if (controllerNode.NodeType == Constants.HardwareNodeType.ZENROTROController)
                        {
                            // Returns null when no device with this id is attached, which leads to
                            // the warning below.
                            deviceNode = controllerNode.GetAttachedDevice(Constants.BusTypes.dalriRio, deviceId);
                        }
                        else
                        {
                            deviceNode = controllerNode; // dalriRio AVI or dalriRio in a Button Station
                        }

                        output = null;
                        if (deviceNode != null)
                        {
                            foreach (OutputViewModel o in systemData.Outputs.GetOutputs(deviceNode.DataObject))
                            {
                                // Outputs are matched by Index against the decoded object id, and
                                // the first match is used.
                                if (o.Index == objectId)
                                {
                                    output = o;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            Log.Warn("Cannot locate the device to attach the output record to.");
                            continue;
                        }

                        // Unlike a missing device, which only skips the record, an unknown output
                        // index aborts the whole load with false.
                        if (output == null)
                        {
                            ErrorHandler.ErrorMessage($"Found an output for the {deviceNode.Text} device that can not be attached since the device does not have an input #{objectId}", ErrorTypes.CorruptedData);
                            return false;
                        }

                        Zone.ZoneModel zone;
                        // Both the 32-bit and the 16-bit all-ones values mean no zone. Any other
                        // id must resolve to a zone, and if none exists one named after the id is
                        // created; for example, id 5 yields a new zone named Zone 5.
                        if (outputData.Zone != UInt32.MaxValue && outputData.Zone != UInt16.MaxValue)
                        {
                            zone = systemData.Zones.GetZone(outputData.Zone);
                            if (zone == null)
                            {
                                Log.Warn($"No zone with Id {outputData.Zone} was found for dalriRio Output Id {outputData.InputOutputId}. Creating a new one");
                                zone = new Zone.ZoneModel(outputData.Zone, "Zone " + outputData.Zone);
                                systemData.Zones.AddZone(zone, true);
                            }
                        }

                        // Both no-zone forms are normalised to UInt16.MaxValue, which WriteOutput
                        // later writes back unchanged into the 32-bit field.
                        if (outputData.Zone == UInt32.MaxValue || outputData.Zone == UInt16.MaxValue)
                        {
                            output.ZoneId = UInt16.MaxValue;
                        }
                        else
                        {
                            output.ZoneId = outputData.Zone;
                        }

                        // Only the overlapping field that matches the type is read, and the dimmer
                        // and low-voltage dimmer share one layout. An unknown type is reported,
                        // but the record still goes on to the colour temperature and extra-data
                        // steps.
                        switch (outputData.OutputType)
                        {
                            case FrescoFileUtilities.FirmwareOutputType.DalririoRelay:
                                output.Threshold = outputData.DalririoRelay.Threshhold;
                                output.DalriRioRelay = outputData.DalririoRelay.RelayType;
                                break;
                            case FrescoFileUtilities.FirmwareOutputType.DalririoDimmer:
                            case FrescoFileUtilities.FirmwareOutputType.DalririoLowVoltageDimmer:
                                output.HighSet = outputData.DalririoDimmer.HighSet;
                                output.LowSet = outputData.DalririoDimmer.LowSet;
                                output.DalriRioDimmerCurve = outputData.DalririoDimmer.DimmerCurve;
                                output.DualZoneOffset = outputData.DalririoDimmer.DualZoneOffset;
                                output.FollowPhotocellMode = outputData.DalririoDimmer.FollowPhotocellMode;
                                output.DimmerRateType = outputData.DalririoDimmer.DimmingRate;
                                break;
                            case FrescoFileUtilities.FirmwareOutputType.Shade:
                                output.AvSerial = outputData.ShadeSerial;
                                break;
                            case FrescoFileUtilities.FirmwareOutputType.AV:
                                output.Threshold = (int)outputData.AVThreshold;
                                break;
                            default:
                                ErrorHandler.ErrorMessage("Unplanned output type found, type value is " + outputData.OutputType.ToString() + ".", ErrorTypes.FileError);
                                break;
                        }

                        // Color Temperature
                        if ((outputData.AttributeCapability.AttributeFlags & 2) == 2) // DMX specific output attribute color temperature is specified.
                        {
                            // The stored limits become both the DMX range and the display range;
                            // without the flag, the capability is left as it was.
                            output.OutputCapability.ColorTempSupported = true;
                            output.OutputCapability.ColorTempRange.DMXHigh = output.OutputCapability.ColorTempRange.DisplayHigh = outputData.AttributeCapability.ColorTemeratureLimits.Upper;
                            output.OutputCapability.ColorTempRange.DMXLow = output.OutputCapability.ColorTempRange.DisplayLow = outputData.AttributeCapability.ColorTemeratureLimits.Lower;
                        }

                        // Extra bytes follow the struct in the buffer, starting at offset
                        // definedBytes. For example, if the struct is 27 bytes and the header
                        // length is 29, the minimum length is 25, so 4 extra bytes, indexes 27 to
                        // 30 of the 31-byte record, are kept in UndefinedData.
                        if (recordLength > definedBytes - 2)
                        {
                            int extraDataBytes = recordLength - (definedBytes - 2);
                            output.UndefinedData = new byte[extraDataBytes];
                            Buffer.BlockCopy(byteData, definedBytes, output.UndefinedData, 0, extraDataBytes);
                        }
                        else if (Constants.CreatePhatFiles) // Save anyway since it was flagged to save undefined data
                        {
                            output.UndefinedData = new byte[] { 0x50, 0x68, 0x61, 0x74, 0x20, 0x46, 0x69, 0x6C, 0x65 }; // ASCII "Phat File" to fill
                        }
                    }
                }
            }
            catch (IOException e)
            {
                // Only IOException is caught here; any other exception propagates to the caller.
                ErrorHandler.ErrorMessage("Error loading output file (" + pathAndFileName + ").", ErrorTypes.FileError, System.Reflection.MethodBase.GetCurrentMethod().Name, e);
                return false;
            }

            return true; // no errors
        }

        /// <summary>
        /// Writes all outputs under the given controller and returns the record count: 0 when
        /// nothing was written, in which case the file is deleted, or -1 on an IOException.
        /// extraDataSize is added to the header length and to every record, so each output's
        /// UndefinedData is truncated or zero-padded to that size.
        /// </summary>
        internal static int WriteBinary(string pathAndFileName, HardwareNode clusterControllerNode, ushort extraDataSize, SystemDataModel systemData)
        {
            int records = 0;

            try
            {
                // Creates the target folder if needed; FileMode.Create then replaces any existing
                // file.
                Directory.CreateDirectory(Path.GetDirectoryName(pathAndFileName));
                using (BinaryWriter bw = new BinaryWriter(File.Open(pathAndFileName, FileMode.Create), System.Text.Encoding.ASCII))
                {
                    // Write the version number
                    bw.Write(ConverterVersion);

                    // Write the record length
                    short definedSize = (short)(Marshal.SizeOf(typeof(FirmwareDalriRioOutputStruct)) - 2);
                    // The header stores the record length without the CRC, matching the check in
                    // ReadBinary: the struct size minus 2, plus extraDataSize.
                    bw.Write((Int16)(definedSize + extraDataSize));

                    // Only dalriRio buses under a cluster controller are walked. AVI controllers and
                    // button stations write their own outputs directly. Any other node type
                    // produces a file with a header only, which is then deleted.
                    if (clusterControllerNode.NodeType == Constants.HardwareNodeType.ZENROTROController)
                    {
                        foreach (HardwareNode node in clusterControllerNode.Nodes)
                        {
                            // Only bus children of type dalriRio are walked, and within them only
                            // dalriRio device nodes.
                            if (node.NodeType == Constants.HardwareNodeType.Bus && node.DataObject.Bus == Constants.BusTypes.dalriRio)
                            {
                                foreach (HardwareNode deviceNode in node.Nodes)
                                {
                                    if (deviceNode.NodeType == Constants.HardwareNodeType.DalriRioDevice)
                                    {
                                        records += WriteOutput(bw, deviceNode, extraDataSize, systemData); // write each of the outputs
                                    }
                                }
                            }
                        }
                    }
                    else if (clusterControllerNode.NodeType == Constants.HardwareNodeType.AVIController ||
                             clusterControllerNode.NodeType == Constants.HardwareNodeType.Button_Station)
                    {
                        records += WriteOutput(bw, clusterControllerNode, extraDataSize, systemData); // write each of the outputs
                    }
                }

                // The writer has been disposed by this point, so the file is closed and can be
                // deleted, and no header-only file is left behind.
                if (records == 0) // Not configured
                {
                    File.Delete(pathAndFileName);
                }
            }
            catch (IOException e)
            {
                ErrorHandler.ErrorMessage("Error writing version 1 output binary file (" + pathAndFileName + ").", ErrorTypes.FileError, System.Reflection.MethodBase.GetCurrentMethod().Name, e);
                return -1;
            }

            return records;
        }

        /// <summary>
        /// Builds and writes one record per output of the node and returns how many it wrote. Each
        /// record is the struct image followed by extraDataLength bytes, and the CRC is stamped
        /// last.
        /// </summary>
        private static int WriteOutput(BinaryWriter bw, HardwareNode node, int extraDataLength, SystemDataModel systemData)
        {
            int recordsWritten = 0;

            foreach (OutputViewModel output in systemData.Outputs.GetOutputs(node.DataObject))
            {
                FirmwareDalriRioOutputStruct outputData = new FirmwareDalriRioOutputStruct();

                // AVI controller outputs are stored by plain index. Other nodes encode the device
                // id together with the index, so that ReadBinary on a cluster controller can
                // locate the device.
                if (node.NodeType == Constants.HardwareNodeType.AVIController)
                {
                    outputData.InputOutputId = (UInt32)output.Index;
                }
                else
                {
                    outputData.InputOutputId = FrescoFileUtilities.EncodeInputOutputId((byte)output.DeviceId, output.Index);
                }

                // Written unchanged, so a UInt16.MaxValue no-zone value is stored as 65535 in the
                // 32-bit field.
                outputData.Zone = output.ZoneId;

                if (output.OutputType == Constants.OutputTypeEnum.DalriRioRelay)
                {
                    outputData.OutputType = FrescoFileUtilities.FirmwareOutputType.DalririoRelay;
                    outputData.DalririoRelay.RelayType = output.DalriRioRelay;
                    // In an unchecked context this cast keeps only the low 8 bits of the
                    // threshold, and the LowSet and HighSet casts below behave the same way.
                    outputData.DalririoRelay.Threshhold = (byte)output.Threshold;
                }
                else if (output.OutputType == Constants.OutputTypeEnum.DalriRioDimmer)
                {
                    outputData.OutputType = FrescoFileUtilities.FirmwareOutputType.DalririoDimmer;
                    outputData.DalririoDimmer.DimmerCurve = output.DalriRioDimmerCurve;
                    outputData.DalririoDimmer.LowSet = (byte)output.LowSet;
                    outputData.DalririoDimmer.HighSet = (byte)output.HighSet;
                    outputData.DalririoDimmer.DualZoneOffset = output.DualZoneOffset;
                    outputData.DalririoDimmer.FollowPhotocellMode = output.FollowPhotocellMode;
                    outputData.DalririoDimmer.DimmingRate = output.DimmerRateType;
                }
                else if (output.OutputType == Constants.OutputTypeEnum.DalriRioLowVoltageDimmer)
                {
                    outputData.OutputType = FrescoFileUtilities.FirmwareOutputType.DalririoLowVoltageDimmer;
                    outputData.DalririoDimmer.DimmerCurve = output.DalriRioDimmerCurve;
                    outputData.DalririoDimmer.LowSet = (byte)output.LowSet;
                    outputData.DalririoDimmer.HighSet = (byte)output.HighSet;
                    outputData.DalririoDimmer.DualZoneOffset = output.DualZoneOffset;
                    outputData.DalririoDimmer.FollowPhotocellMode = output.FollowPhotocellMode;
                    outputData.DalririoDimmer.DimmingRate = output.DimmerRateType;
                }
                else if (output.OutputType == Constants.OutputTypeEnum.ShadeOutput)
                {
                    outputData.OutputType = FrescoFileUtilities.FirmwareOutputType.Shade;
                    outputData.ShadeSerial = output.AvSerial;
                }
                else if (output.OutputType == Constants.OutputTypeEnum.AviOutput)
                {
                    outputData.OutputType = FrescoFileUtilities.FirmwareOutputType.AV;
                    outputData.AVThreshold = (uint)output.Threshold;
                }

                // Spec attributes
                if (output.OutputCapability.ColorTempSupported == true)
                {
                    // Writes flag value 3. The limits are taken from the DMX range only; the
                    // display range is not stored.
                    outputData.AttributeCapability.AttributeFlags = (ColorTemp | Intensity);
                    outputData.AttributeCapability.ColorTemeratureLimits.Upper = output.OutputCapability.ColorTempRange.DMXHigh;
                    outputData.AttributeCapability.ColorTemeratureLimits.Lower = output.OutputCapability.ColorTempRange.DMXLow;
                }

                // The buffer is sized for the struct plus the extra bytes, and it starts
                // zero-filled, so the tail stays zero wherever UndefinedData is shorter or null.
                byte[] byteData = new byte[Marshal.SizeOf(outputData.GetType()) + extraDataLength];
                GCHandle handle = GCHandle.Alloc(byteData, GCHandleType.Pinned);
                // This first marshal writes the fields while the CRC is still zero, so the extra
                // data can be copied in and the CRC then computed over the full buffer.
                Marshal.StructureToPtr(outputData, handle.AddrOfPinnedObject(), true);
                if (output.UndefinedData != null)
                {
                    // UndefinedData longer than extraDataLength is truncated to fit.
                    Buffer.BlockCopy(output.UndefinedData, 0, byteData, Marshal.SizeOf(outputData.GetType()), Math.Min(output.UndefinedData.Length, extraDataLength));
                }

                // Calculate CRC and set into the byte array
                outputData.CRC16 = FrescoFileUtilities.GetCRC16(byteData);
                // The second marshal rewrites the struct to place the CRC in the first two bytes;
                // the extra bytes after the struct are left untouched.
                Marshal.StructureToPtr(outputData, handle.AddrOfPinnedObject(), true);

                bw.Write(byteData, 0, byteData.Length);
                handle.Free();
                recordsWritten++;
            }

            return recordsWritten;
        }
    }
}
