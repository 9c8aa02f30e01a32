/*
 * Wraps one sequence step's StepModel for a WPF tree view. Each model field is exposed through a
 * property whose setter also turns on the matching Has flag and raises change notifications for
 * the field, for the description strings built from it and for the sequence dirty event. The Has
 * flags decide which fields the description texts mention, and ConfigureParameters resets them to
 * suit the chosen Action. Value doubles as a comma-separated RGB triple, from which a background
 * brush and a contrasting black or white foreground brush are derived. LoadFromXml reads
 * attributes through the same setters. SaveToXml writes one of three attribute layouts chosen by
 * Action, and LoadFromXml reads each layout back.
 */
using TreeViewItemViewModel = PC_Config_Software.Scripts.ViewModel.TreeViewItemViewModel;
using System;
using System.Linq;
using System.Xml;
using System.Windows.Media;

using PC_Config_Software.Sequence.Model;
using PC_Config_Software.Utility;

using System.Collections.ObjectModel;
using System.Reflection;

namespace PC_Config_Software.Sequence.ViewModel
{
    public class StepViewModel: TreeViewItemViewModel 
    {
        /// <summary>
        /// Element name used when writing a step and matched by TaskViewModel and TrueViewModel
        /// when they pick out step elements during loading.
        /// </summary>
        public const string XmlNodeName = "Step";

        #region Data
        /// <summary>
        /// Backing store for DataModel; every field property below reads and writes through it
        /// rather than keeping its own copy.
        /// </summary>
        StepModel dataModel;
        #endregion //Data

        #region CreationMethods
        public StepViewModel(TreeViewItemViewModel parent)
            : base(parent, LazyLoadActive)
        {
            DataType = TaskItemType.Step;
            // Starts with a fresh model, so every getter has something to read before any XML is
            // loaded.
            DataModel = new StepModel();
        }
        #endregion //CreationMethods

        #region Properties
        public StepModel DataModel
        {
            get { return dataModel; }
            // Swapping the model raises no notifications, so bound views keep showing the old
            // values until some other change notification fires.
            set
            {
                if (value != dataModel)
                    dataModel = value;
            }
        }
        #endregion //Created Properties

        #region DataModelProperties
        public string Description
        {
            // Joins only the parts whose Has flag is set, each followed by a space. Example:
            // Action Set, ObjectType Zone, TargetID 3, a Property, Value "50", Wait 2 and Fade 0
            // give "Set Zone 3 <property description> to 50 Wait: 2 Seconds ".
            get
            {
                // Build description text
                // listing only the properties actually there
                string desc = string.Empty;
                if (DataModel.HasAction)
                    desc += Action.ToString() + " ";

                if (DataModel.HasObjectType)
                    desc += ObjectType.ToString() + " ";

                if (DataModel.HasObjectID)
                    desc += TargetID.ToString() + " ";

                // A property other than Unused is followed by " to " before the value. When there
                // is no such property, an Increment step gets " by " instead, so Increment Counter
                // 1 with Value 5 reads "Increment Counter 1  by 5 ".
                if ((DataModel.HasProperty) && (Property != SubTaskModel.PropertyType.Unused))
                    desc += Core.EnumUtils.GetDescription(Property) + " to ";
                else if (Action == StepModel.ActionTypes.Increment)
                    desc += " by ";

                if (DataModel.HasValue)
                    desc += Value + " ";

                // A zero wait or fade is left out even when its flag is set. The "Wait:" label is
                // dropped when there is no object type, as on steps that ConfigureParameters set
                // up as Wait, so those read like "5 Seconds ".
                if (HasWait && (Wait != 0))
                    if (DataModel.HasObjectType)
                        desc += "Wait: " + Wait + " Seconds ";
                    else
                        desc += Wait + " Seconds ";

                if (HasFade && (Fade != 0))
                    desc += " Fade: " + Fade + " Seconds ";

                return desc;
            }
            // No set, Read-only property
        }
        public string DescriptionWithColor1
        {
            // Produces the same leading parts as Description (action, object type, id, and
            // property with " to ") but stops before the value, the Increment " by " and the
            // timing text. DescriptionWithColor2 holds the wait and fade tail, and the value text
            // falls between the two in Description.
            get
            {
                // Build description text
                // listing only the properties actually there
                string desc = string.Empty;
                if (DataModel.HasAction)
                    desc += Action.ToString() + " ";

                if (DataModel.HasObjectType)
                    desc += ObjectType.ToString() + " ";

                if (DataModel.HasObjectID)
                    desc += TargetID.ToString() + " ";


                if ((DataModel.HasProperty) && (Property != SubTaskModel.PropertyType.Unused))
                    desc += Core.EnumUtils.GetDescription(Property) + " to ";

          

                return desc;
            }
            // Read-only property
        }
        public string DescriptionWithColor2
        {
            // Produces the wait and fade tail of Description under the same zero and object-type
            // rules, except that its "Wait:" label starts with a space.
            get
            {
                // Build description text
                // listing only the properties actually there
                string desc = string.Empty;


                if (HasWait && (Wait != 0))
                    if (DataModel.HasObjectType)
                        desc += " Wait: " + Wait + " Seconds ";
                    else
                        desc += Wait + " Seconds ";

                if (HasFade && (Fade != 0))
                    desc += " Fade: " + Fade + " Seconds ";

                return desc;
            }
            // Read-only property
        }
        public uint TargetID
        {
            get { return DataModel.TargetID; }
            set
            {
                // An equal value changes and raises nothing. A new id also marks the field
                // present, so it starts appearing in Description.
                if (value != DataModel.TargetID)
                {
                    DataModel.TargetID = value;
                    DataModel.HasObjectID = true;
                    OnPropertyChanged("TargetID");
                    OnPropertyChanged("Description");
                    OnPropertyChanged("DescriptionWithColor1");
                    // The dirty event goes out through the same change-notification call that is
                    // used for property names.
                    OnPropertyChanged(SequenceDataIsDirtyEvent);
                }
            }
        }
        public StepModel.ActionTypes Action
        {
            get { return DataModel.Action; }
            set
            {
                if (value != DataModel.Action)
                {
                    DataModel.Action = value;
                    // Assigning any action marks it present, even when ConfigureParameters has not
                    // yet been run for it.
                    DataModel.HasAction = true;
                    OnPropertyChanged("Action");
                    OnPropertyChanged("Description");
                    OnPropertyChanged("DescriptionWithColor1");
                    OnPropertyChanged(SequenceDataIsDirtyEvent);
                }
            }
        }
        public SubTaskModel.ObjectTypes ObjectType
        {
            get { return DataModel.ObjectType; }
            set
            {
                if (value != DataModel.ObjectType)
                {
                    DataModel.ObjectType = value;
                    DataModel.HasObjectType = true;
                    OnPropertyChanged("ObjectType");
                    // CreateableObjectType is re-announced only for Counter and Timer, the two
                    // types it can represent.
                    if (IsCreateableObject(value))
                        OnPropertyChanged("CreateableObjectType");
                    OnPropertyChanged("Description");
                    OnPropertyChanged("DescriptionWithColor1");
                    OnPropertyChanged(SequenceDataIsDirtyEvent);
                }
            }
        }
        public SubTaskModel.CreatableObjectTypes CreateableObjectType
        {
            get
            {
                // Any object type other than Counter reads as Timer here, so a Zone step shows
                // Timer in this view.
                switch (DataModel.ObjectType)
                {
                    case SubTaskModel.ObjectTypes.Counter:
                        return SubTaskModel.CreatableObjectTypes.Counter;

                    case SubTaskModel.ObjectTypes.Timer:
                    default:
                        return SubTaskModel.CreatableObjectTypes.Timer;
                }
            }
            set
            {
                SubTaskModel.ObjectTypes type;
                switch (value)
                {
                    case SubTaskModel.CreatableObjectTypes.Counter:
						type = SubTaskModel.ObjectTypes.Counter;
                        break;
                    case SubTaskModel.CreatableObjectTypes.Timer:
                    default:
						type = SubTaskModel.ObjectTypes.Timer;
                        break;
                }
                // Assigning through ObjectType instead of the model also sets HasObjectType and
                // raises ObjectType's own notifications; the raises below then repeat some of
                // them.
                if (type != ObjectType)
                {
                    ObjectType = type;
                    OnPropertyChanged("CreateableObjectType");
                    OnPropertyChanged("Description");
                    OnPropertyChanged("DescriptionWithColor1");
                    OnPropertyChanged(SequenceDataIsDirtyEvent);
                }
            }
        }
        public SubTaskModel.PropertyType Property
        {
            get { return DataModel.Property;  }
            set
            {
                if (value != DataModel.Property)
                {
                    DataModel.Property = value;
                    // Marks the property present, although Description still skips it while the
                    // value is Unused.
                    DataModel.HasProperty = true;
                    OnPropertyChanged("Property");
                    OnPropertyChanged("Description");
                    OnPropertyChanged("DescriptionWithColor1");
                    OnPropertyChanged(SequenceDataIsDirtyEvent);
                }
            }
        }
        public string Value
        {
            get { return DataModel.Value; }
            set
            {
                if (value != DataModel.Value)
                {
                    DataModel.Value = value;
                    DataModel.HasValue = true;
                    OnPropertyChanged("Value");
                    OnPropertyChanged("Description");
                    OnPropertyChanged("DescriptionWithColor1");
                    // Both brushes are derived from Value, so they are re-announced along with the
                    // text.
                    OnPropertyChanged("ValueToColor");
                    OnPropertyChanged("ForegroundForColorValue");
                    OnPropertyChanged(SequenceDataIsDirtyEvent);
                }
            }
        }

        public SolidColorBrush ValueToColor
        {
            // Reads Value as up to three comma-separated red, green and blue parts. Missing or
            // empty parts stay 0, and parts after the third are ignored. Example: "255,128" gives
            // (255,128,0), and "0x1F,10,abc" gives (31,10,0), because a part containing "0x" is
            // parsed as hexadecimal and a decimal part that fails to parse falls back to 0.
            get
            {
                byte[] bytes = new byte[] { 0, 0, 0 };


                
                // A null Value yields no brush at all rather than a black one.
                if (Value == null)
                {
                    return null;
                }
                    string[] result = Value.Split(new char[] { ',' });

                for (int x = 0; x < 3 && x < result.Length; x++)
                {
                    if (result[x] != string.Empty)
                        if (result[x].Contains("0x"))
                            bytes[x] = Convert.ToByte(result[x], 16);
                        else
                            try
                            {
                                bytes[x] = Convert.ToByte(result[x]);
                            }
                            catch
                            {
                                bytes[x] = 0;
                            }
                }

                return new SolidColorBrush(Color.FromRgb(bytes[0], bytes[1], bytes[2]));
                
            }
        }

        public SolidColorBrush ForegroundForColorValue
        {
            // Parses Value exactly as ValueToColor does, then picks black or white text so it
            // stays readable over that color.
            get
            {
                byte[] bytes = new byte[] { 0, 0, 0 };
                if (Value == null)
                {
                    return null;
                }
                string[] result = Value.Split(new char[] { ',' });

                for (int x = 0; x < 3 && x < result.Length; x++)
                {
                    if (result[x] != string.Empty)
                        if (result[x].Contains("0x"))
                            bytes[x] = Convert.ToByte(result[x], 16);
                        else
                            try
                            {
                                bytes[x] = Convert.ToByte(result[x]);
                            }
                            catch
                            {
                                bytes[x] = 0;
                            }
                }


                Color color = Color.FromRgb(bytes[0], bytes[1], bytes[2]);

                // Computes relative luminance from the linear scRGB channels using the weights
                // 0.2126, 0.7152 and 0.0722. Example: "255,255,0" gives 0.2126 + 0.7152 = 0.9278,
                // so black, while "0,0,255" gives 0.0722, so white.
                double lumin = (0.2126 * color.ScR) + (0.7152 * color.ScG) + (0.0722 * color.ScB);
                if (lumin >= 0.5)
                    return Brushes.Black;
                else
                    return Brushes.White;



            }
        }
        public uint Fade
        {
            get { return DataModel.Fade; }
            set
            {
                if (value != DataModel.Fade)
                {
                    DataModel.Fade = value;
                    // Sets the flag through HasFade rather than the model, so HasFade's own
                    // notifications fire when the flag first turns on.
                    HasFade = true;
                    OnPropertyChanged("Fade");
                    OnPropertyChanged("Description");
                    OnPropertyChanged("DescriptionWithColor2");
                    OnPropertyChanged(SequenceDataIsDirtyEvent);
                }
            }
        }
        public uint Wait
        {
            get { return DataModel.Wait; }
            set
            {
                if (value != DataModel.Wait)
                {
                    DataModel.Wait = value;
                    // Goes through the HasWait property for the same reason as in Fade, so the
                    // flag's own notifications fire.
                    HasWait = true;
                    OnPropertyChanged("Wait");
                    OnPropertyChanged("Description");
                    OnPropertyChanged("DescriptionWithColor2");
                    OnPropertyChanged(SequenceDataIsDirtyEvent);
                }
            }
        }

        public bool HasFade
        {
            // Like the other Has setters below, this one only changes what the descriptions show;
            // it raises the description names but not the dirty event.
            get { return DataModel.HasFade; }
            set
            {
                if (value != DataModel.HasFade)
                {
                    DataModel.HasFade = value; 
                    OnPropertyChanged("HasFade");
                    OnPropertyChanged("Description");
                    OnPropertyChanged("DescriptionWithColor2");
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
                    OnPropertyChanged("DescriptionWithColor1");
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
                    OnPropertyChanged("DescriptionWithColor1");
                }

            }
        }
        public bool HasWait
        {
            get { return DataModel.HasWait; }
            set
            {
                if (value != DataModel.HasWait)
                {
                    DataModel.HasWait = value;
                    OnPropertyChanged("HasWait");
                    OnPropertyChanged("Description");
                    OnPropertyChanged("DescriptionWithColor2");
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
                    OnPropertyChanged("DescriptionWithColor1");
                }
            }
        }
        public bool HasObjectType
        {
            get { return DataModel.HasObjectType; }
            set
            {
                if (value != DataModel.HasObjectType)
                {
                    DataModel.HasObjectType = value;
                    OnPropertyChanged("HasObjectType");
                    OnPropertyChanged("Description");
                    OnPropertyChanged("DescriptionWithColor1");
                }
            }
        }
        public bool HasObjectID
        {
            get { return DataModel.HasObjectID; }
            set
            {
                if (value != DataModel.HasObjectID)
                {
                    DataModel.HasObjectID = value;
                    OnPropertyChanged("HasObjectID");
                    OnPropertyChanged("Description");
                    OnPropertyChanged("DescriptionWithColor1");
                }
            }
        }
        /// <summary>
        /// Counter and Timer are the object types that Create and Increment fall back to, and the
        /// only ones CreateableObjectType can express.
        /// </summary>
        public static bool IsCreateableObject(SubTaskModel.ObjectTypes value)
        {
            switch (value)
            {
                case SubTaskModel.ObjectTypes.Counter:
                case SubTaskModel.ObjectTypes.Timer:
                    return true;

                default:
                    return false;
            }
        }
        #endregion //DataModelProperties

        #region Public Methods
        /// <summary>
        /// Resets the Has flags to the fields that apply to the current Action. For Create and
        /// Increment it also replaces an object type that is not Counter or Timer. Any action not
        /// listed leaves everything unchanged. All changes go through the properties, so only real
        /// changes raise notifications.
        /// </summary>
        public void ConfigureParameters()
        {
            switch (Action)
            {
                case StepModel.ActionTypes.Create:
                    // An unsuitable type becomes Timer with Value "1". Assigning Value turns
                    // HasValue on, and the HasValue = false below turns it off again, so the order
                    // of these lines decides the final flag.
                    if (!IsCreateableObject(ObjectType))
                    {
                        CreateableObjectType = SubTaskModel.CreatableObjectTypes.Timer;
                        Value = "1";
                    }
                    HasWait = false;
                    HasFade = false;
                    HasProperty = false;
                    HasValue = false;
                    HasObjectType = true;
                    HasObjectID = true;
                    break;

                case StepModel.ActionTypes.Increment:
                    HasObjectType = true;
                    HasObjectID = true;
                    HasValue = true;
                    // HasValue was already set above, so the "1" default stays visible here; an
                    // unsuitable type becomes Counter.
                    if (!IsCreateableObject(ObjectType))
                    {
                        CreateableObjectType = SubTaskModel.CreatableObjectTypes.Counter;
                        Value = "1";
                    }
                    break;

                case StepModel.ActionTypes.Set:
                    HasObjectType = true;
                    // For Set, the object type picks the fields. Zone, Group and Input take every
                    // field. NotSet takes none beyond the object type. Counter, Timer and any
                    // other type take only the id and the value.
                    switch (ObjectType)
                    {
                        case SubTaskModel.ObjectTypes.Zone:
                        case SubTaskModel.ObjectTypes.Group:
                        case SubTaskModel.ObjectTypes.Input:
                            HasWait = true;
                            HasFade = true;
                            HasProperty = true;
                            HasValue = true;
                            HasObjectID = true;
                            break;

                        case SubTaskModel.ObjectTypes.NotSet:
                  
                            HasWait = false;
                            HasFade = false;
                            HasValue = false;
                            HasProperty = false;
                            HasObjectID = false;
                            break;

                        case SubTaskModel.ObjectTypes.Counter:
                        case SubTaskModel.ObjectTypes.Timer:
                        default:
                   
                            HasWait = false;
                            HasFade = false;
                            HasProperty = false;
                            HasProperty = false;
                            HasObjectID = true;
                            HasValue = true;
                            break;
                    }

                    break;

                case StepModel.ActionTypes.Wait:
                    // A wait step targets no object, so its type is cleared to NotSet (raising the
                    // usual notifications) before every flag except HasWait is turned off.
                    ObjectType = SubTaskModel.ObjectTypes.NotSet;
                    HasWait = true;
                    HasObjectType = false;
                    HasObjectID = false;
                    HasFade = false;
                    HasValue = false;
                    HasProperty = false;
                    break;
            }
        }

        public override TreeViewItemViewModel DeepCopy()
        {
            // MemberwiseClone leaves the clone sharing the Children collection and the model with
            // the original, so both are replaced. The model gets its own deep copy, and each child
            // is copied recursively and reparented to the clone. The clone's Parent still points
            // to the original's parent.
            StepViewModel returnCopy = (StepViewModel)this.MemberwiseClone();

            returnCopy.Children = new ObservableCollection<TreeViewItemViewModel>();
            returnCopy.DataModel = (StepModel)this.DataModel.DeepCopy();
            foreach (TreeViewItemViewModel child in Children)
            {
                TreeViewItemViewModel childCopy = child.DeepCopy();
                childCopy.Parent = returnCopy;
                returnCopy.Children.Add(childCopy);
            }

            return returnCopy;
        }

        /// <summary>
        /// Reads each attribute that is present through the property setters, so loaded fields get
        /// their Has flags and notifications; absent attributes leave the current values untouched.
        /// Enum names are matched case-insensitively. On the first failure the error message names
        /// the attribute recorded below and the method returns false, while fields read before that
        /// attribute keep their new values.
        /// </summary>
        public override bool LoadFromXml(XmlNode xmlNode)
        {
            // used for error reporting
            string attribute = string.Empty;

            try
            {

                if (xmlNode.Attributes["object_type"] != null)
                {
                    attribute = "object_type";
                    ObjectType = (SubTaskModel.ObjectTypes)Enum.Parse(typeof(SubTaskModel.ObjectTypes),
                                                                       xmlNode.Attributes["object_type"].Value, true);
                }

                if (xmlNode.Attributes["id"] != null)
                {
                    attribute = "id";
                    TargetID = Convert.ToUInt32(xmlNode.Attributes["id"].Value);
                }

                if (xmlNode.Attributes["action"] != null)
                {
                    attribute = "action";
                    Action = (StepModel.ActionTypes)Enum.Parse(typeof(StepModel.ActionTypes),
                                                               xmlNode.Attributes["action"].Value, true);
                }

                if (xmlNode.Attributes["property"] != null)
                {
                    attribute = "property";
                    Property = (SubTaskModel.PropertyType)Enum.Parse(typeof(SubTaskModel.PropertyType),
                                                                     xmlNode.Attributes["property"].Value, true);
                }

                if (xmlNode.Attributes["value"] != null)
                {
                    attribute = "value";
                    Value = xmlNode.Attributes["value"].Value;
                }

                if (xmlNode.Attributes["fade"] != null)
                {
                    attribute = "fade";
                    Fade = Convert.ToUInt32(xmlNode.Attributes["fade"].Value);
                }

                if (xmlNode.Attributes["wait"] != null)
                {
                    attribute = "wait";
                    Wait = Convert.ToUInt32(xmlNode.Attributes["wait"].Value);

                    // A Wait step is saved with only a wait attribute, so a wait with no action is
                    // read back as a Wait step.
                    if (xmlNode.Attributes["action"] == null)
                    {
                        Action = StepModel.ActionTypes.Wait;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorMessage("Error loading a sequence step from the project file.  The attribute " + attribute +
                                          " encountered an unexpected type", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name,
                                          ex);
                return false;
            }

            return true;
        }

        public override void SaveToXml(XmlWriter writer)
        {
            // Writes the start tag and the attributes for the layout chosen by Action; no end
            // element is written in this method.
            writer.WriteStartElement(XmlNodeName);

            // Wait steps keep only the wait time, and LoadFromXml infers the Wait action from the
            // missing action attribute.
            if (Action == StepModel.ActionTypes.Wait)
            {
                writer.WriteAttributeString("wait", Wait.ToString());
            }
            else if ((Action == StepModel.ActionTypes.Create) ||
                     (Action == StepModel.ActionTypes.Increment))
            {
                // Create and Increment steps save no property, fade or wait, matching the flags
                // ConfigureParameters clears or ignores for them.
                writer.WriteAttributeString("object_type", ObjectType.ToString());
                writer.WriteAttributeString("id", TargetID.ToString());
                writer.WriteAttributeString("action", Action.ToString());
                writer.WriteAttributeString("value", Value);
            }
            else
            {
                writer.WriteAttributeString("object_type", ObjectType.ToString());
                writer.WriteAttributeString("id", TargetID.ToString());
                writer.WriteAttributeString("action", Action.ToString());
                writer.WriteAttributeString("property", Property.ToString());
                writer.WriteAttributeString("value", Value);

                // A zero fade or wait is omitted, so reloading leaves those fields as they were.
                if (Fade != 0)
                    writer.WriteAttributeString("fade", Fade.ToString());

                if (Wait != 0)
                    writer.WriteAttributeString("wait", Wait.ToString());
            }
        }
        #endregion //Methods
    }
}
