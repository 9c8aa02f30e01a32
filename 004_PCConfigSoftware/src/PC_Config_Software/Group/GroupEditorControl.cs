/*
 * Splits the group editor into a group list on the left and an unassigned zone list filling the
 * right, and passes MainDocument on to both lists. The splitter position is kept in user settings
 * as a whole percentage of the width. It is restored on load and on becoming visible, and saved
 * when the splitter moves, unless updatingSplitter marks the move as made by code.
 */
using System;

namespace PC_Config_Software.Group {
    public class GroupEditorControl : PC_Config_Software.CustomControls.BaseUserControl {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.SplitContainer splitContainerGroup;
        private GroupPanelList groupPanelListControl;
        private UnassignedZoneList unassignedZoneListPanel;
        /// <summary>
        /// Starts true so the SplitterMoved raised while InitializeComponent applies the designer
        /// distance does not overwrite the saved setting.
        /// </summary>
        private bool updatingSplitter = true;

        public GroupEditorControl() {
            InitializeComponent();
        }

        public override PC_Config_Software.App.MainDocumentClass MainDocument {
            get => base.MainDocument;
            set {
                base.MainDocument = value;

                groupPanelListControl.MainDocument = MainDocument;
                unassignedZoneListPanel.MainDocument = MainDocument; ;
            }
        }

        private void OnLoad(object sender, EventArgs e) {
            updatingSplitter = true;
            // -1 means nothing is saved yet, so the designer layout is converted: 200 px of 1500
            // gives 200*100/1500 = 13.
            if (Properties.Settings.Default.GroupTabSplitterDistance == -1) {
                Properties.Settings.Default.GroupTabSplitterDistance = (splitContainerGroup.SplitterDistance * 100) / splitContainerGroup.Size.Width;
            }
            // Values outside 40 to 99 become 40, so the 13 above becomes 40, giving 1500*40/100 =
            // 600 px.
            if (Properties.Settings.Default.GroupTabSplitterDistance >= 100 || Properties.Settings.Default.GroupTabSplitterDistance < 40) {
                Properties.Settings.Default.GroupTabSplitterDistance = 40;
            }
            splitContainerGroup.SplitterDistance = splitContainerGroup.Size.Width * Properties.Settings.Default.GroupTabSplitterDistance / 100;

            updatingSplitter = false;
        }

        private void OnSplitContainerGroupSplitterMoved(object sender, System.Windows.Forms.SplitterEventArgs e) {
            if (!updatingSplitter) {
                // Integer division truncates, so 599 px of 1500 is stored as 39.
                Properties.Settings.Default.GroupTabSplitterDistance = (splitContainerGroup.SplitterDistance * 100) / splitContainerGroup.Size.Width;
            }
        }

        private void OnVisibleChanged(object sender, EventArgs e) {
            // sanity check if the tab page is never loaded before
            if (Properties.Settings.Default.GroupTabSplitterDistance >= 100) {
                // Only values of 100 or more are reset here, to 30; values below 40 pass
                // unchanged.
                Properties.Settings.Default.GroupTabSplitterDistance = 30;
            }
            if (Visible) {
                if (splitContainerGroup.SplitterDistance != Properties.Settings.Default.GroupTabSplitterDistance * splitContainerGroup.Size.Width / 100) {
                    // Keeps SplitterMoved from saving the rounded pixel position back as a
                    // slightly different percentage.
                    updatingSplitter = true;
                    splitContainerGroup.SplitterDistance = splitContainerGroup.Size.Width * Properties.Settings.Default.GroupTabSplitterDistance / 100;
                    updatingSplitter = false;
                }
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            splitContainerGroup = new System.Windows.Forms.SplitContainer();
            groupPanelListControl = new GroupPanelList();
            unassignedZoneListPanel = new UnassignedZoneList();
            ((System.ComponentModel.ISupportInitialize)splitContainerGroup).BeginInit();
            splitContainerGroup.Panel1.SuspendLayout();
            splitContainerGroup.Panel2.SuspendLayout();
            splitContainerGroup.SuspendLayout();
            SuspendLayout();
            // 
            // splitContainerGroup
            // 
            splitContainerGroup.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            splitContainerGroup.Dock = System.Windows.Forms.DockStyle.Fill;
            splitContainerGroup.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            splitContainerGroup.Location = new System.Drawing.Point(0, 0);
            splitContainerGroup.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            splitContainerGroup.Name = "splitContainerGroup";
            // 
            // splitContainerGroup.Panel1
            // 
            splitContainerGroup.Panel1.Controls.Add(groupPanelListControl);
            // 
            // splitContainerGroup.Panel2
            // 
            splitContainerGroup.Panel2.Controls.Add(unassignedZoneListPanel);
            splitContainerGroup.Size = new System.Drawing.Size(1500, 946);
            splitContainerGroup.SplitterDistance = 200;
            splitContainerGroup.SplitterWidth = 6;
            splitContainerGroup.TabIndex = 1;
            splitContainerGroup.SplitterMoved += OnSplitContainerGroupSplitterMoved;
            // 
            // groupPanelListControl
            // 
            groupPanelListControl.AllowAllNetworks = false;
            groupPanelListControl.BackColor = System.Drawing.Color.FromArgb(73, 85, 109);
            groupPanelListControl.CurrentNetworkId = 0;
            groupPanelListControl.Dock = System.Windows.Forms.DockStyle.Fill;
            groupPanelListControl.Location = new System.Drawing.Point(0, 0);
            groupPanelListControl.MainDocument = null;
            groupPanelListControl.Margin = new System.Windows.Forms.Padding(0);
            groupPanelListControl.Name = "groupPanelListControl";
            groupPanelListControl.Padding = new System.Windows.Forms.Padding(10);
            groupPanelListControl.Size = new System.Drawing.Size(196, 942);
            groupPanelListControl.TabIndex = 0;
            // 
            // unassignedZoneListPanel
            // 
            unassignedZoneListPanel.BackColor = System.Drawing.Color.FromArgb(73, 85, 109);
            unassignedZoneListPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            unassignedZoneListPanel.Location = new System.Drawing.Point(0, 0);
            unassignedZoneListPanel.MainDocument = null;
            unassignedZoneListPanel.Margin = new System.Windows.Forms.Padding(0);
            unassignedZoneListPanel.Name = "unassignedZoneListPanel";
            unassignedZoneListPanel.Padding = new System.Windows.Forms.Padding(10);
            unassignedZoneListPanel.Size = new System.Drawing.Size(1290, 942);
            unassignedZoneListPanel.TabIndex = 0;
            unassignedZoneListPanel.Title = "Zones";
            // 
            // GroupEditorControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.Color.Transparent;
            Controls.Add(splitContainerGroup);
            Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            Name = "GroupEditorControl";
            Size = new System.Drawing.Size(1500, 946);
            Load += OnLoad;
            VisibleChanged += OnVisibleChanged;
            splitContainerGroup.Panel1.ResumeLayout(false);
            splitContainerGroup.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)splitContainerGroup).EndInit();
            splitContainerGroup.ResumeLayout(false);
            ResumeLayout(false);
        }
        #endregion
    }
}
