/*
 * Code-behind for the relay panel editor. It subscribes to ChangeParentAddressViewModel messages
 * sent under the ShowChangeParentDialog token, opens each one as a modal tool window and limits
 * serial-box keystrokes to hex digits.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static System.Globalization.NumberStyles;
using static System.StringComparison;
using FrescoUI.Utility;
using PC_Config_Software.RelayPanel.ViewModel;
using Xceed.Wpf.Toolkit;

namespace PC_Config_Software.RelayPanel.View
{
    /// <summary>
    /// Interaction logic for RelayPanelEditorView.xaml
    /// </summary>
    public partial class RelayPanelEditorView : UserControl
    {
        public RelayPanelEditorView()
        {
            InitializeComponent();
            // Only messages sent with this token reach ShowMassChange.
            Messenger.Default.Register<ChangeParentAddressViewModel>(this, RelayPanelEditorViewModel.ShowChangeParentDialog, ShowMassChange);
        }

        private void ShowMassChange(ChangeParentAddressViewModel m)
        {
            // The received view model becomes the DataContext of a new dialog view.
            var view = new ChangeParentAddressView
            {
                DataContext = m
            };
            // A tool window sized to its content, centred on its owner and kept out of the
            // taskbar.
            new Window
            {
                ShowInTaskbar = false,
                WindowStyle = WindowStyle.ToolWindow,
                Content = view,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            }.ShowDialog(AppWindow.MainApp);
        }

        /// <summary>
        /// Keystrokes that do not parse as hex are marked handled and dropped.
        /// </summary>
        private void TextBoxSerial_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !int.TryParse(e.Text, HexNumber, CultureInfo.CurrentCulture, out _);
        }
    }
}
