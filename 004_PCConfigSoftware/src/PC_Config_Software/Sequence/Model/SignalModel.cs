/*
 * Signal element that names a task by TaskID and a state from start, stop or restart; the
 * constructor picks task 1 and start and sets both Has flags to false. DeepCopy's MemberwiseClone
 * is a full copy, since every field is a value type.
 */
using FrescoUI.Utility;
using System;
using System.ComponentModel;
using PC_Config_Software.Utility;

namespace PC_Config_Software.Sequence.Model
{
    public class SignalModel : SubTaskModel
    {
        /// <summary>
        /// TaskID is a signed int, so unlike the UInt32 IDs in the other models it can hold this -1
        /// value.
        /// </summary>
        public const int AllTask = -1;

        public SignalModel()
            : base()
        {
            HasTaskID = false;
            HasState = false;
            TaskID = 1;
            State = StateTypes.start;
        }

        internal int TaskID
        {
            get;
            set;
        }

        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum StateTypes
        {
            [Description("Start Task")]
            start,
            [Description("Stop Task")]
            stop,
            [Description("Restart Task")]
            restart
        }

        internal StateTypes State
        {
            get;
            set;
        }


        internal Boolean HasTaskID
        {
            get;
            set;
        }

        internal Boolean HasState
        {
            get;
            set;
        }

        public override SubTaskModel DeepCopy()
        {
            return (SignalModel)this.MemberwiseClone();
        }

    }
}
