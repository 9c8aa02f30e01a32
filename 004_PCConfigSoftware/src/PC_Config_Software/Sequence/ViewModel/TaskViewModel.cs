/*
 * Wraps a TaskModel as a sequence tree node and exposes its id, name, start mode and delay. Each
 * setter marks its field present in the model and refreshes the Description text. LoadFromXml
 * reads the task's attributes, then builds step, loop, condition and signal children from its
 * child elements, and each child loads itself from its own element. SaveToXml writes the task's
 * start tag and its attributes.
 */
using TreeViewItemViewModel = PC_Config_Software.Scripts.ViewModel.TreeViewItemViewModel;
using System;
using System.Linq;
using System.Xml;

using PC_Config_Software.Sequence.Model;

using PC_Config_Software.Utility;

using System.Collections.ObjectModel;
using System.Reflection;


namespace PC_Config_Software.Sequence.ViewModel
{
    /// <summary>
    /// All the methods needed to implement a level one item in the tree view
    /// including load and save to xml
    /// </summary>
    public class TaskViewModel : TreeViewItemViewModel 
    {
        public const string XmlNodeName = "Task";

        #region Data
        // links to data in the models
        TaskModel dataModel;

        #endregion // Data

        #region CreationMethods
		/// <summary>
		/// The Task behavior is defined by the data that is used to 
		/// create it.  Uses the DataModel for that data.
		/// </summary>
        public TaskViewModel(TreeViewItemViewModel parent)
            : base(parent, LazyLoadActive)
        {
            DataType = TaskItemType.Task;
            DataModel = new TaskModel();
        }
        #endregion // CreationMethods

        #region Properties

        #region DataModelProperties

        public TaskModel DataModel
        {
            get { return dataModel;  }
            set
            {
                if (value != dataModel)
                    dataModel = value;
            }
        }
        #endregion // Data Model Properties

		#region Created Properties

		/// <summary>
		/// Creates the text to use when displaying the Task
		/// </summary>
		public string  Description
        {
            get
            {
                // Starts from null, so a task with none of its Has flags set yields null rather
                // than an empty string. Example: ID 4, Name "Pump", Start set and Delay 10 give
                // "ID: 4 Pump Start: <start description> Delay: 10", where the delay has no
                // trailing space.
                string desc = null;

                if (DataModel.HasID)
                    desc += "ID: " + ID + " ";
                if (DataModel.HasName)
                    desc += Name.ToString() + " ";

                if (DataModel.HasStart)
                    desc += "Start: " + Core.EnumUtils.GetDescription(Start) + " ";
                if (DataModel.HasDelay)
                    desc += "Delay: " + Delay;
 
                return desc;
            }
            // No set, Read-only property
        }
		#endregion // Created Properties

        #region ModelPropertyAccessors
        // Name that shows in the task view
        public string Name
        {
            get { return DataModel.Name; }
            set
            {
                if (value != DataModel.Name)
                {
                    DataModel.Name = value;
                    DataModel.HasName = true;
                    OnPropertyChanged("Name");
                    OnPropertyChanged("Description");
                }
            }
        }
        public uint ID
        {
            get { return DataModel.ID; }
            set
            {
                if (value != DataModel.ID)
                {
                    DataModel.ID = value;
                    DataModel.HasID = true;
                    OnPropertyChanged("ID");
                    OnPropertyChanged("Description");
                }
            }
        }
        public uint Delay
        {
            get { return DataModel.Delay; }
            set 
            {
                // Unlike the other setters there is no equality check, so assigning the same delay
                // still marks it present and raises both notifications.
                DataModel.Delay = value;
                DataModel.HasDelay = true;
                OnPropertyChanged("Delay");
                OnPropertyChanged("Description");
            }
        }

        public TaskModel.StartUp  Start
        {
            get { return DataModel.Start; }
            set
            {
                if (value != DataModel.Start)
                {
                    DataModel.Start = value;
                    DataModel.HasStart = true;
                    OnPropertyChanged("Start");
                    OnPropertyChanged("Description");
                }
            }
        }
        #endregion // Model Property Accessors

        #endregion // Properties

        #region Public Methods
        public override TreeViewItemViewModel DeepCopy()
        {
            // Copies the same way as the other node types: replace the children and model the
            // memberwise clone shares, then copy each child recursively with the clone as its
            // parent.
            TaskViewModel returnCopy = (TaskViewModel)this.MemberwiseClone();

            returnCopy.Children = new ObservableCollection<TreeViewItemViewModel>();
            returnCopy.DataModel = (TaskModel)this.DataModel.DeepCopy();
            foreach (TreeViewItemViewModel child in Children)
            {
                TreeViewItemViewModel childCopy = child.DeepCopy();
                childCopy.Parent = returnCopy;
                returnCopy.Children.Add(childCopy);
            }

            return returnCopy;
        }

        /// <summary>
        /// Attributes go through the setters, so each one present sets its Has flag. Start names
        /// are matched case-insensitively, and a failed parse is reported with the attribute's
        /// name.
        /// </summary>
        public override bool LoadFromXml(XmlNode xmlNode)
        {
            // used for error reporting
            string attribute = string.Empty;

            // Attempt to read an item from an xml element
            try
            {
                if (xmlNode.Attributes["task_id"] != null)
                {
                    attribute = "task_id";
                    ID = Convert.ToUInt32(xmlNode.Attributes["task_id"].Value);
                }

                if (xmlNode.Attributes["delay"] != null)
                {
                    attribute = "delay";
                    Delay = Convert.ToUInt32(xmlNode.Attributes["delay"].Value);
                }

                if (xmlNode.Attributes["start"] != null)
                {
                    attribute = "start";
                    Start = (TaskModel.StartUp)Enum.Parse(typeof(TaskModel.StartUp), xmlNode.Attributes["start"].Value, true);
                }

                if (xmlNode.Attributes["name"] != null)
                {
                    attribute = "name";
                    Name = xmlNode.Attributes["name"].Value;
                }

                // Read any child nodes
                if (xmlNode.HasChildNodes)
                {
                    // Child elements are matched by name, in document order, to step, loop,
                    // condition and signal nodes; any other node is skipped. A child's LoadFromXml
                    // result is not checked, so the child is added even if it reports failure.
                    foreach (XmlNode childNode in xmlNode.ChildNodes)
                    {
                        if (childNode.Name.Equals(StepViewModel.XmlNodeName))
                        {
                            StepViewModel newStep = new StepViewModel(this);
                            newStep.LoadFromXml(childNode);
                            Children.Add(newStep);
                        }

                        if (childNode.Name.Equals(LoopViewModel.XmlNodeName))
                        {
                            LoopViewModel loopMarker = new LoopViewModel(this);
                            loopMarker.LoadFromXml(childNode);
                            Children.Add(loopMarker);
                        }

                        if (childNode.Name.Equals(ConditionViewModel.XmlNodeName))
                        {
                            ConditionViewModel cm = new ConditionViewModel(this);
                            cm.LoadFromXml(childNode);
                            Children.Add(cm);
                        }

                        if (childNode.Name.Equals(SignalViewModel.XmlNodeName))
                        {
                            SignalViewModel signal = new SignalViewModel(this);
                            signal.LoadFromXml(childNode);
                            Children.Add(signal);
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                ErrorHandler.ErrorMessage("Error loading a sequence task from the project file.  The attribute " + attribute +
                                          " encountered an unexpected type", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name,
                                          ex);
                return false;
            }
            return true;
        }

        public override void SaveToXml(XmlWriter writer)
        {
            // Writes only the start tag and attributes, not the children. task_id and name are
            // always written, delay only when it is nonzero, and start only when its underlying
            // value is not 0, so reloading leaves omitted fields unchanged.
            writer.WriteStartElement(XmlNodeName);

            writer.WriteAttributeString("task_id", ID.ToString());
            
            if (Delay != 0)
                writer.WriteAttributeString("delay", Delay.ToString());

            if (Start != 0)
                writer.WriteAttributeString("start", Start.ToString());
            writer.WriteAttributeString("name", Name);
        }
        #endregion //Methods
    }
}
