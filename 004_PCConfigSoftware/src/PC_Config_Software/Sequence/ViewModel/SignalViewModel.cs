using TreeViewItemViewModel = PC_Config_Software.Scripts.ViewModel.TreeViewItemViewModel;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Xml;

using PC_Config_Software.Utility;

namespace PC_Config_Software.Sequence.ViewModel
{
    //*************************************************************************
    /// <summary>
    /// This class represents a task signal node.  Signal nodes flag tasks to 
    /// start or finish or to look for a finish flag.  
    /// </summary>
    public class SignalViewModel : TreeViewItemViewModel
    {
        #region Private Data Members

        /// <summary>
        /// The element is opened in SaveToXml and closed by SequenceViewModel.SaveNodes.
        /// </summary>
        public const string XmlNodeName = "Signal";        //!< XML node name

        Model.SignalModel dataModel;                //!< Model for storing the data members of a signal node

        #endregion //Private Data Members

        //*********************************************************************
        /// <summary>
        /// Class Constructor
        /// </summary>
        /// <param name="parent">The parent node of this node</param>        
        public SignalViewModel(TreeViewItemViewModel parent) : base(parent, LazyLoadActive)
        {
            DataType = TaskItemType.Signal;
            DataModel = new Model.SignalModel();
        }

        #region Public Properties

        //----------------------------------------------------------------------
        /// <summary>
        /// Get/Sets the data model object
        /// </summary>
        public Model.SignalModel DataModel
        {
            get { return dataModel; }
            set
            {
                if (value != dataModel)
                {
                    dataModel = value;
                }
            }
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// Builds a string that describes the node
        /// </summary>
        public string Description
        {
            get
            {
                // -1 means every task, and it is stored in the file as "all".
                if (TaskID == -1)
                {
                    return "Signal All Tasks to " + State.ToString();
                }
                else
                {
                    return "Signal Task " + TaskID + " to " + State.ToString();
                }
            }
        }


        //----------------------------------------------------------------------
        /// <summary>
        /// Get/Set state of the task.  Changing the state from the initial value will
        /// cause the dirty flag to be set
        /// </summary>
        public Model.SignalModel.StateTypes State
        {
            get
            {
                return DataModel.State;
            }
            set
            {
                // HasState is set even when the value does not change, so a value assigned on load
                // is marked as present.
                DataModel.HasState = true;
                if (value != DataModel.State)
                {
                    DataModel.State = value;
                    OnPropertyChanged("State");
                    OnPropertyChanged("Description");
                    OnPropertyChanged(SequenceDataIsDirtyEvent);
                }
            }
        }


        //----------------------------------------------------------------------
        /// <summary>
        /// Get/Set TaskID - Must be a task in the existing sequence.  -1 signals all tasks.
        /// </summary>        
        public int TaskID
        {
            get
            {
                return DataModel.TaskID;
            }

            set
            {
                // HasTaskID is set on every assignment, even when the value is the same.
                DataModel.HasTaskID = true;
                if (value != DataModel.TaskID)
                {
                    DataModel.TaskID = value;
                    OnPropertyChanged("TaskID");
                    OnPropertyChanged("Description");
                    OnPropertyChanged(SequenceDataIsDirtyEvent);
                }
            }
        }
        #endregion //Public Properties


        //**********************************************************************
        /// <summary>
        /// Makes a deep copy of the treeview item children
        /// </summary>
        /// <returns>A copy of the signal object</returns>
        public override TreeViewItemViewModel DeepCopy()
        {
            // MemberwiseClone shares references such as Parent and any event subscribers. Children
            // and DataModel are replaced below so the copy does not share them.
            SignalViewModel newItem = (SignalViewModel)this.MemberwiseClone();


            //Need to deep copy the children
            newItem.Children = new ObservableCollection<TreeViewItemViewModel>();

            //Need to instantiate a new dataModel
            newItem.DataModel = (Model.SignalModel)this.DataModel.DeepCopy();

            //Deep copy the children
            foreach (TreeViewItemViewModel child in this.Children)
            {
                TreeViewItemViewModel childCopy = child.DeepCopy();
                childCopy.Parent = newItem;
                newItem.Children.Add(childCopy);
            }

            return newItem;
        }



        #region XML Serialzation

        //**********************************************************************
        /// <summary>
        /// Deserializes xml node data into the SignalViewModel class
        /// </summary>
        /// <param name="xmlNode">The xml node for the signal record</param>
        /// <returns>True if successful.  False if not.</returns>
        public override bool LoadFromXml(XmlNode xmlNode)
        {
            // This records which attribute was being parsed, so the error message can name it.
            String attribute = string.Empty;

            try
            {
                //TaskID
                if(xmlNode.Attributes["task_id"] != null)
                {
                    attribute = "task_id";
                    // The "all" match is case-sensitive. Any other text must parse as a 32-bit
                    // integer, or Convert throws and the error path runs.
                    if(xmlNode.Attributes["task_id"].Value == "all")
                    {
                        TaskID = -1;
                    }
                    else
                    {
                        TaskID = Convert.ToInt32(xmlNode.Attributes["task_id"].Value);
                    }
                }
                               
                //State
                if (xmlNode.Attributes["state"] != null)
                {
                    attribute = "state";
                    // Enum.Parse ignores case here and also accepts numeric strings. An unknown
                    // name throws and is reported as a bad "state" attribute.
                    State = (Model.SignalModel.StateTypes)Enum.Parse(typeof(Model.SignalModel.StateTypes),xmlNode.Attributes["state"].Value, true);
                }

            }
            catch (System.Exception ex)
            {
                ErrorHandler.ErrorMessage("Error loading a sequence signal node from the project file.  The attribute " + attribute +
                                          " encountered an unexpected type",
                                          ErrorTypes.FileError, 
                                          System.Reflection.MethodBase.GetCurrentMethod().Name,
                                          ex,                                          
                                          TraceEventType.Error);
                return false;
            }
            return true;
        }


        //**********************************************************************
        /// <summary>
        /// Serialzies the contents of this class into the given xml document.
        /// </summary>
        /// <param name="writer">An xml object that is tied to an existing document</param>
        public override void SaveToXml(XmlWriter writer)
        {
            // The element is left open so SaveNodes can write any children inside it before
            // closing it.
            writer.WriteStartElement(XmlNodeName);
                        
            if (TaskID == -1)
            {
                writer.WriteAttributeString("task_id", "all");
            }
            else
            {
                writer.WriteAttributeString("task_id", TaskID.ToString());
            }
            writer.WriteAttributeString("state", State.ToString());

            //Note: Closing the element is handled by the Sequence ViewModel
        }
        #endregion
    }
}
