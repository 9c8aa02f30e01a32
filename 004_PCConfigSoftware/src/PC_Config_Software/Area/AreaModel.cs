using System;
using System.Collections.Specialized;
using System.Linq;
using System.Xml;
using PC_Config_Software.OrgTree;
using PC_Config_Software.Room;
using PC_Config_Software.Scene;
using PC_Config_Software.Utility;

namespace PC_Config_Software.Area
{
    using System.Linq;

    /// <summary>
    /// Group of rooms, ordered by Id. A new area always starts with room 0, so an area with no
    /// rooms occurs only if rooms are removed afterwards.
    /// </summary>
    public class AreaModel : OrgModel, IComparable<AreaModel>
    {
        private const string XmlNodeName = "area_model";

        #region Instance Variables

        private byte id;
        private bool expanded = false;

        #endregion Instance Variables

        #region Properties

        #region Collections

        /// <summary>
        /// Sorted collection. Loading and adding insert through Add, so index order may differ from
        /// the order in the file.
        /// </summary>
        public SortedObservableCollection<RoomModel> RoomCollection { get; } = new SortedObservableCollection<RoomModel>();

        #endregion Collections

        #region Scalars

        public byte Id
        {
            get
            {
                return id;
            }
            set
            {
                if (id == value)
                {
                    return;
                }
                id = value;
                NotifyPropertyChanged("Id");
            }
        }

        /// <summary>
        /// This attribute is used to specify if a particular area
        /// has been expanded in the tree GUI
        /// </summary>
        public bool Expanded
        {
            get
            {
                return expanded;
            }
            set
            {
                if (expanded == value)
                {
                    return;
                }
                expanded = value;
                NotifyPropertyChanged(nameof(Expanded));
            }
        }

        /// <summary>
        /// Returns the number of rooms currently in the collection
        /// </summary>
        public int RoomCount => RoomCollection.Count;

        #endregion Scalars

        #endregion Properties

        #region Constructor

        public AreaModel()
        {
            // The handler is subscribed before the first room is added. Every collection change
            // raises EVENT_AREAS_UPDATED, so AddRoom and RemoveRoom raise it a second time.
            RoomCollection.CollectionChanged += RoomCollection_ListChanged;

            // Force there to be at least 1 room
            var room = new RoomModel(0);
            RoomCollection.Add(room);
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Appends a channel to all the rooms.  This basically means that the room
        /// knows that a certain channel exists, but for efficiency, the value
        /// isn't saved or sent down until a scene is made for that particular
        /// channel.
        /// </summary>
        /// <param name="channel">Channel that is being added</param>
        public void AddChannel(ChannelAssignmentModel channel)
        {
            foreach (var room in RoomCollection)
            {
                room.AddChannel(channel);
            }
        }


        public override bool IsEqual(object value)
        {
            if (value == null)
            {
                return false;
            }
            if (value.GetType() != GetType())
            {
                return false;
            }

            AreaModel test = (AreaModel)value;
            if (!base.IsEqual(test) ||
                Id != test.Id)
            {
                return false;
            }

            // Check Rooms
            if (RoomCount != test.RoomCount)
            {
                return false;
            }
            // The comparison is by position, so two areas are equal only if their rooms compare
            // equal in the same sorted order. The room comparison uses Equals, not IsEqual.
            for (int roomIterator = 0; roomIterator < RoomCount; roomIterator++)
            {
                if (!GetRoomByIndex(roomIterator).Equals(test.GetRoomByIndex(roomIterator)))
                {
                    return false;
                }
            }


            return true;
        }

        /// <summary>
        /// Gets a Room at the given index
        /// This method is used rather than direct collection iteration in some places due to 
        /// known issues with thread safety in FrescoUI
        /// </summary>
        /// <param name="index">Index to get Room from</param>
        public RoomModel GetRoomByIndex(int index)
        {
            // An index out of range returns null instead of throwing.
            if (index >= RoomCount || index < 0)
            {
                return null;
            }
            return RoomCollection[index];
        }


        /// <summary>
        /// Returns an existing room or null
        /// </summary>
        /// <param name="roomIdToTest"></param>
        public RoomModel GetRoom(uint roomIdToTest)
        {
            foreach (var room in RoomCollection)
            {
                if (room.Id == roomIdToTest)
                {
                    return room;
                }
            }
            return null;
        }

        public bool AddRoom(RoomModel room)
        {
            // The duplicate check is by instance reference, not by Id. A different object with an
            // Id already in use is still added.
            if (DoesRoomExist(room))
            {
                return false;
            }
            RoomCollection.Add(room);
            NotifyPropertyChanged("EVENT_AREAS_UPDATED");
            return true;
        }



        /// <summary>
        /// Removes the supplied room instance 
        /// </summary>
        /// <param name="room">Room to remove</param>
        /// <returns>True if the room was removed.  False otherwise</returns>
        public bool RemoveRoom(RoomModel room)
        {
            if (RoomCollection.Contains(room))
            {
                // Room is being removed from system, so clean up memory for the scenes.
                room.Scenes.Collection.Clear();
                room.ChannelAssignmentCollection.Clear();

                if (!RoomCollection.Remove(room))
                {
                    return false;
                }
                NotifyPropertyChanged("EVENT_AREAS_UPDATED");
                return true;
            }
            return false;
        }

        public bool RemoveRoom(uint roomId)
        {
            foreach (var room in RoomCollection)
            {
                if (room.Id == roomId)
                {
                    // The foreach stops right after Remove, so the enumerator never advances over
                    // the modified collection. Unlike the overload that takes a room, this one
                    // leaves the room's scenes and channels intact. Only the first room with that
                    // Id is removed.
                    RoomCollection.Remove(room);
                    NotifyPropertyChanged("EVENT_AREAS_UPDATED");
                    return true;
                }
            }
            return false;
        }

        public bool DoesRoomExist(RoomModel roomIdToTest)
        {
            foreach (var room in RoomCollection)
            {
                if (room == roomIdToTest)
                {
                    return true;
                }
            }
            return false;
        }

        public bool DoesRoomExist(uint roomIdToTest)
        {
            foreach (var room in RoomCollection)
            {
                if (room.Id == roomIdToTest)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Saves the area object to the XML file.
        /// </summary>
        /// <param name="writer">XML writer that saves information to the file.</param>
        public override void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement(XmlNodeName);

            writer.WriteAttributeString("Id", Id.ToString());
            base.SaveToXml(writer);
            foreach (var room in RoomCollection)
            {
                room.SaveToXml(writer);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Loads an Area from the XML node provided.  It is the responsibility
        /// of the calling method to ensure the area does not already exist.
        /// </summary>
        /// <param name="xmlNode">The XML node that should contain all the information 
        /// regarding an Area model.</param>
        public override bool LoadFromXml(XmlNode xmlNode)
        {
            // The base attributes load first, then the Id. The return values of the base load and
            // of each room load are ignored, so this always reports true. An Id over 255 throws
            // and is not caught here.
            base.LoadFromXml(xmlNode);
            if (xmlNode.Attributes["Id"] != null)
            {
                Id = Convert.ToByte(xmlNode.Attributes["Id"].Value);
            }
            // Load all the rooms in this area
            foreach (XmlNode roomIterator in xmlNode.SelectNodes("./ROOM.BIN"))
            {
                var room = new RoomModel();
                room.LoadFromXml(roomIterator);
                // A saved room replaces the one of its id the constructor made (room 0).
                RoomCollection.Remove(RoomCollection.FirstOrDefault(r => r.Id == room.Id));
                RoomCollection.Add(room);
            }
            return true;
        }

        #endregion Methods

        #region Event Handling

        private void RoomCollection_ListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged("EVENT_AREAS_UPDATED");
        }

        public int CompareTo(AreaModel other)
        {
            // A null compares as smaller, so non-null areas sort after null.
            if (other == null)
            {
                return 1;
            }
            return Id.CompareTo(other.Id);
        }

        #endregion Event Handling
    }
}
