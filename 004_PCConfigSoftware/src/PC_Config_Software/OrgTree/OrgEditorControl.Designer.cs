namespace PC_Config_Software.OrgTree
{
    partial class OrgEditorControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.orgTreePanel = new PC_Config_Software.OrgTree.OrgTreePanel();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.orgTreePanel);
            this.splitContainer1.Panel2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(73)))), ((int)(((byte)(85)))), ((int)(((byte)(109)))));
            this.splitContainer1.Size = new System.Drawing.Size(1000, 615);
            this.splitContainer1.SplitterDistance = 259;
            this.splitContainer1.TabIndex = 0;
            this.splitContainer1.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.OnSplitContainer1SplitterMoved);
            // 
            // orgTreePanel
            // 
            this.orgTreePanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(73)))), ((int)(((byte)(85)))), ((int)(((byte)(109)))));
            this.orgTreePanel.DisableEvents = false;
            this.orgTreePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.orgTreePanel.Location = new System.Drawing.Point(0, 0);
            this.orgTreePanel.Margin = new System.Windows.Forms.Padding(2);
            this.orgTreePanel.Name = "orgTreePanel";
            this.orgTreePanel.Padding = new System.Windows.Forms.Padding(10);
            this.orgTreePanel.SelectedNode = null;
            this.orgTreePanel.Size = new System.Drawing.Size(255, 611);
            this.orgTreePanel.TabIndex = 2;
            this.orgTreePanel.OrgDelete += new PC_Config_Software.OrgTree.OrgTreeViewDeleteEvent(this.OnOrgTreePanelOrgDelete);
            // 
            // OrgEditorControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.splitContainer1);
            this.Name = "OrgEditorControl";
            this.Size = new System.Drawing.Size(1000, 615);
            this.Load += new System.EventHandler(this.OnLoad);
            this.VisibleChanged += new System.EventHandler(this.OnVisibleChanged);
            this.splitContainer1.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer1;
        private OrgTreePanel orgTreePanel;
    }
}
