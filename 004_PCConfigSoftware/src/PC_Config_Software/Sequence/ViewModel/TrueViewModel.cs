/*
 * Represents the true branch of a condition in the sequence tree. It holds a TrueModel whose
 * fields are never read in this class, and its label is the fixed text "True". LoadFromXml fills
 * its children from child elements of five kinds: step, loop, condition, exit and signal.
 * SaveToXml writes only the branch's start tag.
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
    public class TrueViewModel : TreeViewItemViewModel 
    {
        public const string XmlNodeName = "True";

        #region Data
        /// <summary>
        /// Backing store for DataModel; it is replaced by its own deep copy when the node is
        /// copied.
        /// </summary>
        TrueModel dataModel;

        #endregion // Data

        #region CreationMethods

        public TrueViewModel(TreeViewItemViewModel parent)
            : base(parent, LazyLoadActive)
        {
            DataType = TaskItemType.ConditionTrue;
            DataModel = new TrueModel();
        }
        #endregion // CreationMethods

        #region Properties

        #region DataModelProperties

        public TrueModel DataModel
        {
            get { return dataModel;  }
            set
            {
                if (value != dataModel)
                    dataModel = value;
            }
        }
        #endregion // Data Model Properties

		#region Computed Properties
		public string Description
        {
            get
            {
                // Always the XML element name, so the tree label matches the tag written by
                // SaveToXml.
                return XmlNodeName;
            }
            // No set, Read-only property
        }

		#endregion // Computed Properties
        #endregion // Properties

        #region Public Methods
        public override TreeViewItemViewModel DeepCopy()
        {
            // MemberwiseClone shares Children and the model, so both are replaced, and each child
            // is deep-copied and reparented to the clone.
            TrueViewModel returnCopy = (TrueViewModel)this.MemberwiseClone();

            returnCopy.Children = new ObservableCollection<TreeViewItemViewModel>();
            returnCopy.DataModel = (TrueModel)this.DataModel.DeepCopy();
            foreach (TreeViewItemViewModel child in Children)
            {
                TreeViewItemViewModel childCopy = child.DeepCopy();
                childCopy.Parent = returnCopy;
                returnCopy.Children.Add(childCopy);
            }

            return returnCopy;
        }

        public override bool LoadFromXml(XmlNode xmlNode)
        {
            // Attempt to read an item from an xml element
            try
            {
                // Unlike a task, a true branch also accepts exit elements. Unknown or non-element
                // nodes are ignored.
                if (xmlNode.HasChildNodes)
                {
                    foreach (XmlNode childNode in xmlNode.ChildNodes)
                    {
                        if (childNode.Name.Equals(StepViewModel.XmlNodeName))
                        {
                            StepViewModel step = new StepViewModel(this);
                            step.LoadFromXml(childNode);
                            Children.Add(step);
                        }

                        if (childNode.Name.Equals(LoopViewModel.XmlNodeName))
                        {
                            LoopViewModel loopMarker = new LoopViewModel(this);
                            loopMarker.LoadFromXml(childNode);
                            Children.Add(loopMarker);
                        }

                        if (childNode.Name.Equals(ConditionViewModel.XmlNodeName))
                        {
                            ConditionViewModel conditionMarker = new ConditionViewModel(this);
                            conditionMarker.LoadFromXml(childNode);
                            Children.Add(conditionMarker);
                        }

                        if (childNode.Name.Equals(ExitViewModel.XmlNodeName))
                        {
                            ExitViewModel exitSubTask = new ExitViewModel(this);
                            exitSubTask.LoadFromXml(childNode);
                            Children.Add(exitSubTask);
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
            catch (Exception ex)
            {
                // An exception from any child load stops the loop and returns false, but the
                // children already added stay in place.
                ErrorHandler.ErrorMessage("Error reading a sequence True node from the project file.",
                                          ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, ex);
                return false;
            }
            return true;
        }

        public override void SaveToXml(XmlWriter writer)
        {
            // Writes just the start tag; the branch has no attributes, and its children are not
            // written here.
            writer.WriteStartElement(XmlNodeName);
        }

        #endregion //Methods
    }
}
