/*
 * A combo box column whose cell template is DataGridViewDisableComboBoxCell. Its Enabled setter
 * stores the state on the template and sets the column's ReadOnly to match.
 */
using System.Windows.Forms;

namespace PC_Config_Software.CustomControls
{
    public sealed class DataGridViewDisableComboBoxColumn : DataGridViewComboBoxColumn
    {
        public DataGridViewDisableComboBoxColumn()
            : base()
        {
            // The casts in Enabled rely on the template being this cell type.
            this.CellTemplate = new DataGridViewDisableComboBoxCell();
        }

        /// <summary>The font of the column's cells.</summary>
        public System.Drawing.Font Font
        {
            // Reads and writes the font of DefaultCellStyle, so cells with no font of their own
            // use it.
            get => DefaultCellStyle.Font;
            set => DefaultCellStyle.Font = value;
        }

        /// <summary>
        /// Any value other than Enabled makes the column read-only, and Enabled clears read-only.
        /// Unlike the button column, the ReadOnly override here only passes the value through, so
        /// setting ReadOnly directly leaves the template's state unchanged.
        /// </summary>
        public EnableEnum Enabled
        {
            get
            {
                return ((DataGridViewDisableComboBoxCell)this.CellTemplate).Enabled;
            }
            set
            {
                ((DataGridViewDisableComboBoxCell)this.CellTemplate).Enabled = value;
                if ((value == EnableEnum.Enabled) && this.ReadOnly)
                {
                    this.ReadOnly = false;
                }
                else if ((value != EnableEnum.Enabled) && (this.ReadOnly == false))
                {
                    this.ReadOnly = true;
                }
            }
        }

        public override bool ReadOnly
        {
            get
            {
                return base.ReadOnly;
            }
            set
            {
                base.ReadOnly = value;
            }
        }

        /// <summary>
        /// Copies Enabled onto the clone, which also sets the clone's ReadOnly to match.
        /// </summary>
        public override object Clone()
        {
            DataGridViewDisableComboBoxColumn column = base.Clone() as DataGridViewDisableComboBoxColumn;
            column.Enabled = this.Enabled;

            return column;
        }
    }
}
