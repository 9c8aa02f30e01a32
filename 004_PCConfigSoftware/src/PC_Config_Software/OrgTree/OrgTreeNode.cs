using System.Windows.Forms;
using PC_Config_Software.Utility;

namespace PC_Config_Software.OrgTree
{
    /// <summary>A node of the areas and rooms tree: its kind and the area or room it shows.</summary>
    public class OrgTreeNode : TreeNode
    {
        public OrgTreeNode(string text, Constants.OrgTreeNodeType nodeType, object orgObject) : base(text)
        {
            NodeType = nodeType;
            OrgObject = orgObject;
        }

        public Constants.OrgTreeNodeType NodeType { get; set; }

        public object OrgObject { get; set; }
    }
}
