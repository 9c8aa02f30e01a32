/*
 * Shows a progress dialog that syncs firmware for every configured channel from the update service
 * into the local archive. Once the window has loaded, a background task pings the service. For
 * each channel it refreshes the product XML if the service has a newer one, then downloads every
 * listed bin file that is not already on disk. All UI updates go through the Dispatcher. The
 * Cancel button shares a token source with the worker, and the dialog closes itself however the
 * work ends.
 */
using FrescoService.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Net;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Threading;
using LanguageExt;
using static LanguageExt.Prelude;
using GalaSoft.MvvmLight.Ioc;
using EldaLia.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using FrescoService.Models;
using EldaLia.LocalFirmware.ViewModel;
using EldaLia.ProductXML.ViewModel;
using EldaLia.Utility;
using Xceed.Wpf.Toolkit;
using MahApps.Metro.Controls;
using NLog;

namespace EldaLia.NetworkOps.View
{
    public sealed partial class DownloadFirmwareDialogView : MetroWindow
    {
        /// <summary>
        /// Shared NLog logger for the class; it records skipped files and download failures.
        /// </summary>
        private static Logger Log { get; } = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Assigned from DataContext in Window_Loaded and used by UpdateGui, so it must be set
        /// before the worker starts.
        /// </summary>
        private NetworkOps.ViewModel.DownloadFirmwareDialogViewModel viewModel;
        /// <summary>
        /// Channel view models supplied by the caller, matched to configured channel names by Name.
        /// </summary>
        private IEnumerable<ChannelViewModel> Channels { get; }
        /// <summary>
        /// Shared by CancelButton_Click, which sets it, and the worker, which polls
        /// IsCancellationRequested between channels and between bin files.
        /// </summary>
        private CancellationTokenSource Source { get; } = new CancellationTokenSource();

        /// <summary>
        /// The worker is not started here; it starts from Window_Loaded once DataContext is
        /// available.
        /// </summary>
        public DownloadFirmwareDialogView(IEnumerable<ChannelViewModel> channels)
        {
            Log.Debug("Class instantiated");
            InitializeComponent();
            Channels = channels;
        }

        /// <summary>
        /// Returns the service's latest product XML bytes only when they are newer than the
        /// channel's cached manifest, otherwise an empty array. For example, a cached FileVersion
        /// of 1.2 against a service "1.3" downloads; "1.2" or older returns empty.
        /// </summary>
        private async Task<byte[]> DownloadProductXMLAsync(UpdateService updateservice, ChannelViewModel channel)
        {
            await UpdateGui(0, "Downloading product file");
            string version = updateservice.GetLatestVersion(channel.Name, "FrescoUpdaterXml");
            // A null version means the service has no product XML for this channel, so nothing is
            // downloaded.
            if (version == null) { return new byte[0]; }
            // A missing manifest or a missing FileVersion counts as out of date and forces a
            // download.
            if ((channel.ProductManifests?.FileVersion == null) || (channel.ProductManifests.FileVersion < new Version(version)))
            {
                return await updateservice.GetProductRevisionAsync(channel.Name, "FrescoUpdaterXml", version);
            }
            else
            {
                return new byte[0];
            }
        }

        /// <summary>
        /// Configured channel names are left-joined to Channels, so a name with no matching view
        /// model is processed with a fresh ChannelViewModel(null) carrying only that name. An early
        /// return on cancellation still runs the finally block, which closes the window.
        /// </summary>
        private async Task WorkerDoWork()
        {
            UpdateService updateservice = new UpdateService();
            try
            {
                try
                {
                    // Ensure the service is online
                    await updateservice.PingAsync();

                    // Startup
                    await UpdateGui(0, "Preparing to Download Files");

                    // For each channel...
                    foreach (var channel in from
                                  i in SimpleIoc.Default.GetInstance<MainViewModel>().SettingsViewModel.Channels
                                  join
                       j in Channels
                                  on
                       i equals j.Name into c
                                  from cs in c.DefaultIfEmpty()
                                  select (cs ?? new ChannelViewModel(null) { Name = i }))
                    {

                        // If cancellation is requested, stop and close the dialog
                        if (Source.IsCancellationRequested) { return; }

                        // Get the product version from the service
                        byte[] productXML = await DownloadProductXMLAsync(updateservice, channel);

                        // If the service version was updated...
                        if (productXML.Any())
                        {
                            // Save the XML to disk
                            string path = Constants.ProductFilePath(channel.Name, "FrescoUpdaterXml", "products.xml");
                            // Creates the channel's folder on first use so WriteAllBytes does not
                            // fail on a missing directory.
                            if (!Directory.Exists(Path.GetDirectoryName(path))) { Directory.CreateDirectory(Path.GetDirectoryName(path)); }
                            File.WriteAllBytes(path, productXML);
                            // The channel's manifest is replaced by the newly downloaded XML, so
                            // the product loop below walks the updated product families.
                            channel.ProductManifests = ProductManifests.ReadXMLFile(productXML);
                        }

                        // For each product...
                        foreach (var product in channel.ProductManifests.ProductFamiliesFromXML)
                        {
                            // Get the available bin files from the revisions list
                            var revisions = await updateservice.GetProductRevisionListAsync(channel.Name, product.Name)
                                               .Select(i => Constants.FilterByVersion(i, product.ProductType, Version.Parse).ToList());
                            // The revision list has already been passed through
                            // Constants.FilterByVersion using the product type. Its count drives
                            // the per-product progress, and a count of zero means the bin loop
                            // never runs.
                            int total = revisions.Count;
                            int current = 0;

                            // For each bin file
                            foreach (var bin in revisions)
                            {
                                // Update UI...
                                current++;
                                // Integer percentage of bins handled so far for this product. For
                                // example, with 3 bins the values are 33, 66 and 100.
                                int progressPercentage = current * 100 / total;

                                // If cancellation is requested, stop and close the dialog
                                if (Source.IsCancellationRequested) { return; }

                                // The file name is built from channel, product and bin so the
                                // existence check below can detect files already in the archive.
                                string productFile = Constants.ProductFileName(channel.Name, product, bin);
                                string productFilePath = Constants.ProductFilePath(channel.Name, product.Name, productFile);

                                // Check if the file exists
                                if (File.Exists(productFilePath))
                                {
                                    // Existing files are skipped without a UI update, so progress
                                    // only shows files that are actually downloaded.
                                    Log.Debug($"{productFile} is already in archive");
                                    continue;
                                }

                                // A WebException on one file is logged and the loop moves on. A
                                // WebException outside this block, such as from PingAsync, reaches
                                // the outer handler and shows an error.
                                try
                                {
                                    // Update the UI
                                    await UpdateGui(progressPercentage, $"Downloading files from Channel {channel.Name} for {product.Description}\n({Path.GetFileName(productFilePath)})");

                                    // Download latest revision to archive
                                    await LocalFirmwareViewModel.DownloadFileAsync(updateservice, channel.Name, product, bin);
                                }
                                catch (WebException ex)
                                {
                                    Log.Warn(ex, $"Web exception while downloading file {productFile} to archive");
                                    continue;
                                }
                            }
                        }
                    }

                    // Clean up
                    await UpdateGui(100, "Finishing up...");

                    // After the downloads, the local firmware archive is reloaded on the UI thread
                    // so the firmware manager sees the new files.
                    var mainVM = SimpleIoc.Default.GetInstance<MainViewModel>();

                    // For local firmware manager, just reload the cache
                    if (mainVM != null)
                    {
                        await Dispatcher.InvokeAsync(async () =>
                        {
                            await mainVM.LocalFirmwareVM.LoadArchiveData(mainVM.DefaultProductsXML, mainVM.SettingsViewModel.Channels);
                            mainVM.LocalFirmwareVM.IsWaiting = false;
                            mainVM.SetDefaults();
                        });
                    }
                }
                catch (WebException e)
                {
                    // Each handler shows a modal message on the UI thread, owned by this window,
                    // before the finally block closes it.
                    Log.Warn(e, "Unable to connect to web service");
                    await Dispatcher.InvokeAsync(() => Xceed.Wpf.Toolkit.MessageBox.Show(Window.GetWindow(this), $"Unable to connect to the web service. Please ensure ZENROTRO Updater has Internet access and try again. {e.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error));
                }
                catch (IOException io)
                {
                    Log.Warn(io, "An exception occurred while downloading file");
                    await Dispatcher.InvokeAsync(() => Xceed.Wpf.Toolkit.MessageBox.Show(Window.GetWindow(this), $"Unable to update cache file. The cache file is being used by another process. {io.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error));
                }
                catch (Exception ex)
                {
                    Log.Warn(ex, "An exception occurred while downloading file");
                    await Dispatcher.InvokeAsync(() => Xceed.Wpf.Toolkit.MessageBox.Show(Window.GetWindow(this), $"Unable to update cache file. {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error));
                }
            }
            finally
            {
                // Runs on success, cancellation or error, so the dialog never stays open after the
                // worker ends.
                await Dispatcher.InvokeAsync(Close);
            }
        }

        /// <summary>
        /// Marshals progress onto the UI thread, setting the message, the text "25%" for 25, and
        /// the progress bar value. It needs viewModel to be non-null.
        /// </summary>
        private async Task UpdateGui(int progressPercentage, string message)
        {
            await Dispatcher.InvokeAsync(() =>
            {
                viewModel.ProgressMessage = message;
                viewModel.ProgressPercentage = progressPercentage.ToString() + "%";
                pbStatus.Value = progressPercentage;
            });
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Only sets the flag; a file download already in progress finishes before the worker
            // sees it and returns.
            Source.Cancel();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The cast throws unless DataContext is a DownloadFirmwareDialogViewModel, and it must
            // run before the worker because UpdateGui uses viewModel.
            viewModel = (NetworkOps.ViewModel.DownloadFirmwareDialogViewModel)DataContext;
            // The token only stops the task from starting if cancellation came first; after that
            // the worker polls Source itself.
            Task.Factory.StartNew(WorkerDoWork, Source.Token, TaskCreationOptions.LongRunning, TaskScheduler.Current);
        }
    }
}
