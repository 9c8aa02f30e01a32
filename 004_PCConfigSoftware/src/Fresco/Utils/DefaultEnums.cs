/*
 * Defines byte-sized enums for object kinds, input-mask control kinds, link set or clear actions
 * and schedule kinds, plus shared string and numeric constants and a packed date struct. The
 * object, input-mask and schedule enums each end with a LAST member equal to the number of values
 * before it, so it can serve as a count or an upper bound.
 */
using System;

namespace Fresco.Utils
{
    public enum obj_type_t : byte
    {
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
        OBJ_TYPE_LAST = 14,
    };

    /// <summary>
    /// Pack=1 with explicit offsets keeps the struct exactly four bytes, with month at byte 0, day
    /// at byte 1 and a two-byte year at bytes 2 and 3.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit, Pack=1)]
    public struct onetime_date_t
    {
        [System.Runtime.InteropServices.FieldOffset(0)]
        public byte month;
        [System.Runtime.InteropServices.FieldOffset(1)]
        public byte day;
        [System.Runtime.InteropServices.FieldOffset(2)]
        public ushort year;
        /// <summary>
        /// Shares offset 0 with the other fields, so reading or writing date covers month, day and
        /// year together; on a little-endian machine date equals month + day * 256 + year * 65536.
        /// </summary>
        [System.Runtime.InteropServices.FieldOffset(0)]
        public UInt32 date;
    }

    public enum inputmask_ctrl_type_e : byte
    {
        MASK_TYPE_NONE = 0,
        INPUTMASK_ONS = 1,
        INPUTMASK_OFFS = 2,
        INPUTMASK_TIMEOUTS = 3,
        MASK_TYPE_LAST = 4,
    };

    public enum action_set_link_status_e : byte
    {
        SET_LINK = 1,
        SET_NOLINK = 2,
    }

    public static class ReadSchedulerFilesConstants
    {
        public const string SLASH = "/";
        public const string SPACE = " ";
        public const string COLON = ":";
        /// <summary>Minutes added to sunrise and sunset outside and inside daylight-saving time.</summary>
        public const byte DST_ADD_0 = 0;
        public const byte DST_ADD_60 = 60;
    }

    public static class DataStructuralConstants
    {
        public const int ZERO = 0;
        public const int TWO = 2;
    }
 
    public enum schedule_type_t : byte
    {
        SCHEDULE_TYPE_NONE = 0,
        SCHEDULE_TYPE_ONETIME = 1,
        SCHEDULE_TYPE_ANNUAL = 2,
        SCHEDULE_TYPE_WEEKLY = 3,
        SCHEDULE_TYPE_LAST = 4,
    }
}
