/*
 * Forms the abstract base shared by the sub-task models: ScriptModel, TrueModel and WaitModel each
 * derive from it. It is a partial class whose other parts add more nested enums. The shared enums
 * of object kinds, property codes, photocell modes and mask kinds each carry a display label on
 * every member. Each subclass must implement DeepCopy.
 */
using System;
using System.ComponentModel;

namespace PC_Config_Software.Scripts.Model
{
    public abstract partial class SubTaskModel
    {
        /// <summary>
        /// NotSet is 0, so a new ObjectTypes value starts as NotSet. The rest count upward, with
        /// Controller at 1 and Script at 13.
        /// </summary>
        [TypeConverter(typeof(FrescoUI.Utility.EnumDescriptionTypeConverter))]
        public enum ObjectTypes : int
        {
            [Description("Not Set")]
            NotSet = 0,
            [Description("Controller")]
            Controller,
            [Description("Schedule")]
            Schedule,
            [Description("Zone")]
            Zone,
            [Description("Group")]
            Group,
            [Description("Link")]
            Link,
            [Description("Scene")]
            Scene,
            [Description("Channel")]
            Channel,
            [Description("Input")]
            Input,
            [Description("Output")]
            Output,
            [Description("DMX Output")]
            DMXOutput,
            [Description("Variable")]
            Variable,
            [Description("Timer")]
            Timer,
            [Description("Script")]
            Script,
        };

        /// <summary>
        /// Every member has an explicit number, and the numbers are not in order, so moving members
        /// does not change their values. Member names and display labels can differ, as with mask,
        /// which is labelled Disable. No member is 0, the enum's default.
        /// </summary>
        [TypeConverter(typeof(FrescoUI.Utility.EnumDescriptionTypeConverter))]
        public enum PropertyTypes : int
        {
            [Description("Attribute")]
            attribute_value = 141,
            [Description("Status")]
            status = 53,
            [Description("Disable")]
            mask = 72,
            [Description("Enable")]
            unmask = 73,
            [Description("Timeout")]
            timeout = 14,

            // Properties of the type object_date
            [Description("Month")]
            month = 168,
            [Description("Day")]
            day = 169,
            [Description("Year")]
            year = 170,
            [Description("Weekday")]
            weekday = 171,

            // Properties of the type object_time
            [Description("Hour")]
            hour = 172,
            [Description("Minute")]
            minute = 173,
            [Description("Time")]
            time = 174,
            [Description("Sunrise")]
            sunrise = 175,
            [Description("Sunset")]
            sunset = 176,
            [Description("Midday")]
            midday = 177,

            [Description("Occupancy Mode")]
            occ_mode = 16,

            //schedule.followphotocell
            [Description("Follow photocell")]
            Follow_Photocell = 63,

            //controller.screenidle_timeout and dimming_timeout, and screenoff_timeout
            [Description("Screen Idle Timeout")]
            screen_idle_timeout = 28,
            [Description("Screen Dim Timeout")]
            screen_dim_timeout = 29,
            [Description("Screen Off Timeout")]
            screen_off_timeout = 30,

            // Schedule.suspend, Schedule.scheduleSuspend
            [Description("Suspend")]
            schedule_suspend = 129,

            // for setDMX on an output
            [Description("Present Value")]
            present_value = 88,

            // for incrementing a variable
            [Description("Adjust")]
            adjust = 178,

            // For timers
            [Description("Start")]
            start = 179,
            [Description("Stop")]
            stop = 180,
            [Description("Reset")]
            reset = 95,

            // For scheduled suspend
            [Description("In Warn")]
            in_warn = 92,
        }

        /// <summary>
        /// The values start at 1, so a default (0) value matches none of these modes.
        /// </summary>
        [TypeConverter(typeof(FrescoUI.Utility.EnumDescriptionTypeConverter))]
        public enum FollowPhotocellModeTypes : int
        {
            [Description("Disabled")]
            DISABLED = 1,

            [Description("Negative Only")]
            NEG_ONLY = 2,

            [Description("Positive and Negative")]
            POS_NEG = 3,
        }

        /// <summary>
        /// The values use separate bits, so a combination is a bitwise OR. OnsTimeouts is Ons (1) |
        /// Timeouts (4) = 5, and OffsTimeouts is Offs (2) | Timeouts (4) = 6.
        /// </summary>
        [TypeConverter(typeof(FrescoUI.Utility.EnumDescriptionTypeConverter))]
        public enum MaskTypes : int
        {
            [Description("ONs")]
            Ons = 1,

            [Description("OFFs")]
            Offs = 2,

            [Description("Timeouts")]
            Timeouts = 4,

            [Description("ONs + Timeouts")]
            OnsTimeouts = 5,

            [Description("OFFs + Timeouts")]
            OffsTimeouts = 6, // Offs + Timeouts
        }

        /// <summary>
        /// Each subclass returns a new instance of its own type, built with MemberwiseClone.
        /// ScriptModel also gives the copy its own Name string.
        /// </summary>
        public abstract SubTaskModel DeepCopy();
    }
}
