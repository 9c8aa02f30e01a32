/*
 * Tree node for the False branch of a condition; ConditionViewModel creates one for each False
 * child element. It has no settings of its own and only holds nested items. It loads Step, Loop,
 * Condition, Exit and Signal elements as children and writes a bare False start element on save.
 * DeepCopy duplicates it with a separate model and recursively copied children.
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
    public class FalseViewModel : TreeViewItemViewModel
    {
        /// <summary>
        /// Matched by ConditionViewModel.LoadFromXml to decide that a child element becomes a
        /// FalseViewModel.
        /// </summary>
        public const string XmlNodeName = "False";

        //Data
        private FalseModel dataModel;     // Sequence data for this sequence

        /// <summary>
        /// Starts with an empty FalseModel so DeepCopy always has a model to copy.
        /// </summary>
        public FalseViewModel(TreeViewItemViewModel parent) : base(parent, LazyLoadActive)
        {
            DataType = TaskItemType.ConditionFalse;
            DataModel = new FalseModel();
        }

        public FalseModel DataModel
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
        /// Fixed label, the same text as the element name.
        /// </summary>
        public string Description
        {
            get { return XmlNodeName; }
        }
        #endregion

        /// <summary>
        /// MemberwiseClone alone would leave the copy sharing Children and the model, so both are
        /// replaced, and each child copy is reparented to the new node.
        /// </summary>
        public override TreeViewItemViewModel DeepCopy()
        {
            FalseViewModel copy = (FalseViewModel)this.MemberwiseClone();

            // Copy Children
            copy.Children = new System.Collections.ObjectModel.ObservableCollection<TreeViewItemViewModel>();
            // Copy data model
            copy.DataModel = (FalseModel)this.DataModel.DeepCopy();

            foreach (TreeViewItemViewModel child in Children)
            {
                TreeViewItemViewModel childCopy = child.DeepCopy();
                childCopy.Parent = copy;
                copy.Children.Add(childCopy);
            }

            return copy;
        }

        /// <summary>
        /// Reads no attributes. Each child element whose name matches one of the five node types is
        /// built with this node as its parent, loaded, and appended in document order. An exception
        /// that escapes is reported through ErrorHandler and returns false, keeping the children
        /// added before it.
        /// </summary>
        public override bool LoadFromXml(XmlNode xmlNode)
        {

            try
            {
                if (xmlNode.HasChildNodes == true)
                {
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
                        // Exit and Signal items are accepted here but not inside a Loop, whose
                        // loader skips them.
                        if (child.Name.Equals(ExitViewModel.XmlNodeName))
                        {
                            ExitViewModel addItem = new ExitViewModel(this);
                            addItem.LoadFromXml(child);
                            this.Children.Add(addItem);
                        }
                        if (child.Name.Equals(SignalViewModel.XmlNodeName))
                        {
                            SignalViewModel addItem = new SignalViewModel(this);
                            addItem.LoadFromXml(child);
                            this.Children.Add(addItem);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Utility.ErrorHandler.ErrorMessage("Error reading a sequence False node from the project file.", Utility.ErrorTypes.FileError, System.Reflection.MethodInfo.GetCurrentMethod().Name, exception, TraceEventType.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes only the start element and leaves it open, so children written after it nest
        /// inside.
        /// </summary>
        public override void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement(XmlNodeName);
        }

    }

}
