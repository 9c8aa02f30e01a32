/*
 * Sub-task model for a wait, which holds either a fixed time or a variable number.
 */
namespace PC_Config_Software.Scripts.Model
{
    public class WaitModel : SubTaskModel
    {
        public decimal Wait { get; set; }

        /// <summary>
        /// Starts at 1 and can be set only from within the assembly.
        /// </summary>
        public int Variable { get; internal set; } = 1;

        public bool WaitTimeIsVariable { get; set; }

        public WaitModel()
        {
            this.WaitTimeIsVariable = false;
        }

        /// <summary>
        /// Every field is a value type, so the memberwise clone shares nothing with the original.
        /// </summary>
        public override SubTaskModel DeepCopy()
        {
            return (WaitModel)this.MemberwiseClone();
        }
    }
}
