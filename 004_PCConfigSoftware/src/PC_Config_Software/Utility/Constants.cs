/*
 * Collects the shared fixed values of the configuration tool. These are event-name strings, limits
 * and defaults for scenes, channels, rooms and devices, device library keys, firmware version
 * thresholds, UI colours, and the enums that describe hardware nodes, outputs and dalriRio
 * properties. The static helpers turn these into decisions. The HardwareNodeType extensions sort
 * tree nodes into devices, controllers, components and add-placeholders. GetBusType maps a bus
 * name to BusTypes. Three converters move occupancy timeouts between raw device codes, whole
 * minutes and OccupancyTimeout members. LocalScheduleFilePath is fixed once per process, and
 * CleanTempDirectory deletes every acuity_schedule_* folder including that one, so calling it
 * after files are staged there removes them.
 */
using PC_Config_Software.ConfigOptions;
using Core.Security;
using FrescoUI.Utility;
using PC_Config_Software.Properties;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using Color = System.Drawing.Color;

namespace PC_Config_Software.Utility
{
	/// <summary>
	/// Being static, the class can hold IsDevice, IsComponent, IsController and IsAddNode as
	/// extension methods, so they are called as members of any HardwareNodeType value.
	/// </summary>
	public static class Constants
	{
		#region Events

		/// <summary>
		/// Event names are plain strings compared by value. IsHardwareChange accepts seven of these
		/// constants plus three names written there as literals rather than declared in this
		/// region.
		/// </summary>
		public const string EventClearAllData = "EVENT_CLEAR_ALL_DATA";
		public const string EventHardwareTreeUpdated = "EVENT_HARDWARE_TREE_UPDATED";
		public const string EventHardwareEthernetDeviceChanged = "EVENT_HARDWARE_ETHERNETDEVICE_CHANGED";
		public const string EventZonesUpdated = "EVENT_ZONES_UPDATED";
		public const string EventBACNetUpdated = "EVENT_BACNET_UPDATED";
		public const string EventRoomNameChanged = "EVENT_ROOM_NAME_CHANGED";
		public const string EventUsersUpdated = "EVENT_USERS_UPDATED";
		public const string EventGroupsUpdated = "EVENT_GROUPS_UPDATED";
		public const string EventInputUpdated = "EVENT_INPUTS_UPDATED";
		public const string EventOutputUpdated = "EVENT_OUTPUTS_UPDATED";
		public const string EventAreasUpdated = "EVENT_AREAS_UPDATED";
		public const string EventChanged = "EVENT_CHANGED";
		public const string EventScenesUpdated = "EVENT_SCENES_UPDATED";
		public const string EventMappedCollectionUpdated = "MAPPED_COLLECTION_UPDATED";
		public const string EventSceneZonesUpdated = "EVENT_SCENEZONES_UPDATED";
		public const string EventCurrentMasterIdChanged = "EVENT_CURRENT_MASTER_ID_CHANGED";
		public const string EventHardwareControllerChanged = "EVENT_HARDWARE_CONTROLLER_CHANGED";
		public const string EventHardwareBusChanged = "EVENT_HARDWARE_BUS_CHANGED";
		public const string EventHardwareDeviceChanged = "EVENT_HARDWARE_DEVICE_CHANGED";
		public const string EventHardwareNormanChanged = "EVENT_HARDWARE_NORMAN_CHANGED";
		public const string EventHardwareDmxDeviceChanged = "EVENT_HARDWARE_DMXDEVICE_CHANGED";
		public const string EventHardwareBACnetDeviceChanged = "EVENT_HARDWARE_BACNETDEVICE_CHANGED";
		public const string EventHardwareDmxDeviceFootprintChanged = "EVENT_HARDWARE_DMXDEVICEFOOTPRINT_CHANGED";
		public const string EventHardwareDalririoDeviceChanged = "EVENT_HARDWARE_NLIGHTDEVICE_CHANGED";
		public const string EventHardwareFrescoBusDeviceChanged = "EVENT_HARDWARE_FRESCOBUSDEVICE_CHANGED";
		public const string EventAppColorChanged = "EVENT_APPLICATION_COLOR_CHANGED";
		public const string EventClearProjectList = "EVENT_CLEAR_RECENT_USED_PROJECT_LIST";
		#endregion Events

		#region Fields

		public const int MaxNumberOfScenes = 36;
		public const int MaxNumberOfScripts = 36;
		public const uint MaxNumberOfAVOutputs = 36;
		public const byte MaxNumberOfChannels = 72;


		public const byte SceneStartingId = 1;
		public const uint DalriRioMinimumSerialNumber = 128;

		//How far apart to set the bacnet clients from their repspective rooms [1-9999)
		public const uint BACnetClientGroupOffset = 100000;

		//Low and high voltage dimmer starting set points
		public const int LowVoltageDimmerLowSetDefault = 15;
		public const int LowVoltageDimmerHighSetDefault = 91;
		public const int HighVoltageDimmerLowSetDefault = 56;
		public const int HighVoltageDimmerHighSetDefault = 110;

		//If the zone is not yet
		public const uint ZoneNotSet = 65535;

		/// <summary>
		/// Library keys are decimal strings, so lookups must match their exact text. Each
		/// relay-panel key is paired with its own 64-bit support default.
		/// </summary>
		public const string RelayPanelEnclosureName = "ARP-NLT";
		public const string NRPRelayPanelLibraryKey = "526";
		public const ulong NRPRelayPanelSupportDefault = 0x85CC2C0000000032;
		public const string NRPRelayPanelRelayLibraryKey = "527";
		public const ulong NRPRelayPanelRelaySupportDefault = 0x85CC2C0000000039;

		/// <summary>
		/// Each NIO model has a parent key, a sub-device key and a fixed sub-device count, 4 for
		/// the 4Z and 16 for the 16Z. The two support defaults are declared once and carry no model
		/// in their name.
		/// </summary>
		public const string NIO4ZKey = "626";
		public const ulong NIOSupportDefault = 0x0000000000000020;
		public const ulong NIOSubDeviceSupportDefault = 0x0000000000000028;
		public const string NIO4ZSubDeviceKey = "628";
		public const int NIO4ZSubDeviceCount = 4;
		public const string NIO16ZKey = "635";
		public const string NIO16ZSubDeviceKey = "636";
		public const int NIO16ZSubDeviceCount = 16;

		public const string CloseButtonText = "Close";
		public const string MainProjectFileName = "HardwareData.xml";

		#endregion Fields

		#region Ports

		public const ushort DefaultFrescoPort = 61680;

		#endregion Ports

		#region MaxNumberOfDevices

		public const ushort MaxNumberOfBacnetComponents = 100;
		public const uint MaxNumberOfLinksPerFresco = 100;
		public const byte MaxNumberOfNLightsPerFresco = 127;
		public const byte MaxNumberOfSubControllersPerNetwork = 99;
		/// <summary>
		/// Equal to byte.MaxValue, so a byte counter compared with &lt;= against it wraps to 0
		/// instead of stopping.
		/// </summary>
		public const byte MaxNumberOfFrescoes = 255;
		public const byte MaxDefaultNumberOfDevices = 100;
		public const int MaxDmxUniverse = 512;

		#endregion MaxNumberOfDevices

		#region RoomDetails

		public const uint DefaultRoomID = 1;
		public const byte MaximumNumberOfRooms = 24;
		public const int NumberOfTransferTries = 0;

		#endregion RoomDetails

		#region Button Text

		/// <summary>
		/// The embedded newline splits the label over two lines in controls that honour line
		/// breaks.
		/// </summary>
		public const string UnassignedButtonText = "Not\nSet";

		#endregion Button Text

		#region Script Key

		public const string SCRIPTHIDDENCOMMENT = "!@#$%&*()_DO NOT DELETE";

		#endregion Script Key

		#region Mask

		/// <summary>
		/// Evaluated on every read, so a change to Settings.Default.DefaultProjectDirectory takes
		/// effect at once. Path.GetDirectoryName hands SecurityModule the parent folder:
		/// C:\Projects\Default gives C:\Projects, while C:\Projects\Default\ with a trailing
		/// separator gives C:\Projects\Default.
		/// </summary>
		public static string CacheFilePath => SecurityModule.CacheFilePath(Path.GetDirectoryName(Settings.Default.DefaultProjectDirectory));
		/// <summary>
		/// An auto-property with an initializer, so every read returns the same one-second span set
		/// when the class is first used.
		/// </summary>
		public static TimeSpan DebounceInterval { get; } = TimeSpan.FromMilliseconds(1000);

		/// <summary>
		/// Version(200, 30) leaves build and revision undefined (-1), and Version ranks those below
		/// 0, so this value is lower than 200.30.0. Comparisons only behave as expected against
		/// versions built with the same number of parts.
		/// </summary>
		public static Version FrescoFirmwareWithCompressedZENROTROCommMethod { get; } = new Version(200, 30);

		#endregion Mask

		#region Colors

		/// <summary>
		/// Fields fixed when the class is first used, unlike the NodeColor properties further down,
		/// which build their colour on each read.
		/// </summary>
		public static readonly Color ColorBackground = Color.DimGray;
		public static readonly Color ColorForeground = Color.White;
		public static readonly Color ColorTreeViewLink = Color.White;
		public static readonly Color ColorTreeViewHighlight = Color.DarkGray;

		#endregion Colors

		#region FadeColors

		public static readonly Color FadeFrom = SystemColors.ControlDark;
		public static readonly Color FadeTo = SystemColors.Control;

		#endregion FadeColors

		#region Enum Declarations

		#region AV

		// This Enum used in AV CONTROLLER
		public enum AVStartStringTypes
		{
			//These names need to be understood by those with whom we need to know them. Do Not Change.
			[Description("On/Off")] OnOff,
			[Description("Tracking")] Tracking
		}

		#endregion AV

		#region BusTypes

		/// <summary>
		/// The attribute lets property grids and designers convert this enum through
		/// EnumDescriptionTypeConverter. GetBusType does not read these Description texts and
		/// parses bare names instead, so "BACnet Clients" or "LMP" give NotSet there.
		/// </summary>
		[TypeConverter(typeof(EnumDescriptionTypeConverter))]
		public enum BusTypes
		{
			[Description("Not Set")] NotSet,

			[Description("DMX")] DMX,
			[Description("dalriRio")] dalriRio,
			[Description("LMP")] LMP,
			[Description("Ethernet")] Ethernet,
			[Description("Fresco")] Fresco,
			[Description("BACnet Clients")] BACnet
		}

		#endregion BusTypes

		#region ChannelAttribute

		public enum ChannelAttribute : int
		{
			//If Adding or subracting values must change this code
			Focus = 0,
			Zoom = 1,
			Tilt = 2,
			Pan = 3,
			Intensity = 4
		}

		#endregion ChannelAttribute

		#region Channel Enums

		/// <summary>
		/// Explicit 0 and 1, so default(ChannelRecType) is Invalid.
		/// </summary>
		public enum ChannelRecType
		{
			Invalid = 0x00,
			Valid = 0x01
		}
		//This enum identifies what the Target Type is for the Channel Assigned to
		public enum ChannelTargetTypeEnum
		{
			[Description("None")] NA,
			[Description("Group")] Group,
			[Description("Zone")] Zone
		}

		#endregion Channel Enums

		#region HardwareNodeType

		/// <summary>
		/// Numbers are explicit. Invalid, Bus, EthernetDevice, FrescoBusDevice, AddMaster and
		/// LeverController fall outside all four sets tested by IsDevice, IsController, IsComponent
		/// and IsAddNode.
		/// </summary>
		public enum HardwareNodeType
		{
			Invalid = 0,
			ZENROTROController = 1,
			Button_Station = 2,
			LMPPanelController = 3,
			Bus = 4,
			DMXDevice = 5,
			EthernetDevice = 6,
			DalriRioDevice = 7,
			LMPModule = 8,
			FrescoBusDevice = 9,
			AddMaster = 10,
			AddController = 11,
			AddDalriRio = 12,
			AddDMX = 13,
			AddNormanSlot = 14,
			AVIController = 15,
			BACnetBusDevice = 16,
			AddBACnet = 17,
			LeverController = 18
		}

		#endregion HardwareNodeType

		#region DimmerCurves

		/// <summary>
		/// Numbered implicitly from 0, so NA is 0 and is the default value.
		/// </summary>
		public enum DimmerCurve
		{
			NA,
			ObveLix,
			Incandescent,
			MarkX,
			HighLume
		}

		#endregion DimmerCurves

		#region LevelStyle

		/// <summary>
		/// Numbered implicitly from 0, so NA is the default and Tied is 2.
		/// </summary>
		public enum IntensityStyle
		{
			NA,
			HighLow,
			Tied
		}

		#endregion LevelStyle

		#region dalriRio Configuration

		/// <summary>
		/// Raw byte codes 4, 5 and 8 rather than a 0-based sequence, so casting any other byte
		/// gives an unnamed value.
		/// </summary>
		public enum DalriRioAnalogInputModes : byte
		{
			Maintain = 0x04,
			Momentary = 0x05,
			Analog = 0x08
		}

		/// <summary>
		/// Each step adds 0.5 V to the raw code: 0x03 shows as 1.5V, and 0x05, the highest, shows
		/// as 2.5V.
		/// </summary>
		[TypeConverter(typeof(EnumDescriptionTypeConverter))]
		public enum DalriRioAnalogInputDeadbandSetting : byte
		{
			[Description("0V")] ZeroVolt = 0x00,
			[Description(".5V")] HalfVolt = 0x01,
			[Description("1.0V")] OneVolt = 0x02,
			[Description("1.5V")] OneAndAHalfVolts = 0x03,
			[Description("2.0V")] TwoVolts = 0x04,
			[Description("2.5V")] TwoAndAHalfVolts = 0x05
		}

		/// <summary>
		/// Implicit numbers run from OUTPUT_TYPE_INVALID at 0 to OUTPUT_TYPE_LAST at 4.
		/// </summary>
		public enum DalriRioLibraryOutputType
		{
			OUTPUT_TYPE_INVALID,
			OUTPUT_TYPE_DALRIRIO_RELAY,
			OUTPUT_TYPE_DALRIRIO_DIMMER,
			OUTPUT_TYPE_DALRIRIO_LVDIMMER,
			OUTPUT_TYPE_LAST
		}

		/// <summary>
		/// Members before the pinned block are numbered by position from PROPERTY_INVALID at 0.
		/// That currently puts PROPERTY_DALRIRIO_SPECIAL_MODES at 201 and leaves 202 to 218 free,
		/// and each member added anywhere above it raises that number by one.
		/// </summary>
		public enum DalriRioLibraryPropertyType
		{
			PROPERTY_INVALID,
			PROPERTY_ZONE,
			PROPERTY_DMX_ADDRESS,
			PROPERTY_FIXTURE_ID,
			PROPERTY_NAME,
			PROPERTY_ZENROTRO_DEVICE_TYPE,
			PROPERTY_MANUFACTURER,
			PROPERTY_PERSONALITY,
			PROPERTY_DALRIRIO_MODEL,
			PROPERTY_SERIALNUMBER,
			PROPERTY_THRESHOLD,
			PROPERTY_CURVE,
			PROPERTY_HI_SET,
			PROPERTY_LO_SET,
			PROPERTY_TIMEOUT,
			PROPERTY_CONTROL,
			PROPERTY_OCC_MODE,
			PROPERTY_INPUT_TYPE,
			PROPERTY_IP_ADDRESS,
			PROPERTY_SUBNET_ADDRESS,
			PROPERTY_BROADCAST_ADDRESS,
			PROPERTY_ROOM,
			PROPERTY_AREA,
			PROPERTY_CHANNEL_OBVELIX,
			PROPERTY_CHANNEL_MASTER_AFFECTS,
			PROPERTY_ROOM_ID,
			PROPERTY_FADE,
			PROPERTY_CHANNELMASK,
			PROPERTY_SCREEN_TIMEOUT_IDLE,
			PROPERTY_SCREEN_TIMEOUT_DIM,
			PROPERTY_SCREEN_TIMEOUT_OFF,
			PROPERTY_SHOW_AV_PAGE,
			PROPERTY_SHOW_CLIMATE_PAGE,
			PROPERTY_SHOW_SHADES_PAGE,
			PROPERTY_SHOW_PARTITION_PAGE,
			PROPERTY_START_ON_LIGHTS_ON_PAGE,
			PROPERTY_SHOW_LOGO_PAGE,
			PROPERTY_PROXIMITY_THRESHOLD,
			PROPERTY_SCREEN_BRIGHTNESS,
			PROPERTY_SCREEN_BRIGHTNESS_IDLE,
			PROPERTY_IP_TYPE,
			PROPERTY_NETWORK,
			PROPERTY_BUS_ID,
			PROPERTY_DMX_SPEED,
			PROPERTY_BAUD,
			PROPERTY_STATUS_BRIGHTNESS,
			PROPERTY_INPUT_CNTRL_MASK,
			PROPERTY_BLUETOOTH_ENABLED,
			PROPERTY_INDICATOR,
			PROPERTY_ENABLED,
			PROPERTY_UPDATELIST,
			PROPERTY_VIRTUAL_UPDATELIST,
			PROPERTY_CONFIGURATION,
			PROPERTY_STATUS,
			PROPERTY_NAME_BUFFER,
			PROPERTY_CHANNEL_INCLUDE,
			PROPERTY_ATTRIBUTE_FLAGS,
			PROPERTY_DALRIRIO_SUNLIGHT_DISCOUNT,
			PROPERTY_DALRIRIO_ADC_PHOTOCELL_ONOFF,
			PROPERTY_DALRIRIO_CLOUD_DETECTION,
			PROPERTY_DALRIRIO_DUALZONE_OFFPOINT,
			PROPERTY_DALRIRIO_DUALZONE_OFFSET,
			PROPERTY_DALRIRIO_DUALZONE_PHOTOCELL_MODE,
			PROPERTY_DALRIRIO_FOLLOW_PHOTOCELL_MODE,
			PROPERTY_DALRIRIO_PHOTOCELL_MODE,
			PROPERTY_DALRIRIO_PHOTOCELL_TRANSITION_OFF,
			PROPERTY_DALRIRIO_PHOTOCELL_TRANSITION_ON,
			PROPERTY_DALRIRIO_PHOTOCELL_SETPOINT,
			PROPERTY_DALRIRIO_DIMMING_RATE,
			PROPERTY_DALRIRIO_BUTTON_ACTION,
			PROPERTY_DALRIRIO_MICROPHONICS,
			PROPERTY_DALRIRIO_MICROPHONICS_GRACE_PERIOD,
			PROPERTY_MASK,
			PROPERTY_UNMASK,
			PROPERTY_PHYSICAL_ADDRESS,
			PROPERTY_ROOM_NAME,
			PROPERTY_ROOM_TAG,
			PROPERTY_MAX_BUS_ID,
			PROPERTY_CHANNEL_SHADE,
			PROPERTY_CHANNEL_UP_DOWN,
			PROPERTY_CHANNEL_SHADE_BLACKOUT,
			PROPERTY_FIRMWARE_VERSION_TEXT,
			PROPERTY_LOADER_VERSION_TEXT,
			PROPERTY_DRIVER,
			PROPERTY_SHADE_SERIAL_IDS,
			PROPERTY_CHANNEL_COUNT,
			PROPERTY_LOADER_MODE,
			PROPERTY_BUTTON_TYPE,
			PROPERTY_PRESENT_VALUE,
			PROPERTY_ATTRIBUTE_TYPE,
			PROPERTY_WARN,
			PROPERTY_WARN_DIM,
			PROPERTY_IN_WARN,
			PROPERTY_DALRIRIO_GFX_SCREEN_SAVER_MODE,
			PROPERTY_DALRIRIO_GFX_PASSWORD_PROTECTION,
			PROPERTY_RESET,
			PROPERTY_COV_STATE,
			PROPERTY_ACTIVE_ROOM_LINKS,
			PROPERTY_OUTPUT_ON_STRING,
			PROPERTY_OUTPUT_OFF_STRING,
			PROPERTY_STATUS_INVALID,
			PROPERTY_DALRIRIO_GLOBAL_CHANNEL,
			PROPERTY_OVERRIDE_STATE,
			PROPERTY_SOFT_INIT,
			PROPERTY_DATE_TIME,
			PROPERTY_LOCATION_DESCRIPTION,
			PROPERTY_TIME_ZONE,
			PROPERTY_LONGITUDE,
			PROPERTY_LATITUDE,
			PROPERTY_DAYLIGHT_SAVINGS,
			PROPERTY_DST_BEGIN_TIME,
			PROPERTY_DST_BEGIN_WEEK,
			PROPERTY_DST_BEGIN_DAY,
			PROPERTY_DST_BEGIN_MONTH,
			PROPERTY_DST_END_TIME,
			PROPERTY_DST_END_WEEK,
			PROPERTY_DST_END_DAY,
			PROPERTY_DST_END_MONTH,
			PROPERTY_DST_OFFSET,
			PROPERTY_SCHEDULE_ROLLOVER_TIME,
			PROPERTY_CREATE,
			PROPERTY_DATE_ASSIGNMENTS,
			PROPERTY_DATE_ASSIGNMENTS_COUNT,
			PROPERTY_SCHEDULE_ID,
			PROPERTY_SCHEDULE_EVENT,
			PROPERTY_SCHEDULE_EVENT_DELETE,
			PROPERTY_SCHEDULE_EVENT_MODIFY,
			PROPERTY_YES_NO,
			PROPERTY_ACTIVE_SCHEDULE,
			PROPERTY_SCHEDULE_SUSPENDED_STATE,
			PROPERTY_OBJECT_COUNT,
			PROPERTY_OBJECT_ID,
			PROPERTY_OBJECT_MEMBER_ADD,
			PROPERTY_OBJECT_MEMBER_REMOVE,
			PROPERTY_DELETE,
			PROPERTY_BUTTON_COUNT,
			PROPERTY_MODEL,
			PROPERTY_DRY_INPUT_TYPE,
			PROPERTY_DEFAULT_NAME,
			PROPERTY_CONFIGURED,
			PROPERTY_CAPTURE_SCREEN,
			PROPERTY_ATTRIBUTE_VALUE,
			PROPERTY_BLINK,
			PROPERTY_CALIBRATE,
			PROPERTY_LED_LOGIC,
			PROPERTY_IDENTIFY,
			PROPERTY_DEREFERENCED_CONTROL,
			PROPERTY_ATTRIBUTE_UPDATE,
			PROPERTY_STATUS_FLAGS,
			PROPERTY_INCLUDED,
			PROPERTY_BUTTON_EVENT,
			PROPERTY_AUTOMODE,
			PROPERTY_ZENROTRO_STATS,
			PROPERTY_ATTRIBUTE_LIMITS,
			PROPERTY_RESTORE_DEFAULTS,
			PROPERTY_DALRIRIO_PHOTOCELL_FOOTCANDLE,
			PROPERTY_DALRIRIO_WALLPOD_DIMMING_ADJUSTMENTS,
			PROPERTY_DALRIRIO_DIMMING_ALWAYS_ON,
			PROPERTY_BACNET_ID,
			PROPERTY_BACNET_PORT,
			PROPERTY_OCCUPIED,
			PROPERTY_SHOW_LIGHTS_BUTTON,
			PROPERTY_ZENROTRO_PORT,
			PROPERTY_BACNET_DATABASE_REVISION,
			PROPERTY_DIGITAL_HI_SET,
			PROPERTY_DIGITAL_LO_SET,
			PROPERTY_UPTIME,
			PROPERTY_OCCUPANCY_STATE,
			PROPERTY_MONTH,
			PROPERTY_DAY,
			PROPERTY_YEAR,
			PROPERTY_WEEKDAY,
			PROPERTY_HOUR,
			PROPERTY_MINUTE,
			PROPERTY_TIME,
			PROPERTY_SUNRISE,
			PROPERTY_SUNSET,
			PROPERTY_MIDDAY,
			PROPERTY_ADJUST,
			PROPERTY_START,
			PROPERTY_STOP,
			PROPERTY_SCENE_SCRIPT_ID,
			PROPERTY_PROTOCOL_VERSION,
			PROPERTY_INPUT_MODE,
			PROPERTY_INPUT_LOW_SET,
			PROPERTY_INPUT_MID_SET,
			PROPERTY_INPUT_HIGH_SET,
			PROPERTY_INPUT_DEADBAND,
			PROPERTY_ALARM_INPUT,
			PROPERTY_RELAY_MODE,
			PROPERTY_DALRIRIO_RELAY_END_STATE,
			PROPERTY_DALRIRIO_RELAY_THROW_DELAY,
			PROPERTY_DALRIRIO_FADE_ON_TIME,
			PROPERTY_DALRIRIO_FADE_OFF_TIME,
			PROPERTY_DALRIRIO_INPUT_RLX_MODE,
			PROPERTY_ATTRIBUTE_MEMBERS_MATCH,
			PROPERTY_ATTRIBUTE_STATE,
			PROPERTY_ONLINE,
			PROPERTY_CAPABILITIES,
			PROPERTY_PARENT_OBJECT,
			PROPERTY_DALRIRIO_OUTPUT_POSITION,
			PROPERTY_DALRIRIO_SPECIAL_MODES,
			/// <summary>
			/// Values from here are pinned to fixed numbers. Every member above takes its number
			/// from its position, so inserting or removing one shifts all earlier-defined numbers
			/// up to PROPERTY_DALRIRIO_SPECIAL_MODES. If that member passes 218, it collides with the
			/// pinned values.
			/// </summary>
			PROPERTY_GLOBAL_SW_TRACKING = 219,
			PROPERTY_GLOBAL_OCC_TRACKING = 220,
			PROPERTY_GLOBAL_PCELL_TRACKING = 221,
			PROPERTY_GLOBAL_SW_BROADCAST = 222,
			PROPERTY_GLOBAL_OCC_BROADCAST = 223,
			PROPERTY_GLOBAL_PCELL_BROADCAST = 224,
			PROPERTY_ADR_TRACKING = 225,
			/// <summary>
			/// Takes the number after PROPERTY_ADR_TRACKING, so it is 226.
			/// </summary>
			PROPERTY_LAST
		}

		/// <summary>
		/// Byte-backed with explicit codes 0 to 2; the description converter shows the quoted texts
		/// in place of member names.
		/// </summary>
		[TypeConverter(typeof(EnumDescriptionTypeConverter))]
		public enum DalriRioRelayMode : byte
		{
			[Description("Normal")] Normal = 0x00,
			[Description("Momentary On")] MomentaryOn = 0x01,
			[Description("Momentary Off")] MomentaryOff = 0x02
		}

		/// <summary>
		/// Byte codes 0 to 2, with Closed at 0 as the default value.
		/// </summary>
		public enum DalriRioRelayStates : byte
		{
			Closed = 0x00,
			Opened = 0x01,
			Unchanged = 0x02
		}

		#endregion dalriRio Configuration

		#region OccupancySensor

		/// <summary>
		/// Byte-backed and numbered from 0, so OCC_ACTION_AUTO_ON is 0 and the default.
		/// </summary>
		public enum OccupancyModes : byte
		{
			[Description("Auto On")] OCC_ACTION_AUTO_ON, //automatic on
			[Description("Manual On")] OCC_ACTION_MANUAL_ON //manually turned on
		}

		/// <summary>
		/// Numbers run 1 to 10, then jump to 20 to 26, leaving 11 to 19 unused.
		/// FixOccupancyTimeoutEnumValue folds raw codes into these numbers, and
		/// ConvertOccTimeoutToMinutes turns them into minutes. With no member at 0,
		/// default(OccupancyTimeout) is an unnamed value.
		/// </summary>
		public enum OccupancyTimeout
		{
			[Description("15 sec")] FifteenSeconds = 1, //15 seconds
			[Description("30 sec")] HalfMin = 2, //30 seconds
			[Description("2.5 min")] TwoHalfMin = 3, //2.5 minutes
			[Description("5 min")] FiveMinute = 4, //5 minutes
			[Description("7.5 min")] SevenHalfMin = 5, //7.5 minutes
			[Description("10 min")] TenMin = 6, //10 minutes
			[Description("12.5 min")] TwelveHalfMin = 7, //12.5 minutes
			[Description("15 min")] FifteenMin = 8, //15 minutes
			[Description("17.5 min")] SeventeenHalfMin = 9, //17.5 minutes
			[Description("20 min")] TwentyMin = 10, //20 minutes
			[Description("30 min")] ThirytMin = 20, //30 minutes
			[Description("45 min")] FortyFiveMin = 21, //45 minutes
			[Description("60 min")] SixtyMin = 22, //60 minutes
			[Description("1 hr 15 min")] OneHourFifteenMin = 23, //1.25 hours
			[Description("1 hr 30 min")] OneHourThirtyMin = 24, //1.5  hours
			[Description("1 hr 45 min")] OneHourFortyFiveMin = 25, //1.75 hours
			[Description("2 hr")] TwoHours = 26 //2 hours
		};

		#endregion OccupancySensor

		#region Org Node Types

		/// <summary>
		/// Zone is the last explicit number, so Inputs, Output, AddArea, AddRoom and AddZone
		/// continue from it as 5 to 9.
		/// </summary>
		public enum OrgTreeNodeType
		{
			Invalid = 0,
			Area = 1,
			Room = 2,
			ChannelAssignment = 3,
			Zone = 4,
			Inputs,
			Output,
			AddArea,
			AddRoom,
			AddZone
		}

		#endregion Org Node Types

		#region OutputListView

		/// <summary>
		/// Relay and DalriRioRelay share the description "Relay", and Dimmer and DalriRioDimmer
		/// share "Dimmer", so the displayed text alone cannot tell those pairs apart.
		/// </summary>
		public enum OutputTypeEnum
		{
			[Description("Not Set")] NA,
			[Description("DMX")] DMX,
			[Description("Relay")] Relay,
			[Description("Dimmer")] Dimmer,
			[Description("Relay")] DalriRioRelay,
			[Description("Dimmer")] DalriRioDimmer,
			[Description("Low Voltage Dimmer")] DalriRioLowVoltageDimmer,
			[Description("Shade Output")] ShadeOutput,
			[Description("AVI Output")] AviOutput,
			[Description("BACnet Output")] BACnetOutput
		}

		#endregion OutputListView

		#region Phase

		/// <summary>
		/// None comes last with value 3, so default(PhaseType) is A, not None.
		/// </summary>
		public enum PhaseType
		{
			A,
			B,
			C,
			None
		}

		#endregion Phase

		#region RelayThrowDelay

		/// <summary>
		/// Byte codes 0 to 5 in list order; the first step is 50 ms and each later one is one
		/// second longer than the last.
		/// </summary>
		public enum RelayThrowDelay : byte
		{
			[Description("50 ms")] FiftyMS, /* 50 ms */
			[Description("1 sec")] OneSecond, /* 1 second */
			[Description("2 sec")] TwoSecond, /* 2 seconds */
			[Description("3 sec")] ThreeSecond, /* 3 seconds */
			[Description("4 sec")] FourSecond, /* 4 seconds */
			[Description("5 sec")] FiveSecond /* 5 seconds */
		}

		#endregion RelayThrowDelay

		#region RelayType

		/// <summary>
		/// Explicit numbers, with Normal at 0 as the default.
		/// </summary>
		public enum RelayType
		{
			Normal = 0,
			Inverted = 1,
			SweepRelay = 2
		}

		#endregion RelayType

		#region AnalogTypes

		/// <summary>
		/// NA is 0 and the default; Disabled is a separate value, 1.
		/// </summary>
		public enum AnalogTypes
		{
			NA = 0,
			Disabled = 1,
			Variable = 2,
			Inverted = 3
		}

		#endregion AnalogTypes
		#region IRClusterSettings

		///<summary>This is used to set the priority for IR Based Wall Switches within in room. It is used to determine who can and cannot talk to the 
		///master in case of collisions. Note that the Universal is included because most wall switches ARE NOT IR Based.
		///prior to 5.2.16 it was called UnitToUnitSettings. We renamed it to better under stand it's function.
		///</summary>
		public enum ProximitySensorSetting
		{
			/// <summary>
			/// Numbers fall as the named level rises, from Min at 100 down to Max at 15, so sorting
			/// members by value reverses their name order.
			/// </summary>
			Min = 100,
			Low = 71,
			Med = 42,
			High = 22,
			Max = 15
		}

		#endregion IRClusterSettings

		#endregion Enum Declarations

		#region Methods

		/// <summary>
		/// Builds a new Version on each read. With build and revision undefined, it compares lower
		/// than 107.11.0 or any other 107.11.x.
		/// </summary>
		public static Version NewZenrotroDirLocationVer => new Version(107, 11);

		/// <summary>
		/// One minor step above NewZenrotroDirLocationVer, with the same undefined build and
		/// revision.
		/// </summary>
		public static Version NewFwFileListVer => new Version(107, 12);

		/// <summary>
		/// Reads Configuration.CreatePhatFile on each access instead of copying it, so it follows
		/// any change to that value.
		/// </summary>
		public static bool CreatePhatFiles => Configuration.CreatePhatFile;
		#endregion Methods

		#region Calculations

		/// <summary>
		/// Codes 1 to 10 map to the members with those numbers. Codes 11 to 17 (0x0B to 0x11) and
		/// 20 to 26 (0x14 to 0x1A) both reach the 30-minute to 2-hour members, so either numbering
		/// is accepted: 13 and 22 both give SixtyMin, whose own value is 22. Any other code,
		/// including 0, 18, 19 and anything above 26, falls back to TenMin.
		/// </summary>
		public static OccupancyTimeout FixOccupancyTimeoutEnumValue(ushort value)
		{
			switch (value)
			{
				case 0x01:
					return OccupancyTimeout.FifteenSeconds;
				case 0x02:
					return OccupancyTimeout.HalfMin;
				case 0x03:
					return OccupancyTimeout.TwoHalfMin;
				case 0x04:
					return OccupancyTimeout.FiveMinute;
				case 0x05:
					return OccupancyTimeout.SevenHalfMin;
				case 0x06:
					return OccupancyTimeout.TenMin;
				case 0x07:
					return OccupancyTimeout.TwelveHalfMin;
				case 0x08:
					return OccupancyTimeout.FifteenMin;
				case 0x09:
					return OccupancyTimeout.SeventeenHalfMin;
				case 0x0A:
					return OccupancyTimeout.TwentyMin;
				case 0x0B:
				case 0x14:
					return OccupancyTimeout.ThirytMin;
				case 0x0C:
				case 0x15:
					return OccupancyTimeout.FortyFiveMin;
				case 0x0D:
				case 0x16:
					return OccupancyTimeout.SixtyMin;
				case 0x0E:
				case 0x17:
					return OccupancyTimeout.OneHourFifteenMin;
				case 0x0F:
				case 0x18:
					return OccupancyTimeout.OneHourThirtyMin;
				case 0x10:
				case 0x19:
					return OccupancyTimeout.OneHourFortyFiveMin;
				case 0x11:
				case 0x1A:
					return OccupancyTimeout.TwoHours;
				default:
					return OccupancyTimeout.TenMin;
			}
		}

		#endregion Calculations

		/// <summary>
		/// A string switch matches whole values, case-sensitively. A null value matches no case and
		/// returns false. EventHardwareBusChanged, EventHardwareBACnetDeviceChanged and
		/// EventHardwareDmxDeviceFootprintChanged are not listed, so those events also return
		/// false.
		/// </summary>
		public static bool IsHardwareChange(string value)
		{
			switch (value)
			{
				case "EVENT_ALL_DATA_UPDATED":
				case "EVENT_COMPONENT_ADDED":
				case "EVENT_HARDWARE_MASTER_CHANGED":
				case EventHardwareNormanChanged:
				case EventHardwareDeviceChanged:
				case EventHardwareControllerChanged:
				case EventHardwareEthernetDeviceChanged:
				case EventHardwareDalririoDeviceChanged:
				case EventHardwareDmxDeviceChanged:
				case EventHardwareFrescoBusDeviceChanged:
					return true;
			}

			return false;
		}

		/// <summary>
		/// Accepts four node types, every one of which IsComponent also accepts; EthernetDevice and
		/// FrescoBusDevice return false.
		/// </summary>
		public static bool IsDevice(this HardwareNodeType type)
		{
			switch (type)
			{
				case HardwareNodeType.LMPModule:
				case HardwareNodeType.DMXDevice:
				case HardwareNodeType.DalriRioDevice:
				case HardwareNodeType.BACnetBusDevice:
					return true;
			}

			return false;
		}

		/// <summary>
		/// Accepts exactly the union of the IsDevice and IsController sets, eight types in all.
		/// Changing either of those lists needs the same change here to keep that true.
		/// </summary>
		public static bool IsComponent(this HardwareNodeType type)
		{
			switch (type)
			{
				case HardwareNodeType.LMPModule:
				case HardwareNodeType.ZENROTROController:
				case HardwareNodeType.LMPPanelController:
				case HardwareNodeType.Button_Station:
				case HardwareNodeType.AVIController:
				case HardwareNodeType.DMXDevice:
				case HardwareNodeType.DalriRioDevice:
				case HardwareNodeType.BACnetBusDevice:
					return true;
			}

			return false;
		}

		/// <summary>
		/// Four controller types; LeverController and the Add types return false.
		/// </summary>
		public static bool IsController(this HardwareNodeType type)
		{
			switch (type)
			{
				case HardwareNodeType.ZENROTROController:
				case HardwareNodeType.LMPPanelController:
				case HardwareNodeType.AVIController:
				case HardwareNodeType.Button_Station:
					return true;
			}

			return false;
		}

		/// <summary>
		/// Passes five Add types to In; AddMaster is not among them, so it is not treated as an add
		/// node here.
		/// </summary>
		public static bool IsAddNode(this HardwareNodeType type)
		{
			return type.In(HardwareNodeType.AddBACnet, HardwareNodeType.AddController, HardwareNodeType.AddDMX, HardwareNodeType.AddDalriRio, HardwareNodeType.AddNormanSlot);
		}

		/// <summary>
		/// Each test lowercases the input and compares the whole string, so "DMX" and "Dmx" both
		/// give DMX, while "dmx bus" gives NotSet. BusTypes.LMP is reached only through "norman". A
		/// null value throws NullReferenceException at the first ToLower call.
		/// </summary>
		public static BusTypes GetBusType(string value)
		{
			if (value.ToLower().Equals("dmx"))
			{
				return BusTypes.DMX;
			}

			if (value.ToLower().Equals("dalririo"))
			{
				return BusTypes.dalriRio;
			}

			if (value.ToLower().Equals("bacnet"))
			{
				return BusTypes.BACnet;
			}

			if (value.ToLower().Equals("norman"))
			{
				return BusTypes.LMP;
			}

			if (value.ToLower().Equals("ethernet"))
			{
				return BusTypes.Ethernet;
			}

			if (value.ToLower().Equals("fresco"))
			{
				return BusTypes.Fresco;
			}

			return BusTypes.NotSet;
		}

		/// <summary>
		/// Only dalriRio, LMP, DMX and BACnet have a colour of their own; every other bus type is
		/// black. All four of those colours are currently black too, so the result is black for
		/// every input.
		/// </summary>
		public static Color GetForegroundColor(BusTypes value)
		{
			if (value == BusTypes.dalriRio)
			{
				return NodeColorDalririo;
			}

			if (value == BusTypes.LMP)
			{
				return NodeColorNorman;
			}

			if (value == BusTypes.DMX)
			{
				return NodeColorDmx;
			}

			if (value == BusTypes.BACnet)
			{
				return NodeColorBACnet;
			}

			return Color.Black;
		}

		/// <summary>
		/// The scheduler's staging folder for this run, one of the acuity_schedule_* folders
		/// CleanTempDirectory removes; its files go under BIN\SYSTEM\AREA\(area)\SCHEDULE.
		/// </summary>
		public static readonly string LocalScheduleFilePath = Path.Combine(Path.GetTempPath(), "acuity_schedule_" + Environment.TickCount);

		/// <summary>
		/// Deletes every acuity_temp_* and acuity_schedule_* folder in the user temp folder, with
		/// all their contents. One try block covers both loops, so the first failure, such as a
		/// folder in use, silently ends the cleanup. The remaining folders stay, including every
		/// schedule folder if the failure happened among the temp ones.
		/// </summary>
		public static void CleanTempDirectory()
		{
			try
			{
				var fresTemp = Directory.GetDirectories(Path.GetTempPath(), "acuity_temp_*");
				foreach (var f in fresTemp)
				{
					Directory.Delete(f, true);
				}

				// This pattern also matches the folder named by LocalScheduleFilePath for the
				// running process.
				var schTemp = Directory.GetDirectories(Path.GetTempPath(), "acuity_schedule_*");
				foreach (var f in schTemp)
				{
					Directory.Delete(f, true);
				}
			}
			catch (Exception)
			{
			}
		}

		#region Operator Converter

		/// <summary>
		/// Expression-bodied, so each read builds the colour again. Every non-Add node colour here
		/// is black, which is why GetForegroundColor returns black for all bus types.
		/// </summary>
		public static Color NodeColorField => Color.Black;
		public static Color NodeColorDalririo => Color.Black;
		public static Color NodeColorDmx => Color.Black;
		public static Color NodeColorBACnet => Color.Black;
		public static Color NodeColorNorman => Color.Black;
		public static Color NodeColorController => Color.Black;

		/// <summary>
		/// Add placeholders are blue, except AddNormanSlot, which is MintCream.
		/// </summary>
		public static Color NodeColorAddMaster => Color.Blue;
		public static Color NodeColorAddController => Color.Blue;
		public static Color NodeColorAddDalriRio => Color.Blue;
		public static Color NodeColorAddDMX => Color.Blue;
		public static Color NodeColorAddBACnet => Color.Blue;
		public static Color NodeColorAddNormanSlot => Color.MintCream;



		/// <summary>
		/// Half-minute timeouts round up to whole minutes: 15 sec and 30 sec both give 1, 2.5 min
		/// gives 3, 7.5 gives 8, 12.5 gives 13 and 17.5 gives 18. Values with no named member give
		/// 0.
		/// </summary>
		public static ushort ConvertOccTimeoutToMinutes(OccupancyTimeout value)
		{
			switch (value)
			{
				// The constant 0 converts to the enum without a cast, so this case catches
				// default(OccupancyTimeout) and the 0 that ConvertOccTimeoutToEnum can return.
				case 0:
					return 0;
				case OccupancyTimeout.FifteenSeconds:
					return 1;
				case OccupancyTimeout.HalfMin:
					return 1;
				case OccupancyTimeout.TwoHalfMin:
					return 3;
				case OccupancyTimeout.FiveMinute:
					return 5;
				case OccupancyTimeout.SevenHalfMin:
					return 8;
				case OccupancyTimeout.TenMin:
					return 10;
				case OccupancyTimeout.TwelveHalfMin:
					return 13;
				case OccupancyTimeout.FifteenMin:
					// LowVoltageDimmerLowSetDefault is 15, so FifteenMin gives 15 minutes.
					// Changing that dimmer default also changes this result and the matching
					// threshold in ConvertOccTimeoutToEnum.
					return LowVoltageDimmerLowSetDefault;
				case OccupancyTimeout.SeventeenHalfMin:
					return 18;
				case OccupancyTimeout.TwentyMin:
					return 20;
				case OccupancyTimeout.ThirytMin:
					return 30;
				case OccupancyTimeout.FortyFiveMin:
					return 45;
				case OccupancyTimeout.SixtyMin:
					return 60;
				case OccupancyTimeout.OneHourFifteenMin:
					return 75;
				case OccupancyTimeout.OneHourThirtyMin:
					return 90;
				case OccupancyTimeout.OneHourFortyFiveMin:
					return 105;
				case OccupancyTimeout.TwoHours:
					return 120;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Tests from the longest timeout down and returns the shortest member whose minute value
		/// from ConvertOccTimeoutToMinutes is at least the input. For example, 50 gives SixtyMin,
		/// 45 gives FortyFiveMin, and anything over 105 gives TwoHours. Every minute value
		/// ConvertOccTimeoutToMinutes returns maps back to its own member, except 1, which
		/// FifteenSeconds and HalfMin share.
		/// </summary>
		public static OccupancyTimeout ConvertOccTimeoutToEnum(ushort value)
		{
			if (value > 105)
			{
				return OccupancyTimeout.TwoHours;
			}

			if (value > 90)
			{
				return OccupancyTimeout.OneHourFortyFiveMin;
			}

			if (value > 75)
			{
				return OccupancyTimeout.OneHourThirtyMin;
			}

			if (value > 60)
			{
				return OccupancyTimeout.OneHourFifteenMin;
			}

			if (value > 45)
			{
				return OccupancyTimeout.SixtyMin;
			}

			if (value > 30)
			{
				return OccupancyTimeout.FortyFiveMin;
			}

			if (value > 20)
			{
				return OccupancyTimeout.ThirytMin;
			}

			if (value > 18)
			{
				return OccupancyTimeout.TwentyMin;
			}

			// With the constant at 15 this tests value > 15, so inputs 16 to 18 give
			// SeventeenHalfMin and 14 or 15 fall through to FifteenMin.
			if (value > LowVoltageDimmerLowSetDefault)
			{
				return OccupancyTimeout.SeventeenHalfMin;
			}

			if (value > 13)
			{
				return OccupancyTimeout.FifteenMin;
			}

			if (value > 10)
			{
				return OccupancyTimeout.TwelveHalfMin;
			}

			if (value > 8)
			{
				return OccupancyTimeout.TenMin;
			}

			if (value > 5)
			{
				return OccupancyTimeout.SevenHalfMin;
			}

			if (value > 3)
			{
				return OccupancyTimeout.FiveMinute;
			}

			if (value > 1)
			{
				return OccupancyTimeout.TwoHalfMin;
			}

			// Inputs 0 and 1 reach here and get the value 0, which has no named member;
			// ConvertOccTimeoutToMinutes turns it back into 0.
			return 0;
		}
		#endregion Operator Converter
	}
}
