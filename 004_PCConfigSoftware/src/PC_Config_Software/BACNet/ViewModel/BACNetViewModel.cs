/*
 * Wraps a BACNetModel to expose one BACnet point mapping as bindable properties for a view, with
 * change notifications that cascade to any dependent derived properties. Zone, group, scene,
 * script and room ids are kept in separate properties, and ObjectId packs the one picked by
 * ObjectType into a single 64-bit value. SetControlIds unpacks such a value back into those
 * properties, so ObjectType must be set first. The map type limits which object types are offered
 * and chooses a default BACnet object type. The mapping is saved to and loaded from an XML
 * element, and it can be compared, checked for equality and hashed over the same six values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Core;
using GalaSoft.MvvmLight;
using PC_Config_Software.App;
using PC_Config_Software.BACNet.Model;
using PC_Config_Software.Room;
using PC_Config_Software.Scripts.ViewModel;
using PC_Config_Software.Utility;
using System.Reflection;
using System.Diagnostics;
using PC_Config_Software.Group.ViewModel;
using PC_Config_Software.Zone;
using PC_Config_Software.Scene;

namespace PC_Config_Software.BACNet.ViewModel
{
    public sealed class BACNetViewModel
        : ViewModelBase
        , IComparable<BACNetViewModel>
        , IEquatable<BACNetViewModel>
    {
        /// <summary>
        /// Element name written by SaveToXml; callers can use it to find the node that LoadFromXml
        /// expects.
        /// </summary>
        public const string BACNETMODELXML = "BACNET_MODEL";
        /// <summary>
        /// Written as the Version attribute on save; LoadFromXml does not read it back.
        /// </summary>
        const double FileVersion = 1.0;

        /// <summary>
        /// systemData is only checked for null in ObjectName and Room; ScriptCollection uses it
        /// directly.
        /// </summary>
        public BACNetViewModel(SystemDataModel systemData)
        {
            this.systemData = systemData;

            // The model starts with no preserved unknown bytes, so SaveToXml leaves out the
            // UndefinedData attribute until a value is loaded or set.
            Model = new BACNetModel { UndefinedData = null };
        }

        /// <summary>
        /// Supplies the Zone / Group / Scene collections
        /// </summary>
        SystemDataModel systemData { get; }

        /// <summary>
        /// Holds the values that are stored directly, while the zone, group, scene, script, room
        /// and area ids live in fields of this class.
        /// </summary>
        BACNetModel Model { get; }

        #region Error handling

        bool hasError;
        public bool HasError
        {
            get { return hasError; }
            set
            {
                // Returns early so that setting the same value raises no notification.
                if (hasError == value)
                    return;
                hasError = value;
                RaisePropertyChanged(nameof(HasError));
            }
        }

        string error;
        public string Error
        {
            get { return error; }
            set
            {
                // Ordinal comparison, so a change that only differs in case still counts as a
                // change and raises a notification.
                if (string.Equals(error, value, StringComparison.Ordinal))
                    return;
                error = value;
                RaisePropertyChanged(nameof(Error));
            }
        }

        #endregion

        #region View Bindable Properties

        /// <summary>
        /// Which of the BACnet object types this maps to
        /// </summary>
        public FrescoFileUtilities.FirmwareBACnetObjectType BACnetObjectType
        {
            get { return Model.BACnetObjectType; }
            set
            {
                if (BACnetObjectType == value)
                    return;
                Model.BACnetObjectType = value;
                // HasComputedObjectInstance depends on the BACnet object type, so bound views must
                // re-read it as well.
                RaisePropertyChanged(nameof(HasComputedObjectInstance));
                RaisePropertyChanged();
            }
        }

        public uint ObjectInstance
        {
            get { return Model.ObjectInstance; }
            set
            {
                if (ObjectInstance == value)
                    return;
                Model.ObjectInstance = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Depending on what kind of modal this map type is, provides an encoded 
        /// control id for the Zone/Group/Scene/Script/Link
        /// </summary>
        public ulong ObjectId
        {
            get
            {
                // Only the id that matches the current ObjectType is used; the other id fields
                // keep their values but do not take part.
                switch (ObjectType)
                {
                    case FirmwareObjType.OBJ_TYPE_ZONE:
                        return ZoneId;

                    case FirmwareObjType.OBJ_TYPE_GROUP:
                        return GroupId;

                    case FirmwareObjType.OBJ_TYPE_SCENE:
                        // Packs room, area and scene into one value; for example Area 2, RoomId
                        // 0x000105 and SceneId 3 give 0x0302000105.
                        return EncodeObjectId(Area, RoomId, (byte)SceneId);

                    case FirmwareObjType.OBJ_TYPE_SCRIPT:
                        // The network id goes in bits 24 and up, the controller id in bits 16 to
                        // 23, and the script id is added in the low bits; network 1, controller 2
                        // and script 5 give 0x01020005.
                        return (ulong)(ScriptNetworkId << 24) + (ulong)(ScriptControllerId << 16) + ScriptId;

                    case FirmwareObjType.OBJ_TYPE_LINK:
                    case FirmwareObjType.OBJ_TYPE_ROOM:
                        return RoomId;

                    default:
                        // Channel, input and any other type land here, so Equals, CompareTo,
                        // GetHashCode and SaveToXml also throw for them, because they all read
                        // ObjectId.
                        throw new InvalidOperationException($"{nameof(ObjectId)} not implemented for {nameof(ObjectType)} {ObjectType}");
                }
            }
        }

        /// <summary>
        /// Take a full object id and assign the appropriate type and id values
        /// </summary>
        public void SetControlIds(ulong objectId)
        {
            // Depends on ObjectType having been set beforehand, because the same number is
            // unpacked differently for each type.
            switch (ObjectType)
            {
                case FirmwareObjType.OBJ_TYPE_ZONE:
                    ZoneId = (uint)objectId;
                    break;

                case FirmwareObjType.OBJ_TYPE_GROUP:
                    GroupId = (uint)objectId;
                    break;

                case FirmwareObjType.OBJ_TYPE_SCENE:
                    // The reverse of EncodeObjectId: 0x0302000105 gives RoomId 0x000105, Area 2
                    // and SceneId 3; any bits above bit 39 are dropped.
                    RoomId = (uint)(objectId & 0x00FFFFFF);
                    Area = (byte)((objectId & 0x0000000FF000000) >> 24);
                    SceneId = (byte)((objectId & 0x000FF00000000) >> 32);
                    break;

                case FirmwareObjType.OBJ_TYPE_SCRIPT:
                    // Only 16 bits are taken for the script id, so 0x01020005 gives network 1,
                    // controller 2 and script 5.
                    ScriptNetworkId = (byte)((objectId & 0x0000000FF000000) >> 24);
                    ScriptControllerId = (byte)((objectId & 0x0000000000FF0000) >> 16);
                    ScriptId = (uint)(objectId & 0x000000000000FFFF);
                    break;

                case FirmwareObjType.OBJ_TYPE_LINK:
                case FirmwareObjType.OBJ_TYPE_ROOM:
                    RoomId = (uint)objectId;
                    break;

                default:
                    // Unlike the ObjectId getter, this case throws NotImplementedException.
                    throw new NotImplementedException($"{nameof(ObjectId)} not implemented for {nameof(ObjectType)} {ObjectType}");
            }
        }

        /// <summary>
        /// Gets a friendly version of whatever the object id is
        /// </summary>
        public string ObjectName
        {
            get
            {
                // Every case that finds nothing falls through to the empty string, and so does a
                // null systemData.
                if (systemData != null)
                {
                    switch (ObjectType)
                    {
                        case FirmwareObjType.OBJ_TYPE_CHANNEL:
                        case FirmwareObjType.OBJ_TYPE_INPUT:
                            // Channel and input have no name lookup and give the empty string.
                            break;

                        case FirmwareObjType.OBJ_TYPE_ZONE:
                            ZoneModel zone = systemData.Zones.GetZone(ZoneId);
                            if (zone != null)
                                return zone.FormattedName;
                            break;

                        case FirmwareObjType.OBJ_TYPE_GROUP:
                            GroupViewModel group = systemData.Groups.GetGroup(GroupId);
                            if (group != null)
                                return group.FormattedName;
                            break;

                        case FirmwareObjType.OBJ_TYPE_SCENE:
                            // The scene is looked up inside the room taken from RoomId, so a scene
                            // name needs both RoomId and SceneId to be correct.
                            var room = this.Room;
                            if (room != null)
                            {
                                SceneModel scene = room.Scenes.GetScene((byte)SceneId);
                                if (scene != null)
                                    return scene.FormattedName;
                            }
                            break;

                        case FirmwareObjType.OBJ_TYPE_SCRIPT:
                            // Only the first controller that matches both the script network id
                            // and the controller id is searched, and the first child with a
                            // matching ID wins.
                            var scriptController = systemData.ScriptCollection
                                .Where(x => x.NetworkId == ScriptNetworkId && x.ControllerId == ScriptControllerId).ToList();
                            if (scriptController.Count > 0)
                            {
                                foreach (var x in scriptController[0].Children.OfType<ScriptViewModel>())
                                {
                                    if (x.ID == ScriptId)
                                        return x.Name;
                                }
                            }
                            break;

                        case FirmwareObjType.OBJ_TYPE_LINK:
                        case FirmwareObjType.OBJ_TYPE_ROOM:
                            // Link and room types show a room label made from RoomId, and they do
                            // not need the room to exist in systemData.
                            return "Room " + Core.RoomNumberConvert.RoomLetter(RoomId);
                    }
                }

                return string.Empty;
            }
        }

        uint groupId;
        public uint GroupId
        {
            get { return groupId; }
            set
            {
                if (groupId == value)
                    return;
                groupId = value;
                // ObjectId and ObjectName are derived from this id, so bound views are told to
                // refresh them too.
                RaisePropertyChanged(nameof(ObjectId));
                RaisePropertyChanged(nameof(ObjectName));
                RaisePropertyChanged();
            }
        }

        uint zoneId;
        public uint ZoneId
        {
            get { return zoneId; }
            set
            {
                if (zoneId == value)
                    return;
                zoneId = value;
                RaisePropertyChanged(nameof(ObjectId));
                RaisePropertyChanged(nameof(ObjectName));
                RaisePropertyChanged();
            }
        }

        uint sceneId;
        public uint SceneId
        {
            get { return sceneId; }
            set
            {
                if (sceneId == value)
                    return;
                sceneId = value;
                RaisePropertyChanged(nameof(ObjectId));
                RaisePropertyChanged(nameof(ObjectName));
                RaisePropertyChanged();
            }
        }

        uint scriptId;
        public uint ScriptId
        {
            get { return scriptId; }
            set
            {
                if (scriptId == value)
                    return;
                scriptId = value;
                RaisePropertyChanged(nameof(ObjectId));
                RaisePropertyChanged(nameof(ObjectName));
                RaisePropertyChanged();
            }
        }

        uint roomId;
        public uint RoomId
        {
            get { return roomId; }
            set
            {
                if (roomId == value)
                    return;
                roomId = value;
                RaisePropertyChanged(nameof(ObjectId));
                RaisePropertyChanged(nameof(ObjectName));
                // Room is looked up by RoomId, so it changes along with RoomId.
                RaisePropertyChanged(nameof(Room));
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Based on the current object id, get the room
        /// </summary>
        public RoomModel Room
        {
            get
            {
                if (systemData != null)
                    return systemData.GetRoom(0, RoomId);
                return null;
            }
        }

        /// <summary>
        /// List of available script objects that can be configured
        /// </summary>
        public List<ScriptViewModel> ScriptCollection
        {
            get
            {
                // Flattens the script children of every controller that matches the current
                // network and controller ids, and ObjectName searches only the first of these
                // controllers.
                return systemData.ScriptCollection
                    .Where(x => x.NetworkId == ScriptNetworkId && x.ControllerId == ScriptControllerId)
                    .SelectMany(x => x.Children.OfType<ScriptViewModel>()).ToList();
            }
        }

        byte area;
        /// <summary>
        /// Only used when packing and unpacking scene ids; it is not stored in the model and so it
        /// is saved only inside ObjectId.
        /// </summary>
        public byte Area
        {
            get { return area; }
            set
            {
                if (area == value)
                    return;
                area = value;
                RaisePropertyChanged(nameof(ObjectId));
                RaisePropertyChanged();
            }
        }

        public byte ScriptControllerId
        {
            get { return Model.ScriptControllerId; }
            set
            {
                if (ScriptControllerId == value)
                    return;
                Model.ScriptControllerId = value;
                RaisePropertyChanged(nameof(ObjectId));
                RaisePropertyChanged(nameof(ObjectName));
                // The list of scripts and the combined label both depend on the controller id, so
                // they are refreshed along with it.
                RaisePropertyChanged(nameof(ScriptCollection));
                RaisePropertyChanged(nameof(ScriptNameAndHotel));
                RaisePropertyChanged();
            }
        }

        public string ScriptNameAndHotel
        {
            // Shows the pair as "network.controller", for example "3.7".
            get { return ScriptNetworkId + "." + ScriptControllerId; }
            set
            {
                if (string.Equals(ScriptNameAndHotel, value, StringComparison.Ordinal))
                    return;
                if (!string.IsNullOrEmpty(value))
                {
                    var values = value.Split('.');
                    // Text without a dot leaves both ids as they were, and parts after the second
                    // one are ignored; a part that is not a number from 0 to 255 makes
                    // Convert.ToByte throw.
                    if (values.Length > 1)
                    {
                        ScriptNetworkId = Convert.ToByte(values[0]);
                        ScriptControllerId = Convert.ToByte(values[1]);
                    }
                }

                // Raised even when nothing parsed, so a bound view re-reads the getter and shows
                // the pair that is actually stored.
                RaisePropertyChanged(nameof(ScriptNameAndHotel));
            }
        }

        /// <summary>
        /// The modal type of the object
        /// </summary>
        public FirmwareObjType ObjectType
        {
            get { return Model.ObjectType; }
            set
            {
                if (ObjectType == value)
                    return;
                Model.ObjectType = value;
                RaisePropertyChanged(nameof(ObjectId));
                RaisePropertyChanged(nameof(ObjectName));
                RaisePropertyChanged(nameof(ObjectTypeAsString));
                // Changing the object type changes which id ObjectId and ObjectName read, and
                // whether an instance is computed.
                RaisePropertyChanged(nameof(HasComputedObjectInstance));
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Get a string representation of the object type
        /// </summary>
        public string ObjectTypeAsString
        {
            // Throws KeyNotFoundException if the friendly-name table has no entry for the current
            // type.
            get { return FrescoFileUtilities.FirmwareObjTypeFriendlyNames[ObjectType]; }
        }

        public bool HasComputedObjectInstance
        {
            get
            {
                // True only for an AnalogValue point mapped to a zone or a group.
                return BACnetObjectType == FrescoFileUtilities.FirmwareBACnetObjectType.AnalogValue
                    && (ObjectType == FirmwareObjType.OBJ_TYPE_ZONE || ObjectType == FirmwareObjType.OBJ_TYPE_GROUP);
            }
        }

        /// <summary>
        /// Dynamic list of object types to select
        /// </summary>
        public ArrayList FilteredObjectType
        {
            get
            {
                // Each entry is a KeyValuePair of object type and friendly name, which is the
                // shape FixObjectType casts the entries back to.
                var fileObjectTypes = new ArrayList();
                switch (MapType)
                {
                    case FrescoFileUtilities.FirmwareMapType.SetPoint:
                        fileObjectTypes.Add(FrescoFileUtilities.KeyValue(FrescoFileUtilities.FirmwareObjTypeFriendlyNames, FirmwareObjType.OBJ_TYPE_ZONE));
                        fileObjectTypes.Add(FrescoFileUtilities.KeyValue(FrescoFileUtilities.FirmwareObjTypeFriendlyNames, FirmwareObjType.OBJ_TYPE_GROUP));
                        break;

                    case FrescoFileUtilities.FirmwareMapType.SceneActivation:
                        fileObjectTypes.Add(FrescoFileUtilities.KeyValue(FrescoFileUtilities.FirmwareObjTypeFriendlyNames, FirmwareObjType.OBJ_TYPE_SCENE));
                        break;

                    // Script activation is the only map type that offers the script object type;
                    // the default list does not include it.
                    case FrescoFileUtilities.FirmwareMapType.ScriptActivation:
                        fileObjectTypes.Add(FrescoFileUtilities.KeyValue(FrescoFileUtilities.FirmwareObjTypeFriendlyNames, FirmwareObjType.OBJ_TYPE_SCRIPT));
                        break;

                    case FrescoFileUtilities.FirmwareMapType.LinkActivation:
                        fileObjectTypes.Add(FrescoFileUtilities.KeyValue(FrescoFileUtilities.FirmwareObjTypeFriendlyNames, FirmwareObjType.OBJ_TYPE_LINK));
                        break;

                    case FrescoFileUtilities.FirmwareMapType.PhotocellLevel:
                        fileObjectTypes.Add(FrescoFileUtilities.KeyValue(FrescoFileUtilities.FirmwareObjTypeFriendlyNames, FirmwareObjType.OBJ_TYPE_ZONE));
                        fileObjectTypes.Add(FrescoFileUtilities.KeyValue(FrescoFileUtilities.FirmwareObjTypeFriendlyNames, FirmwareObjType.OBJ_TYPE_GROUP));
                        break;

                    case FrescoFileUtilities.FirmwareMapType.OccupiedStatus:
                        fileObjectTypes.Add(FrescoFileUtilities.KeyValue(FrescoFileUtilities.FirmwareObjTypeFriendlyNames, FirmwareObjType.OBJ_TYPE_ZONE));
                        fileObjectTypes.Add(FrescoFileUtilities.KeyValue(FrescoFileUtilities.FirmwareObjTypeFriendlyNames, FirmwareObjType.OBJ_TYPE_GROUP));
                        fileObjectTypes.Add(FrescoFileUtilities.KeyValue(FrescoFileUtilities.FirmwareObjTypeFriendlyNames, FirmwareObjType.OBJ_TYPE_ROOM));
                        break;

                    // Any map type not listed above offers zone, group, scene, link and room.
                    default:
                        fileObjectTypes.Add(FrescoFileUtilities.KeyValue(FrescoFileUtilities.FirmwareObjTypeFriendlyNames, FirmwareObjType.OBJ_TYPE_ZONE));
                        fileObjectTypes.Add(FrescoFileUtilities.KeyValue(FrescoFileUtilities.FirmwareObjTypeFriendlyNames, FirmwareObjType.OBJ_TYPE_GROUP));
                        fileObjectTypes.Add(FrescoFileUtilities.KeyValue(FrescoFileUtilities.FirmwareObjTypeFriendlyNames, FirmwareObjType.OBJ_TYPE_SCENE));
                        fileObjectTypes.Add(FrescoFileUtilities.KeyValue(FrescoFileUtilities.FirmwareObjTypeFriendlyNames, FirmwareObjType.OBJ_TYPE_LINK));
                        fileObjectTypes.Add(FrescoFileUtilities.KeyValue(FrescoFileUtilities.FirmwareObjTypeFriendlyNames, FirmwareObjType.OBJ_TYPE_ROOM));
                        break;
                }

                return fileObjectTypes;
            }
        }

        public FrescoFileUtilities.FirmwareMapType MapType
        {
            get { return Model.MapType; }
            set
            {
                // The BACnet object type and a fix of the object type are applied only on a real
                // change, but the notifications below are raised either way.
                if (Model.MapType != value)
                {
                    // Map types not listed keep the current BACnet object type.
                    switch(value)
                    {
                    case FrescoFileUtilities.FirmwareMapType.OccupiedStatus:
                            BACnetObjectType = FrescoFileUtilities.FirmwareBACnetObjectType.BinaryInput;
                            break;
                    case FrescoFileUtilities.FirmwareMapType.PhotocellLevel:
                            BACnetObjectType = FrescoFileUtilities.FirmwareBACnetObjectType.AnalogInput;
                            break;

                    case FrescoFileUtilities.FirmwareMapType.SceneActivation:
                    case FrescoFileUtilities.FirmwareMapType.LinkActivation:
                    case FrescoFileUtilities.FirmwareMapType.ScriptActivation:
                            BACnetObjectType = FrescoFileUtilities.FirmwareBACnetObjectType.BinaryValue;
                            break;

                    case FrescoFileUtilities.FirmwareMapType.SetPoint:
                            BACnetObjectType = FrescoFileUtilities.FirmwareBACnetObjectType.AnalogValue;
                            break;
                    }
                    // Must be stored before FixObjectType runs, because FixObjectType reads
                    // FilteredObjectType, which switches on MapType.
                    Model.MapType = value;
                    FixObjectType();
                }
                RaisePropertyChanged(nameof(FilteredObjectType));
                RaisePropertyChanged(nameof(MapTypeAsString));
                RaisePropertyChanged();
            }
        }

        public string MapTypeAsString
        {
            get
            {
                return EnumUtils.GetDescription(MapType);
            }
        }

        public byte NetworkId
        {
            get { return Model.NetworkId; }
            set
            {
                if (NetworkId == value)
                    return;
                Model.NetworkId = value;
                // Unlike the other ids, this notifies only itself, because ObjectId does not
                // depend on it.
                RaisePropertyChanged(nameof(NetworkId));
            }
        }

        public byte ScriptNetworkId
        {
            get { return Model.ScriptNetworkId; }
            set
            {
                if (ScriptNetworkId == value)
                    return;
                Model.ScriptNetworkId = value;
                RaisePropertyChanged(nameof(ObjectId));
                RaisePropertyChanged(nameof(ObjectName));
                RaisePropertyChanged(nameof(ScriptCollection));
                RaisePropertyChanged(nameof(ScriptNameAndHotel));
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Used for keeping data that the studio software does not understand
        /// Preserved on export
        /// </summary>
        public byte[] UndefinedData
        {
            get { return Model.UndefinedData; }
            set
            {
                // object.Equals on arrays compares references, so a new array with the same bytes
                // still counts as a change.
                if (object.Equals(UndefinedData, value))
                    return;
                Model.UndefinedData = value;
                RaisePropertyChanged(nameof(UndefinedData));
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Saves this To XML
        /// </summary>
        /// <param name="writer"></param>
        public void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement(BACNETMODELXML);
            // The version is written as text from the constant, and the loader ignores it.
            writer.WriteAttributeString("Version", Convert.ToString(FileVersion));

            writer.WriteAttributeString("BACnetObjectType", Model.BACnetObjectType.ToString());
            writer.WriteAttributeString("ObjectInstance", Model.ObjectInstance.ToString());
            // The packed id from the ObjectId getter; area, scene, script and room parts are saved
            // only inside this value.
            writer.WriteAttributeString("ObjectId", ObjectId.ToString());
            // Saved under the attribute name ControlType, which LoadFromXml reads back into
            // ObjectType.
            writer.WriteAttributeString("ControlType", Model.ObjectType.ToString());
            writer.WriteAttributeString("MapType", Model.MapType.ToString());
            writer.WriteAttributeString("NetworkId", NetworkId.ToString());
            writer.WriteAttributeString("ScriptNetworkId", ScriptNetworkId.ToString());
            // Left out when there are no preserved bytes, and LoadFromXml then leaves
            // UndefinedData unchanged.
            if (UndefinedData != null)
            {
                writer.WriteAttributeString("UndefinedData", Convert.ToBase64String(UndefinedData));
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Loads this From XML
        /// </summary>
        /// <param name="xmlNode"></param>
        /// <returns></returns>
        public bool LoadFromXml(XmlNode xmlNode)
        {
            // Any parse or conversion failure below is logged through ErrorHandler and turns into
            // a false return, and values read before the failure are kept.
            try
            {
                if (xmlNode.Attributes["BACnetObjectType"] != null)
                {
                    // Written straight to the model, so no notifications are raised for it.
                    Model.BACnetObjectType = (FrescoFileUtilities.FirmwareBACnetObjectType)
                        Enum.Parse(typeof(FrescoFileUtilities.FirmwareBACnetObjectType)
                                 , xmlNode.Attributes["BACnetObjectType"].Value);
                }
                if (xmlNode.Attributes["ObjectInstance"] != null)
                {
                    Model.ObjectInstance = Convert.ToUInt32(xmlNode.Attributes["ObjectInstance"].Value);
                }

                if (xmlNode.Attributes["ControlType"] != null)
                {
                    // Read before ObjectId because SetControlIds switches on ObjectType to decide
                    // how to unpack the id.
                    Model.ObjectType = (FirmwareObjType)Enum.Parse(typeof(FirmwareObjType), xmlNode.Attributes["ControlType"].Value);
                }
                if (xmlNode.Attributes["ObjectId"] != null)
                {
                    SetControlIds(Convert.ToUInt64(xmlNode.Attributes["ObjectId"].Value));
                }

                if (xmlNode.Attributes["MapType"] != null)
                {
                    // Set on the model directly, not through MapType, so the setter does not
                    // overwrite the loaded BACnet object type or change ObjectType.
                    Model.MapType = (FrescoFileUtilities.FirmwareMapType)Enum.Parse(typeof(FrescoFileUtilities.FirmwareMapType), xmlNode.Attributes["MapType"].Value);
                }

                if (xmlNode.Attributes["ScriptNetworkId"] != null)
                {
                    ScriptNetworkId = Convert.ToByte(xmlNode.Attributes["ScriptNetworkId"].Value);
                }
                else
                {
                    // Without a ScriptNetworkId attribute, the NetworkId attribute fills both ids;
                    // if NetworkId is also missing, the read throws and the method returns false.
                    ScriptNetworkId = NetworkId = Convert.ToByte(xmlNode.Attributes["NetworkId"].Value);
                }
                if (xmlNode.Attributes["NetworkId"] != null)
                {
                    // Reassigns NetworkId directly on the model, so the value set through the
                    // property in the else branch is overwritten with the same number.
                    Model.NetworkId = Convert.ToByte(xmlNode.Attributes["NetworkId"].Value);
                }
                if (xmlNode.Attributes["UndefinedData"] != null)
                {
                    // Assigned through the property, which raises a notification.
                    UndefinedData = Convert.FromBase64String(xmlNode.Attributes["UndefinedData"].Value);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorMessage("Error loading project file.",
                    ErrorTypes.FileError,
                    MethodBase.GetCurrentMethod().Name,
                    ex,
                    TraceEventType.Error);
                return false;
            }

            // Reached only when every attribute present parsed without an exception.
            return true;
        }

        /// <summary>
        /// Compare first by network id,
        /// then by ObjectInstance,
        /// then by BACnet object type,
        /// then by object id,
        /// then by object type,
        /// then by map type
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public int CompareTo(BACNetViewModel other)
        {
            // A null other sorts before this instance.
            if (other == null)
                return 1;

            // Each key is compared in turn, and the first one that differs decides the order.
            int value = NetworkId.CompareTo(other.NetworkId);
            if (value != 0)
                return value;

            value = ObjectInstance.CompareTo(other.ObjectInstance);
            if (value != 0)
                return value;

            value = BACnetObjectType.CompareTo(other.BACnetObjectType);
            if (value != 0)
                return value;

            // ObjectId throws for object types it cannot encode, so sorting such an entry throws
            // as well.
            value = ObjectId.CompareTo(other.ObjectId);
            if (value != 0)
                return value;

            value = ObjectType.CompareTo(other.ObjectType);
            if (value != 0)
                return value;

            return MapType.CompareTo(other.MapType);
        }

        /// <summary>
        /// Creates an object id from area, room and scene values
        /// </summary>
        /// <param name="area"></param>
        /// <param name="roomId"></param>
        /// <param name="sceneId"></param>
        /// <returns></returns>
        static ulong EncodeObjectId(byte area, uint roomId, byte sceneId)
        {
            // The room keeps 24 bits, the area goes in bits 24 to 31 and the scene in bits 32 to
            // 39; values outside those widths are masked off.
            return ((roomId & 0x00FFFFFF) | ((ulong)(area & 0xFF) << 24) | ((ulong)(sceneId & 0xFF) << 32));
        }

        /// <summary>
        /// If the object type is not a correct choice for the map type, switch it to the first available choice
        /// </summary>
        void FixObjectType()
        {
            // Built from the current MapType, so MapType must already be stored.
            var values = FilteredObjectType;

            var found = false;
            foreach (KeyValuePair<FirmwareObjType, string> kvp in values)
            {
                if (ObjectType == kvp.Key)
                {
                    found = true;
                    break;
                }
            }

            // For example, a change to SceneActivation while ObjectType is ZONE gives the list
            // [SCENE], so ObjectType becomes SCENE.
            if (!found)
            {
                // Setting ObjectType goes through its setter, so ObjectId, ObjectName and their
                // dependent properties are notified.
                if (values.Count > 0)
                    ObjectType = ((KeyValuePair<FirmwareObjType, string>)values[0]).Key;
            }
        }
        #endregion

        #region Comparison Operators

        public override bool Equals(object obj)
        {
            // A non-BACNetViewModel argument becomes null and so compares unequal.
            return Equals(obj as BACNetViewModel);
        }

        public bool Equals(BACNetViewModel other)
        {
            // Compares the same six values as GetHashCode; ScriptNetworkId, Area and UndefinedData
            // count only as far as they are packed into ObjectId.
            return other != null &&
                   BACnetObjectType == other.BACnetObjectType &&
                   ObjectInstance == other.ObjectInstance &&
                   ObjectId == other.ObjectId &&
                   ObjectType == other.ObjectType &&
                   MapType == other.MapType &&
                   NetworkId == other.NetworkId;
        }

        public override int GetHashCode()
        {
            // unchecked lets the repeated multiply-and-add wrap around on overflow instead of
            // throwing.
            return unchecked(
                ((((((-1906188202
                    * -1521134295 + BACnetObjectType.GetHashCode())
                    * -1521134295 + ObjectInstance.GetHashCode())
                    * -1521134295 + ObjectId.GetHashCode())
                    * -1521134295 + ObjectType.GetHashCode())
                    * -1521134295 + MapType.GetHashCode())
                    * -1521134295 + NetworkId.GetHashCode()));
        }

        public static bool operator ==(BACNetViewModel left, BACNetViewModel right)
        {
            // The default comparer handles null on either side, so two nulls are equal, before it
            // calls Equals(BACNetViewModel).
            return EqualityComparer<BACNetViewModel>.Default.Equals(left, right);
        }

        public static bool operator !=(BACNetViewModel left, BACNetViewModel right)
        {
            // Defined as the negation of ==, so the two operators always agree.
            return !(left == right);
        }
        #endregion
    }
}
