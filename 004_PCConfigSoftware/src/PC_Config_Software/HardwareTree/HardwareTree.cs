/*
 * Shows hardware nodes in a TreeView and lets the user rearrange them by drag and drop or delete
 * them from a right-click menu. Initialize must be called with the document before any drag or
 * delete, because the handlers it wires and the Delete action use that document. ItemDrag records
 * the dragged node and builds a drag image with native ImageList calls. DragOver decides per hover
 * node whether a move is allowed and highlights that node. DragDrop detaches the node and merges
 * it under the drop target through the document's hardware collection. Left clicks raise
 * NodeClicked, including a click on empty space with a null node.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PC_Config_Software.App;
using PC_Config_Software.HardwareModels;
using PC_Config_Software.LibraryLoaders;
using PC_Config_Software.LMP;
using PC_Config_Software.Utility;

namespace PC_Config_Software.HardwareTree
{
    public class HardwareTree : TreeView
    {
        private MainDocumentClass mainDocument;
        /// <summary>
        /// Set when a drag starts and cleared after a successful drop; while it is null, DragOver
        /// refuses every drop.
        /// </summary>
        private HardwareNode dragNode;
        /// <summary>
        /// Last node highlighted during a drag, so the selection is only redrawn when the cursor
        /// moves to a different node.
        /// </summary>
        private HardwareNode tempDropNode;

        public delegate void NodeClickedEvent(object o, TreeNodeMouseClickEventArgs e);

        public event NodeClickedEvent NodeClicked;

        private IContainer components;
        private ImageList imageListDrag;
        private ContextMenuStrip contextMenuStrip1;

        public HardwareTree()
        {
            InitializeComponent();
            PC_Config_Software.Utility.NativeMethods.InitCommonControls();
            // The custom sorter sets the order of sibling nodes.
            TreeViewNodeSorter = new NodeSorter();
        }

        public static int GetControllerImageIndex()
        {
            return -1;
        }

        /// <summary>
        /// Drag handlers are attached here rather than in InitializeComponent, so a tree that is
        /// never initialized never reacts to drags.
        /// </summary>
        public void Initialize(MainDocumentClass document)
        {
            mainDocument = document;
            HideSelection = false;
            TabStop = false;
            ItemDrag += TreeViewHardwareExplorer_ItemDrag;
            DragDrop += TreeViewHardwareExplorer_DragDrop;
            DragOver += TreeViewHardwareExplorer_DragOver;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void TreeViewHardwareExplorer_ItemDrag(object sender, ItemDragEventArgs e)
        {
            dragNode = (HardwareNode)e.Item;

            // Buses and LMP modules cannot be moved; the user hears a beep and no drag starts.
            if (dragNode.NodeType == Constants.HardwareNodeType.Bus ||
                dragNode.NodeType == Constants.HardwareNodeType.LMPModule)
            {
                System.Media.SystemSounds.Asterisk.Play();
                return;
            }

            SelectedNode = dragNode;

            imageListDrag.Images.Clear();
            // The image is widened by Indent because the text is drawn at x = Indent, leaving room
            // for an icon at the left.
            imageListDrag.ImageSize = new Size(dragNode.Bounds.Size.Width + Indent, dragNode.Bounds.Height);
            Bitmap bmp = new Bitmap(dragNode.Bounds.Width + Indent, dragNode.Bounds.Height);
            Graphics gfx = Graphics.FromImage(bmp);
            if (GetControllerImageIndex() > -1)
            {
                gfx.DrawImage(ImageLibrary.ImageList16.Images[GetControllerImageIndex()], 0, 0);
            }
            gfx.DrawString(dragNode.Text, Font, new SolidBrush(ForeColor), Indent, 1);
            imageListDrag.Images.Add(bmp);

            Point pZero = PointToClient(MousePosition);

            // The hotspot keeps the image under the cursor where the label was grabbed. For
            // example, cursor X 120, node left 100 and Indent 19 give an offset of 39.
            int dragShare = pZero.X + Indent - dragNode.Bounds.Left;
            int yShare = pZero.Y - dragNode.Bounds.Top;

            // DoDragDrop blocks until the drop completes or is cancelled, so EndDrag runs only
            // after the whole operation.
            if (NativeMethods.ImageList_BeginDrag(imageListDrag.Handle, 0, dragShare, yShare))
            {
                if (dragNode.NodeType == Constants.HardwareNodeType.Bus)
                {
                    DoDragDrop(bmp, DragDropEffects.None);
                }
                else
                {
                    DoDragDrop(bmp, DragDropEffects.Move);
                }

                NativeMethods.ImageList_EndDrag();
            }
        }

        private void TreeViewHardwareExplorer_DragDrop(object sender, DragEventArgs e)
        {
            // The native drag image is hidden before the tree is changed, so it does not paint
            // over the updated nodes.
            NativeMethods.ImageList_DragLeave(Handle);
            HardwareNode newNode = (HardwareNode)GetNodeAt(PointToClient(new Point(e.X, e.Y)));

            // Dropping on the node itself or on its current parent changes nothing. A null target,
            // meaning empty space, is allowed and goes to the top level.
            if ((dragNode != newNode) && (dragNode != newNode?.Parent))
            {
                // Remove it from the tree view.
                if (dragNode.Parent == null)
                {
                    Nodes.Remove(dragNode);
                }
                else
                {
                    dragNode.Parent.Nodes.Remove(dragNode);
                }

                // Put it where it was dropped.
                if ((newNode == null) || (newNode.NodeType == Constants.HardwareNodeType.AddMaster))
                {
                    mainDocument.SystemData.HardwareNodes.MergeHardwareNode(null, dragNode, true);
                }
                else if (Constants.IsAddNode(newNode.NodeType))
                {
                    mainDocument.SystemData.HardwareNodes.MergeHardwareNode(newNode.Parent, dragNode, true);
                }
                else
                {
                    mainDocument.SystemData.HardwareNodes.MergeHardwareNode(newNode, dragNode, true);
                }

                // Clearing dragNode makes any further DragOver events refuse drops until a new
                // drag starts.
                dragNode = null;
                mainDocument.HardwareListChanged();
            }

        }

        private void TreeViewHardwareExplorer_DragOver(object sender, DragEventArgs e)
        {
            Point formP = PointToClient(new Point(e.X, e.Y));
            // Moves the native drag image with the cursor on every DragOver event.
            NativeMethods.ImageList_DragMove(formP.X, formP.Y);

            HardwareNode hoverNode = (HardwareNode)GetNodeAt(PointToClient(new Point(e.X, e.Y)));

            if (dragNode == null)
            {
                e.Effect = DragDropEffects.None;
                return;
            }

	        // dalriRio Devices that sit under another dalriRio Device cannot be moved
	        if (dragNode.NodeType == Constants.HardwareNodeType.DalriRioDevice) {
                // These early returns, like the one for ZENROTRO controllers below, also skip the
                // highlight update at the end.
                if (dragNode.Parent?.NodeType == Constants.HardwareNodeType.DalriRioDevice) {
		            e.Effect = DragDropEffects.None;
                    return;
                }
	        }

            // A ZENROTRO controller over empty space or AddMaster can move. It returns early, so
            // the code below cannot override the Move effect.
            if ((hoverNode == null) || (hoverNode.NodeType == Constants.HardwareNodeType.AddMaster))
            {
                if (dragNode.NodeType == Constants.HardwareNodeType.ZENROTROController)
                {
                    e.Effect = DragDropEffects.Move;
                    return;
                }
            }

            // Starts from None, so the checks below only grant Move; any case they do not match
            // leaves the drop refused.
            e.Effect = DragDropEffects.None;

            if (Constants.IsDevice(dragNode.NodeType))
            {
                if (hoverNode == null)
                {
                    e.Effect = DragDropEffects.None;
                }
                else if (hoverNode.NodeType == Constants.HardwareNodeType.Bus)
                {
                    // A device may land on a bus only when its bus type equals that bus's type.
                    if (dragNode.DataObject.Bus.Equals(((BusModel)hoverNode.DataObject).Bus))
                    {
                        e.Effect = DragDropEffects.Move;
                    }
                }
                else if (Constants.IsAddNode(hoverNode.NodeType))
                {
                    // Each Add placeholder accepts only devices of its own bus type: BACnet, DMX
                    // or dalriRio.
                    if ((dragNode.DataObject.Bus == Constants.BusTypes.BACnet && hoverNode.NodeType == Constants.HardwareNodeType.AddBACnet) ||
                            (dragNode.DataObject.Bus == Constants.BusTypes.DMX && hoverNode.NodeType == Constants.HardwareNodeType.AddDMX) ||
                            (dragNode.DataObject.Bus == Constants.BusTypes.dalriRio && hoverNode.NodeType == Constants.HardwareNodeType.AddDalriRio))
                    {
                        e.Effect = DragDropEffects.Move;
                    }
                }
            }

            if (Constants.IsController(dragNode.NodeType) && hoverNode != null)
            {
                // A controller may land on a top-level ZENROTRO controller, on a bus of its own type,
                // or on an AddController node that is not its own child.
                if (hoverNode.NodeType == Constants.HardwareNodeType.ZENROTROController && hoverNode.Parent == null)
                {
                    e.Effect = DragDropEffects.Move;
                }
                else if (hoverNode.NodeType == Constants.HardwareNodeType.Bus)
                {
                    // Controller data is cast to ControllerModel to read its bus type for the
                    // same-bus check.
                    if (((ControllerModel)dragNode.DataObject).Bus.Equals(((BusModel)hoverNode.DataObject).Bus))
                    {
                        e.Effect = DragDropEffects.Move;
                    }
                }
                else if (hoverNode.NodeType == Constants.HardwareNodeType.AddController && hoverNode.Parent != dragNode)
                {
                    e.Effect = DragDropEffects.Move;
                }
            }

            if (tempDropNode != hoverNode)
            {
                // The drag image is hidden while the selection changes, then shown again, so the
                // highlight repaint does not smear it.
                NativeMethods.ImageList_DragShowNolock(false);
                SelectedNode = hoverNode;
                NativeMethods.ImageList_DragShowNolock(true);
                tempDropNode = hoverNode;
            }
        }

        /// <summary>
        /// Builds the drag image list and a context menu whose only item is Delete.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            imageListDrag = new ImageList(components);
            contextMenuStrip1 = new ContextMenuStrip(components);
            ToolStripMenuItem toolStripMenuItemDelete = new ToolStripMenuItem();
            contextMenuStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // imageListDrag
            // 
            imageListDrag.ColorDepth = ColorDepth.Depth32Bit;
            imageListDrag.ImageSize = new Size(16, 16);
            imageListDrag.TransparentColor = Color.Transparent;
            // 
            // contextMenuStrip1
            // 
            contextMenuStrip1.Items.AddRange(new ToolStripItem[] { toolStripMenuItemDelete });
            contextMenuStrip1.Name = "contextMenuStrip1";
            contextMenuStrip1.Size = new Size(123, 28);
            // 
            // toolStripMenuItemDelete
            // 
            toolStripMenuItemDelete.Name = "toolStripMenuItemDelete";
            toolStripMenuItemDelete.Size = new Size(122, 24);
            toolStripMenuItemDelete.Text = "Delete";
            toolStripMenuItemDelete.Click += ToolStripMenuItemDelete_Click;
            // 
            // HardwareTree
            // 
            AllowDrop = true;
            HideSelection = false;
            LineColor = Color.Black;
            NodeMouseClick += HardwareTree_NodeMouseClick;
            MouseUp += HardwareTree_MouseUp;
            contextMenuStrip1.ResumeLayout(false);
            ResumeLayout(false);

        }

        private void HardwareTree_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Only clicks inside the node's text bounds raise NodeClicked; clicks on the
                // indent or the empty part of the row do not.
                if (e.Node.Bounds.Contains(e.Location))
                {
                    NodeClicked?.Invoke(this, e);
                }
            }
        }

        private void ToolStripMenuItemDelete_Click(object sender, EventArgs e)
        {
            if (SelectedNode != null)
            {
                // Editors are cleared after the delete so none keep showing the removed node.
                mainDocument.SystemData.HardwareNodes.DeleteHardwareNode((HardwareNode)SelectedNode);
                mainDocument.ClearEditors();
            }
        }

        private void HardwareTree_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                HardwareNode getNodeAt = (HardwareNode)GetNodeAt(e.X, e.Y);
                if (getNodeAt != null)
                {
                    // The menu appears only for controllers, for devices the user may delete, and
                    // for LMP modules with an assigned slot; right-clicking any other node does
                    // nothing.
                    if (Constants.IsController(getNodeAt.NodeType))
                    {
                        SelectedNode = getNodeAt;
                        contextMenuStrip1.Show(this, e.Location);
                    }
                    else if (Constants.IsDevice(getNodeAt.NodeType))
                    {
                        // Hide the delete option if the node has not been added
                        if (getNodeAt.NodeType == Constants.HardwareNodeType.DalriRioDevice && !((DalriRioDeviceModel)getNodeAt.DataObject).IsDeletableByUser)
                        {
                            return;
                        }

                        SelectedNode = getNodeAt;
                        contextMenuStrip1.Show(this, e.Location);
                    }
                    else if (getNodeAt.NodeType == Constants.HardwareNodeType.LMPModule &&
                             ((LMPModuleModel)getNodeAt.DataObject).ModuleSlotAssigned)
                    {
                        SelectedNode = getNodeAt;
                        contextMenuStrip1.Show(this, e.Location);
                    }
                }
            }
            else if (e.Button == MouseButtons.Left)
            {
                HardwareNode getNodeAt = (HardwareNode)GetNodeAt(e.X, e.Y);
                
                if (getNodeAt == null)
                {
                    SelectedNode = null;
                    // A null node tells subscribers that the click landed on empty space and
                    // nothing is selected.
                    TreeNodeMouseClickEventArgs args = new TreeNodeMouseClickEventArgs(null, MouseButtons.None, 0, 0, 0);
                    NodeClicked(this, args);
                }
            }
        }
    }
}
