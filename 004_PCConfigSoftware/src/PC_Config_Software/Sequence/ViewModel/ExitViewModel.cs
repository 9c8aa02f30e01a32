/*
 * Tree node for an Exit item, which carries no settings. Its label is the fixed element name; it
 * saves as a bare Exit element and loads by ignoring the node.
 */
using TreeViewItemViewModel = PC_Config_Software.Scripts.ViewModel.TreeViewItemViewModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Xml;
using System.Windows.Forms;
using PC_Config_Software.Sequence.Model;

namespace PC_Config_Software.Sequence.ViewModel
{
    public class ExitViewModel : TreeViewItemViewModel
    {
        /// <summary>
        /// Element name that FalseViewModel matches to build an Exit child and that SaveToXml
        /// writes.
        /// </summary>
        public const string XmlNodeName = "Exit";

        //Data
        private ExitModel dataModel;     // Sequence data for this sequence

        public ExitViewModel(TreeViewItemViewModel parent)
            : base(parent, LazyLoadActive)
        {
            DataType = TaskItemType.Exit;
            DataModel = new ExitModel();

        }


        public ExitModel DataModel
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

        public string Description
        {
            get { return XmlNodeName; }
        }
        #endregion

        /// <summary>
        /// Shallow clone, then a fresh Children collection and a deep-copied ExitModel, so the copy
        /// shares neither with the original.
        /// </summary>
        public override TreeViewItemViewModel DeepCopy()
        {
            ExitViewModel copy = (ExitViewModel)this.MemberwiseClone();

            // Copy Children
            copy.Children = new System.Collections.ObjectModel.ObservableCollection<TreeViewItemViewModel>();
            // Copy data model
            copy.DataModel = (ExitModel)this.DataModel.DeepCopy();

            foreach (TreeViewItemViewModel child in Children)
            {
                TreeViewItemViewModel childCopy = child.DeepCopy();
                childCopy.Parent = copy;
                copy.Children.Add(childCopy);
            }

            return copy;
        }

        /// <summary>
        /// Reads nothing and always returns true, so any attributes or child elements under an Exit
        /// element are dropped.
        /// </summary>
        public override bool LoadFromXml(XmlNode xmlNode)
        {
            return true;
        }

        /// <summary>
        /// Writes only the start element and leaves it open.
        /// </summary>
        public override void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement(XmlNodeName);
        }

    }

}
