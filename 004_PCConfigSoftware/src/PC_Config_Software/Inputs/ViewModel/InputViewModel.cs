/*
 * Holds one input of a hardware device: its place on the network, read through the parent
 * ComponentViewModel, what the input controls, and its sensor, timeout and button settings.
 * Setters that change state raise PropertyChanged, and several of them replace zero or undefined
 * values with a default. SaveToXml writes the input as one Input element stamped with the current
 * version. LoadFromXml reads it back and turns older attributes, such as the version 1 Timeout
 * enum and ButtonActionType, into the current ones. CompareTo sorts inputs by network, controller,
 * bus, device and index.
 */
using System;
using Core;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Xml;
using PC_Config_Software.HardwareModels;
using PC_Config_Software.LibraryLoaders;
using PC_Config_Software.Utility;
using PC_Config_Software.ViewModel;

namespace PC_Config_Software.Inputs.ViewModel
{
    /// <summary>
    /// Binary serialization copies the fields. The event below is marked NonSerialized, so its
    /// subscribers are not serialized with the input.
    /// </summary>
    [Serializable]
    public sealed class InputViewModel : IComparable<InputViewModel>, INotifyPropertyChanged
    {
        #region Constants

        public const string XmlNodeName = "Input";
        /// <summary>
        /// This text is both the XML attribute name and the change-notification name for RoomId.
        /// </summary>
        private const string EventRoomId = "RoomId";
        /// <summary>
        /// SaveToXml always writes this number as Version, and LoadFromXml rejects files whose
        /// version is higher.
        /// </summary>
        private const uint CurrentVersion = 2;
        #endregion

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        #region Private Fields

        private PC_Config_Software.Utility.FrescoFileUtilities.FirmwareInputType switchType;
        private uint roomId;
        private PC_Config_Software.Utility.FrescoFileUtilities.FirmwareControlType2 controlType;
        private PC_Config_Software.Utility.FirmwareButtonType2 buttonType;
        private PC_Config_Software.Utility.FrescoFileUtilities.FirmwareControlAttributeType controlAttributeType;
        private Constants.OccupancyModes occupancyMode;
        private byte occSensitivity;
        private byte backlight;
        /// <summary>
        /// Holds the Version attribute text last loaded; LoadFromXml parses it as a number.
        /// </summary>
        private string fileVersion = String.Empty;
        /// <summary>
        /// uint.MaxValue marks an index or target that has not been assigned. SaveToXml skips the
        /// timeout while ObjectId still holds it.
        /// </summary>
        private uint inputIndex = UInt32.MaxValue;
        private uint buttonTargetId = UInt32.MaxValue;
        /// <summary>
        /// TenMin is also the value that the OccupancyTimeout setter and LoadFromXml substitute for
        /// zero or None.
        /// </summary>
        private Constants.OccupancyTimeout occupancyTimeout = Constants.OccupancyTimeout.TenMin;
        /// <summary>
        /// Plain minutes, used by inputs other than occupancy sensors and written as
        /// TimeoutInMinutes.
        /// </summary>
        private ushort timeoutInMinutes;

        private FrescoFileUtilities.DalriRioPhotocellSetPoint setpoint = FrescoFileUtilities.DalriRioPhotocellSetPoint.Five;  // Photocell setpoint value in percentage
        private FrescoFileUtilities.DalriRioMicrophonics microphonics = FrescoFileUtilities.DalriRioMicrophonics.Normal;  // Photocell microphonics effect reduction value in percentage
        private FrescoFileUtilities.DalriRioMicrophonicsGracePeriod microphonicsGracePeriod = FrescoFileUtilities.DalriRioMicrophonicsGracePeriod.Zero;  // Photocell microphonics grace period time in seconds
        private byte warnTime;
        private bool dimWarn;

        private bool hasTimeout;
        private bool hasSetpoint;
        private bool hasMicrophonics;
        private bool hasMicrophonicsGracePeriod;
        private bool hasBackLight;
        /// <summary>
        /// Source of the network, controller, bus and device ids. Several properties read and write
        /// through it, so it must be set before they are used.
        /// </summary>
        private ComponentViewModel parentDevice;
        /// <summary>
        /// Empty means the input shows DefaultName.
        /// </summary>
        private string name;
        private string defaultNamePreamble=String.Empty;
        /// <summary>
        /// These bytes are kept as they are and carried through XML as Base64.
        /// </summary>
        private byte[] nameUndefinedData;
        private byte[] undefinedData;
        private FrescoFileUtilities.FirmwareLEDBehavior ledBehavior;

        #endregion

        /// <summary>
        /// Leaves every setting at its field default and, unlike the other constructor, does not
        /// subscribe to the device's changes.
        /// </summary>
        public InputViewModel(ComponentViewModel deviceModel)
        {
            ParentDevice = deviceModel;
        }

        /// <summary>
        /// Builds an input from a library definition. The index and capability flags come from
        /// node, and the subscription below re-announces Number when the device reports a
        /// controller id change.
        /// </summary>
        public InputViewModel(ComponentViewModel deviceModel, uint index, GenericLibraryInput node)
        {
            ParentDevice = deviceModel;
            // From here on the device's event holds a reference to this input.
            deviceModel.PropertyChanged += OnDeviceModelPropertyChanged;

            InputIndex = index;
            SwitchType = node.SwitchType;
            HasTimeout = node.HasTimeout;
            HasSetpoint = node.HasPhotocellSetPoint;
            HasMicrophonics = node.HasMicrophonics;
            HasMicrophonicsGracePeriod = node.HasMicrophonicsGracePeriod;
        }

        #region Public Properties

        public string Name
        {
            get
            {
                if (string.IsNullOrEmpty(name))
                    return DefaultName;
                return name;
            }
            // Storing empty for null or for the current default keeps the input following
            // DefaultName when its index or device id changes. For example, setting "Input 3" on a
            // controller Input at index 3 stores empty. A notification is raised even when nothing
            // changed.
            set
            {
                if (value == null)
                {
                    name = string.Empty;
                }
                else if (value.Equals(DefaultName))
                {
                    name = string.Empty;
                }
                else
                {
                    name = value;
                }
                NotifyPropertyChanged("Name");
            }
        }

        public bool IsDisplayable
        {
            get 
            {
                // if it is a controller input beyond the number of inputs to display, make it hidden.
                if (Constants.IsController(parentDevice.HardwareType) 
                    && InputIndex > ((ControllerModel)parentDevice).NumberOfInputsToDisplay 
                    && SwitchType == FrescoFileUtilities.FirmwareInputType.Input)
                {
                    // The test is strictly greater-than: with NumberOfInputsToDisplay at 8, index
                    // 8 shows and index 9 is hidden. Any other switch type on a controller stays
                    // visible. A controller parent must be a ControllerModel for the cast to
                    // succeed.
                    return false;
                }
                return true;
            }
        }

        public string DeviceType
        {
            get { return parentDevice.DeviceName; }
        }

        public string DeviceName
        {
            get { return parentDevice.Name; }
        }

        /// <summary>The input's own name and its device's, for messages and event descriptions.</summary>
        public string NameAndDevice => Name + " (" + DeviceName + ")";

        /// <summary>The input's id in controller files and schedule events: network, controller, device and index packed (FrescoFileUtilities.EncodeFrescoId).</summary>
        public uint EvrimexEncodedId => FrescoFileUtilities.EncodeFrescoId(parentDevice.NetworkId, parentDevice.ControllerId, parentDevice.DeviceId, (ushort)InputIndex);

        public string DefaultNamePreamble
        {
            get { return defaultNamePreamble; }
            set
            {
                if (defaultNamePreamble != value)
                {
                    defaultNamePreamble = value;
                    NotifyPropertyChanged("DefaultNamePreamble");
                }
            }
        }

        /// <summary>
        /// Plain field access, with no change notification.
        /// </summary>
        public ComponentViewModel ParentDevice
        {
            get { return parentDevice; }
            set { parentDevice = value; }
        }

        public byte[] NameUndefinedData
        {
            get { return nameUndefinedData; }
            set { nameUndefinedData = value; }
        }

        /// <summary>
        /// These setters write through to the parent device, so every input of that device sees the
        /// new value.
        /// </summary>
        public Byte NetworkId
        {
            get { return parentDevice.NetworkId; }
            set { parentDevice.NetworkId = value; }
        }

        public Byte ControllerId
        {
            get { return parentDevice.ControllerId; }
            set { parentDevice.ControllerId = value; }
        }

        public Constants.BusTypes Bus
        {
            get { return parentDevice.Bus; }
            set { parentDevice.Bus = value; }
        }

        public int DeviceId
        {
            get { return parentDevice.DeviceId; }
            set { parentDevice.DeviceId = value; }
        }

        public string FileVersion
        {
            get { return fileVersion; }
            set { fileVersion = value; }
        }

        public byte[] UndefinedData
        {
            get { return undefinedData; }
            set { undefinedData = value; }
        }

        /// <summary>
        /// Sensor-family types and unknown types name themselves by device id and index: device 4,
        /// index 2 of an occupancy sensor gives "Occ Sensor 4.2". A controller Input or DryContact
        /// uses the index alone, giving "Input 2" or "Dry Input 2".
        /// </summary>
        public string DefaultName
        {
            get 
            {

                if (SwitchType == FrescoFileUtilities.FirmwareInputType.dalriRioOccupancySensor)
                {
                    return "Occ Sensor " + DeviceId + "." + InputIndex;
                }
                else if (SwitchType == FrescoFileUtilities.FirmwareInputType.dalriRioDaylight)
                {
                    return "Daylight Sensor "+parentDevice.DeviceId+"."+InputIndex;
                }
                else if (SwitchType == FrescoFileUtilities.FirmwareInputType.dalriRioInput)
                {
                    return "Input "+parentDevice.DeviceId+"."+InputIndex;
                }
                else if (SwitchType == FrescoFileUtilities.FirmwareInputType.dalriRioScene)
                {
                    return "Scene "+parentDevice.DeviceId+"."+InputIndex;
                }
                else if (SwitchType == FrescoFileUtilities.FirmwareInputType.Input)
                {
                    return "Input " + InputIndex;
                }
                else if (SwitchType == FrescoFileUtilities.FirmwareInputType.DryContact)
                {
                    return "Dry Input " + InputIndex;
                }
                else
                {
                    return "Input "+parentDevice.DeviceId+"."+InputIndex;
                }
               
            }
        }

        /// <summary>
        /// Stays at uint.MaxValue until assigned; setting the same value again raises nothing.
        /// </summary>
        public uint InputIndex
        {
            get { return inputIndex; }
            set
            {
                if (inputIndex == value)
                    return;

                inputIndex = value;
                NotifyPropertyChanged("InputIndex");
            }
        }

        public bool HasTimeout
        {
            get { return hasTimeout; }
            set
            {
                if (hasTimeout == value)
                    return;

                hasTimeout = value;
                NotifyPropertyChanged("HasTimeout");
            }
        }

        /// <summary>
        /// These capability flags, unlike HasTimeout, raise no change notification.
        /// </summary>
        public bool HasBackLight
        {
            get { return hasBackLight; }
            set { hasBackLight = value; }
        }

        public bool HasSetpoint
        {
            get { return hasSetpoint; }
            set { hasSetpoint = value; }
        }

        public bool HasMicrophonics
        {
            get { return hasMicrophonics; }
            set { hasMicrophonics = value; }
        }

        public bool HasMicrophonicsGracePeriod
        {
            get { return hasMicrophonicsGracePeriod; }
            set { hasMicrophonicsGracePeriod = value; }
        }

        /// <summary>
        /// The control type is checked before the switch type. A daylight input set to Scene gets
        /// Intensity from the Scene test, one set to Channel gets Intensity from its switch type,
        /// and an ordinary input set to Group gets Any.
        /// </summary>
        public AttributeClassification AttributeSettingType
        {
            get
            {
                if (ControlType == FrescoFileUtilities.FirmwareControlType2.None || ControlType == FrescoFileUtilities.FirmwareControlType2.Link)
                    return AttributeClassification.None;
                else if (ControlType == FrescoFileUtilities.FirmwareControlType2.Scene)
                    return AttributeClassification.Intensity;
                else if (SwitchType == FrescoFileUtilities.FirmwareInputType.dalriRioDaylight)
                    return AttributeClassification.Intensity;
                else
                    return AttributeClassification.Any;
            }
        }

        /// <summary>
        /// ValidControlType, DefaultName and AttributeSettingType all depend on this value, but
        /// only SwitchType itself is announced.
        /// </summary>
        public FrescoFileUtilities.FirmwareInputType SwitchType
        {
            get { return switchType; }
            set
            {
                if (switchType == value)
                    return;

                switchType = value;
                NotifyPropertyChanged("SwitchType");
            }
        }

        /// <summary>
        /// A controller's own inputs leave the device out of their number; inputs on other devices
        /// include the device id. OnDeviceModelPropertyChanged re-announces this property.
        /// </summary>
        public HotelNumber Number
        {
            get
            {
                if (!Constants.IsController(parentDevice.HardwareType))
                    return new HotelNumber(parentDevice.NetworkId, parentDevice.ControllerId, parentDevice.DeviceId, (int)InputIndex);

                else
                    return new HotelNumber(parentDevice.NetworkId, parentDevice.ControllerId, (int)InputIndex);
            }
        }

        /// <summary>The input's id as a BACnet device inputs record (bacin.bin) holds it.</summary>
        public uint RawInputIndex { get; set; }

        /// <summary>A BACnet device's input: the object read, its type, and how it is watched.</summary>
        public uint BACnetObjectInstance { get; set; }
        /// <summary>
        /// These BACnet settings raise no notification, and neither SaveToXml, LoadFromXml nor
        /// IsEqual handles them.
        /// </summary>
        public FrescoFileUtilities.FirmwareBACnetObjectType BACnetAttributeType { get; set; }
        public FrescoFileUtilities.BACnetSubscriptionMode BACnetSubscriptionMode { get; set; }
        public uint BACnetPollingRate { get; set; }
        public byte BACnetThreshold { get; set; }
        public ushort BACnetCOVTimeout { get; set; }

        /// <summary>
        /// Backed by buttonTargetId and announced under the name ButtonTargetId, which is also its
        /// XML attribute; uint.MaxValue means that no target is set.
        /// </summary>
        public uint ObjectId
        {
            get { return buttonTargetId; }
            set
            {
                if (buttonTargetId == value)
                    return;

                buttonTargetId = value;
                NotifyPropertyChanged("ButtonTargetId");
            }
        }
        /// <summary>Hotel number (network.controller) of the controller whose script a Script control runs.</summary>
        public string ScriptControllerId
        {
            get { return scriptControllerId; }
            set
            {
                if (scriptControllerId == value)
                    return;

                scriptControllerId = value;
                NotifyPropertyChanged(nameof(ScriptControllerId));
            }
        }
        private string scriptControllerId;

        /// <summary>The script a Script control runs: the target id, as for the other control types.</summary>
        public uint ScriptNumber
        {
            get { return ObjectId; }
            set
            {
                // Setting the number through ObjectId raises ButtonTargetId first and then
                // ScriptNumber, while a change made through ObjectId directly raises only
                // ButtonTargetId.
                if (ObjectId == value)
                    return;

                ObjectId = value;
                NotifyPropertyChanged(nameof(ScriptNumber));
            }
        }

        /// <summary>Where the input sits: network, controller, bus, device and input index.</summary>
        public string HardwareAddress => $"{NetworkId}.{ControllerId}.{Bus}.{DeviceId}.{InputIndex}";

        /// <summary>Button stations' and BACnet devices' inputs choose what a press does.</summary>
        public bool HasButtonType => parentDevice.HardwareType == Constants.HardwareNodeType.Button_Station || parentDevice.HardwareType == Constants.HardwareNodeType.BACnetBusDevice;

        public bool HasBacnetThreshold { get; set; }

        /// <summary>Takes the input off what it controlled: no control, no target, no script.</summary>
        public void ClearAndReset()
        {
            // Each setter notifies only if its value actually changes. RoomId and the other
            // settings are kept.
            ControlType = FrescoFileUtilities.FirmwareControlType2.None;
            ObjectId = UInt32.MaxValue;
            ScriptControllerId = null;
        }

        /// <summary>
        /// Announced under EventRoomId, the same text that the XML attribute uses.
        /// </summary>
        public uint RoomId
        {
            get { return roomId; }
            set
            {
                if (roomId == value)
                    return;

                roomId = value;
                NotifyPropertyChanged(EventRoomId);
            }
        }
        public Constants.OccupancyTimeout OccupancyTimeout
        {
            get { return occupancyTimeout; }
            set
            {
                // Zero is replaced by TenMin before the equality check, so setting 0 on an input
                // already at TenMin raises nothing.
                if (value == 0)
                {
                    value = Constants.OccupancyTimeout.TenMin;
                }

                if (occupancyTimeout == value)
                    return;
                occupancyTimeout = value;
                NotifyPropertyChanged("OccupancyTimeout");
             }
        }
        /// <summary>
        /// There is no range check here; LoadFromXml accepts any ushort.
        /// </summary>
        public ushort TimeoutInMinutes
        {
            get { return timeoutInMinutes; }
            set
            {
                if (timeoutInMinutes == value)
                    return;

                timeoutInMinutes = value;
                NotifyPropertyChanged("TimeoutInMinutes");
            }
        }
        public byte WarnTime
        {
            get
            {
                return warnTime;
            }
            set
            {
                if (warnTime != value)
                {
                    warnTime = value;
                    NotifyPropertyChanged("WarnTime");
                }
            }
        }
        public FrescoFileUtilities.FirmwareLEDBehavior LEDBehavior
        {
            get
            {
                return ledBehavior;
            }
            set
            {
                if (ledBehavior != value)
                {
                    ledBehavior = value;
                    NotifyPropertyChanged("LEDBehavior");
                }
            }
        }
        public bool DimWarn
        {
            get
            {
                return dimWarn;
            }
            set
            {
                if (dimWarn != value)
                {
                    dimWarn = value;
                    NotifyPropertyChanged("DimWarn");
                }
            }
        }
        /// <summary>How the timeout warns: DimWarn under the name the controller files use.</summary>
        public WarningType WarningType
        {
            // Only Dim and Blink are told apart: setting any value other than Dim turns dimming
            // off.
            get { return DimWarn ? WarningType.Dim : WarningType.Blink; }
            set { DimWarn = value == WarningType.Dim; }
        }
        /// <summary>
        /// The value is not checked against ValidControlType, so callers are expected to choose
        /// from that list.
        /// </summary>
        public FrescoFileUtilities.FirmwareControlType2 ControlType
        {
            get { return controlType; }
            set
            {
                if (controlType == value)
                    return;

                controlType = value;
                NotifyPropertyChanged("ControlType");
            }
        }

        public FirmwareButtonType2 ButtonType
        {
            get { return buttonType; }
            set
            {
                if (buttonType == value)
                    return;

                buttonType = value;
                NotifyPropertyChanged("ButtonType");

            }

        }

        /// <summary>
        /// A new list is built on every read. dalriRioScene allows only None. dalriRioDaylight allows
        /// None, Scene and Channel. dalriRioOccupancySensor adds Group and Zone. All other types also
        /// add Link.
        /// </summary>
        public List<FrescoFileUtilities.FirmwareControlType2> ValidControlType
        {
            get
            {
                List<FrescoFileUtilities.FirmwareControlType2> validTypes = new List<FrescoFileUtilities.FirmwareControlType2>();
                validTypes.Add(FrescoFileUtilities.FirmwareControlType2.None);

                // A list is built fresh on each read, so changes made to a returned list do not
                // affect the input.
                if (switchType == FrescoFileUtilities.FirmwareInputType.dalriRioScene)
                    return validTypes;
                
                validTypes.Add(FrescoFileUtilities.FirmwareControlType2.Scene);
                validTypes.Add(FrescoFileUtilities.FirmwareControlType2.Channel);
                // For example, an occupancy sensor gets None, Scene, Channel, Group and Zone,
                // while a controller Input gets the same types with Link placed before Group.
                if (switchType != FrescoFileUtilities.FirmwareInputType.dalriRioOccupancySensor && switchType != FrescoFileUtilities.FirmwareInputType.dalriRioDaylight)
                {
                    validTypes.Add(FrescoFileUtilities.FirmwareControlType2.Link);
                }

                if (switchType != FrescoFileUtilities.FirmwareInputType.dalriRioDaylight)
                {
                    validTypes.Add(FrescoFileUtilities.FirmwareControlType2.Group);
                    validTypes.Add(FrescoFileUtilities.FirmwareControlType2.Zone);
                }

                return validTypes;
            }
        }

        public FrescoFileUtilities.FirmwareControlAttributeType ControlAttributeType
        {
            get { return controlAttributeType; }
            set
            {
                if (controlAttributeType == value)
                    return;

                // A numeric value outside the enum is stored as Intensity. Once the value differs
                // from the current one, a notification is raised in either case.
                if (Enum.IsDefined(typeof(FrescoFileUtilities.FirmwareControlAttributeType), value))
                {
                    controlAttributeType = value;
                }
                else
                {
                    controlAttributeType = FrescoFileUtilities.FirmwareControlAttributeType.Intensity;
                }

                NotifyPropertyChanged("ControlAttributeType");
            }
        }

        /// <summary>
        /// Link and Scene count as set whatever ControlAttributeType holds; any other control
        /// counts as set only when its attribute is not None.
        /// </summary>
        public Boolean AttributeSet
        {
            get
            {
                if (ControlType == FrescoFileUtilities.FirmwareControlType2.Link ||
                    ControlType == FrescoFileUtilities.FirmwareControlType2.Scene)
                {
                    return true;
                }

                if (ControlAttributeType != FrescoFileUtilities.FirmwareControlAttributeType.None)
                {
                    return true;
                }

                return false;
            }

        }

        public Constants.OccupancyModes OccupancyMode
        {
            get { return occupancyMode; }
            set
            {
                if (occupancyMode == value)
                    return;

                if ((byte)value < 0 || (byte)value > Enum.GetNames(typeof(Constants.OccupancyModes)).Length)
                {
                    occupancyMode = Constants.OccupancyModes.OCC_ACTION_AUTO_ON;
                }
                else
                {
                    occupancyMode = value;
                }
                NotifyPropertyChanged("OccupancyMode");
            }
        }

        public FrescoFileUtilities.DalriRioPhotocellSetPoint Setpoint
        {
            get { return setpoint; }
            set
            {
                if (setpoint == value)
                    return;

                // Zero becomes Five after the equality check, so setting 0 while already at Five
                // still raises a notification, unlike OccupancyTimeout.
                if ((byte)value == 0)
                {
                    setpoint = FrescoFileUtilities.DalriRioPhotocellSetPoint.Five;
                }
                else
                {
                    setpoint = value;
                }

                NotifyPropertyChanged("Setpoint");
            }
        }


        public FrescoFileUtilities.DalriRioMicrophonics Microphonics
        {
            get { return microphonics; }
            set
            {
                if (microphonics == value)
                    return;

                // As with Setpoint, zero becomes Normal after the equality check.
                if ((byte)value == 0)
                {
                    microphonics = FrescoFileUtilities.DalriRioMicrophonics.Normal;
                }
                else
                {
                    microphonics = value;
                }

                NotifyPropertyChanged("Microphonics");
            }
        }


        public FrescoFileUtilities.DalriRioMicrophonicsGracePeriod MicrophonicsGracePeriod
        {
            get { return microphonicsGracePeriod; }
            set
            {
                if (microphonicsGracePeriod == value)
                    return;

                if ((byte)value == 0)
                {
                    microphonicsGracePeriod = FrescoFileUtilities.DalriRioMicrophonicsGracePeriod.Zero;
                }
                else
                {
                    microphonicsGracePeriod = value;
                }

                NotifyPropertyChanged("MicrophonicsGracePeriod");
            }
        }

        public byte OccSensitivity
        {
            get { return occSensitivity; }
            set
            {
                if (occSensitivity == value)
                    return;

                occSensitivity = value;
                NotifyPropertyChanged("OccSensitivity");
            }
        }

        public byte Backlight
        {
            get { return backlight; }
            set
            {
                if (backlight == value)
                    return;

                backlight = value;
                NotifyPropertyChanged("Backlight");
            }
        }
        #endregion

        /// <summary>
        /// Returns false for null or for a different runtime type. The parent is compared by
        /// reference, and then a fixed list of settings is compared. Name, both byte arrays and the
        /// BACnet settings are not part of that list, so inputs that differ only in those count as
        /// equal.
        /// </summary>
        public bool IsEqual(Object value)
        {
            if (value == null)
                return false;

            if (value.GetType() != GetType())
                return false;

            InputViewModel input = (InputViewModel)value;
            if ( parentDevice == input.parentDevice &&
                FileVersion.Equals(input.FileVersion) &&
                SwitchType == input.SwitchType &&
                InputIndex == input.InputIndex &&
                HasTimeout == input.HasTimeout &&
                HasSetpoint == input.HasSetpoint &&
                HasMicrophonics == input.HasMicrophonics &&
                HasMicrophonicsGracePeriod == input.HasMicrophonicsGracePeriod &&
                ControlType == input.ControlType &&
                ButtonType == input.ButtonType &&
                ControlAttributeType == input.ControlAttributeType &&
                OccupancyMode == input.occupancyMode &&
                Setpoint == input.Setpoint &&
                Microphonics == input.Microphonics &&
                MicrophonicsGracePeriod == input.MicrophonicsGracePeriod &&
                OccSensitivity == input.occSensitivity &&
                Backlight == input.Backlight &&
                ObjectId == input.ObjectId &&
                ScriptControllerId == input.ScriptControllerId &&
                RoomId == input.RoomId &&
                OccupancyTimeout == input.OccupancyTimeout &&
                TimeoutInMinutes == input.TimeoutInMinutes &&
                WarnTime == input.WarnTime &&
                LEDBehavior == input.LEDBehavior &&
                DimWarn == input.DimWarn)
            {
                return true;
            }

            return false;
        }

        public void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement(XmlNodeName);
            // Always write as the latest version
            writer.WriteAttributeString("Version", Convert.ToString(InputViewModel.CurrentVersion));

            // The getter falls back to DefaultName, so an input without a name of its own saves
            // its default name text.
            if (Name != null)
                writer.WriteAttributeString("Name", Name.Trim('\0'));
            if (NameUndefinedData != null)
                writer.WriteAttributeString("NameUndefinedData", Convert.ToBase64String(NameUndefinedData));

            // Invalid is left out, so on loading the object keeps whatever switch type it already
            // has.
            if (SwitchType != FrescoFileUtilities.FirmwareInputType.Invalid)
                writer.WriteAttributeString("SwitchType", SwitchType.ToString());

            writer.WriteAttributeString("InputIndex", InputIndex.ToString());
            writer.WriteAttributeString("HasTimeout", HasTimeout.ToString());
            writer.WriteAttributeString("HasSetpoint", HasSetpoint.ToString());
            writer.WriteAttributeString("HasMicrophonics", HasMicrophonics.ToString());
            writer.WriteAttributeString("HasMicrophonicsGracePeriod", HasMicrophonicsGracePeriod.ToString());
            // ObjectId at uint.MaxValue means no target is set, and no timeout is written in
            // that case. Occupancy sensors save the enum name, and other inputs save plain
            // minutes.
            if (HasTimeout && ObjectId != uint.MaxValue)
            {
                if (SwitchType == FrescoFileUtilities.FirmwareInputType.dalriRioOccupancySensor)
                {
                    writer.WriteAttributeString("Timeout", OccupancyTimeout.ToString());
                }
                else
                {
                    writer.WriteAttributeString("TimeoutInMinutes", TimeoutInMinutes.ToString());
                }
            }
            writer.WriteAttributeString("WarnTime", WarnTime.ToString());
            writer.WriteAttributeString("LEDBehavior", LEDBehavior.ToString());
            writer.WriteAttributeString("DimWarn", DimWarn.ToString());
            // ObjectId is written under the name ButtonTargetId, the name that LoadFromXml reads
            // back.
            writer.WriteAttributeString("ButtonTargetId", ObjectId.ToString());
            if (ScriptControllerId != null)
                writer.WriteAttributeString("ScriptControllerId", ScriptControllerId);
            writer.WriteAttributeString(EventRoomId, RoomId.ToString());
            // A None control type or a None attribute is left out, and loading then keeps the
            // object's current values for them.
            if (controlType != FrescoFileUtilities.FirmwareControlType2.None)
                writer.WriteAttributeString("ControlType", ControlType.ToString());
            writer.WriteAttributeString("ButtonType", ButtonType.ToString());
            if (controlAttributeType != FrescoFileUtilities.FirmwareControlAttributeType.None)
                writer.WriteAttributeString("ControlAttributeType", ControlAttributeType.ToString());
            writer.WriteAttributeString("OccAction", OccupancyMode.ToString());
            // Each photocell setting is written only when the input has that capability.
            if (HasSetpoint)
                writer.WriteAttributeString("Setpoint", Setpoint.ToString());
            if (HasMicrophonics)
                writer.WriteAttributeString("Microphonics", Microphonics.ToString());
            if (HasMicrophonicsGracePeriod)
                writer.WriteAttributeString("MicrophonicsGracePeriod", MicrophonicsGracePeriod.ToString());
            writer.WriteAttributeString("OccSensitivity", OccSensitivity.ToString());
            writer.WriteAttributeString("Backlight", Backlight.ToString());

            if (UndefinedData != null)
            {
                writer.WriteAttributeString("UndefinedData", Convert.ToBase64String(UndefinedData));
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns false, after reporting through ErrorHandler, only when the version cannot be
        /// read or is newer than CurrentVersion. Parse errors in later attributes are not caught
        /// here, apart from the two blocks around ButtonActionType and ControlAttributeType. An
        /// attribute that is absent leaves its property unchanged.
        /// </summary>
        public bool LoadFromXml(XmlNode xmlNode)
        {
            double version;
            try
            {
                // Without a Version attribute, the FileVersion already held is parsed instead.
                // Text that is not a number falls into the catch and the load fails.
                if (xmlNode.Attributes["Version"] != null)
                    FileVersion = xmlNode.Attributes["Version"].Value;
                version = Convert.ToDouble(FileVersion);
                // The cast drops any fraction, so version 2.5 passes as 2 and version 3 is
                // rejected.
                if ((uint)version > InputViewModel.CurrentVersion)
                {
                    ErrorHandler.ErrorMessage("This version of Fresco Studio is not compatible with this project, please upgrade." + "  Current project version that can be read:" + InputViewModel.CurrentVersion +
                        "Received : " + version, ErrorTypes.IncompatibleVersion, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
                    return false;
                }

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorMessage("Error loading project file.", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, e, TraceEventType.Error);
                return false;
            }

            // Name is set before SwitchType and InputIndex are loaded, so its comparison with
            // DefaultName uses the values the object had before loading.
            if (xmlNode.Attributes["Name"] != null)
                Name = xmlNode.Attributes["Name"].Value;
            if (xmlNode.Attributes["NameUndefinedData"] != null)
                NameUndefinedData = Convert.FromBase64String(xmlNode.Attributes["NameUndefinedData"].Value);

            if (xmlNode.Attributes["SwitchType"] != null)
                SwitchType = (FrescoFileUtilities.FirmwareInputType)Enum.Parse(typeof(FrescoFileUtilities.FirmwareInputType), xmlNode.Attributes["SwitchType"].Value);

            if (xmlNode.Attributes["InputIndex"] != null)
                InputIndex = Convert.ToUInt32(xmlNode.Attributes["InputIndex"].Value);
            if (xmlNode.Attributes["HasTimeout"] != null)
                HasTimeout = Convert.ToBoolean(xmlNode.Attributes["HasTimeout"].Value);
            if (xmlNode.Attributes["HasSetpoint"] != null)
                HasSetpoint = Convert.ToBoolean(xmlNode.Attributes["HasSetpoint"].Value);
            if (xmlNode.Attributes["HasMicrophonics"] != null)
                HasMicrophonics = Convert.ToBoolean(xmlNode.Attributes["HasMicrophonics"].Value);
            if (xmlNode.Attributes["HasMicrophonicsGracePeriod"] != null)
                HasMicrophonicsGracePeriod = Convert.ToBoolean(xmlNode.Attributes["HasMicrophonicsGracePeriod"].Value);
            if (xmlNode.Attributes["ButtonTargetId"] != null)
                ObjectId = Convert.ToUInt32(xmlNode.Attributes["ButtonTargetId"].Value);
            if (xmlNode.Attributes["ScriptControllerId"] != null)
                ScriptControllerId = xmlNode.Attributes["ScriptControllerId"].Value;
            if (xmlNode.Attributes["RoomId"] != null)
                RoomId = Convert.ToUInt32(xmlNode.Attributes["RoomId"].Value);

            // Loading from Version 1.
            if (version == 1 && SwitchType != FrescoFileUtilities.FirmwareInputType.dalriRioOccupancySensor)
            {
                //version one uses an occ sensor-only enum to read "timeout", so skip it if it's not an occ sensor
                if (xmlNode.Attributes["Timeout"] != null)
                {
                    if (xmlNode.Attributes["Timeout"].Value == "None")
                    {
                        TimeoutInMinutes = 0;
                    }
                    else
                    {
                        // Occupancy enum steps are turned into whole minutes, rounded up:
                        // FifteenSeconds and HalfMin give 1, TwoHalfMin gives 3, SevenHalfMin 8
                        // and TwelveHalfMin 13. None and unlisted names give 0. A TimeoutInMinutes
                        // attribute, read afterwards, replaces the converted value.
                        switch ((Constants.OccupancyTimeout)Enum.Parse(typeof(Constants.OccupancyTimeout), xmlNode.Attributes["Timeout"].Value))
                        {
                            case Constants.OccupancyTimeout.FifteenMin:
                                TimeoutInMinutes = 15;
                                break;
                            case Constants.OccupancyTimeout.FifteenSeconds:
                                TimeoutInMinutes = 1;
                                break;
                            case Constants.OccupancyTimeout.FiveMinute:
                                TimeoutInMinutes = 5;
                                break;
                            case Constants.OccupancyTimeout.FortyFiveMin:
                                TimeoutInMinutes = 45;
                                break;
                            case Constants.OccupancyTimeout.HalfMin:
                                TimeoutInMinutes = 1;
                                break;
                            case Constants.OccupancyTimeout.OneHourFifteenMin:
                                TimeoutInMinutes = 75;
                                break;
                            case Constants.OccupancyTimeout.OneHourFortyFiveMin:
                                TimeoutInMinutes = 105;
                                break;
                            case Constants.OccupancyTimeout.OneHourThirtyMin:
                                TimeoutInMinutes = 90;
                                break;
                            case Constants.OccupancyTimeout.SevenHalfMin:
                                TimeoutInMinutes = 8;
                                break;
                            case Constants.OccupancyTimeout.SeventeenHalfMin:
                                TimeoutInMinutes = 18;
                                break;
                            case Constants.OccupancyTimeout.SixtyMin:
                                TimeoutInMinutes = 60;
                                break;
                            case Constants.OccupancyTimeout.TenMin:
                                TimeoutInMinutes = 10;
                                break;
                            case Constants.OccupancyTimeout.ThirytMin:
                                TimeoutInMinutes = 30;
                                break;
                            case Constants.OccupancyTimeout.TwelveHalfMin:
                                TimeoutInMinutes = 13;
                                break;
                            case Constants.OccupancyTimeout.TwentyMin:
                                TimeoutInMinutes = 20;
                                break;
                            case Constants.OccupancyTimeout.TwoHalfMin:
                                TimeoutInMinutes = 3;
                                break;
                            case Constants.OccupancyTimeout.TwoHours:
                                TimeoutInMinutes = 120;
                                break;
                            default:
                                TimeoutInMinutes = 0;
                                break;
                        }
                    }
                }
            }
            else
            {
                //NCC 6.4.0 and 6.5.0 write out the "Timeout" attribute using an enum containing all the time values common to both dalriRio Branch
                //and Occupancy Sensors.  Keep this here for backwards-compatibility. 
                if (xmlNode.Attributes["Timeout"] != null)
                {  
                    // None is read as TenMin, the same default that the OccupancyTimeout setter
                    // applies to zero.
                    if (xmlNode.Attributes["Timeout"].Value == "None")
                    {
                        OccupancyTimeout = Constants.OccupancyTimeout.TenMin;
                    }
                    else
                    {
                        OccupancyTimeout = (Constants.OccupancyTimeout)Enum.Parse(typeof(Constants.OccupancyTimeout), xmlNode.Attributes["Timeout"].Value);
                    }
                }

            }

            //All NCC/FS versions starting with 6.4.0 write out the "TimeoutInMinutes" attribute, and include all bytes
            //to support the increased number of amount of time values for dalriRio Branch Devices.
            if (xmlNode.Attributes["TimeoutInMinutes"] != null)  
                TimeoutInMinutes = Convert.ToUInt16(xmlNode.Attributes["TimeoutInMinutes"].Value);
                        
            if (xmlNode.Attributes["WarnTime"] != null)
                WarnTime = Convert.ToByte(xmlNode.Attributes["WarnTime"].Value);
            if (xmlNode.Attributes["LEDBehavior"] != null)
                LEDBehavior = (FrescoFileUtilities.FirmwareLEDBehavior)Enum.Parse(typeof(FrescoFileUtilities.FirmwareLEDBehavior), xmlNode.Attributes["LEDBehavior"].Value);
            // bool.ToString writes "True" and "False", and XmlConvert accepts only the lowercase
            // forms (or 1 and 0), so the text is lowered first.
            if (xmlNode.Attributes["DimWarn"] != null)
                DimWarn = XmlConvert.ToBoolean(xmlNode.Attributes["DimWarn"].Value.ToLower());

            //For firmware 2.4, the string output from the ButtonActionType attribute is an enum in the range 0-7.  We will also support
            //lower case String inputs for earlier firmware that contain only 3 possible types.
            if (xmlNode.Attributes["ButtonActionType"] != null)
            {
                // Both values are reset first, so a value matching no case leaves the input at
                // None with attribute None. A ControlType or ControlAttributeType attribute read
                // further down overrides what this block sets.
                ControlType = FrescoFileUtilities.FirmwareControlType2.None;
                ControlAttributeType = FrescoFileUtilities.FirmwareControlAttributeType.None;
                try
                {
                    switch ((FrescoFileUtilities.FirmwareControlType1)Enum.Parse(typeof(FrescoFileUtilities.FirmwareControlType1), xmlNode.Attributes["ButtonActionType"].Value))
                    {
                        case FrescoFileUtilities.FirmwareControlType1.ChannelColorTemp:
                            ControlType = FrescoFileUtilities.FirmwareControlType2.Channel;
                            ControlAttributeType = FrescoFileUtilities.FirmwareControlAttributeType.ColorTemp;
                            break;
                        case FrescoFileUtilities.FirmwareControlType1.ChannelIntensity:
                            ControlType = FrescoFileUtilities.FirmwareControlType2.Channel;
                            ControlAttributeType = FrescoFileUtilities.FirmwareControlAttributeType.Intensity;
                            break;
                        case FrescoFileUtilities.FirmwareControlType1.GroupColorTemp:
                            ControlType = FrescoFileUtilities.FirmwareControlType2.Group;
                            ControlAttributeType = FrescoFileUtilities.FirmwareControlAttributeType.ColorTemp;
                            break;
                        case FrescoFileUtilities.FirmwareControlType1.GroupIntensity:
                            ControlType = FrescoFileUtilities.FirmwareControlType2.Group;
                            ControlAttributeType = FrescoFileUtilities.FirmwareControlAttributeType.Intensity;
                            break;
                        case FrescoFileUtilities.FirmwareControlType1.Link:
                            ControlType = FrescoFileUtilities.FirmwareControlType2.Link;
                            ControlAttributeType = FrescoFileUtilities.FirmwareControlAttributeType.None;
                            break;
                        case FrescoFileUtilities.FirmwareControlType1.Scene:
                            ControlType = FrescoFileUtilities.FirmwareControlType2.Scene;
                            ControlAttributeType = FrescoFileUtilities.FirmwareControlAttributeType.Intensity;
                            break;
                        case FrescoFileUtilities.FirmwareControlType1.ZoneColorTemp:
                            ControlType = FrescoFileUtilities.FirmwareControlType2.Zone;
                            ControlAttributeType = FrescoFileUtilities.FirmwareControlAttributeType.ColorTemp;
                            break;
                        case FrescoFileUtilities.FirmwareControlType1.ZoneIntensity:
                            ControlType = FrescoFileUtilities.FirmwareControlType2.Zone;
                            ControlAttributeType = FrescoFileUtilities.FirmwareControlAttributeType.Intensity;
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception)
                {
                    // Enum.Parse is case-sensitive here, so text such as "zone" fails above and is
                    // matched in this lowercase switch as Zone with Intensity.
                    switch (xmlNode.Attributes["ButtonActionType"].Value.ToLower())
                    {
                        case "zone":
                            ControlType = FrescoFileUtilities.FirmwareControlType2.Zone;
                            ControlAttributeType = FrescoFileUtilities.FirmwareControlAttributeType.Intensity;
                            break;
                        case "group":
                            ControlType = FrescoFileUtilities.FirmwareControlType2.Group;
                            ControlAttributeType = FrescoFileUtilities.FirmwareControlAttributeType.Intensity;
                            break;
                        case "channel":
                            ControlType = FrescoFileUtilities.FirmwareControlType2.Channel;
                            ControlAttributeType = FrescoFileUtilities.FirmwareControlAttributeType.Intensity;
                            break;
                        default:
                            break;
                    }
                }
            }
                
                //Once NCC can display both Attribute Type and Control Type, earlier NCC versions will read FS files as outlined below.  
                //While values will properly translate on the NCC side, they will be displayed incorrectly, but ignored and not affect the output control.
                //Input objects not included in the output control are not affected.

                if (xmlNode.Attributes["ControlType"] != null)
            ControlType = (FrescoFileUtilities.FirmwareControlType2)Enum.Parse(typeof(FrescoFileUtilities.FirmwareControlType2), xmlNode.Attributes["ControlType"].Value);
            if (xmlNode.Attributes["ButtonType"] != null)
                ButtonType = (FirmwareButtonType2)Enum.Parse(typeof(FirmwareButtonType2), xmlNode.Attributes["ButtonType"].Value);
            // This attribute overrides whatever ButtonActionType produced; a name that cannot be
            // parsed becomes Intensity.
            if (xmlNode.Attributes["ControlAttributeType"] != null)
            {
                try
                {

                    ControlAttributeType = (FrescoFileUtilities.FirmwareControlAttributeType)Enum.Parse(typeof(FrescoFileUtilities.FirmwareControlAttributeType), xmlNode.Attributes["ControlAttributeType"].Value);
                }
                catch (Exception)
                {
                    ControlAttributeType = FrescoFileUtilities.FirmwareControlAttributeType.Intensity;
                }
            }

            // These values pass through the setters, so a zero setpoint or microphonics value is
            // replaced by its default.
            if (xmlNode.Attributes["OccAction"] != null)
                OccupancyMode = (Constants.OccupancyModes)Enum.Parse(typeof(Constants.OccupancyModes), xmlNode.Attributes["OccAction"].Value);
            if (xmlNode.Attributes["Setpoint"] != null)
                Setpoint = (FrescoFileUtilities.DalriRioPhotocellSetPoint)Enum.Parse(typeof(FrescoFileUtilities.DalriRioPhotocellSetPoint), xmlNode.Attributes["Setpoint"].Value);
            if (xmlNode.Attributes["Microphonics"] != null)
                Microphonics = (FrescoFileUtilities.DalriRioMicrophonics)Enum.Parse(typeof(FrescoFileUtilities.DalriRioMicrophonics), xmlNode.Attributes["Microphonics"].Value);
            if (xmlNode.Attributes["MicrophonicsGracePeriod"] != null)
                MicrophonicsGracePeriod = (FrescoFileUtilities.DalriRioMicrophonicsGracePeriod)Enum.Parse(typeof(FrescoFileUtilities.DalriRioMicrophonicsGracePeriod), xmlNode.Attributes["MicrophonicsGracePeriod"].Value);
            if (xmlNode.Attributes["OccSensitivity"] != null)
                OccSensitivity = Convert.ToByte(xmlNode.Attributes["OccSensitivity"].Value);
            if (xmlNode.Attributes["Backlight"] != null)
                Backlight = Convert.ToByte(xmlNode.Attributes["Backlight"].Value);
            if (xmlNode.Attributes["UndefinedData"] != null)
            {
                UndefinedData = Convert.FromBase64String(xmlNode.Attributes["UndefinedData"].Value);
            }
            return true;
        }

        #region IComparable implementation
        /// <summary>
        /// A null argument sorts before this input. Otherwise inputs are ordered by network,
        /// controller, bus, device and then index, with each compared as a number, so index 3 comes
        /// before index 10 on the same device.
        /// </summary>
        public int CompareTo(InputViewModel otherInput)
        {
            if (otherInput == null)
            {
                return 1;
            }
            if (NetworkId != otherInput.NetworkId)
            {
                return NetworkId.CompareTo(otherInput.NetworkId);
            }
            if (ControllerId != otherInput.ControllerId)
            {
                return ControllerId.CompareTo(otherInput.ControllerId);
            }
            if (Bus != otherInput.Bus)
            {
                return Bus.CompareTo(otherInput.Bus);
            }
            if (DeviceId != otherInput.DeviceId)
            {
                return DeviceId.CompareTo(otherInput.DeviceId);
            }
            return InputIndex.CompareTo(otherInput.InputIndex);
        }
        #endregion

        /// <summary>
        /// The default empty name is the usual signal to WPF bindings that every property may have
        /// changed.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private void OnDeviceModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Number depends on the controller id, so its bindings are refreshed when the device
            // reports that change.
            if (e.PropertyName == "EVENT_CONTROLLER_ID_CHANGED")
            {
                NotifyPropertyChanged("Number");
            }
        }
        
        /// <summary>
        /// The result of AttributeSettingType: which attribute choices apply to the input's
        /// control.
        /// </summary>
        public enum AttributeClassification : int
        {
            None = 0,
            Intensity,
            Any,
        }
    }
}
