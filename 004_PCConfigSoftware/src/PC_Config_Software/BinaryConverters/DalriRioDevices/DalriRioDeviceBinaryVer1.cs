/*
 * Converts the version 1 dalriRio device file, nDevices.bin, between its binary form and device
 * nodes under a controller. The file is one version byte followed by fixed-size
 * FirmwareDalriRioDevicesStruct records. Each record is marshalled to or from a byte buffer, with
 * a CRC16 in its first two bytes. Reading looks up each record's model number in the dalriRio
 * library and hangs a new DalriRioDeviceModel node on the controller's first dalriRio bus. Writing
 * walks every dalriRio bus of the controller and emits one record per device. Both directions
 * depend on the same packed struct layout, so changing its fields changes the file format.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using NLog;
using PC_Config_Software.App;
using PC_Config_Software.HardwareModels;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Utility;

namespace PC_Config_Software.BinaryConverters.DalriRioDevices
{
    #region dalriRio Version 1

    public static class DalriRioDeviceBinaryVer1
    {
        /// <summary>
        /// This value is written as the first byte of the file and must match exactly on read; any
        /// other value rejects the whole file.
        /// </summary>
        private const byte ConverterVersion = 1;
        private static Logger Log { get; } = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Adds a hardware node under the controller's dalriRio bus for every valid record. Returns
        /// false on a null controller, a missing or empty file, a wrong version, any exception, or
        /// when any model number is missing from the dalriRio library.
        /// </summary>
        internal static bool ReadBinary(string path, HardwareNode controllerNode, SystemDataModel systemData)
        {
            // The file name is fixed and is the same one the dispatcher reads the version number
            // from.
            string pathContName = Path.Combine(path, "nDevices.bin");
            // This flag defers the failure: an unknown model skips only its own record, the
            // remaining records still load, and the method returns false at the end.
            bool missingDevs = false;

            if (controllerNode == null)
            {
                ErrorHandler.ErrorMessage("Error locating the controller that the dalriRio device is attached to.", ErrorTypes.FileError,
                    System.Reflection.MethodBase.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Error);
                return false;

            }

            FirmwareDalriRioDevicesStruct dalriRioFirmwareDev;
            // The counter is 1-based and includes skipped records, so the number in the CRC
            // message is the record's position in the file.
            Int32 recordCounter = 0;

            if (!File.Exists(pathContName))
            {
                return false;
            }

            try
            {
                // The library is loaded before the file is opened, inside the try, so a failure
                // here is reported by the catch below like a file error.
                var dalriRioLibrary = LibraryLoaders.DalriRioLibrary.ReadLibrary();
                using (BinaryReader r = new BinaryReader(File.Open(pathContName, FileMode.Open, FileAccess.Read)))
                {
                    // A zero-length file has no version byte; it is treated like a missing file
                    // and reports no error.
                    if (r.BaseStream.Length < 1)
                    {
                        return false;
                    }

                    byte fileVersion = r.ReadByte();
                    if (fileVersion != ConverterVersion)
                    {
                        ErrorHandler.ErrorMessage("The Device file version is " + fileVersion + ", expecting " + ConverterVersion + ".", ErrorTypes.IncompatibleVersion,
                            System.Reflection.MethodBase.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Error);
                        return false;
                    }

                    // The do-while runs its body at least once after the version byte, and each
                    // continue jumps to the end-of-stream test. For example, a file holding only
                    // the version byte reaches ReadBytes, gets an empty array, breaks, and returns
                    // true with no devices added.
                    do
                    {
                        recordCounter++;
                        // The size comes from the Pack=1 layout, so it must equal the size the
                        // writer marshals, or every record after the first would be misaligned.
                        int structBytes = Marshal.SizeOf(typeof(FirmwareDalriRioDevicesStruct));
                        Byte[] bytes = r.ReadBytes(structBytes);
                        // A trailing partial record is dropped without any message, and reading
                        // stops there.
                        if (bytes.Length < structBytes)
                        {
                            break;
                        }
                        // Pinning keeps the buffer at a fixed address while PtrToStructure copies
                        // it into the struct; the handle is freed straight after the copy.
                        GCHandle gch = GCHandle.Alloc(bytes, GCHandleType.Pinned);
                        dalriRioFirmwareDev = (FirmwareDalriRioDevicesStruct)Marshal.PtrToStructure(gch.AddrOfPinnedObject(), typeof(FirmwareDalriRioDevicesStruct));
                        gch.Free();

                        // Ignore record if CRC or device Id is zero
                        if (dalriRioFirmwareDev.CRC16 == 0 || dalriRioFirmwareDev.Id == 0)
                        {
                            continue;
                        }

                        // The check covers the whole raw record buffer as read, the same buffer
                        // the writer filled. A mismatch only skips this record; later records
                        // still load.
                        if (dalriRioFirmwareDev.CRC16 != FrescoFileUtilities.GetCRC16(bytes))
                        {
                            ErrorHandler.ErrorMessage("Error in CRC calculation in Device file for record #" + recordCounter, ErrorTypes.CorruptedData,
                                System.Reflection.MethodBase.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Error);
                            continue;
                        }
                        // A record with model number zero passes every check but produces no node
                        // and no message.
                        if (dalriRioFirmwareDev.ModelNumber!=0)
                        {
                            var n = dalriRioLibrary.GetNode(dalriRioFirmwareDev.ModelNumber);
                            if (n == null)
                            {
                                Log.Warn("Unable to find node in dalriRio library");
                                missingDevs = true;
                                continue;
                            }

                            // The network and controller ids come from the parent controller, and
                            // only the device Id, serial and settings come from the record. Each
                            // setting goes through DefaultIfNotDefined with the fallback given as
                            // its second argument, for example FortyFiveSeconds for both photocell
                            // transition times.
                            HardwareNode dev = new HardwareNode(new DalriRioDeviceModel(n, controllerNode.DataObject.NetworkId, controllerNode.DataObject.ControllerId, dalriRioFirmwareDev.Id, systemData, true)
                            {
                                SerialAddress = dalriRioFirmwareDev.Serial,
                                SunlightDiscountFactor = Core.EnumUtils.DefaultIfNotDefined(dalriRioFirmwareDev.SunlightDiscountFactor, FrescoFileUtilities.DalriRioSunlightDiscountValue.One),
                                PhotocellTransitionOn = Core.EnumUtils.DefaultIfNotDefined(dalriRioFirmwareDev.PhotocellTransitionOn, FrescoFileUtilities.DalriRioPhotocellTransitionTime.FortyFiveSeconds),
                                PhotocellTransitionOff = Core.EnumUtils.DefaultIfNotDefined(dalriRioFirmwareDev.PhotocellTransitionOff, FrescoFileUtilities.DalriRioPhotocellTransitionTime.FortyFiveSeconds),
                                AdcPhotocellOnOffEnabled = Core.EnumUtils.DefaultIfNotDefined(dalriRioFirmwareDev.ADCPhotocellOnOffEnabled, FrescoFileUtilities.DalriRioADCPhotocellOnOffEnabled.Enabled),
                                CloudDetection = Core.EnumUtils.DefaultIfNotDefined(dalriRioFirmwareDev.CloudDetection, FrescoFileUtilities.DalriRioEnabledState.Disabled),
                                PhotocellMode = Core.EnumUtils.DefaultIfNotDefined(dalriRioFirmwareDev.PhotocellMode, FrescoFileUtilities.DalriRioPhotocellMode.OnOff),
                                DualZonePhotocellMode = Core.EnumUtils.DefaultIfNotDefined(dalriRioFirmwareDev.DualZonePhotocellMode, FrescoFileUtilities.DalriRioPhotocellDualZoneMode.Default),
                                DualZoneOffPoint = Core.EnumUtils.DefaultIfNotDefined(dalriRioFirmwareDev.DualZoneOffPoint, FrescoFileUtilities.DalriRioDualZoneOffPoint.OneHundedTenPercent),
                            });

                            bool setserial = false;
                            // Only the first dalriRio bus under the controller receives devices; if
                            // there is none the device is reported and dropped.
                            foreach (HardwareNode n1 in controllerNode.Nodes)
                            {
                                if (n1.NodeType == Constants.HardwareNodeType.Bus && n1.DataObject.Bus == Constants.BusTypes.dalriRio)
                                {
                                    systemData.HardwareNodes.AddHardwareNode(n1, dev);
                                    setserial = true;
                                    break;
                                }
                            }
                            // The device was built but is not added anywhere; this case does not
                            // set missingDevs, so the method can still return true.
                            if (!setserial)
                                ErrorHandler.ErrorMessage("Controller is missing dalriRio bus node.", ErrorTypes.CorruptedData,
                                    System.Reflection.MethodBase.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Error);
                        }
                    } while (r.BaseStream.Position != r.BaseStream.Length);

                    // Example: three valid records, one of whose model numbers is not in the
                    // library, add two nodes and then return false here.
                    if (missingDevs)
                    {
                        ErrorHandler.ErrorMessage("Some devices could not be identified and have been skipped.", ErrorTypes.LibraryEntryMissingError,
                               System.Reflection.MethodBase.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Error);
                        return false;
                    }
                    return true;
                }
            }
            catch (Exception e)
            {
                // Any exception ends the read with false, and nodes already added to the tree
                // before it stay there.
                ErrorHandler.ErrorMessage("Error loading binary device file (" + pathContName + ").", ErrorTypes.FileError, System.Reflection.MethodBase.GetCurrentMethod().Name, e,
                    System.Diagnostics.TraceEventType.Error);
                return false;
            }
        }

        /// <summary>
        /// Writes one record per dalriRio device on every dalriRio bus of the controller. Returns the
        /// count, 0 after the empty file is deleted, or -1 on an IO error.
        /// </summary>
        internal static int WriteBinary(string path, HardwareNode clusterControllerNode)
        {
            int counter = 0;
            string pathContName = Path.Combine(path, "nDevices.bin");
            // One struct is reused for every device, and each written field is overwritten before
            // the struct is marshalled.
            FirmwareDalriRioDevicesStruct dalriRioFirmDev = new FirmwareDalriRioDevicesStruct();

            try
            {
                // CreateDirectory does nothing if the folder already exists, so writing into an
                // existing configuration folder is fine.
                Directory.CreateDirectory(path);
                // FileMode.Create truncates any existing file, so the previous device list is
                // replaced even when no records follow.
                using (BinaryWriter w = new BinaryWriter(File.Open(pathContName, FileMode.Create)))
                {
                    // ConverterVersion is a byte constant, so this writes exactly one byte ahead
                    // of the records.
                    w.Write(ConverterVersion);		// write File version byte

                    // Write out all dalriRio Device Records.


                    //Get the dalriRio device nodes
                    foreach (HardwareNode device in clusterControllerNode.Nodes)
                    {
                        // Every dalriRio bus is written, while ReadBinary attaches to the first
                        // one only. For example, buses holding 2 and 1 devices give 3 records, and
                        // all 3 come back on the first bus.
                        if (device.NodeType == Constants.HardwareNodeType.Bus && device.DataObject.Bus == Constants.BusTypes.dalriRio)
                        {
                            foreach (HardwareNode dalriRioDevice in device.Nodes)
                            {
                                if (dalriRioDevice.NodeType == Constants.HardwareNodeType.DalriRioDevice)
                                {
                                    var dalriRio = (DalriRioDeviceModel)dalriRioDevice.DataObject;

                                    // The byte cast keeps only the low 8 bits; a DeviceId of 260
                                    // would be stored as 4.
                                    dalriRioFirmDev.Id = (byte)dalriRio.DeviceId;
                                    // Convert.ToUInt32 throws on a non-numeric LibraryKey, which
                                    // the catch below reports.
                                    dalriRioFirmDev.ModelNumber = Convert.ToUInt32(dalriRio.LibraryKey);
                                    dalriRioFirmDev.Serial = dalriRio.SerialAddress;
                                    dalriRioFirmDev.SunlightDiscountFactor = dalriRio.SunlightDiscountFactor;
                                    dalriRioFirmDev.PhotocellTransitionOn = dalriRio.PhotocellTransitionOn;
                                    dalriRioFirmDev.PhotocellTransitionOff = dalriRio.PhotocellTransitionOff;
                                    dalriRioFirmDev.ADCPhotocellOnOffEnabled = dalriRio.AdcPhotocellOnOffEnabled;
                                    dalriRioFirmDev.CloudDetection = dalriRio.CloudDetection;
                                    dalriRioFirmDev.PhotocellMode = dalriRio.PhotocellMode;
                                    dalriRioFirmDev.DualZonePhotocellMode = dalriRio.DualZonePhotocellMode;
                                    dalriRioFirmDev.DualZoneOffPoint = dalriRio.DualZoneOffPoint;

                                    Byte[] bytes = new byte[Marshal.SizeOf(dalriRioFirmDev.GetType())];
                                    GCHandle gch = GCHandle.Alloc(bytes, GCHandleType.Pinned);
                                    // The first marshal copies the field values into the buffer so
                                    // GetCRC16 can run over them. The second marshal, after CRC16
                                    // is set, stores the computed value in the buffer.
                                    Marshal.StructureToPtr(dalriRioFirmDev, gch.AddrOfPinnedObject(), true);		// put dummy CRC16 in the object
                                    dalriRioFirmDev.CRC16 = FrescoFileUtilities.GetCRC16(bytes);
                                    Marshal.StructureToPtr(dalriRioFirmDev, gch.AddrOfPinnedObject(), true);
                                    w.Write(bytes, 0, bytes.Length);
                                    gch.Free();
                                    counter++;
                                }
                            }
                        }
                    }
                }
                // A count of zero means only the version byte was written. The file is then
                // deleted, so an empty device list leaves no file, and a later ReadBinary returns
                // false for it.
                if (counter == 0)
                {
                    File.Delete(pathContName);
                }
            }
            catch (Exception e)
            {
                // Any exception, including Convert.ToUInt32 failing on a library key, lands here.
                // The file written up to that point stays on disk.
                ErrorHandler.ErrorMessage("Error writing binary device file (" + pathContName + ").", ErrorTypes.FileError, System.Reflection.MethodBase.GetCurrentMethod().Name, e,
                    System.Diagnostics.TraceEventType.Error);
                return -1;
            }
            return counter;
        }

        /// <summary>
        /// With Pack=1 the fields sit back to back: CRC16 at bytes 0-1, Id at 2, ModelNumber at
        /// 3-6, Serial at 7-10. The enum fields follow, each taking the size of its underlying
        /// type.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack=1)]  // no padding of byte to word boundary
        private struct FirmwareDalriRioDevicesStruct
        {
           public UInt16    CRC16;					//      CRC check value over the rest of the structure
            public byte     Id;						//      device ID 1-4
            public UInt32   ModelNumber;			//      Model number. identifies object in FlashRAM
            public UInt32   Serial;					//      serial number
            public FrescoFileUtilities.DalriRioSunlightDiscountValue   SunlightDiscountFactor;	//      Sunlight Indentification, below 500 lux / above 500 lux / both
            public FrescoFileUtilities.DalriRioPhotocellTransitionTime    PhotocellTransitionOn;	//      Photocell turn on/off delay, Off, 2secs - 12 minutes
            public FrescoFileUtilities.DalriRioPhotocellTransitionTime    PhotocellTransitionOff;//       Photocell turn off delay, 0,  5secs - 12 minutes
            public FrescoFileUtilities.DalriRioADCPhotocellOnOffEnabled   ADCPhotocellOnOffEnabled;	//       Photocell Analog input turn on/off enabled/disabled. applies to PICRX versions
            public FrescoFileUtilities.DalriRioEnabledState   CloudDetection;			//       Cloud detection on/off enabled/disabled.
            public FrescoFileUtilities.DalriRioPhotocellMode  PhotocellMode;			//       Photcell Above, Below, Sparse Zone, Dense Zone
            public FrescoFileUtilities.DalriRioPhotocellDualZoneMode  DualZonePhotocellMode;	//       dual zone photocell Minimum Limit, Maximum Limit, Median
            public FrescoFileUtilities.DalriRioDualZoneOffPoint   DualZoneOffPoint;	//       dual zone off point, Normal, lower, highest
        };
    }

    #endregion
}
