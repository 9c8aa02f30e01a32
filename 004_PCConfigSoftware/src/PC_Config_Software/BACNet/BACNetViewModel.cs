/*
 * Wraps a BACNetModel record describing one BACnet MSTP object so a UI can bind to it, raising
 * PropertyChanged whenever a setter changes a stored value. For scene objects, ObjectId is a
 * packed 64-bit value holding room, area and scene number. The Room, Area and ObjectIdAsUint
 * properties each read that packing and rebuild it through EncodeObjectId, so a change to any one
 * of them announces all four. ObjectType decides how ObjectIdAsUint is read and must be set before
 * that property is written. SaveToXml and LoadFromXml round-trip the model as attributes of one
 * element, and CompareTo orders instances by ObjectInstance.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Xml;
using PC_Config_Software.Utility;

namespace PC_Config_Software.BACNet
{
    /// <summary>View model for a BACNet MSTP device</summary>
    public sealed class BACNetViewModel : INotifyPropertyChanged, IComparable<BACNetViewModel>
    {
        /// <summary>
        /// Name of the element that SaveToXml writes.
        /// </summary>
        public const string BACNETMODELXML = "BACNET_MODEL";
        /// <summary>
        /// Written as the Version attribute and compared exactly on load; a node carrying any other
        /// version is rejected.
        /// </summary>
        private static readonly double FileVersion = 1.0;
        /// <summary>Handles updates to a BACNET model</summary>
        private BACNetModel model;

        /// <summary>Default constructor</summary>
        public BACNetViewModel()
        {
            model = new BACNetModel();
            // Null keeps SaveToXml from writing an UndefinedData attribute until data is loaded or
            // assigned.
            model.UndefinedData = null;
        }

        /// <summary>Generic property changed</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>BACnet object type</summary>
        public FrescoFileUtilities.FirmwareBACnetObjectType BACnetObjectType
        {
            get { return model.BacnetObjectType; }
            set { if (model.BacnetObjectType != value) { model.BacnetObjectType = value; NotifyPropertyChanged("BACnetObjectType"); } }
        }
        /// <summary>BACnet object instance</summary>
        public uint ObjectInstance
        {
            get { return model.ObjectInstance; }
            set { if (model.ObjectInstance != value) { model.ObjectInstance = value; NotifyPropertyChanged("ObjectInstance"); } }
        }
        /// <summary>BACnet object id, Room, Area, etc</summary>
        public ulong ObjectId
        {
            get { return model.ObjectId; }
            // ObjectIdAsUint is derived from ObjectId, so bound views of it are told to refresh
            // too.
            set { if (model.ObjectId != value) { model.ObjectId = value; NotifyPropertyChanged("ObjectId"); NotifyPropertyChanged("ObjectIdAsUint"); } }
        }

        /// <summary>BACnet object id as Uint for the UI</summary>
        public uint ObjectIdAsUint
        {
            get
            {
                // Scene objects keep their number in bits 32-39 of ObjectId, so for ObjectId
                // 0x0302000005 this returns 3. Other types return the low 32 bits and discard
                // anything above.
                if (ObjectType == FirmwareObjType.OBJ_TYPE_SCENE)
                    return (uint)((model.ObjectId >> 32) & 0xFF);
                else
                    return (uint)model.ObjectId;
            }
            set
            {
                // Without a type it cannot be told whether the value is a scene number or a whole
                // id, so the write is refused.
                if (ObjectType == FirmwareObjType.OBJ_TYPE_NONE)
                    throw new InvalidOperationException("ObjectIdAsUint cannot be set before ObjectType");
                if (ObjectType == FirmwareObjType.OBJ_TYPE_SCENE)
                {
                    if (ObjectIdAsUint != value)
                    {
                        // Only the low byte of value is kept, while Area and Room are read from
                        // the current ObjectId so they survive. For example, Area 2, Room 5 and
                        // value 3 give 0x0302000005.
                        model.ObjectId = EncodeObjectId(Area, Room, (byte)value);
                        NotifyPropertyChanged("ObjectId");
                        NotifyPropertyChanged("ObjectIdAsUint");
                        NotifyPropertyChanged("Room");
                        NotifyPropertyChanged("Area");
                    }
                }
                else
                {
                    if (model.ObjectId != value)
                    {
                        // A non-scene id replaces the whole ObjectId and clears bits 32 and up, so
                        // Room and Area change as well.
                        model.ObjectId = value;
                        NotifyPropertyChanged("ObjectId");
                        NotifyPropertyChanged("ObjectIdAsUint");
                        NotifyPropertyChanged("Room");
                        NotifyPropertyChanged("Area");
                    }
                }
            }
        }

        /// <summary>BACnet object room</summary>
        public uint Room
        {
            // Low 24 bits of ObjectId, so room values above 0xFFFFFF cannot be held.
            get { return (uint)(ObjectId & 0xFFFFFF); }
            set
            {
                if (Room != value)
                {
                    // Rebuilds ObjectId with the new room masked to 24 bits, keeping Area and the
                    // low byte of ObjectIdAsUint.
                    model.ObjectId = EncodeObjectId(Area, value, (byte)ObjectIdAsUint);
                    NotifyPropertyChanged("ObjectId");
                    NotifyPropertyChanged("ObjectIdAsUint");
                    NotifyPropertyChanged("Room");
                    NotifyPropertyChanged("Area");
                }
            }
        }
        /// <summary>BACnet object Area</summary>
        public byte Area
        {
            // Bits 24-31 of ObjectId.
            get { return (byte)((ObjectId >> 24) & 0xFF); }
            set
            {
                if (Area != value)
                {
                    // Same rebuild as the Room setter, but with the new area byte swapped in.
                    model.ObjectId = EncodeObjectId(value, Room, (byte)ObjectIdAsUint);
                    NotifyPropertyChanged("ObjectId");
                    NotifyPropertyChanged("ObjectIdAsUint");
                    NotifyPropertyChanged("Room");
                    NotifyPropertyChanged("Area");
                }
            }
        }

        /// <summary>BACnet object control type</summary>
        public FirmwareObjType ObjectType
        {
            get { return model.ObjectType; }
            // Changing the type changes which bits ObjectIdAsUint reports, so it is re-announced
            // even though ObjectId itself is unchanged.
            set { if (model.ObjectType != value) { model.ObjectType = value; NotifyPropertyChanged("ObjectType"); NotifyPropertyChanged("ObjectIdAsUint"); } }
        }
        /// <summary>BACnet object map type</summary>
        public FrescoFileUtilities.FirmwareMapType MapType
        {
            get { return model.MapType; }
            set
            {
                if(model.MapType != value)
                {
                    // Each listed map type fixes the BACnet object type, set through its property
                    // so that change is announced too; any other map type leaves BACnetObjectType
                    // as it was.
                    switch(value)
                    {
                        case FrescoFileUtilities.FirmwareMapType.LinkActivation:
                            BACnetObjectType = FrescoFileUtilities.FirmwareBACnetObjectType.BinaryValue;
                            break;
                        case FrescoFileUtilities.FirmwareMapType.OccupiedStatus:
                            BACnetObjectType = FrescoFileUtilities.FirmwareBACnetObjectType.BinaryInput;
                            break;
                        case FrescoFileUtilities.FirmwareMapType.PhotocellLevel:
                            BACnetObjectType = FrescoFileUtilities.FirmwareBACnetObjectType.AnalogInput;
                            break;
                        case FrescoFileUtilities.FirmwareMapType.SceneActivation:
                            BACnetObjectType = FrescoFileUtilities.FirmwareBACnetObjectType.BinaryValue;
                            break;
                        case FrescoFileUtilities.FirmwareMapType.SetPoint:
                            BACnetObjectType = FrescoFileUtilities.FirmwareBACnetObjectType.AnalogValue;
                            break;
                    }
                    // Stored after BACnetObjectType is set, so listeners reacting to the
                    // BACnetObjectType change still read the old MapType.
                    model.MapType = value;
                    NotifyPropertyChanged("MapType");
                }
            }
        }
        /// <summary>BACnet network Id</summary>
        public byte NetworkId
        {
            get { return model.NetworkId; }
            set { if (model.NetworkId != value) { model.NetworkId = value; NotifyPropertyChanged("NetworkId"); } }
        }
        /// <summary>Block of undefined data saved in project file for programming board</summary>
        public byte[] UndefinedData { get { return model.UndefinedData; } set { model.UndefinedData = value; } }

        #region Serialization

        /// <summary>Save current configuration to given xml file</summary>
        public void SaveToXml(XmlWriter writer)
        {
            // Writes one element with every field as an attribute, storing enums by name and
            // numbers in their default string form. The caller owns the writer and must have it
            // positioned where an element may start.
            writer.WriteStartElement(BACNETMODELXML);
            writer.WriteAttributeString("Version", Convert.ToString(FileVersion));
            writer.WriteAttributeString("BACnetObjectType", model.BacnetObjectType.ToString());
            writer.WriteAttributeString("ObjectInstance", model.ObjectInstance.ToString());
            writer.WriteAttributeString("ObjectId", model.ObjectId.ToString());
            writer.WriteAttributeString("ControlType", model.ObjectType.ToString());
            writer.WriteAttributeString("MapType", model.MapType.ToString());
            writer.WriteAttributeString("NetworkId", model.NetworkId.ToString());
            // Null data is left out rather than written empty; on load a missing attribute leaves
            // the existing value in place.
            if (UndefinedData != null)
                writer.WriteAttributeString("UndefinedData", Convert.ToBase64String(UndefinedData));
            writer.WriteEndElement();
        }
        /// <summary>Load saved configuration from given XML node</summary>
        public bool LoadFromXml(XmlNode xmlNode)
        {
            String version = String.Empty;
            try
            {                
                if (xmlNode.Attributes["Version"] != null)
                    version = xmlNode.Attributes["Version"].Value;
                double currentVersion = Convert.ToDouble(version);
                // Checked before any field is touched, so a node with the wrong version leaves the
                // model unchanged.
                if (currentVersion != FileVersion)
                {
                    ErrorHandler.ErrorMessage("Invalid Version Number, expected " + FileVersion + "Received : " + currentVersion, ErrorTypes.IncompatibleVersion, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
                    return false;
                }

                // Each attribute is optional, and a missing one keeps the current model value.
                // Values go straight into the model, so no PropertyChanged events are raised and
                // bound views are not told of the load.
                if (xmlNode.Attributes["BACnetObjectType"] != null)
                    model.BacnetObjectType = (FrescoFileUtilities.FirmwareBACnetObjectType)Enum.Parse(typeof(FrescoFileUtilities.FirmwareBACnetObjectType), xmlNode.Attributes["BACnetObjectType"].Value);
                if (xmlNode.Attributes["ObjectInstance"] != null)
                    model.ObjectInstance = Convert.ToUInt32(xmlNode.Attributes["ObjectInstance"].Value);
                if (xmlNode.Attributes["ObjectId"] != null)
                    model.ObjectId = Convert.ToUInt64(xmlNode.Attributes["ObjectId"].Value);
                if (xmlNode.Attributes["ControlType"] != null)
                    model.ObjectType = (FirmwareObjType)Enum.Parse(typeof(FirmwareObjType), xmlNode.Attributes["ControlType"].Value);
                if (xmlNode.Attributes["MapType"] != null)
                    model.MapType = (FrescoFileUtilities.FirmwareMapType)Enum.Parse(typeof(FrescoFileUtilities.FirmwareMapType), xmlNode.Attributes["MapType"].Value);
                if (xmlNode.Attributes["NetworkId"] != null)
                    model.NetworkId = Convert.ToByte(xmlNode.Attributes["NetworkId"].Value);
                if (xmlNode.Attributes["UndefinedData"] != null)
                    UndefinedData = Convert.FromBase64String(xmlNode.Attributes["UndefinedData"].Value);
            }
            catch (Exception e)
            {
                // A failure partway through keeps every field assigned before it, and the method
                // only reports false.
                ErrorHandler.ErrorMessage("Error saving project file.", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, e, TraceEventType.Error);
                return false;
            }
            return true;
        }
        #endregion

        /// <summary>Generic Property changed notification</summary>
        private void NotifyPropertyChanged(String propertyName = "")
        {
            // Checked because the event is null until something subscribes.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>Encode an object id, area, room with an id</summary>
        private ulong EncodeObjectId(byte area, uint room, byte id)
        {
            // Packs room into bits 0-23, area into bits 24-31 and id into bits 32-39, masking each
            // so no field spills into its neighbour. For example, area 2, room 5 and id 3 give
            // 0x0302000005.
            return ((((UInt64)room & 0xFFFFFF) | (((UInt64)area & 0xFF) << 24) | (((UInt64)id & 0xFF) << 32)));
        }


        /// <summary>
        /// Sorts by ObjectInstance ascending; a null other counts as smaller, so nulls come first.
        /// </summary>
        public int CompareTo(BACNetViewModel other)
        {
            if (other == null) return 1;

            BACNetViewModel otherModel = other as BACNetViewModel;
            if (otherModel != null)
                return this.ObjectInstance.CompareTo(other.ObjectInstance);
            else
                throw new ArgumentException("Object is not a BACnet view model");
        }
    }
}
