/*
 * Converts group membership between the system data and the version 2 groups.bin layout. It
 * differs from version 0 in two ways: a 16-bit record length follows the version byte, and extra
 * bytes may follow each struct. Reading uses that length to step over records of any size and
 * parses only the leading struct. Writing appends each zone's UndefinedData, cut or zero-filled to
 * the requested extra size. Group and zone creation on read, and one record per group-zone pair on
 * write, follow the same rules as version 0.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

using NLog;

using PC_Config_Software.App;
using PC_Config_Software.Group.ViewModel;
using PC_Config_Software.Utility;
using PC_Config_Software.Zone;

namespace PC_Config_Software.BinaryConverters.Group {
    public static class GroupBinaryVer2
    {
        private static Logger Log { get; } = LogManager.GetCurrentClassLogger();

        #region Binary Structs

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FirmwareGroupStruct {
            public ushort CRC16;
            public FrescoFileUtilities.FirmwareRecordType IsValid;
            public uint GroupId;
            public uint ZoneId;
        }

        #endregion

        private const byte ConverterVersion = 0x02;

        #region Reader

        /// <summary>
        /// Returns false when the file is missing, empty or fails with an IOException, and true
        /// otherwise.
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

                // The stored length leaves out two bytes, matching the writer's struct size minus
                // 2 plus the extra size. Adding 2 back gives the full record stride; for example,
                // a stored 14 means 16 bytes are read per record.
                var recordLength = br.ReadInt16();
                var recordSize = Marshal.SizeOf(typeof(FirmwareGroupStruct));
                while (br.BaseStream.Position != br.BaseStream.Length) {
                    // The whole record, extra bytes included, goes into the CRC buffer. Only the
                    // leading struct is parsed, and the extra bytes are not kept.
                    var headerBuffer = br.ReadBytes(recordLength + 2);

                    var handle = GCHandle.Alloc(headerBuffer, GCHandleType.Pinned);
                    var firmwareGroupStruct = (FirmwareGroupStruct)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(FirmwareGroupStruct));
                    handle.Free();

                    // The skipping, CRC check, id limit and group and zone creation below follow
                    // the same rules as GroupBinaryVer0.ReadBinary.
                    if (firmwareGroupStruct.CRC16 == 0 || firmwareGroupStruct.IsValid != FrescoFileUtilities.FirmwareRecordType.Valid) continue;
                    // CRC
                    if (firmwareGroupStruct.CRC16 != FrescoFileUtilities.GetCRC16(headerBuffer)) {
                        ErrorHandler.ErrorMessage("Error in CRC calculation in Group file for record #" + ++groupNum, ErrorTypes.CorruptedData, System.Reflection.MethodBase.GetCurrentMethod().Name);
                        continue;
                    }

                    ++groupNum;
                    if (firmwareGroupStruct.GroupId > 65535)
                        continue;
                    var group = systemData.Groups.GetGroup(firmwareGroupStruct.GroupId);
                    if (group == null) {
                        group = new GroupViewModel(firmwareGroupStruct.GroupId, "Group " + firmwareGroupStruct.GroupId);
                        systemData.AddGroup(group, false);
                    }
                    if (group.DoesZoneExist(firmwareGroupStruct.ZoneId)) continue;
                    var zone = systemData.Zones.GetZone(firmwareGroupStruct.ZoneId);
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
        /// extraDataSize is the number of bytes appended after each struct, and it also enlarges
        /// the record length in the header. Returns the number of records written, or -1 on an
        /// IOException.
        /// </summary>
        internal static int WriteBinary(string path, MainDocumentClass mainDocument, UInt16 extraDataSize)
        {
            var fileName = Path.Combine(path, "groups.bin");
            FirmwareGroupStruct firmwareGroup;
            firmwareGroup = new FirmwareGroupStruct();
            var groupModifiedCount = 0;

            Directory.CreateDirectory(path);
            try {
                using (var bw = new BinaryWriter(File.Open(fileName, FileMode.Create))) {
                    bw.Write(ConverterVersion);
                    // The length header is written once, before any record, and counts each
                    // record's bytes minus two.
                    var structSize = (short)(Marshal.SizeOf(typeof(FirmwareGroupStruct))-2);

                    bw.Write((Int16)(structSize + extraDataSize));
                    foreach (var @group in mainDocument.SystemData.Groups.Collection) {
                        foreach (var zone in @group.ZoneCollection) {
                            firmwareGroup.IsValid = FrescoFileUtilities.FirmwareRecordType.Valid;
                            firmwareGroup.GroupId = @group.Id;
                            firmwareGroup.ZoneId = zone.Id;
                            // The buffer is sized for struct plus extra bytes and starts zeroed,
                            // so extra bytes not filled from UndefinedData stay zero.
                            var myByteArray = new byte[Marshal.SizeOf(firmwareGroup.GetType()) + extraDataSize];
                            var handle = GCHandle.Alloc(myByteArray, GCHandleType.Pinned);
                            Marshal.StructureToPtr(firmwareGroup, handle.AddrOfPinnedObject(), true);
                            if (zone.UndefinedData != null) // If Undefined data is available, write it 
                            {
                                // At most extraDataSize bytes are copied. With an extra size of 4,
                                // a 6-byte UndefinedData keeps its first 4 bytes, and a 2-byte one
                                // leaves the last 2 bytes as zero.
                                Buffer.BlockCopy(zone.UndefinedData, 0, myByteArray, Marshal.SizeOf(firmwareGroup.GetType()), Math.Min(zone.UndefinedData.Length, extraDataSize));
                            }
                            // The CRC covers the appended bytes as well as the struct, because
                            // they are copied in before it is computed.
                            firmwareGroup.CRC16 = FrescoFileUtilities.GetCRC16(myByteArray);
                            
                            // Marshalling overwrites only the struct's part of the buffer, so the
                            // copied extra bytes survive and the written record carries the new
                            // CRC16.
                            Marshal.StructureToPtr(firmwareGroup, handle.AddrOfPinnedObject(), true);
                            bw.Write(myByteArray, 0, myByteArray.Length);
                            handle.Free();
                            ++groupModifiedCount;
                        }
                    }
                }
                // No pairs means no records, so the file holding only its header is deleted.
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
