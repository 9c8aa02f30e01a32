/*
 * Moves dalriRio output settings between the version 0 outputs file and OutputViewModel entries in
 * the system data. Reading decodes each record's InputOutputId into a device id and an output
 * index, and finds the matching existing output on the attached dalriRio device. It then creates
 * any zone the record names that is not yet known, and copies the relay or dimmer fields according
 * to OutputType. Writing chooses which node's outputs to emit from the controller type and hands
 * each node to WriteOutput, which encodes the id, fills the relay or dimmer part of the record and
 * adds the CRC. Devices and their outputs must already be loaded before reading, because reading
 * only updates them.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using NLog;
using PC_Config_Software.App;
using PC_Config_Software.HardwareModels;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Outputs.ViewModel;
using PC_Config_Software.Utility;

namespace PC_Config_Software.BinaryConverters.DalriRioOutputs
{
    #region dalriRio Output Version 0
    /// <summary>
    /// Reads and writes the version 0 dalriRio outputs file: one version byte, then fixed-size
    /// records of FirmwareDalriRioOutputStruct, each carrying its own CRC16.
    /// </summary>
    public static class DalriRioOutputBinaryVer0
    {
        /// <summary>
        /// This byte is written first and must match exactly on read; any other value rejects the
        /// file.
        /// </summary>
        private const byte ConverterVersion = 0;

        private static Logger Log { get; } = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Fills in zone and relay or dimmer settings on outputs that already exist for attached
        /// dalriRio devices; it creates no outputs, only zones. Returns false on a missing or empty
        /// file, a wrong version byte, an unknown device or output, or any exception.
        /// </summary>
        internal static bool ReadBinary(string pathAndFileName, HardwareNode controllerNode, SystemDataModel systemData)
        {
            // The count includes skipped records, so the number in the CRC message is the record's
            // position in the file.
            UInt16 recordCount = 0;
            FirmwareDalriRioOutputStruct dalriRioFirmwareDev;
            // The output is cleared again at the start of each pass, so a record never reuses the
            // previous record's output.
            OutputViewModel outputModel = null;

            if (!File.Exists(pathAndFileName))
            {
                return false;
            }

            try
            {
                using (BinaryReader r = new BinaryReader(File.Open(pathAndFileName, FileMode.Open, FileAccess.Read)))
                {
                    if (r.BaseStream.Length < 1)
                    {
                        return false;
                    }

                    byte fileVersion = r.ReadByte();
                    if (fileVersion != ConverterVersion)
                    {
                        ErrorHandler.ErrorMessage("The Outputs file version is " + fileVersion + ", expecting " + ConverterVersion + ".", ErrorTypes.IncompatibleVersion,
                            System.Reflection.MethodBase.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Error);
                        return false;
                    }

                    // The body runs at least once after the version byte, and each continue jumps
                    // straight to the end-of-stream test.
                    do
                    {
                        recordCount++;
                        outputModel = null;

                        // get output header, device (parent) and output data

                        int structBytes = Marshal.SizeOf(typeof(FirmwareDalriRioOutputStruct));
                        Byte[] bytes = r.ReadBytes(structBytes);
                        GCHandle gch = GCHandle.Alloc(bytes, GCHandleType.Pinned);
                        dalriRioFirmwareDev = (FirmwareDalriRioOutputStruct)Marshal.PtrToStructure(gch.AddrOfPinnedObject(), typeof(FirmwareDalriRioOutputStruct));
                        gch.Free();

                        // An id of zero, an Invalid output type or a zero CRC marks an unused
                        // slot, which is skipped without a message.
                        if (dalriRioFirmwareDev.InputOutputId == 0 ||
                            dalriRioFirmwareDev.OutputType == FrescoFileUtilities.FirmwareOutputType.Invalid ||
                            dalriRioFirmwareDev.CRC16 == 0)
                        {
                            continue;
                        }

                        // A CRC mismatch skips only this record; the records after it are still
                        // applied.
                        if (dalriRioFirmwareDev.CRC16 != FrescoFileUtilities.GetCRC16(bytes))
                        {
                            ErrorHandler.ErrorMessage("Error in CRC calculation in dalriRio output file for record #" + recordCount, ErrorTypes.CorruptedData,
                                System.Reflection.MethodBase.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Error);
                            continue;
                        }

                        // The id packs a device id and an output index. These decoders are the
                        // counterparts of EncodeInputOutputId, which WriteOutput uses.
                        var outputIndex = FrescoFileUtilities.DecodeObjectId(dalriRioFirmwareDev.InputOutputId);
                        var outputDeviceId = FrescoFileUtilities.DecodeDeviceId(dalriRioFirmwareDev.InputOutputId);

                        // The device is looked up by id on the controller's dalriRio bus, so
                        // device nodes must be loaded before this file.
                        var dalriRioDevNode = controllerNode.GetAttachedDevice(Constants.BusTypes.dalriRio, outputDeviceId);

                        if (dalriRioDevNode != null)
                        {
                            // The first output whose Index equals the decoded index is used.
                            foreach (OutputViewModel op in systemData.Outputs.GetOutputs(dalriRioDevNode.DataObject))
                            {
                                if (op.Index == outputIndex)
                                {
                                    outputModel = op;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // A missing device aborts the rest of the file with false. Settings
                            // already applied to earlier outputs stay in place.
                            Log.Warn("Cannot locate the dalriRio device (ID: " + controllerNode.DataObject.HotelNumber + "." + outputDeviceId + ") to attach the output record to.");
                            return false;
                        }

                        // A missing output also aborts the read, after logging the error.
                        if (outputModel == null)
                        {
                            ErrorHandler.ErrorMessage("Cannot locate the output to attach the data to.", ErrorTypes.MissingData,
                                System.Reflection.MethodBase.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Error);
                            return false;
                        }

                        // Both 0xFFFFFFFF and 65535 mean no zone and are never created. For
                        // example, a record with Zone 7 that is not yet known adds a ZoneModel
                        // with id 7 named "Zone 7" before the output is assigned to it.
                        if (dalriRioFirmwareDev.Zone != 0xFFFFFFFF && dalriRioFirmwareDev.Zone != 65535 && systemData.Zones.GetZone(dalriRioFirmwareDev.Zone) == null)
                        {
                            //Found a zone that did not exist. Create it.
                            Log.Warn(string.Format("No zone with Id {0} was found for dalriRio Output Id {1}. Creating a new one", dalriRioFirmwareDev.Zone, dalriRioFirmwareDev.InputOutputId));
                            var zone = new Zone.ZoneModel(dalriRioFirmwareDev.Zone, $"Zone {dalriRioFirmwareDev.Zone}");
                            systemData.Zones.AddZone(zone, true);
                        }

                        // The two no-zone values are folded into 65535. A record read with
                        // 0xFFFFFFFF is therefore written back as 65535.
                        if (dalriRioFirmwareDev.Zone == 0xFFFFFFFF || dalriRioFirmwareDev.Zone == 65535)
                        {
                            outputModel.ZoneId = 65535;
                        }
                        else
                        {
                            outputModel.ZoneId = dalriRioFirmwareDev.Zone;
                        }

                        // The relay and dimmer fields overlay the same bytes, so only the group
                        // that matches OutputType holds meaningful values.
                        switch (dalriRioFirmwareDev.OutputType)
                        {
                            case FrescoFileUtilities.FirmwareOutputType.DalririoRelay:
                                outputModel.Threshold = dalriRioFirmwareDev.DalririoRelay.Threshhold;
                                outputModel.DalriRioRelay = dalriRioFirmwareDev.DalririoRelay.RelayType;
                                break;
                            case FrescoFileUtilities.FirmwareOutputType.DalririoDimmer:
                            case FrescoFileUtilities.FirmwareOutputType.DalririoLowVoltageDimmer:
                                outputModel.HighSet = dalriRioFirmwareDev.DalririoDimmer.HighSet;
                                outputModel.LowSet = dalriRioFirmwareDev.DalririoDimmer.LowSet;
                                outputModel.DalriRioDimmerCurve = dalriRioFirmwareDev.DalririoDimmer.DimmerCurve;
                                break;
                            // An unexpected type is logged but does not stop the read. The zone
                            // set above still stays on the output.
                            default:
                                ErrorHandler.ErrorMessage("Unplanned output type found, integer value is " + dalriRioFirmwareDev.OutputType.ToString() + ".",
                                ErrorTypes.FileError, System.Reflection.MethodBase.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Error);
                                break;
                        }

                    } while (r.BaseStream.Position != r.BaseStream.Length);

                    return true;
                }
            }
            catch (Exception e)
            {
                // Any exception ends the read with false, and outputs already updated keep their
                // new values.
                ErrorHandler.ErrorMessage("Error loading output file (" + pathAndFileName + ").", ErrorTypes.FileError, System.Reflection.MethodBase.GetCurrentMethod().Name, e,
                    System.Diagnostics.TraceEventType.Error);
                return false;
            }
        }

        /// <summary>
        /// Writes every output of the controller's dalriRio devices, or of the controller itself for
        /// AVI and button-station nodes. Returns the record count, 0 after the file is deleted for
        /// having no records, or -1 on an IO error.
        /// </summary>
        internal static int WriteBinary(string pathAndFileName, HardwareNode clusterControllerNode, SystemDataModel systemData)
        {
            int counter = 0;
            try
            {
                // The target folder is taken from the full file path, because this method receives
                // the file name rather than a folder.
                Directory.CreateDirectory(Path.GetDirectoryName(pathAndFileName));

                // The ASCII encoding only matters for character and string writes; this writer is
                // only given bytes and byte arrays.
                using (BinaryWriter w = new BinaryWriter(File.Open(pathAndFileName, FileMode.Create), Encoding.ASCII))
                {
                    w.Write(ConverterVersion);		// write File version byte

                    // Write out all dalriRio Output Records.

                    if (clusterControllerNode.NodeType == Constants.HardwareNodeType.ZENROTROController)
                    {
                        //Get the dalriRio device nodes
                        foreach (HardwareNode device in clusterControllerNode.Nodes)
                        {
                            if (device.NodeType == Constants.HardwareNodeType.Bus && device.DataObject.Bus == Constants.BusTypes.dalriRio)
                            {
                                foreach (HardwareNode dalriRioDevice in device.Nodes)
                                {
                                    if (dalriRioDevice.NodeType == Constants.HardwareNodeType.DalriRioDevice)
                                    {
                                        counter += WriteOutput(w, dalriRioDevice, systemData);
                                    }
                                }
                            }
                        }
                    }
                    else if (clusterControllerNode.NodeType == Constants.HardwareNodeType.AVIController || clusterControllerNode.NodeType == Constants.HardwareNodeType.Button_Station)
                    {
                        counter += WriteOutput(w, clusterControllerNode, systemData);
                    }
                }

                // With no records, only the version byte is on disk. Deleting it leaves no file,
                // which a later read reports as false.
                if (counter == 0)
                {
                    File.Delete(pathAndFileName);
                }
            }
            catch (IOException e)
            {
                ErrorHandler.ErrorMessage("Error writing version 0 output binary file (" + pathAndFileName + ").", ErrorTypes.FileError, System.Reflection.MethodBase.GetCurrentMethod().Name, e,
                    System.Diagnostics.TraceEventType.Error);
                return -1;
            }
            return counter;
        }

        /// <summary>
        /// Writes one record per output of the node and returns how many it wrote. A single struct
        /// is reused, and its CRC is recomputed for each record.
        /// </summary>
        private static int WriteOutput(BinaryWriter bw, HardwareNode node, SystemDataModel systemData)
        {
            int counter = 0;
            FirmwareDalriRioOutputStruct dalriRioFirm = new FirmwareDalriRioOutputStruct();

            foreach (OutputViewModel op in systemData.Outputs.GetOutputs(node.DataObject))
            {
                // AVI outputs store the bare output index as the id. Button stations and dalriRio
                // devices combine their device id and index through EncodeInputOutputId.
                if (node.NodeType == Constants.HardwareNodeType.AVIController)
                {
                    dalriRioFirm.InputOutputId = op.Index;
                }
                else
                {
                    // The byte cast keeps only the low 8 bits of DeviceId.
                    dalriRioFirm.InputOutputId = FrescoFileUtilities.EncodeInputOutputId((byte)op.DeviceId, op.Index);
                }
                // ZoneId is copied as is, so an output with no zone is written as 65535.
                dalriRioFirm.Zone = op.ZoneId;

                if (op.OutputType == Constants.OutputTypeEnum.DalriRioRelay)
                {
                    dalriRioFirm.OutputType = FrescoFileUtilities.FirmwareOutputType.DalririoRelay;
                    dalriRioFirm.DalririoRelay.RelayType = op.DalriRioRelay;
                    // The byte casts keep the low 8 bits; for example, a Threshold of 300 is
                    // stored as 44.
                    dalriRioFirm.DalririoRelay.Threshhold = (byte)op.Threshold;
                }
                else if (op.OutputType == Constants.OutputTypeEnum.DalriRioDimmer)
                {
                    dalriRioFirm.OutputType = FrescoFileUtilities.FirmwareOutputType.DalririoDimmer;
                    dalriRioFirm.DalririoDimmer.DimmerCurve = op.DalriRioDimmerCurve;
                    dalriRioFirm.DalririoDimmer.LowSet = (byte)op.LowSet;
                    dalriRioFirm.DalririoDimmer.HighSet = (byte)op.HighSet;
                }
                else if (op.OutputType == Constants.OutputTypeEnum.DalriRioLowVoltageDimmer)
                {
                    dalriRioFirm.OutputType = FrescoFileUtilities.FirmwareOutputType.DalririoLowVoltageDimmer;
                    dalriRioFirm.DalririoDimmer.DimmerCurve = op.DalriRioDimmerCurve;
                    dalriRioFirm.DalririoDimmer.LowSet = (byte)op.LowSet;
                    dalriRioFirm.DalririoDimmer.HighSet = (byte)op.HighSet;
                }

                // The buffer is sized from the explicit layout, so it covers the header plus the
                // larger of the two overlaid parts.
                Byte[] bytes = new byte[Marshal.SizeOf(dalriRioFirm.GetType())];
                GCHandle gch = GCHandle.Alloc(bytes, GCHandleType.Pinned);
                // The first marshal puts the fields into the buffer for GetCRC16. The second
                // marshal, after CRC16 is set, stores the computed CRC. The reader recomputes the
                // CRC over the same full buffer.
                Marshal.StructureToPtr(dalriRioFirm, gch.AddrOfPinnedObject(), true);		// put dummy CRC16 in the object
                dalriRioFirm.CRC16 = FrescoFileUtilities.GetCRC16(bytes);
                Marshal.StructureToPtr(dalriRioFirm, gch.AddrOfPinnedObject(), true);
                bw.Write(bytes, 0, bytes.Length);
                gch.Free();
                counter++;
            }
            return counter;
        }

        //*****************************************************************
        // dalriRio outputs file structure, Version 0
        //**************************************************************
        [StructLayout(LayoutKind.Explicit, Pack = 1)]  // no padding of byte to word boundary
        private struct FirmwareDalriRioOutputStruct
        {
            [FieldOffset(0)]
            public UInt16 CRC16;                //       CRC check value over the rest of the structure
            [FieldOffset(2)]
            public UInt32 InputOutputId;        //       object type in Device Record. Objects can be Input's or Output's
            //       Device ID = 65535 The entry is for the output record.
            [FieldOffset(6)]
            public FrescoFileUtilities.FirmwareOutputType OutputType;       // type of nLite Output, Relay, or Dimmer
            [FieldOffset(7)]
            public UInt32 Zone;       // Zone Number.  1 thru 254 or 65535 if no zone

            /// <summary>
            /// The relay and dimmer structs both start at offset 11, so writing one overwrites the
            /// bytes of the other.
            /// </summary>
            [FieldOffset(11)]   
            public FirmwareDalriRioRelayOutput DalririoRelay;
            [FieldOffset(11)]
            public FirmwareDalriRioDimmerOutput DalririoDimmer;
        }

        /// <summary>
        /// The relay data is a type, a threshold byte and one padding byte.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack=1)]  // no padding of byte to word boundary
        private struct FirmwareDalriRioRelayOutput
        {
            public FrescoFileUtilities.FirmwareDalriRioRelayType  RelayType;		// dalriRio relay type DALRIRIO_RELAY_NON_INVERTED, DALRIRIO_RELAY_INVERTED, etc.
            public byte         Threshhold;			// Off delay in seconds
            public byte         Pad1;				// pad
        }

        /// <summary>
        /// The dimmer data is a curve flag followed by high and low setpoints, each one byte.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]  // no padding of byte to word boundary
        private struct FirmwareDalriRioDimmerOutput
        {
            public FrescoFileUtilities.FirmwareDalriRioDimmerCurve  DimmerCurve;	// log or linear curve flag
            public byte         HighSet;		// high dim percent setpoint, Used to be a UInt16.
            public byte         LowSet;			// low dim percent set point    Used to be a UInt16.
        }
    }
    #endregion
}
