/*
 * Walks and edits a tree of script view-model items. Descendants flattens a node's subtree lazily,
 * and SaveScriptNode writes a subtree as nested XML elements by recursing into itself.
 * DeleteScriptNode removes an item from its parent's child list and then tidies the trailing
 * placeholder.
 */
using System.Collections.Generic;
using System.Windows;

using PC_Config_Software.Scripts.ViewModel;

using PC_Config_Software.Utility;

namespace PC_Config_Software.Scripts
{
    public static class ScriptsModule
    {
        /// <summary>
        /// Yields every item below the given node in depth-first pre-order, but not the node
        /// itself; for A with children B (which holds C) and D, the order is B, C, D.
        /// </summary>
        public static IEnumerable<TreeViewItemViewModel> Descendants(this TreeViewItemViewModel treeViewItemViewModel)
        {
            return Descendants(treeViewItemViewModel.Children);
        }

        internal static IEnumerable<TreeViewItemViewModel> Descendants(IEnumerable<TreeViewItemViewModel> children)
        {
            foreach (TreeViewItemViewModel child in children)
            {
                yield return child;

                // Each child's whole subtree is yielded before the next sibling is visited.
                foreach (TreeViewItemViewModel grandChild in Descendants(child.Children))
                {
                    yield return grandChild;
                }
            }
        }

        /// <summary>
        /// Writes a step and, inside it, its children. A step's SaveToXml leaves its element open
        /// for them; a comment is an XML comment only, and the Add and NewStep placeholders are
        /// never written.
        /// </summary>
        public static void SaveScriptNode(System.Xml.XmlWriter writer, TreeViewItemViewModel node)
        {
            if (node.DataType == TreeViewItemViewModel.TaskItemType.Add || node.DataType == TreeViewItemViewModel.TaskItemType.NewStep) return;
            node.SaveToXml(writer);
            // Returning here skips both the children and WriteEndElement, because a comment opens
            // no element that would need closing.
            if (node.DataType == TreeViewItemViewModel.TaskItemType.Comment) return;
            foreach (var child in node.Children) SaveScriptNode(writer, child);
            // Closes the element that SaveToXml opened, and only after all children are written,
            // so that they nest inside it.
            writer.WriteEndElement();
        }

        /// <summary>
        /// Requires a non-null Parent. After the removal, if the list ends with an Exit step
        /// followed by the Add placeholder, the Add is dropped too: deleting X from [Step, Exit, X,
        /// Add] leaves [Step, Exit].
        /// </summary>
        public static void DeleteScriptNode(TreeViewItemViewModel currentNode)
        {
            currentNode.Parent.Children.Remove(currentNode);
            if (currentNode.Parent.Children.Count > 1)
            {
                if (currentNode.Parent.Children[currentNode.Parent.Children.Count - 1].DataType
                    == TreeViewItemViewModel.TaskItemType.Add
                    &&
                    currentNode.Parent.Children[currentNode.Parent.Children.Count - 2].DataType
                    == TreeViewItemViewModel.TaskItemType.Exit)
                {
                    currentNode.Parent.Children.RemoveAt(currentNode.Parent.Children.Count - 1);
                }
            }
        }

    }
}
