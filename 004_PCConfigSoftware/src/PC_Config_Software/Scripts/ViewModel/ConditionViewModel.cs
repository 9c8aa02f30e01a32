using System.Linq;
using PC_Config_Software.Scripts.Model;
using static PC_Config_Software.Scripts.Model.SubTaskModel;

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

        /// <summary>The lowest value of the property: a month or day counts from 1, the rest from 0.</summary>
        public int ValueLowRange => PropertyType == PropertyTypes.month || PropertyType == PropertyTypes.day ? 1 : 0;

        /// <summary>After a change of object or property: the property is one the object offers.</summary>
        public void ConfigureParameters()
        {
            if (!PropertyTypesOfObject.Contains(PropertyType) && PropertyTypesOfObject.Any()) PropertyType = PropertyTypesOfObject.First();
            OnPropertyChanged(nameof(PropertyTypesOfObject));
            OnPropertyChanged(nameof(ValueLowRange));
        }

        /// <summary>The user chose another object type: its id is cleared and its first property taken.</summary>
        public void ConfigureObjectTypeDefaultValues()
        {
            ObjectID = string.Empty;
            PropertyType = PropertyTypesOfObject.DefaultIfEmpty(PropertyTypes.status).First();
            ConfigurePropertyTypeDefaultValue();
        }

        /// <summary>The user chose another property: the value starts again from a constant at the low end of its range.</summary>
        public void ConfigurePropertyTypeDefaultValue()
        {
            ValueIsVariable = false;
            Value = PropertyType == PropertyTypes.status || PropertyType == PropertyTypes.in_warn ? "True" : ValueLowRange.ToString();
        }

        /// <summary>The user chose another controller of a script condition: the value is that controller's first script.</summary>
        public void SetDefaultScript()
        {
            var controller = Controller?.Owner.GetScriptController(ObjectID) ?? Controller;
            Value = controller?.Children.OfType<ScriptViewModel>().FirstOrDefault()?.ID.ToString() ?? string.Empty;
        }

        /// <summary>After the object changes: a value left empty takes the property's default.</summary>
        public void VerifyValueSetting()
        {
            if (string.IsNullOrEmpty(Value)) ConfigurePropertyTypeDefaultValue();
        }
    }
}
