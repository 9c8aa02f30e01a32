/*
 * Defines the codes and fixed binary layouts used for Zenrotro messages. Command bytes, status
 * codes, object and property identifiers, and file ids are byte- or short-backed enums, so each
 * one fits the field that carries it. The structs use sequential layout with Pack = 1, so their
 * marshalled size is the sum of their fields with no padding. FileOperationData is embedded at the
 * start of each file info and file response struct, so those three structs share the same six-byte
 * prefix.
 */
using System;
using System.Runtime.InteropServices;

namespace FrescoService.Network
{
    /// <summary>
    /// Command codes are explicit and not contiguous: 0x06 to 0x0A, 0x11 to 0x14 and others have no
    /// member. A new command therefore needs its own explicit value rather than relying on the next
    /// implicit one.
    /// </summary>
    public enum ZenrotroMessage : byte
    {
        ZENROTRO_CMD_RESERVED            = 0x00,
        ZENROTRO_CMD_WHO_IS              = 0x01,
        ZENROTRO_CMD_WHO_HAS             = 0x02,
        ZENROTRO_CMD_KEEP_ALIVE          = 0x03,
        ZENROTRO_CMD_NETMASTER           = 0x04,
        ZENROTRO_CMD_REQUEST             = 0x05,
        ZENROTRO_CMD_PROPERTY_SET32      = 0x0B,
        ZENROTRO_CMD_PROPERTY_GET32      = 0x0C,
        ZENROTRO_CMD_PROPERTY_SET64      = 0x0D,
        ZENROTRO_CMD_PROPERTY_GET64      = 0x0E,
        /// <summary>
        /// Written in lower-case hex, but it is the same value as 0x0F, which falls between
        /// PROPERTY_GET64 (0x0E) and DISTRIBUTE64 (0x10).
        /// </summary>
        ZENROTRO_CMD_PROPERTY_DISTRIBUTE32 = 0x0f,
        ZENROTRO_CMD_PROPERTY_DISTRIBUTE64 = 0x10,
        ZENROTRO_CMD_COV_SUBSCRIBE       = 0x15,
        ZENROTRO_CMD_COV_NOTIFICATION    = 0x16,
        ZENROTRO_CMD_FILE_OPERATION      = 0x1F,
        ZENROTRO_CMD_ZONE_ATTRIBUTE      = 0x28,
    }

    /// <summary>
    /// Each identifier is a one-character string: the digits 0 to 9 for the controller and modules,
    /// and letters for module types.
    /// </summary>
    public static class ModuleIds
    {
        public const string Controller = "0";
        public const string Module1 = "1";
        public const string Module2 = "2";
        public const string Module3 = "3";
        public const string Module4 = "4";
        public const string Module5 = "5";
        public const string Module6 = "6";
        public const string Module7 = "7";
        public const string Module8 = "8";
        public const string Module9 = "9";
        /// <summary>
        /// The module-type letters are distinct from every digit id above, so a single character
        /// tells a type code apart from a module number.
        /// </summary>
        public const string ModuleTypeLoEnd = "L";
        public const string ModuleTypeHiEnd = "H";
        public const string ModuleTypeRelay = "R";
        public const string ModuleTypeRelayDimmer = "Z";
        public const string ModuleTypeDALI = "D";
    }

    /// <summary>
    /// These values are the same strings as ModuleIds.Module1 to Module3. A bare "1" cannot show
    /// which of the two classes it came from, so callers must know the context.
    /// </summary>
    public static class ModuleType
    {
        public const string ModuleLoEnd = "1";
        public const string ModuleHiEnd = "2";
        public const string ModuleDALI = "3";
    }

    [Flags]
    public enum ZenrotroMessageFlags : byte
    {
        None = 0x00,
        /// <summary>
        /// Ack is the top bit of the flags byte, so masking with 0x80 tests it. The other seven
        /// bits have no names here.
        /// </summary>
        Ack = 0x80,
    }

    /// <summary>
    /// These one-byte codes use a different numbering from ZenrotroMessageStatus. For example, an
    /// unsupported command is 0x05 here and -3 there.
    /// </summary>
    public enum ZenrotroStatus : byte
    {
        ZENROTRO_STATUS_OK = 0x00,
        ZENROTRO_STATUS_NOT_ALLOWED = 0x01,
        /// <summary>
        /// Three codes describe how a response is split: non-segmented (0x02), segmented (0x03) and
        /// last segment (0x04).
        /// </summary>
        ZENROTRO_STATUS_NON_SEGMENTED_RESPONSE = 0x02,
        ZENROTRO_STATUS_SEGMENTED_RESPONSE = 0x03,
        ZENROTRO_STATUS_LAST_SEGMENTED_RESPONSE = 0x04,
        ZENROTRO_STATUS_UNSUPPORTED_CMD = 0x05,
        ZENROTRO_STATUS_UNSUPPORTED_PROPERTY = 0x06,
        ZENROTRO_STATUS_UNSUPPORTED_OBJECT = 0x07,
        ZENROTRO_STATUS_UNSUPPORTED_PARAMETER = 0x08,
        ZENROTRO_STATUS_INVALID_LENGTH = 0x09,
        ZENROTRO_STATUS_NO_EXIST = 0x0A,
        ZENROTRO_STATUS_UNSUPPORTED_OBJECT_ID = 0x0B,
    }

    [Flags]
    public enum ZenrotroNetworkMask : byte
    {
        None = 0x00,
        Local = 0x01,
        Fresco = 0x02,
        dalriRio = 0x03,
        Ethernet = 0x04,
        Bluetooth = 0x05,
        FromScheduler = 0x06,
        BacnetClient = 0x07,

        /// <summary>
        /// Last takes the next implicit value, 8, one past BacnetClient.
        /// </summary>
        Last
    }

    /// <summary>
    /// Product codes use a numbering separate from ZenrotroType. For example, FCS7 is 10 here and 1 in
    /// ZenrotroType, so a value from one enum must be mapped, not cast, to the other.
    /// </summary>
    public enum ZenrotroProductCode : byte
    {
        Invalid = 0,
        /// <summary>
        /// Members are not declared in numeric order: RB is 2, LMP 7, FCS7 10, AVI 11 and FCSVYB
        /// 12. Code 12 has no counterpart in ZenrotroType.
        /// </summary>
        FCS7 = 10,
        LMP = 7,
        AVI = 11,
        RB = 2,
        FCSVYB = 12
    }

    public enum ZenrotroType : byte
    {
        /// <summary>
        /// Values run from 0 to 4 with no gaps. Invalid at 0 is what a zero-initialised byte field
        /// reads as.
        /// </summary>
        Invalid = 0,
        FCS7 = 1,
        LMP = 2,
        RB = 3,
        AVI = 4
    }

    /// <summary>
    /// Object type codes are explicit and stored as a byte, so they fit the one-byte ObjectType
    /// field in ZenrotroPropertyData64.
    /// </summary>
    public enum ZenrotroObject : byte
    {
        /// <summary>
        /// OBJ_TYPE_NONE is 0, so the ObjectType byte of a default ZenrotroPropertyData64 reads as
        /// this member.
        /// </summary>
        OBJ_TYPE_NONE = 0,
        OBJ_TYPE_ZONE = 1,
        OBJ_TYPE_GROUP = 2,
        OBJ_TYPE_CHANNEL = 3,
        OBJ_TYPE_SCENE = 4,
        OBJ_TYPE_INPUT = 5,
        OBJ_TYPE_LINK = 6,
        OBJ_TYPE_ROOM = 7,
        OBJ_TYPE_SLIDER = 8,
        OBJ_TYPE_AREA = 9,
        OBJ_TYPE_OUTPUT = 10,
        OBJ_TYPE_DMX_OUTPUT = 11,
        OBJ_TYPE_DEVICE = 12,
        OBJ_TYPE_SCHEDULE = 13,
        OBJ_TYPE_GUI = 14,
        OBJ_TYPE_ROOM_CHANNEL = 15,
        OBJ_TYPE_ROOM_SCENE = 16,
        OBJ_TYPE_CONTROLLER = 17,
        OBJ_TYPE_FILE = 18,
        OBJ_TYPE_ASSIGNMENT = 19,
        OBJ_TYPE_EVENT = 20,
    }

    /// <summary>
    /// The underlying type is ushort to match the two-byte Property field in ZenrotroPropertyData64.
    /// </summary>
    public enum ZenrotroProperty : ushort
    {
        /// <summary>
        /// Every property code is explicit and runs from 0 to 201 with no gaps. A new property must
        /// take 202 and move PROPERTY_LAST up.
        /// </summary>
        PROPERTY_INVALID = 0,
        PROPERTY_ZONE = 1,
        PROPERTY_DMX_ADDRESS = 2,
        PROPERTY_FIXTURE_ID = 3,
        PROPERTY_NAME = 4,
        PROPERTY_ZENROTRO_DEVICE_TYPE = 5,
        PROPERTY_MANUFACTURER = 6,
        PROPERTY_PERSONALITY = 7,
        PROPERTY_DALRIRIO_MODEL = 8,
        PROPERTY_SERIALNUMBER = 9,
        PROPERTY_THRESHOLD = 10,
        PROPERTY_CURVE = 11,
        PROPERTY_HI_SET = 12,
        PROPERTY_LO_SET = 13,
        PROPERTY_TIMEOUT = 14,
        PROPERTY_CONTROL = 15,
        PROPERTY_OCC_MODE = 16,
        PROPERTY_TYPE = 17,
        PROPERTY_IP_ADDRESS = 18,
        PROPERTY_SUBNET_ADDRESS = 19,
        PROPERTY_BROADCAST_ADDRESS = 20,
        PROPERTY_ROOM = 21,
        PROPERTY_AREA = 22,
        PROPERTY_CHANNEL_OBVELIX = 23,
        PROPERTY_CHANNEL_MASTER_AFFECTS = 24,
        PROPERTY_ROOM_ID = 25,
        PROPERTY_FADE = 26,
        PROPERTY_CHANNELMASK = 27,
        PROPERTY_SCREEN_TIMEOUT_IDLE = 28,
        PROPERTY_SCREEN_TIMEOUT_DIM = 29,
        PROPERTY_SCREEN_TIMEOUT_OFF = 30,
        PROPERTY_SHOW_AV_PAGE = 31,
        PROPERTY_SHOW_CLIMATE_PAGE = 32,
        PROPERTY_SHOW_SHADES_PAGE = 33,
        PROPERTY_SHOW_PARTITION_PAGE = 34,
        PROPERTY_START_ON_LIGHTS_ON_PAGE = 35,
        PROPERTY_SHOW_LOGO_PAGE = 36,
        PROPERTY_PROXIMITY_THRESHOLD = 37,
        PROPERTY_SCREEN_BRIGHTNESS = 38,
        PROPERTY_SCREEN_BRIGHTNESS_IDLE = 39,
        PROPERTY_IP_TYPE = 40,
        PROPERTY_NETWORK = 41,
        PROPERTY_BUS_ID = 42,
        PROPERTY_DMX_SPEED = 43,
        PROPERTY_BAUD = 44,
        PROPERTY_STATUS_BRIGHTNESS = 45,
        PROPERTY_INPUT_CNTRL_MASK = 46,
        PROPERTY_BLUETOOTH_ENABLED = 47,
        PROPERTY_INDICATOR = 48,
        PROPERTY_ENABLED = 49,
        PROPERTY_UPDATELIST = 50,
        PROPERTY_VIRTUAL_UPDATELIST = 51,
        PROPERTY_OBJECT_CONFIGURATION = 52,
        PROPERTY_STATUS = 53,
        PROPERTY_NAME_BUFFER = 54,
        PROPERTY_CHANNEL_INCLUDE = 55,
        PROPERTY_ATTRIBUTE_FLAGS = 56,
        PROPERTY_DALRIRIO_SUNLIGHT_DISCOUNT = 57,
        PROPERTY_DALRIRIO_ADC_PHOTOCELL_ONOFF = 58,
        PROPERTY_DALRIRIO_CLOUD_DETECTION = 59,
        PROPERTY_DALRIRIO_DUALZONE_OFFPOINT = 60,
        PROPERTY_DALRIRIO_DUALZONE_OFFSET = 61,
        PROPERTY_DALRIRIO_DUALZONE_PHOTOCELL_MODE = 62,
        PROPERTY_DALRIRIO_FOLLOW_PHOTOCELL_MODE = 63,
        PROPERTY_DALRIRIO_PHOTOCELL_MODE = 64,
        PROPERTY_DALRIRIO_PHOTOCELL_TRANSITION_OFF = 65,
        PROPERTY_DALRIRIO_PHOTOCELL_TRANSITION_ON = 66,
        PROPERTY_DALRIRIO_PHOTOCELL_SETPOINT = 67,
        PROPERTY_DALRIRIO_DIMMING_RATE = 68,
        PROPERTY_DALRIRIO_BUTTON_ACTION = 69,
        PROPERTY_DALRIRIO_MICROPHONICS = 70,
        PROPERTY_DALRIRIO_MICROPHONICS_GRACE_PERIOD = 71,
        PROPERTY_MASK = 72,
        PROPERTY_UNMASK = 73,
        PROPERTY_PHYSICAL_ADDRESS = 74,
        PROPERTY_DISPLAY_NAME = 75,
        PROPERTY_ROOM_TAG = 76,
        PROPERTY_MAX_BUS_ID = 77,
        PROPERTY_CHANNEL_SHADE = 78,
        PROPERTY_CHANNEL_UP_DOWN = 79,
        PROPERTY_CHANNEL_SHADE_BLACKOUT = 80,
        PROPERTY_FIRMWARE_VERSION_TEXT = 81,
        PROPERTY_LOADER_VERSION_TEXT = 82,
        PROPERTY_DRIVER = 83,
        PROPERTY_SHADE_SERIAL_IDS = 84,
        PROPERTY_CHANNEL_COUNT = 85,
        PROPERTY_LOADER_MODE = 86,
        PROPERTY_BUTTON_TYPE = 87,
        PROPERTY_PRESENT_VALUE = 88,
        PROPERTY_ATTRIBUTE_TYPE = 89,
        PROPERTY_WARN = 90,
        PROPERTY_WARN_DIM = 91,
        PROPERTY_IN_WARN = 92,
        PROPERTY_DALRIRIO_GFX_SCREEN_SAVER_MODE = 93,
        PROPERTY_DALRIRIO_GFX_PASSWORD_PROTECTION = 94,
        PROPERTY_RESET = 95,
        PROPERTY_COV_STATE = 96,
        PROPERTY_ACTIVE_ROOM_LINKS = 97,
        PROPERTY_OUTPUT_ON_STRING = 98,
        PROPERTY_OUTPUT_OFF_STRING = 99,
        PROPERTY_STATUS_INVALID = 100,
        PROPERTY_DALRIRIO_GLOBAL_CHANNEL = 101,
        PROPERTY_OVERRIDE_STATE = 102,
        PROPERTY_SOFT_INIT = 103,
        PROPERTY_DATE_TIME = 104,
        PROPERTY_LOCATION_DESCRIPTION = 105,
        PROPERTY_TIME_ZONE = 106,
        PROPERTY_LONGITUDE = 107,
        PROPERTY_LATITUDE = 108,
        PROPERTY_DAYLIGHT_SAVINGS = 109,
        PROPERTY_DST_BEGIN_TIME = 110,
        PROPERTY_DST_BEGIN_WEEK = 111,
        PROPERTY_DST_BEGIN_DAY = 112,
        PROPERTY_DST_BEGIN_MONTH = 113,
        PROPERTY_DST_END_TIME = 114,
        PROPERTY_DST_END_WEEK = 115,
        PROPERTY_DST_END_DAY = 116,
        PROPERTY_DST_END_MONTH = 117,
        PROPERTY_DST_OFFSET = 118,
        PROPERTY_SCHEDULE_ROLLOVER_TIME = 119,
        PROPERTY_CREATE = 120,
        PROPERTY_DATE_ASSIGNMENTS = 121,
        PROPERTY_DATE_ASSIGNMENTS_COUNT = 122,
        PROPERTY_SCHEDULE_ID = 123,
        PROPERTY_SCHEDULE_EVENT = 124,
        PROPERTY_SCHEDULE_EVENT_DELETE = 125,
        PROPERTY_SCHEDULE_EVENT_MODIFY = 126,
        PROPERTY_YES_NO = 127,
        PROPERTY_ACTIVE_SCHEDULE = 128,
        PROPERTY_SCHEDULE_SUSPENDED_STATE = 129,
        PROPERTY_OBJECT_COUNT = 130,
        PROPERTY_OBJECT_ID = 131,
        PROPERTY_OBJECT_MEMBER_ADD = 132,
        PROPERTY_OBJECT_MEMBER_REMOVE = 133,
        PROPERTY_DELETE = 134,
        PROPERTY_BUTTON_COUNT = 135,
        PROPERTY_MODEL = 136,
        PROPERTY_DRY_INPUT_TYPE = 137,
        PROPERTY_DEFAULT_NAME = 138,
        PROPERTY_CONFIGURED = 139,
        PROPERTY_CAPTURE_SCREEN = 140,
        PROPERTY_ATTRIBUTE_VALUE = 141,
        PROPERTY_BLINK = 142,
        PROPERTY_CALIBRATE = 143,
        PROPERTY_LED_LOGIC = 144,
        PROPERTY_IDENTIFY = 145,
        PROPERTY_DEREFERENCED_CONTROL = 146,
        PROPERTY_ATTRIBUTE_UPDATE = 147,
        PROPERTY_STATUS_FLAGS = 148,
        PROPERTY_INCLUDED = 149,
        PROPERTY_BUTTON_EVENT = 150,
        PROPERTY_AUTOMODE = 151,
        PROPERTY_ZENROTRO_STATS = 152,
        PROPERTY_ATTRIBUTE_LIMITS = 153,
        PROPERTY_RESTORE_DEFAULTS = 154,
        PROPERTY_DALRIRIO_PHOTOCELL_FOOTCANDLE = 155,
        PROPERTY_DALRIRIO_WALLPOD_DIMMING_ADJUSTMENTS = 156,
        PROPERTY_DALRIRIO_DIMMING_ALWAYS_ON = 157,
        PROPERTY_BACNET_ID = 158,
        PROPERTY_BACNET_PORT = 159,
        PROPERTY_OCCUPIED = 160,
        PROPERTY_SHOW_LIGHTS_BUTTON = 161,
        PROPERTY_ZENROTRO_PORT = 162,
        PROPERTY_BACNET_DATABASE_REVISION = 163,
        PROPERTY_DIGITAL_HI_SET = 164,
        PROPERTY_DIGITAL_LO_SET = 165,
        PROPERTY_UPTIME = 166,
        PROPERTY_OCCUPANCY_STATE = 167,
        PROPERTY_MONTH = 168,
        PROPERTY_DAY = 169,
        PROPERTY_YEAR = 170,
        PROPERTY_WEEKDAY = 171,
        PROPERTY_HOUR = 172,
        PROPERTY_MINUTE = 173,
        PROPERTY_TIME = 174,
        PROPERTY_SUNRISE = 175,
        PROPERTY_SUNSET = 176,
        PROPERTY_MIDDAY = 177,
        PROPERTY_ADJUST = 178,
        PROPERTY_START = 179,
        PROPERTY_STOP = 180,
        PROPERTY_SCENE_SCRIPT_ID = 181,
        PROPERTY_PROTOCOL_VERSION = 182,
        PROPERTY_DALRIRIO_INPUT_MODE = 183,
        PROPERTY_DALRIRIO_INPUT_LOW_SET = 184,
        PROPERTY_DALRIRIO_INPUT_MID_SET = 185,
        PROPERTY_DALRIRIO_INPUT_HIGH_SET = 186,
        PROPERTY_DALRIRIO_INPUT_DEADBAND = 187,
        PROPERTY_DALRIRIO_ALARM_INPUT = 188,
        PROPERTY_DALRIRIO_RELAY_MODE = 189,
        PROPERTY_DALRIRIO_RELAY_END_STATE = 190,
        PROPERTY_DALRIRIO_RELAY_THROW_DELAY = 191,
        PROPERTY_DALRIRIO_FADE_ON_TIME = 192,
        PROPERTY_DALRIRIO_FADE_OFF_TIME = 193,
        PROPERTY_DALRIRIO_INPUT_RLX_MODE = 194,
        PROPERTY_ATTRIBUTE_MEMBERS_MATCH = 195,
        PROPERTY_ATTRIBUTE_STATE = 196,
        PROPERTY_ONLINE = 197,
        PROPERTY_CAPABILITIES = 198,
        PROPERTY_PARENT_OBJECT = 199,
        PROPERTY_DALRIRIO_OUTPUT_POSITION = 200,
        PROPERTY_DALRIRIO_SPECIAL_MODES = 201,

        /// <summary>
        /// PROPERTY_LAST is one past the highest real property, 201.
        /// </summary>
        PROPERTY_LAST = 202,
    }

    /// <summary>
    /// Members take implicit values 0 to 9 in declaration order. PROPERTY_CNTRL_TYPE_LAST is 7, and
    /// ROOM_SCENE and ROOM_CHANNEL after it are 8 and 9. Inserting or reordering a member changes
    /// every later value.
    /// </summary>
    public enum ZenrotroControlTypes : byte
    {
        PROPERTY_CNTRL_NONE,
        PROPERTY_CNTRL_GROUP,
        PROPERTY_CNTRL_ZONE,
        PROPERTY_CNTRL_SCENE,
        PROPERTY_CNTRL_CHANNEL,
        PROPERTY_CNTRL_LINK,
        PROPERTY_CNTRL_SCRIPT,
        PROPERTY_CNTRL_TYPE_LAST,
        PROPERTY_CNTRL_ROOM_SCENE,
        PROPERTY_CNTRL_ROOM_CHANNEL
    }

    /// <summary>
    /// File ids are implicit, running from 0 for FILE_ID_SUPERVISOR to 18 for FILE_ID_DMX_LIB.
    /// Reordering the list renumbers every id after the change.
    /// </summary>
    public enum ZenrotroFileId : byte
    {
        FILE_ID_SUPERVISOR = 0,
        FILE_ID_LOADER,
        FILE_ID_APPLICATION,
        FILE_ID_INFO_FILE,
        FILE_ID_LIB_DATA,
        FILE_ID_IMAGES_DATA,
        FILE_ID_LOG_DATA,
        FILE_ID_LOCAL_DATA,
        FILE_ID_FIRMWARE,
        FILE_ID_ZENROTRO_DATA,
        FILE_ID_GLOBAL_DATA,
        FILE_ID_FONTS,
        FILE_ID_SCHEDULE_DATA,
        FILE_ID_ROOM_DATA,
        FILE_ID_SYSTEM_DATA,
        FILE_ID_PROGRAMMING,
        FILE_ID_ALL_DATA,
        FILE_ID_DALRIRIO_LIB,
        FILE_ID_DMX_LIB,

        // The name the PC software's Ethernet export uses for the project file.
        ZENROTRO_PROGRAM = FILE_ID_PROGRAMMING,
    }

    /// <summary>
    /// Operation codes are implicit, from 0 to 6. READ_INFO_GET is 6 and WRITE_INFO_GET is 0.
    /// </summary>
    public enum ZenrotroFileOperation : byte
    {
        FILE_OPERATION_WRITE_INFO_GET = 0,
        FILE_OPERATION_ERASE,
        FILE_OPERATION_EXECUTE,
        FILE_OPERATION_WRITE,
        FILE_OPERATION_READ,
        FILE_OPERATION_CREATE,
        FILE_OPERATION_READ_INFO_GET
    }

    /// <summary>
    /// Errors are zero or negative so they can share a signed result with non-negative values.
    /// BUFFER_TOO_SMALL at -10000 still fits in a short, which bottoms out at -32768.
    /// </summary>
    public enum ZenrotroMessageStatus : short
    {
        PROPERTY_ERROR_NONE = 0,
        PROPERTY_ERROR_TIMEOUT = -1,
        PROPERTY_ERROR_UNSPECIFIED = -2,
        PROPERTY_ERROR_UNSUPPORTED_CMD = -3,
        PROPERTY_ERROR_UNSUPPORTED_PROPERTY = -4,
        PROPERTY_ERROR_UNSUPPORTED_OBJECT = -5,
        PROPERTY_ERROR_UNSUPPORTED_OBJECT_ID = -6,
        PROPERTY_ERROR_UNSUPPORTED_PARAMETER = -7,
        PROPERTY_ERROR_MISSING_PARAMETER = -8,
        PROPERTY_ERROR_NOT_ALLOWED = -9,
        PROPERTY_ERROR_BUFFER_TOO_SMALL = -10000
    }

    /// <summary>
    /// With Pack = 1 the layout is 1 + 8 + 2 + 2 + 1 + 255 = 269 bytes. ObjectId starts at offset
    /// 1, Property at 9, PropertyIndex at 11, PropertyLength at 13 and Data at 14. Marshal copies
    /// multi-byte fields in the host's byte order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ZenrotroPropertyData64
    {
        /// <summary>
        /// Holds a ZenrotroObject code, which is byte-backed to fit this single byte.
        /// </summary>
        public byte ObjectType;
        public ulong ObjectId;
        public ushort Property;
        /// <summary>
        /// Signed, unlike the unsigned Property field before it, so a negative index can be
        /// carried.
        /// </summary>
        public short PropertyIndex;
        /// <summary>
        /// A byte, so it can count at most 255 bytes, which is exactly the fixed Data capacity.
        /// </summary>
        public byte PropertyLength;
        /// <summary>
        /// The marshalled buffer always reserves 255 bytes, whatever PropertyLength says. The
        /// managed array must be allocated before marshalling, because a default struct leaves Data
        /// null.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 255)]
        public byte[] Data;
    }

    /// <summary>
    /// Packed to 4 + 1 + 1 + 4 + 1 + 2 + 4 + 1 = 18 bytes. Location starts at offset 6,
    /// MaxPacketSize at 11, NetworkAddress at 13 and Flags at 17.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ZenrotroControllerInfoData
    {
        public uint Serial;
        public byte ControllerType;
        public byte ControllerId;
        public uint Location;
        public byte ProtocolVersion;
        /// <summary>
        /// An unsigned 16-bit size, so the largest packet it can state is 65535 bytes.
        /// </summary>
        public ushort MaxPacketSize;
        public uint NetworkAddress;
        public byte Flags;
    }

    /// <summary>
    /// Six bytes: Operation at 0, Id at 1 and Index at 2. This block opens each of the three file
    /// structs below, so their later offsets all start at 6.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FileOperationData
    {
        /// <summary>
        /// A byte, sized for the byte-backed ZenrotroFileOperation codes. Id is sized the same way
        /// for ZenrotroFileId.
        /// </summary>
        public byte Operation;
        public byte Id;
        public uint Index;
    }

    /// <summary>
    /// 6 + 4 + 4 + 1 + 1 + 2 = 18 bytes. StartAddress is at offset 6, FileSize at 10, Flags at 14,
    /// BlockSize at 15 and Crc at 16.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ZenrotroFileInfoData
    {
        public FileOperationData FileOperation;
        public uint StartAddress;
        public uint FileSize;
        public byte Flags;
        /// <summary>
        /// Stored in one byte, so a block size above 255 cannot be expressed here.
        /// </summary>
        public byte BlockSize;
        /// <summary>
        /// The checksum is sixteen bits wide and is copied in host byte order like the other
        /// multi-byte fields.
        /// </summary>
        public ushort Crc;
    }

	/// <summary>
	/// 6 + 4 + 1 + 255 = 266 bytes. Offset is at 6, Length at 10 and Data at 11, so one response
	/// carries at most 255 file bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ZenrotroFileReadResponseData
	{
		public FileOperationData FileOperation;
		public uint Offset;
		/// <summary>
		/// Gives how many leading bytes of Data are meaningful. The marshalled Data area is still a
		/// full 255 bytes.
		/// </summary>
		public byte Length;
		/// <summary>
		/// As in ZenrotroPropertyData64, the array needs 255 elements before the struct is
		/// marshalled.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 255)]
		public byte[] Data;
	}

	/// <summary>
	/// Ten bytes: the six-byte operation header and then Offset at byte 6. Unlike the read
	/// response, it has no length or data area.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ZenrotroFileWriteResponseData
	{
		public FileOperationData FileOperation;
		public uint Offset;
	}
}
