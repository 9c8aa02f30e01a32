/*
 * Represents the true branch of a condition as a tree node that has no settings of its own and
 * only holds child steps. Loading passes each child XML node to LoadChildNode; saving opens a True
 * element with a placeholder comment inside; DeepCopy builds an independent copy of the branch.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml;
using PC_Config_Software.Scripts.Model;
using PC_Config_Software.Utility;

namespace PC_Config_Software.Scripts.ViewModel
{
    public class TrueViewModel : TreeViewItemViewModel
    {
        public const string XmlNodeName = "True";

        /// <summary>
        /// This is the Data Model for the true step.
        /// </summary>
        private TrueModel dataModel;

        /// <summary>
        /// Initializes a new instance of the TrueViewModel class.
        /// </summary>
        public TrueViewModel(TreeViewItemViewModel parent)
            : base(parent, LazyLoadActive)
        {
            DataType = TaskItemType.ConditionTrue;
            DataModel = new TrueModel();
        }

        /// <summary>
        /// Gets or sets the data model for this view model.
        /// </summary>
        public TrueModel DataModel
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

        /// <summary>
        /// Static, and always the element name, so every true branch is described the same way.
        /// </summary>
        public static string Description
        {
            get
            {
                return XmlNodeName;
            }
        }

        public override TreeViewItemViewModel DeepCopy()
        {
            // The clone starts by sharing Children and the model with the original, so both are
            // replaced before the child copies, each re-pointed at the new node, are added.
            TrueViewModel copy = (TrueViewModel)MemberwiseClone();
            copy.Children = new ObservableCollection<TreeViewItemViewModel>();

            copy.DataModel = (TrueModel)DataModel.DeepCopy();

            foreach (TreeViewItemViewModel child in Children)
            {
                TreeViewItemViewModel copyChild = child.DeepCopy();
                copyChild.Parent = copy;
                copy.Children.Add(copyChild);
            }

            return copy;
        }

        public override bool IsValid()
        {
            return true;
        }

        public override bool LoadFromXml(XmlNode xmlNode)
        {
            string attribute = string.Empty;

            try
            {
                // Any exception from a child load is caught here and becomes a false result after
                // the error is reported.
                if (xmlNode.HasChildNodes)
                {
                    foreach (XmlNode childNode in xmlNode.ChildNodes)
                    {
                        LoadChildNode(childNode);
                    }
                }
            }
            catch (Exception ex)
            {
                PC_Config_Software.Utility.ErrorHandler.ErrorMessage(
                    "Error loading a script true step from the project file.  The attribute " + attribute + " encountered an unexpected type",
                    ErrorTypes.FileError,
                    System.Reflection.MethodBase.GetCurrentMethod().Name,
                    ex,
                    System.Diagnostics.TraceEventType.Error);
                return false;
            }

            return true;
        }

        public override void SaveToXml(XmlWriter writer)
        {
            // The element is left open for the child steps and end tag written after this returns;
            // the comment gives it content even when there are no children.
            writer.WriteStartElement(XmlNodeName);

            // Need some content otherwise this shows as a write only node.
            writer.WriteComment("!@#$%&*()_DO NOT DELETE");
        }
    }
}
