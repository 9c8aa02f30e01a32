/*
 * Element that declares no fields, so a MemberwiseClone alone makes a full copy.
 */
namespace PC_Config_Software.Sequence.Model
{
    public class FalseModel : SubTaskModel
    {
        public FalseModel()
            : base()
        {

        }

        public override SubTaskModel DeepCopy()
        {
            return (FalseModel)this.MemberwiseClone();
        }
    }
}
