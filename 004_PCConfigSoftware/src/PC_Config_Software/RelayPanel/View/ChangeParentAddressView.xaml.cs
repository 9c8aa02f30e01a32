/*
 * Code-behind for the parent-address dialog. The parent serial box accepts only keystrokes that
 * parse as hex, and the update button closes the window that hosts the view.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;
using static System.Globalization.NumberStyles;
using static System.StringComparison;
using System.Windows;

namespace PC_Config_Software.RelayPanel.View
{
    /// <summary>
    /// Interaction logic for ChangeParentAddressView.xaml
    /// </summary>
    public partial class ChangeParentAddressView : UserControl
    {
        public ChangeParentAddressView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A keystroke that is not a hex digit is marked handled and never reaches the box.
        /// </summary>
        private void TextBoxParentSerialAddress_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !uint.TryParse(e.Text, HexNumber, CultureInfo.CurrentCulture, out _);
        }

        private void UpdateParentButton_Click(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow((DependencyObject)sender);
            // Window.GetWindow gives null when the view is not hosted in a window, hence the
            // null-conditional Close.
            window?.Close();
        }
    }
}
