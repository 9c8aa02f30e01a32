namespace PC_Config_Software.Scripts.ViewModel
{
    /// <summary>
    /// Reads an object's property into the variable named by Value.
    /// </summary>
    public class GetViewModel : ObjectPropertyViewModel
    {
        public const string XmlNodeName = "Get";

        public GetViewModel(TreeViewItemViewModel parent)
            : base(parent, TaskItemType.Get)
        {
        }

        /// <summary>The id, as text, of the object read.</summary>
        public string TargetID
        {
            get { return Id; }
            set { Id = value; }
        }

        protected override string ElementName => XmlNodeName;
    }
}
