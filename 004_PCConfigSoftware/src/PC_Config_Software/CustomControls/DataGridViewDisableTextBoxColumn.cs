/*
 * Column for a DataGridView that uses a DataGridViewDisableTextBoxCell as its cell template,
 * exposes the template's EnableEnum state as Enabled, and keeps the column's ReadOnly flag in step
 * with it.
 */
using System.Windows.Forms;

namespace PC_Config_Software.CustomControls
{
    public sealed class DataGridViewDisableTextBoxColumn : DataGridViewTextBoxColumn
    {
        public DataGridViewDisableTextBoxColumn()
        {
            CellTemplate = new DataGridViewDisableTextBoxCell();
        }

        public EnableEnum Enabled
        {
            // Reads the state from the cell template only, not from any cell already in the grid.
            get => (((DataGridViewDisableTextBoxCell)CellTemplate).Enabled);
            set
            {
                ((DataGridViewDisableTextBoxCell)CellTemplate).Enabled = value;
                // Enabled clears ReadOnly; Disabled and ReadOnly both set it.
                if (value == EnableEnum.Enabled && ReadOnly)
                {
                    ReadOnly = false;
                }
                else if (value != EnableEnum.Enabled && !ReadOnly)
                {
                    ReadOnly = true;
                }
            }
        }

        public override bool ReadOnly
        {
            set => base.ReadOnly = value;
            get => base.ReadOnly;
        }
    }
}
