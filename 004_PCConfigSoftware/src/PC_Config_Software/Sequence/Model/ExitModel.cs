/*
 * Exit element that declares no fields, so a MemberwiseClone alone makes a full copy.
 */
namespace PC_Config_Software.Sequence.Model
{
    public class ExitModel : SubTaskModel
    {
        public ExitModel()
            : base()
        {

        }

        public override SubTaskModel DeepCopy()
        {
            return (ExitModel)this.MemberwiseClone();
        }
    }
}
