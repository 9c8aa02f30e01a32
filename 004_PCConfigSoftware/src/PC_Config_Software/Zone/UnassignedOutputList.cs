/*
 * A WinForms control that shows, in a read-only grid, every output whose ZoneId equals 65535,
 * meaning it belongs to no zone. Setting MainDocument subscribes to its PropertyChanged; a
 * hardware change or an outputs-updated notice rebuilds the list at once if the control is
 * visible, and otherwise sets needsUpdating so OnVisibleChanged rebuilds it when shown. Grid rows
 * can be dragged out, and tree nodes dropped in from a zone are marked unassigned again.
 * MainDocument must be set before any rebuild, since ProcessList reads its SystemData.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Core;
using MoreLinq.Extensions;
using PC_Config_Software.App;
using PC_Config_Software.CustomControls;
using PC_Config_Software.Outputs.ViewModel;
using PC_Config_Software.Utility;
using static PC_Config_Software.App.WinFormFonts;
using static PC_Config_Software.Utility.Constants;

namespace PC_Config_Software.Zone {
    public class UnassignedOutputList : UserControl {
        /// <summary>
        /// ZoneId value meaning "in no zone"; ProcessList filters on it and RemoveItem writes it.
        /// </summary>
        private const uint UnassignedZoneId = 65535u;

        private SortableBindingList<OutputViewModel> outputs;
        private BindingSource outputModelBindingSource;
        private MainDocumentClass mainDocument;
        private Label label1;
        private IContainer components;
        protected DataGridView dataGridView1;
        private TableLayoutPanel tableLayoutPanel1;
        private Label labelTitle;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private DataGridViewDisableComboBoxColumn dataGridViewDisableComboBoxColumn1;
        private DataGridViewTextBoxColumn numberDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn DeviceName;
        private DataGridViewTextBoxColumn OutputType;
        private DataGridViewTextBoxColumn nameDataGridViewTextBoxColumn;

        public UnassignedOutputList() {
            InitializeComponent();
            Title = "Unassigned Outputs";
            outputs = new SortableBindingList<OutputViewModel>();
        }

        public string Title {
            get => labelTitle.Text;
            set => labelTitle.Text = value;
        }

        public MainDocumentClass MainDocument {
            get => mainDocument;
            // Detaching from the previous document first stops an old document from still
            // triggering rebuilds; assigning null only detaches.
            set {
                if (mainDocument != null) {
                    mainDocument.PropertyChanged -= DocumentChanged;
                }

                mainDocument = value;
                if (mainDocument != null) {
                    mainDocument.PropertyChanged += DocumentChanged;
                }
            }
        }

        /// <summary>
        /// Replaces the whole list rather than editing it: filters all outputs by the unassigned
        /// ZoneId, rebinds the grid and clears the pending flag.
        /// </summary>
        protected void ProcessList() {
            outputs = new SortableBindingList<OutputViewModel>(
                MainDocument.SystemData.Outputs.Collection.Where(output => output.ZoneId == UnassignedZoneId).ToList());
            outputModelBindingSource.DataSource = outputs;
            dataGridView1.Refresh();
            needsUpdating = false;
        }

        /// <summary>
        /// While hidden only the flag is set, so many notifications cost a single rebuild when the
        /// control is shown.
        /// </summary>
        protected void DocumentChanged(object sender, PropertyChangedEventArgs e) {
            if (Constants.IsHardwareChange(e.PropertyName) || e.PropertyName.Equals("EVENT_OUTPUTS_UPDATED")) {
                if (Visible) {
                    ProcessList();
                }
                else {
                    needsUpdating = true;
                }
            }
        }

        /// <summary>
        /// Acts only on a node whose parent's Tag is exactly a ZoneModel; a top-level node is
        /// ignored. The node leaves the tree first, then its output is marked unassigned and the
        /// list is rebuilt so it appears here.
        /// </summary>
        protected void RemoveItem(TreeNode a) {
            if (a.Parent != null && a.Parent.Tag.GetType() == typeof(ZoneModel)) {
                a.Parent.Nodes.Remove(a);
                var tag = a.Tag;
                if (tag.GetType() == typeof(OutputViewModel)) {
                    var myNode = (OutputViewModel)tag;
                    myNode.ZoneId = UnassignedZoneId;
                    ProcessList();
                }
            }
        }

        #region Drag Logic

        /// <summary>
        /// ProcessList runs again even when RemoveItem ignored the node, so every accepted drop
        /// refreshes the grid.
        /// </summary>
        private void DataGridView1_DragDrop(object sender, DragEventArgs e) {
            if (!e.Data.GetDataPresent(typeof(TreeNode))) {
                return;
            }


            var treeNode = (TreeNode)e.Data.GetData(typeof(TreeNode));

            if (treeNode != null) {
                RemoveItem(treeNode);
                ProcessList();
            }
        }

        /// <summary>
        /// Move is offered only for a TreeNode whose Tag is exactly an OutputViewModel; without
        /// TreeNode data the handler returns and the effect is left as it was.
        /// </summary>
        private void DataGridView1_DragEnter(object sender, DragEventArgs e) {
            if (!e.Data.GetDataPresent(typeof(TreeNode))) {
                return;
            }

            var dataNode = (TreeNode)e.Data.GetData(typeof(TreeNode));

            if (dataNode.GetType() == typeof(TreeNode)) {
                if (dataNode.Tag.GetType() == typeof(OutputViewModel)) {
                    e.Effect = DragDropEffects.Move;
                }
                else {
                    e.Effect = DragDropEffects.None;
                }
            }
            else {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Dragging starts once the left button is held and the pointer leaves the box set at mouse
        /// down; the row is dropped from this list only if the target reports Move.
        /// </summary>
        private void DataGridView1_MouseMove(object sender, MouseEventArgs e) {
            if (rowIndexFromMouseDown != -1 && (e.Button & MouseButtons.Left) == MouseButtons.Left &&
                dragBoxFromMouseDown != Rectangle.Empty &&
                dragBoxFromMouseDown.Contains(e.X, e.Y) == false) {
                var output = (OutputViewModel)dataGridView1.Rows[rowIndexFromMouseDown].DataBoundItem;

                if (dataGridView1.DoDragDrop(output, DragDropEffects.Move) == DragDropEffects.Move) {
                    outputs.Remove(output);
                }
            }
        }

        private void DataGridView1_MouseDown(object sender, MouseEventArgs e) {
            // HitTest gives -1 on headers or empty space, which turns off dragging for that press.
            rowIndexFromMouseDown = dataGridView1.HitTest(e.X, e.Y).RowIndex;
            if (rowIndexFromMouseDown != -1) {
                var dragSize = SystemInformation.DragSize;

                // Box centred on the press point: with a 4x4 drag size at (100,50) it spans
                // (98,48) to (102,52), so smaller moves start no drag.
                dragBoxFromMouseDown = new Rectangle(
                    new Point(e.X - (dragSize.Width / 2),
                        e.Y - (dragSize.Height / 2)), dragSize);
            }
            else {
                dragBoxFromMouseDown = Rectangle.Empty;
            }
        }

        #endregion

        private void OnDataGridView1CellFormatting(object sender, DataGridViewCellFormattingEventArgs e) {
            if (e.ColumnIndex == dataGridView1.Columns["OutputType"].Index) {
                // The cast expects OutputType values to be OutputTypeEnum; the cell then shows the
                // enum's description text.
                var outputType = (OutputTypeEnum)e.Value;
                e.Value = EnumUtils.GetDescription(outputType);
            }
        }

        private void OnVisibleChanged(object sender, EventArgs e) {
            // Catches up on a rebuild that was deferred while the control was hidden.
            if (Visible && needsUpdating) {
                ProcessList();
            }
        }

        private Rectangle dragBoxFromMouseDown;
        private int rowIndexFromMouseDown;
        private bool needsUpdating;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// With AutoGenerateColumns false, the grid shows only the four columns passed to AddRange;
        /// the BindingSource holds just the OutputViewModel type until ProcessList assigns a list.
        /// </summary>
        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            var dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            var dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            dataGridView1 = new System.Windows.Forms.DataGridView();
            numberDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            DeviceName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            OutputType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            nameDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            outputModelBindingSource = new System.Windows.Forms.BindingSource(components);
            label1 = new System.Windows.Forms.Label();
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            labelTitle = new System.Windows.Forms.Label();
            dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            dataGridViewDisableComboBoxColumn1 = new PC_Config_Software.CustomControls.DataGridViewDisableComboBoxColumn();
            dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)dataGridView1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)outputModelBindingSource).BeginInit();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // dataGridView1
            // 
            dataGridView1.AllowDrop = true;
            // The outputs have no parameterless constructor, so .NET shows no new-row line; Mono
            // shows one, whose empty Output Type cell CellFormatting cannot read.
            dataGridView1.AllowUserToAddRows = false;
            dataGridView1.AutoGenerateColumns = false;
            dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            dataGridView1.BackgroundColor = System.Drawing.Color.FromArgb(133, 143, 154);
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = ExtraSmallFont;
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            dataGridView1.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridView1.Columns.AddRange(numberDataGridViewTextBoxColumn, DeviceName, OutputType, nameDataGridViewTextBoxColumn);
            dataGridView1.DataSource = outputModelBindingSource;
            dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            dataGridView1.Location = new System.Drawing.Point(3, 76);
            dataGridView1.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            dataGridView1.MultiSelect = false;
            dataGridView1.Name = "dataGridView1";
            dataGridView1.RowHeadersVisible = false;
            dataGridView1.RowTemplate.Height = 24;
            dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            dataGridView1.Size = new System.Drawing.Size(861, 490);
            dataGridView1.TabIndex = 0;
            dataGridView1.CellFormatting += OnDataGridView1CellFormatting;
            dataGridView1.DragDrop += DataGridView1_DragDrop;
            dataGridView1.DragEnter += DataGridView1_DragEnter;
            dataGridView1.MouseDown += DataGridView1_MouseDown;
            dataGridView1.MouseMove += DataGridView1_MouseMove;
            dataGridView1.DataError += PC_Config_Software.Utility.ErrorHandler.Core_DataGridView_ErrorHandler;
            // 
            // numberDataGridViewTextBoxColumn
            // 
            numberDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            numberDataGridViewTextBoxColumn.DataPropertyName = "Number";
            numberDataGridViewTextBoxColumn.HeaderText = "Number";
            numberDataGridViewTextBoxColumn.Name = "numberDataGridViewTextBoxColumn";
            numberDataGridViewTextBoxColumn.ReadOnly = true;
            numberDataGridViewTextBoxColumn.Width = 78;
            // 
            // DeviceName
            // 
            DeviceName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            DeviceName.DataPropertyName = "DeviceName";
            DeviceName.HeaderText = "Device Name";
            DeviceName.Name = "DeviceName";
            DeviceName.ReadOnly = true;
            DeviceName.Width = 109;
            // 
            // OutputType
            // 
            OutputType.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            OutputType.DataPropertyName = "OutputType";
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            OutputType.DefaultCellStyle = dataGridViewCellStyle2;
            OutputType.HeaderText = "Output Type";
            OutputType.Name = "OutputType";
            OutputType.ReadOnly = true;
            OutputType.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            OutputType.Width = 103;
            // 
            // nameDataGridViewTextBoxColumn
            // 
            nameDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            nameDataGridViewTextBoxColumn.DataPropertyName = "Name";
            nameDataGridViewTextBoxColumn.MaxInputLength = 32;
            nameDataGridViewTextBoxColumn.HeaderText = "Output Name";
            nameDataGridViewTextBoxColumn.Name = "nameDataGridViewTextBoxColumn";
            nameDataGridViewTextBoxColumn.ReadOnly = true;
            nameDataGridViewTextBoxColumn.Width = 110;
            // 
            // outputModelBindingSource
            // 
            outputModelBindingSource.DataSource = typeof(OutputViewModel);
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.BackColor = System.Drawing.Color.Black;
            label1.Dock = System.Windows.Forms.DockStyle.Fill;
            label1.ForeColor = System.Drawing.Color.White;
            label1.Location = new System.Drawing.Point(4, 569);
            label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(859, 13);
            label1.TabIndex = 1;
            label1.Text = "Drag output to zone to assign.\r\n";
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 1;
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(labelTitle, 0, 0);
            tableLayoutPanel1.Controls.Add(label1, 0, 2);
            tableLayoutPanel1.Controls.Add(dataGridView1, 0, 1);
            tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 3;
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanel1.Size = new System.Drawing.Size(867, 582);
            tableLayoutPanel1.TabIndex = 9;
            //
            // labelTitle
            //
            labelTitle.BackColor = System.Drawing.Color.Black;
            labelTitle.Dock = System.Windows.Forms.DockStyle.Fill;
            labelTitle.Font = Header5BoldFont;
            labelTitle.ForeColor = System.Drawing.Color.White;
            labelTitle.Location = new System.Drawing.Point(3, 3);
            labelTitle.Margin = new System.Windows.Forms.Padding(3);
            labelTitle.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            labelTitle.Name = "labelTitle";
            labelTitle.Size = new System.Drawing.Size(861, 70);
            labelTitle.TabIndex = 9;
            labelTitle.Text = "Unassigned";
            labelTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // dataGridViewTextBoxColumn1
            //
            dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            dataGridViewTextBoxColumn1.DataPropertyName = "DeviceName";
            dataGridViewTextBoxColumn1.HeaderText = "Device Name";
            dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            dataGridViewTextBoxColumn1.ReadOnly = true;
            //
            // dataGridViewDisableComboBoxColumn1
            //
            dataGridViewDisableComboBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            dataGridViewDisableComboBoxColumn1.DataPropertyName = "OutputType";
            dataGridViewDisableComboBoxColumn1.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.Nothing;
            dataGridViewDisableComboBoxColumn1.Enabled = PC_Config_Software.CustomControls.EnableEnum.ReadOnly;
            dataGridViewDisableComboBoxColumn1.HeaderText = "OutputType";
            dataGridViewDisableComboBoxColumn1.Name = "dataGridViewDisableComboBoxColumn1";
            dataGridViewDisableComboBoxColumn1.ReadOnly = true;
            dataGridViewDisableComboBoxColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            dataGridViewDisableComboBoxColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            //
            // dataGridViewTextBoxColumn2
            //
            dataGridViewTextBoxColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            dataGridViewTextBoxColumn2.DataPropertyName = "OutputType";
            dataGridViewTextBoxColumn2.HeaderText = "OutputType";
            dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            // 
            // UnassignedOutputList
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.Color.Transparent;
            Controls.Add(tableLayoutPanel1);
            Name = "UnassignedOutputList";
            Size = new System.Drawing.Size(867, 582);
            VisibleChanged += OnVisibleChanged;
            ((System.ComponentModel.ISupportInitialize)dataGridView1).EndInit();
            ((System.ComponentModel.ISupportInitialize)outputModelBindingSource).EndInit();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ResumeLayout(false);
        }
    }
}
