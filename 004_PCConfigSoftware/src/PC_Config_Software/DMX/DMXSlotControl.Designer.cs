using System.ComponentModel;

namespace PC_Config_Software.DMX
{
    partial class DMXSlotControl
    {
        private IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.ContextMenuStrip contextMenuStripEditor;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripDragger;

        private void InitializeComponent()
        {
         this.components = new Container();
         this.contextMenuStripEditor = new System.Windows.Forms.ContextMenuStrip(this.components);
         this.contextMenuStripDragger = new System.Windows.Forms.ContextMenuStrip(this.components);
         this.SuspendLayout();
         // 
         // contextMenuStripEditor
         // 
         this.contextMenuStripEditor.ImageScalingSize = new System.Drawing.Size(20, 20);
         this.contextMenuStripEditor.Name = "contextMenuStrip1";
         this.contextMenuStripEditor.Size = new System.Drawing.Size(61, 4);
         this.contextMenuStripEditor.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.OnContextMenuStrip1ItemClicked);
         this.contextMenuStripEditor.MouseLeave += new System.EventHandler(this.OnContextMenuStrip1MouseLeave);
         // 
         // contextMenuStripDragger
         // 
         this.contextMenuStripDragger.ImageScalingSize = new System.Drawing.Size(20, 20);
         this.contextMenuStripDragger.Name = "contextMenuStripDragger";
         this.contextMenuStripDragger.Size = new System.Drawing.Size(61, 4);
         this.contextMenuStripDragger.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.OnContextMenuStripDraggerItemClicked);
         this.contextMenuStripDragger.MouseLeave += new System.EventHandler(this.OnContextMenuStripDraggerMouseLeave);
         // 
         // DMXSlotControl
         // 
         this.AllowDrop = true;
         this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
         this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
         this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
         this.Name = "DMXSlotControl";
         this.Size = new System.Drawing.Size(148, 148);
         this.DragDrop += new System.Windows.Forms.DragEventHandler(this.DMXSlotControl_DragDrop);
         this.DragEnter += new System.Windows.Forms.DragEventHandler(this.DMXSlotControl_DragEnter);
         this.Paint += new System.Windows.Forms.PaintEventHandler(this.DMXSlotControl_Paint);
         this.QueryContinueDrag += new System.Windows.Forms.QueryContinueDragEventHandler(this.DMXSlotControl_QueryContinueDrag);
         this.DoubleClick += new System.EventHandler(this.OnDoubleClick);
         this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DMXSlotControl_MouseDown);
         this.MouseLeave += new System.EventHandler(this.DMXSlotControl_MouseLeave);
         this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.DMXSlotControl_MouseMove);
         this.ResumeLayout(false);

        }
    }
}
