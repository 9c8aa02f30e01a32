/*
 * Maps firmware-side values into types the configuration software uses. It defines an enum of
 * button-count variants labelled through Description attributes and a byte-backed controller type
 * enum. It also converts a numeric occupancy timeout into a Constants.OccupancyTimeout step.
 */
using System.ComponentModel;

namespace PC_Config_Software.Utility;

/// <summary>
/// Constants from firmware
/// </summary>
public static class FirmwareConstants
{
    /// <summary>
    /// Members have no explicit values, so declaration order gives them 0 to 4, and the Description
    /// text is the label for each.
    /// </summary>
    public enum FirmwareFcsRbType
    {
        [Description("2 Button")]
        FCS_RB_2B,
        [Description("3 Button")]
        FCS_RB_3B,
        [Description("4 Button")]
        FCS_RB_4B,
        [Description("7 Button")]
        FCS_RB_7B,
        [Description("8 Button")]
        FCS_RB_8B
    }

    /// <summary>
    /// Each value is explicit and fits in one byte, and Invalid is the zero default.
    /// </summary>
    public enum FirmwareControllerType : byte
    {
        Invalid = 0,
        TypeFresco7Lcd = 1,
        TypeFrescoPanel = 2,
        TypeFrescoButton = 3,
        TypeFrescoAV = 4,
        TypeFrescoLast = 5
    }

    /// <summary>
    /// Thresholds are checked in ascending order, so the first bound that holds wins: 0 to 2 give
    /// HalfMin, and each value from 3 to 10 moves one step up, so 7 gives TwelveHalfMin.
    /// </summary>
    public static Constants.OccupancyTimeout ConvertOccTimeout(uint timeout)
    {
        if (timeout <= 2)
        {
            return Constants.OccupancyTimeout.HalfMin;
        }
        if (timeout <= 3)
        {
            return Constants.OccupancyTimeout.TwoHalfMin;
        }
        if (timeout <= 4)
        {
            return Constants.OccupancyTimeout.FiveMinute;
        }
        if (timeout <= 5)
        {
            return Constants.OccupancyTimeout.SevenHalfMin;
        }
        if (timeout <= 6)
        {
            return Constants.OccupancyTimeout.TenMin;
        }
        if (timeout <= 7)
        {
            return Constants.OccupancyTimeout.TwelveHalfMin;
        }
        if (timeout <= 8)
        {
            return Constants.OccupancyTimeout.FifteenMin;
        }
        if (timeout <= 9)
        {
            return Constants.OccupancyTimeout.SeventeenHalfMin;
        }
        if (timeout <= 10)
        {
            return Constants.OccupancyTimeout.TwentyMin;
        }

        // Any value above 10 falls through to TenMin, the same result as 6.
        return Constants.OccupancyTimeout.TenMin;
    }
}
