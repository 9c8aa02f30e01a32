/*
 * Converts group membership between the system data and the version 0 groups.bin layout: one
 * version byte, then one fixed-size, byte-packed record per group-zone pair, each carrying a
 * CRC16. Reading creates any group or zone that a valid record names but the system data lacks,
 * and links the zone to the group. Writing walks every group and each of its zones, writes one
 * record per pair, and removes the file when there are no pairs.
 */
using System.IO;
using System.Runtime.InteropServices;

using NLog;

using PC_Config_Software.App;
using PC_Config_Software.Group.ViewModel;
using PC_Config_Software.Utility;
using PC_Config_Software.Zone;

namespace PC_Config_Software.BinaryConverters.Group {
    public static class GroupBinaryVer0
    {
        private static Logger Log { get; } = LogManager.GetCurrentClassLogger();

        #region Binary Structs

        /// <summary>
        /// Pack = 1 keeps the record size equal to the sum of the field sizes, which is the stride
        /// the reader uses.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FirmwareGroupStruct {
            public ushort CRC16;
            public FrescoFileUtilities.FirmwareRecordType IsValid;
            public uint GroupId;
            public uint ZoneId;
        }

        #endregion

        private const byte ConverterVersion = 0x00;

        #region Reader

        /// <summary>
        /// Returns false when the file is missing, empty or fails with an IOException, and true
        /// otherwise, even when every record was skipped.
        /// </summary>
        internal static bool ReadBinary(string path, SystemDataModel systemData)
        {
            var fileName = Path.Combine(path, "groups.bin");
            if (!File.Exists(fileName))
                return false;
            uint groupNum = 0;
            try {
                using (var br = new BinaryReader(File.Open(fileName, FileMode.Open, FileAccess.Read)))
            //Do the following till the end of the file
            {
                if (br.BaseStream.Length < 1)
                    return false;
                br.ReadByte(); //Ignore the version number

                    while (br.BaseStream.Position != br.BaseStream.Length) {
                    // Records sit back to back with the struct size as the stride; there is no
                    // length header in this version.
                    var recordSize = Marshal.SizeOf(typeof(FirmwareGroupStruct));
                    var headerBuffer = br.ReadBytes(recordSize);
                
                    var handle = GCHandle.Alloc(headerBuffer, GCHandleType.Pinned);
                    var firmwareGroupStruct = (FirmwareGroupStruct)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(FirmwareGroupStruct));
                    handle.Free();

                    // Records with a zero CRC or not flagged Valid are skipped before the CRC
                    // check and are not counted.
                    if (firmwareGroupStruct.CRC16 == 0 || firmwareGroupStruct.IsValid != FrescoFileUtilities.FirmwareRecordType.Valid) continue;
                    // CRC
                    if (firmwareGroupStruct.CRC16 != FrescoFileUtilities.GetCRC16(headerBuffer)) {
                        ErrorHandler.ErrorMessage("Error in CRC calculation in Group file for record #" + ++groupNum, ErrorTypes.CorruptedData, System.Reflection.MethodBase.GetCurrentMethod().Name);
                        continue;
                    }

                    // groupNum counts records that failed the CRC as well as those that passed,
                    // and is used only in the error message.
                    ++groupNum;
                    // Group ids above 65535 are dropped, even though the field is 32 bits wide.
                    if (firmwareGroupStruct.GroupId > 65535)
                        continue;
                    var group = systemData.Groups.GetGroup(firmwareGroupStruct.GroupId);
                    if (group == null) {
                        group = new GroupViewModel(firmwareGroupStruct.GroupId, "Group " + firmwareGroupStruct.GroupId);
                        systemData.AddGroup(group, false);
                    }
                    // A zone already in the group is skipped, so repeated records do not add it
                    // twice.
                    if (group.DoesZoneExist(firmwareGroupStruct.ZoneId)) continue;
                    var zone = systemData.Zones.GetZone(firmwareGroupStruct.ZoneId);
                    // A zone named by a record but missing from the system data is created as
                    // "Zone N" and added, with a warning logged.
                    if (zone == null) {
                        Log.Warn($"No zone with Id {firmwareGroupStruct.ZoneId} was found for group {firmwareGroupStruct.GroupId}. Creating a new one");
                        zone = new ZoneModel(firmwareGroupStruct.ZoneId, "Zone " + firmwareGroupStruct.ZoneId);
                        systemData.Zones.AddZone(zone, false);
                    }
                    group.AddZone(zone);
                }
            }
            } catch (IOException ioEx) {
                ErrorHandler.ErrorMessage("Error loading groups file (" + fileName + ").", ErrorTypes.FileError, System.Reflection.MethodBase.GetCurrentMethod().Name, ioEx);
                return false;
            }
            return true;
        }

        #endregion

        #region Writer

        /// <summary>
        /// Rewrites groups.bin from scratch and returns the number of records written, or -1 on an
        /// IOException. A group with no zones produces no record.
        /// </summary>
        internal static int WriteBinary(string path, MainDocumentClass mainDocument)
        {
            var fileName = Path.Combine(path, "groups.bin");
            FirmwareGroupStruct firmwareGroup;
            firmwareGroup = new FirmwareGroupStruct();
            var groupModifiedCount = 0;

            // Creates the target folder first, so File.Open does not fail on a missing directory.
            Directory.CreateDirectory(path);
            try {
                using (var bw = new BinaryWriter(File.Open(fileName, FileMode.Create))) {
                    bw.Write(ConverterVersion);
                    foreach (var @group in mainDocument.SystemData.Groups.Collection) {
                        foreach (var zone in @group.ZoneCollection) {
                            firmwareGroup.IsValid = FrescoFileUtilities.FirmwareRecordType.Valid;
                            firmwareGroup.GroupId = @group.Id;
                            firmwareGroup.ZoneId = zone.Id;
                            // Each record gets a fresh buffer. The struct is marshalled, the CRC
                            // is computed over that buffer, and the struct is marshalled again so
                            // the written bytes contain the CRC.
                            var myByteArray = new byte[Marshal.SizeOf(firmwareGroup.GetType())];
                            var handle = GCHandle.Alloc(myByteArray, GCHandleType.Pinned);
                            Marshal.StructureToPtr(firmwareGroup, handle.AddrOfPinnedObject(), true);
                            firmwareGroup.CRC16 = FrescoFileUtilities.GetCRC16(myByteArray);
                            Marshal.StructureToPtr(firmwareGroup, handle.AddrOfPinnedObject(), true);
                            bw.Write(myByteArray, 0, myByteArray.Length);
                            handle.Free();
                            ++groupModifiedCount;
                        }
                    }
                }
                // With no pairs the file would hold only the version byte, so it is deleted
                // instead.
                if (groupModifiedCount < 1)
                    File.Delete(fileName);
            } catch (IOException ioEx) {
                ErrorHandler.ErrorMessage("Error writing the groups file (" + fileName + ").", ErrorTypes.FileError, System.Reflection.MethodBase.GetCurrentMethod().Name, ioEx);
                return -1;
            }
            return groupModifiedCount;
        }

        #endregion

    }
}
