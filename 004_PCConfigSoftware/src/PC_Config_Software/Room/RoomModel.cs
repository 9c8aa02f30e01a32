/*
 * Models a room as an OrgModel with a numeric id, a list of channel assignments and a scene
 * collection tied to that id. The Id setter passes each new id on to Scenes, so the two always
 * agree. Channels are added or removed at the end through NumberOfChannels, or inserted by channel
 * number through AddChannel, which keeps the list sorted. SaveToXml writes the id, the base data,
 * the channels and then the scenes under one element. LoadFromXml reads them back and returns
 * false if any channel or the scenes fail to load.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using PC_Config_Software.OrgTree;
using PC_Config_Software.Scene;
using PC_Config_Software.Utility;

namespace PC_Config_Software.Room
{
    /// <summary>A room of an area: its channels (each assigned to a zone or group) and its scenes.</summary>
    public class RoomModel : OrgModel, IComparable<RoomModel>
    {
        /// <summary>
        /// Hides the base class's XmlNodeName, so a room is saved and loaded under its own element
        /// name.
        /// </summary>
        public new const string XmlNodeName = "ROOM.BIN";

        private uint id;

        public RoomModel() : this(0u)
        {
        }

        public RoomModel(uint id)
        {
            this.id = id;
            // The scene collection starts out bound to the room's number.
            Scenes = new SceneCollection(id);
        }

        public RoomModel(int id) : this((uint)id)
        {
        }

        public uint Id
        {
            get { return id; }
            set
            {
                if (id == value) return;
                id = value;
                // Keeps the scenes' room number equal to the room id after a renumbering.
                Scenes.RoomNumber = value;
                NotifyPropertyChanged(nameof(Id));
            }
        }

        public override string DefaultName => "Room " + Id;

        public string FormattedName => $"{Id} - {Name}";

        public SceneCollection Scenes { get; private set; }

        public ObservableCollection<ChannelAssignmentModel> ChannelAssignmentCollection { get; } = new ObservableCollection<ChannelAssignmentModel>();

        /// <summary>Number of channels; setting it adds or removes channels at the end.</summary>
        public byte NumberOfChannels
        {
            get { return (byte)ChannelAssignmentCollection.Count; }
            set
            {
                // The count is capped at Constants.MaxNumberOfChannels. New channels are numbered
                // by position, so growing from 2 to 4 adds channels 2 and 3.
                var count = Math.Min(value, Constants.MaxNumberOfChannels);
                while (ChannelAssignmentCollection.Count > count) ChannelAssignmentCollection.RemoveAt(ChannelAssignmentCollection.Count - 1);
                while (ChannelAssignmentCollection.Count < count)
                    ChannelAssignmentCollection.Add(new ChannelAssignmentModel { ChannelNumber = (byte)ChannelAssignmentCollection.Count });
                NotifyPropertyChanged(nameof(NumberOfChannels));
            }
        }

        /// <summary>Adds the channel unless the room already has one of its number, keeping channel order.</summary>
        public bool AddChannel(ChannelAssignmentModel channel)
        {
            if (GetChannelAssignment(channel.ChannelNumber) != null) return false;
            var index = 0;
            while (index < ChannelAssignmentCollection.Count && ChannelAssignmentCollection[index].ChannelNumber < channel.ChannelNumber) index++;
            ChannelAssignmentCollection.Insert(index, channel);
            return true;
        }

        public ChannelAssignmentModel GetChannelAssignment(byte channelNumber) => ChannelAssignmentCollection.FirstOrDefault(c => c.ChannelNumber == channelNumber);

        /// <summary>Channels up to and including the last one assigned to a zone or group; 0 when none is.</summary>
        public byte GetLastAssignedChannel()
        {
            // A channel counts as assigned only if it has both a target type and a real target id
            // (not uint.MaxValue).
            var assigned = ChannelAssignmentCollection.Where(c => c.TargetType != Constants.ChannelTargetTypeEnum.NA && c.TargetId != uint.MaxValue).ToList();
            // Returns a count, not an index: if channels 0 and 3 are assigned, the result is 4.
            return assigned.Count == 0 ? (byte)0 : (byte)(assigned.Max(c => c.ChannelNumber) + 1);
        }

        public int CompareTo(RoomModel other) => other == null ? 1 : Id.CompareTo(other.Id);

        public override bool IsEqual(object value)
        {
            // The channels are compared pairwise in list order, so the same channels in a
            // different order are not equal.
            return value is RoomModel other && base.IsEqual(value) && Id == other.Id
                   && ChannelAssignmentCollection.Count == other.ChannelAssignmentCollection.Count
                   && ChannelAssignmentCollection.Zip(other.ChannelAssignmentCollection, (a, b) => a.IsEqual(b)).All(x => x);
        }

        public override void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement(XmlNodeName);
            writer.WriteAttributeString("Id", Id.ToString());
            base.SaveToXml(writer);
            // Channels come before scenes, and both come after the base data.
            foreach (var channel in ChannelAssignmentCollection) channel.SaveToXml(writer);
            Scenes.SaveToXml(writer);
            writer.WriteEndElement();
        }

        public override bool LoadFromXml(XmlNode xmlNode)
        {
            base.LoadFromXml(xmlNode);
            if (xmlNode.Attributes?["Id"] != null) Id = Convert.ToUInt32(xmlNode.Attributes["Id"].Value);
            var result = true;
            foreach (XmlNode child in xmlNode.ChildNodes)
            {
                if (child.Name == ChannelAssignmentModel.XmlNodeName)
                {
                    var channel = new ChannelAssignmentModel();
                    result &= channel.LoadFromXml(child);
                    // Channels are appended in file order without AddChannel's duplicate or order
                    // check. A channel is kept even when its load reports failure.
                    ChannelAssignmentCollection.Add(channel);
                }
            }
            // The scene collection reads its scene_collection child from the room's node.
            return result & Scenes.LoadFromXml(xmlNode);
        }
    }
}
