/*
 * A labelled slider for a delta UV percentage. The outer control builds a panel with a title
 * label, min and max labels and a private NewSlider, and passes Minimum, Maximum and Value through
 * to that slider. NewSlider stores its own range and value, paints a bar with a 19-pixel thumb,
 * and turns left-button presses and drags into Scroll and ValueChanged events. The outer control
 * handles both events, and every notification goes through NotifyPropertyChanged, which rewrites
 * the title from the slider value before raising PropertyChanged.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using NLog;

namespace PC_Config_Software.CustomControls
{
    public class DeltaUVSliderControl : Control, INotifyPropertyChanged
    {
        private NewSlider sliderControl;
        private Label labelMin;
        private Label labelMax;
        private Label labelTitle;

        /// <summary>
        /// Starts with an empty handler, so the event is never null even when nothing has
        /// subscribed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };
        /// <summary>
        /// Used by NewSlider.DrawSlider to log paint failures.
        /// </summary>
        static private Logger Log { get; } = LogManager.GetCurrentClassLogger();

        #region Public Properties

        public DeltaUVSliderControl()
        {
            Initialize();
        }

        /// <summary>
        /// Maximum is set before Minimum because NewSlider rejects a minimum at or above its
        /// current maximum, which is 100 by default. For a range of 200 to 300, setting the maximum
        /// of 300 first lets the minimum of 200 through, while the reverse order would drop 200.
        /// These writes bypass the outer setters, so the min and max labels keep their initial
        /// text.
        /// </summary>
        public DeltaUVSliderControl(Int32 minimum, Int32 maximum, Int32 currentValue) : this()
        {
            sliderControl.Maximum = maximum;
            sliderControl.Minimum = minimum;
            sliderControl.Value   = currentValue;
        }

        public Int32 Minimum

        {
            get => sliderControl.Minimum;
            set
            {
                if (Minimum == value)
                    return;
                    
                sliderControl.Minimum = value;
                // N2 gives two decimals with the current culture's separators, e.g. -100 shows as
                // -100.00.
                labelMin.Text = String.Format("{0:N2}", value);
                NotifyPropertyChanged(nameof(Minimum));
            }
        }

        public Int32 Maximum
        {
            get => sliderControl.Maximum;
            set
            {
                if (Maximum == value)
                    return;
                    
                // Only non-negative maxima reach the slider and label; a negative value leaves
                // both unchanged, but PropertyChanged is still raised.
                if (value >= 0)
                {
                    sliderControl.Maximum = value;
                    // A positive maximum gets an explicit plus sign, e.g. 100 shows as +100.00,
                    // while 0 shows as 0.00.
                    if (value > 0)
                    {
                        labelMax.Text = "+" + String.Format("{0:N2}", Convert.ToDouble(value));
                    }
                    else
                    {
                        labelMax.Text = String.Format("{0:N2}", Convert.ToDouble(value));
                    }
                }
                NotifyPropertyChanged(nameof(Maximum));
            }
        }

        public String Title
        {
            get => labelTitle.Text;
            set
            {
                // This ordinal check ends the recursion with NotifyPropertyChanged, which sets
                // Title and is called back from here only when the text actually differs.
                if (String.Equals(Title, value, StringComparison.Ordinal))
                    return;

                labelTitle.Text = value;
                NotifyPropertyChanged(nameof(Title));
            }
        }

        public Int32 Value
        {
            get => sliderControl.Value;
            set
            {
                if (Value == value)
                    return;

                sliderControl.Value = value;
                NotifyPropertyChanged(nameof(Value));
            }
        }

        protected void NotifyPropertyChanged(String propertyName = "")
        {
            // Every notification, whatever its name, rebuilds the title first, e.g. a value of 25
            // gives "Delta UV (25%)". If the text is new, the Title setter re-enters here with
            // "Title". That second pass produces the same text, so the setter returns at once. One
            // extra PropertyChanged("Title") is therefore raised before the caller's own name.
            Single num = sliderControl.Value;
            Title = "Delta UV (" + num + "%)";

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Private Methods

        void Initialize()
        {
            this.labelMin = new Label();
            this.labelMax = new Label();
            this.labelTitle = new Label();

            var panel = new Panel();
            this.sliderControl = new NewSlider();

            panel.SuspendLayout();
            SuspendLayout();
            ResumeLayout(false);

            // Control operation
            SetStyle(ControlStyles.UserPaint |
                     ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.OptimizedDoubleBuffer |
                     ControlStyles.ResizeRedraw |
                     ControlStyles.Selectable |
                     ControlStyles.SupportsTransparentBackColor |
                     ControlStyles.UserMouse, true);

            // Assigning Transparent works only because SupportsTransparentBackColor is set just
            // above; without that style WinForms throws on this assignment.
            BackColor = Color.Transparent;

            // 
            // label1
            // 
            this.labelMin.AutoSize = true;
            // Children sit at fixed pixel positions inside the 321x77 panel: the title at the top,
            // the slider from y 23, and the min and max labels at y 65.
            this.labelMin.Location = new Point(1, 65);
            this.labelMin.Name = "label1";
            this.labelMin.Size = new Size(49, 17);
            this.labelMin.TabIndex = 4;
            this.labelMin.Text = "- 100%";
            // The bottom-left and bottom-right anchors keep the two range labels at the slider's
            // ends when the control is resized.
            this.labelMin.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            // 
            // label2
            // 
            this.labelMax.AutoSize = true;
            this.labelMax.Location = new Point(272, 65);
            this.labelMax.Name = "label2";
            this.labelMax.Size = new Size(49, 17);
            this.labelMax.TabIndex = 5;
            this.labelMax.Text = "+ 100%";
            this.labelMax.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            // 
            // label3
            // 
            this.labelTitle.AutoSize = true;
            this.labelTitle.Location = new Point(1, 2);
            this.labelTitle.Name = "label3";
            this.labelTitle.Size = new Size(127, 17);
            this.labelTitle.TabIndex = 8;

            // 
            // DeltaUVSlider
            // 
            this.sliderControl.BackColor = Color.Transparent;
            this.sliderControl.BackgroundImageLayout = ImageLayout.Stretch;
            this.sliderControl.Location = new Point(1, 23);
            this.sliderControl.Margin = new Padding(4);
            this.sliderControl.Name = "DeltaUVSlider";
            this.sliderControl.Size = new Size(314, 40);
            this.sliderControl.TabIndex = 3;
            this.sliderControl.Text = "DeltaUVSlider";
            // Anchored on all sides, so the slider stretches with the panel; its client width
            // drives both the thumb-position and mouse-to-value formulas in NewSlider.
            this.sliderControl.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            // Both handlers raise "DeltaUV", so each drag step produces two DeltaUV notifications,
            // one from Scroll and one from ValueChanged.
            this.sliderControl.ValueChanged += (SliderValueChanged);
            this.sliderControl.Scroll += (Sliderscrolled);

            // 
            // panel1
            // 
            panel.BorderStyle = BorderStyle.None;
            panel.Controls.Add((this.labelMin));
            panel.Controls.Add((this.labelMax));
            panel.Controls.Add(this.labelTitle);
            panel.Controls.Add((this.sliderControl));
            panel.Location = new Point(0, 0);
            panel.Name = "panel1";
            panel.Size = new Size(321, 77);
            panel.TabIndex = 23;
            panel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            // 
            // Slider
            // 
            Controls.Add(panel);
            Name = "DeltaUVSliderControl";
            Size = new Size(321, 77);

            panel.ResumeLayout(false);

            ResumeLayout(false);
            PerformLayout();
        }

        private void Sliderscrolled(object sender, ScrollEventArgs e)
        {
            NotifyPropertyChanged("DeltaUV");
        }

        private void SliderValueChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged("DeltaUV");
        }

        #endregion

        /// <summary>
        /// A self-drawn horizontal slider whose range and position live in barMinimum, barMaximum
        /// and trackerValue, with barMinimum kept strictly below barMaximum.
        /// </summary>
        private class NewSlider : Control
        {
            #region Constructors

            /// <summary>
            /// Range and value go through the property setters, each checked against the field
            /// defaults. Any ValueChanged raised here reaches only the empty default handler,
            /// because nothing can subscribe before construction ends.
            /// </summary>
            public NewSlider(Int32 min, Int32 max, Int32 value)
            {
                SuspendLayout();
                Size = new Size(200, 30);
                ResumeLayout(false);

                SetStyle(ControlStyles.UserPaint |
                         ControlStyles.AllPaintingInWmPaint |
                         ControlStyles.OptimizedDoubleBuffer |
                         ControlStyles.ResizeRedraw |
                         ControlStyles.Selectable |
                         ControlStyles.SupportsTransparentBackColor |
                         ControlStyles.UserMouse, true);

                BackColor = Color.Transparent;

                Minimum = min;
                Maximum = max;
                Value   = value;
            }

            public NewSlider() : this(0, 100, 50)
            {
            }

            #endregion

            #region Events

            public event EventHandler            ValueChanged = delegate { };
            public event ScrollEventHandler      Scroll       = delegate { };

            #endregion
            #region Public Properties

            public Int32 Value
            {
                get => trackerValue;
                set
                {
                    // An out-of-range value is ignored with no event and no repaint, e.g. 150 with
                    // a range of 0 to 100.
                    if (value < barMinimum || value > barMaximum)
                        return;

                    trackerValue = value;
                    ValueChanged(this, new EventArgs());
                    Invalidate();
                }
            }

            public Int32 Minimum
            {
                get => barMinimum;
                set
                {
                    // A crossing value is rejected. Otherwise trackerValue is clamped into the new
                    // range, and ValueChanged is raised only if the clamp moved it.
                    if (value >= barMaximum)
                        return;

                    barMinimum = value;
                    if (trackerValue < barMinimum)
                    {
                        trackerValue = barMinimum;
                        ValueChanged(this, new EventArgs());
                    }
                    Invalidate();
                }
            }

            public Int32 Maximum
            {
                get => barMaximum;
                set
                {
                    if (value <= barMinimum)
                        return;

                    barMaximum = value;
                    // For example, lowering Maximum from 100 to 40 while the value is 50 moves the
                    // value to 40 and raises ValueChanged.
                    if (trackerValue > barMaximum)
                    {
                        trackerValue = barMaximum;
                        ValueChanged(this, new EventArgs());
                    }
                    Invalidate();
                }
            }

            public Rectangle ThumbRect { get; private set; }
            #endregion
            #region Protected Methods

            protected override void OnPaint(PaintEventArgs e)
            {
                DrawSlider(e,
                                thumbOuterColor, thumbInnerColor, thumbPenColor,
                                barOuterColor, barInnerColor, barPenColor);
            }

            protected override void OnMouseDown(MouseEventArgs e)
            {
                base.OnMouseDown(e);
                // Only the left button starts a drag; mouse capture keeps move events arriving
                // even when the pointer leaves the control.
                if (e.Button != MouseButtons.Left)
                    return;
                Capture = true;
                // Reports the pre-press value as ThumbTrack, then calls OnMouseMove so the thumb
                // jumps to the pressed point.
                Scroll(this, new ScrollEventArgs(ScrollEventType.ThumbTrack,
                                                      trackerValue));
                ValueChanged(this, new EventArgs());
                OnMouseMove(e);
            }

            protected override void OnMouseMove(MouseEventArgs e)
            {
                base.OnMouseMove(e);
                if (Capture && e.Button == MouseButtons.Left)
                {
                    ScrollEventType sevt = ScrollEventType.ThumbPosition;
                    Int32 mx = e.Location.X;

                    // 10 is thumb radius
                    mx -= 10;
                    // Maps the pointer across the usable width, which is the client width minus 20
                    // for half a thumb at each end. With width 314 and a range of -100 to 100, X
                    // 10 gives -100 and X 304 gives 100. The cast truncates toward zero.
                    Single dif = (Single)(barMaximum - barMinimum) /
                                          (Single)(ClientSize.Width - 2 * 10);
                    trackerValue = (Int32)(mx * dif + barMinimum);

                    // trackerValue is written directly, bypassing the Value setter's check, so
                    // these branches supply the bounds. A pointer at or past either end yields
                    // First or Last instead of ThumbPosition.
                    if (trackerValue <= barMinimum)
                    {
                        trackerValue = barMinimum;
                        sevt = ScrollEventType.First;
                    }
                    else if (trackerValue >= barMaximum)
                    {
                        trackerValue = barMaximum;
                        sevt = ScrollEventType.Last;
                    }

                    Scroll(this, new ScrollEventArgs(sevt, trackerValue));
                    ValueChanged(this, new EventArgs());
                }

                Invalidate();
            }

            #endregion
            #region Private Methods

            private void DrawSlider(
                PaintEventArgs e,
                Color                    thumbOuterColorPaint,
                Color                    thumbInnerColorPaint,
                Color                    thumbPenColorPaint,
                Color                    barOuterColorPaint,
                Color                    barInnerColorPaint,
                Color                    barPenColorPaint)
            {
                try
                {
                    // key measures
                    // correct the thumbX if min <> 0
                    Int32 thumbX = (trackerValue - barMinimum) *
                                   (ClientRectangle.Width - 20) /
                                   (barMaximum - barMinimum);

                    // thumbX is the integer inverse of the mouse mapping. Width 314, range -100 to
                    // 100 and value 0 give 100*294/200 = 147, so the 19-pixel thumb covers the
                    // spot where a click at X 157 lands.
                    ThumbRect = new Rectangle(thumbX, 1, 19, ClientRectangle.Height - 3);

                    // upper half
                    var barRectUpper = ClientRectangle;
                    var thumbRectUpper = ThumbRect;
                    // Trims 1 pixel from each side and a sixth of the height from top and bottom;
                    // a 40-pixel-high client gives a bar at y 6 with height 28.
                    barRectUpper.Inflate(-1, -(barRectUpper.Height / 6));  // more marginY

                    LinearGradientMode gradUp, gradDown;

                    // upper half
                    var upper = barRectUpper;
                    // Both gradient brushes are built on the upper half of their shape, and
                    // TileFlipXY mirrors that gradient to fill the whole bar or thumb.
                    upper.Height /= 2;

                    gradUp = LinearGradientMode.Horizontal;
                    gradDown = LinearGradientMode.Vertical;

                    // upper half
                    thumbRectUpper.Height /= 2;

                    using (var thumbPath = new System.Drawing.Drawing2D.GraphicsPath())
                    {
                        thumbPath.AddLine(ThumbRect.Left, ThumbRect.Top, ThumbRect.Right, ThumbRect.Top);
                        thumbPath.AddLine(ThumbRect.Right, ThumbRect.Top, ThumbRect.Right, ThumbRect.Bottom);
                        thumbPath.AddLine(ThumbRect.Right, ThumbRect.Bottom, ThumbRect.Left, ThumbRect.Bottom);
                        thumbPath.AddLine(ThumbRect.Left, ThumbRect.Bottom, ThumbRect.Left, ThumbRect.Top);

                        // Draw upper Half
                        using (LinearGradientBrush barBrush = new LinearGradientBrush(upper, barOuterColorPaint, barInnerColorPaint, gradUp))
                        {
                            barBrush.WrapMode = System.Drawing.Drawing2D.WrapMode.TileFlipXY;
                            e.Graphics.FillRectangle(barBrush, barRectUpper);
                            using (Pen barPen = new Pen(barPenColorPaint, .5f))
                            {
                                e.Graphics.DrawRectangle(barPen, barRectUpper);
                            }
                        }

                        Color thumbOuterColorToUse = thumbOuterColorPaint;
                        Color thumbInnerColorToUse = thumbInnerColorPaint;
                        // While a drag holds capture, both thumb colours are forced to full
                        // opacity.
                        if (Capture)
                        {
                            thumbOuterColorToUse = Color.FromArgb(255, thumbOuterColorPaint);
                            thumbInnerColorToUse = Color.FromArgb(255, thumbInnerColorPaint);
                        }

                        using (LinearGradientBrush thumbBrush = new LinearGradientBrush(thumbRectUpper, thumbOuterColorToUse, thumbInnerColorToUse, gradDown))
                        {
                            thumbBrush.WrapMode = System.Drawing.Drawing2D.WrapMode.TileFlipXY;
                            e.Graphics.FillPath(thumbBrush, thumbPath);
                            using (Pen thumbPen = new Pen(thumbPenColorPaint))
                            {
                                e.Graphics.DrawPath(thumbPen, thumbPath);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any drawing exception is logged as a warning and kept inside OnPaint.
                    Log.Warn(ex, ex.Message);
                }
            }

            #endregion

            #region Field

            Int32 barMinimum;
            /// <summary>
            /// These defaults match the parameterless constructor: a range of 0 to 100 and a value
            /// of 50.
            /// </summary>
            Int32 trackerValue = (50);
            Int32 barMaximum = (100);

            readonly Color thumbOuterColor = Color.Gainsboro;
            readonly Color thumbInnerColor = Color.White;
            readonly Color thumbPenColor = Color.Silver;

            /// <summary>
            /// The outer and inner bar colours are equal, so the horizontal bar gradient shows one
            /// flat colour.
            /// </summary>
            readonly Color barOuterColor = Color.FromArgb(176, 196, 222); // LightSteelBlue
            readonly Color barInnerColor = Color.FromArgb(176, 196, 222);
            readonly Color barPenColor = Color.Gainsboro;

            #endregion
        }
    }

}
