/*
 * Tree node for a loop: it stores a repeat count in a LoopModel and holds nested Step, Loop and
 * Condition items as children. A count of 0 is shown as Forever and left out of the saved XML,
 * while any other count is written as the count attribute. LoadFromXml reads the count through the
 * Count setter and then builds child nodes recursively. DeepCopy duplicates the node with its own
 * model and child copies.
 */
using TreeViewItemViewModel = PC_Config_Software.Scripts.ViewModel.TreeViewItemViewModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Linq;
using System.Xml;
using System.Diagnostics;
using PC_Config_Software.Sequence.Model;

namespace PC_Config_Software.Sequence.ViewModel
{
    public class LoopViewModel : TreeViewItemViewModel
    {
        /// <summary>
        /// Matched by FalseViewModel and by this class's own loader, which lets loops nest inside
        /// loops.
        /// </summary>
        public const string XmlNodeName = "Loop";

        //Data
        private LoopModel dataModel;     // Sequence data for this sequence

        public LoopViewModel(TreeViewItemViewModel parent) : base(parent, LazyLoadActive)
        {
            DataType = TaskItemType.Loop;
            DataModel = new LoopModel();
        }

        public LoopModel DataModel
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
        /// For example, Count 0 gives "Forever" and Count 5 gives "Count: 5".
        /// </summary>
        public string Description
        {
            get 
            {
                if (this.Count == 0)
                {
                    return "Forever";
                }
                return "Count: " + this.Count;
        }
        }

        public UInt32 Count
        {
            get { return DataModel.Count; }
            // Raises notices for Count, Description and SequenceDataIsDirtyEvent only when the
            // value changes; unlike the condition node, there is no Has* flag to set.
            set
            {
                if (value != DataModel.Count)
                {
                    DataModel.Count = value;
                    OnPropertyChanged("Count");
                    OnPropertyChanged("Description");
                    OnPropertyChanged(SequenceDataIsDirtyEvent);

                }
            }
        }
        #endregion

        /// <summary>
        /// Shallow clone, then a fresh Children collection and a deep-copied LoopModel, so edits to
        /// the copy's count or children stay apart from the original.
        /// </summary>
        public override TreeViewItemViewModel DeepCopy()
        {
            LoopViewModel copy = (LoopViewModel) this.MemberwiseClone();

            // Copy Children
            copy.Children = new System.Collections.ObjectModel.ObservableCollection<TreeViewItemViewModel>();
            // Copy data model
            copy.DataModel = (LoopModel) this.DataModel.DeepCopy();

            foreach (TreeViewItemViewModel child in Children)
            {
                TreeViewItemViewModel childCopy = child.DeepCopy();
                childCopy.Parent = copy;
                copy.Children.Add(childCopy);
            }

            return copy;
        }

        public override bool LoadFromXml(XmlNode xmlNode)
        {

            try
            {
                // An absent count leaves Count unchanged. Because SaveToXml omits a count of 0,
                // reading back a Forever loop relies on the model's initial Count.
                if (xmlNode.Attributes["count"] != null)
                {
                    // Text such as -1 or 4294967296 does not fit a UInt32 and throws, which fails
                    // the load through the catch below.
                    this.Count = Convert.ToUInt32(xmlNode.Attributes["count"].Value);
                }

                if (xmlNode.HasChildNodes == true)
                {
                    // Only Step, Loop and Condition elements become children. Exit, Signal and any
                    // other element are skipped here, unlike in FalseViewModel.
                    foreach (XmlNode child in xmlNode.ChildNodes)
                    {
                        if (child.Name.Equals(StepViewModel.XmlNodeName))
                        {
                            StepViewModel addItem = new StepViewModel(this);
                            addItem.LoadFromXml(child);
                            this.Children.Add(addItem);
                        }
                        if (child.Name.Equals(LoopViewModel.XmlNodeName))
                        {
                            LoopViewModel addItem = new LoopViewModel(this);
                            addItem.LoadFromXml(child);
                            this.Children.Add(addItem);
                        }
                        if (child.Name.Equals(ConditionViewModel.XmlNodeName))
                        {
                            ConditionViewModel addItem = new ConditionViewModel(this);
                            addItem.LoadFromXml(child);
                            this.Children.Add(addItem);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Utility.ErrorHandler.ErrorMessage("Error reading a sequence loop from the project file.", Utility.ErrorTypes.FileError, System.Reflection.MethodInfo.GetCurrentMethod().Name, exception, TraceEventType.Error);
                return false;
            }
            return true;
        }

        public override void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement(XmlNodeName);

            // A count of 0 writes no attribute, so it is saved as a plain Loop element.
            if (this.Count != 0)
            {
                writer.WriteAttributeString("count", this.Count.ToString());
            }
        }

    }

}
