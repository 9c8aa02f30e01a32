/*
 * Backs the USB download view: it lists the machine's drives and reads INFO.TXT from the root of
 * the selected drive. The firmware version found there filters the channel's product families and
 * decides the default family and its newest product. Selecting a drive also builds a DMX and a
 * dalriRio LibraryUpdateViewModel when any channel lists that product type. Each starts from the
 * library version read from the drive, or ZeroVersion when reading fails. Channel changes flow
 * down to those library view models by name, and the constructor selects the channel before the
 * drive, so drive selection works against a known channel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using EldaLia.LocalFirmware.ViewModel;
using EldaLia.Utility;
using static EldaLia.Utility.Constants;
using FrescoService.FirmwareInfo;
using FrescoService.LibraryLoaders;
using FrescoUI.Utility;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using LanguageExt;
using MoreLinq;
using NLog;
using static LanguageExt.Prelude;

namespace EldaLia.UpdateDevice.ViewModel
{
    public class USBDownloadViewModel : ViewModelBase
    {
        private EldaLia.LocalFirmware.ViewModel.ProductFamilyViewModel productFamily;
        /// <summary>
        /// Filled at construction; the constructor assigns a fresh drive list again through Drives
        /// so the selection logic runs.
        /// </summary>
        private IList<DriveInfo> drives = DriveInfo.GetDrives();
        private DriveInfo drive;
        private LibraryUpdateViewModel _dmxUpdateViewModel;
        private LibraryUpdateViewModel _dalriRioUpdateViewModel;
        private EldaLia.LocalFirmware.ViewModel.ProductViewModel product;
        private InfoTxtModel _infoTxt;

        /// <summary>
        /// Source of the channels, product families and packages for every list on this screen.
        /// </summary>
        private LocalFirmwareViewModel LocalFirmware { get; }
        
        public USBDownloadViewModel(LocalFirmwareViewModel localFirmware)
        {
            Log.Debug("Class instantiated");
            this.LocalFirmware = localFirmware;
            SetDefaults();
            // A new array never equals the field's initial one, so the Drives setter runs and
            // picks a drive. The next line falls back to the first drive only when that left none
            // selected.
            Drives = DriveInfo.GetDrives();
            Drive = Drive ?? Drives.FirstOrDefault();
        }

        /// <summary>
        /// A new view is built on every read, filtered by ProductFamilyFilter against the current
        /// INFO.TXT; without a channel it is an empty view.
        /// </summary>
        public ICollectionView ProductFamilies
        {
            get
            {
                return (UpdateChannel != null) ? new ListCollectionView(UpdateChannel.Children){ Filter = ProductFamilyFilter }
                    : new ListCollectionView(new List<ProductFamilyViewModel>());
            }
        }

        public ProductFamilyViewModel ProductFamily
        {
            get { return productFamily; }
            set
            {
                if (Equals(productFamily, value)) return;
                productFamily = value;
                RaisePropertyChanged(nameof(Products));
                RaisePropertyChanged(nameof(ProductFamily));
                // Selects the highest-version product of the new family. MaxBy yields every
                // product that shares the top version, and FirstOrDefault takes one of them, or
                // null for an empty family.
                this.Product = Products.MaxBy(s => (s.NumericVersion)).FirstOrDefault();
            }
        }

        /// <summary>
        /// Setting either library view model also raises SupportsLibraries.
        /// </summary>
        public LibraryUpdateViewModel DmxUpdateViewModel
        {
            get { return _dmxUpdateViewModel; }
            private set
            {
                if (Equals(_dmxUpdateViewModel, value)) return;
                _dmxUpdateViewModel = value;
                RaisePropertyChanged(nameof(SupportsLibraries));
                RaisePropertyChanged(nameof(DmxUpdateViewModel));
            }
        }

        public LibraryUpdateViewModel DalriRioUpdateViewModel
        {
            get { return _dalriRioUpdateViewModel; }
            private set
            {
                if (Equals(_dalriRioUpdateViewModel, value)) return;
                _dalriRioUpdateViewModel = value;
                RaisePropertyChanged(nameof(SupportsLibraries));
                RaisePropertyChanged(nameof(DalriRioUpdateViewModel));
            }
        }

        /// <summary>
        /// Libraries are offered only when both the DMX and dalriRio view models exist.
        /// </summary>
        public bool SupportsLibraries => (this.DalriRioUpdateViewModel != null && this.DmxUpdateViewModel != null);

        /// <summary>
        /// The selected family's ChildView, or an empty list when no family is selected.
        /// </summary>
        public IEnumerable<ProductViewModel> Products => ProductFamily?.ChildView ?? new List<ProductViewModel>();

        public ProductViewModel Product
        {
            get { return product; }
            set
            {
                if (Equals(product, value)) return;
                product = value;
                RaisePropertyChanged(nameof(Product));
            }
        }

        /// <summary>
        /// Private wrapper over the drives field that also raises change notifications for Drives.
        /// </summary>
        private IList<DriveInfo> _drives
        {
            get { return drives; }
            set
            {
                if (Equals(drives, value)) return;
                drives = value;
                RaisePropertyChanged(nameof(Drives));
                RaisePropertyChanged(nameof(_drives));
            }
        }

        public IList<DriveInfo> Drives
        {
            get
            {
                return _drives;
            }

            // When the drive list is refreshed, the selected drive is kept (the new list's drive of
            // the same name). Otherwise a ready drive labelled FRESCO is preferred (the last one
            // found), then the first drive.
            set
            {
                if (Equals(Drives, value)) return;
                // The current selection's name is captured before the list is replaced, because
                // the new list holds new DriveInfo objects and the match is made by name, ignoring
                // case.
                var selectedName = Drive?.Name;
                _drives = value;
                DriveInfo driveToEject = null;
                DriveInfo selectedDrive = null;
                foreach (var driveInfo in _drives)
                {
                    // IsReady is tested first because reading VolumeLabel of a drive that is not
                    // ready throws; the label match ignores case.
                    if (driveInfo.IsReady && driveInfo.VolumeLabel.ToUpper().Equals("FRESCO"))
                    {
                        driveToEject = driveInfo;
                    }
                    if (string.Equals(selectedName, driveInfo.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        selectedDrive = driveInfo;
                    }
                }

                // Assigning Drive runs the whole drive selection below, including reading INFO.TXT
                // and rebuilding the library view models.
                Drive = selectedDrive ?? driveToEject ?? Drives.FirstOrDefault();
                RaisePropertyChanged(nameof(Drives));                
            }
        }

        public DriveInfo Drive
        {
            get { return drive; }
            set
            {
                if (Equals(drive, value)) return;
                drive = value;
                RaisePropertyChanged(nameof(Drive));
                if (drive != null)
                {
                    // INFO.TXT at the drive root describes the firmware on the device. When it is
                    // absent, or no drive is selected, an empty InfoTxtModel is used, which leaves
                    // InfoTxtProductFamily empty.
                    if (File.Exists(Path.Combine(drive.Name, "INFO.TXT")))
                    {
                        InfoTxt = InfoTxtModel.ReadFile(Path.Combine(drive.Name, "INFO.TXT"));
                    }
                    else
                    {
                        InfoTxt = new InfoTxtModel();
                    }
                }
                else
                {
                    InfoTxt = new InfoTxtModel();
                }

                // A library view model is built only when some channel lists that product type,
                // and it has no parent node. Setting UpdateChannel in the initializer makes it
                // choose its default package at once. Try(...).IfFail(ZeroVersion) turns any
                // failure to read the library file into ZeroVersion, as does a missing drive.
                if (this.LocalFirmware.Channels.Any( s => s.ProductManifests.ProductFamiliesFromXML.Any(x => x.ProductType == ProductType.FrescoDalriRio)))
                {
                    DalriRioUpdateViewModel = new LibraryUpdateViewModel(null, LocalFirmware,
                    Try(() => drive != null ? LibraryModule.GetDalriRioLibraryVersionFromBinary(Path.Combine(drive.Name, LibraryModule.FrescoLibraryFolder, LibraryModule.FrescoDalriRioBin)) : ZeroVersion).IfFail(ZeroVersion),
                    ProductType.FrescoDalriRio)
                    { UpdateChannel = this.UpdateChannel?.Name };
                }                
                if (this.LocalFirmware.Channels.Any(s => s.ProductManifests.ProductFamiliesFromXML.Any(x => x.ProductType == ProductType.FrescoDMX)))
                {
                    DmxUpdateViewModel = new LibraryUpdateViewModel(null, LocalFirmware,
                    Try(() => drive != null ? LibraryModule.GetDMXTextLibraryVersion(new FileInfo(Path.Combine(drive.Name, LibraryModule.FrescoLibraryFolder, LibraryModule.FrescoDmxText))) : ZeroVersion).IfFail(ZeroVersion),
                    ProductType.FrescoDMX)
                    { UpdateChannel = this.UpdateChannel?.Name };
                }
                
                // Refreshes ProductFamilies, picks the default family for the new INFO.TXT, and
                // asks WPF to re-evaluate command can-execute states.
                ProductFamilies?.Refresh();
                SetDefaultProductFamily();
                CommandManager.InvalidateRequerySuggested();
            }
        }

        private static Logger Log { get; } = LogManager.GetCurrentClassLogger();

        public InfoTxtModel InfoTxt
        {
            get { return _infoTxt; }
            // Replacing INFO.TXT changes the derived family and version strings and the family
            // filter, so all of them are raised.
            set
            {
                if (Equals(_infoTxt, value)) return;
                _infoTxt = value;
                RaisePropertyChanged(nameof(InfoTxtProductFamily));
                RaisePropertyChanged(nameof(ProductFamilies));
                RaisePropertyChanged(nameof(InfoTxtFirmwareVersion));
                RaisePropertyChanged(nameof(InfoTxt));
            }
        }

        /// <summary>
        /// The first four characters of the firmware version, which ProductFamilyFilter and
        /// SetDefaultProductFamily compare with family names; a version beginning FR12 gives FR12.
        /// A non-empty version shorter than four characters makes Substring throw.
        /// </summary>
        public string InfoTxtProductFamily
        {
            get
            {
                if (!String.IsNullOrEmpty(InfoTxt?.FirmwareVersion))
                {
                    return InfoTxt.FirmwareVersion.Substring(0, 4);
                }
                return String.Empty;
            }
        }

        /// <summary>
        /// The raw firmware version, or an empty string when there is none.
        /// </summary>
        public string InfoTxtFirmwareVersion
        {
            get 
            {
                if (!String.IsNullOrEmpty(InfoTxt?.FirmwareVersion))
                {
                    return InfoTxt.FirmwareVersion;
                }
                return String.Empty;
            }
        }

        private ChannelViewModel updateChannel;
        /// <summary>
        /// Setting a channel refreshes the family list, passes the channel name to any existing
        /// library view models and reselects the default family; a null channel is not passed down.
        /// </summary>
        public ChannelViewModel UpdateChannel
        {
            get { return updateChannel; }
            set
            {
                if (Equals(updateChannel, value)) return;
                updateChannel = value;
                RaisePropertyChanged(nameof(ProductFamilies));
                RaisePropertyChanged(nameof(UpdateChannel));
                if (DalriRioUpdateViewModel!=null && value != null)
                    DalriRioUpdateViewModel.UpdateChannel = updateChannel.Name;
                if (DmxUpdateViewModel!=null && value != null)
                    DmxUpdateViewModel.UpdateChannel = updateChannel.Name;
                SetDefaultProductFamily();
            }
        }

        public void SetDefaults()
        {
            // Selects the channel named Stable, ignoring case, or null when no such channel
            // exists, which leaves ProductFamilies empty.
            UpdateChannel = this.LocalFirmware.Channels.FirstOrDefault(x => x.Name.Equals("Stable", StringComparison.InvariantCultureIgnoreCase));
            RaisePropertyChanged(nameof(Products));
        }

        private void SetDefaultProductFamily()
        {
            // Prefers the family whose name matches InfoTxtProductFamily ignoring case, then the
            // first family the filter lets through, then null.
            ProductFamily = 
                ProductFamilies?.OfType<ProductFamilyViewModel>()
                    .FirstOrDefault(x => x.Name.Equals(InfoTxtProductFamily, StringComparison.InvariantCultureIgnoreCase))
                ?? ProductFamilies?.OfType<ProductFamilyViewModel>().FirstOrDefault();
        }

        private bool ProductFamilyFilter(object item)
        {
            var productFamilyViewModel = item as ProductFamilyViewModel;
            // Without a family from INFO.TXT, only FR10 and FR12 are listed; otherwise only the
            // family whose name matches exactly, case included, is listed.
            if (String.IsNullOrEmpty(InfoTxtProductFamily))
            {
                if (productFamilyViewModel.Name == "FR10" || productFamilyViewModel.Name == "FR12")
                {
                    return true;
                }
            }
            else if (productFamilyViewModel.Name == InfoTxtProductFamily)
            {
                return true;
            }
            return false;
        }



    }
}
