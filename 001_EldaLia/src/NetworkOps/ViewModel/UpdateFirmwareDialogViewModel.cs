/*
 * Fixes the list of devices to update once, from the adapter tree, and runs the update on a
 * BackgroundWorker: Start picks Ethernet or USB, progress reports carry a percentage and an
 * optional message, and completion turns the outcome into a final message and clears IsRunning.
 * Cancel only raises a flag, which the device loop, the library send and the USB extraction each
 * check at their own points.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using EldaLia.UpdateDevice.ViewModel;
using EldaLia.Utility;
using EldaLia.ViewModel;
using FrescoService.LibraryLoaders;
using FrescoService.Network;
using FrescoUI.Utility;
using GalaSoft.MvvmLight;
using Ionic.Zip;
using NLog;
using static EldaLia.Utility.Constants;

namespace EldaLia.NetworkOps.ViewModel
{
    /// <summary>
    /// Runs the update the user chose: over Ethernet, each device marked for update gets its firmware
    /// (NetworkWrapper.SendFirmware) and then its marked libraries; over USB, the chosen package is
    /// unpacked onto the drive. The work runs on a BackgroundWorker that can be canceled.
    /// </summary>
    public class UpdateFirmwareDialogViewModel : ViewModelBase, IDisposable
    {
        private static Logger Log { get; } = LogManager.GetCurrentClassLogger();

        private readonly MainViewModel main;
        private readonly BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
        private int progress;
        private string message;
        private bool isRunning;

        public UpdateFirmwareDialogViewModel(MainViewModel main)
        {
            this.main = main;
            // A device is included when its firmware or at least one of its library rows is
            // marked; the list is built here, so marks changed later are not seen by this run.
            Devices = main.AdapterHeaderVM.DeviceTypes.SelectMany(t => t.Children.OfType<DeviceViewModel>())
                .Where(d => d.ShouldBeUpdated || d.Children.OfType<LibraryUpdateViewModel>().Any(l => l.ShouldBeUpdated))
                .ToList();
            worker.ProgressChanged += (s, e) =>
            {
                Progress = e.ProgressPercentage;
                // A report whose state is not a string keeps the previous message.
                Message = e.UserState as string ?? Message;
            };
            worker.RunWorkerCompleted += (s, e) =>
            {
                // An error takes precedence over cancellation, and cancellation over success; with
                // an empty device list the last progress message is kept.
                Message = e.Error != null ? $"Update failed: {e.Error.Message}" : e.Cancelled ? "Update canceled" : Devices.Any() ? "Update finished" : Message;
                IsRunning = false;
            };
        }

        /// <summary>
        /// The devices this run updates (none over USB).
        /// </summary>
        public IReadOnlyList<DeviceViewModel> Devices { get; }

        public int Progress { get => progress; set => Set(ref progress, value); }

        public string Message { get => message; set => Set(ref message, value); }

        public bool IsRunning
        {
            get => isRunning;
            private set
            {
                Set(ref isRunning, value);
                RaisePropertyChanged(nameof(IsFinished));
                // CancelCommand builds a new command on each read, so raising its change makes the
                // binding fetch one whose CanExecute reflects the new state.
                RaisePropertyChanged(nameof(CancelCommand));
            }
        }

        public bool IsFinished => !IsRunning;

        public ICommand CancelCommand => new DelegateCommand(_ => Cancel(), _ => IsRunning);

        /// <summary>
        /// Only requests cancellation; the work stops at its next check of CancellationPending, and
        /// IsRunning stays true until the worker completes.
        /// </summary>
        public void Cancel() => worker.CancelAsync();

        public void Start(TransferType transferType)
        {
            IsRunning = true;
            worker.DoWork += (s, e) =>
            {
                if (transferType == TransferType.Ethernet)
                {
                    UpdateOverEthernet();
                }
                else
                {
                    UpdateUsb();
                }
                // Marks the result as cancelled so RunWorkerCompleted sees e.Cancelled, even when
                // the cancel came after the last check inside the work.
                e.Cancel = worker.CancellationPending;
            };
            worker.RunWorkerAsync();
        }

        private void UpdateOverEthernet()
        {
            // Devices are handled one at a time; an exception for one is logged and marked on its
            // row, and the loop goes on to the next.
            foreach (var device in Devices)
            {
                if (worker.CancellationPending)
                {
                    return;
                }
                try
                {
                    // Each device gets its own connection, built from the stored passphrases, the
                    // last project id and the device's existing connection when it has one, and
                    // disposed before the next device.
                    using (var connection = new FrescoApplication((uint)Thread.CurrentThread.ManagedThreadId, device.IPLink, MainViewModel.Passphrases,
                        Properties.Settings.Default.LastProjectId, device.Connection == null ? null : new[] { device.Connection }))
                    {
                        if (device.ShouldBeUpdated)
                        {
                            worker.ReportProgress(0, $"Updating {device.Name} to {device.ProductViewModel.DisplayName}");
                            using (var package = ZipUtilities.UnzipFile(ProductFilePath(device.ProductViewModel)))
                            {
                                if (!connection.SendFirmware(package.Directory, device, worker))
                                {
                                    // When the firmware was not sent, that device's libraries are
                                    // skipped as well.
                                    continue;
                                }
                            }
                        }
                        foreach (var library in device.Children.OfType<LibraryUpdateViewModel>().Where(l => l.ShouldBeUpdated).ToList())
                        {
                            SendLibrary(connection, device, library);
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Warn(e, $"Unable to update device {device.SerialNumber}");
                    device.Notes = e.Message;
                    device.UpdateStatus = UpdateStatus.Failed;
                }
            }
        }

        /// <summary>
        /// Sends the library file of the package as lib.zip (its "lib" folder), the way SendFirmware sends a package's lib folder.
        /// </summary>
        private void SendLibrary(FrescoApplication connection, DeviceViewModel device, LibraryUpdateViewModel library)
        {
            library.UpdateStatus = UpdateStatus.Updating;
            // A DalriRio library sends its binary file; every other library type sends the DMX
            // text file.
            var file = library.ProductType == ProductType.FrescoDalriRio ? LibraryModule.FrescoDalriRioBin : LibraryModule.FrescoDmxText;
            var errorMessage = string.Empty;
            bool sent;
            using (var package = ZipUtilities.UnzipFile(ProductFilePath(library.ProductViewModel)))
            using (var lib = new TempDirectory())
            {
                // The file is copied alone into an empty temporary folder so the zip holds only
                // it, under a "lib" folder.
                var libFile = Path.Combine(lib.Directory, file);
                File.Copy(Path.Combine(package.Directory, file), libFile);
                // A DMX text library sent to a device whose firmware version is below
                // MinFrescoDmxVersion has its version removed from the file first.
                if (library.ProductType == ProductType.FrescoDMX && device.NumericVersion < MinFrescoDmxVersion)
                {
                    LibraryModule.StripDMXTextLibraryVersion(libFile);
                }
                var zip = ZipUtilities.BuildZip(new DirectoryInfo(lib.Directory), "lib.zip", "lib");
                try
                {
                    sent = NetworkWrapper.WriteAndExecute(connection, device, ZenrotroFileId.FILE_ID_LIB_DATA, zip, ref errorMessage, worker,
                        p => worker.ReportProgress(p.Progress, $"Updating {library.Name} of {device.Name}"));
                }
                finally
                {
                    // The zip lies in the shared temp folder under a fixed name, so it is deleted
                    // even when sending throws.
                    File.Delete(zip);
                }
            }
            if (sent)
            {
                library.Version = library.ProductViewModel.NumericVersion;
            }
            // A send that did not succeed counts as canceled when a cancel was requested,
            // otherwise as failed.
            library.UpdateStatus = sent ? UpdateStatus.Updated : worker.CancellationPending ? UpdateStatus.Canceled : UpdateStatus.Failed;
        }

        private void UpdateUsb()
        {
            var usb = main.USBDownloadVM;
            // The package is extracted to the path the drive's Name gives, overwriting files
            // already there.
            var target = usb.Drive.Name;
            worker.ReportProgress(0, $"Copying {usb.Product.DisplayName} to {target}");
            using (var zip = ZipFile.Read(ProductFilePath(usb.Product)))
            {
                zip.ExtractProgress += (s, e) =>
                {
                    if (e.EventType == ZipProgressEventType.Extracting_AfterExtractEntry)
                    {
                        // Percentage of entries done, with Math.Max keeping an empty archive from
                        // dividing by zero: 3 of 12 entries gives 3 * 100 / 12 = 25.
                        worker.ReportProgress(e.EntriesExtracted * 100 / Math.Max(1, e.EntriesTotal), $"Copying {e.CurrentEntry.FileName} to {target}");
                    }
                    // Set on every progress event, so a cancel stops extraction at the next event.
                    e.Cancel = worker.CancellationPending;
                };
                zip.ExtractAll(target, ExtractExistingFileAction.OverwriteSilently);
            }
            if (!worker.CancellationPending)
            {
                worker.ReportProgress(100, $"{usb.Product.DisplayName} copied to {target}. Insert the drive into the device to update it.");
            }
        }

        public void Dispose() => worker.Dispose();
    }
}
