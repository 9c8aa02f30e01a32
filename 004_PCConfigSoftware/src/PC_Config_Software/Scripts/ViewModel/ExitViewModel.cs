/*
 * Represents an exit step in a script's tree of steps and holds an ExitModel. It reports whether
 * it exits a loop or the whole script by searching its ancestors for a Loop step. DeepCopy
 * rebuilds the child list and data model so a copy shares neither with the original. Loading from
 * XML reads nothing and always returns true, and saving opens an element named Exit with no
 * attributes.
 */
using PC_Config_Software.Scripts.Model;
using PC_Config_Software.Utility;
using System.Xml;

namespace PC_Config_Software.Scripts.ViewModel
{
    public class ExitViewModel : TreeViewItemViewModel
    {
        public const string XmlNodeName = "Exit";

        #region Private Member Variables
        ExitModel dataModel;

        #endregion

        #region Constructor
        public ExitViewModel(TreeViewItemViewModel parent)
            : base(parent, LazyLoadActive)
        {
            DataType = TaskItemType.Exit;
            DataModel = new ExitModel();
        }
        #endregion

        #region Properties

        public ExitModel DataModel
        {
            get { return dataModel; }
            set
            {
                if (value == dataModel)
                    return;

                this.dataModel = value;
            }
        }

        public string Description
        {
            get { 
                if (InLoop)
                    return "Exit Loop";
                return "Exit Script";
            }
        }

        bool InLoop
        {
            get
            {
                int i = 0;
                // Walks up the Parent chain, checking at most 100 ancestors so that a long or
                // circular chain cannot spin forever. For an Exit inside a condition inside a
                // loop, i=0 finds the condition, i=1 finds the Loop, and the result is true,
                // giving "Exit Loop".
                for (var parent = Parent; parent != null && i < 100; parent = parent.Parent, i++)
                {
                    if (parent.DataType == TaskItemType.Loop)
                        return true;
                }
                return false;
            }
        }

        #endregion

        public override TreeViewItemViewModel DeepCopy()
        {
            ExitViewModel newItem = (ExitViewModel)this.MemberwiseClone();
            // MemberwiseClone copies the Children reference, so the copy needs a new collection;
            // without it, adding the copied children would also change the original's list.
            newItem.Children = new System.Collections.ObjectModel.ObservableCollection<TreeViewItemViewModel>();
            newItem.DataModel = (ExitModel)this.DataModel.DeepCopy();
            foreach (var child in this.Children)
            {
                var childCopy = child.DeepCopy();
                childCopy.Parent = newItem;
                newItem.Children.Add(childCopy);
            }

            return newItem;
        }

        public override bool IsValid()
        {
            return true;
        }
        public override bool LoadFromXml(XmlNode xmlNode)
        {
            return true;
        }
        public override void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement(XmlNodeName);

        }
    }
}
