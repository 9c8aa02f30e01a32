namespace PC_Config_Software.Area
{
    #region References

    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Xml;

    using PC_Config_Software.Room;
    using PC_Config_Software.Scene;
    using PC_Config_Software.Utility;

    #endregion

    /// <summary>
    ///     FRESCO System 2.x Area Collection
    /// </summary>
    public class AreaCollection : INotifyPropertyChanged
    {
        // Area Collection Name as written within the XML Configuration File.
        public const string XmlNodeName = "AreaCollection";

        /// <summary>
        /// Backing field for Dirty. Write it only through the property so that PropertyChanged
        /// fires.
        /// </summary>
        private bool xd;
        /// <summary>
        /// When false, list changes still mark the collection dirty but do not raise
        /// EVENT_AREAS_UPDATED. Add sets it for a single insert and then resets it to true.
        /// </summary>
        private bool raiseEvent = true;

        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="AreaCollection" /> class.
        /// </summary>
        public AreaCollection()
        {
            this.Collection = new SortableBindingList<AreaModel>();

            AreaModel area = new AreaModel() {Id = 0, Name = "Area 0"};
            this.Collection.Add(area);
            // Subscribed after the default Area 0 is added, so a new collection starts with Dirty
            // false.
            this.Collection.ListChanged += this.AreaCollectionChanged;
        }

        #endregion

        #region Delegates and Events

        /// <summary>
        ///     Occurs when [on property changed].
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Public Properties

        /// <summary>
        ///     Gets or sets a value indicating whether [dirty].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [dirty]; otherwise, <c>false</c>.
        /// </value>
        public bool Dirty
        {
            get
            {
                return this.xd;
            }

            set
            {
                // Equal values return early, so "Dirty" is raised only on a real change.
                if (this.xd == value)
                {
                    return;
                }

                this.xd = value;
                this.NotifyPropertyChanged("Dirty");
            }
        }

        /// <summary>
        ///     Gets the Number of Area's within the Collection.
        /// </summary>
        /// <value>
        ///     <b>Int32</b> of the number of area's.
        /// </value>
        public int Count
        {
            get
            {
                return this.Collection.Count;
            }
        }

        /// <summary>
        ///     Gets the collection.
        /// </summary>
        public SortableBindingList<AreaModel> Collection
        {
            get;
        }

        /// <summary>
        ///     Gets the <see cref="AreaModel" /> with the specified i.
        /// </summary>
        public AreaModel this[int i]
        {
            get
            {
                // Indexes past the end return null. A negative index still reaches the list and
                // throws.
                if (i >= this.Count)
                {
                    return null;
                }

                return this.Collection[i];
            }

            set
            {
                // ReSharper disable once StyleCop.SA1126
                this.Collection[i] = value;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        ///     Clears all AreaArte's from the Collection
        /// </summary>
        public void Clear()
        {
            // Clearing goes through the bound list, so ListChanged marks the collection dirty.
            // Area 0 is removed as well; AddAreaAndRoom recreates it.
            this.Collection.Clear();
        }

        /// <summary>
        ///     Add's a Dummy Area and Room.
        /// </summary>
        public void AddAreaAndRoom(uint roomId = 1)
        {
            // Makes sure Area 0 exists and holds roomId. The event is raised only when something
            // was created, so repeat calls are silent.
            bool TriggerEvent = false;
            // The literal 0 is an int, so this calls the id lookup, not the name lookup.
            AreaModel area = this.GetArea(0);
            if (area == null)
            {
                area = new AreaModel() {Id = 0, Name = "Area 0"};
                this.Collection.Add(area);
                TriggerEvent = true;
            }

            RoomModel room = this.GetRoom(0, roomId);
            if (room == null)
            {
                room = new RoomModel(roomId);
                area.AddRoom(room);
                TriggerEvent = true;
            }

            if (TriggerEvent)
            {
                this.NotifyPropertyChanged("EVENT_AREAS_UPDATED");
            }
        }

        /// <summary>
        ///     Gets the room referenced within the area index.
        /// </summary>
        /// <param name="areaId">AreaIndex for which the Area needs to be searched</param>
        /// <param name="roomId">RoomId for which the room required</param>
        /// <returns></returns>
        public RoomModel GetRoom(byte areaId, uint roomId)
        {
            AreaModel area = this.GetArea(areaId);
            if (area != null)
            {
                return area.GetRoom(roomId);
            }

            return null;
        }

        /// <summary>
        ///     Gets the scene collection.
        /// </summary>
        /// <param name="areaId">The area index for which the Area needs to be searched</param>
        /// <param name="roomId">The room index for which the room should exist</param>
        /// <returns></returns>
        public SceneCollection GetSceneCollection(byte areaId, uint roomId)
        {
            RoomModel room = this.GetRoom(areaId, roomId);
            // Null when either the area or the room is missing.
            return room?.Scenes;
        }

        /// <summary>
        ///     Gets the area referenced within the collections area index.
        /// </summary>
        /// <param name="name">Area Name for which the Area needs to be searched</param>
        /// <returns></returns>
        public AreaModel GetArea(string name)
        {
            foreach (AreaModel area in this.Collection)
            {
                // Exact, case-sensitive match. When names repeat, only the first area with that
                // name can be found here.
                if (area.Name == name)
                {
                    return area;
                }
            }

            return null;
        }

        /// <summary>
        ///     Gets the first available room number from the available list for the area.
        /// </summary>
        /// <param name="areaId">AreaIndex for which the Area needs to be searched</param>
        /// <returns></returns>
        public uint GetFirstAvailableRoomNumber(byte areaId)
        {
            AreaModel area = this.GetArea(areaId);
            // Room 0 is never offered; counting starts at 1.
            uint defaultValue = 1;
            for (uint index = 0; index < area.RoomCount; index++)
            {
                if (defaultValue == area.GetRoomByIndex((int)index).Id)
                {
                    defaultValue++;
                }
                else if (defaultValue < area.GetRoomByIndex((int)index).Id)
                {
                    break;
                }
            }

            return defaultValue;
        }

        /// <summary>
        ///     Gets all rooms from the entire system and return the array with the room numbers.
        /// </summary>
        /// <returns></returns>
        public uint[] GetAllRooms()
        {
            // Collects ids from every area, so the same id in two areas appears twice. For
            // example, areas holding rooms {3,1} and {2} give [1,2,3].
            ArrayList roomIds = new ArrayList();
            foreach (AreaModel area in this.Collection)
            {
                for (int index = 0; index < area.RoomCount; index++)
                {
                    roomIds.Add(area.GetRoomByIndex(index).Id);
                }
            }

            roomIds.Sort();
            // ToArray(typeof(uint)) needs every element to be a boxed uint, which holds because
            // each Id is added as is.
            return (uint[])roomIds.ToArray(typeof(uint));
        }

        /// <summary>
        ///     Determines whether the specified area is equal.
        /// </summary>
        /// <param name="value">The Value for which the comparison needs to be done.</param>
        /// <returns>
        ///     <c>true</c> if the specified value is equal; otherwise, <c>false</c>.
        /// </returns>
        public bool IsEqual(object value)
        {
            if (value == null)
            {
                return false;
            }

            if (value.GetType() != this.GetType())
            {
                return false;
            }

            AreaCollection temp = (AreaCollection)value;

            if (this.Count != temp.Count)
            {
                return false;
            }

            // Order-sensitive: the same areas in a different order compare unequal.
            for (int index = 0; index < this.Count; index++)
            {
                if (!this[index].IsEqual(temp[index]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        ///     Writes the Area Collection Contents to an XmlWriter
        /// </summary>
        /// <param name="writer">
        ///     An <b>XmlWriter</b> object to write the Area Collection Data to.
        /// </param>
        public void SaveToXml(XmlWriter writer)
        {
            // One wrapper element, then each area in list order. An empty collection writes an
            // empty element.
            writer.WriteStartElement(AreaCollection.XmlNodeName);
            foreach (AreaModel area in this.Collection)
            {
                area.SaveToXml(writer);
            }

            writer.WriteEndElement();
        }

        /// <summary>
        ///     Reads an Area Collection from the Xml System Configuration
        /// </summary>
        /// <param name="xmlNode">
        ///     An XML Node containing the Area Collection Data.
        /// </param>
        /// <returns>
        ///     <b>True</b> once the Area Collection has been
        ///     Read out of the XML Node.
        /// </returns>
        public bool LoadFromXml(XmlNode xmlNode)
        {
            // Merges into the current content and does not clear it first. Every child node is
            // read as an area, whatever its name. The result is always true, and the extra event
            // is raised only when there are children.
            if (xmlNode.HasChildNodes)
            {
                foreach (XmlNode child in xmlNode.ChildNodes)
                {
                    AreaModel wk = new AreaModel();
                    wk.LoadFromXml(child);
                    AreaModel test = this.GetArea((int)wk.Id);
                    if (test != null)
                    {
                        if ((wk.RoomCollection.Count < 2) || (test.RoomCollection.Count > 1))
                        {
                            continue;
                        }
                        else
                        {
                            this.Collection.Remove(test);
                        }
                    }
                    this.Collection.Add(wk);
                }

                this.NotifyPropertyChanged("EVENT_AREAS_UPDATED");
            }

            return true;
        }

        /// <summary>
        ///     Gets a new available area number for addition.
        /// </summary>
        /// <returns></returns>
        public byte GetNewAreaUniqueId()
        {
            // Finds the smallest unused id from 1 upward, so Area 0 is never returned. Resetting i
            // to -1 restarts the scan after each hit, so list order does not matter. For example,
            // ids 0,1,3,2 give 4.
            byte uniqueId = 1;
            for (int i = 0; i < this.Collection.Count; i++)
            {
                if (this.Collection[i].Id == uniqueId)
                {
                    i = -1;
                    uniqueId++;
                }
            }

            return uniqueId;
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Adds the specified area.
        /// </summary>
        /// <param name="area">The area.</param>
        public bool Add(AreaModel area, bool raiseEvent = true)
        {
            // Duplicates are judged by AreaModel.IsEqual against each area, not by id alone.
            if (this.DoesAreaExist(area))
            {
                return false;
            }

            // ListChanged fires during Collection.Add, so the flag must be set before the call and
            // restored right after it.
            this.raiseEvent = raiseEvent;
            this.Collection.Add(area);
            this.raiseEvent = true;
            return true;
        }

        /// <summary>
        ///     Determines whether the specified area exists.
        /// </summary>
        /// <param name="areaToTest">area to test.</param>
        /// <returns>
        ///     <c>true</c> if exist; otherwise, <c>false</c>.
        /// </returns>
        public bool DoesAreaExist(AreaModel areaToTest)
        {
            foreach (AreaModel area in this.Collection)
            {
                if (area.IsEqual(areaToTest))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        ///     gets the Area specified by id.
        /// </summary>
        /// <param name="id">The area id.</param>
        /// <returns></returns>
        public AreaModel GetArea(int id)
        {
            // Linear scan; the first area with a matching id wins.
            foreach (AreaModel area in this.Collection)
            {
                if (area.Id == id)
                {
                    return area;
                }
            }

            return null;
        }

        /// <summary>
        ///     Adds a room to the specified area.
        /// </summary>
        /// <param name="areaId">The area id.</param>
        /// <param name="room">The room.</param>
        /// <returns></returns>
        public bool AddRoom(int areaId, RoomModel room)
        {
            AreaModel area = this.GetArea(areaId);
            if (area == null)
            {
                return false;
            }

            // Room ids are checked only within this area, not across other areas.
            if (area.DoesRoomExist(room.Id))
            {
                return false;
            }

            return area.AddRoom(room);
        }

        /// <summary>
        ///     Removes the room from area.
        /// </summary>
        /// <param name="areaId">The area id.</param>
        /// <param name="roomId">The room id.</param>
        /// <returns></returns>
        public bool RemoveRoomFromArea(int areaId, uint roomId)
        {
            AreaModel area = this.GetArea(areaId);
            if (area == null)
            {
                return false;
            }

            return area.RemoveRoom(roomId);
        }

        /// <summary>
        ///     Deletes the specified area id.
        /// </summary>
        /// <param name="areaId">The area id.</param>
        /// <returns>
        ///     True if deleted.
        /// </returns>
        public bool Delete(int areaId)
        {
            AreaModel area = this.GetArea(areaId);
            if (area == null)
            {
                return false;
            }

            // False when the area is not in the list. Area 0 can be deleted like any other.
            return this.Collection.Remove(area);
        }

        /// <summary>
        ///     Notifies the property changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private void NotifyPropertyChanged(string propertyName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        ///     Areas the collection changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The EventArgs</param>
        private void AreaCollectionChanged(object sender, EventArgs e)
        {
            // Every list change marks the collection dirty, even while raiseEvent suppresses the
            // notification.
            this.Dirty = true;

            if (this.raiseEvent)
            {
                this.NotifyPropertyChanged("EVENT_AREAS_UPDATED");
            }
        }

        #endregion
    }
}
