/*
 * Task element with an unsigned ID and Delay, a yes or no Start choice and a Name. Each of these
 * has a Has flag, and the constructor sets all of them to false. DeepCopy clones the whole object
 * and then gives the copy its own Name string.
 */
using FrescoUI.Utility;
using System;
using System.ComponentModel;

using PC_Config_Software.Utility;

namespace PC_Config_Software.Sequence.Model
{
    public class TaskModel : SubTaskModel
    {
        public TaskModel() : base()
        {
            HasDelay = false;
            HasID = false;
            HasName = false;
            HasStart = false;
        }

        internal UInt32 ID
        {
            get;
            set;
        }

        internal UInt32 Delay
        {
            get;
            set;
        }

        /// <summary>
        /// yes is member 0, so Start reads as yes until it is assigned, even though HasStart starts
        /// false.
        /// </summary>
        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum StartUp
        {
            [Description("Yes")]
            yes,
            [Description("No")]
            no
        }

        internal StartUp Start
        {
            get;
            set;
        }

        internal String Name
        {
            get;
            set;
        }

        internal Boolean HasID
        {
            get;
            set;
        }

        internal Boolean HasDelay
        {
            get;
            set;
        }

        internal Boolean HasStart
        {
            get;
            set;
        }

        internal Boolean HasName
        {
            get;
            set;
        }

        /// <summary>
        /// ID, Delay, Start and the flags are value types that MemberwiseClone copies; Name is
        /// handled afterwards, and a null Name stays null.
        /// </summary>
        public override SubTaskModel DeepCopy()
        {
            var retval = (TaskModel)this.MemberwiseClone();

            // Name - string - need to manually copy this as string are always copied by reference.
            if (retval.Name != null)
            {
                retval.Name = String.Copy(this.Name);
            }

            return retval;
        }
    }
}
