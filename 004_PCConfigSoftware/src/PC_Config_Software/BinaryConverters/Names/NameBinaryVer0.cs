/*
 * Reads and writes names.bin, a file of fixed-size name records that each pair an object type and
 * a packed Id with a 32-character name. ReadBinary skips a leading version byte, then unmarshals
 * records one at a time, checks each CRC and applies the name to the matching group, zone, room,
 * area, input, output, device, DMX output, controller or schedule in the system data. The save
 * methods open names.bin in the given folder and call private writers that marshal one record per
 * object, compute its CRC and write the bytes. Each save deletes the file when nothing was written
 * and returns -1 after logging an exception it catches.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using PC_Config_Software.Area;
using PC_Config_Software.Group.ViewModel;
using PC_Config_Software.HardwareModels;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Inputs.ViewModel;
using PC_Config_Software.Model;
using PC_Config_Software.Outputs.ViewModel;
using PC_Config_Software.Room;
using PC_Config_Software.Utility;
using static PC_Config_Software.Utility.Constants;
using PC_Config_Software.Zone;

namespace PC_Config_Software.BinaryConverters.Names
{
    /// <summary>
    /// Stateless converter for version 0 of the names file; every call works only on the path,
    /// nodes and system data passed to it.
    /// </summary>
    public static class NameBinaryVer0
    {
        /// <summary>
        /// Written as the first byte of each file this class creates; ReadBinary consumes this byte
        /// before the first record.
        /// </summary>
        private const byte ConverterVersion = 0;

        /// <summary>
        /// One name record as laid out on disk. With Pack = 1 the fields follow each other with no
        /// padding, and both reading and writing take the record size from Marshal.SizeOf of this
        /// struct, so changing a field, its type or the array size changes the file format.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FirmwareNameStruct
        {
            /// <summary>
            /// Checksum over the marshalled record; a record whose stored value is 0 is skipped on
            /// read without any check.
            /// </summary>
            public ushort CRC16;
            /// <summary>
            /// Chooses what kind of object the Id refers to, and so which branch of ReadBinary
            /// handles the record.
            /// </summary>
            public FirmwareObjType ControlType;
            /// <summary>
            /// Its meaning depends on ControlType: a plain id for groups, zones, rooms and areas;
            /// for inputs and outputs the top byte is the bus id and the low 24 bits the index; for
            /// devices and DMX outputs the whole value is the bus address.
            /// </summary>
            public uint Id;
            /// <summary>
            /// Fixed 32-element name; the writers pad shorter names with NUL characters so the
            /// array fills the field.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public char[] Name;
            /// <summary>
            /// Trailing byte that no writer assigns, so it stays 0 in every written record and
            /// ReadBinary ignores it.
            /// </summary>
            public byte Pad1;

        }
        /// <summary>
        /// Applies the names in path/names.bin to objects already in systemData. A record whose
        /// target cannot be found is skipped, so names only land on objects that exist before the
        /// call. controllerNode decides how input, output and controller Ids are resolved. Returns
        /// false when the file is missing or empty or an IOException occurs, and true otherwise,
        /// even if some records were skipped or failed their CRC.
        /// </summary>
        internal static bool ReadBinary(string path, HardwareNode controllerNode, App.SystemDataModel systemData)
        {
            var binarypath = System.IO.Path.Combine(path, "names.bin");
            FirmwareNameStruct firmwareIndividualNames;
            byte controllerId;
            byte busId;
            uint objectId;
            HardwareNode node;
            int index = 0;

            // Zeroes the whole array when it exists; nothing else in this method writes into it.
            if (systemData.UndefinedDataInNames != null)
            {
                Array.Clear(systemData.UndefinedDataInNames, 0, systemData.UndefinedDataInNames.Length);
            }

            if (!System.IO.File.Exists(binarypath)) // if no name file - simply abort
            {
                return false;
            }
            try
            {
                using (var br = new System.IO.BinaryReader(System.IO.File.Open(binarypath, System.IO.FileMode.Open, System.IO.FileAccess.Read)))
                {
                    // A zero-length file lacks even the version byte, so it is treated like a
                    // missing file.
                    if (br.BaseStream.Length < 1)
                    {
                        return false;
                    }
                    // Read only to move past it; records start at offset 1.
                    byte converterVersion = br.ReadByte();

                    // Each pass consumes one record's worth of bytes, until the position reaches
                    // the end of the stream.
                    while (br.BaseStream.Position != br.BaseStream.Length)
                    {
                        int size = Marshal.SizeOf(typeof(FirmwareNameStruct));
                        byte[] readBuffer = br.ReadBytes(size);
                        // The buffer is pinned so PtrToStructure can read it as unmanaged memory;
                        // the handle is freed right after, once the struct holds its own copy of
                        // the fields.
                        GCHandle pinnedPacket = GCHandle.Alloc(readBuffer, GCHandleType.Pinned);
                        firmwareIndividualNames = (FirmwareNameStruct)
                           Marshal.PtrToStructure(pinnedPacket.AddrOfPinnedObject(), typeof(FirmwareNameStruct));
                        pinnedPacket.Free();

                        // A zero CRC marks an empty slot. It is skipped before index is advanced,
                        // so the record numbers in error messages count only non-empty records.
                        if (firmwareIndividualNames.CRC16 == 0) continue;
                        // Compares the stored value with GetCRC16 over the whole raw buffer just
                        // read. On a mismatch the record is reported and dropped, but index still
                        // advances, so the third non-empty record is reported as record #3 whether
                        // the earlier ones were good or not.
                        if (firmwareIndividualNames.CRC16 != FrescoFileUtilities.GetCRC16(readBuffer))
                        {
                            ErrorHandler.ErrorMessage(
                                "Error in CRC calculation in Names file for record #" + (++index), ErrorTypes.CorruptedData,
                                MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
                            continue;
                        }
                        index++;
                        
                        // Every handled case ends in continue, which goes straight to the next
                        // record; only the default case uses break, which leaves the switch, after
                        // which the loop carries on the same way.
                        switch (firmwareIndividualNames.ControlType)
                        {
                            // Type none carries no name and is ignored.
                            case FirmwareObjType.OBJ_TYPE_NONE:
                                continue;
                            case FirmwareObjType.OBJ_TYPE_GROUP:
                                {
                                    // Group, zone, room and area records use the Id as it stands;
                                    // an unknown Id leaves the record unused.
                                    var @group = systemData.Groups.GetGroup(firmwareIndividualNames.Id);
                                    if (@group == null) continue;
                                    @group.Name = (string)(FixedLengthString)firmwareIndividualNames.Name;
                                }
                                continue;
                            case FirmwareObjType.OBJ_TYPE_ZONE:
                                {
                                    ZoneModel zone = systemData.Zones.GetZone(firmwareIndividualNames.Id);
                                    if (zone == null) continue;
                                    zone.Name = (string)(FixedLengthString)firmwareIndividualNames.Name;
                                }
                                continue;
                            case FirmwareObjType.OBJ_TYPE_ROOM:
                                {
                                    // Rooms are looked up in area 0 only, which matches
                                    // WriteRoomNames writing the rooms of the first area alone.
                                    var room = systemData.GetRoom(0, firmwareIndividualNames.Id);
                                    if (room == null) continue;
                                    room.Name = (string)(FixedLengthString)firmwareIndividualNames.Name;
                                }
                                continue;
                            case FirmwareObjType.OBJ_TYPE_AREA:
                                {
                                    // The uint Id is cast to int for the area lookup.
                                    AreaModel area = systemData.Areas.GetArea((int)firmwareIndividualNames.Id);
                                    if (area == null) continue;
                                    area.Name = (string)(FixedLengthString)firmwareIndividualNames.Name;
                                }
                                continue;
                            case FirmwareObjType.OBJ_TYPE_INPUT:
                                // Splits the Id: for example 0x03000005 gives bus 3 and input
                                // index 5.
                                busId = (byte)(firmwareIndividualNames.Id >> 24);
                                objectId = firmwareIndividualNames.Id & 0x00FFFFFF;
                                // On an ZENROTRO controller the bus id selects the attached dalriRio
                                // device. On any other controller type the controller itself owns
                                // the inputs.
                                if (controllerNode.NodeType == HardwareNodeType.ZENROTROController)
                                {
                                    node = controllerNode.GetAttachedDevice(BusTypes.dalriRio,
                                                                            busId);
                                }
                                else
                                {
                                    node = controllerNode;
                                }
                                // With no attached device on that bus the record is dropped.
                                if (node == null) continue;
                                // Every input on the node whose InputIndex equals the low 24 bits
                                // takes the name, and the hardware node is given the same name.
                                foreach (var input in systemData.Inputs.GetInputs(node.DataObject))
                                {
                                    if (input.InputIndex == objectId)
                                    {
                                        node.Name = input.Name = (string)(FixedLengthString)firmwareIndividualNames.Name;
                                    }
                                }
                                continue;
                            case FirmwareObjType.OBJ_TYPE_OUTPUT:
                                {
                                    // Same split as for inputs: on a ZENROTRO controller the top
                                    // byte selects the dalriRio device, and the low 24 bits are
                                    // the output number.
                                    busId = (byte)(firmwareIndividualNames.Id >> 24);
                                    objectId = firmwareIndividualNames.Id & 0x00FFFFFF;
                                    if (controllerNode.NodeType == HardwareNodeType.ZENROTROController)
                                    {
                                        node = controllerNode.GetAttachedDevice(BusTypes.dalriRio,
                                                                                busId);
                                    }
                                    else
                                    {
                                        node = controllerNode;
                                    }
                                    if (node == null) continue;
                                    // Made into a list so the AV strings below can be set by
                                    // position.
                                    var outputsInObject = systemData.Outputs.GetOutputs(node.DataObject).ToList();
                                    // On an AVI controller, output numbers above 36 carry AV
                                    // strings instead of output names: 37 to 72 set AVOnString and
                                    // 73 and above set AVOffString, matching the +36 and +72
                                    // offsets that WriteOtherControllerNames adds.
                                    if (controllerNode.NodeType == HardwareNodeType.AVIController && objectId > 36)
                                    {
                                        int avOffindex;
                                        // An objectId of exactly 72 still takes the AVOnString
                                        // path, as position 36.
                                        if (objectId > 72)
                                        {
                                            // Example: objectId 74 gives avOffindex 2, so the
                                            // second output in list order, outputsInObject[1],
                                            // gets the AV-off string. A position past the list's
                                            // count drops the record.
                                            avOffindex = (int)objectId - 72;
                                            if (avOffindex > outputsInObject.Count) continue;
                                            outputsInObject[avOffindex - 1].AVOffString = (string)(FixedLengthString)firmwareIndividualNames.Name;
                                            continue;
                                        }
                                        // Example: objectId 40 gives avOnindex 4 and sets
                                        // outputsInObject[3]. Positions are 1-based in list order,
                                        // not output Index values.
                                        int avOnindex = (int)objectId - 36;
                                        if (avOnindex > outputsInObject.Count) continue;
                                        outputsInObject[avOnindex - 1].AVOnString = (string)(FixedLengthString)firmwareIndividualNames.Name;
                                        continue;
                                    }
                                    // Plain output names are matched on output.Index against the
                                    // low 24 bits, and every match takes the name.
                                    foreach (var output in outputsInObject)
                                    {
                                        if (output.Index == objectId)
                                        {
                                            output.Name = (string)(FixedLengthString)firmwareIndividualNames.Name;
                                        }
                                    }
                                }
                                continue;
                            case FirmwareObjType.OBJ_TYPE_DEVICE:
                                {
                                    // For devices the whole Id is the bus address on the dalriRio
                                    // bus, with no bus byte packed in.
                                    if (controllerNode == null) continue;
                                    // The hardware node and its data object both take the name.
                                    var node2 = controllerNode.GetAttachedDevice(BusTypes.dalriRio, (int)firmwareIndividualNames.Id);
                                    if (node2 == null) continue;
                                    node2.Name = node2.DataObject.Name = (string)(FixedLengthString)firmwareIndividualNames.Name;
                                    // Only a device whose LibraryKey is the string "526" passes
                                    // its name on to child nodes, and then only to children with
                                    // the same key; any other device stops here.
                                    if (node2.DataObject.LibraryKey != "526") continue;
                                    foreach (HardwareNode childNodes in node2.Nodes)
                                    {
                                        if (childNodes.DataObject.LibraryKey == "526")
                                        {
                                            childNodes.Name = childNodes.DataObject.Name = node2.Name;
                                        }
                                    }
                                }
                                continue;
                            case FirmwareObjType.OBJ_TYPE_DMX_OUTPUT:
                                {
                                    // DMX devices are looked up on the DMX bus by the whole Id,
                                    // and only the data object's name is set, not the hardware
                                    // node's.
                                    if (controllerNode == null) continue;
                                    HardwareNode node2 = controllerNode.GetAttachedDevice(
                                        BusTypes.DMX, (int)firmwareIndividualNames.Id);
                                    if (node2 == null) continue;
                                    node2.DataObject.Name = (string)(FixedLengthString)firmwareIndividualNames.Name;
                                }
                                continue;
                            case FirmwareObjType.OBJ_TYPE_CONTROLLER:
                                // On an ZENROTRO controller the Id packs the controller id in the top
                                // byte and the bus id in the next byte. For example, 0x02010000
                                // gives controller 2, bus 1. Other controllers name themselves.
                                if (controllerNode.NodeType == HardwareNodeType.ZENROTROController)
                                {
                                    controllerId = (byte)(firmwareIndividualNames.Id >> 24);
                                    busId = (byte)((firmwareIndividualNames.Id >> 16) & 0x00ff);
                                    node = systemData.HardwareNodes.GetControllerNode(
                                        controllerId, busId);
                                }
                                else
                                {
                                    node = controllerNode;
                                }
                                // When the controller id and bus pair resolves to no node, the
                                // record is dropped.
                                if (node == null) continue;
                                // The node and its data object both take the name.
                                node.Name = node.DataObject.Name = (string)(FixedLengthString)firmwareIndividualNames.Name;
                                continue;
                                
                            case FirmwareObjType.OBJ_TYPE_SCHEDULE:
                                {
                                    // Only the low byte of the Id selects the schedule, so for
                                    // example 0x00000105 selects schedule 5.
                                    var index2 = (byte)(firmwareIndividualNames.Id & 0x000000ff);
                                    var schedule = systemData.Schedules.GetSchedule(index2);
                                    schedule.ScheduleName = (string)(FixedLengthString)firmwareIndividualNames.Name;
                                }
                                continue;   
                            default:
                                // An unknown type is logged and its record skipped; reading goes
                                // on with the next record.
                                ErrorHandler.ErrorMessage(
                                    "Unexpected object type " + firmwareIndividualNames.ControlType.ToString()+ " in Names.bin, skipping record.",
                                    ErrorTypes.InvalidData, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
                                break;
                        }
                    }
                }
            }
            catch (System.IO.IOException e)
            {
                // Only IOException is caught here; other exception types reach the caller. Names
                // applied from earlier records stay applied either way.
                ErrorHandler.ErrorMessage("Error loading names file (" + binarypath + ").", ErrorTypes.FileError,
                                          MethodBase.GetCurrentMethod().Name, e, TraceEventType.Error);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Writes names for the AVI controllers and button stations under ZENROTRO controllers that
        /// share the project node's network id. Returns the number of records written, or -1 on any
        /// exception.
        /// </summary>
        internal static int SaveOtherControllerNamesToBinary(string path, HardwareNode projectNode, App.MainDocumentClass mainDocument)
        {
            var binarypath = System.IO.Path.Combine(path, "names.bin");
            var rowsSaved = 0;

            try
            {
                // FileMode.Create replaces any existing names.bin in path instead of appending to
                // it.
                using (var bw = new System.IO.BinaryWriter(System.IO.File.Open(binarypath, System.IO.FileMode.Create)))
                {
                    bw.Write(ConverterVersion);
                    rowsSaved += WriteOtherControllerNames(bw, projectNode, mainDocument);
                }
                // With no record written the file holds only the version byte, so it is removed
                // and callers find no names.bin instead of an empty one.
                if (rowsSaved < 1)
                {
                    System.IO.File.Delete(binarypath);
                }
            }
            catch (Exception e)
            {
                // Any exception, including one thrown by the delete, is logged and turned into -1.
                ErrorHandler.ErrorMessage("Error writing the other controller names file (" + binarypath + ").", ErrorTypes.FileError,
                                          MethodBase.GetCurrentMethod().Name, e, TraceEventType.Error);
                return -1;
            }
            return rowsSaved;
        }
        /// <summary>
        /// Writes names.bin for one controller: a record set for every DMX and dalriRio device on
        /// its Bus branches, and for panel devices their child nodes too. The return value counts
        /// devices that produced at least one record, not records; -1 means an exception was
        /// logged.
        /// </summary>
        internal static int SaveLocalNamesToBinary(string path, HardwareNode controllerNode, App.SystemDataModel systemData)
        {
            var binarypath = System.IO.Path.Combine(path, "names.bin");
            var rowsSaved = 0;

            // Creates the folder first because File.Open with Create needs the directory to exist;
            // CreateDirectory does nothing when it already exists.
            System.IO.Directory.CreateDirectory(path);
            
            try
            {
                using (var bw = new System.IO.BinaryWriter(System.IO.File.Open(binarypath, System.IO.FileMode.Create)))
                {
                    bw.Write(ConverterVersion);
                    foreach (HardwareNode branch in controllerNode.Nodes)
                    {
                        // Only Bus branches hold devices; other children of the controller are
                        // passed over.
                        if (branch.NodeType != HardwareNodeType.Bus) continue;
                        foreach (HardwareNode device in branch.Nodes)
                        {
                            // Device types other than DMX and dalriRio are not written.
                            switch (device.NodeType)
                            {
                                case HardwareNodeType.DMXDevice:
                                    if (WriteDalriRioAndDmxNames(bw, device, systemData)) rowsSaved++;
                                    break;
                                case HardwareNodeType.DalriRioDevice:
                                    if (WriteDalriRioAndDmxNames(bw, device, systemData)) rowsSaved++;
                                    // dalriRioCapableDevice can be a owner to more devices
                                    // find all devices in branch data objects
                                    if (((DalriRioDeviceModel)device.DataObject).IsPartOfPanel)
                                    {
                                        // Each child of a panel device is written under the same
                                        // rules and adds one to the count when it produced a
                                        // record.
                                        foreach (HardwareNode node in device.Nodes)
                                        {
                                            if (WriteDalriRioAndDmxNames(bw, node, systemData)) rowsSaved++;
                                        }
                                    }
                                    break;
                                
                            }
                        }
                    }
                }
                if (rowsSaved < 1)
                {
                    System.IO.File.Delete(binarypath);
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorMessage("Error writing the names file (" + binarypath + ").", ErrorTypes.FileError,
                                          MethodBase.GetCurrentMethod().Name, e, TraceEventType.Error);
                return -1;
            }
            return rowsSaved;
        }
        /// <summary>
        /// Writes group, zone, area and room names. When the staging folder holds a names.bin, that
        /// file replaces the one in path and these records are appended after its contents; the
        /// result is then copied back to the staging folder. Returns how many of the four
        /// categories wrote something, so 0 to 4, or -1 after a logged IOException.
        /// </summary>
        internal static int SaveGlobalNamesToBinary(string path, App.MainDocumentClass mainDocument)
        {
            var binarypath = System.IO.Path.Combine(path, "names.bin");
            var rowsSaved = 0;
            var alreadyCopied = false;
            try // always save global names
            {
                // A null StagingFolder skips both the copy-in and the final copy-back.
                if (mainDocument.StagingFolder != null &&
                    System.IO.File.Exists(System.IO.Path.Combine(mainDocument.StagingFolder, "names.bin")))
                {
                    System.IO.File.Copy(System.IO.Path.Combine(mainDocument.StagingFolder, "names.bin"),
                                        System.IO.Path.Combine(path, "names.bin"), true);
                    alreadyCopied = true;
                }
                // Append mode creates the file if it is missing and otherwise writes after its
                // current contents, including whatever the staging copy brought in.
                using (var bw = new System.IO.BinaryWriter(System.IO.File.Open(binarypath, System.IO.FileMode.Append)))
                {
                    if (!alreadyCopied)
                    {
                        bw.Write(ConverterVersion); // don't add a null version if we used a version from staging folder         
                    }
                    // Each writer adds at most one to rowsSaved, however many records it wrote.
                    if (WriteGroupNames(bw, mainDocument))
                    {
                        rowsSaved++;
                    }
                    if (WriteZoneNames(bw, mainDocument))
                    {
                        rowsSaved++;
                    }
                    if (WriteAreaNames(bw, mainDocument))
                    {
                        rowsSaved++;
                    }
                    if (WriteRoomNames(bw, mainDocument))
                    {
                        rowsSaved++;
                    }
                }
                // The file is removed only when none of the four writers produced a record.
                if (rowsSaved < 1)
                {
                    System.IO.File.Delete(binarypath);
                }
                // Copies the finished file back so the staging folder holds the current global
                // names for the next call.
                if (mainDocument.StagingFolder != null)
                {
                    System.IO.File.Copy(System.IO.Path.Combine(path, "names.bin"),
                                        System.IO.Path.Combine(mainDocument.StagingFolder, "names.bin"), true);
                }
            }
            catch (System.IO.IOException e)
            {
                // Only IOException is caught; other exceptions reach the caller.
                ErrorHandler.ErrorMessage("Error writing the global names file (" + binarypath + ").", ErrorTypes.FileError,
                                          MethodBase.GetCurrentMethod().Name, e, TraceEventType.Error);
                return -1;
            }
            return rowsSaved;
        }

        /// <summary>
        /// Writes the node's own name record, and for dalriRio devices its input and output name
        /// records as well. Only names that differ from their defaults are saved. Returns true if
        /// any record was written.
        /// </summary>
        private static bool WriteDalriRioAndDmxNames(System.IO.BinaryWriter bw, HardwareNode node, App.SystemDataModel systemData)
        {
            var foundAtLeast1Name = false;
            var component = node.DataObject;
            FirmwareNameStruct firmwareIndividualNames = new FirmwareNameStruct();
            // A device whose name equals its default gets no record of its own, but its inputs and
            // outputs are still checked below.
            if (component.Name != component.DefaultName)
            {
                // DeviceId becomes the whole Id, which ReadBinary uses unchanged as the bus
                // address.
                firmwareIndividualNames.Id = (uint)component.DeviceId;
                if (node.NodeType == HardwareNodeType.DMXDevice)
                {
                    firmwareIndividualNames.ControlType = FirmwareObjType.OBJ_TYPE_DMX_OUTPUT;
                }
                else
                {
                    firmwareIndividualNames.ControlType = FirmwareObjType.OBJ_TYPE_DEVICE;
                }
                // Names shorter than 32 characters are padded with NULs to fill the fixed array.
                firmwareIndividualNames.Name = component.Name.PadRight(32, '\0').ToCharArray();
                // The struct is marshalled once so the CRC can be computed over its bytes, then
                // marshalled again into the same pinned buffer so the written bytes carry that
                // CRC. Writing the buffer before the second marshal would store the earlier CRC16
                // value.
                var nameBuffer = new byte[Marshal.SizeOf(firmwareIndividualNames.GetType())];
                var pinnedPacket = GCHandle.Alloc(nameBuffer, GCHandleType.Pinned);
                Marshal.StructureToPtr(firmwareIndividualNames, pinnedPacket.AddrOfPinnedObject(), true);  // make a buffer
                firmwareIndividualNames.CRC16 = FrescoFileUtilities.GetCRC16(nameBuffer);  //calculate CRC on the buffer
                Marshal.StructureToPtr(firmwareIndividualNames, pinnedPacket.AddrOfPinnedObject(), true);   // write to the structure again
                bw.Write(nameBuffer, 0, nameBuffer.Length);
                pinnedPacket.Free();
                foundAtLeast1Name = true;
            }
            // Only dalriRio devices carry input and output names. DMX devices get the device record
            // alone.
            if (component.HardwareType == HardwareNodeType.DalriRioDevice)
            {
                // A null result from GetInputs means there are no inputs to write.
                var inputsOnDevice = systemData.Inputs.GetInputs(component);
                if (inputsOnDevice != null)
                {
                    foreach (var input in inputsOnDevice)
                    {
                        if (input.Name != input.DefaultName)
                        {
                            firmwareIndividualNames.ControlType = FirmwareObjType.OBJ_TYPE_INPUT;
                            // EncodeInputOutputId packs the device id, cut to a byte, and the
                            // input index into one Id.
                            firmwareIndividualNames.Id = FrescoFileUtilities.EncodeInputOutputId((byte)input.DeviceId, input.InputIndex);
                            firmwareIndividualNames.Name = input.Name.PadRight(32, '\0').ToCharArray();
                            var nameBuffer = new byte[Marshal.SizeOf(firmwareIndividualNames.GetType())];
                            var pinnedPacket = GCHandle.Alloc(nameBuffer, GCHandleType.Pinned);
                            Marshal.StructureToPtr(firmwareIndividualNames, pinnedPacket.AddrOfPinnedObject(), true);
                            firmwareIndividualNames.CRC16 = FrescoFileUtilities.GetCRC16(nameBuffer);
                            Marshal.StructureToPtr(firmwareIndividualNames, pinnedPacket.AddrOfPinnedObject(), true);
                            bw.Write(nameBuffer, 0, nameBuffer.Length);
                            pinnedPacket.Free();
                            foundAtLeast1Name = true;
                        }
                    }
                }
                // Output names follow the same pattern, with OBJ_TYPE_OUTPUT.
                var outputsOnDevice = systemData.Outputs.GetOutputs(component);
                foreach (var output in outputsOnDevice)
                {
                    if (output.Name != output.DefaultName)
                    {
                        firmwareIndividualNames.ControlType = FirmwareObjType.OBJ_TYPE_OUTPUT;
                        firmwareIndividualNames.Id = FrescoFileUtilities.EncodeInputOutputId((byte)output.DeviceId, output.Index);
                        firmwareIndividualNames.Name = output.Name.PadRight(32, '\0').ToCharArray();
                        var nameBuffer = new byte[Marshal.SizeOf(firmwareIndividualNames.GetType())];
                        var pinnedPacket = GCHandle.Alloc(nameBuffer, GCHandleType.Pinned);
                        Marshal.StructureToPtr(firmwareIndividualNames, pinnedPacket.AddrOfPinnedObject(), true);
                        firmwareIndividualNames.CRC16 = FrescoFileUtilities.GetCRC16(nameBuffer);
                        Marshal.StructureToPtr(firmwareIndividualNames, pinnedPacket.AddrOfPinnedObject(), true);
                        bw.Write(nameBuffer, 0, nameBuffer.Length);
                        pinnedPacket.Free();
                        foundAtLeast1Name = true;
                    }
                }
            }
            return foundAtLeast1Name;
        }
        /// <summary>
        /// Writes a record for every group whether or not its name was changed, so it returns true
        /// whenever the collection holds any group.
        /// </summary>
        private static bool WriteGroupNames(System.IO.BinaryWriter bw, App.MainDocumentClass mainDocument)
        {
            var foundAtLeast1Name = false;
            var firmwareIndividualNames = new FirmwareNameStruct();
            foreach (GroupViewModel group in mainDocument.SystemData.Groups.Collection)
            {
               {
                    firmwareIndividualNames.ControlType = FirmwareObjType.OBJ_TYPE_GROUP;
                    firmwareIndividualNames.Id = group.Id;
                    firmwareIndividualNames.Name = group.Name.PadRight(32, '\0').ToCharArray();
                    var nameBuffer = new byte[Marshal.SizeOf(firmwareIndividualNames.GetType())];
                    var pinnedPacket = GCHandle.Alloc(nameBuffer, GCHandleType.Pinned);
                    Marshal.StructureToPtr(firmwareIndividualNames, pinnedPacket.AddrOfPinnedObject(), true);
                    firmwareIndividualNames.CRC16 = FrescoFileUtilities.GetCRC16(nameBuffer);
                    Marshal.StructureToPtr(firmwareIndividualNames, pinnedPacket.AddrOfPinnedObject(), true);
                    bw.Write(nameBuffer, 0, nameBuffer.Length);
                    pinnedPacket.Free();
                    foundAtLeast1Name = true;
                }
            }
            return foundAtLeast1Name;
        }
        /// <summary>
        /// Every zone except the one whose Id is ushort.MaxValue (65535) gets a record, and the
        /// name is written even if unchanged.
        /// </summary>
        private static bool WriteZoneNames(System.IO.BinaryWriter bw, App.MainDocumentClass mainDocument)
        {
            var foundAtLeast1Name = false;
            var firmwareIndividualNames = new FirmwareNameStruct();
            foreach (ZoneModel zone in mainDocument.SystemData.Zones.Collection)
            {
                if (zone.Id != ushort.MaxValue) // skip zone with reserved id
                { 
                    firmwareIndividualNames.ControlType = FirmwareObjType.OBJ_TYPE_ZONE;
                    firmwareIndividualNames.Id = zone.Id;
                    firmwareIndividualNames.Name = zone.Name.PadRight(32, '\0').ToCharArray();
                    var nameBuffer = new byte[Marshal.SizeOf(firmwareIndividualNames.GetType())];
                    var pinnedPacket = GCHandle.Alloc(nameBuffer, GCHandleType.Pinned);
                    Marshal.StructureToPtr(firmwareIndividualNames, pinnedPacket.AddrOfPinnedObject(), true);
                    firmwareIndividualNames.CRC16 = FrescoFileUtilities.GetCRC16(nameBuffer);
                    Marshal.StructureToPtr(firmwareIndividualNames, pinnedPacket.AddrOfPinnedObject(), true);
                    bw.Write(nameBuffer, 0, nameBuffer.Length);
                    pinnedPacket.Free();
                    foundAtLeast1Name = true;
                }
            }
            return foundAtLeast1Name;
        }
        /// <summary>
        /// Every area gets a record; there is no default-name filter.
        /// </summary>
        private static bool WriteAreaNames(System.IO.BinaryWriter bw, App.MainDocumentClass mainDocument)
        {
           
            var foundAtLeast1Name = false;
            var firmwareIndividualNames = new FirmwareNameStruct();
            foreach (AreaModel area in mainDocument.SystemData.Areas.Collection)
            {
                {
                    firmwareIndividualNames.ControlType = FirmwareObjType.OBJ_TYPE_AREA;
                    // The area Id goes in as it is; ReadBinary casts it back to int for GetArea.
                    firmwareIndividualNames.Id = area.Id;
                    firmwareIndividualNames.Name = area.Name.PadRight(32, '\0').ToCharArray();
                    var nameBuffer = new byte[Marshal.SizeOf(firmwareIndividualNames.GetType())];
                    var pinnedPacket = GCHandle.Alloc(nameBuffer, GCHandleType.Pinned);
                    Marshal.StructureToPtr(firmwareIndividualNames, pinnedPacket.AddrOfPinnedObject(), true);
                    firmwareIndividualNames.CRC16 = FrescoFileUtilities.GetCRC16(nameBuffer);
                    Marshal.StructureToPtr(firmwareIndividualNames, pinnedPacket.AddrOfPinnedObject(), true);
                    bw.Write(nameBuffer, 0, nameBuffer.Length);
                    pinnedPacket.Free();
                    foundAtLeast1Name = true;
                }
            }
            return foundAtLeast1Name;
        }
        /// <summary>
        /// Rooms are taken from Areas[0] only, which ReadBinary mirrors by looking rooms up in area
        /// 0. Every room is written, with no default-name filter.
        /// </summary>
        private static bool WriteRoomNames(System.IO.BinaryWriter bw, App.MainDocumentClass mainDocument)
        {
            var foundAtLeast1Name = false;
            
            var firmwareIndividualNames = new FirmwareNameStruct();
            // only one area supported
            foreach (RoomModel room in mainDocument.SystemData.Areas[0].RoomCollection)
            {
                {
                    firmwareIndividualNames.ControlType = FirmwareObjType.OBJ_TYPE_ROOM;
                    firmwareIndividualNames.Id = room.Id;
                    
                    firmwareIndividualNames.Name = (room.Name).PadRight(32, '\0').ToCharArray();
                    var nameBuffer = new byte[Marshal.SizeOf(firmwareIndividualNames.GetType())];
                    var pinnedPacket = GCHandle.Alloc(nameBuffer, GCHandleType.Pinned);
                    Marshal.StructureToPtr(firmwareIndividualNames, pinnedPacket.AddrOfPinnedObject(), true);
                    firmwareIndividualNames.CRC16 = FrescoFileUtilities.GetCRC16(nameBuffer);
                    Marshal.StructureToPtr(firmwareIndividualNames, pinnedPacket.AddrOfPinnedObject(), true);
                    bw.Write(nameBuffer, 0, nameBuffer.Length);
                    pinnedPacket.Free();
                    foundAtLeast1Name = true;
                }
            }
            return foundAtLeast1Name;
        }
        /// <summary>
        /// Walks every ZENROTRO controller and, for its AVI controllers and button stations, writes
        /// the controller name, changed input and output names, and for AVI outputs the AV-on and
        /// AV-off strings. Each record written adds one to the count, unlike
        /// SaveLocalNamesToBinary, which counts devices.
        /// </summary>
        private static int WriteOtherControllerNames(System.IO.BinaryWriter bw, HardwareNode projectNode, App.MainDocumentClass mainDocument)
        {
            var rowsSaved = 0;
            var firmwareIndividualNames = new FirmwareNameStruct();
            foreach (var node in mainDocument.SystemData.HardwareNodes.Collection)
            {
                // Only ZENROTRO controllers on the same network as the project node are included.
                if (node.NodeType != HardwareNodeType.ZENROTROController || projectNode.DataObject.NetworkId != node.DataObject.NetworkId) continue;
                foreach (HardwareNode subNode in node.Nodes)
                {
                    // Sub-nodes of any other type are passed over.
                    if (subNode.NodeType != HardwareNodeType.AVIController && subNode.NodeType != HardwareNodeType.Button_Station) continue;
                    {
                        // The controller record is written only when its name differs from the
                        // default; inputs and outputs are checked either way.
                        if (subNode.DataObject.Name != subNode.DataObject.DefaultName)
                        {
                            // Controller records are written with Id 0. On read, an ZENROTRO controller
                            // node resolves that to controller 0, bus 0.
                            firmwareIndividualNames.Id = 0;
                            firmwareIndividualNames.ControlType = FirmwareObjType.OBJ_TYPE_CONTROLLER;
                            firmwareIndividualNames.Name = subNode.DataObject.Name.PadRight(32, '\0').ToCharArray();
                            var nameBuffer = new byte[Marshal.SizeOf(firmwareIndividualNames.GetType())];
                            var pinnedPacket = GCHandle.Alloc(nameBuffer, GCHandleType.Pinned);
                            Marshal.StructureToPtr(firmwareIndividualNames, pinnedPacket.AddrOfPinnedObject(), true);
                            firmwareIndividualNames.CRC16 = FrescoFileUtilities.GetCRC16(nameBuffer);
                            Marshal.StructureToPtr(firmwareIndividualNames, pinnedPacket.AddrOfPinnedObject(), true);
                            bw.Write(nameBuffer, 0, nameBuffer.Length);
                            pinnedPacket.Free();
                            rowsSaved++;
                        }
                        // Inputs and outputs use the same Id encoding as in
                        // WriteDalriRioAndDmxNames.
                        var inputsOnDevice = mainDocument.SystemData.Inputs.GetInputs(subNode.DataObject);
                        if (inputsOnDevice != null)
                        {
                            foreach (var input in inputsOnDevice)
                            {
                                if (input.Name != input.DefaultName)
                                {
                                    firmwareIndividualNames.ControlType = FirmwareObjType.OBJ_TYPE_INPUT;
                                    firmwareIndividualNames.Id = FrescoFileUtilities.EncodeInputOutputId((byte)input.DeviceId, input.InputIndex);
                                    firmwareIndividualNames.Name = input.Name.PadRight(32, '\0').ToCharArray();
                                    var nameBuffer = new byte[Marshal.SizeOf(firmwareIndividualNames.GetType())];
                                    var pinnedPacket = GCHandle.Alloc(nameBuffer, GCHandleType.Pinned);
                                    Marshal.StructureToPtr(firmwareIndividualNames, pinnedPacket.AddrOfPinnedObject(), true);
                                    firmwareIndividualNames.CRC16 = FrescoFileUtilities.GetCRC16(nameBuffer);
                                    Marshal.StructureToPtr(firmwareIndividualNames, pinnedPacket.AddrOfPinnedObject(), true);
                                    bw.Write(nameBuffer, 0, nameBuffer.Length);
                                    pinnedPacket.Free();
                                    rowsSaved++;
                                }
                            }
                        }
                        var outputsOnDevice = mainDocument.SystemData.Outputs.GetOutputs(subNode.DataObject);
                        foreach (var output in outputsOnDevice)
                        {
                            if (output.Name != output.DefaultName)
                            {
                                firmwareIndividualNames.ControlType = FirmwareObjType.OBJ_TYPE_OUTPUT;
                                firmwareIndividualNames.Id = FrescoFileUtilities.EncodeInputOutputId((byte)output.DeviceId, output.Index);
                                firmwareIndividualNames.Name = output.Name.PadRight(32, '\0').ToCharArray();
                                var nameBuffer = new byte[Marshal.SizeOf(firmwareIndividualNames.GetType())];
                                var pinnedPacket = GCHandle.Alloc(nameBuffer, GCHandleType.Pinned);
                                Marshal.StructureToPtr(firmwareIndividualNames, pinnedPacket.AddrOfPinnedObject(), true);
                                firmwareIndividualNames.CRC16 = FrescoFileUtilities.GetCRC16(nameBuffer);
                                Marshal.StructureToPtr(firmwareIndividualNames, pinnedPacket.AddrOfPinnedObject(), true);
                                bw.Write(nameBuffer, 0, nameBuffer.Length);
                                pinnedPacket.Free();
                                rowsSaved++;
                            }
                            // Only AviOutput outputs go on to write AV strings; other outputs stop
                            // after their name record.
                            if (output.OutputType != OutputTypeEnum.AviOutput) continue;
                            // A null or empty AV string produces no record.
                            if (!string.IsNullOrEmpty(output.AVOffString))
                            {
                                firmwareIndividualNames.ControlType = FirmwareObjType.OBJ_TYPE_OUTPUT;
                                firmwareIndividualNames.Id =  FrescoFileUtilities.EncodeInputOutputId((byte)output.DeviceId, output.Index);
                                // The +72 offset puts the number in the range ReadBinary treats as
                                // AV-off. If EncodeInputOutputId leaves the index in the low 24
                                // bits, as ReadBinary expects, index 2 becomes 74 and is read back
                                // as the AV-off string of list position 2.
                                firmwareIndividualNames.Id += 72;
                                firmwareIndividualNames.Name = output.AVOffString.PadRight(32, '\0').ToCharArray();
                                var nameBuffer = new byte[Marshal.SizeOf(firmwareIndividualNames.GetType())];
                                var pinnedPacket = GCHandle.Alloc(nameBuffer, GCHandleType.Pinned);
                                Marshal.StructureToPtr(firmwareIndividualNames, pinnedPacket.AddrOfPinnedObject(), true);
                                firmwareIndividualNames.CRC16 = FrescoFileUtilities.GetCRC16(nameBuffer);
                                Marshal.StructureToPtr(firmwareIndividualNames, pinnedPacket.AddrOfPinnedObject(), true);
                                bw.Write(nameBuffer, 0, nameBuffer.Length);
                                pinnedPacket.Free();
                                rowsSaved++;
                            }
                            if (!string.IsNullOrEmpty(output.AVOnString))
                            {
                                firmwareIndividualNames.ControlType = FirmwareObjType.OBJ_TYPE_OUTPUT;
                                firmwareIndividualNames.Id = FrescoFileUtilities.EncodeInputOutputId((byte)output.DeviceId, output.Index);
                                // The +36 offset puts AV-on strings in the 37 to 72 range; index 4
                                // becomes 40 and is read back as the AV-on string of list position
                                // 4.
                                firmwareIndividualNames.Id += 36;
                                firmwareIndividualNames.Name = output.AVOnString.PadRight(32, '\0').ToCharArray();
                                var nameBuffer = new byte[Marshal.SizeOf(firmwareIndividualNames.GetType())];
                                var pinnedPacket = GCHandle.Alloc(nameBuffer, GCHandleType.Pinned);
                                Marshal.StructureToPtr(firmwareIndividualNames, pinnedPacket.AddrOfPinnedObject(), true);
                                firmwareIndividualNames.CRC16 = FrescoFileUtilities.GetCRC16(nameBuffer);
                                Marshal.StructureToPtr(firmwareIndividualNames, pinnedPacket.AddrOfPinnedObject(), true);
                                bw.Write(nameBuffer, 0, nameBuffer.Length);
                                pinnedPacket.Free();
                                rowsSaved++;
                            }
                        }
                    }
                }
            }
            return rowsSaved;
        }

    }
}
