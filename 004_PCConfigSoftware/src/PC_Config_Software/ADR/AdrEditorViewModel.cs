/*
 * Holds the editable set of ADR server configurations, at most one per network id, and tracks
 * which controller is selected so the view can show and edit the matching server. Setting
 * SystemData refreshes the selectable controllers and selects the first one, which re-evaluates
 * the current server and command states. Servers are added only through AddAdr, which skips
 * duplicate network ids and subscribes to each server's PropertyChanged. DeleteAdr drops that
 * subscription, so removals should go through it rather than the collection. Collection changes
 * and server property changes are both re-raised as AdrServers notifications so bindings refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Core;
using FrescoUI.Utility;
using GalaSoft.MvvmLight;
using LanguageExt;
using PC_Config_Software.App;
using PC_Config_Software.Frescos;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Utility;
using static PC_Config_Software.Utility.FrescoFileUtilities;
using PC_Config_Software.Validation;
using PC_Config_Software.ViewModel;

namespace PC_Config_Software.ADR
{
    public class AdrEditorViewModel : ViewModelBase
    {
        private ObservableCollection<AdrServerConfigurationViewModel> _adrServers = new ObservableCollection<AdrServerConfigurationViewModel>();
        private SystemDataModel _systemData;
        private FrescoModel _currentFresco;

        public AdrEditorViewModel()
        {
            // Every add or remove, including those made by Clear, re-raises CurrentServerViewModel
            // and IsAdrEditable, because the server matching the selected controller may have
            // appeared or vanished.
            _adrServers.CollectionChanged += AdrServers_CollectionChanged;
        }

        private void AdrServers_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(this.CurrentServerViewModel));
            RaisePropertyChanged(nameof(this.IsAdrEditable));
            RaisePropertyChanged(nameof(AdrServers));
        }

        public FrescoModel CurrentFresco
        {
            get => this._currentFresco;
            set
            {
                // Re-selecting the same controller returns early, so no notifications fire.
                if (object.Equals((object)this._currentFresco, (object)value))
                    return;
                this._currentFresco = value;
                this.RaisePropertyChanged(nameof(this.CurrentServerViewModel));
                this.RaisePropertyChanged(nameof(this.IsAdrEditable));
                // Each command property builds a new DelegateCommand on every get. Raising their
                // names makes bindings fetch fresh commands whose can-execute reflects the new
                // controller.
                this.RaisePropertyChanged(nameof(DeleteAdrServerCommand));
                this.RaisePropertyChanged(nameof(AddAdrObjectCommand));
                this.RaisePropertyChanged(nameof(DeleteAdrObjectCommand));
                this.RaisePropertyChanged(nameof(AddAdrServerCommand));
                this.RaisePropertyChanged(nameof(CurrentFresco));
            }
        }


        /// <summary>
        /// Null when no controller is selected or no server has that controller's network id;
        /// otherwise the first server whose NetworkId matches.
        /// </summary>
        public AdrServerConfigurationViewModel CurrentServerViewModel => this._adrServers.FirstOrDefault(s => s.NetworkId == this.CurrentFresco?.NetworkId);

        public IEnumerable<AdrServerConfigurationViewModel> AdrServers => this._adrServers;

        public IEnumerable<KeyValuePair<FirmwareControlType2, string>> AvailableControlTypes { get; } = new[]
        {
            new KeyValuePair<FirmwareControlType2, string>(FirmwareControlType2.Group,
                EnumUtils.GetDescription(FirmwareControlType2.Group)),
            new KeyValuePair<FirmwareControlType2, string>(FirmwareControlType2.Zone,
                EnumUtils.GetDescription(FirmwareControlType2.Zone))
        };

        /// <summary>
        /// Takes ZENROTROController nodes from the hardware tree and keeps only FrescoModel data
        /// objects whose ControllerId equals 1. Yields null rather than an empty sequence when
        /// SystemData is null.
        /// </summary>
        public IEnumerable<FrescoModel> AvailableFrescoes => this.SystemData?.HardwareNodes.GetListOfNodes(Constants.HardwareNodeType.ZENROTROController).Select((Func<HardwareNode, ComponentViewModel>)(x => x.DataObject)).OfType<FrescoModel>().Where<FrescoModel>((Func<FrescoModel, bool>)(s => (int)s.ControllerId == 1));

        public bool IsAdrEditable => this.CurrentServerViewModel != null;

        public SystemDataModel SystemData
        {
            get => this._systemData;
            set
            {
                this._systemData = value;
                this.RaisePropertyChanged(nameof(this.AvailableFrescoes));
                this.RaisePropertyChanged(nameof(this.AddAdrServerCommand));
                RaisePropertyChanged(nameof(AddAdrObjectCommand));
                RaisePropertyChanged(nameof(SystemData));
                // Runs after the notifications above and selects the first available controller,
                // or null if there is none. The CurrentFresco setter then refreshes the current
                // server and the commands.
                this.CurrentFresco = this.AvailableFrescoes.FirstOrDefault();
            }
        }

        public ICommand AddAdrServerCommand => new DelegateCommand(AddAdrServer, t => this.CurrentFresco != null);

        public ICommand DeleteAdrServerCommand => new DelegateCommand(s => this.DeleteAdr(this.CurrentServerViewModel), t => IsAdrEditable);

        /// <summary>
        /// The new object's id is the first value NextUShorts yields from the ids already used on
        /// the current server. Can-execute requires a current server, which Execute dereferences.
        /// </summary>
        public ICommand AddAdrObjectCommand => new DelegateCommand(s => this.CurrentServerViewModel.Add(new AdrObjectViewModel(this.CurrentServerViewModel.AdrObjectViews.Map(x => x.Id).NextUShorts().First().Value, this.CurrentServerViewModel, this.SystemData)), x => IsAdrEditable);

        /// <summary>
        /// The command parameter is cast directly, so the bound parameter must be the
        /// AdrObjectViewModel to remove.
        /// </summary>
        public ICommand DeleteAdrObjectCommand => new DelegateCommand(s => this.CurrentServerViewModel.Delete((AdrObjectViewModel) s), a => IsAdrEditable);

        public void AddAdr(AdrServerConfigurationViewModel adr)
        {
            // A second server with an existing network id is silently ignored, which keeps
            // CurrentServerViewModel unambiguous.
            if (this._adrServers.Any(s => (int)s.NetworkId == (int)adr.NetworkId))
                return;
            adr.PropertyChanged += Adr_PropertyChanged;
            this._adrServers.Add(adr);
        }

        void Adr_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(AdrServers));
        }

        public void DeleteAdr(byte networkId)
        {
            // Find yields an Option, so an unknown network id does nothing.
            this.AdrServers.Find(s => (int)s.NetworkId == (int)networkId).IfSome(adr => DeleteAdr(adr));
        }

        public void DeleteAdr(AdrServerConfigurationViewModel adr)
        {
            adr.PropertyChanged -= Adr_PropertyChanged;
            this._adrServers.Remove(adr);
        }

        internal void Clear()
        {
            // Iterates over a snapshot because DeleteAdr removes from the collection being
            // enumerated.
            foreach (AdrServerConfigurationViewModel adrServer in this._adrServers.ToList<AdrServerConfigurationViewModel>())
                this.DeleteAdr(adrServer);
        }

        private void AddAdrServer(object parameter)
        {
            // The new server starts with no objects and takes the selected controller's network
            // id. If that network already has a server, AddAdr drops this one.
            AddAdr(new AdrServerConfigurationViewModel(this.SystemData, Lst<AdrObjectViewModel>.Empty) { NetworkId = this.CurrentFresco.NetworkId });
        }
    }
}
