/*
 * A hidden, auto-sizing help popup with a bold title label above a text label, clipped to a
 * rounded rectangle. The constructor and each resize rebuild the rounded path and use it as the
 * control's Region, and OnPaint strokes the same path as a frame. SetLocation places the popup
 * beside a cursor point within a given area; callers must make it visible themselves.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using PC_Config_Software.App;

namespace PC_Config_Software.CustomControls
{
    public class PopupHelp : UserControl
    {
        GraphicsPath graphicsPath;
        private Label label1;
        private Label label2;
        private IContainer components = new Container();

        public PopupHelp()
        {
            InitializeComponent();
            // The path uses Width - 1 and Height - 1 with a 6-pixel corner radius, and the Region
            // built from it clips the control to those corners.
            graphicsPath = CreateRoundRectangle(Width - 1, Height - 1, 6);
            Region = new Region(graphicsPath);
            Visible = false;
        }

        public string Title
        {
            set => label1.Text = value;
            get => label1.Text;
        }
        public override string Text
        {
            set => label2.Text = value;
            get => label2.Text;
        }

        /// <summary>
        /// Set the location of the popup window 
        /// </summary>
        /// <param name="clientArea">Client area to be in</param>
        /// <param name="cursorPosition">Mouse position where the popup was triggered</param>
        public void SetLocation(Rectangle clientArea, Point cursorPosition)
        {
            //Calculate X position
            int PosX;
            // Prefers a spot 7 pixels right of the cursor, otherwise ends the popup 7 pixels left
            // of it. For example, width 150, cursor X 500 and area right 600 give 657, which is
            // not below 600, so X = 500 - 157 = 343.
            if (Width + cursorPosition.X + 7 < clientArea.Right)
            {
                //It fits on the right size so put it there.
                PosX = cursorPosition.X + 7;
            }
            else
            {
                //put it on the left side
                PosX = cursorPosition.X - (Width + 7);
            }

            //Calculate Y position
            int PosY;
            // Goes below the cursor if it fits; otherwise the top moves to Y - Height + 7, so the
            // bottom edge lands 7 pixels below the cursor.
            if (Height + cursorPosition.Y + 7 < clientArea.Bottom)
            {
                //It fits so it is OK.
                PosY = cursorPosition.Y + 7;
            }
            else
            {
                //It doesn't fit so put it upper.
                PosY = cursorPosition.Y - (Height - 7);
            }
            Location = new Point(PosX, PosY);
        }

        /// <summary>
        /// Paint the frame of the window
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Shifts drawing one pixel up and left while the 2-pixel frame is stroked, then resets
            // the transform so later painting is unaffected.
            e.Graphics.TranslateTransform(-1, -1);
            using (Pen pen = new Pen(SystemColors.WindowFrame, 2f))
            {
                e.Graphics.DrawPath(pen, graphicsPath);
            }
            e.Graphics.ResetTransform();
        }

        /// <summary>
        /// Draw the round rectangle path
        /// </summary>
        /// <param name="w">Width</param>
        /// <param name="h">Height</param>
        /// <param name="r">Rounding radius</param>
        /// <returns></returns>
        static GraphicsPath CreateRoundRectangle(int w, int h, int r)
        {
            // d is the corner diameter, twice the radius (6 gives 12). Each arc sits in a d-by-d
            // box at a corner, straight edges join the arc ends, and the right and bottom edges
            // are drawn at w + 1 and h + 1.
            int d = r << 1;
            GraphicsPath graphicsPath = new GraphicsPath();
            graphicsPath.StartFigure();
            graphicsPath.AddArc(new Rectangle(0, 0, d, d), 180, 90);
            graphicsPath.AddLine(r, 0, w - r, 0);
            graphicsPath.AddArc(new Rectangle(w - d, 0, d, d), 270, 90);
            graphicsPath.AddLine(w + 1, r, w + 1, h - r);
            graphicsPath.AddArc(new Rectangle(w - d, h - d, d, d), 0, 90);
            graphicsPath.AddLine(w - r, h + 1, r, h + 1);
            graphicsPath.AddArc(new Rectangle(0, h - d, d, d), 90, 90);
            graphicsPath.AddLine(0, h - r, 0, r);
            graphicsPath.CloseFigure();
            return graphicsPath;
        }

        /// <summary>
        /// AutoSize with GrowAndShrink resizes the popup when label text changes, so the path and
        /// clipping region are rebuilt here to match.
        /// </summary>
        private void PopupHelp_Resize(object sender, EventArgs e)
        {
            graphicsPath = CreateRoundRectangle(Width - 1, Height - 1, 6);
            Region = new Region(graphicsPath);
            Invalidate(Region, false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposes the current path together with the component container.
                graphicsPath.Dispose();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Font = WinFormFonts.ExtraSmallBoldFont;
            this.label1.Location = new System.Drawing.Point(5, 11);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(42, 18);
            this.label1.TabIndex = 0;
            this.label1.Text = "Title";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Location = new System.Drawing.Point(5, 36);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(39, 18);
            this.label2.TabIndex = 1;
            this.label2.Text = "Text";
            // 
            // PopupHelp
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.AutoSize = true;
            this.Font = WinFormFonts.ExtraSmallFont;
            this.ForeColor = System.Drawing.SystemColors.InfoText;
            this.BackColor = System.Drawing.SystemColors.Info;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "PopupHelp";
            this.Size = new System.Drawing.Size(50, 54);
            this.Resize += new System.EventHandler(this.PopupHelp_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
