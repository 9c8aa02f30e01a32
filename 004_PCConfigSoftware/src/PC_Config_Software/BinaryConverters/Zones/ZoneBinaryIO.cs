/*
 * Maps zones.bin records to the zone list and back through FrescoFileUtilities' record file
 * helpers. A record carries only its validity and its id; any bytes past those travel with the
 * zone as UndefinedData, so writing returns what reading found.
 */
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using FrescoService.FirmwareInfo;
using FrescoService.Utility;
using PC_Config_Software.App;
using PC_Config_Software.Utility;
using PC_Config_Software.Zone;

namespace PC_Config_Software.BinaryConverters.Zones
{
    /// <summary>
    /// Reads and writes System\zones.bin: one record per zone. The names go to names.bin; extra
    /// bytes of version 2 records are kept in the zone's UndefinedData.
    /// </summary>
    public static class ZoneBinaryIO
    {
        public const string ZonesFileName = "zones.bin";

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FirmwareZoneStruct : ICrc
        {
            public ushort CRC16;
            public FrescoFileUtilities.FirmwareRecordType IsValid;
            public uint ZoneId;

            public ushort CRC { get { return CRC16; } set { CRC16 = value; } }
        }

        public static bool ReadBinary(string path, SystemDataModel systemData) =>
            FrescoFileUtilities.ReadRecordFile<FirmwareZoneStruct>(Path.Combine(path, ZonesFileName), "zone", (record, extra) =>
            {
                // Records not marked valid are skipped.
                if (record.IsValid != FrescoFileUtilities.FirmwareRecordType.Valid) return;
                var zone = systemData.Zones.GetZone(record.ZoneId);
                // A zone the model lacks is created with a placeholder name; an existing zone
                // keeps its own name.
                if (zone == null)
                {
                    zone = new ZoneModel(record.ZoneId, "Zone " + record.ZoneId);
                    systemData.Zones.AddZone(zone, false);
                }
                // An empty extra part leaves the zone's earlier data in place.
                if (extra.Length > 0) zone.UndefinedData = extra;
            });

        /// <summary>
        /// Every zone except the ZoneNotSet one is written, with its UndefinedData as the record's
        /// extra bytes.
        /// </summary>
        public static int WriteBinary(string path, MainDocumentClass mainDocument, InfoTxtModel infoTxt) =>
            FrescoFileUtilities.WriteRecordFile(Path.Combine(path, ZonesFileName), "zone", infoTxt.ZonesFileVersion, infoTxt.ZonesFileRecordSize,
                mainDocument.SystemData.Zones.Collection.Where(z => z.Id != Constants.ZoneNotSet)
                    .Select(z => (new FirmwareZoneStruct { IsValid = FrescoFileUtilities.FirmwareRecordType.Valid, ZoneId = z.Id }, z.UndefinedData)));
    }
}
