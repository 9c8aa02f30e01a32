using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FrescoUI.Utility;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using PC_Config_Software.App;
using PC_Config_Software.Utility;
using PC_Config_Software.Zone;

namespace PC_Config_Software.Group.ViewModel
{
    /// <summary>
    /// State of the group page (Group/View: GroupTreeView, ZonesView, AddGroupView): the project,
    /// the group and zone selected in the tree, the zones that can go into groups and the id a new
    /// group gets. A "Yes" sent back under "DeleteGroupConfirmation" deletes the selected group, and
    /// one under "AddGroupConfirmation" adds a group with NewGroupID.
    /// </summary>
    public class GroupEditorViewModel : ViewModelBase
    {
        private SystemDataModel systemData;
        private GroupViewModel selectedGroup;
        private ZoneModel selectedZone;
        /// <summary>The selected TreeViewItem, kept as an object: Mono refuses a class with a field of a WPF type.</summary>
        private object selectedItem;
        private uint newGroupId;

        public GroupEditorViewModel()
        {
            if (WpfHost.Available) RegisterDeleteConfirmation();
        }

        /// <summary>Setting it clears the selection and proposes the lowest free group id.</summary>
        public SystemDataModel SystemData
        {
            get => systemData;
            set
            {
                if (systemData == value) return;
                if (systemData != null) systemData.PropertyChanged -= DataChanged;
                systemData = value;
                if (systemData != null) systemData.PropertyChanged += DataChanged;
                selectedItem = null;
                SelectedZone = null;
                SelectedGroup = null;
                RaisePropertyChanged(nameof(SystemData));
                Refresh();
            }
        }

        public GroupViewModel SelectedGroup
        {
            get => selectedGroup;
            set => Set(nameof(SelectedGroup), ref selectedGroup, value);
        }

        public ZoneModel SelectedZone
        {
            get => selectedZone;
            set => Set(nameof(SelectedZone), ref selectedZone, value);
        }

        public TreeViewItem SelectedItem
        {
            get => selectedItem as TreeViewItem;
            set { selectedItem = value; RaisePropertyChanged(nameof(SelectedItem)); }
        }

        /// <summary>The id AddGroupView offers; its spinner moves it past ids in use (GroupCollectionViewModel.ProposeNewGroupId).</summary>
        public uint NewGroupID
        {
            get => newGroupId;
            set => Set(nameof(NewGroupID), ref newGroupId, value);
        }

        /// <summary>The page's buttons: GroupTreeView shows the add and delete dialogs and the id change.</summary>
        public ICommand AddGroupCommand => new DelegateCommand(o => Messenger.Default.Send(new NotificationMessage("AddGroup")), o => systemData != null);

        public ICommand DeleteGroupCommand => new DelegateCommand(o => Messenger.Default.Send(new NotificationMessage("DeleteGroup")), o => selectedGroup != null);

        public ICommand ChangeGroupIdCommand => new DelegateCommand(o => Messenger.Default.Send(new NotificationMessage("ChangeGroupId")), o => selectedGroup != null);

        /// <summary>The project's zones that can go into groups: all but the Unassigned one (ZonesView).</summary>
        public IEnumerable<ZoneModel> ZoneCollection =>
            systemData?.Zones.Collection.Where(z => z.Id != Constants.ZoneNotSet).ToList() ?? new List<ZoneModel>();

        private void DataChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case Constants.EventZonesUpdated:
                case "ChangeZoneId":
                case Constants.EventGroupsUpdated:
                case Constants.EventClearAllData:
                case MainDocumentClass.EventAllDataUpdated:
                    Refresh();
                    break;
            }
        }

        /// <summary>A selected group no longer in the project is deselected, and the new id proposed again.</summary>
        private void Refresh()
        {
            if (selectedGroup != null && systemData?.Groups.Collection.Contains(selectedGroup) != true)
            {
                SelectedZone = null;
                SelectedGroup = null;
            }
            NewGroupID = systemData == null ? 0u : GroupCollectionViewModel.ProposeNewGroupId(0, 1, systemData);
            RaisePropertyChanged(nameof(ZoneCollection));
        }

        private void RegisterDeleteConfirmation()
        {
            Messenger.Default.Register<MessageBoxResult>(this, "DeleteGroupConfirmation", answer =>
            {
                if (answer == MessageBoxResult.Yes && selectedGroup != null && systemData != null)
                {
                    systemData.Groups.Delete(selectedGroup, systemData);
                }
            });
            // AddGroupView saved: the group takes the id it shows.
            Messenger.Default.Register<MessageBoxResult>(this, "AddGroupConfirmation", answer =>
            {
                if (answer == MessageBoxResult.Yes && systemData != null)
                {
                    systemData.AddGroup(new GroupViewModel(NewGroupID, string.Empty), true);
                }
            });
        }
    }
}
