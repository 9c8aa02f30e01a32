using System.ComponentModel;

namespace FrescoService.Network
{
    /// <summary>
    /// The first byte of every frame. The "_ANY" frames are the plain ones any node can read (and the
    /// ones discovery broadcasts use); the others are the same frames encrypted with a passphrase.
    /// The bytes are FsProtocol's and ZenrotroProtocol's frame markers.
    /// </summary>
    public enum FrescoFrameType : byte
    {
        ZENROTRO_FRAME_LEGACY_ANY = FsProtocol.ZENROTRO_LEGACY_FRAME,
        ZENROTRO_FRAME_ANY = ZenrotroProtocol.ZENROTRO_FRAME,
        ZENROTRO_FRAME_LEGACY = FsProtocol.ENCRYPTED_ZENROTRO_LEGACY_FRAME,
        ZENROTRO_FRAME = ZenrotroProtocol.ENCRYPTED_ZENROTRO_FRAME,
    }

    /// <summary>
    /// The command byte of a Zenrotro request; replies carry it with ZenrotroPacket.RESPONSE_MASK set.
    /// </summary>
    public enum ZenrotroCommandMode : byte
    {
        ZENROTRO_DISCOVER = (byte)ZenrotroMessage.ZENROTRO_CMD_WHO_IS,
        ZENROTRO_PROPSET = (byte)ZenrotroMessage.ZENROTRO_CMD_PROPERTY_SET64,
        ZENROTRO_PROPGET = (byte)ZenrotroMessage.ZENROTRO_CMD_PROPERTY_GET64,
        ZENROTRO_SUBSCRIBE = (byte)ZenrotroMessage.ZENROTRO_CMD_COV_SUBSCRIBE,
        ZENROTRO_FILE = (byte)ZenrotroMessage.ZENROTRO_CMD_FILE_OPERATION,
    }

    /// <summary>
    /// The flags byte of a Zenrotro request. DEFAULT asks for an acknowledgement; the value is not
    /// known from the code and was chosen here.
    /// </summary>
    public enum ReplyFlags : byte
    {
        DEFAULT = (byte)ZenrotroMessageFlags.Ack,
    }

    /// <summary>
    /// Channel-set attribute ids and the document modes of a legacy FILE_REQUEST.
    /// </summary>
    public static class CS
    {
        public const byte ATTRIB_INTENSITY = (byte)ATTRIBUTES.ATTRIBUTE_INTENSITY;
        public const byte ATTRIB_COLORTEMPERATURE = (byte)ATTRIBUTES.ATTRIBUTE_COLOR_TEMP;
        public const byte ATTRIB_COLOR = (byte)ATTRIBUTES.ATTRIBUTE_COLOR;

        /// <summary>
        /// The modes FrescoApplication sends are FileOperations values. GETDOCUMENTOLD and
        /// SAVEDIRECTORYLISTING are sent by nothing; their values were chosen here.
        /// </summary>
        public enum ATTRIB_DOCUMENTMODE : byte
        {
            ATTRIB_DOCUMENTMODE_GETDOCUMENTOLD = 0,
            ATTRIB_DOCUMENTMODE_SAVEDOCUMENT = (byte)FileOperations.OPER_WRITE,
            ATTRIB_DOCUMENTMODE_GETDOCUMENT = (byte)FileOperations.OPER_READ,
            ATTRIB_DOCUMENTMODE_DELETEDOCUMENT = (byte)FileOperations.OPER_DELETE,
            ATTRIB_DOCUMENTMODE_MAKEDIRECTORY = (byte)FileOperations.OPER_MDIR,
            ATTRIB_DOCUMENTMODE_SAVEDIRECTORYLISTING = 7,
        }
    }

    public enum FileOperationStatus : ushort
    {
        FILE_OPERATION_SUCCESS = 0,
    }

    /// <summary>
    /// Object types of the property model, as ZenrotroObject values. Initialization (the controller's
    /// own settings) and Dalririo (devices on its bus) are not named in ZenrotroObject: CONTROLLER
    /// and DEVICE were chosen.
    /// </summary>
    public enum ObjectType : byte
    {
        Initialization = (byte)ZenrotroObject.OBJ_TYPE_CONTROLLER,
        Zone = (byte)ZenrotroObject.OBJ_TYPE_ZONE,
        Grp = (byte)ZenrotroObject.OBJ_TYPE_GROUP,
        Output = (byte)ZenrotroObject.OBJ_TYPE_OUTPUT,
        Dalririo = (byte)ZenrotroObject.OBJ_TYPE_DEVICE,
    }

    /// <summary>
    /// Property ids under the names FrescoApplication uses, pointing at ZenrotroProperty. Where the
    /// name matches none exactly (NET_ID, NET_ADD, NET_REMOVE, NUMBER_OF_RW, NON_DIM, ATTRIBUTES) the
    /// nearest was chosen here; a device must confirm them.
    /// </summary>
    public enum PropertyId : ushort
    {
        PROP_INIT_NAME = (ushort)ZenrotroProperty.PROPERTY_NAME,
        PROP_CONTROL = (ushort)ZenrotroProperty.PROPERTY_CONTROL,
        PROP_MASTER_AFFECTS = (ushort)ZenrotroProperty.PROPERTY_CHANNEL_MASTER_AFFECTS,
        PROP_ROOM_ID = (ushort)ZenrotroProperty.PROPERTY_ROOM_ID,
        PROP_FADE_TIME = (ushort)ZenrotroProperty.PROPERTY_FADE,
        PROP_NET_ID = (ushort)ZenrotroProperty.PROPERTY_NETWORK,
        PROP_NON_DIM = (ushort)ZenrotroProperty.PROPERTY_ATTRIBUTE_FLAGS,
        PROP_IS_SHADE_CHANNEL = (ushort)ZenrotroProperty.PROPERTY_CHANNEL_SHADE,
        PROP_IS_UP_DOWN_CHAN = (ushort)ZenrotroProperty.PROPERTY_CHANNEL_UP_DOWN,
        PROP_IS_SHADE_BLACK = (ushort)ZenrotroProperty.PROPERTY_CHANNEL_SHADE_BLACKOUT,
        PROP_FIRMWARE_VERSION = (ushort)ZenrotroProperty.PROPERTY_FIRMWARE_VERSION_TEXT,
        PROP_BOOTER_VERSION = (ushort)ZenrotroProperty.PROPERTY_LOADER_VERSION_TEXT,
        PROP_CLOCK_MODE = (ushort)ZenrotroProperty.PROPERTY_LOADER_MODE,
        PROP_PRESENTVALUE = (ushort)ZenrotroProperty.PROPERTY_PRESENT_VALUE,
        PROP_IN_WARN = (ushort)ZenrotroProperty.PROPERTY_IN_WARN,
        PROP_RESET = (ushort)ZenrotroProperty.PROPERTY_RESET,
        PROP_NET_ADD = (ushort)ZenrotroProperty.PROPERTY_CREATE,
        PROP_NUMBER_OF_RW = (ushort)ZenrotroProperty.PROPERTY_OBJECT_COUNT,
        PROP_OBJECT_ID = (ushort)ZenrotroProperty.PROPERTY_OBJECT_ID,
        PROP_ADD_OBJECT = (ushort)ZenrotroProperty.PROPERTY_OBJECT_MEMBER_ADD,
        PROP_REMOVE_OBJECT = (ushort)ZenrotroProperty.PROPERTY_OBJECT_MEMBER_REMOVE,
        PROP_NET_REMOVE = (ushort)ZenrotroProperty.PROPERTY_DELETE,
        PROP_DEFAULT_NAME = (ushort)ZenrotroProperty.PROPERTY_DEFAULT_NAME,
        PROP_ATTRIBUTES = (ushort)ZenrotroProperty.PROPERTY_ATTRIBUTE_VALUE,
        PROP_INCLUDED = (ushort)ZenrotroProperty.PROPERTY_INCLUDED,
        PROP_ATTRIBUTE_LIMITS = (ushort)ZenrotroProperty.PROPERTY_ATTRIBUTE_LIMITS,
        PROP_PROTO_VERSION = (ushort)ZenrotroProperty.PROPERTY_PROTOCOL_VERSION,
    }

    /// <summary>
    /// How a project or firmware reaches a controller. The callers use several names for each way;
    /// the later names stand for the same value.
    /// </summary>
    public enum TransferType
    {
        [Description("Ethernet")] Ethernet = 0,
        [Description("USB")] Usb = 1,
        [Description("Ethernet")] Network = Ethernet,
        [Description("USB")] USB = Usb,
        [Description("USB")] Mark64 = Usb,
    }
}
