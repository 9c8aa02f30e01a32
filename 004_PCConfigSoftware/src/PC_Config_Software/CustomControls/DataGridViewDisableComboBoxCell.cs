/*
 * A combo box cell with an Enabled state. When Enabled, it paints and edits like a normal combo
 * box. Any other state hides the drop-down button, makes the cell read-only once it sits in the
 * grid, and switches to custom painting. Disabled fills the cell with DisabledBackColor and draws
 * no text. Other states keep the style's back colour and draw the formatted text as plain text.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PC_Config_Software.CustomControls
{
    public class DataGridViewDisableComboBoxCell : DataGridViewComboBoxCell
    {
        /// <summary>
        /// The fill colour used only in the Disabled state; it can be set per cell.
        /// </summary>
        public Color DisabledBackColor { get; set; } = Color.FromArgb(133, 143, 154);
        /// <summary>
        /// Backing field read by Paint to choose between the custom drawing and the base drawing.
        /// </summary>
        private EnableEnum enabledValue;

        public DataGridViewDisableComboBoxCell()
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

                // enable control:
                if (value == EnableEnum.Enabled)
                {
                    // Shows the normal drop-down button so the value can be picked.
                    this.DisplayStyle = DataGridViewComboBoxDisplayStyle.ComboBox;
                    ReadOnly = false;
                }
                // disable but don't gray-out:
                else
                {
                    // Hides the drop-down button, which leaves the cell looking like plain text.
                    this.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
                    // ReadOnly is set only when the cell has a real row and column. For a template
                    // or detached cell, only the display style and the stored state change.
                    if (ColumnIndex != -1 && RowIndex != -1)
                    {
                        ReadOnly = true;
                    }
                }
            }
        }

        /// <summary>
        /// Copies Enabled so cells made from a column template inherit its state. Assigning it
        /// re-runs the setter on the copy, so the copy's display style is also updated.
        /// </summary>
        public override object Clone()
        {
            DataGridViewDisableComboBoxCell cell = (DataGridViewDisableComboBoxCell)base.Clone();
            cell.Enabled = this.Enabled;
            return cell;
        }

        /// <summary>
        /// Enabled cells use the base combo box painting; every other state is drawn here from
        /// background, border and text.
        /// </summary>
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex
            , DataGridViewElementStates elementState, object value, object formattedValue, string errorText
            , DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle
            , DataGridViewPaintParts paintParts)
        {
            if (enabledValue != EnableEnum.Enabled)
            {
                // Each part is drawn only if the grid asked for it in paintParts. The brush is
                // disposed straight after the fill.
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
                // so the text does not overlap the border just painted.
                Rectangle buttonArea = cellBounds;
                Rectangle buttonAdjustment = this.BorderWidths(advancedBorderStyle);
                buttonArea.X += buttonAdjustment.X;
                buttonArea.Y += buttonAdjustment.Y;
                buttonArea.Height -= buttonAdjustment.Height;
                buttonArea.Width -= buttonAdjustment.Width;
                if (enabledValue == EnableEnum.Disabled)
                {
                    // Drawing an empty string leaves a Disabled cell blank, even when it holds a
                    // value.
                    if (formattedValue is string)
                    {
                        TextRenderer.DrawText(graphics, string.Empty, this.DataGridView.Font, buttonArea, cellStyle.ForeColor);
                    }
                }
                else
                {
                    // Non-Enabled states other than Disabled show the value with the grid's font
                    // and the cell's fore colour, without a drop-down.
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
