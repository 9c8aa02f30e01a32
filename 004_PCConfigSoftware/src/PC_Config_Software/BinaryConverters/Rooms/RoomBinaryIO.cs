/*
 * Builds the area and room tree from rooms.bin and writes it back. ReadBinary gets each record
 * from FrescoFileUtilities.ReadRecordFile, creates any area or room the model lacks, sets the
 * room's channel count and then reads that room's channel and scene files from its own folder.
 * WriteBinary flattens every area's rooms into records, using the version and record size from
 * infoTxt.
 */
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using FrescoService.FirmwareInfo;
using FrescoService.Utility;
using PC_Config_Software.App;
using PC_Config_Software.Area;
using PC_Config_Software.BinaryConverters.Channels;
using PC_Config_Software.BinaryConverters.Scenes;
using PC_Config_Software.Room;
using PC_Config_Software.Utility;

namespace PC_Config_Software.BinaryConverters.Rooms
{
    /// <summary>
    /// Reads and writes System\rooms.bin: one record per room of every area. Reading also walks
    /// Area\&lt;area&gt;\Room\&lt;hex room&gt;\ beside it for each room's scene and channel files.
    /// The names go to names.bin.
    /// </summary>
    public static class RoomBinaryIO
    {
        public const string RoomsFileName = "rooms.bin";

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FirmwareRoomStruct : ICrc
        {
            public ushort CRC16;
            public FrescoFileUtilities.FirmwareRecordType IsValid;
            public uint AreaAndRoom;
            public byte NumberOfChannels;

            public ushort CRC { get { return CRC16; } set { CRC16 = value; } }
        }

        public static bool ReadBinary(string path, SystemDataModel systemData)
        {
            var result = true;
            result &= FrescoFileUtilities.ReadRecordFile<FirmwareRoomStruct>(Path.Combine(path, RoomsFileName), "room", (record, extra) =>
            {
                // Records not marked valid are skipped.
                if (record.IsValid != FrescoFileUtilities.FirmwareRecordType.Valid) return;
                // Area and room share one uint; writing puts the same pair back through
                // EncodeAreaAndRoom.
                var areaId = FrescoFileUtilities.DecodeControllerArea(record.AreaAndRoom);
                var roomId = FrescoFileUtilities.DecodeControllerRoom(record.AreaAndRoom);
                var area = systemData.Areas.GetArea(areaId);
                if (area == null)
                {
                    // An area known only from this file gets a placeholder name.
                    area = new AreaModel { Id = areaId, Name = "Area " + areaId };
                    systemData.Areas.Add(area, false);
                }
                var room = area.GetRoom(roomId);
                if (room == null)
                {
                    room = new RoomModel(roomId);
                    area.AddRoom(room);
                }
                // This is set on new and existing rooms alike and overwrites any value already in
                // the model.
                room.NumberOfChannels = record.NumberOfChannels;

                // The area number is decimal and the room number lower-case hex, so room 26 of
                // area 3 is read from Area\3\Room\1a.
                var roomPath = Path.Combine(path, "Area", areaId.ToString(), "Room", roomId.ToString("x"));
                result &= ChannelBinaryIO.ReadBinary(roomPath, systemData, room);
                result &= SceneBinaryIO.ReadBinary(roomPath, room);
            });
            return result;
        }

        /// <summary>
        /// Rooms are written in area order, then in each area's room order, with no extra bytes.
        /// </summary>
        public static int WriteBinary(string path, SystemDataModel systemData, InfoTxtModel infoTxt) =>
            FrescoFileUtilities.WriteRecordFile(Path.Combine(path, RoomsFileName), "room", infoTxt.RoomFileVersion, infoTxt.RoomFileRecordSize,
                systemData.Areas.Collection.SelectMany(a => a.RoomCollection.Select(r => (new FirmwareRoomStruct
                {
                    IsValid = FrescoFileUtilities.FirmwareRecordType.Valid,
                    AreaAndRoom = FrescoFileUtilities.EncodeAreaAndRoom(a.Id, r.Id),
                    NumberOfChannels = r.NumberOfChannels
                }, (byte[])null))).ToList());
    }
}
