/*
 * A text box cell with an Enabled state. When Enabled, it edits and paints normally. Any other
 * state makes the cell read-only once it sits in the grid and switches to custom painting.
 * Disabled fills the cell with DisabledBackColor and draws no text. Other states keep the style's
 * back colour and draw the formatted text.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PC_Config_Software.CustomControls
{
    public class DataGridViewDisableTextBoxCell : DataGridViewTextBoxCell
    {
        /// <summary>
        /// The fill colour used only in the Disabled state; it can be set per cell.
        /// </summary>
        public Color DisabledBackColor { get; set; } = Color.FromArgb(133, 143, 154);
        /// <summary>
        /// Backing field read by Paint to choose between the custom drawing and the base drawing.
        /// </summary>
        private EnableEnum enabledValue;

        public DataGridViewDisableTextBoxCell()
            : base()
        {
            // New cells, including column templates, start enabled.
            enabledValue = EnableEnum.Enabled;
        }

        public EnableEnum Enabled
        {
            get
            {
                return enabledValue;
            }
            set
            {
                enabledValue = value;
                // Enabled always clears ReadOnly. There is no display style to switch here, unlike
                // the combo box cell.
                if (value == EnableEnum.Enabled)
                {
                    ReadOnly = false;
                }
                else
                {
                    // ReadOnly is set only when the cell has a real row and column. A template or
                    // detached cell just stores the state.
                    if (ColumnIndex != -1 && RowIndex != -1)
                    {
                        ReadOnly = true;
                    }
                }
            }
        }

        /// <summary>
        /// Copies Enabled so cells made from a template inherit its state.
        /// </summary>
        public override object Clone()
        {
            DataGridViewDisableTextBoxCell cell = (DataGridViewDisableTextBoxCell)base.Clone();
            cell.Enabled = this.Enabled;
            return cell;
        }

        /// <summary>
        /// Enabled cells use the base painting; every other state is drawn here from background,
        /// border and text.
        /// </summary>
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex
            , DataGridViewElementStates elementState, object value, object formattedValue, string errorText
            , DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle
            , DataGridViewPaintParts paintParts)
        {
            // Each part is drawn only if requested in paintParts. The brush is disposed straight
            // after the fill.
            if (enabledValue != EnableEnum.Enabled)
            {
                if ((paintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background)
                {
                    SolidBrush cellBackground;
                    if (enabledValue == EnableEnum.Disabled)
                    {
                        cellBackground = new SolidBrush(this.DisabledBackColor);
                    }
                    else
                    {
                        cellBackground = new SolidBrush(cellStyle.BackColor);
                    }
                    graphics.FillRectangle(cellBackground, cellBounds);
                    cellBackground.Dispose();
                }

                if ((paintParts & DataGridViewPaintParts.Border) == DataGridViewPaintParts.Border)
                {
                    PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
                }

                // The text area is the cell bounds offset by the widths reported by BorderWidths,
                // so the text stays off the border.
                Rectangle buttonArea = cellBounds;
                Rectangle buttonAdjustment = this.BorderWidths(advancedBorderStyle);
                buttonArea.X += buttonAdjustment.X;
                buttonArea.Y += buttonAdjustment.Y;
                buttonArea.Height -= buttonAdjustment.Height;
                buttonArea.Width -= buttonAdjustment.Width;
                // Drawing an empty string leaves a Disabled cell blank, whatever its value.
                if (enabledValue == EnableEnum.Disabled)
                {
                    if (formattedValue is string)
                    {
                        TextRenderer.DrawText(graphics, string.Empty, this.DataGridView.Font, buttonArea, cellStyle.ForeColor);
                    }
                }
                else
                {
                    // Other non-Enabled states show the value with the grid's font and the cell's
                    // fore colour.
                    if (formattedValue is string)
                    {
                        TextRenderer.DrawText(graphics, (string)formattedValue, this.DataGridView.Font, buttonArea, cellStyle.ForeColor);
                    }
                }
            }
            else
            {
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
            }
        }
    }
}
