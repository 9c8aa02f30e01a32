namespace PC_Config_Software.Scripts.Model
{
    /// <summary>
    /// The end of a script; it has no settings of its own.
    /// </summary>
    public class OnEndModel : SubTaskModel
    {

        public override SubTaskModel DeepCopy()
        {
            return (OnEndModel)this.MemberwiseClone();
        }
    }
}
