/*
 * Abstract base of the sequence elements, declaring DeepCopy and the shared object and property
 * enums that subclasses use for their ObjectType and Property fields.
 */
using FrescoUI.Utility;
using System.Windows;
using System.ComponentModel;

using PC_Config_Software.Utility;

namespace PC_Config_Software.Sequence.Model
{
    public abstract class SubTaskModel
    {
        public abstract SubTaskModel DeepCopy();

        /// <summary>
        /// CreatableObjectTypes.Counter is 0 while ObjectTypes.Counter is 4, and Timer is 1 against
        /// 5, so converting between the two enums must go by name, not by number.
        /// </summary>
        public enum CreatableObjectTypes
        {
            Counter,
            Timer
        }

        public enum ObjectTypes
        {
            NotSet = 0,
            Zone, 
            Group,
            Input,
            Counter,
            Timer
        }

        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum PropertyType
        {
            [Description("Not Set")]
            NotSet = 0,
            [Description("Color")]
            color,
            [Description("Intensity")]
            intensity,
            /// <summary>A step whose action takes no property, as an increment.</summary>
            [Description("Unused")]
            Unused
        }
    }
}
