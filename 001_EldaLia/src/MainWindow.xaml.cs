/*
 * Drives the main window, which is bound to a MainViewModel through DataContext. It shows message
 * boxes for update notifications sent over the MVVM Light messenger, restores and saves window
 * placement in the user settings, and hooks the window procedure so that USB device arrival or
 * removal refreshes the view model's drives. Once content is rendered, it checks for a newer copy
 * of this application, loads firmware archive data, downloads new firmware files, and only then
 * initializes the view model. Closing is refused while the edited product channels differ from the
 * saved ones.
 */
using EldaLia.NetworkOps.Model;
using EldaLia.NetworkOps.View;
using EldaLia.Settings.ViewModel;
using EldaLia.Utility;
using EldaLia.ViewModel;
using FrescoService.Services;
using GalaSoft.MvvmLight.Messaging;
using LanguageExt;
using LanguageExt.ClassInstances;
using MahApps.Metro.Controls;
using Microsoft.Win32;
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Interop;
using static EldaLia.LocalFirmware.ViewModel.LocalFirmwareViewModel;
using static LanguageExt.Prelude;

namespace EldaLia
{
    public partial class MainWindow : MetroWindow
    {
        public MainViewModel ViewModel
        {
            get { return (MainViewModel)DataContext; }
            set { DataContext = value; }
        }

        private static NLog.Logger Log { get; } = NLog.LogManager.GetCurrentClassLogger();

        public MainWindow() : base()
        {
            InitializeComponent();
            // Registers for every NotificationMessage; DisplayMessage ignores any notification it
            // does not recognize.
            Messenger.Default.Register<GalaSoft.MvvmLight.Messaging.NotificationMessage>(this, DisplayMessage);
        }


        /// <summary>
        /// Failure notifications carry the exception in Sender, and StudioDownloadError carries the
        /// text to show there; success notifications show a fixed message.
        /// </summary>
        private void DisplayMessage(GalaSoft.MvvmLight.Messaging.NotificationMessage m)
        {
            switch (m.Notification)
            {
                case (EldaLia.ViewModel.MainViewModel.StudioUpdatedSuccessfully):
                    Xceed.Wpf.Toolkit.MessageBox.Show(this, "Successfully updated Studio", "Success", MessageBoxButton.OK);
                    break;
                case (EldaLia.ViewModel.MainViewModel.StudioUpdateFailed):
                    Xceed.Wpf.Toolkit.MessageBox.Show(this, $"Unable to update Studio\r\n{(m.Sender as Exception).Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
                case (EldaLia.ViewModel.MainViewModel.UsbUpdatedSuccessfully):
                    Xceed.Wpf.Toolkit.MessageBox.Show(this, "Successfully updated Fresco", "Success", MessageBoxButton.OK);
                    break;
                case (EldaLia.ViewModel.MainViewModel.UsbUpdateFailed):
                    Xceed.Wpf.Toolkit.MessageBox.Show(this, $"Unable to update Fresco over USB\r\n{(m.Sender as Exception).Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
                case (EldaLia.ViewModel.MainViewModel.StudioDownloadError):
                    Xceed.Wpf.Toolkit.MessageBox.Show(this, m.Sender as string, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
                default:
                    break;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Saved bounds are used only when the window is not wholly outside the virtual screen
            // and Left and Top are not the -1 default. For example, with the virtual screen
            // starting at 0 and a saved Width of 1024, a saved Left of -1200 gives -1200 <= -1024,
            // so the window falls back to 1024 x 768, centered.
            if (!(
                (Properties.Settings.Default.Left <= SystemParameters.VirtualScreenLeft - Properties.Settings.Default.Width) ||
                (Properties.Settings.Default.Top <= SystemParameters.VirtualScreenTop - Properties.Settings.Default.Height) ||
                (SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth <= Properties.Settings.Default.Left) ||
                (SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight <= Properties.Settings.Default.Top)) &&
                Properties.Settings.Default.Left != -1.0 &&
                Properties.Settings.Default.Top != -1.0)
            {

                Left = Properties.Settings.Default.Left;
                Top = Properties.Settings.Default.Top;
                // Enum.Parse throws if the saved text names no WindowState member.
                WindowState = (WindowState)Enum.Parse(typeof(WindowState), Properties.Settings.Default.WindowState);
                Height = Properties.Settings.Default.Height;
                Width = Properties.Settings.Default.Width;
            }
            else
            {
                Width = 1024;
                Height = 768;
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
                WindowState = WindowState.Normal;
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Save Last Used Values

            // Window Settings
            // Assert that changes to Product Channels are valid

            var set1 = new HashSet<EqStringOrdinalIgnoreCase, string>(ViewModel.SettingsViewModel.ProductChannels.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries));
            var set2 = new HashSet<EqStringOrdinalIgnoreCase, string>(Properties.Settings.Default.ProductChannels.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries));
            // Both channel strings are split on commas and spaces and compared as case-insensitive
            // sets, so "Stable, Beta" and "beta stable" count as equal. Any other difference
            // cancels the close.
            if (set1 != set2)
            {
                // Moves focus onward from the box named ChannelsTextBox, if it is found, before
                // the close is cancelled and the user is asked to confirm the channels.
                this.FindChild<System.Windows.Controls.TextBox>("ChannelsTextBox")?.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
                e.Cancel = true;
                MessageBox.Show($"Product Channels have been changed but have not been validated yet. Please confirm channel settings are correct before exiting.");
                return;
            }

            // Placement is saved only when the close goes ahead. Save writes every setting,
            // including any changed earlier in this run, such as the port from the command line.
            Properties.Settings.Default.Left = this.Left;
            Properties.Settings.Default.Top = this.Top;
            Properties.Settings.Default.WindowState = this.WindowState.ToString();
            Properties.Settings.Default.Height = this.Height;
            Properties.Settings.Default.Width = this.Width;
            Properties.Settings.Default.Save();     // Save the changes to disk
        }

        /// <summary>
        /// The window handle exists only once the source is initialized, so the message hook and
        /// the USB notification registration happen here rather than in the constructor.
        /// </summary>
        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            // Handle messages...
            IntPtr handle = new WindowInteropHelper(this).Handle;
            HwndSource.FromHwnd(handle)?.AddHook(new HwndSourceHook(HwndHandler));
            UsbNotification.RegisterUsbDeviceNotification(handle);

        }

        /// <summary>
        /// Both device arrival and removal-complete under WM_DEVICECHANGE trigger DrivesUpdated.
        /// handled stays false so WPF still processes every message.
        /// </summary>
        private IntPtr HwndHandler(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam, ref bool handled)
        {
            switch ((int)msg)
            {
                case UsbNotification.WmDevicechange:
                    switch ((int)wparam)
                    {
                        case UsbNotification.DbtDeviceremovecomplete:
                        case UsbNotification.DbtDevicearrival:
                            ViewModel.DrivesUpdated();
                            break;
                    }
                    break;
            }

            handled = false;
            return IntPtr.Zero;
        }

        /// <summary>
        /// Order matters here. The updater check comes first and may download and start a new copy
        /// and then request shutdown. Archive data is loaded before NewFilesAvailable is asked, and
        /// ViewModel.Initialize runs only after downloads finish.
        /// </summary>
        private async void Window_ContentRendered(object sender, EventArgs e)
        {
            Activate();
            // check if there is a new version of this software
            if (MainViewModel.NewUpdaterAvailable())
            {
                Initialize.Visibility = Visibility.Collapsed;
                if (MessageBox.Show(this, $"A new version of this application is available.  Would you like to download and install it?", "ZENROTRO Updater",
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // The dialog gets this window as its DataContext and is disposed once it
                    // closes. The downloaded EldaLia.exe is then started if present, and shutdown
                    // is requested either way.
                    using (var diag = new DownloadEldaLiaDialogView
                    {
                        Owner = Window.GetWindow(this),
                        DataContext = this
                    })
                    {
                        diag.ShowDialog();
                    }

                    // now that we have it, start it up and kill this process.
                    var path = Path.Combine(Core.Common.DefaultUpdateDirectory, "EldaLia.exe");
                    if (File.Exists(path))
                    {
                        Process.Start(path);
                    }

                    Application.Current.Shutdown();
                }
            }

            // A WebException while loading archive data is only logged, and the rest of startup
            // continues.
            try
            {
                await ViewModel.LocalFirmwareVM.LoadArchiveData(ViewModel.DefaultProductsXML, SettingsViewModel.LoadDefaultChannels());
            }
            catch (WebException ex)
            {
                Log.Warn(ex, "Failed to load archive data");
            }

            // check if there are new files available that are localfirmware and will need to download
            var newbles = ViewModel.LocalFirmwareVM.NewFilesAvailable().ToSeq();
            // newbles is taken once and reused for the emptiness check, the downloads, the message
            // and the log line.
            if (newbles.Any())
            {
                Initialize.Visibility = Visibility.Collapsed;
                try
                {
                    // PingAsync runs before any download, so a WebException there or in a download
                    // lands in the catch. Items downloaded before the failure stay marked
                    // ExistsOnDisk, with their Changes already read.
                    var updateService = new UpdateService();
                    await updateService.PingAsync();
                    foreach (var item in newbles)
                    {
                        // Download those ones only, update UI
                        string archivePath = await LocalFirmware.ViewModel.LocalFirmwareViewModel.DownloadFileAsync(updateService, item.ChannelName, (item.Parent as LocalFirmware.ViewModel.ProductFamilyViewModel).ProductManifest, item.Revision);
                        item.ExistsOnDisk = true;
                        item.Changes = LocalFirmware.ViewModel.LocalFirmwareViewModel.ReadChangeFileFromArchive(archivePath);
                    }
                    // Lists each product family once; for example, two new revisions of one family
                    // give a single line.
                    MessageBox.Show(this, $"New files have been added for the following products: \r\n{string.Join(Environment.NewLine, newbles.Select(s => s.ProductFamily).Distinct())}",
                    "File Repository", MessageBoxButton.OK);
                }
                catch (WebException ex)
                {
                    Log.Warn(ex, $"Failed to download the following items: {newbles}");
                    MessageBox.Show(this, $"New versions are available, but the ZENROTRO Updater was unable to download new files over the Internet. " +
                                          $"If you would like these new files, please ensure that ZENROTRO Updater has access to the Internet",
                    "File Repository", MessageBoxButton.OK);
                }
            }
            // Runs whether or not the downloads succeeded; after it, the view model is initialized
            // and the Initialize element is hidden.
            ViewModel.UpdateStudioVM.InstalledStudioVersion = InternetUtilities.GetStudioVersion();
            ViewModel.Initialize();
            Initialize.Visibility = Visibility.Collapsed;
        }
    }
}
