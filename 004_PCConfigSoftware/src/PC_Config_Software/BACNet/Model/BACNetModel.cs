using PC_Config_Software.Utility;

namespace PC_Config_Software.BACNet.Model
{
    /// <summary>
    /// The stored values of one BACnet map entry (BACMAP.bin record, project XML "BACNET_MODEL");
    /// the object's control ids are kept by BACNetViewModel itself.
    /// </summary>
    public class BACNetModel
    {
        public FrescoFileUtilities.FirmwareBACnetObjectType BACnetObjectType { get; set; }
        public uint ObjectInstance { get; set; }
        public FirmwareObjType ObjectType { get; set; }
        public FrescoFileUtilities.FirmwareMapType MapType { get; set; }
        public byte NetworkId { get; set; }
        public byte ScriptNetworkId { get; set; }
        public byte ScriptControllerId { get; set; }

        /// <summary>Bytes of the record this version does not understand, written back unchanged.</summary>
        public byte[] UndefinedData { get; set; }
    }
}
