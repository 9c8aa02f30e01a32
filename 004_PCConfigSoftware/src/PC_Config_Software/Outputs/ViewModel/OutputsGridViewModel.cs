/*
 * Holds the outputs shown in the grid and works out, from their types and capabilities, which
 * optional columns have anything to show. The Has* properties are computed on every read and have
 * no backing fields, so Add, Remove and Clear change the collection and then raise all of them.
 * Add also subscribes to each output so that a HasThresholds change on one output refreshes the
 * grid-level flag. The mass-change command is enabled once more than two cells are selected and
 * sends SystemData through the MvvmLight messenger under a token unique to this instance. A
 * filtered view over the zones hides the zone marked as not set.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using FrescoUI.Utility;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using PC_Config_Software.App;
using PC_Config_Software.Utility;
using static PC_Config_Software.Utility.Constants;
using PC_Config_Software.Zone;
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace PC_Config_Software.Outputs.ViewModel
{
    public class OutputsGridViewModel : ViewModelBase
    {
        /// <summary>
        /// Wraps Collection; CollectionView exposes its View for binding.
        /// </summary>
        private CollectionViewSource outputsView;
        private DelegateCommand massChangeCommand;
        private ICollectionView filteredZoneViewSource;
        /// <summary>
        /// A new GUID for each instance, so the mass-change message reaches only recipients
        /// registered with this grid's token.
        /// </summary>
        public string ShowMassChangeDialog { get; } = Guid.NewGuid().ToString();

        /// <summary>
        /// systemData must be non-null because its Zones collection is used right away.
        /// GetDefaultView returns the view WPF shares for that collection, so the filter also
        /// applies to any other binding that uses the default view of the zone collection.
        /// </summary>
        public OutputsGridViewModel(SystemDataModel systemData)
        {
            SystemData = systemData;
            Collection = new ObservableCollection<OutputViewModel>();
            outputsView = new CollectionViewSource { Source = Collection };
            FilteredZoneViewSource = System.Windows.Data.CollectionViewSource.GetDefaultView(systemData.Zones.Collection);
            FilteredZoneViewSource.Filter = new Predicate<object>(ZoneFilter);
        }

        public ICollectionView FilteredZoneViewSource
        {
            get { return filteredZoneViewSource; }
            set
            {
                if (object.Equals(filteredZoneViewSource, value))
                    return;
                filteredZoneViewSource = value;
                RaisePropertyChanged(nameof(FilteredZoneViewSource));
            }
        }

        /// <summary>
        /// The setter also raises CollectionView, since that value is read from ViewSource.
        /// </summary>
        public CollectionViewSource ViewSource
        {
            get { return outputsView; }
            set
            {
                if (object.Equals(outputsView, value))
                    return;
                outputsView = value;
                RaisePropertyChanged(nameof(CollectionView));
                RaisePropertyChanged(nameof(ViewSource));
            }
        }

        public ICollectionView CollectionView
        {
            get
            {
                return ViewSource.View;
            }
        }

        public ObservableCollection<OutputViewModel> Collection { get; }

        /// <summary>
        /// Builds a new view over only the first area's rooms on every read, so Areas must have at
        /// least one entry, and sorting or filtering set on one returned view is not kept for the
        /// next read.
        /// </summary>
        public ICollectionView RoomViewSource
        {
            get
            {
                if (SystemData != null)
                {
                    return new CollectionViewSource { Source = SystemData.Areas[0].RoomCollection }.View;
                }
                else
                {
                    return null;
                }
            }
        }

        public SystemDataModel SystemData { get; }

        public int Count
        {
            get
            {
                return Collection.Count;
            }
        }

        /// <summary>
        /// Gets whether or not there are any outputs that support an address.
        /// </summary>
        public bool HasAVSerial
        {
            // Like the other Has* properties, this scans the whole collection on each read;
            // bindings see a new value only when RaiseExistancePropertyChanges or
            // Output_PropertyChanged raises its name.
            get
            {
                return (from o in Collection
                        where o.OutputCapability.AddressSupported
                        select o).Any();
            }
        }

        /// <summary>
        /// Gets whether or not there are any outputs that support an alarm input.
        /// </summary>
        public bool HasAlarmInputState
        {
            get
            {
                return (from o in Collection
                        where o.OutputCapability.AlarmInputSupported
                        select o).Any();
            }
        }

        /// <summary>
        /// Gets whether or not there are any relay output modes present.
        /// </summary>
        public bool HasRelayMode
        {
            get
            {
                return (from o in Collection
                        where o.OutputCapability.RelayModeSupported
                        select o).Any();
            }
        }

        /// <summary>
        /// Gets whether or not there are any relay end states present.
        /// </summary>
        public bool HasRelayEndState
        {
            get
            {
                return (from o in Collection
                        where o.OutputCapability.RelayEndStateSupported
                        select o).Any();
            }
        }

        /// <summary>
        /// Gets whether or not there are any DalriRio relay outputs present.
        /// </summary>
        public bool HasDalririoRelay
        {
            get
            {
                return (from o in Collection
                        where o.OutputType == Constants.OutputTypeEnum.DalriRioRelay
                        select o).Any();
            }
        }

        /// <summary>
        /// Gets whether or not there are any relay outputs present.
        /// </summary>
        public bool HasRelay
        {
            get
            {
                return (from o in Collection
                        where o.OutputType == Constants.OutputTypeEnum.Relay
                        select o).Any();
            }
        }

        /// <summary>
        /// Gets whether or not there are any relay throw delays present.
        /// </summary>
        public bool HasRelayThrowDelay
        {
            get
            {
                return (from o in Collection
                        where o.OutputCapability.RelayThrowDelaySupported
                        select o).Any();
            }
        }

        /// <summary>
        /// Gets whether or not there are any AVI Outputs present.
        /// </summary>
        public bool HasAVIStrings
        {
            get
            {
                return (from o in Collection
                        where o.OutputType == Constants.OutputTypeEnum.AviOutput
                        select o).Any();
            }
        }

        /// <summary>
        /// Gets whether or not there are any dimmer rates present.
        /// </summary>
        public bool HasDimmerRate
        {
            get
            {
                return (from o in Collection
                        where o.OutputCapability.DimmingRateSupported
                        select o).Any();
            }
        }

        /// <summary>
        /// Gets whether or not there is a dual zone offset present.
        /// </summary>
        public bool HasDualZoneOffset
        {
            get
            {
                return (from o in Collection
                        where o.OutputCapability.PhotocellDualZoneOffsetSupported
                        select o).Any();
            }
        }

        /// <summary>
        /// Gets whether or not there are any outputs with high/low settings present.
        /// </summary>
        public bool HasHighLow
        {
            // True if any output supports either the analog or the digital high/low setting.
            get
            {
                return (from o in Collection
                        where o.OutputCapability.HighLowSupported
                            || o.OutputCapability.DigitalHighLowSupported
                        select o).Any();
            }
        }

        /// <summary>
        /// Gets whether or not there are any BACnetOutputs present.
        /// </summary>
        public bool HasBACnetOutputs
        {
            get
            {
                return (from o in Collection
                        where o.OutputType == Constants.OutputTypeEnum.BACnetOutput
                        select o).Any();
            }
        }

        /// <summary>
        /// Has no doc comment, but it is the one flag that Output_PropertyChanged also refreshes.
        /// </summary>
        public bool HasThresholds
        {
            get
            {
                return (from o in Collection
                        where o.OutputCapability.ThresholdSupported
                        select o).Any();
            }
        }

        /// <summary>
        /// Created on first read and reused; CanExecuteMassChange receives the command parameter,
        /// which is expected to be the list of selected cells.
        /// </summary>
        public ICommand MassChangeCommand
        {
            get
            {
                if (massChangeCommand == null)
                {
                    massChangeCommand = new DelegateCommand(ExecuteMassChange, CanExecuteMassChange);
                }
                return massChangeCommand;
            }
        }

        #region Methods
        
        /// <summary>
        /// Raises the flags after clearing, so every optional column reports false once the grid is
        /// empty.
        /// </summary>
        public void Clear()
        {
            Collection.Clear();
            RaiseExistancePropertyChanges();
        }

        /// <summary>
        /// Lists every computed Has* property; a new one must be added here too, or its binding
        /// will not update when outputs are added or removed.
        /// </summary>
        private void RaiseExistancePropertyChanges()
        {
            RaisePropertyChanged(nameof(HasAVSerial));
            RaisePropertyChanged(nameof(HasAlarmInputState));
            RaisePropertyChanged(nameof(HasRelayMode));
            RaisePropertyChanged(nameof(HasRelayEndState));
            RaisePropertyChanged(nameof(HasDalririoRelay));
            RaisePropertyChanged(nameof(HasRelay));
            RaisePropertyChanged(nameof(HasRelayThrowDelay));
            RaisePropertyChanged(nameof(HasAVIStrings));
            RaisePropertyChanged(nameof(HasDimmerRate));
            RaisePropertyChanged(nameof(HasDualZoneOffset));
            RaisePropertyChanged(nameof(HasHighLow));
            RaisePropertyChanged(nameof(HasBACnetOutputs));
            RaisePropertyChanged(nameof(HasThresholds));
        }

        /// <summary>
        /// The output is added before the flags are raised, so the Has* values read by bindings
        /// already include it.
        /// </summary>
        public void Add(OutputViewModel output)
        {
            Collection.Add(output);
            output.PropertyChanged += Output_PropertyChanged;
            RaiseExistancePropertyChanges();
        }

        /// <summary>
        /// Only a "HasThresholds" change on an output is passed on; other property changes on
        /// existing outputs do not refresh the grid-level flags.
        /// </summary>
        private void Output_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HasThresholds")
            {
                RaisePropertyChanged(nameof(HasThresholds));
            }
        }

        /// <summary>
        /// Removing an output that is not in the collection changes nothing, but all the flags are
        /// still raised.
        /// </summary>
        public void Remove(OutputViewModel output)
        {
            Collection.Remove(output);
            RaiseExistancePropertyChanges();
        }

        /// <summary>
        /// Needs a list of DataGridCellInfo with more than two entries: 2 selected cells give false
        /// and 3 give true, and any other parameter type gives false.
        /// </summary>
        private bool CanExecuteMassChange(object obj)
        {
            if (obj is IList<System.Windows.Controls.DataGridCellInfo> selectedCells && selectedCells.Count > 2)
                return true;
            return false;
        }
        /// <summary>
        /// Sends SystemData, not the selected cells, under this instance's ShowMassChangeDialog
        /// token.
        /// </summary>
        private void ExecuteMassChange(object obj)
        {
            Messenger.Default.Send(SystemData, ShowMassChangeDialog);
        }

        /// <summary>
        /// Hides the zone whose Id equals ZoneNotSet and shows all others; every item is expected
        /// to be a ZoneModel.
        /// </summary>
        private bool ZoneFilter(object item)
        {
            if ((item as ZoneModel).Id == Constants.ZoneNotSet)
                return false;
            else
                return true;
        }
        #endregion
    }
}
