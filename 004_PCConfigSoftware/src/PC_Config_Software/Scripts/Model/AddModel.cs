namespace PC_Config_Software.Scripts.Model
{
    /// <summary>
    /// The placeholder at the end of a step list where a new step is added; it has no settings.
    /// </summary>
    public class AddModel : SubTaskModel
    {

        public override SubTaskModel DeepCopy()
        {
            return (AddModel)this.MemberwiseClone();
        }
    }
}
