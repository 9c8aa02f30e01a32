/*
 * Draws a button cell normally while it is Enabled, and otherwise as a greyed, disabled push
 * button, keeping ReadOnly in step with the state. The state lives in enabledValue, which Clone
 * copies so that cells made from a template inherit it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PC_Config_Software.CustomControls
{
    /// <summary>
    /// Button cell that is drawn flat and greyed when not Enabled; only Enabled leaves it clickable.
    /// </summary>
    public class DataGridViewDisableButtonCell : DataGridViewButtonCell
    {
        /// <summary>
        /// New cells start Enabled.
        /// </summary>
        private EnableEnum enabledValue = EnableEnum.Enabled;

        public EnableEnum Enabled
        {
            get => enabledValue;
            set
            {
                enabledValue = value;
                // A template or shared-row cell has index -1; its read-only state comes from the column.
                if (value == EnableEnum.Enabled)
                    ReadOnly = false;
                else if (ColumnIndex != -1 && RowIndex != -1)
                    ReadOnly = true;
            }
        }

        /// <summary>
        /// The state is copied onto the clone, so rows made from a template cell keep it.
        /// </summary>
        public override object Clone()
        {
            var clone = (DataGridViewDisableButtonCell)base.Clone();
            clone.Enabled = Enabled;
            return clone;
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates elementState, object value, object formattedValue, string errorText,
            DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // Any state other than Enabled takes the custom drawing below.
            if (enabledValue == EnableEnum.Enabled)
            {
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText,
                    cellStyle, advancedBorderStyle, paintParts);
                return;
            }

            // Background and border are drawn only when the grid asks for them.
            if ((paintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background)
            {
                using (var backgroundBrush = new SolidBrush(cellStyle.BackColor))
                    graphics.FillRectangle(backgroundBrush, cellBounds);
            }
            if ((paintParts & DataGridViewPaintParts.Border) == DataGridViewPaintParts.Border)
                PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);

            // The button fills the cell inside its borders.
            var buttonArea = cellBounds;
            var borderWidths = BorderWidths(advancedBorderStyle);
            buttonArea.X += borderWidths.X;
            buttonArea.Y += borderWidths.Y;
            buttonArea.Height -= borderWidths.Height;
            buttonArea.Width -= borderWidths.Width;
            // The button is drawn whatever paintParts holds; the caption follows in grey only when
            // the formatted value is a string.
            ButtonRenderer.DrawButton(graphics, buttonArea, System.Windows.Forms.VisualStyles.PushButtonState.Disabled);
            if (formattedValue is string text)
                TextRenderer.DrawText(graphics, text, DataGridView.Font, buttonArea, SystemColors.GrayText);
        }
    }
}
