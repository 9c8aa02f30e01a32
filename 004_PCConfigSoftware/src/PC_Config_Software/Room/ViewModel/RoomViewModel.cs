/*
 * Presents one room's channel assignments to the UI and keeps derived lists in step with the
 * shared system data. Setting SystemData hooks its group and zone change events and builds a
 * filtered default view over the zones. Those events then refresh GroupViews and re-announce
 * TargetTypes, so the offered assignment targets follow how many groups and zones exist. The
 * mass-change command only sends SystemData over the messenger under this instance's own token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using FrescoUI.Utility;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using PC_Config_Software.App;
using PC_Config_Software.Utility;
using static PC_Config_Software.Utility.Constants;
using PC_Config_Software.ViewModel;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Windows.Data;
using PC_Config_Software.Group.ViewModel;
using PC_Config_Software.Scene;
using PC_Config_Software.Zone;

namespace PC_Config_Software.Room.ViewModel
{
    public class RoomViewModel : ViewModelBase
    {
		private SystemDataModel systemData;
		private DelegateCommand massChangeCommand;
		private ICollectionView filteredZoneViewSource;

		public IEnumerable<GroupViewModel> GroupViews
		{
			get => _groupViews;
			private set
			{
				if (Equals(_groupViews, value))
				{
					return;
				}

				_groupViews = value;
				RaisePropertyChanged(nameof(GroupViews));
			}
		}

		private IEnumerable<GroupViewModel> _groupViews = new List<GroupViewModel>();
		/// <summary>
		/// A new GUID string for each instance, used as the messenger token, so only listeners
		/// registered with this exact token receive this view model's dialog request.
		/// </summary>
		public string ShowMassChangeDialog { get; } = Guid.NewGuid().ToString();

		/// <summary>
		/// SystemData is set through its property first, which already hooks the group event; the
		/// unsubscribe-then-subscribe below keeps that handler attached once rather than twice.
		/// </summary>
		public RoomViewModel(RoomModel model, SystemDataModel systemData)
		{
			Room = model;
			SystemData = systemData;

			if (Room != null)
			{
				Room.ChannelAssignmentCollection.CollectionChanged += ChannelAssignmentCollection_CollectionChanged;
			}

			GroupViews = systemData.Groups.Collection;
			systemData.Groups.PropertyChanged -= Groups_PropertyChanged;
			systemData.Groups.PropertyChanged += Groups_PropertyChanged;
		}

        /// <summary>
        /// Created on first read and then reused, so bindings keep getting the same command object.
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

		public RoomModel Room { get; }

	    public System.Collections.ObjectModel.ObservableCollection<ChannelAssignmentModel> Channels => Room?.ChannelAssignmentCollection;
		public SystemDataModel SystemData
		{
			get => systemData;
			set
			{
				if (Equals(systemData, value))
				{
					return;
				}
				// If our new view has a group collection in it, we register for group collection changes
				if (value != null)
				{
					if (value.Groups != null && value.Groups.Collection != null)
					{
						value.Groups.PropertyChanged -= Groups_PropertyChanged;
						value.Groups.PropertyChanged += Groups_PropertyChanged;
					}

					if (value.Zones != null && value.Zones.Collection != null)
					{
						value.Zones.Collection.CollectionChanged -= Collection_CollectionChanged;
						value.Zones.Collection.CollectionChanged += Collection_CollectionChanged;
						// The default view is shared per collection, so setting its filter affects
						// every consumer of that view of the zones.
						FilteredZoneViewSource = CollectionViewSource.GetDefaultView(value.Zones.Collection);
						FilteredZoneViewSource.Filter = ZoneFilter;
					}
				}

				systemData = value;
				// Both depend on SystemData, so bindings must re-read them after it is replaced.
				RaisePropertyChanged("MassChangeCommand");
				RaisePropertyChanged("TargetTypes");

				RaisePropertyChanged(nameof(SystemData));
			}
		}

		public ICollectionView FilteredZoneViewSource
		{
			get => filteredZoneViewSource;
			set
			{
				if (Equals(filteredZoneViewSource, value))
				{
					return;
				}

				filteredZoneViewSource = value;
				RaisePropertyChanged(nameof(FilteredZoneViewSource));
			}
		}

		public IEnumerable<ChannelTargetTypeEnum> TargetTypes
        {
            get
            {
                // Example: no groups and one zone removes both Group and Zone from the enum
                // values; no groups with three zones removes only Group.
                if (SystemData.Groups.Count == 0 && SystemData.Zones.Count == 1)
                {
                    return ((IEnumerable<ChannelTargetTypeEnum>)Enum.GetValues(typeof(ChannelTargetTypeEnum))).Cast<ChannelTargetTypeEnum>().Where(e => e != ChannelTargetTypeEnum.Group && e != ChannelTargetTypeEnum.Zone);
                }

                if (SystemData.Groups.Count == 0)
                {
                    return ((IEnumerable<ChannelTargetTypeEnum>)Enum.GetValues(typeof(ChannelTargetTypeEnum))).Cast<ChannelTargetTypeEnum>().Where(e => e != ChannelTargetTypeEnum.Group);
                }

                if (SystemData.Zones.Count == 1)
                {
                    return ((IEnumerable<ChannelTargetTypeEnum>)Enum.GetValues(typeof(ChannelTargetTypeEnum))).Cast<ChannelTargetTypeEnum>().Where(e => e != ChannelTargetTypeEnum.Zone);
                }

                return ((IEnumerable<ChannelTargetTypeEnum>)Enum.GetValues(typeof(ChannelTargetTypeEnum))).Cast<ChannelTargetTypeEnum>();
            }
        }

	    private void ChannelAssignmentCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Raised under this name whenever the room's assignments are added, removed or
			// replaced.
			RaisePropertyChanged("ChannelAssignmentCollection");
		}

		private bool CanExecuteMassChange(object obj)
		{
			var assignments = obj as System.Collections.Generic.IList<System.Windows.Controls.DataGridCellInfo>;

			// Needs more than two selected cells: two cells gives false, three gives true, and any
			// other parameter type gives false.
			return assignments != null && assignments.Count > 2;
		}

		private void ExecuteMassChange(object obj)
		{
			Messenger.Default.Send(SystemData, ShowMassChangeDialog);
		}

		private bool ZoneFilter(object item)
		{
			// Hides the zone whose Id is 65535 from the filtered view; every other zone passes.
			return (item as ZoneModel).Id != 65535u;
		}

		private void Groups_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (systemData?.Groups?.Collection != null)
			{
				// The GroupViews setter skips notification when the same collection reference
				// comes back, so only a replaced collection re-notifies, while TargetTypes is
				// re-announced on every group property change.
				GroupViews = systemData.Groups.Collection;
			}

			RaisePropertyChanged(nameof(TargetTypes));
		}

		private void Collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Adding or removing zones can change the zone count that TargetTypes checks.
			RaisePropertyChanged(nameof(TargetTypes));
		}
	}
}
