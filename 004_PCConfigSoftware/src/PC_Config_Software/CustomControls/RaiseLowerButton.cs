using System.Windows;

namespace PC_Config_Software.CustomControls
{
    /// <summary>
    /// The raise and lower buttons of ChannelSliderRaiseLower: a whole percent from 0 to 100 in
    /// NumValue, and Num_TextChanged raised when it changes.
    /// </summary>
    public class RaiseLowerButton : NumericUpDn
    {
        public RaiseLowerButton()
        {
            Maximum = 100;
            TxtNum_TextChanged += (sender, e) => Num_TextChanged?.Invoke(this, e);
        }

        public event RoutedEventHandler Num_TextChanged;
    }
}
