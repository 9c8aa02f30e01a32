/*
 * Holds the project's zone groups. GroupModel keeps a group's id, its optional name and its zones,
 * and reads and writes them as XML. GroupViewModel adds what the outputs of those zones can do
 * together. GroupCollectionViewModel keeps the groups sorted by id and raises
 * Constants.EventGroupsUpdated through PropertyChanged when the collection changes. Deleting a
 * group or changing its id also updates the room channel assignments that target it, walking every
 * room of every area in the project.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using GalaSoft.MvvmLight;
using PC_Config_Software.App;
using PC_Config_Software.LibraryLoaders.ViewModel;
using PC_Config_Software.Utility;
using PC_Config_Software.Zone;

namespace PC_Config_Software.Group.ViewModel
{
    /// <summary>A group of zones: its id, its name and the zones in it.</summary>
    public class GroupModel : ViewModelBase
    {
        public const string XmlNodeName = "Group";

        private uint id;
        /// <summary>
        /// The raw name as given or loaded, which may be null or empty; in that case Name falls
        /// back to DefaultName and SaveToXml leaves the attribute out.
        /// </summary>
        private string name;

        public GroupModel(uint id, string name)
        {
            this.id = id;
            this.name = name;
        }

        public uint Id
        {
            get { return id; }
            // FormattedName contains the id, so it is raised as well; setting the same id raises
            // nothing.
            set { if (id == value) return; id = value; RaisePropertyChanged(nameof(Id)); RaisePropertyChanged(nameof(FormattedName)); }
        }

        public string Name
        {
            // An empty name shows as the default: id 5 with no name gives "Group 5", and
            // FormattedName gives "5 - Group 5".
            get { return string.IsNullOrEmpty(name) ? DefaultName : name; }
            set { if (name == value) return; name = value; RaisePropertyChanged(nameof(Name)); RaisePropertyChanged(nameof(FormattedName)); }
        }

        public string DefaultName => "Group " + Id;

        public string FormattedName => $"{Id} - {Name}";

        public ObservableCollection<ZoneModel> ZoneCollection { get; } = new ObservableCollection<ZoneModel>();

        public bool AddZone(ZoneModel zone)
        {
            // A null zone, or one whose id is already in the group, is refused, so each zone id
            // appears at most once.
            if (zone == null || DoesZoneExist(zone.Id)) return false;
            ZoneCollection.Add(zone);
            return true;
        }

        public bool DoesZoneExist(uint zoneId) => ZoneCollection.Any(z => z.Id == zoneId);

        public bool RemoveZone(uint zoneId)
        {
            var zone = ZoneCollection.FirstOrDefault(z => z.Id == zoneId);
            // False when no zone with that id is in the group.
            return zone != null && ZoneCollection.Remove(zone);
        }

        public bool IsEqual(object value)
        {
            // Compares the effective Name, so an unnamed group 5 equals one named "Group 5"; the
            // zone ids must match in the same order.
            return value is GroupModel other && Id == other.Id && Name == other.Name
                   && ZoneCollection.Select(z => z.Id).SequenceEqual(other.ZoneCollection.Select(z => z.Id));
        }

        public void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement(XmlNodeName);
            writer.WriteAttributeString("Id", Id.ToString());
            // Only a name that was actually set is written, so a default name is rebuilt from the
            // id when the group is loaded.
            if (!string.IsNullOrEmpty(name)) writer.WriteAttributeString("Name", name);
            foreach (var zone in ZoneCollection) zone.SaveToXml(writer);
            writer.WriteEndElement();
        }

        /// <summary>Reads the group; its zones come back as read and are joined to the project's zones by the caller.</summary>
        public bool LoadFromXml(XmlNode xmlNode)
        {
            if (xmlNode.Attributes?["Id"] == null) return false;
            // Convert.ToUInt32 throws on a non-numeric or negative id instead of returning false.
            Id = Convert.ToUInt32(xmlNode.Attributes["Id"].Value);
            // Writes the field directly, so no change events fire for the name; a missing Name
            // attribute leaves it null.
            name = xmlNode.Attributes["Name"]?.Value;
            foreach (XmlNode child in xmlNode.ChildNodes)
            {
                var zone = ZoneModel.LoadFromXml(child);
                // Any child that does not read as a zone makes the whole load return false.
                if (zone == null) return false;
                // Duplicate zone ids in the file are dropped by AddZone.
                AddZone(zone);
            }
            return true;
        }
    }

    public class GroupViewModel : GroupModel
    {
        public GroupViewModel(uint id, string name) : base(id, name)
        {
        }

        /// <summary>What the outputs of the group's zones can do together.</summary>
        public OutputCapabilityViewModel OutputCapability(SystemDataModel systemData)
        {
            return SystemDataModel.Combine(ZoneCollection.Select(zone => systemData.GetZoneOutputCapability(zone.Id)));
        }

        /// <summary>
        /// Checks each zone through the project, while the overload below tests one capability that
        /// is already combined.
        /// </summary>
        public bool HasOtherAttributes(SystemDataModel systemData) => ZoneCollection.Any(z => systemData.HasOtherAttributes(z.Id));

        /// <summary>True when the group's capability (from OutputCapability) holds more than intensity.</summary>
        public bool HasOtherAttributes(OutputCapabilityViewModel capability) =>
            (capability.GetBinaryAttributeFlags() & ~(uint)OutputCapabilityViewModel.BinaryAttributeFlags.Intensity) != 0;
    }

    /// <summary>The project's groups, kept in id order.</summary>
    public class GroupCollectionViewModel : ViewModelBase
    {
        /// <summary>
        /// Add keeps this sorted by ascending id, and ChangeGroupId relies on Add to move a
        /// renumbered group into place.
        /// </summary>
        public ObservableCollection<GroupViewModel> Collection { get; } = new ObservableCollection<GroupViewModel>();

        public int Count => Collection.Count;

        public GroupViewModel GetGroup(uint id) => Collection.FirstOrDefault(g => g.Id == id);

        public void Clear() => Collection.Clear();

        /// <summary>Adds the group in id order; false when its id is taken.</summary>
        public bool Add(GroupViewModel group, bool raiseEvent = true)
        {
            // A duplicate id inserts nothing and raises no event.
            if (GetGroup(group.Id) != null) return false;
            var index = 0;
            while (index < Collection.Count && Collection[index].Id < group.Id) index++;
            // The group goes in before the first larger id: with ids 1, 3 and 7, a new group 5
            // goes to index 2.
            Collection.Insert(index, group);
            // Passing false suppresses the event, as ChangeGroupId does so that it can raise one
            // event after its own changes.
            if (raiseEvent) RaisePropertyChanged(Constants.EventGroupsUpdated);
            return true;
        }

        public bool Delete(GroupViewModel group, SystemDataModel systemData)
        {
            // Channels are cleared first, while the group's id is still at hand; the event is
            // raised even when the group was not in the collection.
            RemoveGroupAssignments(group.Id, systemData);
            var removed = Collection.Remove(group);
            RaisePropertyChanged(Constants.EventGroupsUpdated);
            return removed;
        }

        public void RemoveZoneFromGroup(uint zoneId)
        {
            // Every group is checked, and the event is raised whether or not a zone was removed.
            foreach (var group in Collection) group.RemoveZone(zoneId);
            RaisePropertyChanged(Constants.EventGroupsUpdated);
        }

        /// <summary>Clears every room channel that targets the group.</summary>
        public void RemoveGroupAssignments(uint groupId, SystemDataModel systemData)
        {
            foreach (var channel in systemData.Areas.Collection.SelectMany(a => a.RoomCollection).SelectMany(r => r.ChannelAssignmentCollection)
                         .Where(c => c.TargetType == Constants.ChannelTargetTypeEnum.Group && c.TargetId == groupId))
            {
                // No event is raised here; Delete raises EventGroupsUpdated afterwards.
                channel.TargetId = uint.MaxValue;
                channel.TargetType = Constants.ChannelTargetTypeEnum.NA;
            }
        }

        /// <summary>
        /// The id a group number spinner moves to: from currentId on, in the direction it moved
        /// from oldId (up when equal), the first id from 1 to 65534 that no group has; oldId when
        /// there is none that way.
        /// </summary>
        public static uint ProposeNewGroupId(uint oldId, uint currentId, SystemDataModel systemData)
        {
            // With groups 1, 2 and 3, oldId 0 and currentId 1, the step is +1 and ids 1 to 3 are
            // taken, so 4 is returned. With oldId 5, currentId 4 and groups 1 to 4, the search
            // runs down to 0, stops there, and 5 is returned.
            var step = currentId < oldId ? -1L : 1L;
            // A long lets id reach 0 without wrapping round as a uint would. A currentId of 0
            // skips the loop entirely, and 65535 itself is never offered.
            for (long id = currentId; id >= 1 && id < ushort.MaxValue; id += step)
            {
                // The lookup goes to systemData.Groups, not to this instance.
                if (systemData.Groups.GetGroup((uint)id) == null) return (uint)id;
            }
            return oldId;
        }

        /// <summary>Gives the group a new id and points the room channels at it.</summary>
        public bool ChangeGroupId(uint oldGroupId, uint newGroupId, SystemDataModel systemData)
        {
            var group = GetGroup(oldGroupId);
            // Fails, changing nothing, when the old id is unknown or the new one is already taken.
            if (group == null || GetGroup(newGroupId) != null) return false;

            // The group is removed and added again so that it lands at its sorted place for the
            // new id; Add with false leaves a single event for the end.
            Collection.Remove(group);
            group.Id = newGroupId;
            Add(group, false);

            // Channels are matched by the old id, which the group itself no longer carries.
            foreach (var channel in systemData.Areas.Collection.SelectMany(a => a.RoomCollection).SelectMany(r => r.ChannelAssignmentCollection)
                         .Where(c => c.TargetType == Constants.ChannelTargetTypeEnum.Group && c.TargetId == oldGroupId))
                channel.TargetId = newGroupId;

            RaisePropertyChanged(Constants.EventGroupsUpdated);
            return true;
        }
    }
}
