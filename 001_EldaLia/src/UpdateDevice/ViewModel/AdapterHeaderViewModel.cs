/*
 * Lists the machine's IP adapters, discovers devices over Ethernet on one adapter or on all of
 * them, and groups the resulting device view models under one parent per product type in
 * DeviceTypes. Discovery runs on a background task. Each reply becomes a DeviceViewModel, either
 * by querying the device through a FrescoApplication session or, for an encrypted reply, as a
 * placeholder, and is added to DeviceTypes on the UI dispatcher. A passphrase message registered
 * in the constructor decrypts a placeholder, stores the passphrase in MainViewModel.Passphrases
 * and re-queries that device. The state setters raise change notifications for the command
 * properties, so bindings fetch new commands whose can-execute checks see the new state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Core;
using Core.Security;
using EldaLia.LocalFirmware.ViewModel;
using EldaLia.NetworkOps.View;
using EldaLia.NetworkOps.ViewModel;
using EldaLia.Properties;
using EldaLia.Utility;
using EldaLia.ViewModel;
using FrescoService;
using FrescoService.Data;
using FrescoService.Network;
using FrescoService.Services;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using LanguageExt;
using NLog;
using FrescoUI.Utility;
using MoreLinq;
using static LanguageExt.Prelude;

namespace EldaLia.UpdateDevice.ViewModel
{
    public class AdapterHeaderViewModel : ViewModelBase
    {
        private static Logger Log
        {
            get;
        } = LogManager.GetCurrentClassLogger();

        private IpLink selectedAdapter;
        private bool _isWaiting;
        private TransferType _transferType;
        private List<IpLink> _adapters;
        /// <summary>
        /// Passed into every DeviceTypeViewModel and DeviceViewModel this class creates.
        /// </summary>
        private LocalFirmwareViewModel LocalFirmware
        {
            get;
        }


        public bool IsWaiting
        {
            get
            {
                return _isWaiting;
            }
            set
            {
                if (_isWaiting == value)
                {
                    return;
                }
                _isWaiting = value;
                // Each command getter builds a new DelegateCommand, so raising the command names
                // makes bindings fetch a command whose can-execute sees the new IsWaiting value.
                RaisePropertyChanged(nameof(RefreshAdapterListCommand));
                RaisePropertyChanged(nameof(SearchZENROTROCommand));
                RaisePropertyChanged(nameof(IsWaiting));
            }
        }
        public TransferType TransferType
        {
            get
            {
                return _transferType;
            }
            set
            {
                if (_transferType == value)
                {
                    return;
                }
                _transferType = value;
                // UseEthernet is derived from TransferType, so it is announced here too.
                RaisePropertyChanged(nameof(UseEthernet));
                RaisePropertyChanged(nameof(UpdateFirmwareCommand));
                RaisePropertyChanged(nameof(SearchZENROTROCommand));
                RaisePropertyChanged(nameof(TransferType));
            }
        }
        public bool UseEthernet
        {
            get
            {
                return TransferType == TransferType.Ethernet;
            }
        }

        public List<IpLink> Adapters
        {
            get
            {
                return _adapters;
            }
            set
            {
                // For a List this is reference equality, so every rebuilt adapter list counts as a
                // change and raises notifications.
                if (Equals(_adapters, value))
                {
                    return;
                }
                _adapters = value;

                RaisePropertyChanged(nameof(RefreshAdapterListCommand));
                RaisePropertyChanged(nameof(SearchZENROTROCommand));
                RaisePropertyChanged(nameof(Adapters));
            }
        }
        public IpLink SelectedAdapter
        {
            get
            {
                return selectedAdapter;
            }
            set
            {
                if (Equals(selectedAdapter, value))
                {
                    return;
                }
                // Drops the devices found through the previous selection, so DeviceTypes never
                // mixes results from two adapters.
                DeviceTypes.Clear();
                selectedAdapter = value;

                RaisePropertyChanged(nameof(SearchZENROTROCommand));
                RaisePropertyChanged(nameof(UpdateFirmwareCommand));
                RaisePropertyChanged(nameof(SelectedAdapter));
            }
        }

        public ICommand RefreshAdapterListCommand
        {
            get
            {
                // A fresh command on every read; the setters above raise this name to refresh
                // bound buttons.
                return new DelegateCommand(RefreshAdapterList, CanRefreshAdapterList);
            }
        }
        public ICommand SearchZENROTROCommand
        {
            get
            {
                return new DelegateCommand(SearchZENROTRO, CanSearchZENROTRO);
            }
        }
        public ICommand UpdateFirmwareCommand
        {
            get
            {
                return new DelegateCommand(UpdateFirmware, CanUpdateFirmware);
            }
        }
        public ObservableCollection<DeviceTypeViewModel> DeviceTypes
        {
            get;
        } = new ObservableCollection<DeviceTypeViewModel>();

        public AdapterHeaderViewModel(LocalFirmwareViewModel localFirmware)
        {
            Log.Debug("Class instantiated");
            LocalFirmware = localFirmware;
            // The handler is an async lambda handed over as a plain delegate, so the sender does
            // not wait for it; errors are therefore caught, logged and shown here.
            Messenger.Default.Register<(SecureString Passphrase, DeviceViewModel Device)>(this, "TrySetPassphraseResultToken", async s =>
            {
                try
                {
                    await SetPassphrase(s.Passphrase, s.Device);
                }
                catch (Exception e)
                {
                    Log.Error(e, "Failed in SetPassphrase");
                    MessageBox.Show("Error: " + e.Message);
                }
            });

            // Replaces the collection made by the property initializer before the first search
            // fills it.
            DeviceTypes = new ObservableCollection<DeviceTypeViewModel>();
            // Fills Adapters and selects the first entry before searching, since the search reads
            // both.
            BuildNetworkAdapterCollection();
            SearchZENROTRO(null);
            DeviceTypes.Clear();
        }

        #region search/find/filter
        public void BuildNetworkAdapterCollection()
        {
            try
            {
                IsWaiting = true;

                var ipService = new IpConnectivityService();
                // The AllLinks pseudo entry goes first, so the First() call below selects
                // searching every adapter by default.
                var adapters = new List<IpLink> {IpLink.AllLinks};
                adapters.AddRange(ipService.Enumerate());
                Adapters = adapters;
                SelectedAdapter = Adapters.First();
            }
            catch (Exception e)
            {
                Log.Error(e, "Failed to build network adapter collection");
            }
            finally
            {
                // Runs even when enumeration throws, so the refresh and search commands are not
                // left disabled; Adapters then keeps its previous value.
                IsWaiting = false;
            }
        }
        /// <summary>
        /// reset all of the update and version flags
        /// </summary>
        public void ResetUpdateAndVersionsFlags(bool resetChannel)
        {
            foreach (var device in DeviceTypes)
            {
                // Forwards the flag to each product-type group.
                device.ResetUpdateAndVersionFlags(resetChannel);
            }
        }
        #endregion
        #region event handlers
        private bool CanRefreshAdapterList(object obj)
        {
            return !IsWaiting;
        }
        private void RefreshAdapterList(object obj)
        {
            BuildNetworkAdapterCollection();
        }
        private bool CanSearchZENROTRO(object obj)
        {
            // Searching is Ethernet only and is blocked while an adapter rebuild or a search is in
            // progress.
            return TransferType == TransferType.Ethernet && !IsWaiting;
        }
        private void SearchZENROTRO(object obj)
        {
            DeviceTypes.Clear();

            // The selection is compared with AllLinks by name; when it is the AllLinks entry,
            // every listed adapter except that pseudo entry is searched, otherwise only the
            // selected one.
            var adapters = SelectedAdapter?.Name != IpLink.AllLinks.Name
                    ? new[] { SelectedAdapter }
                    : Adapters.Filter(x => x.Name != IpLink.AllLinks.Name);

            // Adapters are matched to the current system list by their (Interface, Subnet) pair.
            // If an adapter was removed or got a new subnet, its pair has no match, so the list is
            // rebuilt and this search is abandoned.
            if (adapters.ExceptBy(new IpConnectivityService().Enumerate().ToSeq(), x => (x?.Interface, x?.Subnet)).Any())
            {
                MessageBox.Show("One of the selected network adapters no longer exists or has changed. Please retry");
                BuildNetworkAdapterCollection();
                return;
            }

            Log.Debug("Searching ZENROTRO network");
            // A static field, so the configured port applies to all protocol traffic that follows,
            // not just this search.
            FsProtocol.FS_PORT = Properties.Settings.Default.EthernetPort;

            // Set before the task starts so the commands are disabled at once and a second search
            // cannot overlap this one.
            IsWaiting = true;
            Task.Run(async () =>
            {
                try
                {
                    // Yields (link, discovery data) pairs using the stored passphrases; each pair
                    // is converted and added to the UI one by one.
                    var discoveredDevices = await FrescoApplication.WhoIsAllAsync(adapters, MainViewModel.Passphrases, Properties.Settings.Default.LastProjectId);
                    foreach (var x in discoveredDevices)
                    {
                        var (link, data) = x;
                        Log.Debug($"Discovered device: {data.ControllerAddress} {data.PacketOrConnection}");
                        AddOrUpdateDeviceViewModel(link, data);
                    }
                    Log.Debug("Finished searching of ZENROTRO network");
                }
                catch (Exception e)
                {
                    Log.Error(e, "Failed in SearchZENROTRO");
                    MessageBox.Show("Error: " + e.Message);
                }
                finally
                {
                    // Reset from the worker thread; InvalidateRequerySuggested is then posted to
                    // the dispatcher so WPF re-evaluates can-execute on the UI thread.
                    IsWaiting = false;

                    await Application.Current.Dispatcher.BeginInvoke((Action)delegate
                    {
                        CommandManager.InvalidateRequerySuggested();
                    });
                }
            });
        }
        #endregion
        #region Encrypted Protocol
        /// <summary>
        /// The hash is disposed only after the whole MatchAsync chain has completed. If the device
        /// has encrypted data and it decrypts with this hash, the passphrase is stored and the
        /// device re-queried. Otherwise a RetrySetPassphrase notification goes back on
        /// TrySetPassphraseToken.
        /// </summary>
        private async Task SetPassphrase(SecureString passphrase, DeviceViewModel device)
        {
            using (var hash = passphrase.ToSecureHash())
            await device.EncryptedData
                .Bind(s => ZenrotroPacket.CreateDecryptedPacket(s, hash))
                .MatchAsync(async c =>
                    {
                        // Stored per serial number, so later discoveries of this device can use
                        // the passphrase.
                        MainViewModel.Passphrases = MainViewModel.Passphrases.AddOrUpdateSerialAddress(device.SerialNumber, passphrase.ToEncryptedHash());

                        // The placeholder is removed before the re-query so the device is not
                        // listed twice. First throws if no group matches, and the constructor's
                        // handler reports that error.
                        var parent = DeviceTypes.First(x => x.ProductType == device.ProductType);
                        parent.Children.Remove(device);

                        if (!parent.Children.Any())
                        {
                            // Empty groups are dropped so no product-type header is left without
                            // devices.
                            DeviceTypes.Remove(parent);
                        }

                        //requery device info 
                        (await FrescoApplication.WhoIsAllAsync(LanguageExt.Prelude.Cons(device.IPLink), MainViewModel.Passphrases, Properties.Settings.Default.LastProjectId))
                            .Filter(x => x.Item2.ControllerAddress == device.SerialNumber)
                            .Iter(x => AddOrUpdateDeviceViewModel(x.Item1, x.Item2));
                        // Only results whose ControllerAddress equals this device's serial are
                        // added, even though the whole link was queried.
                        return unit;
                    },
                    () =>
                    {
                        Messenger.Default.Send(new NotificationMessage(device, "RetrySetPassphrase"), "TrySetPassphraseToken");
                        return Task.FromResult(unit);
                    });
        }

        /// <summary>
        /// Called from the background search, so the view model is built off the UI thread and only
        /// the collection change is marshalled.
        /// </summary>
        private void AddOrUpdateDeviceViewModel(IpLink link, DiscoveryEventArgs discovered)
        {
            var res = discovered.PacketOrConnection.Match<Option<DeviceViewModel>>(
                c => PopulateDeviceTypeFromConnection(link, c),
                data =>
                {
                    // An encrypted reply removes any stored passphrase for that address before the
                    // placeholder is created.
                    MainViewModel.Passphrases = MainViewModel.Passphrases.RemoveSerialAddress(discovered.ControllerAddress);
                    return PopulateUnknownEncryptedDevice(link, discovered.ControllerAddress, data);
                });

            // DeviceTypes is bound to the UI, so it must be changed on the dispatcher thread;
            // Invoke blocks the worker until the add is done.
            Application.Current.Dispatcher.Invoke(() =>
                res.IfSome(s =>
                {
                    CreateOrAddDeviceTypeRecord(DeviceTypes, s);
                    CommandManager.InvalidateRequerySuggested();
                }));
        }
        #endregion
        #region update/download
        private bool CanUpdateFirmware(object obj)
        {
            try
            {
                // In Ethernet mode, update is allowed when any device, or any library entry under
                // a device, has Update status.
                if (UseEthernet)
                {
                    if (SelectedAdapter == null)
                        return false;
                    return DeviceTypes.SelectMany(s => s.Children.OfType<DeviceViewModel>()).Any(s => s.UpdateStatus == Constants.UpdateStatus.Update || s.Children.OfType<LibraryUpdateViewModel>().Any(x => x.UpdateStatus == Constants.UpdateStatus.Update));
                }

                var masterVm = SimpleIoc.Default.GetInstance<MainViewModel>();
                // For USB, a drive, channel, product family and product must all be chosen. In
                // advanced mode that is enough; otherwise the product name must differ from the
                // firmware version read from the info file.
                if (masterVm.USBDownloadVM?.Drive != null && masterVm.USBDownloadVM?.UpdateChannel != null && masterVm.USBDownloadVM?.ProductFamily != null && masterVm.USBDownloadVM?.Product != null)
                {

                    if (Properties.Settings.Default.AdvanceMode)
                    {
                        return true;
                    }

                    if (masterVm.USBDownloadVM.Product.DisplayName != masterVm.USBDownloadVM.InfoTxtFirmwareVersion)
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                // A failure while checking is logged and disables the command instead of reaching
                // the binding.
                Log.Error(e, "Failed in CanUpdateFirmware()");
            }
            return false;
        }
        private void UpdateFirmware(object obj)
        {
            // The dialog is created for the current transfer type and disposed when the using
            // block ends, including the early return below.
            using (var childWindow = new UpdateFirmwareDialogView(TransferType))
            {
                try
                {
                    if (obj != null)
                        childWindow.Owner = Window.GetWindow((UserControl)obj);
                }
                catch (Exception e)
                {
                    Log.Debug(e, "Unable to get current window");
                }
                var masterVm = SimpleIoc.Default.GetInstance<MainViewModel>();
                if (masterVm == null)
                    return;

                Log.Debug("Launching update firmware dialog");
                var vm = new UpdateFirmwareDialogViewModel(masterVm);
                childWindow.DataContext = vm;
                // Modal, so this command does not return until the dialog closes.
                childWindow.ShowDialog();
                Log.Debug("Exited update firmware dialog");
            }
        }
        #endregion
        #region Private Methods
        private void CreateOrAddDeviceTypeRecord(ObservableCollection<DeviceTypeViewModel> deviceTypeList, DeviceViewModel device)
        {
            // Groups by ProductType, creating a group on first use. For example, two FR12 devices
            // share one group and an FR10 gets a new one.
            var deviceType = deviceTypeList.FirstOrDefault(x => x.ProductType == device.ProductType);
            if (deviceType == null)
            {
                deviceType = new DeviceTypeViewModel(null, device.ProductType, LocalFirmware);
                deviceTypeList.Add(deviceType);
            }

            device.ProductType = deviceType.ProductType;
            device.Parent = deviceType;
            // Called after Parent is set and before the device is added to the group.
            device.SetDefaultUpdateVersion();
            deviceType.Children.Add(device);
        }
        private DeviceViewModel PopulateUnknownEncryptedDevice(IpLink link, uint serialAddress, IpPacket packet)
        {
            // The placeholder knows only the address, link and endpoint from the encrypted packet,
            // so it gets a zero HotelNumber and a fixed name until a passphrase is accepted.
            var data = new DeviceViewModel(null, LocalFirmware, packet)
            {
                SerialNumber = serialAddress,
                IPLink = link,
                IP = packet.Endpoint.Address,
                HotelNumber = new HotelNumber(0, 0),
                Name = "Unknown Encrypted Device"
            };

            return data;
        }
        private Option<DeviceViewModel> PopulateDeviceTypeFromConnection(IpLink link, IpConnection discoveredDevice)
        {
            // Any other controller type returns None here, before a session is opened.
            if (discoveredDevice.ControllerType != 1)
                return None;

            // A session for just this one connection, built with the current stored passphrases;
            // it is disposed when the method returns.
            using (var t = new FrescoApplication((uint)System.Threading.Thread.CurrentThread.ManagedThreadId, link, MainViewModel.Passphrases, Properties.Settings.Default.LastProjectId, LanguageExt.Prelude.Cons(discoveredDevice)))
            {
                var data = new DeviceViewModel(null, LocalFirmware, discoveredDevice)
                {
                    SerialNumber = discoveredDevice.ControllerAddress,
                    IPLink = t.IpLink,
                    Uptime = discoveredDevice.Uptime,
                    IP = discoveredDevice.Endpoint.Address
                };

                // Out buffers for the ref-style calls below.
                string model = null, buildVersion = null, version = null, name = null, p11LinkAddress = null;
                byte[] result = null;

                var s = string.Empty;

                try
                {
                    // Two query paths. If GetFirmwareVersion succeeds, the per-field getters are
                    // used; otherwise Version and ControllerPropertyGet are used. The string s is
                    // reused as the ref buffer, so each field is set only when its own call
                    // reports success.
                    if (t.GetFirmwareVersion(discoveredDevice.ControllerAddress, ref s))
                    {
                        data.Version = s;
                        try
                        {
                            if (t.GetLoaderVersion(discoveredDevice.ControllerAddress, ref s))
                                data.BootVersion = s;
                        }
                        catch { data.BootVersion = string.Empty; }

                        try
                        {
                            if (t.GetProtocolVersion(discoveredDevice.ControllerAddress, ref s))
                                data.ProtoVersion = s;
                        }
                        catch { data.ProtoVersion = string.Empty; }

                        // When the protocol getter fails or gives nothing, the third output of
                        // Version is used instead.
                        if (string.IsNullOrEmpty(data.ProtoVersion))
                        {
                            try
                            {
                                if (t.Version(discoveredDevice.ControllerAddress, ref model, ref buildVersion, ref version))
                                    data.ProtoVersion = version;
                            }
                            catch (Exception w) { Log.Warn(w, "Unable to get old device version info"); }
                        }

                        try
                        {
                            int networkId = 0;
                            if (t.GetNetworkID(discoveredDevice.ControllerAddress, ref networkId))
                            {
                                // Built from the device's network id and the ControllerId from
                                // discovery; a failure here drops the whole device.
                                data.HotelNumber = new HotelNumber(networkId, discoveredDevice.ControllerId);
                            }
                        }
                        catch (Exception k)
                        {
                            Log.Warn(k, $"An error was encountered while attempting to retrieve the network id for the device with serial #{data.SerialNumber}");
                            Messenger.Default.Send(new NotificationMessage($"Error retrieving the network id for device with serial # of {data.SerialNumber}.\nError: {k.Message}"));
                            return None;
                        }
                        try
                        {
                            uint roomNumber = 0;
                            if (t.GetRoomID(discoveredDevice.ControllerAddress, ref roomNumber))
                            {
                                data.RoomID = roomNumber;
                                // Keeps both the numeric room id and its converted room name.
                                data.RoomName = RoomNumberConvert.RoomLetter(roomNumber);
                            }
                        }
                        catch { data.RoomID = 0; data.RoomName = string.Empty; }

                        try
                        {
                            if (t.GetName(discoveredDevice.ControllerAddress, ref s))
                            {
                                data.Name = s;
                            }
                        }
                        catch { data.Name = string.Empty; }
                    }
                    else
                    {
                        try
                        {
                            // In this path the three Version outputs fill Version, BootVersion and
                            // ProtoVersion in order; a failure drops the device.
                            if (t.Version(discoveredDevice.ControllerAddress, ref model, ref buildVersion, ref version))
                            {
                                data.Version = model;
                                data.BootVersion = buildVersion;
                                data.ProtoVersion = version;
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Warn(ex, "An error was encountered while attempting to retrieve the firmware version information for device with serial #" + data.SerialNumber);
                            Messenger.Default.Send(new NotificationMessage($"Error retrieving the firmware version information for device with serial # of {data.SerialNumber}.\nError: {ex.Message}"));
                            return None;
                        }

                        if (t.ControllerPropertyGet(discoveredDevice.ControllerAddress, PropertyType.PROPERTY_NETWORK, ref result))
                        {
                            // Only the first byte of the network property is used as the network
                            // id.
                            data.HotelNumber = new HotelNumber(result[0], discoveredDevice.ControllerId);
                        }

                        try
                        {
                            if (t.ControllerPropertyGet(discoveredDevice.ControllerAddress, PropertyType.PROPERTY_ROOM, ref p11LinkAddress))
                            {
                                data.RoomName = p11LinkAddress;
                            }
                        }
                        catch { data.RoomName = string.Empty; }

                        try
                        {
                            if (t.ControllerPropertyGet(discoveredDevice.ControllerAddress, PropertyType.PROPERTY_ROOM_ID, ref result))
                            {
                                // Reads the first four bytes in machine byte order; on a
                                // little-endian host, bytes 05 00 00 00 give room id 5.
                                data.RoomID = BitConverter.ToUInt32(result, 0);
                            }
                        }
                        catch { data.RoomID = 0; }

                        try
                        {
                            if (t.ControllerPropertyGet(discoveredDevice.ControllerAddress, PropertyType.PROPERTY_NAME, ref name))
                            {
                                data.Name = name;
                            }
                        }
                        catch { data.Name = string.Empty; }
                    }

                    // Maps ControllerType to a product type. For type 1, a Version string starting
                    // with "FR10" gives FR10; any other value, including null, gives FR12.
                    switch (discoveredDevice.ControllerType)
                    {
                        case 1:
                            if (data.Version?.StartsWith("FR10") ?? false)
                            {
                                data.ProductType = Constants.ProductType.FR10;
                            }
                            else
                            {
                                data.ProductType = Constants.ProductType.FR12;
                            }
                            break;
                        case 2:
                            data.ProductType = Constants.ProductType.LMP;
                            break;
                        case 3:
                            data.ProductType = Constants.ProductType.RB;
                            break;
                        case 4:
                            data.ProductType = Constants.ProductType.AVI;
                            break;
                    }

                    //if we successfully discovered a device then check for a library version IF it is an FR10/FR12
                    if (data.ProductType == Constants.ProductType.FR10 || data.ProductType == Constants.ProductType.FR12)
                    {
                        // A GUID in the name keeps concurrent reads from sharing one temp file.
                        var f = Path.Combine(Path.GetTempPath(), $"Info.{Guid.NewGuid()}.txt");
                        try
                        {
                            // This reads the device's info file so that the DalriRio and DMX library
                            // versions can be taken from it.
                            t.ZenrotroRead(data.SerialNumber, (byte)ZenrotroFileId.FILE_ID_INFO_FILE, 0, f, null);
                            var ff = new FrescoService.FirmwareInfo.InfoTxtModel();
                            ff.ReadInfoFile(f);
                            data.DalriRioLibraryVersion = ff.DalriRioLibraryVersion;
                            data.DmxLibraryVersion = ff.DmxLibraryVersion;
                            // The device is returned only after its info file has been read and
                            // parsed; the finally block still removes the temp file.
                            return data;
                        }
                        finally
                        {
                            // Deletes the temp file whether or not the read and parse succeeded.
                            if (File.Exists(f))
                            {
                                File.Delete(f);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any failure not handled above is logged and sent as a notification, and the
                    // device is dropped.
                    Log.Warn(e, "Error parsing ZENROTRO information");
                    Messenger.Default.Send(new NotificationMessage("Error parsing ZENROTRO information.\nError: " + e.Message));
                }
                // Reached when the product is not FR10 or FR12 or when an exception was caught.
                return None;
            }
        }
        #endregion
    }
}
