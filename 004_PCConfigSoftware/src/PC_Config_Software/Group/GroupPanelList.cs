/*
 * Shows one GroupNodePanel for each group in MainDocument.SystemData.Groups inside the inherited
 * flow panel, and keeps that list in step with the document. BuildFlowPanel is the shared rebuild
 * path: Initialize, DocumentChanged and the add button all call it, and each call disposes every
 * existing panel before creating new ones. The expand and collapse buttons forward to each panel,
 * and RemoveGroupPanel drops a single panel without a rebuild.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

using PC_Config_Software.CustomControls;
using PC_Config_Software.Utility;

namespace PC_Config_Software.Group
{
    public class GroupPanelList : TreeFlowGridControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;

        public GroupPanelList()
        {}

        /// <summary>
        /// Remove only detaches the panel from the flow panel, so it is disposed here to free its
        /// resources.
        /// </summary>
        public void RemoveGroupPanel(GroupNodePanel panel)
        {
            this.flowLayoutPanel1.Controls.Remove(panel);
            panel.Dispose();
        }

        public void Initialize()
        {
            BuildFlowPanel();
        }

        #region Overridden Functions

        protected override void DocumentChanged(object sender, PropertyChangedEventArgs e)
        {
            // A groups-updated event triggers a rebuild only while this control is hidden.
            // Hardware changes, all-data updates and component additions trigger a rebuild whether
            // or not it is visible.
            if (Constants.IsHardwareChange(e.PropertyName)
                || (e.PropertyName.Equals("EVENT_GROUPS_UPDATED") && !this.Visible)
                || e.PropertyName.Equals("EVENT_ALL_DATA_UPDATED")
                || e.PropertyName.Equals("EVENT_COMPONENT_ADDED"))
            {
                BuildFlowPanel();
            }
        }

        protected override void BuildFlowPanel()
        {

            GroupNodePanel tmpNodePanel = null;

            this.flowLayoutPanel1.Suspend();
            {
                // Clear removes the old panels without disposing them, so they are disposed after.
                List<Control> oldPanels = new List<Control>();
                foreach (Control oldPanel in this.flowLayoutPanel1.Controls)
                    oldPanels.Add(oldPanel);
                this.flowLayoutPanel1.Controls.Clear();
                foreach (Control oldPanel in oldPanels)
                    oldPanel.Dispose();
                foreach (GroupModel group in MainDocument.SystemData.Groups.Collection)
                {
                    try
                    {
                        // If creating a panel throws, the error is logged and that group is
                        // skipped, so the remaining groups still appear.
                        tmpNodePanel = new GroupNodePanel(this, MainDocument, group);
                    }
                    catch (Exception ex)
                    {
                        ErrorHandler.ErrorMessage("Error creating GroupNodePanel",
                            ErrorTypes.GeneralError, MethodBase.GetCurrentMethod().Name, ex, TraceEventType.Error);
                        continue;
                    }

                    // For example, a client width of 584 with left and right padding of 3 gives
                    // panels 578 wide.
                    int width = this.ClientSize.Width - (this.Padding.Right + this.Padding.Left);
                    // Setting the minimum and maximum width to the same value fixes the width. A
                    // height of 0 leaves the height unconstrained, so AutoSize grows each panel
                    // only downward to fit its content.
                    tmpNodePanel.MinimumSize = tmpNodePanel.MaximumSize = new System.Drawing.Size(width, 0);
                    tmpNodePanel.Width = width;
                    tmpNodePanel.AutoSize = true;

                    this.flowLayoutPanel1.Controls.Add(tmpNodePanel);

                    this.flowLayoutPanel1.PerformLayout();
                }
            }
            this.flowLayoutPanel1.Resume();
            this.flowLayoutPanel1.Refresh();

            labelEditor.Text = "Group" + Environment.NewLine + "Editor";
        }

        protected override void OnButtonCollapseClick(object sender, EventArgs e)
        {
            // The cast assumes every child is a GroupNodePanel, which holds because BuildFlowPanel
            // adds only those.
            foreach (GroupNodePanel g in this.flowLayoutPanel1.Controls)
            {
                g.Collapse();
            }
        }

        protected override void OnButtonExpandClick(object sender, EventArgs e)
        {
            foreach (GroupNodePanel g in this.flowLayoutPanel1.Controls)
            {
                g.Expand();
            }
        }

        protected override void OnButtonAddClick(object sender, EventArgs e)
        {
            using (AddGroupForm f = new AddGroupForm(this.MainDocument, null))
            {
                f.StartPosition = FormStartPosition.CenterParent;
                f.ShowDialog();
            }
            // The list is rebuilt whatever the dialog result, so a group added in the dialog
            // appears.
            this.BuildFlowPanel();
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem1});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(108, 26);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(107, 22);
            this.toolStripMenuItem1.Text = "Delete";
            // 
            // GroupPanelList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "GroupPanelList";
            this.Size = new System.Drawing.Size(584, 439);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
