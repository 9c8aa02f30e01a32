/*
 * Tree node for one sequence condition: it wraps a ConditionModel, exposes its fields to the UI,
 * and moves them to and from a Condition XML element. Each data setter marks its field as present
 * through the model's Has* flag and raises change notices for itself, Description and
 * SequenceDataIsDirtyEvent. ConfigureParameters then resets those flags to suit the chosen object
 * type. LoadFromXml feeds attributes through the same setters and then builds True and False child
 * nodes. DeepCopy clones the node with its own model and a fresh tree of child copies.
 */
using TreeViewItemViewModel = PC_Config_Software.Scripts.ViewModel.TreeViewItemViewModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Linq;
using System.Xml;
using System.Diagnostics;
using PC_Config_Software.Sequence.Model;
using PC_Config_Software.Properties;
using System.Windows.Media;

namespace PC_Config_Software.Sequence.ViewModel
{
    public class ConditionViewModel : TreeViewItemViewModel
    {
        /// <summary>
        /// Element name that SaveToXml writes and that FalseViewModel and LoopViewModel match when
        /// they pick which child node to build.
        /// </summary>
        public const string XmlNodeName = "Condition";

        //Data
        private ConditionModel dataModel;     // Sequence data for this sequence

        /// <summary>
        /// Starts with a new ConditionModel, so every getter and DeepCopy has a model to read
        /// before any load; LazyLoadActive is passed to the base unchanged.
        /// </summary>
        public ConditionViewModel(TreeViewItemViewModel parent)
            : base(parent, LazyLoadActive)
        {
            DataType = TaskItemType.Condition;
            DataModel = new ConditionModel();

        }


        /// <summary>
        /// The setter only swaps the reference and raises no change notices, so bound UI is not
        /// told when a whole model is replaced, as DeepCopy does on its copy.
        /// </summary>
        public ConditionModel DataModel
        {
            get { return dataModel; }
            set
            {
                if (value != this.dataModel)
                {
                    this.dataModel = value;
                }
            }

        }

        #region UI Properies

        /// <summary>
        /// Builds the tree label from the settings whose Has* flag is set, each followed by a
        /// space, so the result ends with a trailing space. Property is left out while NotSet, and
        /// so are test, value and trigger when HasProperty is set. For example, an Input on ID 3 yields the action,
        /// "Input 3 " and, if set, the test, value and trigger.
        /// </summary>
        public string Description
        {
            get
            {
                string description = string.Empty;

                if (DataModel.HasAction == true)
                {
                    description += this.Action.ToString() + " ";
                }
                if (DataModel.HasTargetType == true)
                {
                    description += this.ObjectType.ToString() + " ";
                }
                if (DataModel.HasTargetID == true)
                {
                    description += this.TargetID.ToString() + " ";
                }
                if (DataModel.HasProperty == true && this.Property != SubTaskModel.PropertyType.NotSet)
                {
                    description += Core.EnumUtils.GetDescription(this.Property) + " ";
                }
                if (DataModel.HasTest == true && (DataModel.HasProperty == false || this.Property != SubTaskModel.PropertyType.NotSet))
                {
                    description += Core.EnumUtils.GetDescription(this.Test) + " ";
                }
                if (DataModel.HasValue == true && (DataModel.HasProperty == false || this.Property != SubTaskModel.PropertyType.NotSet))
                {
                    description += this.Value + " ";
                }
                if (DataModel.HasTrigger == true && (DataModel.HasProperty == false || this.Property != SubTaskModel.PropertyType.NotSet))
                {
                    description += "(Trigger: " + Core.EnumUtils.GetDescription(this.Trigger) + ") ";
                }

                return description;
            }
        }

        /// <summary>
        /// Object Type to test
        /// </summary>
        public SubTaskModel.ObjectTypes ObjectType
        {
            get { return DataModel.ObjectType; }
            set
            {
                // The flag is set before the comparison, so assigning the current value still
                // marks the field as present, but then raises no notices. The flag is written to
                // the model directly rather than through HasTargetType, so no HasTargetType notice
                // is raised.
                DataModel.HasTargetType = true;
                if (value != DataModel.ObjectType)
                {
                    DataModel.ObjectType = value;
                    OnPropertyChanged("ObjectType");
                    OnPropertyChanged("Description");
                    OnPropertyChanged(SequenceDataIsDirtyEvent);

                }
            }
        }

        /// <summary>
        /// Numeric ID of the target object; Description shows it after the object type, and it is
        /// saved as the id attribute.
        /// </summary>
        public UInt32 TargetID
        {
            get { return DataModel.TargetID; }
            set
            {
                // Same pattern as ObjectType: HasTargetID is set even when the value is unchanged,
                // and notices go out only on a change.
                DataModel.HasTargetID = true;
                if (value != DataModel.TargetID)
                {
                    DataModel.TargetID = value;
                    OnPropertyChanged("TargetID");
                    OnPropertyChanged("Description");
                    OnPropertyChanged(SequenceDataIsDirtyEvent);

                }
            }
        }

        /// <summary>
        /// Action to execute
        /// </summary>
        public ConditionModel.ActionTypes Action
        {
            get { return DataModel.Action; }
            set
            {
                // HasAction is set directly on the model even when the action is unchanged, so no
                // HasAction notice is raised.
                DataModel.HasAction = true;
                if (value != DataModel.Action)
                {
                    DataModel.Action = value;
                    OnPropertyChanged("Action");
                    OnPropertyChanged("Description");
                    OnPropertyChanged(SequenceDataIsDirtyEvent);
                }
            }
        }

        /// <summary>
        /// Select Condition property to evaluate
        /// </summary>
        public SubTaskModel.PropertyType Property
        {
            get { return DataModel.Property; }
            set
            {
                // Assigning any Property, even NotSet, sets HasProperty. Description then
                // suppresses test, value and trigger until a real property is chosen.
                DataModel.HasProperty = true;
                if (value != DataModel.Property)
                {
                    DataModel.Property = value;
                    OnPropertyChanged("Property");
                    OnPropertyChanged("Description");
                    OnPropertyChanged(SequenceDataIsDirtyEvent);
                }
            }
        }

        /// <summary>
        /// Value to evaluate
        /// </summary>
        public string Value
        {
            get { return DataModel.Value; }
            set
            {
                // Value is kept as raw text. It is compared as a string, so "1" and "01" count as
                // different values and raise notices.
                DataModel.HasValue = true;
                if (value != DataModel.Value)
                {
                    DataModel.Value = value;
                    OnPropertyChanged("Value");
                    OnPropertyChanged("Description");
                    OnPropertyChanged(SequenceDataIsDirtyEvent);
                }
            }
        }

        /// <summary>
        /// Trigger type to evaluate
        /// </summary>
        public ConditionModel.TriggerType Trigger
        {
            get { return DataModel.Trigger; }
            set
            {
                DataModel.HasTrigger = true;
                if (value != DataModel.Trigger)
                {
                    DataModel.Trigger = value;
                    OnPropertyChanged("Trigger");
                    OnPropertyChanged("Description");
                    OnPropertyChanged(SequenceDataIsDirtyEvent);
                }
            }
        }

        /// <summary>
        ///  Test to perform on Condition
        /// </summary>
        public ConditionModel.TestTypes Test
        {
            get { return DataModel.Test; }
            set
            {
                DataModel.HasTest = true;
                if (value != DataModel.Test)
                {
                    DataModel.Test = value;
                    OnPropertyChanged("Test");
                    OnPropertyChanged("Description");
                    OnPropertyChanged(SequenceDataIsDirtyEvent);
                }
            }
        }

        /// <summary>
        /// Reads Value as up to three comma-separated bytes for red, green and blue and returns a
        /// brush; a null Value gives null. Parts beyond the third are ignored, and missing or empty
        /// parts stay 0. For example, "255,0x80," yields 255, 128, 0.
        /// </summary>
        public SolidColorBrush ValueToColor
        {
            get
            {
                byte[] rgb = new byte[3];

                if (Value == null)
                    return null;

                string[] split = Value.Split(new Char[] { ',' });

                for (int i = 0; i < 3; i++)
                {
                    if (i < split.Length)
                    {
                        if(split[i] != string.Empty)
                        {
                            // A part containing 0x is parsed in base 16, where Convert.ToByte
                            // accepts the 0x prefix.
                            if (split[i].Contains("0x"))
                                rgb[i] = Convert.ToByte(split[i], 16);
                            else
                            {
                                try
                                {
                                    // A decimal part that is not a number or is out of byte range,
                                    // such as 300, is caught and becomes 0.
                                    rgb[i] = Convert.ToByte(split[i]);
                                }
                                catch
                                {
                                    rgb[i] = 0;
                                }
                            }
                        }                        
                    }
                }
                return new SolidColorBrush(Color.FromRgb(rgb[0], rgb[1], rgb[2]));
            }
        }

        #endregion

        /// <summary>
        /// MemberwiseClone copies fields shallowly, so the copy would otherwise share the
        /// original's Children collection and model. Both are replaced before any child is added.
        /// </summary>
        public override TreeViewItemViewModel DeepCopy()
        {
            ConditionViewModel copy = (ConditionViewModel) this.MemberwiseClone();

            // Copy Children
            copy.Children = new System.Collections.ObjectModel.ObservableCollection<TreeViewItemViewModel>();
            // Copy data model
            copy.DataModel = (ConditionModel) this.DataModel.DeepCopy();

            foreach (TreeViewItemViewModel child in Children)
            {
                // Each child is copied recursively and reparented to the copy, so the copied
                // subtree hangs under the new node rather than the original.
                TreeViewItemViewModel childCopy = child.DeepCopy();
                childCopy.Parent = copy;
                copy.Children.Add(childCopy);
            }

            return copy;
        }

        /// <summary>
        /// Writes the start element and its attributes. object_type, id, action, value and test are
        /// always written, while property and trigger are left out when NotSet. The element is left
        /// open, so child elements written next nest inside it.
        /// </summary>
        public override void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement(XmlNodeName);

            writer.WriteAttributeString("object_type", this.ObjectType.ToString());
            writer.WriteAttributeString("id", this.TargetID.ToString());
            writer.WriteAttributeString("action", this.Action.ToString());
            // When Property is omitted, a reload does not call the Property setter, so the model
            // keeps its initial Property and HasProperty.
            if (this.Property != SubTaskModel.PropertyType.NotSet)
            {
                writer.WriteAttributeString("property", this.Property.ToString());
            }
            // Value goes through ToString here, so it must be non-null when saving.
            writer.WriteAttributeString("value", this.Value.ToString());
            writer.WriteAttributeString("test", this.Test.ToString());
            if (this.Trigger != ConditionModel.TriggerType.NotSet)
            {
                writer.WriteAttributeString("trigger", this.Trigger.ToString());
            }
        }

        /// <summary>
        /// Every attribute is optional, and an absent one leaves the model's value and Has* flag as
        /// they were. Present ones go through the public setters, so each sets its flag and raises
        /// change and dirty notices. On the first exception the method reports through ErrorHandler
        /// and returns false; fields and children set before the failure stay in place.
        /// </summary>
        public override bool LoadFromXml(XmlNode xmlNode)
        {

            // Tracks the attribute currently being read so the error message can name it. A
            // failure while building children reports the last attribute that was present.
            string attribute = string.Empty;
            try
            {
                if (xmlNode.Attributes["object_type"] != null)
                {
                    attribute = "object_type";
                    // object_type and action are converted with Core.EnumUtils.EnumValueOf, while
                    // property, trigger and test below use Enum.Parse with case ignored.
                    this.ObjectType = (SubTaskModel.ObjectTypes)Core.EnumUtils.EnumValueOf(xmlNode.Attributes["object_type"].Value, typeof(SubTaskModel.ObjectTypes));
                }
                if (xmlNode.Attributes["id"] != null)
                {
                    attribute = "id";
                    // Convert.ToUInt32 throws on text such as -1 or abc, which lands in the catch
                    // and fails the whole load.
                    this.TargetID = Convert.ToUInt32(xmlNode.Attributes["id"].Value);
                }
                if (xmlNode.Attributes["action"] != null)
                {
                    attribute = "action";
                    this.Action = (ConditionModel.ActionTypes)Core.EnumUtils.EnumValueOf(xmlNode.Attributes["action"].Value, typeof(ConditionModel.ActionTypes));
                }
                if (xmlNode.Attributes["property"] != null)
                {
                    attribute = "property";
                    // Enum.Parse with ignoreCase true accepts any casing of a member name and
                    // throws on an unknown name.
                    this.Property = (SubTaskModel.PropertyType)Enum.Parse(typeof(SubTaskModel.PropertyType), xmlNode.Attributes["property"].Value,true);
                }
                if (xmlNode.Attributes["value"] != null)
                {
                    attribute = "value";
                    this.Value = xmlNode.Attributes["value"].Value;
                }
                if (xmlNode.Attributes["trigger"] != null)
                {
                    attribute = "trigger";
                    this.Trigger = (ConditionModel.TriggerType)Enum.Parse(typeof(ConditionModel.TriggerType), xmlNode.Attributes["trigger"].Value,true);
                }
                if (xmlNode.Attributes["test"] != null)
                {
                    attribute = "test";
                    this.Test = (ConditionModel.TestTypes)Enum.Parse(typeof(ConditionModel.TestTypes), xmlNode.Attributes["test"].Value,true);
                }

                // Only True and False elements become children. Any other element, as well as text
                // and comment nodes, is skipped.
                if (xmlNode.HasChildNodes == true)
                {
                    foreach (XmlNode child in xmlNode.ChildNodes)
                    {
                        if (child.Name.Equals(TrueViewModel.XmlNodeName))
                        {
                            TrueViewModel addItem = new TrueViewModel(this);
                            addItem.LoadFromXml(child);
                            this.Children.Add(addItem);
                        }
                        if (child.Name.Equals(FalseViewModel.XmlNodeName))
                        {
                            FalseViewModel addItem = new FalseViewModel(this);
                            addItem.LoadFromXml(child);
                            this.Children.Add(addItem);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Utility.ErrorHandler.ErrorMessage("Error loading a sequence condition from the project file.  The attribute " + attribute + " encountered an unexpected type", Utility.ErrorTypes.FileError, System.Reflection.MethodInfo.GetCurrentMethod().Name, exception, TraceEventType.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets which fields apply to the current ObjectType through the Has* wrappers, so bound
        /// controls and Description update but no dirty notice is raised. Input, Timer and Counter
        /// use every field except Property, Zone and Group use all of them, and NotSet keeps only
        /// Action. Any other object type leaves the flags as they are.
        /// </summary>
        public void ConfigureParameters()
        {
            // Set up parameters for data entered on form
            switch (ObjectType)
            {
                case SubTaskModel.ObjectTypes.Input:
                case SubTaskModel.ObjectTypes.Timer:
                case SubTaskModel.ObjectTypes.Counter:
                    HasAction = true;
                    HasTargetType = true;
                    HasTargetID = true;
                    HasProperty = false;
                    HasTest = true;
                    HasValue = true;
                    HasTrigger = true;
                    break;

                case SubTaskModel.ObjectTypes.Zone:
                case SubTaskModel.ObjectTypes.Group:
                    HasAction = true;
                    HasTargetType = true;
                    HasTargetID = true;
                    HasProperty = true;
                    HasTest = true;
                    HasValue = true;
                    HasTrigger = true;
                    break;

                case SubTaskModel.ObjectTypes.NotSet:
                    HasAction = true;
                    // This clears the HasTargetType flag that the ObjectType setter sets, so while
                    // the type is NotSet, Description shows only the action.
                    HasTargetType = false;
                    HasTargetID = false;
                    HasProperty = false;
                    HasTest = false;
                    HasValue = false;
                    HasTrigger = false;
                    break;

                default:
                    break;
            }
        }

        #region UI Properies
        /// <summary>
        /// Each Has* wrapper writes the model flag and, only on a change, raises notices for itself
        /// and Description. Unlike the data setters, it raises no SequenceDataIsDirtyEvent notice.
        /// </summary>
        public bool HasTargetType
        {
            get { return DataModel.HasTargetType; }
            set
            {
                if (value != DataModel.HasTargetType)
                {
                    DataModel.HasTargetType = value;
                    OnPropertyChanged("HasTargetType");
                    OnPropertyChanged("Description");
                }
            }
        }

        public bool HasValue
        {
            get { return DataModel.HasValue; }
            set
            {
                if (value != DataModel.HasValue)
                {
                    DataModel.HasValue = value;
                    OnPropertyChanged("HasValue");
                    OnPropertyChanged("Description");
                }
            }
        }

        public bool HasAction
        {
            get { return DataModel.HasAction; }
            set
            {
                if (value != DataModel.HasAction)
                {
                    DataModel.HasAction = value;
                    OnPropertyChanged("HasAction");
                    OnPropertyChanged("Description");
                }
            }
        }

        public bool HasTest
        {
            get { return DataModel.HasTest; }
            set
            {
                if (value != DataModel.HasTest)
                {
                    DataModel.HasTest = value;
                    OnPropertyChanged("HasTest");
                    OnPropertyChanged("Description");
                }
            }
        }

        public bool HasProperty
        {
            get { return DataModel.HasProperty; }
            set
            {
                if (value != DataModel.HasProperty)
                {
                    DataModel.HasProperty = value;
                    OnPropertyChanged("HasProperty");
                    OnPropertyChanged("Description");
                }
            }
        }

        public bool HasTrigger
        {
            get { return DataModel.HasTrigger; }
            set
            {
                if (value != DataModel.HasTrigger)
                {
                    DataModel.HasTrigger = value;
                    OnPropertyChanged("HasTrigger");
                    OnPropertyChanged("Description");
                }
            }
        }

        public bool HasTargetID
        {
            get { return DataModel.HasTargetID; }
            set
            {
                if (value != DataModel.HasTargetID)
                {
                    DataModel.HasTargetID = value;
                    OnPropertyChanged("HasTargetID");
                    OnPropertyChanged("Description");
                }
            }
        }
        #endregion

    }

}
