namespace PC_Config_Software.Outputs
{
    partial class AVIStartEndStringEditor
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox offTextBox;
        private System.Windows.Forms.Label onLabel;
        private System.Windows.Forms.Label offLabel;
        private System.Windows.Forms.ComboBox textTypeComboBox;
        private System.Windows.Forms.TextBox onTextBox;
        private System.Windows.Forms.Button closeButton;
        private System.Windows.Forms.BindingSource bindingSourceOutput;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.offTextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.onLabel = new System.Windows.Forms.Label();
            this.offLabel = new System.Windows.Forms.Label();
            this.textTypeComboBox = new System.Windows.Forms.ComboBox();
            this.onTextBox = new System.Windows.Forms.TextBox();
            this.closeButton = new System.Windows.Forms.Button();
            this.bindingSourceOutput = new System.Windows.Forms.BindingSource(this.components);
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceOutput)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.offTextBox, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.onLabel, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.offLabel, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.textTypeComboBox, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.onTextBox, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.closeButton, 0, 3);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.AddColumns;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(311, 115);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // offTextBox
            // 
            this.offTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSourceOutput, "AVOffString", true));
            this.offTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.offTextBox.Location = new System.Drawing.Point(85, 56);
            this.offTextBox.Name = "offTextBox";
            this.offTextBox.Size = new System.Drawing.Size(223, 20);
            this.offTextBox.TabIndex = 5;
            this.offTextBox.MaxLength = 32;
            // 
            // label1
            // 
            this.label1.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label1.AutoSize = true;
            this.label1.Font =App.WinFormFonts.MediumFont;
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Location = new System.Drawing.Point(3, 4);
            this.label1.Margin = new System.Windows.Forms.Padding(3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(76, 18);
            this.label1.TabIndex = 0;
            this.label1.Text = "Text Type:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // onLabel
            // 
            this.onLabel.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.onLabel.AutoSize = true;
            this.onLabel.Font = App.WinFormFonts.MediumFont;
            this.onLabel.ForeColor = System.Drawing.Color.White;
            this.onLabel.Location = new System.Drawing.Point(16, 31);
            this.onLabel.Margin = new System.Windows.Forms.Padding(3);
            this.onLabel.Name = "onLabel";
            this.onLabel.Size = new System.Drawing.Size(63, 18);
            this.onLabel.TabIndex = 1;
            this.onLabel.Text = "On Text:";
            this.onLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // offLabel
            // 
            this.offLabel.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.offLabel.AutoSize = true;
            this.offLabel.Font = App.WinFormFonts.MediumFont;
            this.offLabel.ForeColor = System.Drawing.Color.White;
            this.offLabel.Location = new System.Drawing.Point(16, 57);
            this.offLabel.Margin = new System.Windows.Forms.Padding(3);
            this.offLabel.Name = "offLabel";
            this.offLabel.Size = new System.Drawing.Size(63, 18);
            this.offLabel.TabIndex = 2;
            this.offLabel.Text = "Off Text:";
            this.offLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // textTypeComboBox
            // 
            this.textTypeComboBox.DataBindings.Add(new System.Windows.Forms.Binding("SelectedValue", this.bindingSourceOutput, "AVStartStringType", true));
            this.textTypeComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textTypeComboBox.FormattingEnabled = true;
            this.textTypeComboBox.Location = new System.Drawing.Point(85, 3);
            this.textTypeComboBox.Name = "textTypeComboBox";
            this.textTypeComboBox.Size = new System.Drawing.Size(223, 21);
            this.textTypeComboBox.TabIndex = 3;
            this.textTypeComboBox.SelectionChangeCommitted += new System.EventHandler(this.OnTextTypeComboBoxSelectionChangeCommitted);
            // 
            // onTextBox
            // 
            this.onTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSourceOutput, "AVOnString", true));
            this.onTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.onTextBox.Location = new System.Drawing.Point(85, 30);
            this.onTextBox.Name = "onTextBox";
            this.onTextBox.Size = new System.Drawing.Size(223, 20);
            this.onTextBox.TabIndex = 4;
            this.onTextBox.MaxLength = 32;
            // 
            // closeButton
            // 
            this.closeButton.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.tableLayoutPanel1.SetColumnSpan(this.closeButton, 2);
            this.closeButton.Location = new System.Drawing.Point(118, 85);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(75, 23);
            this.closeButton.TabIndex = 6;
            this.closeButton.Text = "Close";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.OnCloseButtonClick);
            // 
            // bindingSourceOutput
            // 
            this.bindingSourceOutput.DataSource = typeof(PC_Config_Software.Outputs.ViewModel.OutputViewModel);

            // 
            // AVIStartEndStringEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(133)))), ((int)(((byte)(143)))), ((int)(((byte)(154)))));
            this.ClientSize = new System.Drawing.Size(311, 115);
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AVIStartEndStringEditor";
            this.Opacity = 0.95D;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "AVIStartEndStringEditor";
            this.Load += new System.EventHandler(this.OnLoad);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceOutput)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
