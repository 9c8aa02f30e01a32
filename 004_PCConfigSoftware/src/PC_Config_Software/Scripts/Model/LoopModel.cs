/*
 * A script step type holding an unsigned Count. DeepCopy returns a memberwise clone, which copies
 * Count because it is a value.
 */
using System;

namespace PC_Config_Software.Scripts.Model
{
    public class LoopModel : SubTaskModel
    {
        public LoopModel()
            : base()
        {
        }

        public UInt32 Count
        {
            get;
            set;
        }

        public override SubTaskModel DeepCopy()
        {
            return (LoopModel)this.MemberwiseClone();
        }
    }
}
