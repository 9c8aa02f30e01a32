/*
 * A button column whose cell template is DataGridViewDisableButtonCell. It keeps the template's
 * Enabled state and the column's ReadOnly flag in step, in both directions.
 */
using System.Windows.Forms;

namespace PC_Config_Software.CustomControls
{
    public sealed class DataGridViewDisableButtonColumn : DataGridViewButtonColumn
    {
        public DataGridViewDisableButtonColumn() : base()
        {
            // The casts in both properties rely on the template being this cell type.
            this.CellTemplate = new DataGridViewDisableButtonCell();
        }

        /// <summary>
        /// Setting Enabled makes the column read-only for any value other than Enabled, and clears
        /// read-only for Enabled. That assignment goes through the ReadOnly override below. There,
        /// a Disabled template stays Disabled, because only an Enabled template is changed.
        /// </summary>
        public EnableEnum Enabled
        {
            get
            {
                return ((DataGridViewDisableButtonCell)CellTemplate).Enabled;
            }
            set
            {
                ((DataGridViewDisableButtonCell)this.CellTemplate).Enabled = value;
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

        /// <summary>
        /// Setting true turns an Enabled template into ReadOnly, and setting false turns a ReadOnly
        /// template back into Enabled. Any other template state is left unchanged.
        /// </summary>
        public override bool ReadOnly
        {
            get
            {
                return base.ReadOnly;
            }
            set
            {
                base.ReadOnly = value;
                if (value == true)
                {
                    if (((DataGridViewDisableButtonCell)this.CellTemplate).Enabled == EnableEnum.Enabled)
                    {
                        ((DataGridViewDisableButtonCell)this.CellTemplate).Enabled = EnableEnum.ReadOnly;
                    }
                }
                else
                {
                    if (((DataGridViewDisableButtonCell)this.CellTemplate).Enabled == EnableEnum.ReadOnly)
                    {
                        ((DataGridViewDisableButtonCell)this.CellTemplate).Enabled = EnableEnum.Enabled;
                    }
                }
            }
        }
    }
}
