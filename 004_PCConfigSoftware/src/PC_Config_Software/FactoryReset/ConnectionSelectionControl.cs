/*
 * Presents a titled panel with a connection-type drop-down and a wrapping instruction label, and
 * raises TransferTypeChanged whenever the selection changes. The combo box holds enum
 * descriptions, and the TransferType property converts to and from them, so setting the property
 * in code also fires the event. OnResize keeps the instruction text wrapped inside its table cell.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Core;
using FrescoService.Network;
using PC_Config_Software.App;
using PC_Config_Software.Transfer;

namespace PC_Config_Software.FactoryReset
{
    public class ConnectionSelectionControl : UserControl
    {
        public class ThresholdReachedEventArgs : EventArgs
        {
            public TransferType TransferType { get; set; }
        }

        private System.ComponentModel.IContainer components;
        private Label labelInstruction;
        private ComboBox comboBoxConnectionType;
        private Label label1;
        private Label labelTitle;
        private TableLayoutPanel tableLayoutPanel1;

        public ConnectionSelectionControl()
        {
            InitializeComponent();

            // The items are description strings, not enum values, so the TransferType getter and
            // setter must convert through the description. The enum's aliases (Network, USB,
            // Mark64) repeat Ethernet and Usb, so each value is listed once.
            comboBoxConnectionType.Items.Clear();
            foreach (TransferType item in Enum.GetValues(typeof(TransferType)).Cast<TransferType>().Distinct())
            {
                comboBoxConnectionType.Items.Add(item.GetDescription());
            }
        }

        public event EventHandler<ThresholdReachedEventArgs> TransferTypeChanged;

        public string Title
        {
            get => labelTitle.Text;
            set => labelTitle.Text = value;
        }

        public TransferType TransferType
        {
            // Maps the selected description back to its enum value; the cast relies on
            // SelectedItem being one of the description strings added in the constructor.
            get => (TransferType)EnumUtils.EnumValueOf((string)comboBoxConnectionType.SelectedItem, typeof(TransferType));

            // Selecting a different item raises SelectedIndexChanged, which reaches
            // TransferTypeChanged through OnComboBoxConnectionTypeSelectedIndexChanged.
            set => comboBoxConnectionType.SelectedItem = value.GetDescription();
        }

        public string Instructions
        {
            set => labelInstruction.Text = value;
        }

        protected virtual void OnTransferTypeChanged(ThresholdReachedEventArgs e)
        {
            EventHandler<ThresholdReachedEventArgs> handler = TransferTypeChanged;
            handler?.Invoke(this, e);
        }

        private void OnComboBoxConnectionTypeSelectedIndexChanged(object sender, EventArgs e)
        {
            ThresholdReachedEventArgs newEvent = new ThresholdReachedEventArgs {TransferType = TransferType};
            OnTransferTypeChanged(newEvent);
        }

        /// <summary>
        /// Caps the AutoSize label at its cell's current size so long text wraps inside column 3
        /// instead of widening the table. Column 3 is sized at 100 percent. At a width of 906 px,
        /// with columns 0 and 1 at 124 and 153 px and the 20 px spacer, it gets 906 - 124 - 153 -
        /// 20 = 609 px.
        /// </summary>
        private void OnResize(object sender, EventArgs e)
        {
            TableLayoutPanelCellPosition position = tableLayoutPanel1.GetCellPosition(labelInstruction);
            int width = tableLayoutPanel1.GetColumnWidths()[position.Column];
            int height = tableLayoutPanel1.GetRowHeights()[position.Row];
            labelInstruction.MaximumSize = new System.Drawing.Size(width, height);
            labelInstruction.Refresh();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Row 0 is a 40 px title spanning all four columns. Row 1 holds the caption, the combo
        /// box, a 20 px spacer column and the instruction label.
        /// </summary>
        private void InitializeComponent()
        {
            labelInstruction = new Label();
            comboBoxConnectionType = new ComboBox();
            label1 = new Label();
            labelTitle = new Label();
            tableLayoutPanel1 = new TableLayoutPanel();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // labelInstruction
            // 
            labelInstruction.Anchor = AnchorStyles.Left;
            labelInstruction.AutoSize = true;
            labelInstruction.Font = WinFormFonts.SmallFont;
            labelInstruction.ForeColor = System.Drawing.Color.White;
            labelInstruction.Location = new System.Drawing.Point(297, 80);
            labelInstruction.Margin = new Padding(0);
            labelInstruction.MaximumSize = new System.Drawing.Size(100, 0);
            labelInstruction.Name = "labelInstruction";
            labelInstruction.Size = new System.Drawing.Size(84, 18);
            labelInstruction.TabIndex = 37;
            labelInstruction.Text = "Instructions";
            labelInstruction.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // comboBoxConnectionType
            // 
            comboBoxConnectionType.Anchor = AnchorStyles.Left;
            comboBoxConnectionType.Font = WinFormFonts.SmallFont;
            comboBoxConnectionType.FormattingEnabled = true;
            comboBoxConnectionType.Location = new System.Drawing.Point(124, 78);
            comboBoxConnectionType.Margin = new Padding(0);
            comboBoxConnectionType.Name = "comboBoxConnectionType";
            comboBoxConnectionType.Size = new System.Drawing.Size(153, 26);
            comboBoxConnectionType.TabIndex = 36;
            comboBoxConnectionType.SelectedIndexChanged += OnComboBoxConnectionTypeSelectedIndexChanged;
            // 
            // label1
            // 
            label1.Anchor = AnchorStyles.Right;
            label1.AutoSize = true;
            label1.Font = WinFormFonts.SmallFont;
            label1.ForeColor = System.Drawing.Color.White;
            label1.Location = new System.Drawing.Point(0, 80);
            label1.Margin = new Padding(0);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(124, 18);
            label1.TabIndex = 35;
            label1.Text = "Connection Type:";
            label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelTitle
            // 
            labelTitle.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            labelTitle.BackColor = System.Drawing.Color.Black;
            tableLayoutPanel1.SetColumnSpan(labelTitle, 4);
            labelTitle.Font = WinFormFonts.MediumBoldFont;
            labelTitle.ForeColor = System.Drawing.Color.White;
            labelTitle.Location = new System.Drawing.Point(0, 0);
            labelTitle.Margin = new Padding(0);
            labelTitle.Name = "labelTitle";
            labelTitle.Padding = new Padding(10, 0, 0, 0);
            labelTitle.Size = new System.Drawing.Size(906, 40);
            labelTitle.TabIndex = 9;
            labelTitle.Text = "Title Property";
            labelTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.BackColor = System.Drawing.Color.FromArgb(133, 143, 154);
            tableLayoutPanel1.ColumnCount = 4;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(labelTitle, 0, 0);
            tableLayoutPanel1.Controls.Add(label1, 0, 1);
            tableLayoutPanel1.Controls.Add(comboBoxConnectionType, 1, 1);
            tableLayoutPanel1.Controls.Add(labelInstruction, 3, 1);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanel1.Margin = new Padding(0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.Size = new System.Drawing.Size(906, 138);
            tableLayoutPanel1.TabIndex = 38;
            // 
            // ConnectionSelectionControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel1);
            Name = "ConnectionSelectionControl";
            Size = new System.Drawing.Size(906, 138);
            Resize += OnResize;
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ResumeLayout(false);
        }
    }
}
