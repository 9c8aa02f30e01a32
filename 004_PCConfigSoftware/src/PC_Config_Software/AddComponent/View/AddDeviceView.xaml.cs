/*
 * Dialog for adding devices, bound to the given AddDeviceViewModel; Save and Close only set
 * DialogResult to true or false.
 */
namespace PC_Config_Software.AddComponent.View
{
    using System.Windows;
    using MahApps.Metro.Controls;
    using ViewModel;

    /// <summary>
    /// Interaction logic for AddDeviceView.xaml
    /// </summary>
    public partial class AddDeviceView
    {
        public AddDeviceView(AddDeviceViewModel viewModel)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // In WPF, setting DialogResult on a window shown with ShowDialog also closes it.
            this.DialogResult = true;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
