/*
 * Presents one discovered device as a tree item and decides whether, and to which locally stored
 * firmware version, it should be updated. Most identity and version fields are stored on the
 * shared DeviceInfoViewModel in AdditionalInfo, which is also added as the first child in the
 * tree. Setting Version or UpdateChannel changes ProductName and Products, the list looked up in
 * LocalFirmwareViewModel. SetDefaultUpdateVersion then picks the newest product and sets
 * UpdateStatus, and it cascades to any library children. CanUpdateFirmwareCheckbox both gates the
 * checkbox and writes the reason into Notes, so those two values move together.
 */
namespace EldaLia.UpdateDevice.ViewModel
{
    using EldaLia.LocalFirmware.ViewModel;
    using EldaLia.Utility;
    using FrescoService.Network;
    using FrescoService.Services;
    using FrescoUI.Utility;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Messaging;
    using LanguageExt;
    using NLog;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Text.RegularExpressions;
    using System.Windows.Input;
    using static EldaLia.Utility.Constants;

    /// <summary>
    /// Displays information about a device (<see cref="UDPDevice"/>) within an <see cref="AppViewModel"/> treeview.
    /// </summary>
    public class DeviceViewModel : TreeViewItemViewModel
    {
        /// <summary>
        /// One static logger is shared by every instance of this class.
        /// </summary>
        private static Logger Log { get; } = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Set only from the constructor when the device is announced by a packet rather than a
        /// connection; its presence enables TrySetPassphraseCommand.
        /// </summary>
        private Option<byte[]> encryptedData;
        private IpConnection connection;
        private int progress;
        private Option<Version> dalriRioLibraryVersion;
        private Option<Version> dmxLibraryVersion;
        private UpdateStatus updateStatus;
        private ProductType productType;
        private Core.HotelNumber hotelNumber;
        private uint serialNumber;
        private string notes;
        private string name;
        private IpLink ipLink;
        private ProductViewModel productViewModel;

        /// <summary>
        /// The TrySetPassphraseCommand notification is raised so bindings fetch a new command and
        /// re-run its IsSome check whenever the data appears or goes away.
        /// </summary>
        public Option<byte[]> EncryptedData
        {
            get => this.encryptedData;
            private set
            {
                if (this.encryptedData == value)
                {
                    return;
                }

                this.encryptedData = value;
                this.RaisePropertyChanged("TrySetPassphraseCommand");
                this.RaisePropertyChanged();
            }
        }

        public IpConnection Connection
        {
            get => this.connection;
            private set
            {
                if (object.Equals(this.connection, value))
                {
                    return;
                }

                this.connection = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Starts as "Stable", so the product lookup has a channel before anyone assigns one.
        /// </summary>
        private string updateChannel = "Stable";

        /// <summary>
        /// The optional Either says how the device was found: an IpConnection (Right) sets
        /// Connection, and an IpPacket (Left) keeps only its Data as EncryptedData.
        /// </summary>
        public DeviceViewModel(TreeViewItemViewModel parent, LocalFirmwareViewModel localFirmwareViewModel,
            Either<IpPacket, IpConnection> encryptedData = default(Either<IpPacket, IpConnection>)) : base(parent, true)
        {
            Log.Debug("Class instantiated");
            this.LocalFirmwareViewModel = localFirmwareViewModel;
            this.AdditionalInfo = new DeviceInfoViewModel(this);

            // A defaulted Either is in the bottom state and Match would throw, so omitting the
            // argument leaves both Connection and EncryptedData unset.
            if (!encryptedData.IsBottom)
            {
                encryptedData.Match(r => this.Connection = r, e => this.EncryptedData = e.Data);
            }
        }

        /// <summary>
        /// AdditionalInfo is added before the library entries, so it is always the first child.
        /// </summary>
        protected override void LoadChildren()
        {
            base.LoadChildren();
            this.Children.Add(this.AdditionalInfo);

            // One LibraryUpdateViewModel is added for each library version that is present. Each
            // one copies this device's UpdateChannel at the moment it is created.
            this.DalriRioLibraryVersion.IfSome(s => this.Children.Add(new LibraryUpdateViewModel(this,
                this.LocalFirmwareViewModel, s, ProductType.FrescoDalriRio) { UpdateChannel = this.UpdateChannel }));
            this.DmxLibraryVersion.IfSome(s => this.Children.Add(new LibraryUpdateViewModel(this,
                this.LocalFirmwareViewModel, s, ProductType.FrescoDMX) { UpdateChannel = this.UpdateChannel }));
        }

        /// <summary>
        /// Returns a command that returns a bool indicating whether a device should be updated.
        /// </summary>
        public ICommand UpdateFirmwareCheckboxCommand => new DelegateCommand(param => this.UpdateFirmwareCheckbox(param),
            param => this.CanUpdateFirmwareCheckbox(param));

        /// <summary>
        /// Executable only while EncryptedData holds a value; the action itself sends a
        /// notification message.
        /// </summary>
        public ICommand TrySetPassphraseCommand => new DelegateCommand(this.TrySetPassphrase, o => this.EncryptedData.IsSome);

        /// <summary>
        /// Only recipients registered with the "TrySetPassphraseToken" token receive this message,
        /// and this device travels as its sender.
        /// </summary>
        private void TrySetPassphrase(object obj) => Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage(this, "TrySetPassphrase"),
            "TrySetPassphraseToken");

        public int Progress
        {
            get => this.progress;
            set
            {
                if (this.progress == value)
                {
                    return;
                }

                this.progress = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Derived on every read; the UpdateStatus setter raises its change notification.
        /// </summary>
        public bool ShouldBeUpdated => this.UpdateStatus == UpdateStatus.Update;

        public LocalFirmwareViewModel LocalFirmwareViewModel { get; }

        public Option<Version> DalriRioLibraryVersion
        {
            get => this.dalriRioLibraryVersion;
            set
            {
                if (this.dalriRioLibraryVersion == value)
                {
                    return;
                }

                this.dalriRioLibraryVersion = value;
                this.RaisePropertyChanged();
            }
        }

        public Option<Version> DmxLibraryVersion
        {
            get => this.dmxLibraryVersion;
            set
            {
                if (this.dmxLibraryVersion == value)
                {
                    return;
                }

                this.dmxLibraryVersion = value;
                this.RaisePropertyChanged();
            }
        }

        public DeviceInfoViewModel AdditionalInfo { get; }

        public UpdateStatus UpdateStatus
        {
            get => this.updateStatus;
            set
            {
                if (this.updateStatus == value)
                {
                    return;
                }

                this.updateStatus = value;
                // UpdateFirmwareCheckboxCommand builds a new DelegateCommand on every get. Raising
                // its name makes bindings take a fresh instance and re-evaluate
                // CanUpdateFirmwareCheckbox, which depends on the status, product type, version
                // and selected product.
                this.RaisePropertyChanged("UpdateFirmwareCheckboxCommand");
                this.RaisePropertyChanged("ShouldBeUpdated");
                this.RaisePropertyChanged();
            }
        }

        public ProductType ProductType
        {
            get => this.productType;
            set
            {
                if (this.productType == value)
                {
                    return;
                }

                this.productType = value;
                this.RaisePropertyChanged("UpdateFirmwareCheckboxCommand");
                this.RaisePropertyChanged();
            }
        }

        public Core.HotelNumber HotelNumber
        {
            get => this.hotelNumber;
            set
            {
                if (object.Equals(this.hotelNumber, value))
                {
                    return;
                }

                this.hotelNumber = value;
                this.RaisePropertyChanged();
            }
        }

        public uint SerialNumber
        {
            get => this.serialNumber;
            set
            {
                if (this.serialNumber == value)
                {
                    return;
                }

                this.serialNumber = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The value lives on AdditionalInfo, and this object raises the change for its own
        /// bindings, RoomNumber included.
        /// </summary>
        public uint RoomID
        {
            get => this.AdditionalInfo.RoomID;
            set
            {
                if (this.RoomID == value)
                {
                    return;
                }

                this.AdditionalInfo.RoomID = value;
                this.RaisePropertyChanged("RoomNumber");
                this.RaisePropertyChanged();
            }
        }

        public string RoomName
        {
            get => this.AdditionalInfo.RoomName;
            set
            {
                if (string.Equals(this.RoomName, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.AdditionalInfo.RoomName = value;
                this.RaisePropertyChanged();
            }
        }

        public string Notes
        {
            get => this.notes;
            set
            {
                if (string.Equals(this.notes, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.notes = value;
                this.RaisePropertyChanged();
            }
        }

        public string Name
        {
            get => this.name;
            set
            {
                if (string.Equals(this.name, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.name = value;
                this.RaisePropertyChanged();
            }
        }

        public string BootVersion
        {
            get => this.AdditionalInfo.BootVersion;
            set
            {
                if (string.Equals(this.BootVersion, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.AdditionalInfo.BootVersion = value;
                this.RaisePropertyChanged();
            }
        }

        public string ProtoVersion
        {
            get => this.AdditionalInfo.ProtoVersion;
            set
            {
                if (string.Equals(this.ProtoVersion, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.AdditionalInfo.ProtoVersion = value;
                this.RaisePropertyChanged();
            }
        }

        public IPAddress IP
        {
            get => this.AdditionalInfo.IP;
            set
            {
                if (object.Equals(this.IP, value))
                {
                    return;
                }

                this.AdditionalInfo.IP = value;
                this.RaisePropertyChanged();
            }
        }

        public string Version
        {
            get => this.AdditionalInfo.Version;
            set
            {
                if (string.Equals(this.Version, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.AdditionalInfo.Version = value;
                // NumericVersion, ProductName, Products and the checkbox command are all computed
                // from Version, so each gets a change notification here.
                this.RaisePropertyChanged("NumericVersion");
                this.RaisePropertyChanged("UpdateFirmwareCheckboxCommand");
                this.RaisePropertyChanged("ProductName");
                this.RaisePropertyChanged("Products");
                this.RaisePropertyChanged();
            }
        }

        public uint Uptime
        {
            get => this.AdditionalInfo.Uptime;
            set
            {
                if (this.Uptime == value)
                {
                    return;
                }

                this.AdditionalInfo.Uptime = value;
                this.RaisePropertyChanged("FormattedUptime");
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Drops the first four characters, which ProductName uses, then strips everything but
        /// digits and dots; for example "FR12 v1.4.0b" becomes "1.4.0". Version must have at least
        /// four characters, or Substring throws.
        /// </summary>
        public Version NumericVersion => new Version(Regex.Replace(this.Version.Substring(4), @"[^0-9.]", string.Empty));

        public IEnumerable<ProductViewModel> Products
        {
            get
            {
                // Resolves the channel named by UpdateChannel, then the product family named by
                // ProductName. If either lookup returns null, an empty list is returned instead of
                // null.
                var productFamily =
                    this.LocalFirmwareViewModel.GetChannel(this.UpdateChannel)?.GetProductFamily(this.ProductName);
                return productFamily?.ChildView ?? new List<ProductViewModel>();
            }
        }

        public IpLink IPLink
        {
            get => this.ipLink;
            set
            {
                if (object.Equals(this.ipLink, value))
                {
                    return;
                }

                this.ipLink = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Zero seconds is shown as "N/A". For example 93784 seconds is 1 day, 2 h, 3 min, 4 s,
        /// which is formatted as "1d, 02:03:04".
        /// </summary>
        public string FormattedUptime => this.Uptime == 0 ? "N/A" : TimeSpan.FromSeconds(this.Uptime).ToString(@"d\d\,\ hh\:mm\:ss");

        public ProductViewModel ProductViewModel
        {
            get => this.productViewModel;
            set
            {
                if (object.Equals(this.productViewModel, value))
                {
                    return;
                }

                this.productViewModel = value;
                this.RaisePropertyChanged("UpdateFirmwareCheckboxCommand");
                this.RaisePropertyChanged();
            }
        }

        public string UpdateChannel
        {
            get => this.updateChannel;
            set
            {
                if (string.Equals(this.updateChannel, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.updateChannel = value;
                this.RaisePropertyChanged("Products");
                this.RaisePropertyChanged();
                // This runs after the field is assigned because SetDefaultUpdateVersion reads
                // UpdateChannel to choose the products.
                this.SetDefaultUpdateVersion();

                // Parent must be a DeviceTypeViewModel, or the cast throws. When this device's
                // channel differs from the parent's, the parent's channel is set to an empty
                // string.
                if (((DeviceTypeViewModel)this.Parent).UpdateChannel != value)
                {
                    ((DeviceTypeViewModel)this.Parent).UpdateChannel = string.Empty;
                }
            }
        }

        /// <summary>
        /// Takes the first four characters of Version and is null when Version is null or empty. It
        /// is the key for the product-family lookup and for the FR12 check.
        /// </summary>
        private string ProductName => !string.IsNullOrEmpty(this.Version) ? this.Version.Substring(0, 4) : null;

        /// <summary>Selects the most recent firmware version available in the local firmware repository for the current update channel. Must invoke after ChildrenView has been populated.</summary>
        public void SetDefaultUpdateVersion()
        {
            // Refresh the list of product application versions on our local firmware repository
            this.RaisePropertyChanged(() => this.Products);

            // An empty channel selects nothing: status becomes DoNotUpdate and no product is
            // chosen, as in the final else branch.
            if (!string.IsNullOrEmpty(this.UpdateChannel))
            {
                // Library children run their own selection first, independently of the device's
                // own result below.
                foreach (LibraryUpdateViewModel library in this.Children.OfType<LibraryUpdateViewModel>())
                {
                    library.SetDefaultUpdateVersion();
                }

                var seq = this.Products.ToSeq();
                if (seq.Any())
                {
                    // The highest NumericVersion wins. Any earlier choice, manual or not, is
                    // replaced by it.
                    var products = seq.OrderByDescending(s => s.NumericVersion);
                    this.ProductViewModel = products.First();

                    // The check runs after ProductViewModel is set, so its null test passes here;
                    // it may still refuse an old FR12 and sets Notes either way. Example: device
                    // 1.2.0 and newest 1.3.0 gives Update, while 1.3.0 against 1.3.0 gives
                    // DoNotUpdate.
                    if (this.CanUpdateFirmwareCheckbox(null) && this.NumericVersion < this.ProductViewModel.NumericVersion)
                    {
                        this.UpdateStatus = UpdateStatus.Update;
                    }
                    else
                    {
                        this.UpdateStatus = UpdateStatus.DoNotUpdate;
                    }
                }
                else
                {
                    // With no products, the status and selection are reset so nothing stale
                    // remains marked for update.
                    this.UpdateStatus = UpdateStatus.DoNotUpdate;
                    this.ProductViewModel = null;
                }
            }
            else
            {
                this.UpdateStatus = UpdateStatus.DoNotUpdate;
                this.ProductViewModel = null;
            }
        }

        public override TreeViewItemViewModel DeepCopy()
        {
            // MemberwiseClone copies every field by reference, including AdditionalInfo,
            // LocalFirmwareViewModel and the connection. Only Children is rebuilt below.
            var other = (DeviceViewModel)this.MemberwiseClone();

            other.Children = new System.Collections.ObjectModel.ObservableCollection<TreeViewItemViewModel>();
            foreach (TreeViewItemViewModel child in this.Children)
            {
                TreeViewItemViewModel childCopy = child.DeepCopy();
                // Each copied child is re-parented to the copy, so operations that walk up from
                // the copied children reach the copy rather than the original.
                childCopy.Parent = other;
                other.Children.Add(childCopy);
            }

            return other;
        }

        private void UpdateFirmwareCheckbox(object obj)
        {
            // The parameter must be a boxed bool; true marks the device for update and false
            // unmarks it.
            if ((bool)obj)
            {
                this.UpdateStatus = UpdateStatus.Update;
            }
            else
            {
                this.UpdateStatus = UpdateStatus.DoNotUpdate;
            }
        }

        /// <summary>
        /// Besides answering CanExecute, this writes the reason into Notes, so any query, including
        /// one from the command system, can change Notes.
        /// </summary>
        private bool CanUpdateFirmwareCheckbox(object obj)
        {
            // An FR12 device whose version is below the FirstWorkingEthernetVybrid threshold is
            // refused outright, before the product selection is checked.
            if (this.ProductType == ProductType.FR12 && this.ProductName == "FR12" && this.NumericVersion < new Version(FirstWorkingEthernetVybrid))
            {
                this.Notes = @"This version of firmware can only be updated via USB";
                return false;
            }

            if (this.ProductViewModel == null)
            {
                this.Notes = "Select firmware version";
                return false;
            }

            // Notes is cleared only when the last update neither failed nor was canceled, so those
            // outcome messages stay visible.
            if (this.UpdateStatus != UpdateStatus.Failed && this.UpdateStatus != UpdateStatus.Canceled)
            {
                this.Notes = string.Empty;
            }

            return true;
        }
    }
}
