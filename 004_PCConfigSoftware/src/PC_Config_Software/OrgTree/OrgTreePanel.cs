/*
 * Builds a two-level tree: each area, expanded, holds its rooms and an add-room node, and an
 * add-area node ends the list. Initialize must run first, since Rebuild reads the document; after
 * that, each document property change calls Rebuild, which redraws only when its snapshot differs.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using PC_Config_Software.App;
using PC_Config_Software.Area;
using PC_Config_Software.Room;
using PC_Config_Software.Utility;

namespace PC_Config_Software.OrgTree
{
    /// <summary>
    /// The tree of areas and their rooms, with a node to add an area and one per area to add a
    /// room. It follows the document: after each change it is rebuilt when an area or room was
    /// added, removed or renamed, keeping the selection.
    /// </summary>
    public class OrgTreePanel : UserControl
    {
        private readonly TreeView tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false, Font = WinFormFonts.SmallFont };
        private MainDocumentClass mainDocument;
        /// <summary>
        /// Snapshot string of the last rebuild; it is null until the first one, so the first call
        /// always builds.
        /// </summary>
        private string shown;

        public event OrgNodeClickedEvent NodeClicked;
        public event OrgTreeViewDeleteEvent OrgDelete;

        public OrgTreePanel()
        {
            Controls.Add(tree);
            var menu = new ContextMenuStrip();
            // The right click below selects the clicked node first, so the node passed here is the
            // room that was clicked.
            menu.Items.Add("Delete", null, (o, e) => OrgDelete?.Invoke(SelectedNode, EventArgs.Empty));
            tree.NodeMouseClick += (o, e) =>
            {
                tree.SelectedNode = e.Node;
                if (e.Button == MouseButtons.Right && ((OrgTreeNode)e.Node).NodeType == Constants.OrgTreeNodeType.Room) menu.Show(tree, e.Location);
            };
            tree.AfterSelect += (o, e) => { if (!DisableEvents) NodeClicked?.Invoke(this, e); };
        }

        /// <summary>While true, selecting a node raises no NodeClicked.</summary>
        public bool DisableEvents { get; set; }

        public TreeNodeCollection AreaTreeNodes => tree.Nodes;

        public OrgTreeNode SelectedNode
        {
            get => tree.SelectedNode as OrgTreeNode;
            set => tree.SelectedNode = value;
        }

        public void Initialize(MainDocumentClass document)
        {
            mainDocument = document;
            // Removing before adding keeps a single subscription when Initialize is called again
            // with the same document.
            mainDocument.PropertyChanged -= DocumentChanged;
            mainDocument.PropertyChanged += DocumentChanged;
            Rebuild();
        }

        /// <summary>The node of the room with this id, or null.</summary>
        public OrgTreeNode GetNode(uint roomId)
        {
            // Rebuilding first brings the nodes up to date, at the cost of one snapshot comparison
            // when nothing changed; only second-level nodes, where rooms sit, are searched.
            Rebuild();
            return tree.Nodes.Cast<TreeNode>().SelectMany(a => a.Nodes.Cast<OrgTreeNode>())
                .FirstOrDefault(n => n.NodeType == Constants.OrgTreeNodeType.Room && ((RoomModel)n.OrgObject).Id == roomId);
        }

        private void DocumentChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) => Rebuild();

        private void Rebuild()
        {
            var areas = mainDocument.SystemData.Areas.Collection.ToList();
            // Example: area 1 named North with rooms R1 and R2, and area 2 named South with none,
            // give "1North:R1,R2|2South:". Changes outside these ids and names leave the tree as
            // it is.
            var state = string.Join("|", areas.Select(a => a.Id + a.Name + ":" + string.Join(",", a.RoomCollection.Select(r => r.FormattedName))));
            if (state == shown && tree.Nodes.Count > 0) return;
            shown = state;

            // The selection is kept by object and NodeClicked is suppressed while nodes are
            // cleared and re-selected; the earlier DisableEvents value is restored at the end, so
            // a caller's own suppression survives.
            var selected = SelectedNode?.OrgObject;
            var events = DisableEvents;
            DisableEvents = true;
            tree.BeginUpdate();
            tree.Nodes.Clear();
            foreach (AreaModel area in areas)
            {
                var areaNode = new OrgTreeNode(area.Name, Constants.OrgTreeNodeType.Area, area);
                foreach (var room in area.RoomCollection)
                {
                    areaNode.Nodes.Add(new OrgTreeNode(room.FormattedName, Constants.OrgTreeNodeType.Room, room));
                }
                areaNode.Nodes.Add(new OrgTreeNode("<Click To Add Room>", Constants.OrgTreeNodeType.AddRoom, area));
                tree.Nodes.Add(areaNode);
                areaNode.Expand();
            }
            tree.Nodes.Add(new OrgTreeNode("<Click To Add Area>", Constants.OrgTreeNodeType.AddArea, null));
            tree.EndUpdate();
            if (selected != null)
            {
                // Each area node is searched before its children, and add-room nodes are skipped
                // because they carry their area too; when the object is gone, nothing is selected.
                tree.SelectedNode = tree.Nodes.Cast<TreeNode>().SelectMany(a => new[] { a }.Concat(a.Nodes.Cast<TreeNode>()))
                    .FirstOrDefault(n => ((OrgTreeNode)n).OrgObject == selected && ((OrgTreeNode)n).NodeType != Constants.OrgTreeNodeType.AddRoom);
            }
            DisableEvents = events;
        }
    }
}
