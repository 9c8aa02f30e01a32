/*
 * Draws a DMX universe as a 32 by 16 grid of 512 numbered slots and places each DMX device from
 * the controller's DMX buses as a rounded bar over the slots its footprint covers. The user can
 * drag a device to a new start address or double click it to open its editor. Setting
 * ControllerNode fills the DMXCellManager, and painting, tooltips, dragging and editing all query
 * that manager by slot number. A drag starts on MouseDown over a device head, carries the slot
 * number as an int, and ends in DragDrop, which either moves the single device at once or opens a
 * menu; the drop slot waits in dropSlotNumber until that menu is clicked. MoveNode writes the new
 * start address into the device model and rebuilds the manager from the models.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using PC_Config_Software.App;
using PC_Config_Software.CustomControls;
using PC_Config_Software.HardwareModels;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Properties;
using PC_Config_Software.Utility;

namespace PC_Config_Software.DMX
{
    public partial class DMXSlotControl : UserControl
    {
        private const int Pad = 1;

        /// <summary>
        /// Root node whose DMX bus children supply the devices; it is set through ControllerNode so
        /// the cell map is rebuilt on each change.
        /// </summary>
        private HardwareNode controllerNode;
        /// <summary>
        /// Holds the slot span of every device; cleared and refilled by BuildDMXDeviceList, and
        /// read by painting and by each mouse handler.
        /// </summary>
        private readonly DMXCellManager dmxCellManager;
        /// <summary>
        /// One-based slot number of the device head under the mouse, or -1 for none; Paint
        /// subtracts one before comparing it with zero-based cell numbers.
        /// </summary>
        private int mouseOverSlot = -1;
        /// <summary>
        /// Popup child control showing the slot number, the devices at that slot and usage hints.
        /// </summary>
        private readonly PopupHelp toolTip;
        /// <summary>
        /// True from a MouseDown that starts a drag until the drop, the cancel or the dragger menu
        /// closing; while it is true there is no hover highlight and no tooltip update.
        /// </summary>
        private bool dragDropInProgressFlag;
        private readonly MainDocumentClass mainDocument;
        /// <summary>
        /// One-based slot where the last drop landed, kept for OnContextMenuStripDraggerItemClicked
        /// when several devices share the dragged head.
        /// </summary>
        private int dropSlotNumber;

        public DMXSlotControl(MainDocumentClass mainDocument)
        {
            this.mainDocument = mainDocument;
            // Double buffering is set before the designer code runs so the frequent full repaints
            // from hover and drag do not flicker.
            this.DoubleBuffered = true;
            this.InitializeComponent();

            this.dmxCellManager = new DMXCellManager();

            // The tooltip is added as a child control so it is drawn inside this control's area.
            this.toolTip = new PopupHelp {BackColor = Color.FromArgb(73, 85, 109), ForeColor = Color.White};
            this.Controls.Add(this.toolTip);
        }

        public HardwareNode ControllerNode
        {
            get => this.controllerNode;
            // Every assignment rebuilds the cell map, even when the same node is set again, so the
            // grid reflects the node's current children.
            set
            {
                this.controllerNode = value;
                this.BuildDMXDeviceList();
            }
        }

        /// <summary>
        /// Changing the flag repaints at once; setting it to its current value does nothing.
        /// </summary>
        private bool DragDropInProgressFlag
        {
            get => this.dragDropInProgressFlag;
            set
            {
                if (this.dragDropInProgressFlag != value)
                {
                    this.dragDropInProgressFlag = value;
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// Refresh runs only when the value changes, so moving the mouse within one slot does not
        /// repaint the whole grid on each move.
        /// </summary>
        private int MouseOverSlot
        {
            get => this.mouseOverSlot;
            set
            {
                if (this.mouseOverSlot != value)
                {
                    this.mouseOverSlot = value;
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// Rebuilds the cell map from scratch by walking only the direct children of ControllerNode
        /// that are DMX buses and, below each of those, only their direct DMX device children;
        /// other node types are skipped. It is public so callers can redraw after changing device
        /// data elsewhere.
        /// </summary>
        public void BuildDMXDeviceList()
        {
            this.dmxCellManager.ClearCells();
            foreach (HardwareNode busNode in this.ControllerNode.Nodes)
            {
                if (busNode.NodeType == Constants.HardwareNodeType.Bus && busNode.DataObject.Bus == Constants.BusTypes.DMX)
                {
                    foreach (HardwareNode deviceNode in busNode.Nodes)
                    {
                        if (deviceNode.NodeType == Constants.HardwareNodeType.DMXDevice)
                        {
                            DMXModel dmxDevice = (DMXModel)deviceNode.DataObject;
                            // A device with StartAddress 10 becomes cell 9, which Paint places in
                            // row 0, column 9.
                            int cellNumber = dmxDevice.StartAddress - 1;          // Cell numbers are zero based
                            int footprint = dmxDevice.LibraryNode.Footprint;
                            this.dmxCellManager.Add(cellNumber, footprint, deviceNode);
                        }
                    }
                }
            }
            // Invalidate queues a repaint instead of drawing now, so several rebuilds in a row
            // cost one paint.
            this.Invalidate();
        }

        /// <summary>
        /// Paints in layers: grid lines, then device bodies, then head markers, then slot numbers,
        /// so each later layer stays visible over the earlier ones. Each cell keeps a top strip as
        /// tall as the text "512" for its number, and bodies are drawn in the space below that
        /// strip.
        /// </summary>
        private void DMXSlotControl_Paint(object sender, PaintEventArgs e)
        {
            const int NumberOfColumns = 32;
            const int NumberOfRows = 16;

            SizeF stringSize;
            const int MaxSlots = 512;        // 32 Columns x 16 Rows
            // The height of the widest slot number sets the height of the number strip in every
            // cell.
            stringSize = e.Graphics.MeasureString(MaxSlots.ToString(), this.Font);

            Graphics g = e.Graphics;

            // Determine size of cell
            Rectangle r = this.DisplayRectangle;
            // Integer division leaves a remainder; for example, a 650 pixel wide area gives
            // cellWidth 20 with 10 spare pixels.
            int cellWidth = (r.Right - r.Left) / NumberOfColumns;
            int cellHeight = (r.Bottom - r.Top) / NumberOfRows;

            // Half the spare pixels go on each side to centre the grid; in the 650 pixel example
            // deltaX is 5. GetSlotNumber repeats this math and must stay in step with it.
            int deltaX = (r.Right - r.Left - (cellWidth * NumberOfColumns)) / 2;
            int deltaY = (r.Bottom - r.Top - (cellHeight * NumberOfRows)) / 2;

            // Draw Grid
            using (Pen blackPen = new Pen(Color.Black))
            {
                // Uses <= so that 17 horizontal and 33 vertical lines close the outer border.
                for (int i = 0; i <= NumberOfRows; i++)
                {
                    g.DrawLine(blackPen, deltaX, (i * cellHeight) + deltaY, (NumberOfColumns * cellWidth) + deltaX,
                        (i * cellHeight) + deltaY);
                }
                for (int i = 0; i <= NumberOfColumns; i++)
                {
                    g.DrawLine(blackPen, (i * cellWidth) + deltaX, deltaY, (i * cellWidth) + deltaX,
                        (NumberOfRows * cellHeight) + deltaY);
                }
            }

            // Fill in DMX Devices
            if (this.dmxCellManager.DmxDeviceToCellMap.Count > 0)
            {
                foreach (DMXCellNode dmxCellNode in this.dmxCellManager.DmxDeviceToCellMap)
                {
                    // Counts how many extra rows the device's virtual span wraps onto. Example:
                    // VirtualCellNumber 30 with VirtualFootprint 5 ends at cell 34, so (34 / 32) -
                    // (30 / 32) = 1 and the bar is drawn as two segments.
                    int fullColumns = ((dmxCellNode.VirtualCellNumber + (dmxCellNode.VirtualFootprint - 1)) / NumberOfColumns) -
                                      (dmxCellNode.VirtualCellNumber / NumberOfColumns);
                    string s;
                    string abbreviation;
                    Color textFillColor;
                    Color textBorderColor;
                    // A device that overlaps no other is labelled with its node text and is
                    // highlighted only when the mouse is over its head slot.
                    if (dmxCellNode.Overlapped == false)
                    {
                        s = dmxCellNode.Node.Text;
                        int index = s.IndexOf(" ");
                        // The short label is the node text up to its first space.
                        abbreviation = s.Substring(0, index);
                        if (dmxCellNode.CellNumber == this.MouseOverSlot - 1)
                        {
                            textFillColor = Settings.Default.DMXDeviceHighlightColor;
                        }
                        else
                        {
                            textFillColor = Settings.Default.DMXDeviceColor;
                        }
                        textBorderColor = Settings.Default.DMXDeviceBorderColor;
                    }
                    else
                    {
                        // An overlap block is labelled OVERLAP or OL and drawn over its virtual
                        // span; it is highlighted when the hovered head slot falls anywhere inside
                        // that span.
                        s = "OVERLAP";
                        abbreviation = "OL";
                        if ((this.MouseOverSlot - 1 >= dmxCellNode.VirtualCellNumber) && (this.MouseOverSlot - 1 < dmxCellNode.VirtualCellNumber + dmxCellNode.VirtualFootprint))
                        {
                            textFillColor = Settings.Default.DMXOverlapHighlightColor;
                        }
                        else
                        {
                            textFillColor = Settings.Default.DMXOverlapColor;
                        }
                        textBorderColor = Settings.Default.DMXOverlapBorderColor;
                    }

                    SizeF stringLength = e.Graphics.MeasureString(s, this.Font);
                    SizeF abbreviationLength = e.Graphics.MeasureString(abbreviation, this.Font);
                    // Counts the slots still to draw as the loop walks the bar row by row.
                    int remaining = dmxCellNode.VirtualFootprint;
                    // One pass per row segment, from the first row (i = 0) to the last (i =
                    // fullColumns).
                    for (int i = 0; i <= fullColumns; i++)
                    {
                        using (Pen borderPen = new Pen(textBorderColor))
                        {
                            borderPen.Width = 2.0F;
                            using (Brush fillBrush = new SolidBrush(textFillColor))
                            {
                                int cellRow = (dmxCellNode.VirtualCellNumber / NumberOfColumns) + i;
                                // Only the first segment can start mid-row; later segments start
                                // in column 0. In the example, segment 0 is row 0, column 30 and
                                // segment 1 is row 1, column 0.
                                int cellColumn = (i > 0) ? 0 : (dmxCellNode.VirtualCellNumber) - (cellRow * NumberOfColumns);
                                int x = (cellColumn * cellWidth) + deltaX;
                                // y is the top of the body area just under the number strip, and
                                // bottomY is its lower edge.
                                int y = ((cellRow * cellHeight) + deltaY) + (int)stringSize.Height;
                                float bottomY = y + cellHeight - stringSize.Height;
                                int footPrint = Math.Min(remaining, NumberOfColumns - cellColumn);            // Shorten at end of row
                                // In the example, segment 0 takes min(5, 2) = 2 slots and leaves
                                // 3, and segment 1 takes min(3, 32) = 3.
                                remaining -= footPrint;

                                // A bar that stays within one row gets a rounded cap at both ends.
                                if (i == 0 && fullColumns == 0)
                                {
                                    // When the cell is more than 4 pixels shorter than two number
                                    // strips, the rounded shapes would not fit, so a plain
                                    // rectangle over the full cell height, number strip included,
                                    // is drawn instead; each of the four segment branches makes
                                    // this same test.
                                    if ((cellHeight - (2 * (int)stringSize.Height)) < -4)     
                                    {
                                        e.Graphics.FillRectangle(fillBrush, x + 2, (cellRow * cellHeight) + deltaY, cellWidth * footPrint - 3, cellHeight);
                                        e.Graphics.DrawRectangle(borderPen, x + 2, (cellRow * cellHeight) + deltaY, cellWidth * footPrint - 3, cellHeight);
                                    }
                                    else
                                    {
                                        // Left cap: an ellipse one cell wide, drawn from 90 to 270
                                        // degrees, so only its left half shows.
                                        e.Graphics.FillPie(fillBrush, x + 1, y, cellWidth, cellHeight - (int)stringSize.Height, 90, 180);
                                        e.Graphics.DrawArc(borderPen, x + 1, y, cellWidth, cellHeight - (int)stringSize.Height, 90, 180);
                                        // The straight middle runs from the centre of the first
                                        // slot to the centre of the last one, joining the two
                                        // caps; the top and bottom edges are drawn as lines so no
                                        // border line crosses the caps.
                                        e.Graphics.FillRectangle(fillBrush, x + cellWidth / 2, y, (cellWidth * (footPrint - 1) + 1), cellHeight - stringSize.Height);
                                        e.Graphics.DrawLine(borderPen, x + cellWidth / 2, y, x + cellWidth / 2 + (cellWidth * (footPrint - 1) + 1), y);
                                        e.Graphics.DrawLine(borderPen, x + cellWidth / 2, bottomY, x + cellWidth / 2 + (cellWidth * (footPrint - 1) + 1), bottomY);
                                        // Right cap: the right half of an ellipse in the last slot
                                        // of the segment.
                                        e.Graphics.FillPie(fillBrush, x + cellWidth * (footPrint - 1), y, cellWidth - 1, cellHeight - (int)stringSize.Height, -90, 180);
                                        e.Graphics.DrawArc(borderPen, x + cellWidth * (footPrint - 1), y, cellWidth - 1, cellHeight - (int)stringSize.Height, -90, 180);

                                        int xString;
                                        int yString;

                                        // Room to display full name
                                        if (stringLength.Width < cellWidth * footPrint)
                                        {
                                            // The label is centred in the body: the full text if
                                            // it is narrower than the segment, else the short
                                            // label, else no label. The continue ends only this
                                            // segment's pass.
                                            xString = x + (((cellWidth * footPrint)) / 2) - (int)stringLength.Width / 2;
                                            yString = y + ((cellHeight - (int)stringSize.Height) / 2) - (int)stringLength.Height / 2;
                                            e.Graphics.DrawString(s, this.Font, Brushes.Black, xString, yString);
                                            continue;
                                        }

                                        // Room to display address
                                        if (abbreviationLength.Width < cellWidth * footPrint)
                                        {
                                            xString = x + (((cellWidth * footPrint)) / 2) - (int)abbreviationLength.Width / 2;
                                            yString = y + ((cellHeight - (int)stringSize.Height) / 2) - (int)abbreviationLength.Height / 2;
                                            e.Graphics.DrawString(abbreviation, this.Font, Brushes.Black, xString, yString);
                                            continue; 
                                        }
                                    }
                                }
                                else if (i == 0)
                                {
                                    // First segment of a wrapped bar: rounded on the left and open
                                    // at the right edge of the row, since the bar continues on the
                                    // next row.
                                    if ((cellHeight - (2 * (int)stringSize.Height)) < -4)     
                                    {
                                        e.Graphics.FillRectangle(fillBrush, x + 2, (cellRow * cellHeight) + deltaY, cellWidth * footPrint - 3, cellHeight);
                                        e.Graphics.DrawRectangle(borderPen, x + 2, (cellRow * cellHeight) + deltaY, cellWidth * footPrint - 3, cellHeight);
                                    }
                                    else
                                    {
                                        e.Graphics.FillPie(fillBrush, x + 1, y, cellWidth, cellHeight - (int)stringSize.Height, 90, 180);
                                        e.Graphics.DrawArc(borderPen, x + 1, y, cellWidth, cellHeight - (int)stringSize.Height, 90, 180);
                                        // Runs from the centre of the first slot to the end of the
                                        // row, a width of cellWidth * footPrint minus half a cell.
                                        e.Graphics.FillRectangle(fillBrush, x + cellWidth / 2, y, (cellWidth * footPrint - cellWidth / 2), cellHeight - stringSize.Height);
                                        e.Graphics.DrawLine(borderPen, x + cellWidth / 2, y, x + cellWidth / 2 + ((cellWidth * footPrint) - cellWidth / 2), y);
                                        e.Graphics.DrawLine(borderPen, x + cellWidth / 2, bottomY, x + cellWidth / 2 + ((cellWidth * footPrint) - cellWidth / 2), bottomY);

                                        // Room to display full name
                                        if (stringLength.Width < cellWidth * footPrint)
                                        {
                                            // Each segment tries its own label, so a wrapped bar
                                            // can show its name on more than one row.
                                            int xString = x + (((cellWidth * footPrint)) / 2) - (int)stringLength.Width / 2;
                                            int yString = y + ((cellHeight - (int)stringSize.Height) / 2) - (int)stringLength.Height / 2;
                                            e.Graphics.DrawString(s, this.Font, Brushes.Black, xString, yString);
                                            continue;
                                        }

                                        // Room to display address
                                        if (abbreviationLength.Width < cellWidth * footPrint)
                                        {
                                            int xString = x + (((cellWidth * footPrint)) / 2) - (int)abbreviationLength.Width / 2;
                                            int yString = y + ((cellHeight - (int)stringSize.Height) / 2) - (int)abbreviationLength.Height / 2;
                                            e.Graphics.DrawString(abbreviation, this.Font, Brushes.Black, xString, yString);
                                            continue; 
                                        }
                                    }
                                }
                                else if (i == fullColumns)
                                {
                                    // Last segment of a wrapped bar: it starts flush at column 0
                                    // and ends with a rounded right cap.
                                    if ((cellHeight - (2 * (int)stringSize.Height)) < -4)     
                                    {
                                        e.Graphics.FillRectangle(fillBrush, x + 2, (cellRow * cellHeight) + deltaY, cellWidth * footPrint - 3, cellHeight);
                                        e.Graphics.DrawRectangle(borderPen, x + 2, (cellRow * cellHeight) + deltaY, cellWidth * footPrint - 3, cellHeight);
                                    }
                                    else
                                    {
                                        // Runs from column 0 to the centre of the final slot,
                                        // where the right cap takes over.
                                        e.Graphics.FillRectangle(fillBrush, x, y, (cellWidth * footPrint - cellWidth / 2), cellHeight - stringSize.Height);
                                        e.Graphics.DrawLine(borderPen, x, y, x + (cellWidth * footPrint - cellWidth / 2), y);
                                        e.Graphics.DrawLine(borderPen, x, bottomY, x + (cellWidth * footPrint - cellWidth / 2), bottomY);
                                        e.Graphics.FillPie(fillBrush, x + cellWidth * (footPrint - 1), y, cellWidth - 1, cellHeight - (int)stringSize.Height, -90, 180);
                                        e.Graphics.DrawArc(borderPen, x + cellWidth * (footPrint - 1), y, cellWidth - 1, cellHeight - (int)stringSize.Height, -90, 180);

                                        // Room to display full name
                                        if (stringLength.Width < cellWidth * footPrint)
                                        {
                                            int xString = x + (((cellWidth * footPrint)) / 2) - (int)stringLength.Width / 2;
                                            int yString = y + ((cellHeight - (int)stringSize.Height) / 2) - (int)stringLength.Height / 2;
                                            e.Graphics.DrawString(s, this.Font, Brushes.Black, xString, yString);
                                            continue;
                                        }

                                        // Room to display address
                                        if (abbreviationLength.Width < cellWidth * footPrint)
                                        {
                                            int xString = x + (((cellWidth * footPrint)) / 2) - (int)abbreviationLength.Width / 2;
                                            int yString = y + ((cellHeight - (int)stringSize.Height) / 2) - (int)abbreviationLength.Height / 2;
                                            e.Graphics.DrawString(abbreviation, this.Font, Brushes.Black, xString, yString);
                                            continue; 
                                        }
                                    }
                                }
                                else
                                {
                                    // A middle segment of a bar that spans three or more rows
                                    // fills its whole row with no caps.
                                    if ((cellHeight - (2 * (int)stringSize.Height)) < -4)     
                                    {
                                        e.Graphics.FillRectangle(fillBrush, x + 2, (cellRow * cellHeight) + deltaY, cellWidth * footPrint - 3, cellHeight);
                                        e.Graphics.DrawRectangle(borderPen, x + 2, (cellRow * cellHeight) + deltaY, cellWidth * footPrint - 3, cellHeight);
                                    }
                                    else
                                    {
                                        // Square at both ends so it joins the segments above and
                                        // below it.
                                        e.Graphics.FillRectangle(fillBrush, x, y, (cellWidth * footPrint), cellHeight - stringSize.Height);
                                        e.Graphics.DrawLine(borderPen, x, y, x + (cellWidth * footPrint), y);
                                        e.Graphics.DrawLine(borderPen, x, bottomY, x + (cellWidth * footPrint), bottomY);

                                        // Room to display full name
                                        if (stringLength.Width < cellWidth * footPrint)
                                        {
                                            int xString = x + (((cellWidth * footPrint)) / 2) - (int)stringLength.Width / 2;
                                            int yString = y + ((cellHeight - (int)stringSize.Height) / 2) - (int)stringLength.Height / 2;
                                            e.Graphics.DrawString(s, this.Font, Brushes.Black, xString, yString);
                                            continue;
                                        }

                                        // Room to display address
                                        if (abbreviationLength.Width < cellWidth * footPrint)
                                        {
                                            int xString = x + (((cellWidth * footPrint)) / 2) - (int)abbreviationLength.Width / 2;
                                            int yString = y + ((cellHeight - (int)stringSize.Height) / 2) - (int)abbreviationLength.Height / 2;
                                            e.Graphics.DrawString(abbreviation, this.Font, Brushes.Black, xString, yString);
                                            continue;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            }

             // Fill in DMX Devices - Heads.. Should be drawn last
            foreach (DMXCellNode dmxCellNode in this.dmxCellManager.DmxDeviceToCellMap)
            {
                // Head markers use the device's own CellNumber, not the virtual span, so each
                // device inside an overlap still shows where it starts. They are drawn after all
                // bodies so no fill can hide them.
                int cellRow = dmxCellNode.CellNumber / NumberOfColumns;
                int cellColumn = dmxCellNode.CellNumber - (cellRow * NumberOfColumns);
                // Vertical start of the marker: below the number strip, halfway down the body,
                // then raised by a twelfth of the cell, so the lines of length cellHeight / 6 sit
                // centred on the body.
                int arrowBottomy = (cellRow * cellHeight) + deltaY + (int)stringSize.Height + 1 - cellHeight / 12 + (int)(cellHeight - stringSize.Height) / 2;
                int x = (cellColumn * cellWidth) + deltaX + cellWidth / 6;
                using (Pen arrowPen = new Pen(Color.DarkGray))
                {
                    // Three short parallel lines, 3 pixels apart, near the left edge of the head
                    // slot.
                    g.DrawLine(arrowPen, x - 4, arrowBottomy, x - 4, arrowBottomy + cellHeight / 6);
                    g.DrawLine(arrowPen, x - 1, arrowBottomy, x - 1, arrowBottomy + cellHeight / 6);
                    g.DrawLine(arrowPen, x + 2, arrowBottomy, x + 2, arrowBottomy + cellHeight / 6);
                    if (dmxCellNode.Overlapped)
                    {

                        int xArc = cellColumn * cellWidth + deltaX;
                        int yArc = cellRow * cellHeight + deltaY + (int)stringSize.Height;
                        // Inside an overlap block, a left arc marks the device's own start when it
                        // is not the start of the block.
                        if (dmxCellNode.VirtualCellNumber != dmxCellNode.CellNumber)
                        {
                            e.Graphics.DrawArc(arrowPen, xArc + 1, yArc, cellWidth, cellHeight - (int)stringSize.Height, 90, 180);
                        }
                        // A right arc marks the device's own end when it differs from the end of
                        // the block; it is placed Footprint - 1 cells after the head, so head cell
                        // 10 with footprint 3 puts it in cell 12.
                        if (dmxCellNode.VirtualCellNumber + dmxCellNode.VirtualFootprint != dmxCellNode.CellNumber + dmxCellNode.Footprint)
                        {
                            e.Graphics.DrawArc(arrowPen, xArc + cellWidth * (dmxCellNode.Footprint - 1), yArc, cellWidth - 1,
                                cellHeight - (int)stringSize.Height, -90, 180);
                        }
                    }
                }
            }
 
           
            // Add Numbers to cells
            int cellNumber = 1;
            // Numbers are drawn last, 1 to 512 row by row, centred at the top of each cell so no
            // body covers them; stringSize is reused here for each number's own width.
            for (int i = 0; i < NumberOfRows; i++)
            {
                for (int j = 0; j < NumberOfColumns; j++)
                {
                    stringSize = e.Graphics.MeasureString(cellNumber.ToString(), this.Font);
                    e.Graphics.DrawString(cellNumber.ToString(), this.Font, Brushes.Black, (j * cellWidth) + deltaX + ((cellWidth / 2) - (stringSize.Width / 2)), (i * cellHeight) + deltaY);
                    cellNumber++;
                }
            }
        }

        /// <summary>
        /// Maps a client point to a one-based slot number using the same cell size and centring as
        /// Paint. Example: a 640 by 320 area gives 20 pixel cells with no offset, so the point (45,
        /// 25) is column 2, row 1, slot 1 * 32 + 2 + 1 = 35.
        /// </summary>
        private int GetSlotNumber(int xmouse, int ymouse)
        {
            Rectangle rc = this.DisplayRectangle;
            int cellWidth = (rc.Right - rc.Left) / 32;
            int cellHeight = (rc.Bottom - rc.Top) / 16;

            int deltaX = (rc.Right - rc.Left - cellWidth * 32) / 2;
            int deltaY = (rc.Bottom - rc.Top - cellHeight * 16) / 2;

            int column = (xmouse - deltaX) / cellWidth;
            // A point on the right border divides to 32. It is pulled back to the last column so
            // it does not spill into slot 1 of the next row. Points on or below the bottom border
            // are pulled back to the last row in the same way.
            if (column == 32)   // When clicked on right border
            {
                column--;
            }
            int row = (ymouse - deltaY) / cellHeight;
            if (row >= 16)   // When clicked on bottom border
            {
                row = 15;
            }

            // Adds one so results run from 1 to 512, the same numbering as StartAddress and
            // MouseOverSlot.
            return row * 32 + column + 1; 
        }

        /// <summary>
        /// Rebuilds the tooltip on each move: a title with the slot, then the names of all devices
        /// at that slot, then the hints.
        /// </summary>
        private void DMXSlotControl_MouseMove(object sender, MouseEventArgs e)
        {
            int slotNumber = this.GetSlotNumber(e.Location.X, e.Location.Y);
            this.toolTip.Title = "Slot = " + slotNumber;
            StringBuilder s = new StringBuilder();
            foreach (string deviceName in this.dmxCellManager.GetDeviceNames(slotNumber))                                                                   
            {                                                                                                                                                     
                s.AppendLine(deviceName);
            }

            // While a drag runs, the tooltip is left unchanged and the highlight is cleared.
            if (this.DragDropInProgressFlag == false)
            {
                // Only a slot holding a device head can be dragged, so only then is it highlighted
                // and the drag hint shown; a slot covered only by a device body offers editing
                // alone.
                if (this.dmxCellManager.GetCellByHead(slotNumber).Count > 0)
                {
                    this.MouseOverSlot = slotNumber; 
                    s.Append("\r\nClick && hold to drag\r\n");
                    s.Append("Double Click to edit\r\n");
                }
                else
                {
                    if (s.Length > 0)
                    {
                        s.Append("\r\nDouble Click to edit\r\n");         
                    }
                    this.MouseOverSlot = -1;
                }
                this.toolTip.Text = s.ToString();
                // The tooltip is moved to the mouse position before it is shown.
                this.toolTip.SetLocation(this.DisplayRectangle, e.Location);
                this.toolTip.Visible = true;
            }
            else
            {
                this.MouseOverSlot = -1;
            }
        }

        private void DMXSlotControl_MouseLeave(object sender, EventArgs e)
        {
            // Leaving the control hides the tooltip and clears the highlight.
            this.toolTip.Visible = false;
            this.MouseOverSlot = -1;
        }

        private void DMXSlotControl_MouseDown(object sender, MouseEventArgs e)
        {
            // The Clicks == 1 test keeps the second press of a double click from starting a drag,
            // so OnDoubleClick can still run.
            if (e.Button == MouseButtons.Left && e.Clicks == 1)
            {
                int slotNumber = this.GetSlotNumber(e.Location.X, e.Location.Y);
                if (this.dmxCellManager.GetCellByHead(slotNumber).Count > 0)
                {
                    // The flag is set before DoDragDrop, which does not return until the drag
                    // ends; QueryContinueDrag or MoveNode clears it.
                    this.DragDropInProgressFlag = true;
                    // The drag data is the head slot number boxed as an int, which DragEnter and
                    // DragDrop look for.
                    this.DoDragDrop(slotNumber, DragDropEffects.Move);
                }
            }
        }

        private void DMXSlotControl_DragEnter(object sender, DragEventArgs e)
        {
            // Only drags carrying an int are accepted; any other data shows the no-drop effect.
            if (e.Data.GetDataPresent(typeof(int)))
            {
                e.Effect = DragDropEffects.Move;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        private void DMXSlotControl_DragDrop(object sender, DragEventArgs e)
        {
            // The data is the one-based slot the drag started from.
            int cellNumber = (int)e.Data.GetData(typeof(int));
            Point cursorPosition = Cursor.Position;
            // The drop position is the current cursor position converted to client coordinates.
            Point mouseLocation = this.PointToClient(cursorPosition);
            this.dropSlotNumber = this.GetSlotNumber(mouseLocation.X, mouseLocation.Y);
            // Dropping on the starting slot changes nothing.
            if (cellNumber != this.dropSlotNumber)
            {
                List<DMXCellNode> cellNodes = this.dmxCellManager.GetCellByHead(cellNumber);
                // If several devices start at the dragged slot, the user picks one from a menu,
                // and the move happens later in OnContextMenuStripDraggerItemClicked using
                // dropSlotNumber.
                if (cellNodes.Count == 1)
                {
                    this.MoveNode(cellNodes[0], this.dropSlotNumber);
                }
                else
                {
                    this.contextMenuStripDragger.Items.Clear();
                    // The label and the separator have no Tag, which lets the click handler ignore
                    // them.
                    this.contextMenuStripDragger.Items.Insert(0, new ToolStripLabel("Please select a device to drop"));
                    this.contextMenuStripDragger.Items.Insert(1, new ToolStripSeparator());
                    foreach (DMXCellNode dmxCellNode in cellNodes)
                    {
                        this.contextMenuStripDragger.Items.Add(new ToolStripMenuItem
                        {
                            Name = dmxCellNode.Node.Text,
                            Text = dmxCellNode.Node.Text,
                            Tag = dmxCellNode
                        });
                    }
                    this.contextMenuStripDragger.Show(Cursor.Position);
                }
            }
        }

        private void MoveNode(DMXCellNode dmxCellNode, int slotNumber)
        {
            // Writes the one-based slot straight into StartAddress as a short, and
            // BuildDMXDeviceList then subtracts one again. Clearing the flag before the rebuild
            // ends the drag state on both the direct path and the menu path.
            DMXModel deviceNode = (DMXModel)dmxCellNode.Node.DataObject;
            deviceNode.StartAddress = (short)slotNumber;
            this.DragDropInProgressFlag = false;
            this.BuildDMXDeviceList();
        }

        private void DMXSlotControl_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // Runs on the drag source while the drag lasts; it clears the flag when the drag ends
            // by drop or cancel, which also covers drops outside the control.
            if (e.Action == DragAction.Cancel || e.Action == DragAction.Drop)
            {
                this.DragDropInProgressFlag = false;
            }
        }

        private void OnDoubleClick(object sender, EventArgs e)
        {
            // Editing goes through the main document, so nothing happens without one. Unlike
            // dragging, any slot covered by a device body counts here, through GetCellsByBody.
            if (this.mainDocument != null)
            {
                Point mouseLocation = this.PointToClient(Cursor.Position);
                int slotNumber = this.GetSlotNumber(mouseLocation.X, mouseLocation.Y);
                List<DMXCellNode> cellNodes = this.dmxCellManager.GetCellsByBody(slotNumber);
                if (cellNodes.Count == 1)
                {
                    this.EditDMXDevice(cellNodes[0].Node);
                }
                else if (cellNodes.Count > 1)
                {
                    // Hides the tooltip so it does not cover the menu.
                    this.toolTip.Visible = false;
                    this.contextMenuStripEditor.Items.Clear();
                    this.contextMenuStripEditor.Items.Insert(0, new ToolStripLabel("Please select a device to edit"));
                    this.contextMenuStripEditor.Items.Insert(1, new ToolStripSeparator());
                    foreach (DMXCellNode dmxCellNode in cellNodes)
                    {
                        this.contextMenuStripEditor.Items.Add(new ToolStripMenuItem
                        {
                            Name = dmxCellNode.Node.Text,
                            Text = dmxCellNode.Node.Text,
                            Tag = dmxCellNode
                        });
                    }
                    this.contextMenuStripEditor.Show(Cursor.Position);
                }
            }
        }

        private void EditDMXDevice(HardwareNode node)
        {
            // Switches to the hardware tab first, then selects the node's editor there.
            this.mainDocument.DisplayScreen(MainForm.SelectedPage.HardwareTab);
            this.mainDocument.SelectEditor(node);
        }

        private void OnContextMenuStrip1ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            ToolStripItem item = e.ClickedItem;
            // The header label and the separator have no Tag and are ignored; device items carry
            // their DMXCellNode.
            if (item.Tag != null)
            {
                this.EditDMXDevice(((DMXCellNode)item.Tag).Node);
            }
        }

        private void OnContextMenuStrip1MouseLeave(object sender, EventArgs e)
        {
            // The editor menu closes as soon as the mouse leaves it.
            this.contextMenuStripEditor.Hide();
        }

        private void OnContextMenuStripDraggerItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem.Tag != null)
            {
                ToolStripItem item = e.ClickedItem;
                // Finishes a multi-device drop using the slot saved by DMXSlotControl_DragDrop.
                this.MoveNode((DMXCellNode)item.Tag, this.dropSlotNumber);
            }
        }

        private void OnContextMenuStripDraggerMouseLeave(object sender, EventArgs e)
        {
            // Leaving the menu without a choice abandons the pending move and clears the drag
            // flag.
            this.contextMenuStripDragger.Hide();
            this.DragDropInProgressFlag = false;
        }
    }
}
