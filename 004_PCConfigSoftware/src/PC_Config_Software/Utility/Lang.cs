/*
 * Holds fixed English label and message texts as constants. Each identifier is the key a XAML
 * x:Static reference uses, and the value is what the user reads. Because these are const strings,
 * every assembly compiled against them embeds the text itself, so a changed value reaches other
 * assemblies only once they are rebuilt.
 */
namespace PC_Config_Software.Utility
{
    /// <summary>The texts the WPF editors' XAML names through x:Static (dalriRio device and relay panel).</summary>
    public static class Lang
    {
        /// <summary>
        /// Entries run roughly alphabetically by identifier. Most values simply repeat the
        /// identifier with spaces, so an identifier can be found from the text shown on screen.
        /// </summary>
        public const string Action_Group = "Action Group";
        public const string Ambient_Light_On_Off = "Ambient Light On/Off";
        public const string Average_Load_Power = "Average Load Power";
        public const string Bus_Reset_Duration = "Bus Reset Duration";
        public const string Bus_Type = "Bus Type";
        public const string Cloud_Detect = "Cloud Detect";
        public const string Current_parent_serial_number = "Current parent serial number";
        public const string Description = "Description";
        public const string Device = "Device";
        public const string Dual_Zone_Mode = "Dual Zone Mode";
        public const string Dual_Zone_Off_Point = "Dual Zone Off Point";
        public const string Emergency_Mode_Serial_Number = "Emergency Mode Serial Number";
        public const string External_trigger_type = "External trigger type";
        public const string Hotel_ID = "Hotel ID";
        public const string Idle_Screen_Brightness = "Idle Screen Brightness";
        public const string Idle_Screen_Timeout = "Idle Screen Timeout";
        public const string Load_Current_Sense = "Load Current Sense";
        public const string Load_Percent_Equivalent = "Load Percent Equivalent";
        public const string Mass_set_parent_address_over_serial = "Mass set parent address over serial";
        public const string Microphonics = "Microphonics";
        public const string Microphonics_Grace_Period = "Microphonics Grace Period";
        public const string Model = "Model";
        public const string Name = "Name";
        public const string New_parent_serial_number = "New parent serial number";
        public const string No_source_serial_match = "No source serial match";
        /// <summary>
        /// OFF and ON are upper-case labels for two-state settings, unlike the mixed case of the
        /// other entries.
        /// </summary>
        public const string OFF = "OFF";
        public const string ON = "ON";
        public const string Open = "Open";
        public const string Operation_Mode = "Operation Mode";
        public const string Parent_address = "Parent address";
        /// <summary>
        /// A full sentence warning that every card and relay of the panel changes together, not a
        /// label. Its text does not echo its identifier, so searching for the displayed words will
        /// not find this constant.
        /// </summary>
        public const string Parent_reassignment_alert = "Every card and relay of this panel takes the new parent serial number.";
        public const string Password_Protection = "Password Protection";
        public const string Preset = "Preset";
        public const string Refresh = "Refresh";
        public const string Relay_Panel_Nickname = "Relay Panel Nickname";
        public const string Relay_Plane = "Relay Plane";
        public const string Relay_Serial_Nbr = "Relay Serial Nbr";
        public const string Relay_Throw_Delay = "Relay Throw Delay";
        public const string Reset_parent = "Reset parent";
        /// <summary>
        /// Unlike its neighbours, this identifier has no underscores, while its value does have
        /// spaces; XAML must use the identifier exactly as spelled here.
        /// </summary>
        public const string ScreenSaverMode = "Screen Saver Mode";
        public const string Screen_Backlight_Timeout = "Screen Backlight Timeout";
        public const string Screen_Brightness = "Screen Brightness";
        public const string Screen_Off_Timeout = "Screen Off Timeout";
        public const string Select_operating_mode = "Select operating mode";
        public const string Serial = "Serial";
        /// <summary>
        /// The identifier follows the sentence word for word, but the value writes "panel" in lower
        /// case where the identifier has "Panel".
        /// </summary>
        public const string Serial_ID_of_the_source_Panel_you_want_to_use_to_close_this_relay_panel = "Serial ID of the source panel you want to use to close this relay panel";
        public const string Sunlight_Discount = "Sunlight Discount";
        public const string Switch_Shunt = "Switch Shunt";
        public const string Switching_Frequency = "Switching Frequency";
        public const string Switching_Mode = "Switching Mode";
        public const string System_ID = "System ID";
        public const string Temperature_Sensor = "Temperature Sensor";
        public const string Transition_time_off = "Transition time off";
        public const string Transition_time_on = "Transition time on";
        /// <summary>
        /// Together with Reset_parent and the parent serial number entries above, this labels the
        /// relay panel's parent controls.
        /// </summary>
        public const string Update_parent = "Update parent";
    }
}
