using System;
using System.Collections.ObjectModel;
using System.Xml;
using PC_Config_Software.Scripts.Model;
using PC_Config_Software.Utility;

namespace PC_Config_Software.Scripts.ViewModel
{
    /// <summary>
    /// Base of the Condition, Set and Get steps: one property of one object (zone, group, input,
    /// variable...), named by its id as text, and a value.
    /// </summary>
    public abstract class ObjectPropertyViewModel : TreeViewItemViewModel
    {
        protected ObjectPropertyViewModel(TreeViewItemViewModel parent, TaskItemType dataType)
            : base(parent, LazyLoadActive)
        {
            DataType = dataType;
        }

        public ObjectPropertyModel DataModel { get; private set; } = new ObjectPropertyModel();

        /// <summary>The element name the step is saved under.</summary>
        protected abstract string ElementName { get; }

        public SubTaskModel.ObjectTypes ObjectType
        {
            get { return DataModel.ObjectType; }
            set { if (DataModel.ObjectType != value) { DataModel.ObjectType = value; Changed(nameof(ObjectType)); } }
        }

        /// <summary>The object's id as text: a zone or group number, a hotel number, a variable's name...</summary>
        protected string Id
        {
            get { return DataModel.Id; }
            set { if (DataModel.Id != value) { DataModel.Id = value ?? string.Empty; Changed(nameof(Id)); } }
        }

        public SubTaskModel.PropertyTypes PropertyType
        {
            get { return DataModel.PropertyType; }
            set { if (DataModel.PropertyType != value) { DataModel.PropertyType = value; Changed(nameof(PropertyType)); } }
        }

        public string Value
        {
            get { return DataModel.Value; }
            set { if (DataModel.Value != value) { DataModel.Value = value ?? string.Empty; Changed(nameof(Value)); } }
        }

        public bool ValueIsVariable
        {
            get { return DataModel.ValueIsVariable; }
            set { if (DataModel.ValueIsVariable != value) { DataModel.ValueIsVariable = value; Changed(nameof(ValueIsVariable)); } }
        }

        protected void Changed(string propertyName)
        {
            OnPropertyChanged(propertyName);
            OnPropertyChanged(ScriptDataIsDirtyEvent);
        }

        /// <summary>A step needs an object to act on.</summary>
        public override bool IsValid() => ObjectType != SubTaskModel.ObjectTypes.NotSet && !string.IsNullOrEmpty(Id);

        public override TreeViewItemViewModel DeepCopy()
        {
            var copy = (ObjectPropertyViewModel)MemberwiseClone();
            copy.DataModel = (ObjectPropertyModel)DataModel.DeepCopy();
            copy.Children = new ObservableCollection<TreeViewItemViewModel>();
            foreach (var child in Children)
            {
                var childCopy = child.DeepCopy();
                childCopy.Parent = copy;
                copy.Children.Add(childCopy);
            }
            return copy;
        }

        public override bool LoadFromXml(XmlNode xmlNode)
        {
            var attribute = string.Empty;
            try
            {
                foreach (XmlAttribute a in xmlNode.Attributes)
                {
                    attribute = a.Name;
                    switch (a.Name)
                    {
                        case "object": ObjectType = (SubTaskModel.ObjectTypes)Enum.Parse(typeof(SubTaskModel.ObjectTypes), a.Value, true); break;
                        case "id": Id = a.Value; break;
                        case "property": PropertyType = (SubTaskModel.PropertyTypes)Enum.Parse(typeof(SubTaskModel.PropertyTypes), a.Value, true); break;
                        case "value": Value = a.Value; break;
                        case "variable": ValueIsVariable = Convert.ToBoolean(a.Value); break;
                    }
                }

                foreach (XmlNode childNode in xmlNode.ChildNodes)
                {
                    LoadChildNode(childNode);
                }
            }
            catch (Exception ex) when (ex is ArgumentException || ex is FormatException)
            {
                ErrorHandler.ErrorMessage("Error loading a script " + ElementName + " step from the project file.  The value of " + attribute + " is invalid.",
                    ErrorTypes.FileError, nameof(LoadFromXml), ex, System.Diagnostics.TraceEventType.Error);
                return false;
            }
            return true;
        }

        /// <summary>The element is left open for the children and the end tag, as with the other steps.</summary>
        public override void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement(ElementName);
            writer.WriteAttributeString("object", ObjectType.ToString());
            writer.WriteAttributeString("id", Id);
            writer.WriteAttributeString("property", PropertyType.ToString());
            writer.WriteAttributeString("value", Value);
            if (ValueIsVariable) writer.WriteAttributeString("variable", "true");
            writer.WriteComment("!@#$%&*()_DO NOT DELETE");
        }
    }
}
