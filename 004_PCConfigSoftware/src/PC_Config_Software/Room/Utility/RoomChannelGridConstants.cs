/*
 * Holds header text constants for the room channel grid columns, as const strings copied into each
 * caller at compile time.
 */
namespace PC_Config_Software.Room.Utility
{
    public static class RoomChannelGridConstants
    {
        /// <summary>
        /// This header reads Channel Number, while the scene channel grid uses Channel # for its
        /// channel column.
        /// </summary>
        public const string ChannelNumberHeaderName = "Channel Number";
        public const string NameHeaderName = "Name";
        public const string ControlHeaderName = "Control";
        public const string ControlIDHeaderName = "Control ID";
        public const string MasterControlledHeaderName = "Master Controlled";
        public const string RaiseLowerHeaderName = "Raise/Lower";
        public const string ObveLixHeaderName = "Non Dim";
        public const string ShadeChannelHeaderName = "Shade Channel";
        public const string BlackoutShadeHeaderName = "Blackout Shade";
    }
}
