namespace PC_Config_Software.Scripts.ViewModel
{
    /// <summary>
    /// A test of an object's property against a value; its True and False children run by the result.
    /// </summary>
    public class ConditionViewModel : ObjectPropertyViewModel
    {
        public const string XmlNodeName = "Condition";

        public ConditionViewModel(TreeViewItemViewModel parent)
            : base(parent, TaskItemType.Condition)
        {
        }

        /// <summary>The id, as text, of the object tested.</summary>
        public string ObjectID
        {
            get { return Id; }
            set { Id = value; }
        }

        protected override string ElementName => XmlNodeName;
    }
}
