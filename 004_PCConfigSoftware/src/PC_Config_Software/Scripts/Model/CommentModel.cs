namespace PC_Config_Software.Scripts.Model
{
    /// <summary>
    /// The text of a comment step; a string is immutable, so a memberwise clone is a full copy.
    /// </summary>
    public class CommentModel : SubTaskModel
    {
        public string Comment { get; set; }

        public override SubTaskModel DeepCopy()
        {
            return (CommentModel)this.MemberwiseClone();
        }
    }
}
