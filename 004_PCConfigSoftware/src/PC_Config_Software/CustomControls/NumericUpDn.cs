using System.Windows;
using Xceed.Wpf.Toolkit;

namespace PC_Config_Software.CustomControls
{
    /// <summary>
    /// A whole-number box with up and down buttons from 0: NumValue is its value, and
    /// TxtNum_TextChanged is raised when the value changes.
    /// </summary>
    public class NumericUpDn : IntegerUpDown
    {
        public NumericUpDn()
        {
            Minimum = 0;
            Value = 0;
            ValueChanged += (sender, e) => TxtNum_TextChanged?.Invoke(this, e);
        }

        public int NumValue
        {
            get => Value ?? 0;
            set => Value = value;
        }

        public event RoutedEventHandler TxtNum_TextChanged;
    }
}
