using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using NLog;
using PC_Config_Software.HardwareModels;
using PC_Config_Software.Utility;

namespace PC_Config_Software.BinaryConverters.DalriRioDevices
{
    /// <summary>
    /// Reads and writes nDevices.bin in format version 0: one version byte followed by fixed
    /// 11-byte device records, each with its own CRC.
    /// </summary>
    public static class DalriRioDeviceBinaryVer0
    {
        /// <summary>
        /// The only value accepted in the file's first byte; any other value makes ReadBinary
        /// reject the file.
        /// </summary>
        private const byte ConverterVersion = 0;

        /// <summary>
        /// Structure defining an dalriRio device record
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct FirmwareDalriRioDevicesStruct
        {
            /// <summary>
            /// Stored first in the record. A zero here marks the record as not valid and it is
            /// skipped without a CRC check.
            /// </summary>
            public UInt16 CRC16;
            /// <summary>
            /// A zero Id also marks the record as not valid. On write, the model's DeviceId is cast
            /// to Byte, so only its low 8 bits are kept.
            /// </summary>
            public Byte Id;
            /// <summary>
            /// Key looked up in the dalriRio device library. A record with zero here passes the CRC
            /// check but creates no device.
            /// </summary>
            public UInt32 ModelNumber;
            public UInt32 Serial;
        };

        private static Logger Log { get; } = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Adds one device node under the controller's dalriRio bus for each valid record. Returns
        /// false if the controller is null, the file is missing or empty, the version differs, any
        /// model is unknown, or any exception occurs. Records before an unknown model are still
        /// added even though the result is false.
        /// </summary>
        internal static Boolean ReadBinary(String path, HardwareTree.HardwareNode controllerNode, App.SystemDataModel systemData)
        {
            String fileName = Path.Combine(path, "nDevices.bin");
            Boolean unknownDevices = false; 

            // This check runs before the file is opened, so a null controller is reported even
            // when no device file exists.
            if (controllerNode == null)
            {
                ErrorHandler.ErrorMessage("Error locating the controller that the dalriRio device is attached to.",
                    ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Error);
                return false;
            }

            Int32 deviceNumber = 0;
            FirmwareDalriRioDevicesStruct firmwareStructFromFile;

            // A missing file returns false without an error message, so callers cannot tell it
            // apart from an empty file by the result alone.
            if (!File.Exists(fileName))
            {
                return false;
            }

            try
            {
                // The library is loaded before the file is opened. A failure here is caught below
                // and reported as a file-load error.
                LibraryLoaders.DalriRioLibrary dalriRioLibrary = LibraryLoaders.DalriRioLibrary.ReadLibrary();

                // try to read the device file
                //
                using (BinaryReader deviceFile = new BinaryReader(File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    // is the file is empty?
                    //
                    if (deviceFile.BaseStream.Length < 1)
                    {
                        return false;
                    }

                    // is the device file version correct?
                    //
                    Byte version = deviceFile.ReadByte();
                    if (version != ConverterVersion)
                    {
                        ErrorHandler.ErrorMessage("The Device file version is " + version + ", expecting " +
                            ConverterVersion + ".", ErrorTypes.IncompatibleVersion, 
                            MethodBase.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Error);
                        return false;
                    }

                    // Loops until the stream position reaches the end. A short trailing record
                    // ends the loop through the break below.
                    while (deviceFile.BaseStream.Position != deviceFile.BaseStream.Length)
                    {
                        // read dalriRio structure
                        //
                        Int32 structSize = Marshal.SizeOf(typeof(FirmwareDalriRioDevicesStruct));
                        Byte[] firmwareStructBuffer = deviceFile.ReadBytes(structSize);
                        // ReadBytes returns fewer bytes only at end of stream. The partial record
                        // is reported and dropped, and records added before it are kept.
                        if (firmwareStructBuffer.Length < structSize)
                        {
                            ErrorHandler.ErrorMessage("Incomplete record #" + (deviceNumber + 1) + " in Device file.",
                                ErrorTypes.CorruptedData, MethodBase.GetCurrentMethod().Name,
                                null, System.Diagnostics.TraceEventType.Error);
                            break;
                        }
                        // The buffer is pinned so that PtrToStructure can read from a fixed
                        // address. It is freed right after the copy, since the struct now holds
                        // its own values.
                        GCHandle pinnedPacket = GCHandle.Alloc(firmwareStructBuffer, GCHandleType.Pinned);
                        firmwareStructFromFile = (FirmwareDalriRioDevicesStruct)Marshal.PtrToStructure(
                            pinnedPacket.AddrOfPinnedObject(), typeof(FirmwareDalriRioDevicesStruct));
                        pinnedPacket.Free();

                        // check that the data is valid
                        //
                        if (firmwareStructFromFile.CRC16 == 0 || firmwareStructFromFile.Id == 0)
                        {
                            // this is likely not valid data
                        }
                        else
                        {
                            // verify the integrity of the file
                            //
                            if (firmwareStructFromFile.CRC16 != FrescoFileUtilities.GetCRC16(firmwareStructBuffer))
                            {
                                // This pre-increment is the only place deviceNumber changes, so it
                                // counts CRC failures and not the position of the record in the
                                // file.
                                ErrorHandler.ErrorMessage("Error in CRC calculation in Device file for record #" +
                                    (++deviceNumber), ErrorTypes.CorruptedData, MethodBase.GetCurrentMethod().Name,
                                    null, System.Diagnostics.TraceEventType.Error);
                            }
                            else if (firmwareStructFromFile.ModelNumber != 0)
                            {
                                LibraryLoaders.DalriRioLibraryNode node = dalriRioLibrary.GetNode(firmwareStructFromFile.ModelNumber);
                                // An unknown model is only logged here. The user message is raised
                                // once, after the whole file has been read.
                                if (node == null)
                                {
                                    Log.Warn("Unable to find node in dalriRio library");
                                    unknownDevices = true;
                                }
                                else
                                {
                                    HardwareTree.HardwareNode deviceNode = new HardwareTree.HardwareNode(new DalriRioDeviceModel(node,
                                        controllerNode.DataObject.NetworkId, controllerNode.DataObject.ControllerId, firmwareStructFromFile.Id,
                                        systemData, true)
                                    {
                                        SerialAddress = firmwareStructFromFile.Serial
                                    });

                                    // add the device to the data model
                                    //
                                    Boolean dalriRioBusFound = false;
                                    // The device goes under the first dalriRio bus child found. If
                                    // the controller has no such bus, the device node is built but
                                    // never attached.
                                    foreach (HardwareTree.HardwareNode node1 in controllerNode.Nodes)
                                    {
                                        if (node1.NodeType == Constants.HardwareNodeType.Bus && node1.DataObject.Bus == Constants.BusTypes.dalriRio)
                                        {
                                            // add the new dalriRio device node to the hardware tree
                                            //
                                            systemData.HardwareNodes.AddHardwareNode(node1, deviceNode);
                                            dalriRioBusFound = true;
                                            break;
                                        }
                                    }

                                    if (!dalriRioBusFound)
                                    {
                                        ErrorHandler.ErrorMessage("Controller is missing dalriRio bus node.", ErrorTypes.CorruptedData,
                                            MethodBase.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Error);
                                    }
                                }
                            }
                        }

                    }  // while not at the end of the file
                }

                // if any of the devices couldn't be determined, report it to the user
                //
                if (unknownDevices)
                {
                    ErrorHandler.ErrorMessage("Some devices could not be identified and have been skipped.", 
                        ErrorTypes.LibraryEntryMissingError, MethodBase.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Error);
                    return false;
                } 
            }
            catch (Exception any)
            {
                ErrorHandler.ErrorMessage("Error loading binary device file (" + fileName + ").", ErrorTypes.FileError,
                    MethodBase.GetCurrentMethod().Name, any, System.Diagnostics.TraceEventType.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes one record for each DalriRioDevice node under every dalriRio bus of the controller.
        /// Returns the number of records written, or -1 on IOException. Other exception types
        /// propagate to the caller.
        /// </summary>
        internal static Int32 WriteBinary(String path, HardwareTree.HardwareNode clusterControllerNode)
        {
            String fileName = Path.Combine(path, "nDevices.bin");
            Int32 deviceCount = 0;

            // A single struct instance is reused for every device. Each pass overwrites only Id,
            // ModelNumber and Serial before serialising, then sets CRC16.
            FirmwareDalriRioDevicesStruct firmwareDalriRioDevicesStruct = new FirmwareDalriRioDevicesStruct();

            try
            {
                // Creates the folder when it is missing. This does nothing if it already exists.
                Directory.CreateDirectory(path);
                // FileMode.Create truncates any earlier file, so a failed write can leave a
                // partial file.
                using (BinaryWriter deviceFile = new BinaryWriter(File.Open(fileName, FileMode.Create)))
                {
                    // write version number
                    //
                    deviceFile.Write(ConverterVersion);

                    foreach (HardwareTree.HardwareNode hardwareNode in clusterControllerNode.Nodes)
                    {
                        if (hardwareNode.NodeType == Constants.HardwareNodeType.Bus &&
                            hardwareNode.DataObject.Bus == Constants.BusTypes.dalriRio)
                        {
                            foreach (HardwareTree.HardwareNode deviceNode in hardwareNode.Nodes)
                            {
                                if (deviceNode.NodeType == Constants.HardwareNodeType.DalriRioDevice)
                                {
                                    // The cast assumes every DalriRioDevice node holds an
                                    // DalriRioDeviceModel. Any other object throws
                                    // InvalidCastException, which the IOException handler does not
                                    // catch.
                                    DalriRioDeviceModel dalriRioDeviceModel = (DalriRioDeviceModel)deviceNode.DataObject;
                                    firmwareDalriRioDevicesStruct.Id = (Byte)dalriRioDeviceModel.DeviceId;
                                    // Convert.ToUInt32 throws if LibraryKey is not numeric or is
                                    // out of range.
                                    firmwareDalriRioDevicesStruct.ModelNumber = Convert.ToUInt32(dalriRioDeviceModel.LibraryKey);
                                    firmwareDalriRioDevicesStruct.Serial = dalriRioDeviceModel.SerialAddress;

                                    Byte[] packetStruct = new Byte[Marshal.SizeOf(firmwareDalriRioDevicesStruct.GetType())];
                                    GCHandle pinnedBufferStruct = GCHandle.Alloc(packetStruct, GCHandleType.Pinned);
                                    // First serialisation fills the buffer so the CRC can be
                                    // computed over the record bytes.
                                    Marshal.StructureToPtr(firmwareDalriRioDevicesStruct, pinnedBufferStruct.AddrOfPinnedObject(), true);
                                    firmwareDalriRioDevicesStruct.CRC16 = FrescoFileUtilities.GetCRC16(packetStruct);
                                    // Second serialisation writes the new CRC16 into the first two
                                    // bytes of the same buffer, so the file gets the record
                                    // together with its checksum.
                                    Marshal.StructureToPtr(firmwareDalriRioDevicesStruct, pinnedBufferStruct.AddrOfPinnedObject(), true);

                                    deviceFile.Write(packetStruct, 0, packetStruct.Length);
                                    pinnedBufferStruct.Free();
                                    deviceCount++;
                                }
                            }
                        }
                    }
                }

                // if we didn't write anything, then get rid of the file
                //
                if (deviceCount == 0)
                {
                    File.Delete(fileName);
                }

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorMessage("Error writing binary device file (" + fileName + ").", ErrorTypes.FileError,
                    MethodBase.GetCurrentMethod().Name, e, System.Diagnostics.TraceEventType.Error);
                return -1;
            }

            return deviceCount;
        }
    }
}
