/*
 * Holds the object, id, property and value that a Condition, Set or Get step works on, all in one
 * ObjectPropertyModel that the properties read and write through. Each setter changes the model
 * only when the value differs, then calls Changed, which also refreshes the tree line and the
 * property list and raises the dirty event that ScriptsViewModel forwards. LoadFromXml fills the
 * model from an element's attributes and then loads the children. SaveToXml writes the same
 * attributes back and leaves the element open. DeepCopy gives the copy its own model and child
 * list, so edits to one do not reach the other.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;
using PC_Config_Software.Scripts.Model;
using PC_Config_Software.Utility;
using Core;
using static PC_Config_Software.Scripts.Model.SubTaskModel;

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
            // The step's kind is what ScriptControllerViewModel's HoldsSteps and IsMovable read to
            // decide where the step may be moved or pasted.
            DataType = dataType;
        }

        /// <summary>
        /// The properties each kind of object offers, as the property list groups them: a
        /// controller's screen timeouts, date and time, a schedule's photocell, suspend and warn,
        /// an output's present value, a variable's adjust, a timer's start, stop and reset.
        /// </summary>
        private static readonly Dictionary<ObjectTypes, PropertyTypes[]> PropertiesOfObject = new Dictionary<ObjectTypes, PropertyTypes[]>
        {
            [ObjectTypes.Controller] = new[] { PropertyTypes.screen_idle_timeout, PropertyTypes.screen_dim_timeout, PropertyTypes.screen_off_timeout,
                PropertyTypes.month, PropertyTypes.day, PropertyTypes.year, PropertyTypes.weekday,
                PropertyTypes.hour, PropertyTypes.minute, PropertyTypes.time, PropertyTypes.sunrise, PropertyTypes.sunset, PropertyTypes.midday },
            [ObjectTypes.Schedule] = new[] { PropertyTypes.status, PropertyTypes.Follow_Photocell, PropertyTypes.schedule_suspend, PropertyTypes.in_warn },
            [ObjectTypes.Zone] = new[] { PropertyTypes.attribute_value, PropertyTypes.status },
            [ObjectTypes.Group] = new[] { PropertyTypes.attribute_value, PropertyTypes.status },
            [ObjectTypes.Link] = new[] { PropertyTypes.status },
            [ObjectTypes.Scene] = new[] { PropertyTypes.status },
            [ObjectTypes.Channel] = new[] { PropertyTypes.attribute_value, PropertyTypes.status },
            [ObjectTypes.Input] = new[] { PropertyTypes.status, PropertyTypes.mask, PropertyTypes.unmask, PropertyTypes.timeout, PropertyTypes.occ_mode },
            [ObjectTypes.Output] = new[] { PropertyTypes.status, PropertyTypes.present_value },
            [ObjectTypes.DMXOutput] = new[] { PropertyTypes.present_value },
            [ObjectTypes.Variable] = new[] { PropertyTypes.attribute_value, PropertyTypes.adjust },
            [ObjectTypes.Timer] = new[] { PropertyTypes.status, PropertyTypes.start, PropertyTypes.stop, PropertyTypes.reset },
            [ObjectTypes.Script] = new[] { PropertyTypes.status },
        };

        /// <summary>The properties the object type offers; none until the type is chosen.</summary>
        public IEnumerable<PropertyTypes> PropertyTypesOfObject =>
            PropertiesOfObject.TryGetValue(ObjectType, out var properties) ? properties : new PropertyTypes[0];

        /// <summary>
        /// The only storage of the step's data; the setter is private so that only DeepCopy can
        /// swap it for the copy's own model.
        /// </summary>
        public ObjectPropertyModel DataModel { get; private set; } = new ObjectPropertyModel();

        /// <summary>The element name the step is saved under.</summary>
        protected abstract string ElementName { get; }

        public SubTaskModel.ObjectTypes ObjectType
        {
            get { return DataModel.ObjectType; }
            // Changing the type leaves PropertyType as it was; ConditionViewModel's
            // ConfigureParameters or ConfigureObjectTypeDefaultValues then picks a property the
            // new type offers.
            set { if (DataModel.ObjectType != value) { DataModel.ObjectType = value; Changed(nameof(ObjectType)); } }
        }

        /// <summary>The object's id as text: a zone or group number, a hotel number, a variable's name...</summary>
        protected string Id
        {
            get { return DataModel.Id; }
            // A null id is stored as an empty string, so the getter never returns null and IsValid
            // sees no object chosen.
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
            // Null is stored as empty, so ConditionViewModel.VerifyValueSetting finds it empty and
            // restores the property's default.
            set { if (DataModel.Value != value) { DataModel.Value = value ?? string.Empty; Changed(nameof(Value)); } }
        }

        public bool ValueIsVariable
        {
            get { return DataModel.ValueIsVariable; }
            set { if (DataModel.ValueIsVariable != value) { DataModel.ValueIsVariable = value; Changed(nameof(ValueIsVariable)); } }
        }

        /// <summary>The tree's line: the kind of step, the object and its property, the value.</summary>
        public string Description => $"{ElementName} {ObjectType.GetDescription()} {Id} {PropertyType.GetDescription()} {(ValueIsVariable ? "variable " : string.Empty)}{Value}";

        protected void Changed(string propertyName)
        {
            // Description and PropertyTypesOfObject are raised as well because both are computed
            // from the model, so a bound view would otherwise keep the old tree line. The dirty
            // event reaches ScriptsViewModel when it watches this step or its controller.
            OnPropertyChanged(propertyName);
            OnPropertyChanged(nameof(Description));
            OnPropertyChanged(nameof(PropertyTypesOfObject));
            OnPropertyChanged(ScriptDataIsDirtyEvent);
        }

        /// <summary>A step needs an object to act on.</summary>
        public override bool IsValid() => ObjectType != SubTaskModel.ObjectTypes.NotSet && !string.IsNullOrEmpty(Id);

        public override TreeViewItemViewModel DeepCopy()
        {
            // MemberwiseClone copies field by field, so the copy would share the model and the
            // child list. Both are replaced here, and each child is copied and re-parented so it
            // points at the copy, not the original.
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
            // Holds the name of the attribute being read, so the error message can name the one
            // that failed.
            var attribute = string.Empty;
            try
            {
                foreach (XmlAttribute a in xmlNode.Attributes)
                {
                    attribute = a.Name;
                    switch (a.Name)
                    {
                        // Enum.Parse ignores case here, so "zone" and "Zone" load alike. An
                        // unknown name throws ArgumentException, which the catch turns into a
                        // false result.
                        case "object": ObjectType = (SubTaskModel.ObjectTypes)Enum.Parse(typeof(SubTaskModel.ObjectTypes), a.Value, true); break;
                        case "id": Id = a.Value; break;
                        case "property": PropertyType = (SubTaskModel.PropertyTypes)Enum.Parse(typeof(SubTaskModel.PropertyTypes), a.Value, true); break;
                        case "value": Value = a.Value; break;
                        // Convert.ToBoolean accepts "true" or "false" in any case and throws
                        // FormatException on other text. An absent attribute leaves
                        // ValueIsVariable as the model had it, which matches SaveToXml writing the
                        // attribute only when it is true.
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
                // Only argument and format errors are caught. The step keeps whatever the
                // attributes read so far set, and false tells the caller the load failed.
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
            // All attributes must be written before the comment, because once the start tag has
            // content XmlWriter throws InvalidOperationException on a further
            // WriteAttributeString.
            writer.WriteAttributeString("object", ObjectType.ToString());
            writer.WriteAttributeString("id", Id);
            writer.WriteAttributeString("property", PropertyType.ToString());
            writer.WriteAttributeString("value", Value);
            if (ValueIsVariable) writer.WriteAttributeString("variable", "true");
            // Writing content closes the start tag, so children written after this go inside the
            // element and its later end is a full end tag rather than a self-closed one.
            writer.WriteComment("!@#$%&*()_DO NOT DELETE");
        }
    }
}
