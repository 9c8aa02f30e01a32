/*
 * Describes one step: an action on an object given by type and ID, with a property, a text value,
 * and fade and wait amounts. Each of these has a Has flag, and the constructor sets all of them to
 * false. DeepCopy clones the object and then gives the copy its own Value string.
 */
using System;

using PC_Config_Software.Utility;

namespace PC_Config_Software.Sequence.Model
{
    public class StepModel : SubTaskModel
    {

        /// <summary>
        /// With no assignments, Action starts as Set, ObjectType and Property as NotSet, and
        /// TargetID, Fade and Wait at 0.
        /// </summary>
        public StepModel() : base()
        {
            HasAction = false;
            HasFade = false;
            HasProperty = false;
            HasObjectID = false;
            HasObjectType = false;
            HasValue = false;
            HasWait = false;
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

        internal UInt32 Fade
        {
            get;
            set;
        }

        internal UInt32 Wait
        {
            get;
            set;
        }

        internal Boolean HasObjectType
        {
            get;
            set;
        }

        internal Boolean HasObjectID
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

        internal Boolean HasFade
        {
            get;
            set;
        }

        internal Boolean HasWait
        {
            get;
            set;
        }

        /// <summary>
        /// Apart from Value, every field is an enum, UInt32 or Boolean, which MemberwiseClone
        /// already copies by value; a null Value is left null.
        /// </summary>
        public override SubTaskModel DeepCopy()
        {
            var retval = (StepModel)this.MemberwiseClone();

            // Value - string - need to manually copy this as string are always copied by reference.
            if (retval.Value != null)
            {
                retval.Value = String.Copy(this.Value);
            }

            return retval;
        }

        /// <summary>
        /// Set is member 0, so it is the action of any step whose Action was never assigned.
        /// </summary>
        public enum ActionTypes
        {
            Set,
            Create,
            Increment,
            Wait
        }

    }
}
