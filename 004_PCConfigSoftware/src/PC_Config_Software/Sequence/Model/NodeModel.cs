/*
 * Element that records a tree item kind in NodeType, a type nested in the Scripts
 * TreeViewItemViewModel; DeepCopy clones the object field for field with MemberwiseClone.
 */
using TreeViewItemViewModel = PC_Config_Software.Scripts.ViewModel.TreeViewItemViewModel;
using PC_Config_Software.Sequence.ViewModel;

namespace PC_Config_Software.Sequence.Model
{
    public class NodeModel : SubTaskModel
    {
        public NodeModel()
            : base()
        {
        }

        public TreeViewItemViewModel.TaskItemType NodeType
        {
            get;
            set;
        }

        public override SubTaskModel DeepCopy()
        {
            return (NodeModel)this.MemberwiseClone();
        }
    }
}
