using System.Security;
using System.Windows;
using System.Windows.Controls;
using EldaLia.UpdateDevice.ViewModel;
using EldaLia.Utility;
using FrescoUI;
using GalaSoft.MvvmLight.Messaging;

namespace EldaLia.UpdateDevice.View
{
    /// <summary>
    /// Devices found over Ethernet, or the USB drive to prepare, and the update button. It also
    /// answers a device's request for a passphrase with the passphrase dialog.
    /// </summary>
    public partial class UpdateDeviceView : UserControl
    {
        public UpdateDeviceView()
        {
            InitializeComponent();
            Messenger.Default.Register<NotificationMessage>(this, Constants.TrySetPassphraseToken, AskPassphrase);
        }

        private void AskPassphrase(NotificationMessage message) => Dispatcher.Invoke(() =>
        {
            if (!(message.Sender is DeviceViewModel device))
            {
                return;
            }
            var text = message.Notification == Constants.RetrySetPassphrase
                ? $"The passphrase did not decrypt device {device.SerialNumber:X8}. Enter its passphrase again"
                : $"Enter the passphrase of device {device.SerialNumber:X8}";
            var dialog = new PassphraseDialog(text) { Owner = Window.GetWindow(this) };
            if (dialog.ShowDialog() == true)
            {
                Messenger.Default.Send<(SecureString Passphrase, DeviceViewModel Device)>((dialog.Password, device), Constants.TrySetPassphraseResultToken);
            }
        });
    }
}
