/*
 * Code-behind for the DalriRio device settings panel. It filters serial-address keystrokes to hex
 * digits and checks each new ID spinner value against the editor view model held in DataContext.
 * An ID that another hardware node already uses is moved on in the direction the user stepped,
 * until a free ID in 1–127 turns up; if none does, the spinner goes back to the current ID.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;
using static System.Globalization.NumberStyles;
using static System.StringComparison;

namespace PC_Config_Software.DalriRio.View
{
    /// <summary>
    /// Interaction logic for DalriRioDeviceSettingsView.xaml
    /// </summary>
    public partial class DalriRioDeviceSettingsView : UserControl
    {
        public DalriRioDeviceSettingsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Marks a keystroke handled, and so drops it, unless its text parses as a hexadecimal
        /// integer.
        /// </summary>
        private void TextBoxSerialAddress_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !int.TryParse(e.Text, HexNumber, CultureInfo.CurrentCulture, out _);
        }

        private void numericUpDownIdNumber_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e)
        {
            var viewModel = (DalriRio.ViewModel.DalriRioEditorViewModel)DataContext;
            // Stays 255 when the spinner is empty or above 255, and the range check below then
            // rejects it.
            var deviceIdNumber = 255;
            // Captured before any change so that the old and current hotel numbers can both be
            // passed on at the end.
            var assignment = viewModel.Model.HotelNumber;

            if (numericUpDownIdNumber.Value <= 255)
                deviceIdNumber = (byte)numericUpDownIdNumber.Value;

            if (deviceIdNumber != viewModel.DeviceId)
            {
                if (deviceIdNumber <= 127 && deviceIdNumber > 0)
                {
                    if (!viewModel.SystemData.HardwareNodes.CheckDeviceIdUniqueness(deviceIdNumber, viewModel.CurrentHardwareNode))
                    {
                        // The search follows the user's step. With current ID 5 and 6 entered but
                        // taken, the loop tries 7, 8 and so on. With 4 entered but taken, it tries
                        // 3, 2 and 1.
                        if (deviceIdNumber > viewModel.DeviceId)
                        {
                            // Stops at 128 so the check below can tell that no free ID was found
                            // above.
                            do
                                deviceIdNumber++;
                            while (!viewModel.SystemData.HardwareNodes.CheckDeviceIdUniqueness(deviceIdNumber, viewModel.CurrentHardwareNode) && deviceIdNumber < 128);
                            if (deviceIdNumber <= 127)
                            {
                                numericUpDownIdNumber.Value = deviceIdNumber;
                                viewModel.DeviceId = deviceIdNumber;
                            }
                            else
                            {
                                // No free ID up to 127, so the unchanged current ID is shown
                                // again.
                                numericUpDownIdNumber.Value = viewModel.DeviceId;
                            }
                        }
                        else
                        {
                            // Stops at 0, which is never accepted as an ID.
                            do
                                deviceIdNumber--;
                            while (!viewModel.SystemData.HardwareNodes.CheckDeviceIdUniqueness(deviceIdNumber, viewModel.CurrentHardwareNode) && deviceIdNumber > 0);
                            if (deviceIdNumber > 0)
                            {
                                numericUpDownIdNumber.Value = deviceIdNumber;
                                viewModel.DeviceId = deviceIdNumber;
                            }
                            else
                            {
                                numericUpDownIdNumber.Value = viewModel.DeviceId;
                            }
                        }
                    }
                    else
                    {
                        viewModel.DeviceId = numericUpDownIdNumber.Value.Value;
                        // For a model "526" device on card 1 whose parent node is virtual, the
                        // parent takes the same ID.
                        if (viewModel.CurrentLibraryNode.Model == "526" && viewModel.Model.CardNumber == 1 && !(viewModel.CurrentHardwareNode.Parent is null) && viewModel.CurrentHardwareNode.Parent.DataObject.IsVirtual)
                        {
                            viewModel.CurrentHardwareNode.Parent.DataObject.DeviceId = viewModel.DeviceId;
                        }
                    }
                }
                else
                {
                    // Out of range (0 or above 127), so the spinner reverts to the current ID.
                    numericUpDownIdNumber.Value = viewModel.DeviceId;
                }
                // Runs for every value that differed from the current ID, reverted ones included.
                viewModel.SystemData.ChangeHotelNumberOfAssignment(assignment, viewModel.Model.HotelNumber);
            }
        }
    }
}
