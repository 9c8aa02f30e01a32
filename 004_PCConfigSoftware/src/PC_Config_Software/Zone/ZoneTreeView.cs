/*
 * Shows zones as root nodes of a tree, with the outputs assigned to each zone as child nodes, and
 * keeps the embedded zone editor bound to the selected zone. The control listens to the document's
 * PropertyChanged event. While the control is hidden, relevant events only mark the tree as stale,
 * and the tree is rebuilt the next time VisibleChanged reports it visible. Dropping an output onto
 * a zone, or onto one of that zone's outputs, gives the output that zone's id, and the Remove menu
 * sets an output's ZoneId to 65535. New zones come from a reused WPF window whose callback inserts
 * nodes in id order, and a zone is deleted only after a Yes answer to a confirmation box. A
 * document must be supplied through MainDocument or Initialize before the tree can be built or
 * edited.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using GalaSoft.MvvmLight;
using LanguageExt;
using PC_Config_Software.App;
using PC_Config_Software.Outputs.ViewModel;
using PC_Config_Software.Utility;
using PC_Config_Software.Zone.View;
using PC_Config_Software.Zone.ViewModel;

namespace PC_Config_Software.Zone
{
    /// <summary>
    /// Each root node's Tag is a ZoneModel and each child node's Tag is an OutputViewModel. The
    /// handlers below choose their action by comparing Tag.GetType() with these two exact types.
    /// </summary>
    public class ZoneTreeView : UserControl
    {
        /// <summary>
        /// Starts true, so the first time the control becomes visible with a document, the tree is
        /// built. It is set again whenever a relevant document event arrives while the control is
        /// hidden.
        /// </summary>
        private bool needUpdating = true;

        private MainDocumentClass mainDocument;
        /// <summary>
        /// The node whose title EditZoneControl1_PropertyChanged rewrites when the bound zone's
        /// name or comment changes. ShowZoneEditor sets it.
        /// </summary>
        private TreeNode lastEditedTreeNode;

        /// <summary>
        /// Created on first use and reused afterwards. Keyboard interop lets the WPF window get key
        /// input while shown modelessly from Windows Forms.
        /// Made on first read, kept as an object and made by an instance method (a lambda's cached
        /// delegate would be a static field): Mono refuses a class with a field of a WPF type, and
        /// a method that names one, and the page must load where WPF does not.
        /// </summary>
        private object newZoneIdWindow;
        private Lazy<NewZoneIdWindow> NewZoneIdWindow => (Lazy<NewZoneIdWindow>)(newZoneIdWindow ?? (newZoneIdWindow =
            new Lazy<NewZoneIdWindow>(CreateNewZoneIdWindow)));

        /// <summary>
        /// An instance method rather than a lambda, for the reason given in the summary above.
        /// EnableModelessKeyboardInterop is called once, on the single window the Lazy creates.
        /// </summary>
        private NewZoneIdWindow CreateNewZoneIdWindow()
        {
            var w = new NewZoneIdWindow();
            ElementHost.EnableModelessKeyboardInterop(w);
            return w;
        }

        public ZoneTreeView()
        {
            InitializeComponent();
            DisableEvents = false;
        }

        public bool DisableEvents { get; set; }

        /// <summary>
        /// Returns the live root collection, so changes made by a caller show up in the tree at
        /// once.
        /// </summary>
        public TreeNodeCollection ZoneTreeNodes => treeView1.Nodes;


        /// <summary>
        /// Setting this through TreeView makes WinForms raise AfterSelect, which rebinds the zone
        /// editor to the new node's zone.
        /// </summary>
        public TreeNode SelectedNode
        {
            get => treeView1.SelectedNode;
            set => treeView1.SelectedNode = value;
        }

        public MainDocumentClass MainDocument
        {
            get => mainDocument;

            // Detaches the handler from the previous document before attaching it to the new one,
            // so only one document at a time drives this control. A null value just detaches.
            set
            {
                if (mainDocument != null)
                {
                    mainDocument.PropertyChanged -= DocumentChanged;
                }

                mainDocument = value;

                if (mainDocument != null)
                {
                    mainDocument.PropertyChanged += DocumentChanged;
                }
            }
        }

        /// <summary>
        /// Writes the field directly instead of going through the MainDocument setter, so no
        /// earlier subscription is removed first.
        /// </summary>
        public void Initialize(MainDocumentClass document)
        {
            mainDocument = document;
            mainDocument.PropertyChanged += DocumentChanged;
        }

        /// <summary>
        /// Only hardware changes and the three named events matter here. While the control is
        /// visible, only "ChangeZoneId" rebuilds the tree at once. The other events are acted on
        /// only when they arrive while the control is hidden, through needUpdating.
        /// </summary>
        protected void DocumentChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Constants.IsHardwareChange(e.PropertyName) ||
            e.PropertyName.Equals("EVENT_OUTPUTS_UPDATED") ||
            e.PropertyName.Equals("EVENT_ZONES_UPDATED") ||
            e.PropertyName.Equals("ChangeZoneId"))
            {
                if (!Visible)
                {
                    needUpdating = true;
                    return;
                }

                if (e.PropertyName.Equals("ChangeZoneId"))
                {
                    BuildZoneTree();
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole tree from the document. Zones with Id 65535 are left out. GroupJoin
        /// gives each remaining zone the outputs whose ZoneId equals its Id, and a zone with no
        /// outputs still gets a node with no children. Outputs whose ZoneId matches no listed zone
        /// do not appear. Roots follow the order of the zone collection.
        /// </summary>
        private void BuildZoneTree()
        {
            try
            {
                if (MainDocument != null)
                {
                    // BeginUpdate and EndUpdate stop the control from redrawing after every one of
                    // the many node insertions.
                    treeView1.BeginUpdate();
                    treeView1.Nodes.Clear();

                    var nodes = mainDocument.SystemData.Zones.Collection
                                            .Where(z => z.Id != 65535u)
                                            .GroupJoin(mainDocument.SystemData.Outputs.Collection,
                                                       z => z.Id,
                                                       o => o.ZoneId,
                                                       (z, gj) => new {z, gj})
                                            .Select(a => new {a, node = BuildZoneTreeNode(a.z)})
                                            .Select(a => new
                                                         {
                                                             a.node, 
                                                             outputs = a.a.gj
                                                                        .Select(BuildOutputTreeNode).ToArray()
                                                         }).ToArray();

                    // Children are attached before the roots are added to the tree, so each
                    // AddRange call adds a whole group at once.
                    foreach (var item in nodes)
                    {
                        item.node.Nodes.AddRange(item.outputs);
                    }

                    treeView1.Nodes.AddRange(nodes.Select(s => s.node).ToArray());
                }

                treeView1.ExpandAll();
            }
            finally
            {
                treeView1.EndUpdate();
            }
        }
        /// <summary>
        /// Rebuilds only when an event was missed while the control was hidden, but refreshes the
        /// editor's attributes on every showing.
        /// </summary>
        private void OnVisibleChanged(object sender, EventArgs e)
        {
            if ((sender != null) && (MainDocument != null))
            {
                var control = (Control) sender;
                if (control.Visible)
                {
                    if (needUpdating)
                    {
                        needUpdating = false;
                        BuildZoneTree();
                    }

                    editZoneControl1.UpdateAttributes();
                }
            }
        }

        /// <summary>
        /// The drag carries the TreeNode itself. This tree's DragEnter accepts only OutputViewModel
        /// data, so a node dragged from here can only be dropped on a target that accepts TreeNode
        /// data.
        /// </summary>
        private void OnTreeView1ItemDrag(object sender, ItemDragEventArgs e)
        {
            DoDragDrop(e.Item, DragDropEffects.Move);
        }

        private void OnTreeView1DragEnter(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(typeof(OutputViewModel)))
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            e.Effect = DragDropEffects.Move;
        }

        /// <summary>
        /// A drop onto a zone node, or onto an output node whose parent is a zone, sets the
        /// output's ZoneId to that zone's Id and adds a new child node for it. A drop anywhere else
        /// changes nothing. The editor is rebound only when the node under the cursor is the
        /// selected one, so that it reflects the zone that just changed.
        /// </summary>
        private void OnTreeView1DragDrop(object sender, DragEventArgs e)
        {
            ZoneModel changedZone = null;
            if (e.Data.GetDataPresent(typeof(OutputViewModel)))
            {
                // The drag event reports screen coordinates, and GetNodeAt needs client
                // coordinates.
                Point loc = ((TreeView) sender).PointToClient(new Point(e.X, e.Y));
                TreeNode destNode = ((TreeView) sender).GetNodeAt(loc);
                var srcOutput = (OutputViewModel) e.Data.GetData(typeof(OutputViewModel));

                if (srcOutput != null && destNode != null)
                {
                    if (destNode.Tag.GetType() == typeof(ZoneModel))
                    {
                        changedZone = (ZoneModel) destNode.Tag;
                        srcOutput.ZoneId = changedZone.Id;
                        destNode.Nodes.Add(BuildOutputTreeNode(srcOutput));
                    }
                    else if (destNode.Tag.GetType() == typeof(OutputViewModel) &&
                             destNode.Parent != null &&
                             destNode.Parent.Tag.GetType() == typeof(ZoneModel))
                    {
                        changedZone = (ZoneModel) destNode.Parent.Tag;
                        srcOutput.ZoneId = changedZone.Id;
                        destNode.Parent.Nodes.Add(BuildOutputTreeNode(srcOutput));
                    }

                    destNode.Expand();

                    if (destNode.IsSelected)
                    {
                        if (changedZone != null && mainDocument != null)
                        {
                            editZoneControl1.SetBinding(changedZone, mainDocument);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For example, Id 12, Name "Lobby" and Comment "East" give "12 - Lobby (East)". With an
        /// empty comment the title is "12 - Lobby". The Name key is the id as text.
        /// EditZoneControl1_PropertyChanged builds the same title and must match this format.
        /// </summary>
        static private TreeNode BuildZoneTreeNode(ZoneModel zone)
        {
            TreeNode node;
            if (!string.IsNullOrEmpty(zone.Comment))
            {
                node = new TreeNode
                {
                    Name = zone.Id.ToString(),
                    Text = zone.Id + " - " + zone.Name + " (" + zone.Comment + ")",
                    Tag = zone
                };
            }
            else
            {
                node = new TreeNode
                {
                    Name = zone.Id.ToString(),
                    Text = zone.Id + " - " + zone.Name,
                    Tag = zone
                };
            }

            // Image index 0 is the first image in imageList1, keyed "Icon_ZoneB.png".
            node.ImageIndex = 0;
            node.SelectedImageIndex = 0;
            node.NodeFont = WinFormFonts.SmallBoldFont;
            return node;
        }

        /// <summary>
        /// For example, HotelNumber 3, DeviceName "Amp" and Name "Out1" give "(3) Amp - Out1".
        /// Image index 1 is the "Icon_OutputB.png" image.
        /// </summary>
        static private TreeNode BuildOutputTreeNode(OutputViewModel output)
        {
            var node = new TreeNode
            {
                Name = output.Name,
                Text = "(" + output.HotelNumber + ") " + output.DeviceName + " - " + output.Name,
                Tag = output
            };

            node.ImageIndex = 1;
            node.SelectedImageIndex = 1;
            node.NodeFont = WinFormFonts.SmallFont;
            return node;
        }

        private void OnMnuDeleteZoneClick(object sender, EventArgs e)
        {
            DeleteZone();
        }

        /// <summary>
        /// Right-clicking first selects the node under the pointer, which fires AfterSelect and
        /// rebinds the editor, and only then opens the menu that matches the node's Tag type.
        /// </summary>
        private void OnTreeView1MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                Point mousePos = new Point(e.X, e.Y);
                TreeNode node = treeView1.GetNodeAt(mousePos);

                if (node != null)
                {
                    treeView1.SelectedNode = node;
                    if (node.Tag.GetType() == typeof(ZoneModel))
                    {
                        mnuZone.Show(treeView1, mousePos);
                    }
                    else if (node.Tag.GetType() == typeof(OutputViewModel))
                    {
                        mnuOutput.Show(treeView1, mousePos);
                    }
                }
            }
        }

        /// <summary>
        /// Removing the handler before adding it keeps exactly one subscription, however many times
        /// a node is selected.
        /// </summary>
        private void ShowZoneEditor(TreeNode node)
        {
            lastEditedTreeNode = node;
            var editZone = (ZoneModel) node.Tag;

            editZoneControl1.SetBinding(editZone, mainDocument);

            editZoneControl1.PropertyChanged -= EditZoneControl1_PropertyChanged;
            editZoneControl1.PropertyChanged += EditZoneControl1_PropertyChanged;
        }

        /// <summary>
        /// Recomputes the node title in the same format as BuildZoneTreeNode. It assigns the title
        /// only when it differs, which avoids repainting the node on edits that leave the title
        /// unchanged.
        /// </summary>
        private void EditZoneControl1_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender.GetType() == typeof(EditZoneControl))
            {
                var editZone = ((EditZoneControl) sender).Zone;
                string nodeTitle;

                if (!string.IsNullOrEmpty(editZone.Comment))
                {
                    nodeTitle = editZone.Id + " - " + editZone.Name + " (" + editZone.Comment + ")";
                }
                else
                {
                    nodeTitle = editZone.Id + " - " + editZone.Name;
                }


                if (lastEditedTreeNode.Text != nodeTitle)
                {
                    lastEditedTreeNode.Text = nodeTitle;
                }
            }
        }

        /// <summary>
        /// Setting ZoneId to 65535 detaches the output from every zone, because BuildZoneTree never
        /// shows a zone with that id. HardwareListChanged then notifies the rest of the program.
        /// </summary>
        private void OnRemoveToolStripMenuItemClick(object sender, EventArgs e)
        {
            if (treeView1.SelectedNode.Tag.GetType() == typeof(OutputViewModel))
            {
                ((OutputViewModel)treeView1.SelectedNode.Tag).ZoneId = 65535u;
                treeView1.SelectedNode.Parent.Nodes.Remove(treeView1.SelectedNode);
                mainDocument.HardwareListChanged();
            }
        }

        private void OnButtonExpandClick(object sender, EventArgs e)
        {
            treeView1.ExpandAll();
        }

        private void OnButtonCollapseClick(object sender, EventArgs e)
        {
            treeView1.CollapseAll();
        }

        /// <summary>
        /// Each click replaces the DataContext of the one shared window with a fresh view model.
        /// That view model holds the existing ids, cast to ushort, and a callback that runs when
        /// new zones are confirmed.
        /// </summary>
        private void OnButtonAddClick(object sender, EventArgs e)
        {
            NewZoneIdWindow.Value.DataContext = new NewZoneIdViewModel(
                mainDocument.SystemData.Zones.Collection.Map(s => (ushort)s.Id).ToSeq(),
                vm =>
                {
                    try
                    {
                        treeView1.BeginUpdate();
                        var index = 0;
                        ZoneModel newZone = null;
                        TreeNode node = null;
                        // Yields ids that are not already in use, starting from StartingZoneId,
                        // and takes at most NumberToCreate of them.
                        foreach (var num in Utility.Extensions.NextUShorts(s => !vm.ExistingZoneIds.Contains(s), 
                                                         vm.StartingZoneId, true, 1, 65535)
                                                         .Take((int)vm.NumberToCreate))
                        {
                            newZone = new ZoneModel((uint)num.Value, string.Empty);
                            mainDocument.SystemData.Zones.AddZone(newZone, false);

                            // Index is kept across iterations, so each search resumes at the
                            // previous insertion point. For example, with roots 1, 2, 5 and new
                            // ids 3 and 4: id 3 stops at index 2 (node 5) and is inserted there;
                            // id 4 then passes node 3 and stops at index 3 (node 5).
                            while (index < treeView1.Nodes.Count)
                            {
                                if (((ZoneModel) treeView1.Nodes[index].Tag).Id > newZone.Id)
                                {
                                    break;
                                }

                                // Pumps the message loop every 500 nodes scanned, so the window
                                // keeps responding during long scans of large trees.
                                if (index % 500 == 0)
                                {
                                    Application.DoEvents();
                                }

                                index++;
                            }

                            node = BuildZoneTreeNode(newZone);
                            treeView1.Nodes.Insert(index, node);
                        }

                        // Only the last zone created is selected, bound to the editor and scrolled
                        // into view. If no id was produced, nothing is selected and no event is
                        // raised.
                        if (newZone != null && node != null)
                        {
                            treeView1.SelectedNode = node;
                            editZoneControl1.SetBinding(newZone, mainDocument);
                            node.EnsureVisible();
                            ((ObservableObject)mainDocument.SystemData.Zones).RaisePropertyChanged("EVENT_ZONES_UPDATED");
                        }
                    }
                    finally
                    {
                        treeView1.EndUpdate();
                    }
                });

            // Puts the window's top-left corner at the Add button's lower-left corner in screen
            // coordinates. Show opens the window without blocking, so this method returns before
            // the callback runs.
            NewZoneIdWindow.Value.Left = buttonAdd.PointToScreen(Point.Empty).X;
            NewZoneIdWindow.Value.Top = buttonAdd.PointToScreen(Point.Empty).Y + buttonAdd.Height;
            NewZoneIdWindow.Value.Show();
        }

        private void OnButton1Click(object sender, EventArgs e)
        {
            DeleteZone();
        }

        /// <summary>
        /// Acts only when a zone node is selected. The zone is removed from the document first and
        /// then its node is removed from the tree, with no rebuild.
        /// </summary>
        private void DeleteZone()
        {
            if (treeView1.SelectedNode != null &&
            treeView1.SelectedNode.Tag.GetType() == typeof(ZoneModel))
            {
                var zoneToDelete = (ZoneModel) treeView1.SelectedNode.Tag;

                if (System.Windows.MessageBox.Show($@"Are you sure you sure you want to delete {zoneToDelete.Name}?", 
                    @"Delete Confirmation", 
                    System.Windows.MessageBoxButton.YesNo,
                    System.Windows.MessageBoxImage.Question) ==
                    System.Windows.MessageBoxResult.Yes)
                {
                    mainDocument.SystemData.DeleteZone(zoneToDelete);
                    treeView1.Nodes.Remove(treeView1.SelectedNode);
                }

            }

        }

        /// <summary>
        /// Selecting an output node edits its parent zone, so the editor always shows a zone.
        /// </summary>
        private void OnTreeView1AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (SelectedNode != null)
            {
                if (SelectedNode.Tag.GetType() == typeof(OutputViewModel))
                {
                    ShowZoneEditor(SelectedNode.Parent);
                }
                else
                {
                    ShowZoneEditor(SelectedNode);
                }
            }
        }


        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Frees the components container, which holds the image list and both context menus,
            // before the base class disposes the child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }



        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ZoneTreeView));
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.labelEditor = new System.Windows.Forms.Label();
            this.buttonExpand = new System.Windows.Forms.Button();
            this.buttonCollapse = new System.Windows.Forms.Button();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.mnuZone = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuDeleteZone = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuOutput = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.removeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editZoneControl1 = new PC_Config_Software.Zone.EditZoneControl();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.mnuZone.SuspendLayout();
            this.mnuOutput.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeView1
            // 
            this.treeView1.AllowDrop = true;
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView1.Font = global::PC_Config_Software.App.WinFormFonts.MediumFont;
            this.treeView1.HideSelection = false;
            this.treeView1.ImageIndex = 0;
            this.treeView1.ImageList = this.imageList1;
            this.treeView1.Location = new System.Drawing.Point(3, 160);
            this.treeView1.Name = "treeView1";
            this.treeView1.SelectedImageIndex = 0;
            this.treeView1.Size = new System.Drawing.Size(682, 399);
            this.treeView1.TabIndex = 0;
            this.treeView1.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.OnTreeView1ItemDrag);
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.OnTreeView1AfterSelect);
            this.treeView1.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnTreeView1DragDrop);
            this.treeView1.DragEnter += new System.Windows.Forms.DragEventHandler(this.OnTreeView1DragEnter);
            this.treeView1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnTreeView1MouseUp);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "Icon_ZoneB.png");
            this.imageList1.Images.SetKeyName(1, "Icon_OutputB.png");
            this.imageList1.Images.SetKeyName(2, "Fresco-Studio_Line-Item_Icon_Zone2.png");
            this.imageList1.Images.SetKeyName(3, "Fresco-Studio_Line-Item_Icon_Output2.png");
            this.imageList1.Images.SetKeyName(4, "Fresco-Studio_Line-Item_Icon_Zone.png");
            this.imageList1.Images.SetKeyName(5, "Fresco-Studio_Line-Item_Icon_Output.png");
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.treeView1, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.editZoneControl1, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(688, 588);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.AutoSize = true;
            this.tableLayoutPanel2.BackColor = System.Drawing.Color.Black;
            this.tableLayoutPanel2.ColumnCount = 7;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.Controls.Add(this.labelEditor, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.buttonExpand, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this.buttonCollapse, 3, 0);
            this.tableLayoutPanel2.Controls.Add(this.buttonAdd, 5, 0);
            this.tableLayoutPanel2.Controls.Add(this.button1, 6, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.ForeColor = System.Drawing.Color.White;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 2;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(682, 70);
            this.tableLayoutPanel2.TabIndex = 5;
            // 
            // labelEditor
            // 
            this.labelEditor.AutoSize = true;
            this.labelEditor.BackColor = System.Drawing.Color.Black;
            this.labelEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelEditor.Font = global::PC_Config_Software.App.WinFormFonts.Header5BoldFont;
            this.labelEditor.ForeColor = System.Drawing.Color.White;
            this.labelEditor.Location = new System.Drawing.Point(0, 0);
            this.labelEditor.Margin = new System.Windows.Forms.Padding(0);
            this.labelEditor.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.labelEditor.Name = "labelEditor";
            this.tableLayoutPanel2.SetRowSpan(this.labelEditor, 2);
            this.labelEditor.Size = new System.Drawing.Size(66, 70);
            this.labelEditor.TabIndex = 0;
            this.labelEditor.Text = "Zone Editor";
            this.labelEditor.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // buttonExpand
            // 
            this.buttonExpand.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonExpand.Font = global::PC_Config_Software.App.WinFormFonts.ExtraSmallFont;
            this.buttonExpand.Image = global::PC_Config_Software.Properties.Resources.Icon_Expand40x30;
            this.buttonExpand.Location = new System.Drawing.Point(387, 5);
            this.buttonExpand.Margin = new System.Windows.Forms.Padding(5);
            this.buttonExpand.Name = "buttonExpand";
            this.buttonExpand.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.buttonExpand.Size = new System.Drawing.Size(60, 60);
            this.buttonExpand.TabIndex = 1;
            this.buttonExpand.Text = "Expand";
            this.buttonExpand.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.buttonExpand.UseVisualStyleBackColor = false;
            this.buttonExpand.Click += new System.EventHandler(this.OnButtonExpandClick);
            // 
            // buttonCollapse
            // 
            this.buttonCollapse.Font = global::PC_Config_Software.App.WinFormFonts.ExtraSmallFont;
            this.buttonCollapse.Image = global::PC_Config_Software.Properties.Resources.Icon_Collapse40x30;
            this.buttonCollapse.Location = new System.Drawing.Point(457, 5);
            this.buttonCollapse.Margin = new System.Windows.Forms.Padding(5);
            this.buttonCollapse.Name = "buttonCollapse";
            this.buttonCollapse.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.buttonCollapse.Size = new System.Drawing.Size(60, 60);
            this.buttonCollapse.TabIndex = 2;
            this.buttonCollapse.Text = "Collapse";
            this.buttonCollapse.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.buttonCollapse.UseVisualStyleBackColor = false;
            this.buttonCollapse.Click += new System.EventHandler(this.OnButtonCollapseClick);
            // 
            // buttonAdd
            // 
            this.buttonAdd.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.buttonAdd.Font = global::PC_Config_Software.App.WinFormFonts.ExtraSmallFont;
            this.buttonAdd.Image = global::PC_Config_Software.Properties.Resources.Icon_Sequence_Plus40x30;
            this.buttonAdd.Location = new System.Drawing.Point(547, 5);
            this.buttonAdd.Margin = new System.Windows.Forms.Padding(5);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.buttonAdd.Size = new System.Drawing.Size(60, 60);
            this.buttonAdd.TabIndex = 2;
            this.buttonAdd.Text = "Add";
            this.buttonAdd.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.buttonAdd.UseVisualStyleBackColor = false;
            this.buttonAdd.Click += new System.EventHandler(this.OnButtonAddClick);
            // 
            // button1
            // 
            this.button1.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.button1.Font = global::PC_Config_Software.App.WinFormFonts.ExtraSmallFont;
            this.button1.Image = global::PC_Config_Software.Properties.Resources.Icon_Sequence_X40x30;
            this.button1.Location = new System.Drawing.Point(617, 5);
            this.button1.Margin = new System.Windows.Forms.Padding(5);
            this.button1.Name = "button1";
            this.button1.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.button1.Size = new System.Drawing.Size(60, 60);
            this.button1.TabIndex = 3;
            this.button1.Text = "Delete";
            this.button1.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.button1.UseVisualStyleBackColor = false;
            this.button1.Click += new System.EventHandler(this.OnButton1Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Black;
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Location = new System.Drawing.Point(3, 562);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(682, 26);
            this.label1.TabIndex = 6;
            this.label1.Text = "Left click on zone to edit, right click to delete.  Drag outputs from unassigned " +
    "list to zone to assign them.  To unassign, drag the output from the zone to the" +
    " unassigned list.\r\n";
            // 
            // mnuZone
            // 
            this.mnuZone.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuDeleteZone});
            this.mnuZone.Name = "mnuTextFile";
            this.mnuZone.Size = new System.Drawing.Size(138, 26);
            // 
            // mnuDeleteZone
            // 
            this.mnuDeleteZone.Name = "mnuDeleteZone";
            this.mnuDeleteZone.Size = new System.Drawing.Size(137, 22);
            this.mnuDeleteZone.Text = "Delete Zone";
            this.mnuDeleteZone.Click += new System.EventHandler(this.OnMnuDeleteZoneClick);
            // 
            // mnuOutput
            // 
            this.mnuOutput.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.removeToolStripMenuItem});
            this.mnuOutput.Name = "mnuOutput";
            this.mnuOutput.Size = new System.Drawing.Size(118, 26);
            // 
            // removeToolStripMenuItem
            // 
            this.removeToolStripMenuItem.Name = "removeToolStripMenuItem";
            this.removeToolStripMenuItem.Size = new System.Drawing.Size(117, 22);
            this.removeToolStripMenuItem.Text = "Remove";
            this.removeToolStripMenuItem.Click += new System.EventHandler(this.OnRemoveToolStripMenuItemClick);
            // 
            // editZoneControl1
            // 
            this.editZoneControl1.AutoSize = true;
            this.editZoneControl1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.editZoneControl1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(33)))), ((int)(((byte)(33)))));
            this.editZoneControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.editZoneControl1.Location = new System.Drawing.Point(3, 76);
            this.editZoneControl1.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.editZoneControl1.Name = "editZoneControl1";
            this.editZoneControl1.Padding = new System.Windows.Forms.Padding(0, 5, 0, 5);
            this.editZoneControl1.Size = new System.Drawing.Size(682, 81);
            this.editZoneControl1.TabIndex = 7;
            this.editZoneControl1.Zone = null;
            // 
            // ZoneTreeView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "ZoneTreeView";
            this.Size = new System.Drawing.Size(688, 588);
            this.VisibleChanged += new System.EventHandler(this.OnVisibleChanged);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.mnuZone.ResumeLayout(false);
            this.mnuOutput.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Holds zone root nodes and output child nodes. It accepts drops, and its event handlers
        /// are wired in InitializeComponent.
        /// </summary>
        private System.Windows.Forms.TreeView treeView1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button buttonAdd;
        protected System.Windows.Forms.Label labelEditor;
        private System.Windows.Forms.Button buttonExpand;
        private System.Windows.Forms.Button buttonCollapse;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ContextMenuStrip mnuZone;
        private System.Windows.Forms.ToolStripMenuItem mnuDeleteZone;
        private System.Windows.Forms.ContextMenuStrip mnuOutput;
        private System.Windows.Forms.ToolStripMenuItem removeToolStripMenuItem;
        private System.Windows.Forms.Button button1;
        /// <summary>
        /// Edits the zone chosen in the tree. Its PropertyChanged event keeps the selected node's
        /// title current.
        /// </summary>
        private EditZoneControl editZoneControl1;
        private System.Windows.Forms.ImageList imageList1;
    }
}
