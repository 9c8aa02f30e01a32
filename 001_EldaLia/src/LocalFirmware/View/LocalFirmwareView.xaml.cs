using System.Windows;
using System.Windows.Controls;
using EldaLia.LocalFirmware.ViewModel;

namespace EldaLia.LocalFirmware.View
{
    /// <summary>
    /// The local firmware tree; the view model takes it as the owner of the dialogs it opens.
    /// </summary>
    public partial class LocalFirmwareView : UserControl
    {
        public LocalFirmwareView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is LocalFirmwareViewModel viewModel)
            {
                viewModel.View = this;
            }
        }
    }
}
