/*
 * Holds one condition: a comparison test, a target object type and ID, an action, a property, a
 * text value and a trigger. Each of these has a Boolean Has flag, and the constructor sets all of
 * those flags to false. DeepCopy clones the whole object and then gives the copy its own Value
 * string, so every other field reaches the copy through MemberwiseClone.
 */
using FrescoUI.Utility;
using System;
using System.ComponentModel;
using PC_Config_Software.Utility;

namespace PC_Config_Software.Sequence.Model
{
    public class ConditionModel : SubTaskModel
    {
        /// <summary>
        /// Only the Has flags are assigned here, so the data keeps its defaults: Test starts as
        /// equals, Action as Get, Trigger, ObjectType and Property as NotSet, and TargetID as 0.
        /// </summary>
        public ConditionModel() : base()
        {
            HasAction = false;
            HasProperty = false;
            HasTargetID = false;
            HasTargetType = false;
            HasValue = false;
            HasTrigger = false;
            HasTest = false;
        }

        internal TestTypes Test
        {
            get;
            set;
        }

        internal ObjectTypes ObjectType
        {
            get;
            set;
        }

        internal UInt32 TargetID
        {
            get;
            set;
        }

        internal ActionTypes Action
        {
            get;
            set;
        }

        internal PropertyType Property
        {
            get;
            set;
        }

        internal String Value
        {
            get;
            set;
        }

        internal TriggerType Trigger
        {
            get;
            set;
        }

        internal Boolean HasTargetType
        {
            get;
            set;
        }

        internal Boolean HasTargetID
        {
            get;
            set;
        }

        internal Boolean HasAction
        {
            get;
            set;
        }

        internal Boolean HasProperty
        {
            get;
            set;
        }

        internal Boolean HasValue
        {
            get;
            set;
        }
        internal Boolean HasTrigger
        {
            get;
            set;
        }
        internal Boolean HasTest
        {
            get;
            set;
        }

        /// <summary>
        /// MemberwiseClone already copies the enum, UInt32 and Boolean fields by value, leaving
        /// Value as the only reference field handled afterwards; a null Value simply stays null in
        /// the copy.
        /// </summary>
        public override SubTaskModel DeepCopy()
        {
            var retval = (ConditionModel)this.MemberwiseClone();

            // Value - string - need to manually copy this as string are always copied by reference.
            if (retval.Value != null)
            {
                retval.Value = String.Copy(this.Value);
            }

            return retval;
        }

        /// <summary>
        /// The attribute makes TypeDescriptor.GetConverter return EnumDescriptionTypeConverter for
        /// this enum, and each member's Description attribute carries its display text.
        /// </summary>
        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum TestTypes
        {
            [Description("Equal To")]
            equals,
            [Description("Greater Than or Equal To")]
            greater_equal,
            [Description("Greater Than")]
            greater,
            [Description("Lesser Than or Equal To")]
            lesser_equal,
            [Description("Less Than")]
            lesser
        }

        public enum ActionTypes
        {
            Get,
        }

        /// <summary>
        /// NotSet is pinned to 0, the value of an unassigned enum field, so a new ConditionModel
        /// reads as NotSet here.
        /// </summary>
        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum TriggerType
        {
            [Description("Not Set")]
            NotSet = 0,
            [Description("Always")]
            always,
            [Description("On Change")]
            onchange
        }


    }
}
