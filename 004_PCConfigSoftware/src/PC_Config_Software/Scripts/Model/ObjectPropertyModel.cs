namespace PC_Config_Software.Scripts.Model
{
    /// <summary>
    /// The settings of a step about one property of one object: a condition testing it, a set
    /// writing it or a get reading it. Value is a number or text, or a variable's number when
    /// ValueIsVariable.
    /// </summary>
    public class ObjectPropertyModel : SubTaskModel
    {
        public ObjectTypes ObjectType { get; set; }
        public string Id { get; set; } = string.Empty;
        public PropertyTypes PropertyType { get; set; } = PropertyTypes.status;
        public string Value { get; set; } = string.Empty;
        public bool ValueIsVariable { get; set; }

        public override SubTaskModel DeepCopy()
        {
            // Every field is a value type or an immutable string, so a shallow clone is a full copy.
            return (ObjectPropertyModel)this.MemberwiseClone();
        }
    }
}
