/*
 * Represents a node item in the sequence tree view, keeping its node type in a NodeModel rather
 * than in the view model itself. The constructor creates that model, NodeType reads and writes
 * through it, and DeepCopy clones the item together with its model and its whole child subtree.
 * Loading from XML accepts any input, while saving always throws.
 */
using TreeViewItemViewModel = PC_Config_Software.Scripts.ViewModel.TreeViewItemViewModel;
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using System.ComponentModel;
using GalaSoft.MvvmLight.Messaging;
using PC_Config_Software.Sequence.Model;

namespace PC_Config_Software.Sequence.ViewModel {
    public class NodeViewModel : TreeViewItemViewModel {

        private NodeModel dataModel;

        #region Constructors
        public NodeViewModel(TreeViewItemViewModel parent)
            : base(parent, LazyLoadActive) {
            DataType = TaskItemType.Node;
            // Assigned here so NodeType never reads a null model on a new item.
            DataModel = new NodeModel();
        }

        #endregion

        #region Public Members

        public const string XmlNodeName = "Loop";

        public NodeModel DataModel {
            get { return dataModel; }
            // Replacing the model raises no property change, so bound views keep showing the old
            // NodeType.
            set
            {
                if (value != dataModel)
                {
                    dataModel = value;
                }
            }
        }

        public string Description
        {
            get { return "New Node"; }
        }

        public TaskItemType NodeType
        {
            get
            {
                return DataModel.NodeType;
            }
            set
            {
                if (value != DataModel.NodeType)
                {
                    DataModel.NodeType = value;
                    OnPropertyChanged("NodeType");
                }
            }
        }

        #endregion // Public Members

        #region Base Class Overrides
        public override TreeViewItemViewModel DeepCopy()
        {
            NodeViewModel nodeCopy = (NodeViewModel)this.MemberwiseClone();
            // MemberwiseClone shares the original's Children and model, so both are replaced
            // first; otherwise adding copies would also change the original's list.
            nodeCopy.Children = new ObservableCollection<TreeViewItemViewModel>();
            nodeCopy.DataModel = (NodeModel)this.DataModel.DeepCopy();

            foreach (TreeViewItemViewModel child in Children)
            {
                TreeViewItemViewModel childCopy = child.DeepCopy();
                // Each copied child is re-parented to the copy, not left pointing at the original.
                childCopy.Parent = nodeCopy;
                nodeCopy.Children.Add(childCopy);
            }
            return nodeCopy;
        }

        public override bool LoadFromXml(XmlNode xmlNode)
        {
            // Reads nothing from xmlNode and reports success, leaving state unchanged.
            return true;
        }
        #endregion // Base Class Overrides

        public override void SaveToXml(XmlWriter writer) {
            throw new InvalidOperationException("Add Node should never be written to a project!");
        }
    }
}
