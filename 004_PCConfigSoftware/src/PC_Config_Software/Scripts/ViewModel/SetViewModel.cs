namespace PC_Config_Software.Scripts.ViewModel
{
    /// <summary>
    /// Sets an object's property to a value (or to a variable's value).
    /// </summary>
    public class SetViewModel : ObjectPropertyViewModel
    {
        public const string XmlNodeName = "Set";

        public SetViewModel(TreeViewItemViewModel parent)
            : base(parent, TaskItemType.Set)
        {
        }

        /// <summary>The id, as text, of the object set.</summary>
        public string TargetID
        {
            get { return Id; }
            set { Id = value; }
        }

        protected override string ElementName => XmlNodeName;
    }
}
