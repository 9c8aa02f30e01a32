using System;
using System.Runtime.InteropServices;

namespace Fresco.Utils {
    /// <summary>
    /// Defines the schedule constants 
    /// Change as per platform code
    /// </summary>
    public static class SchConstants {

        public const int MAX_NAME_LEN = 32;
        public const int ASTRO_NAME_LEN = 32; 

        /// <summary>
        /// Length of single record for edit event
        /// </summary>
        public const int   EVENT_RECORD_LEN = 52;

        /// <summary>
        /// Layout version numbers for the event, schedule and astro records. Each must change
        /// together with its structure here and with the layout the device expects.
        /// </summary>
        public const byte EVENTS_VERSION = 2;
        public const byte SCHEDULE_VERSION = 2;
        public const byte ASTRO_VERSION = 0;

        /// <summary>
        /// Conversion factors are kept as multipliers: 90 * DEGRAD ≈ 1.5708 rad, 1.5708 * RADEG ≈
        /// 90, and 720 * INV360 = 2 whole turns.
        /// </summary>
        public const double PI = System.Math.PI;
        public const double RADEG = 180.0 / PI;
        public const double DEGRAD = PI / 180.0;
        public const double INV360 = 1.0 / 360.0;
    }
    

    /// <summary>
    /// Pack = 1 removes all padding, so the record is 2 (flags) + 7 + 7 (two dst_t) + 8 (four
    /// shorts) + 32 (name) = 56 bytes. Each char marshals as one byte because the default character
    /// set is Ansi. The name array must hold ASTRO_NAME_LEN elements before marshaling.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct astro_t {

        //Astro things...
        public ushort flags;

        //daylight savings info constants
        public dst_t dst_begin;
        public dst_t dst_end;

        //index for lookup
        public short index;
        //astro timezone info
        public short longitude;
        public short latitude;
        public short timeZone;

        // Full name for end devices to display
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = SchConstants.ASTRO_NAME_LEN)]
        public char[] name;
    }

    /// <summary>
    /// This has no StructLayout and holds strings, so it is a lookup row rather than a device
    /// record. Its int coordinates need a narrowing cast to fit astro_t's shorts, which wraps
    /// values outside -32768..32767 unless the cast is checked.
    /// </summary>
    public struct cities_t {
        public string state;
        public string city;
        public int longitude;
        public int latitude;
        public int timeZone;


    };

    /// <summary>
    /// Defines the annual type date, contianing month and day
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct annual_date_t {

        [FieldOffset(0)]
        public byte month;

        [FieldOffset(1)]
        public byte day;

        /// <summary>
        /// date overlays month and day. On a little-endian host month is the low byte, so month 3,
        /// day 15 reads as 15 * 256 + 3 = 3843.
        /// </summary>
        [FieldOffset(0)]
        public UInt16 date;
    };

    /// <summary>
    /// Defines the daylight saving structure
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct dst_t {
        /// <summary>
        /// Seven bytes with no padding, so time_of_change starts at offset 3 and time_offset at
        /// offset 5.
        /// </summary>
        public byte month;
        public byte week_of_month;
        public byte day_of_week;
        public UInt16 time_of_change;
        public UInt16 time_offset;
    };


    //--------------------------------------
    // Exported day schedule structure

    /// <summary>
    /// onetime (4 bytes), annual (2) and weekday (1) all start at offset 6 and share storage. Only
    /// the one matching schedule_id.schedule_type holds meaning, and writing one overwrites the
    /// others.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
	public struct day_schedule_data_t 
	{
	    /// <summary>
	    /// Holds the schedule id
	    /// </summary>
	    [FieldOffset(0)]
	    public day_schedule_id_t schedule_id;

	    /// <summary>
	    /// Event  list ID
	    /// </summary>
	    [FieldOffset(3)]
	    public byte eventListID;

        /// <summary>
        /// Recurrence ID
        /// </summary>
        [FieldOffset(4)]
        public UInt16 recurrenceID;

        /// <summary>
        /// Onetime date type
        /// </summary>
        [FieldOffset(6)]
        public onetime_date_t onetime;

        /// <summary>
        /// Annual type
        /// </summary>
        [FieldOffset(6)]
        public annual_date_t annual;



        [FieldOffset(6)]
        public byte weekday;

		// A reference, never marshalled: its offset is pointer-aligned so 64-bit runtimes load the
		// type; the record's bytes on disk are day_schedule_t's.
		[FieldOffset(16)]
		public byte[] undefinedData;
    }

    /// <summary>
    /// Must stay 3 bytes (a 1-byte type plus an unpadded ushort), because the schedule structs
    /// place eventListID at offset 3 directly after it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct day_schedule_id_t {
        public schedule_type_t schedule_type;
        public ushort id;
    }

    /// <summary>
    /// Same offsets as day_schedule_data_t without the trailing array; keep the two in step.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
	public struct day_schedule_t 
	{
	    /// <summary>
	    /// Holds the schedule id
	    /// </summary>
	    [FieldOffset(0)]
	    public day_schedule_id_t schedule_id;

        /// <summary>
        /// Event  list ID
        /// </summary>
        [FieldOffset(3)]
        public byte eventListID;

        /// <summary>
        /// Recurrence ID
        /// </summary>
        [FieldOffset(4)]
        public UInt16 recurrenceID;

        /// <summary>
        /// Onetime date type
        /// </summary>
        [FieldOffset(6)]
        public onetime_date_t onetime;

        /// <summary>
        /// Annual type
        /// </summary>
        [FieldOffset(6)]
        public annual_date_t annual;

        /// <summary>
        /// day-of-week type
        /// </summary>
        [FieldOffset(6)]
        public byte weekday;
    }


    //---------------------------------------------
    // Exported Edit Event structure

    public enum event_time_type_t : byte {
        EVENT_TIME_TYPE_NONE = 0,                                // No time type
        EVENT_TIME_TYPE_TIMECLOCK = 1,
        EVENT_TIME_TYPE_SUNRISE = 2,
        EVENT_TIME_TYPE_SUNSET = 3,
        EVENT_TIME_TYPE_LAST = 4,

    };

    /// <summary>
    /// Three bytes under Pack = 1, so the following action field sits at offset 3.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct event_id_t {
        public event_time_type_t time_type;
        public UInt16 id;
    }

    public enum action_type_t : byte {
        ACTION_NONE = 0,
        ACTION_DST_BEGIN = 1,
        ACTION_DST_END = 2,
        ACTION_ENABLE = 3,
        ACTION_DISABLE = 4,
        ACTION_ADJUST = 5,
        ACTION_AUTOMODE = 6,
        ACTION_SET_LEVEL = 7,
        ACTION_SET_COLOR = 8,
        ACTION_SET_COLORTEMP = 9,
        ACTION_SET_DELTAUV = 10,
        ACTION_SET_PAN = 11,
        ACTION_SET_TILT = 12,
        ACTION_SET_ZOOM = 13,
        ACTION_SET_FOCUS = 14,
        ACTION_SEND_CMD_STRING = 15,
        ACTION_SET_LINK = 16,
        ACTION_OCCUPANCY = 17,
        ACTION_BUTTON_EVENT = 18,
        ACTION_SET_LEVEL_UNSCALED = 19,
        ACTION_MASK = 20,
        ACTION_UNMASK = 21,
        ACTION_SET_SHADE = 22,
        ACTION_LAST = 23,
    };

    /// <summary>
    /// Field order mirrors edit_event_t. With Sequential and Pack = 1, order alone fixes each
    /// offset, so reordering changes the bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct edit_event_data_t {

        public event_id_t event_id;

        public action_type_t action;
        public obj_type_t obj_type;
        public byte warn;

        public UInt32 obj_id;

        public UInt32 parameter;
        
        public UInt16 time;

	    // Full name for end devices to display
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = SchConstants.MAX_NAME_LEN + 1)]
	    public char[] name;
        public byte[] undefinedData;

    };

    /// <summary>
    /// CharSet.Ansi makes each name char one byte, so the name takes MAX_NAME_LEN + 1 = 33 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct edit_event_t {

        public event_id_t event_id;

        public action_type_t action;
        public obj_type_t obj_type;
        public byte warn;

        public UInt32 obj_id;

        public UInt32 parameter;
        
        public UInt16 time;

	    // Full name for end devices to display
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = SchConstants.MAX_NAME_LEN + 1)]
	    public char[] name;
    };
}
