using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;

namespace EldaLia.Settings.View
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView : UserControl
    {
        public SettingsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting Handled to true discards the typed text. The pattern matches when the input
        /// holds any character that is not a digit.
        /// </summary>
        private void PortTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e) =>
            // Only allow numeric input
            e.Handled = Regex.IsMatch(e.Text, "[^0-9]+");

        private void ChannelsTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e) =>
            // Only allow alphanumeric characters, commas and spaces
            e.Handled = Regex.IsMatch(e.Text, "[^0-9a-zA-Z, ]+");
    }
}
