/*
 * Sub-task model with no state of its own, copied with a plain memberwise clone.
 */
namespace PC_Config_Software.Scripts.Model
{
    public class TrueModel : SubTaskModel
    {
        public TrueModel()
        {
        }

        /// <summary>
        /// There are no reference fields to duplicate, so the shallow clone is enough.
        /// </summary>
        public override SubTaskModel DeepCopy()
        {
            return (TrueModel)this.MemberwiseClone();
        }
    }
}
