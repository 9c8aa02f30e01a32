/*
 * Nests the occupancy mode enum in SubTaskModel, with a display label on each member.
 */
using System.ComponentModel;

namespace PC_Config_Software.Scripts.Model
{
    public abstract partial class SubTaskModel
    {
        [TypeConverter(typeof(FrescoUI.Utility.EnumDescriptionTypeConverter))]
        public enum OccupancyModeTypes : int
        {
            /// <summary>
            /// AUTO_ON is 0, so default(OccupancyModeTypes) is AUTO_ON, and MANUAL_ON is 1.
            /// </summary>
            [Description("Auto On")]
            AUTO_ON = 0,
            [Description("Manual On")]
            MANUAL_ON,
        };
    }
}
