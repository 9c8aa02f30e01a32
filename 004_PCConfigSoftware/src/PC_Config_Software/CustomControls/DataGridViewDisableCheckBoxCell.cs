/*
 * A DataGridView check-box column whose cells can be set to a state other than Enabled, in which
 * editing is blocked and the check box is not drawn. The column's Enabled property sets the cell
 * template's Enabled and keeps the column's ReadOnly in step with it. When a cell is not Enabled,
 * its Paint draws the background, border and any text itself. When it is Enabled, painting is left
 * to the base check-box cell.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PC_Config_Software.CustomControls
{
    public sealed class DataGridViewDisableCheckBoxColumn : DataGridViewCheckBoxColumn
    {
        public DataGridViewDisableCheckBoxColumn()
        {
            // New cells in this column are copies of this template, so they start with its Enabled
            // value.
            CellTemplate = new DataGridViewDisableCheckBoxCell();
        }
        public EnableEnum Enabled
        {
            get => ((DataGridViewDisableCheckBoxCell) CellTemplate).Enabled;
            set
            {
                ((DataGridViewDisableCheckBoxCell) CellTemplate).Enabled = value;

                // Any value other than Enabled makes the column read-only, which stops clicks from
                // toggling its cells.
                if (value == EnableEnum.Enabled && ReadOnly)
                    ReadOnly = false;

                else if (value != EnableEnum.Enabled && !ReadOnly)
                    ReadOnly = true;
            }
        }
        public override bool ReadOnly
        {
            get => base.ReadOnly;
            set => base.ReadOnly = value;
        }
        public override object Clone()
        {
            var clone = (base.Clone() as DataGridViewDisableCheckBoxColumn);
            // Setting Enabled again on the copy also reapplies ReadOnly for it.
            clone.Enabled = Enabled;
            return clone;
        }
    }

    public class DataGridViewDisableCheckBoxCell : DataGridViewCheckBoxCell
    {
        /// <summary>
        /// Used only by Paint when the state is Disabled; other non-enabled states keep the style's
        /// back colour.
        /// </summary>
        public Color DisabledBackColor { get; set; } = Color.FromArgb(133, 143, 154);

        private EnableEnum enabledValue;
        public DataGridViewDisableCheckBoxCell()
        {
            enabledValue = EnableEnum.Enabled;
        }
        public EnableEnum Enabled
        {
            get => enabledValue;
            set
            {
                enabledValue = value;

                if (value == EnableEnum.Enabled)
                    ReadOnly = false;

                else if (ColumnIndex != -1 && RowIndex != -1)
                    ReadOnly = true;
            }
        }
        public override object Clone()
        {
            var clone = (base.Clone() as DataGridViewDisableCheckBoxCell);
            // The state field is copied through the setter, so the copy also gets ReadOnly.
            clone.Enabled = Enabled;
            return clone;
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds,
        Rectangle cellBounds, int rowIndex,
        DataGridViewElementStates elementState,
        object value, object formattedValue, string errorText,
        DataGridViewCellStyle cellStyle,
        DataGridViewAdvancedBorderStyle advancedBorderStyle,
        DataGridViewPaintParts paintParts)
        {
            // Each non-enabled state skips base painting, so the check glyph is never drawn.
            if (enabledValue != EnableEnum.Enabled)
            {
                if ((paintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background)
                {
                    using (var backgroundBrush = new SolidBrush(enabledValue == EnableEnum.Disabled ?
                                                                                DisabledBackColor : cellStyle.BackColor))
                        graphics.FillRectangle(backgroundBrush, cellBounds);
                }

                if ((paintParts & DataGridViewPaintParts.Border) == DataGridViewPaintParts.Border)
                {
                    PaintBorder(graphics, clipBounds, cellBounds, cellStyle,
                                        advancedBorderStyle);
                }
                var bounds = cellBounds;
                var borderWidths = BorderWidths(advancedBorderStyle);

                // BorderWidths gives left, top, right and bottom in X, Y, Width and Height. For
                // example, 1-pixel borders on a 100×20 cell at (0,0) give a text area at (1,1)
                // that is 99×19.
                bounds.X += borderWidths.X;
                bounds.Y += borderWidths.Y;
                bounds.Height -= borderWidths.Height;
                bounds.Width -= borderWidths.Width;
                if (enabledValue == EnableEnum.Disabled)
                {
                    // Drawing an empty string leaves a Disabled cell blank apart from its
                    // background and border.
                    if (formattedValue is string)
                    {
                        TextRenderer.DrawText(graphics, string.Empty,
                            DataGridView.Font, bounds, cellStyle.ForeColor);
                    }
                }
                else
                {
                    if (formattedValue is string)
                    {
                        // A state that is neither Enabled nor Disabled shows the formatted text in
                        // place of the check box.
                        TextRenderer.DrawText(graphics, (string)formattedValue,
                            DataGridView.Font, bounds, cellStyle.ForeColor);
                    }
                }

            }
            else
            {
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value,
                                   formattedValue, errorText, cellStyle,
                                   advancedBorderStyle, paintParts);
            }
        }
    }
}
