/*
 * Offers the firmware packages of one product type from the selected local firmware channel,
 * newest first, and copies the chosen package's library file to the installed studio program or to
 * a USB drive. Changing UpdateChannel rebuilds Products and calls SetDefaultUpdateVersion, which
 * selects the newest package and sets UpdateStatus to Update when that package is newer than
 * Version. Both copy methods extract the package, may pass the DMX file to
 * StripDMXTextLibraryVersion for older targets, and overwrite the target file. They report the
 * outcome through Messenger notifications that carry the string tokens declared here, and on
 * success Version takes the copied package's version. A DeviceViewModel parent can block firmware
 * updates, and a DeviceTypeViewModel grandparent has its channel cleared when this node's channel
 * differs.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Input;
using EldaLia.LocalFirmware.ViewModel;
using EldaLia.ProductXML;
using EldaLia.Utility;
using static EldaLia.Utility.Constants;
using FrescoService.LibraryLoaders;
using FrescoUI.Utility;
using GalaSoft.MvvmLight.Messaging;
using NLog;

namespace EldaLia.UpdateDevice.ViewModel
{
    /// <summary>
    /// Tree node for one lighting library (DMX or dalriRio) that can be copied from a local firmware
    /// package to the installed studio program or to a USB drive. Version holds the library version
    /// currently on the target.
    /// </summary>
    public class LibraryUpdateViewModel : TreeViewItemViewModel
    {
        private Version _version;
        private string _notes;
        private ProductViewModel _productViewModel;
        private UpdateStatus _updateStatus;

        /// <summary>
        /// Notification tokens sent through Messenger.Default after a studio copy; the failure
        /// token travels with the exception that caused it.
        /// </summary>
        public const string StudioUpdatedSuccessfully = "StudioUpdatedSuccessfully";
        public const string StudioUpdateFailed = "StudioUpdateFailed";

        public LibraryUpdateViewModel(TreeViewItemViewModel parent, EldaLia.LocalFirmware.ViewModel.LocalFirmwareViewModel localFirmwareViewModel, Version version, ProductType productType) : base(parent, LazyLoadActive)
        {
            Version = version;
            LocalFirmwareViewModel = localFirmwareViewModel;
            ProductType = productType;
        }

        /// <summary>
        /// Channel name used to look up Products until UpdateChannel is set; the field initializer
        /// raises no change notifications.
        /// </summary>
        private string updateChannel = "Stable";

        public ProductType ProductType { get; }

        /// <summary>
        /// Any ProductType other than FrescoDMX is shown as the dalriRio library.
        /// </summary>
        public string Name => ProductType == ProductType.FrescoDMX ? "DMX Library" : "dalriRio Library";

        /// <summary>
        /// Library version currently on the target. SetDefaultUpdateVersion compares it with the
        /// newest package, and both copy methods overwrite it after a successful copy.
        /// </summary>
        public Version Version
        {
            get { return _version; }
            set
            {
                if (_version == value) return;
                _version = value;
                RaisePropertyChanged(nameof(Version));
            }
        }

        public LocalFirmwareViewModel LocalFirmwareViewModel { get; }

        /// <summary>
        /// Derived from UpdateStatus, whose setter also raises the change for this property.
        /// </summary>
        public bool ShouldBeUpdated => UpdateStatus == UpdateStatus.Update;

        public string Notes
        {
            get { return _notes; }
            private set
            {
                if (string.Equals(_notes, value, StringComparison.Ordinal)) return;
                _notes = value;
                RaisePropertyChanged(nameof(Notes));
            }
        }

        public ProductViewModel ProductViewModel
        {
            get { return _productViewModel; }
            set
            {
                if (Equals(_productViewModel, value)) return;
                _productViewModel = value;
                // The command properties build a new DelegateCommand on every read, so raising
                // their change makes bindings fetch commands whose can-execute checks see the new
                // ProductViewModel.
                RaisePropertyChanged(nameof(UpdateFirmwareLibraryCommand));
                RaisePropertyChanged(nameof(UpdateStudioLibraryCommand));
                RaisePropertyChanged(nameof(UpdateUsbLibraryCommand));
                RaisePropertyChanged(nameof(ProductViewModel));
            }
        }

        public UpdateStatus UpdateStatus
        {
            get { return _updateStatus; }
            set
            {
                if (_updateStatus == value) return;
                _updateStatus = value;
                RaisePropertyChanged(nameof(ShouldBeUpdated));
                RaisePropertyChanged(nameof(UpdateStatus));
            }
        }

        /// <summary>
        /// Rebuilt on every read from the channel named by UpdateChannel and from this ProductType,
        /// ordered newest NumericVersion first. A missing channel or product family yields an empty
        /// collection rather than null.
        /// </summary>
        public ObservableCollection<ProductViewModel> Products
        {
            get
            {
                var productFamily = LocalFirmwareViewModel.GetChannel(UpdateChannel)?.GetProductFamily(ProductType);
                return productFamily != null
                    ? new ObservableCollection<ProductViewModel>(productFamily.Children.OfType<ProductViewModel>().OrderByDescending(x => x.NumericVersion))
                    : new ObservableCollection<ProductViewModel>();
            }
        }

        /// <summary>
        /// Bound to a checkbox: execution receives the checkbox's bool state, and the can-execute
        /// check also sets Notes as a side effect.
        /// </summary>
        public ICommand UpdateFirmwareLibraryCommand
            => new DelegateCommand(UpdateFirmwareCheckbox, CanUpdateFirmwareLibrary);

        /// <summary>
        /// The parameter is cast with as, so anything other than an UpdateStudioViewModel arrives
        /// as null. For a DMX library, reading InstalledStudioVersion on that null throws and ends
        /// in the outer catch's failure notification.
        /// </summary>
        public ICommand UpdateStudioLibraryCommand
            => new DelegateCommand(o => UpdateStudioLibrary(o as UpdateStudio.ViewModel.UpdateStudioViewModel), CanUpdateLibrary);

        /// <summary>
        /// Both copy commands are enabled only once a package is selected.
        /// </summary>
        private bool CanUpdateLibrary(object obj)
        {
            return this.ProductViewModel != null;
        }

        private void UpdateStudioLibrary(UpdateStudio.ViewModel.UpdateStudioViewModel obj)
        {
            try
            {
                var studioPath = InternetUtilities.GetStudioInstallPath();
                // ProductType chooses both the target file in the studio install and the file name
                // inside the package: FrescoDalriRio uses the dalriRio pair, and every other type
                // uses the DMX pair.
                var fileInfo = ProductType == ProductType.FrescoDalriRio
                    ? LibraryModule.GetDalriRioFileInfo(studioPath)
                    : LibraryModule.GetDmxFileInfo(studioPath);
                var updateFile = ProductType == ProductType.FrescoDalriRio
                    ? LibraryModule.StudioDalriRioXml
                    : LibraryModule.StudioDmxText;
                // Stays zero unless the elevated copy below runs and exits with a non-zero code.
                var returnCode = 0;
                // The library file is read from the extracted package directory, so every use of
                // it stays inside this using block.
                using (var directory = ZipUtilities.UnzipFile(ProductFilePath(this.ProductViewModel)))
                {
                    if (ProductType == ProductType.FrescoDMX)
                    {
                        // A studio older than MinStudioDmxVersion receives the extracted DMX file
                        // only after StripDMXTextLibraryVersion has processed it in place; newer
                        // studios receive it unchanged.
                        if (obj.InstalledStudioVersion < MinStudioDmxVersion)
                        {
                            LibraryModule.StripDMXTextLibraryVersion(Path.Combine(directory.Directory, updateFile));                            
                        }
                    }
                    try
                    {
                        // Overwrites the existing library file in the studio install.
                        File.Copy(Path.Combine(directory.Directory, updateFile), fileInfo.FullName, true);
                    }
                    catch (UnauthorizedAccessException e)
                    {
                        Log.Warn(e, $"An exception occurred while attempting to copy file {Path.Combine(directory.Directory, updateFile)} to {fileInfo.FullName}");
                        // When the plain copy is refused, the same copy is retried through cmd
                        // with the runas verb, which asks Windows to run it elevated.
                        // UseShellExecute must be true for a verb to apply, and WaitForExit makes
                        // ExitCode readable. If the elevation prompt is declined, Start throws and
                        // the outer catch reports failure.
                        using (var elevated = new Process())
                        {
                            elevated.StartInfo = new ProcessStartInfo("cmd", $"/c \"copy \"{Path.Combine(directory.Directory, updateFile)}\" \"{fileInfo.FullName}\"\"")
                            {
                                UseShellExecute = true, Verb = "runas"
                            };
                            elevated.Start();
                            elevated.WaitForExit();
                            returnCode = elevated.ExitCode;
                        }
                    }
                }

                // A non-zero exit code from the elevated copy is reported as StudioUpdateFailed
                // with a new exception, and Version is left unchanged.
                if (returnCode != 0)
                {
                    Messenger.Default.Send(
                        new NotificationMessage(
                            new Exception($"Unable to copy {updateFile} to {fileInfo.FullName}"), StudioUpdateFailed));
                    
                    return;
                }
                Messenger.Default.Send(new NotificationMessage(StudioUpdatedSuccessfully));
                // Reached only on success, so Version now matches the package that was copied.
                this.Version = this.ProductViewModel.NumericVersion;
            }
            catch (Exception e)
            {
                // Any other failure, such as extracting the package or locating the install path,
                // is logged and sent as StudioUpdateFailed with the caught exception.
                Log.Error(e, "Unable to update Studio");
                Messenger.Default.Send(new NotificationMessage(e, StudioUpdateFailed));
            }
        }

        /// <summary>
        /// The parameter is cast directly, so the command must be given a USBDownloadViewModel.
        /// </summary>
        public ICommand UpdateUsbLibraryCommand
            => new DelegateCommand(o => UpdateUsbLibrary((USBDownloadViewModel)o), CanUpdateLibrary);

        /// <summary>
        /// Notification tokens for the USB copy, sent the same way as the studio tokens.
        /// </summary>
        public const string UsbUpdatedSuccessfully = "UsbUpdatedSuccessfully";
        public const string UsbUpdateFailed = "UsbUpdateFailed";

        private void UpdateUsbLibrary(USBDownloadViewModel usb)
        {
            try
            {
                // The USB file names differ from the studio ones: FrescoDalriRio uses the binary
                // library, and other types use the DMX text library.
                var updateFile = ProductType == ProductType.FrescoDalriRio
                    ? LibraryModule.FrescoDalriRioBin
                    : LibraryModule.FrescoDmxText;
                using (var directory = ZipUtilities.UnzipFile(ProductFilePath(this.ProductViewModel)))
                {
                    if (ProductType == ProductType.FrescoDMX)
                    {
                        // The threshold here is MinFrescoDmxVersion, compared with the firmware
                        // version read from the drive's INFO.TXT.
                        if (usb.InfoTxt.NumericFirmwareVersion < MinFrescoDmxVersion)
                        {
                            LibraryModule.StripDMXTextLibraryVersion(Path.Combine(directory.Directory, updateFile));                            
                        }
                    }
                    // The destination is the drive root, then FrescoLibraryFolder, then the same
                    // file name. The existing file is overwritten, and there is no elevated retry.
                    File.Copy(Path.Combine(directory.Directory, updateFile), Path.Combine(usb.Drive.Name, LibraryModule.FrescoLibraryFolder, updateFile), true);
                }
                Messenger.Default.Send(new NotificationMessage(UsbUpdatedSuccessfully));
                // As in the studio copy, Version is set only after a copy that did not throw.
                this.Version = this.ProductViewModel.NumericVersion;
            }
            catch (Exception e)
            {
                Log.Error(e, "Unable to update Fresco device over USB");
                Messenger.Default.Send(new NotificationMessage(e, UsbUpdateFailed));
            }
        }

        /// <summary>
        /// Assigning a channel always raises Products and reruns SetDefaultUpdateVersion, even when
        /// the value is unchanged. That call reads Products, so the field must be assigned first.
        /// </summary>
        public string UpdateChannel
        {
            get { return updateChannel; }
            set
            {
                updateChannel = value;
                RaisePropertyChanged(nameof(Products));
                RaisePropertyChanged(nameof(UpdateChannel));
                this.SetDefaultUpdateVersion();
                // Two levels up may sit a DeviceTypeViewModel with its own channel; when that
                // channel differs from this node's, it is set to String.Empty.
                var model = this.Parent?.Parent as DeviceTypeViewModel;
                if (model != null)
                {
                    if (model.UpdateChannel != value)
                    {
                        model.UpdateChannel = String.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Picks the newest package of the current channel and decides UpdateStatus. For example,
        /// Version 1.2 with packages 1.3 and 1.1 selects 1.3; if CanUpdateFirmwareLibrary passes,
        /// 1.2 &lt; 1.3 gives Update, while Version 1.3 would give DoNotUpdate. An empty channel
        /// name or no packages clears ProductViewModel and gives DoNotUpdate.
        /// </summary>
        public void SetDefaultUpdateVersion()
        {
            if (!String.IsNullOrEmpty(UpdateChannel))
            {
                if (Products.Any())
                {
                    var productsSortDescending = Products.OrderByDescending(s => s.NumericVersion);
                    // ProductViewModel is assigned before the check below so that
                    // CanUpdateFirmwareLibrary sees a selected package.
                    ProductViewModel = productsSortDescending.First();
                    if (CanUpdateFirmwareLibrary(null) && this.Version < ProductViewModel.NumericVersion)
                    {
                        UpdateStatus = UpdateStatus.Update;
                    }
                    else
                    {
                        UpdateStatus = UpdateStatus.DoNotUpdate;
                    }
                    return;
                }
            }
            UpdateStatus = UpdateStatus.DoNotUpdate;
            ProductViewModel = null;
        }

        /// <summary>
        /// Returns whether a firmware update may be chosen. It sets Notes to the reason when not,
        /// or to empty when allowed.
        /// </summary>
        private bool CanUpdateFirmwareLibrary(object obj)
        {
            var deviceViewModel = this.Parent as DeviceViewModel;
            if (deviceViewModel != null)
            {
                // An FR12 parent device whose firmware is older than FirstWorkingEthernetVybrid is
                // refused regardless of the selection.
                if (deviceViewModel.ProductType == ProductType.FR12 && deviceViewModel.NumericVersion < new Version(FirstWorkingEthernetVybrid))
                {
                    this.Notes = "This version of firmware can only be updated via USB";
                    return false;
                }
            }
            if (this.ProductViewModel == null)
            {
                this.Notes = "Select firmware version";
                return false;
            }
            this.Notes = String.Empty;
            return true;
        }

        /// <summary>
        /// The parameter is unboxed as bool, so the binding must pass the checkbox state; true
        /// marks the library for update and false clears the mark.
        /// </summary>
        private void UpdateFirmwareCheckbox(object obj)
        {
            if ((bool) obj)
            {
                UpdateStatus = UpdateStatus.Update;
            }
            else
            {
                UpdateStatus = UpdateStatus.DoNotUpdate;
            }
        }

        public override TreeViewItemViewModel DeepCopy() => CopyTree.Copy(this, MemberwiseClone());

        private static Logger Log { get; } = LogManager.GetCurrentClassLogger();
    }
}
