using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace PC_Config_Software.CustomControls
{
    /// <summary>
    /// Number cell with three states, painted and edited as the text box cell; it carries the
    /// range and format that its column was given, and a number typed into it is kept within
    /// that range, as a numeric up-down keeps it.
    /// </summary>
    public class DataGridViewDisableNumericUpDownCell : DataGridViewDisableTextBoxCell
    {
        public int DecimalPlaces { get; set; }
        public decimal Increment { get; set; } = 1;
        public decimal Minimum { get; set; }
        public decimal Maximum { get; set; } = 100;
        public bool ThousandsSeparator { get; set; }

        /// <summary>New cells are cloned from the column's template, so the range is copied.</summary>
        public override object Clone()
        {
            var cell = (DataGridViewDisableNumericUpDownCell)base.Clone();
            cell.DecimalPlaces = DecimalPlaces;
            cell.Increment = Increment;
            cell.Minimum = Minimum;
            cell.Maximum = Maximum;
            cell.ThousandsSeparator = ThousandsSeparator;
            return cell;
        }

        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
        {
            decimal number;
            if (decimal.TryParse(formattedValue as string, out number))
            {
                formattedValue = Math.Max(Minimum, Math.Min(Maximum, number)).ToString();
            }
            return base.ParseFormattedValue(formattedValue, cellStyle, formattedValueTypeConverter, valueTypeConverter);
        }
    }
}
