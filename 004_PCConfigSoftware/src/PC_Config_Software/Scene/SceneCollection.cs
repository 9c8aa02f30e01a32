using PC_Config_Software.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;

namespace PC_Config_Software.Scene
{
    /// <summary>
    /// Implementation of a Scene Collection that implements base INotifyPropertyChanged and will raise the event.
    /// </summary>
    public class SceneCollection : INotifyPropertyChanged
    {
        /// <summary>
        /// Default Constructor.
        /// </summary>
        public SceneCollection()
        {
            Collection = new SortedTrulyObservableCollection<SceneModel>();
            Collection.CollectionChanged += SceneCollectionChanged;
        }

        public SceneCollection(uint roomNumber) : this()
        {
            RoomNumber = roomNumber;
        }

        /// <summary>
        /// constant to hold xmlnode name.
        /// </summary>
        public const string XmlNodeName = "scene_collection";

        #region Event Definition
        /// <summary>
        /// Event for property changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the RoomNumber.
        /// </summary>
        public uint RoomNumber
        {
            get => _roomNumber;
            set
            {
                if (_roomNumber == value) return;
                _roomNumber = value;
                NotifyPropertyChanged(nameof(RoomNumber));
            }
        }
        private uint _roomNumber;

        /// <summary>
        /// Gets the list of scenes.
        /// </summary>
        public SortedTrulyObservableCollection<SceneModel> Collection { get; }

        /// <summary>
        /// Gets or sets the dirty Flag.
        /// </summary>
        public bool Dirty
        {
            get => _isDirty;
            set
            {
                if (_isDirty == value) return;
                _isDirty = value;
                NotifyPropertyChanged(nameof(Dirty));
            }
        }
        private bool _isDirty;

        /// <summary>
        /// Gets the count of the number of items in the collection.
        /// </summary>
        public int Count => Collection.Count;

        /// <summary>
        /// Gets notification if event should be raised or not.
        /// </summary>
        private bool raiseEvent = true;

        #endregion

        /// <summary>
        /// Gets a new scene name.
        /// </summary>
        /// <param name="sceneId">new scene Id.</param>
        /// <returns>generated string.</returns>
        public static string GetNewName(int sceneId)
        {
            return "Scene " + sceneId;
        }

        #region Scene utility methods
        /// <summary>
        /// Gets a specific scene.
        /// </summary>
        /// <param name="value">Name of scene to get.</param>
        /// <returns>Scene specified or null if none exist in collection.</returns>
        public SceneModel GetScene(string value)
        {
            // Case-sensitive ordinal match. Returns the first scene with that name.
            return Collection.FirstOrDefault(scene => scene.Name.Equals(value));
        }

        public SceneModel GetSceneByIndex(int indexValue)
        {
            // Only an index past the end returns null. A negative index goes straight to the
            // indexer.
            if (indexValue >= Collection.Count)
            {
                return null;
            }

            return Collection[indexValue];
        }

        public SceneModel GetScene(byte id)
        {
            return Collection.FirstOrDefault(scene => scene.Id == id);
        }

        public int GetActiveSceneCount()
        {
            int result = 0;
            if (Collection != null)
            {
                foreach (SceneModel scene in Collection)
                {
                    // Room off (id 0) and invalid scenes are not counted.
                    if (scene.Valid && scene.Id != 0)
                        result++;
                }
            }

            return result;
        }

        /// <summary>
        /// Determines the index of a scene in the collection.
        /// </summary>
        /// <param name="scene">Scene to determine index of.</param>
        /// <returns>index of scene.</returns>
        public byte GetSceneIndex(SceneModel scene)
        {
            // Fast path for the usual layout, where ids 1..n sit at index id - 1. Any other layout
            // falls back to the linear search. 255 means not found.
            if (scene.Id > 0 && scene.Id - 1 < Collection.Count && Collection[scene.Id - 1].Id == scene.Id)
            {
                return (byte)(scene.Id - 1);
            }

            for (byte index = 0; index < Collection.Count; index++)
            {
                if (Collection[index].Id == scene.Id) { return index; }
            }

            return 255;
        }


        /// <summary>
        /// Relies on the collection being in ascending Id order: the candidate only moves past ids
        /// met in sequence, so it ends on the first gap above 0. Ids 0, 1, 2, 4 give 3; ids 1, 2, 3
        /// give 4. Out of order, an id already in use could come back.
        /// </summary>
        public byte GetNewUniqueId()
        {
            byte id = 1;
            for (byte i = 0; i < Collection.Count; i++)
            {
                if (Collection[i].Id != id) continue;
                id++;
            }

            return id;
        }
        /// <summary>
        /// Adds a new scene to the collection.
        /// </summary>
        /// <param name="scene">Scene to be added.</param>
        /// <param name="raiseEvent">this call should generate an event. typically true unless this is part of a load.</param>
        /// <returns>
        /// Indication of whether the adding of the scene was successful.
        /// False if the Scene is a duplicate of one that already exists in the Collection.
        /// </returns>
        public bool Add(SceneModel scene, bool raiseEvent)
        {
            if (DoesSceneExist(scene))
            {
                return false;
            }

            // The collection raises CollectionChanged during Add, so the flag has to be set before
            // the call and put back to true after it. Dirty is set either way; the flag only holds
            // back the scenes-updated notification.
            this.raiseEvent = raiseEvent;
            Collection.Add(scene);
            this.raiseEvent = true;
            return true;
        }

        /// <summary>
        /// The same channel instance is added to every scene, so a later change to it shows in all
        /// of them.
        /// </summary>
        public void AddChannel(ChannelAttributeModel channel)
        {
            foreach (var scene in Collection)
            {
                scene.ChannelAttributeCollection.Add(channel);
            }
        }

        public bool RemoveChannelRecord(byte channelNumber)
        {
            foreach (var scene in Collection)
            {
                scene.RemoveChannel(channelNumber);
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Determines if this object exist in collection based on the values of the entire object.
        /// </summary>
        /// <param name="sceneToTest">SceneModel to test uniqueness of.</param>
        /// <returns>True if exists in collection exactly as passed in.</returns>
        public bool DoesSceneExist(SceneModel sceneToTest)
        {
            // Matches by value through IsEqual, so a separate copy with the same contents counts
            // as existing.
            return Collection.Any(scene => scene.IsEqual(sceneToTest));
        }

        /// <summary>
        /// Deletes a given scene from the collection.
        /// </summary>
        /// <param name="scene">scene that is to be deleted.</param>
        public void Delete(SceneModel scene)
        {
            Collection.Remove(scene);
        }

        /// <summary>
        /// Deep Compare Reference to another SceneCollection.
        /// </summary>
        /// <param name="value">object This is to compare against.</param>
        /// <returns>True if equal; False if different.</returns>
        public bool IsEqual(object value)
        {
            if (value == null)
            {
                return false;
            }

            if (value.GetType() != GetType())
            {
                return false;
            }

            SceneCollection testObj = (SceneCollection)value;

            if (RoomNumber != testObj.RoomNumber)
                return false;

            // First check counts or unequal if no match.
            if (Count != testObj.Count) return false;

            // Check all scenes match between the two objects.
            for (int i = 0; i < Count; i++)
            {
                // Scenes are compared by position, so equal sets stored in a different order count
                // as different.
                if (!Collection[i].IsEqual(testObj.Collection[i])) return false;
            }

            // if all seems good then must be a match!
            return true;
        }

        #region Xml methods
        /// <summary>
        /// Implementation for saving scene collection to xml.
        /// </summary>
        /// <param name="writer">writer provided to save out xml.</param>
        public void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement(XmlNodeName);
            writer.WriteAttributeString("RoomNumber", RoomNumber.ToString());
            for (int i = 0; i < Count; i++)
            {
                Collection[i].SaveToXml(writer);
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Implementation for loading scene collection to xml.
        /// </summary>
        /// <param name="xmlNode">node to search for values.</param>
        /// <returns>indication of sucess.</returns>
        public bool LoadFromXml(XmlNode xmlNode)
        {
            // RoomNumber is read from the node passed in and then from each scene_collection
            // child, where the scenes are read too. Each child with content replaces the list, so the last
            // one wins. A scene_collection with no children leaves the current scenes in place.
            XmlNodeList collectionNodes = xmlNode.SelectNodes(XmlNodeName);

            if (xmlNode.Attributes?["RoomNumber"] != null)
            {
                RoomNumber = Convert.ToUInt32(xmlNode.Attributes["RoomNumber"].Value);
            }

            foreach (XmlNode collectionNode in collectionNodes)
            {
                if (collectionNode.Attributes?["RoomNumber"] != null)
                {
                    RoomNumber = Convert.ToUInt32(collectionNode.Attributes["RoomNumber"].Value);
                }

                if (collectionNode.HasChildNodes)
                {
                    Collection.Clear();
                    // check for room off scene
                    bool existsRoomOff = false;
                    foreach (XmlNode node in collectionNode.ChildNodes)
                    {
                        // Scenes start as 255 (unassigned), so a scene with no UniqueIdentifier
                        // attribute stays unassigned after loading.
                        SceneModel loadingScene = new SceneModel(255);
                        loadingScene.LoadFromXml(node);
                        if (loadingScene.Id == 0) existsRoomOff = true;
                        Collection.Add(loadingScene);
                    }
                    // make sure there's at least ONE room off
                    if (!existsRoomOff)
                    {
                        SceneModel roomOff = new SceneModel(0);
                        roomOff.Name = "Room Off";
                        roomOff.Valid = true;
                        roomOff.FadeTime = 0;
                        Collection.Add(roomOff);
                    }

                }
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Removing before adding keeps exactly one subscription however often this is called.
        /// </summary>
        public void FixEventHandler()
        {
            Collection.CollectionChanged -= SceneCollectionChanged;
            Collection.CollectionChanged += SceneCollectionChanged;
        }
        #region utility methods

        /// <summary>
        /// This method is responsible for raising the event for property changed.
        /// </summary>
        /// <param name="propertyName">Name of property changed.</param>
        private void NotifyPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region event handling
        /// <summary>
        /// Every change to the list marks the collection dirty. EVENT_SCENES_UPDATED is a pseudo
        /// property name that listeners match on, not a real property.
        /// </summary>
        private void SceneCollectionChanged(object sender, EventArgs e)
        {
            Dirty = true;
            if (raiseEvent)
            {
                NotifyPropertyChanged("EVENT_SCENES_UPDATED");
            }
        }
        #endregion
    }
}
