/*
 * Holds one lighting scene: its id, name, fade time, packed script id and a collection of
 * per-channel attribute models, with PropertyChanged raised as values change so bound views can
 * refresh. The constructor sets the id first and then fills 72 default channels; scene 0 gets
 * every channel at intensity 0. SaveToXml writes the scene attributes followed by one child
 * element per channel, and LoadFromXml reads the same attributes back, replaces the channels from
 * the child nodes and pads them up to 72. ScriptId packs a controller address into its upper 16
 * bits and a script number into its lower 16 bits. Any add, remove or clear in the channel
 * collection is reported as the property name "EVENT_SCENEZONES_UPDATED".
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using PC_Config_Software.Model;
using PC_Config_Software.Utility;

namespace PC_Config_Software.Scene
{
    /// <summary>
    /// Implementation of Scene Model and associated methods.
    /// </summary>
    public sealed class SceneModel : INotifyPropertyChanged, IComparable<SceneModel>
    {
        /// <summary>
        /// Id must be set before CreateDefaultChannels, because that method reads Id to decide
        /// whether channel intensities start at 0. The collection loader builds scenes as new
        /// SceneModel(255), so until a load replaces it the name reads "Scene 255".
        /// </summary>
        public SceneModel(byte id)
        {
            Id = id;
            SceneType = FrescoFileUtilities.FirmwareSceneType.Static;
            ScriptId = 0;

            // Produces the same text as SceneCollection.GetNewName for the same id.
            Name = "Scene " + id;

            ChannelAttributeCollection = new SortedTrulyObservableCollection<ChannelAttributeModel>();
            // The handler is removed before it is added so that one subscription is kept. On a
            // freshly created collection the removal has no effect.
            ChannelAttributeCollection.CollectionChanged -= SceneZoneCollectionChanged;
            ChannelAttributeCollection.CollectionChanged += SceneZoneCollectionChanged;
            CreateDefaultChannels();
        }

        /// <summary>
        /// constant to hold xmlnode name.
        /// </summary>
        public const string XmlNodeName = "Scene_Model";

        /// <summary>
        /// Written as the Version attribute, where Convert.ToString(0.0) gives "0". On load, scene
        /// 0 with an absent or empty Version is treated as older data and its channel intensities
        /// are set to 0.
        /// </summary>
        private const double FileVersion = 0.0;

        #region privates
        private uint scriptId;
        /// <summary>
        /// 255 marks an unassigned scene. FormattedName shows "Unassigned" for it, and SaveToXml
        /// leaves out UniqueIdentifier.
        /// </summary>
        private byte id = 255;
        private FixedLengthString name = (FixedLengthString)string.Empty;
        /// <summary>
        /// Milliseconds. 1000 reads as 1.0 through FadeTimeWithDecimal and as "1.0 secs" through
        /// FadeTimeInSeconds.
        /// </summary>
        private int fadeTime = 1000;
        /// <summary>
        /// Saved, loaded and compared by IsEqual. The channel collection itself is filled to the
        /// literal 72 in CreateDefaultChannels and LoadFromXml.
        /// </summary>
        private byte numberOfChannels = 72;
        private FrescoFileUtilities.FirmwareSceneType sceneType = FrescoFileUtilities.FirmwareSceneType.Static;
        private string comment = string.Empty;
        #endregion

        #region Events
        /// <summary>
        /// Event for property changed.
        /// </summary>
        [field:NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether Scene Exists.
        /// </summary>
        public bool Valid
        {
            get => _valid;
            set
            {
                if (_valid == value) return;
                _valid = value;
                NotifyPropertyChanged(nameof(Valid));
            }
        }
        private bool _valid;
        /// <summary>
        /// Gets or sets the name of this scene.
        /// </summary>
        public string Name
        {
            get => (string)name;
            set
            {
                // Raises both events on every assignment, including an unchanged value.
                // FormattedName is notified because it embeds the name.
                name = (FixedLengthString)value;
                NotifyPropertyChanged(nameof(Name));
                NotifyPropertyChanged(nameof(FormattedName));
            }
        }

        public byte[] UndefinedData
        {
            get => _undefinedData;
            set
            {
                // Equals compares array references, so assigning a different array with identical
                // bytes still counts as a change.
                if (Equals(_undefinedData, value)) return;
                _undefinedData = value;
                NotifyPropertyChanged(nameof(UndefinedData));
            }
        }

        private byte[] _undefinedData;

        /// <summary>
        /// Gets the list of channelAttributes.
        /// </summary>
        public SortedTrulyObservableCollection<ChannelAttributeModel> ChannelAttributeCollection { get; }

        /// <summary>
        /// Gets or sets the Id of this scene.
        /// </summary>
        public byte Id
        {
            get => id;
            // The private setter limits Id changes to the constructor, LoadFromXml and IdAsUint.
            private set
            {
                if (id == value) return;
                id = value;
                NotifyPropertyChanged(nameof(FormattedName));
                NotifyPropertyChanged(nameof(Id));
                NotifyPropertyChanged(nameof(IdAsUint));
            }
        }

        public uint IdAsUint
        {
            get => id;
            set
            {
                if (IdAsUint != value)
                {
                    // Only the low 8 bits are kept, so 300 becomes 44. This setter writes the
                    // field directly rather than going through Id.
                    id = (byte) value;
                    NotifyPropertyChanged(nameof(Id));
                    NotifyPropertyChanged(nameof(IdAsUint));
                }
            }
        }

        /// <summary>
        /// Gets Formatted name which combines Id and name.
        /// </summary>
        public string FormattedName
        {
            get
            {
                // For Id 3 and name "Lobby" this gives "3 - Lobby".
                if (Id != 255)
                    return Id + @" - " + Name;
                return "Unassigned";
            }
        }

        /// <summary>
        /// Gets or sets the fade time for this scene.
        /// </summary>
        public int FadeTime
        {
            get => fadeTime;
            set
            {
                if (fadeTime == value) return;
                fadeTime = value;
                NotifyPropertyChanged(nameof(FadeTimeWithDecimal));
                NotifyPropertyChanged(nameof(FadeTimeInSeconds));
                NotifyPropertyChanged(nameof(FadeTime));
                NotifyPropertyChanged(nameof(FadeTime));
            }
        }

        /// <summary>
        /// Gets or sets the fade time for this scene as a decimal.
        /// </summary>
        public decimal FadeTimeWithDecimal
        {
            get => fadeTime / 1000m;
            set
            {
                if (decimal.Equals(FadeTimeWithDecimal, value)) return;
                // Seconds become whole milliseconds by truncation: 2.3456 gives 2345.
                int temp = (int)(value * 1000m);
                if (fadeTime != temp)
                {
                    fadeTime = temp;
                    NotifyPropertyChanged(nameof(FadeTime));
                }
                NotifyPropertyChanged(nameof(FadeTimeWithDecimal));
            }
        }

        /// <summary>
        /// Gets a string representation of the fade time in seconds.
        /// </summary>
        public string FadeTimeInSeconds
        {
            get
            {
                decimal value = fadeTime / 1000m;
                // 1500 ms gives "1.5 secs".
                return $"{value:F1}" + " secs";
            }
        }

        /// <summary>
        /// Gets or sets number of channels for this scene.
        /// </summary>
        public byte NumberOfChannels
        {
            get => numberOfChannels;
            set
            {
                if (numberOfChannels != value)
                {
                    numberOfChannels = value;
                    NotifyPropertyChanged(nameof(NumberOfChannels));
                }
            }
        }

        /// <summary>
        /// Gets or sets comment for this scene.
        /// </summary>
        public string Comment
        {
            get => comment;
            set
            {
                if (string.Equals(comment, value, StringComparison.Ordinal)) return;
                comment = value;
                NotifyPropertyChanged(nameof(Comment));
            }
        }
        public FrescoFileUtilities.FirmwareSceneType SceneType
        {
            get => sceneType;
            set
            {
                if (sceneType == value) return;
                sceneType = value;
                NotifyPropertyChanged(nameof(SceneType));
            }
        }

        public uint ScriptId
        {
            get => scriptId;
            set
            {
                if (scriptId == value) return;
                scriptId = value;
                NotifyPropertyChanged(nameof(ScriptId));
                NotifyPropertyChanged(nameof(ScriptNumber));
                NotifyPropertyChanged(nameof(ScriptControllerId));
            }
        }

        public uint ScriptNumber
        {
            // The low 16 bits of ScriptId: 0x01020007 gives 7.
            get => ScriptId & 0x0000FFFF;
            set
            {
                var h = ScriptNumber;
                if (h == value) return;
                var i = ScriptId & 0xFFFF0000;
                // The upper 16 bits are kept and the value is added without a mask, so only values
                // up to 0xFFFF leave the controller bits as they were. Example: ScriptId
                // 0x01020005 set to 7 gives 0x01020007.
                ScriptId = i + value;
                NotifyPropertyChanged(nameof(ScriptNumber));
            }
        }

        public string ScriptControllerId
        {
            get
            {
                // Bits 24–31 and 16–23 are shown as "device.input": 0x01020007 gives "1.2".
                byte i = (byte)(scriptId >> 24);
                byte j =(byte)((scriptId >> 16) & 0xFF);
                return i + @"." + j;
            }
            set
            {
                if (string.Equals(ScriptControllerId, value, StringComparison.Ordinal)) return;
                // "3.4" with script number 7 yields 0x03040007. Parts after the second are
                // ignored. Text without a dot leaves ScriptId unchanged but still raises the
                // event. Convert.ToByte throws on non-numeric parts or values above 255.
                var split = value.Split('.');
                if (split.Length > 1)
                {
                    byte device = Convert.ToByte(split[0]);
                    uint input = Convert.ToByte(split[1]);
                    uint j = ((uint)(device & 0xFF)) << 24;
                    j += ((uint) (input & 0xFF) << 16);
                    j += this.ScriptNumber;
                    ScriptId = j;
                }
                NotifyPropertyChanged(nameof(ScriptControllerId));
            }
        }

        #endregion

        /// <summary>
        /// Remove-then-add re-attaches the channel handler without adding a second subscription
        /// when one is already present.
        /// </summary>
        public void FixChannelConnection()
        {
            ChannelAttributeCollection.CollectionChanged -= SceneZoneCollectionChanged;
            ChannelAttributeCollection.CollectionChanged += SceneZoneCollectionChanged;
        }

        /// <summary>
        /// Clearing and then adding raises one collection change per step, each of which fires the
        /// EVENT_SCENEZONES_UPDATED notification. Channels are numbered 0 to 71. Scene 0 gets
        /// intensity 0, and other scenes keep the attribute model's default of 100 * 1000.
        /// </summary>
        public void CreateDefaultChannels()
        {
            ChannelAttributeCollection.Clear();
            for (int i = 0; i < 72; i++)
            {
                var temp = new ChannelAttributeModel();
                temp.ChannelNumber = (byte)i;
                temp.Include = true;
                
                if(Id == 0) temp.Intensity = 0;
                
                ChannelAttributeCollection.Add(temp);
            }
        }

        public ChannelAttributeModel GetChannel(int channelNumber)
        {
            // Returns the first channel with that number, or null if none has it.
            return ChannelAttributeCollection.FirstOrDefault(v => v.ChannelNumber == channelNumber);
        }

        public bool RemoveChannel(int channelNumber)
        {
            // The return that follows Remove ends the enumeration before the changed collection is
            // read again. Only the first matching channel is removed, and false means no channel
            // had that number.
            foreach (var item in ChannelAttributeCollection)
            {
                if (item.ChannelNumber == channelNumber)
                {
                    ChannelAttributeCollection.Remove(item);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Deep Compare Reference to another SceneModel Object.
        /// </summary>
        /// <param name="value">Scene model to compare.</param>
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

            SceneModel testObj = (SceneModel)value;

            // SceneType, ScriptId and UndefinedData are not compared. SceneCollection.Add relies
            // on this method to reject a scene that duplicates an existing one.
            if (Id != testObj.Id) return false;
            if (NumberOfChannels != testObj.NumberOfChannels) return false;
            if (FadeTime != testObj.FadeTime) return false;
            if (Name != testObj.Name) return false;
            if (Comment != testObj.Comment) return false;
            if(Valid != testObj.Valid) return false;
            // First check counts or unequal if no match.
            if (ChannelAttributeCollection.Count != testObj.ChannelAttributeCollection.Count) return false;

            // Check all channels match between the two objects.
            for (int i=0; i<ChannelAttributeCollection.Count; i++)
            {
                // Channels are compared by position, so the same channels in a different order
                // make the scenes unequal.
                if (!ChannelAttributeCollection[i].IsEqual(testObj.ChannelAttributeCollection[i])) return false;
            }

            // if all seems good then must be a match!
            return true;
        }

        #region Xml methods

        /// <summary>
        /// implementation of xml save.
        /// </summary>
        /// <param name="writer">stream to write xml to.</param>
        public void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement(XmlNodeName);
            
            writer.WriteAttributeString("Version", Convert.ToString(FileVersion));
            if (!String.IsNullOrEmpty(Name))
                writer.WriteAttributeString("Name", Name);
            if (!String.IsNullOrEmpty(Comment))
                writer.WriteAttributeString("Comment", Comment.ToString());
            // When UniqueIdentifier is absent, loading keeps whatever id the scene already has.
            if (Id != 255)
                writer.WriteAttributeString("UniqueIdentifier", Id.ToString());
            // Written as the enum member name, which is the text LoadFromXml parses back.
            writer.WriteAttributeString("SceneType", SceneType.ToString());
            writer.WriteAttributeString("ScriptId", ScriptId.ToString());
            // With -1 the attribute is left out, and a load then keeps the scene's current fade
            // time, 1000 for a new scene.
            if (FadeTime != -1)
                writer.WriteAttributeString("TransitionTime", FadeTime.ToString());
            writer.WriteAttributeString("NumberOfChannels", NumberOfChannels.ToString());
            writer.WriteAttributeString("Valid", Valid.ToString());
            if (UndefinedData != null)
            {
                writer.WriteAttributeString("UndefinedData", Convert.ToBase64String(UndefinedData));
            }

            foreach (var channelAttributeModel in ChannelAttributeCollection)
            {
                channelAttributeModel.SaveToXml(writer);
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// implementation of xml load.
        /// </summary>
        /// <param name="xmlNode">xmlNode to load from.</param>
        /// <returns>Status on whether is was sucessful.</returns>
        public bool LoadFromXml(XmlNode xmlNode)
        {
            if (xmlNode.Attributes?["Name"] != null)
                Name = xmlNode.Attributes["Name"].Value;
            if (xmlNode.Attributes?["Comment"] != null)
                Comment = xmlNode.Attributes["Comment"].Value;
            // The byte cast keeps the low 8 bits under default unchecked arithmetic. Id is read
            // here before the channel loop below, which tests it.
            if (xmlNode.Attributes?["UniqueIdentifier"] != null)
                Id = (byte)Convert.ToUInt32(xmlNode.Attributes["UniqueIdentifier"].Value);
            if (xmlNode.Attributes?["SceneType"] != null)
            {
                try
                {
                    // Any exception from parsing, such as an unknown name, falls back to Static.
                    SceneType = (FrescoFileUtilities.FirmwareSceneType) Core.EnumUtils.EnumValueOf(xmlNode.Attributes["SceneType"].Value, typeof(FrescoFileUtilities.FirmwareSceneType));
                }
                catch
                {
                    SceneType = FrescoFileUtilities.FirmwareSceneType.Static;
                }
                
            }

            if (xmlNode.Attributes?["ScriptId"] != null)
            {
                ScriptId = Convert.ToUInt32(xmlNode.Attributes["ScriptId"].Value);
            }

            if (xmlNode.Attributes?["TransitionTime"] != null)
                FadeTime = Convert.ToInt32(xmlNode.Attributes["TransitionTime"].Value);
            if (xmlNode.Attributes?["NumberOfChannels"] != null)
                NumberOfChannels = Convert.ToByte(xmlNode.Attributes["NumberOfChannels"].Value);
            if (xmlNode.Attributes?["Valid"] != null)
                Valid = Convert.ToBoolean(xmlNode.Attributes["Valid"].Value);
            // Now get all the channels
            if (xmlNode.HasChildNodes)
            {
                // Channels are replaced only when the element has children. A scene element with
                // no children keeps the 72 defaults made by the constructor.
                ChannelAttributeCollection.Clear();
                foreach (XmlNode node in xmlNode.ChildNodes)
                {
                    ChannelAttributeModel channelAttribute = new ChannelAttributeModel();
                    channelAttribute.LoadFromXml(node);
                    if (Id == 0)
                    {
                        // Only scene 0 loaded from data without a Version attribute has the loaded
                        // intensities overwritten with 0.
                        if (String.IsNullOrEmpty(xmlNode.Attributes?["Version"]?.Value))
                        {
                            // for backward compatibility set Room Off to Min.
                            channelAttribute.Intensity = 0;
                        }
                    }
                    ChannelAttributeCollection.Add(channelAttribute);

                }

                // Pads up to 72 channels, numbering each new one by the current count: 70 loaded
                // channels gain channels 70 and 71. More than 72 are kept as loaded.
                while (ChannelAttributeCollection.Count < 72)
                {
                    var temp = new ChannelAttributeModel();
                    temp.ChannelNumber = (byte)ChannelAttributeCollection.Count;
                    temp.Include = true;
                    if (Id == 0) temp.Intensity = 0;
                    ChannelAttributeCollection.Add(temp);
                }
            }

            if (xmlNode.Attributes?["UndefinedData"] != null)
            {
                // Convert.FromBase64String throws a FormatException if the text is not valid
                // Base64.
                UndefinedData = Convert.FromBase64String(xmlNode.Attributes["UndefinedData"].Value);
            }

            return true;
        }
        #endregion
        #region IComparable
        /// <summary>
        /// Orders scenes by Id. A null other compares as smaller, and equal Ids compare as 0.
        /// </summary>
        public int CompareTo(SceneModel other)
        {
            if (other == null) return 1;

            if (!(other is SceneModel)) throw new ArgumentException("Object is not a Scene");
            return Id.CompareTo(((SceneModel)other).Id);
        }
        #endregion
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
        private void SceneZoneCollectionChanged(object sender, EventArgs e)
        {
            // Raised for every change to the channel collection, not for property changes made
            // inside a channel.
            NotifyPropertyChanged("EVENT_SCENEZONES_UPDATED");
        }
        #endregion
    }
}
