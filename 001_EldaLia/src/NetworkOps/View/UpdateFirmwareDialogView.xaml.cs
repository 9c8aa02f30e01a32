using System;
using System.ComponentModel;
using System.Windows;
using EldaLia.NetworkOps.ViewModel;
using FrescoService.Network;
using MahApps.Metro.Controls;

namespace EldaLia.NetworkOps.View
{
    /// <summary>
    /// Shows the progress of an update run; the run starts once the window is shown.
    /// </summary>
    public sealed partial class UpdateFirmwareDialogView : MetroWindow, IDisposable
    {
        private readonly TransferType transferType;

        public UpdateFirmwareDialogView(TransferType transferType)
        {
            InitializeComponent();
            this.transferType = transferType;
        }

        private UpdateFirmwareDialogViewModel ViewModel => (UpdateFirmwareDialogViewModel)DataContext;

        private void Window_ContentRendered(object sender, EventArgs e) => ViewModel.Start(transferType);

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // A running update is canceled first; the window closes once it has stopped.
            if (ViewModel.IsRunning)
            {
                ViewModel.Cancel();
                e.Cancel = true;
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e) => Close();

        public void Dispose() => (DataContext as IDisposable)?.Dispose();
    }
}
