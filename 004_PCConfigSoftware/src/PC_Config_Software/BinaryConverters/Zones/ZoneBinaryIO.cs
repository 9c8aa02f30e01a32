using System.IO;
using System.Linq;
using System.Reflection;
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

        public static bool ReadBinary(string path, SystemDataModel systemData)
        {
            var file = Path.Combine(path, ZonesFileName);
            var version = FrescoFileUtilities.GetVersionNumber(file);
            // A missing file is not an error.
            if (version == -100) return true;
            if (version != 0 && version != 2)
            {
                ErrorHandler.ErrorMessage("Unsupported file version (" + version + "), can not read zone file", ErrorTypes.IncompatibleVersion, MethodBase.GetCurrentMethod().Name);
                return false;
            }
            try
            {
                foreach (var (record, extra) in FrescoFileUtilities.ReadRecords<FirmwareZoneStruct>(file))
                {
                    if (record.IsValid != FrescoFileUtilities.FirmwareRecordType.Valid) continue;
                    var zone = systemData.Zones.GetZone(record.ZoneId);
                    if (zone == null)
                    {
                        zone = new ZoneModel(record.ZoneId, "Zone " + record.ZoneId);
                        systemData.Zones.AddZone(zone, false);
                    }
                    if (extra.Length > 0) zone.UndefinedData = extra;
                }
            }
            catch (System.Exception ex)
            {
                ErrorHandler.ErrorMessage("Error loading zones file (" + file + ").", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, ex);
                return false;
            }
            return true;
        }

        public static int WriteBinary(string path, MainDocumentClass mainDocument, InfoTxtModel infoTxt)
        {
            var file = Path.Combine(path, ZonesFileName);
            byte version;
            switch (infoTxt.ZonesFileVersion)
            {
                case 0:
                case 1:
                    version = 0;
                    break;
                case 2:
                    version = 2;
                    break;
                default:
                    ErrorHandler.ErrorMessage("Unsupported Firmware version (" + infoTxt.ZonesFileVersion + "), can not write zone file", ErrorTypes.IncompatibleVersion, MethodBase.GetCurrentMethod().Name);
                    return -1;
            }
            try
            {
                return FrescoFileUtilities.WriteRecords(file, version,
                    mainDocument.SystemData.Zones.Collection.Select(z => (new FirmwareZoneStruct { IsValid = FrescoFileUtilities.FirmwareRecordType.Valid, ZoneId = z.Id }, z.UndefinedData)),
                    FrescoFileUtilities.UnknownDataSize<FirmwareZoneStruct>(infoTxt.ZonesFileRecordSize));
            }
            catch (IOException ex)
            {
                ErrorHandler.ErrorMessage("Error writing the zones file (" + file + ").", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, ex);
                return -1;
            }
        }
    }
}
