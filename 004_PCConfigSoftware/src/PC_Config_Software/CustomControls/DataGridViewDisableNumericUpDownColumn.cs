using System.Windows.Forms;

namespace PC_Config_Software.CustomControls
{
    /// <summary>
    /// Number column whose range, format and Enabled state are stored on its template cell, as
    /// DataGridViewDisableTextBoxColumn does.
    /// </summary>
    public sealed class DataGridViewDisableNumericUpDownColumn : DataGridViewColumn
    {
        public DataGridViewDisableNumericUpDownColumn() : base(new DataGridViewDisableNumericUpDownCell())
        {
        }

        private DataGridViewDisableNumericUpDownCell Template => (DataGridViewDisableNumericUpDownCell)CellTemplate;

        public int DecimalPlaces { get => Template.DecimalPlaces; set => Template.DecimalPlaces = value; }
        public decimal Increment { get => Template.Increment; set => Template.Increment = value; }
        public decimal Minimum { get => Template.Minimum; set => Template.Minimum = value; }
        public decimal Maximum { get => Template.Maximum; set => Template.Maximum = value; }
        public bool ThousandsSeparator { get => Template.ThousandsSeparator; set => Template.ThousandsSeparator = value; }

        public EnableEnum Enabled
        {
            get => Template.Enabled;
            set
            {
                Template.Enabled = value;
                // As the text box column: Disable clears ReadOnly, and any other value sets it.
                ReadOnly = value != EnableEnum.Disabled;
            }
        }
    }
}
