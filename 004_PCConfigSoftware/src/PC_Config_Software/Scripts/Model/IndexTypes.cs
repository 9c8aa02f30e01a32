/*
 * Defines the numbered kinds of index a sub-task can address, each labelled with a display text
 * through a Description attribute. The enum is nested in SubTaskModel, and its values run from 1
 * up to 9.
 */
namespace PC_Config_Software.Scripts.Model
{
    public abstract partial class SubTaskModel
    {
        /// <summary>
        /// Only intensity is numbered explicitly; the rest count upward from it, so colortemp is 2
        /// and shade is 9. No member has the value 0, the enum's default.
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(FrescoUI.Utility.EnumDescriptionTypeConverter))]
        public enum IndexTypes : int
        {
            [System.ComponentModel.Description("Intensity")]
            intensity = 1,
            [System.ComponentModel.Description("Color Temperature")]
            colortemp,
            [System.ComponentModel.Description("Delta UV")]
            deltauv,
            [System.ComponentModel.Description("Pan")]
            pan,
            [System.ComponentModel.Description("Tilt")]
            tilt,
            [System.ComponentModel.Description("Zoom")]
            zoom,
            [System.ComponentModel.Description("Focus")]
            focus,
            [System.ComponentModel.Description("Color")]
            color,
            [System.ComponentModel.Description("Shade")]
            shade,
        };
    }
}
