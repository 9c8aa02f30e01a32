/*
 * Holds the editable settings of one controller on top of ControllerModel: display options, IP and
 * BACnet network settings, start-of-day and daylight-saving timing, geographic data and user
 * accounts. Almost every setter returns early when the value is unchanged; otherwise it raises a
 * change notification carrying the old and new values, so bound views refresh only on real edits.
 * Several values are stored once and exposed through derived views. The BACnet ID and port fall
 * back to defaults while their stored value is 0, and minute counts are shown as 12-hour hour,
 * minute and AM/PM parts. SaveToXml and LoadFromXml round-trip the settings as attributes of one
 * XML element and hand the shared controller fields to the base class, while eight feature
 * switches also pack into and out of a single bit-flag word.
 */
using PC_Config_Software.App;
using System;
using PC_Config_Software.Utility;
using System.Xml;
using System.Collections.ObjectModel;
using PC_Config_Software.Model;
using System.Net;
using PC_Config_Software.Frescos.ViewModel;
using PC_Config_Software.User.Model;

using System.Diagnostics;
using System.Reflection;
using PC_Config_Software.LibraryLoaders;
using System.Linq;
using PC_Config_Software.HardwareModels;
using static PC_Config_Software.Utility.Constants;
using static PC_Config_Software.Utility.FrescoFileUtilities;
using static PC_Config_Software.HardwareModels.ControllerModel;

namespace PC_Config_Software.Frescos
{
    /// <summary>
    /// Builds on ControllerModel, whose members such as NetworkId, DeviceId, Updating, HotelNumber
    /// and NotifyPropertyChanged are used throughout this class without being declared in it.
    /// </summary>
    public class FrescoModel : ControllerModel
    {
        /// <summary>
        /// Name of the XML element that SaveToXml opens for this controller; it is public, so other
        /// code can use it to recognise these elements.
        /// </summary>
        public const string XmlNodeName = "fresco";

        /// <summary>
        /// FormattedBACnetPort reports this port whenever no port of its own has been stored, that
        /// is, while NativeBACnetPort is 0.
        /// </summary>
        const ushort DefaultBACnetPort = 47808;

        const double CurrentFileVersion = 0.001; // use to guard against file incompatibilities

        #region constructors
        /// <summary>
        /// Parameterless construction sets only the basic defaults. Unlike the library-node
        /// constructors, it leaves RoomNumber, EthernetCapable and the geographic location at their
        /// field defaults. DST and DSTActivationMode are assigned through their setters, so
        /// NotifyPropertyChanged is called during construction for DST, whose field starts false.
        /// </summary>
        public FrescoModel()
        {
            Name = "Lighting Controller";

            DeviceId = 0;

            HardwareType = HardwareNodeType.ZENROTROController;

            DST = true;
            DSTActivationMode = DSTActivationMode.On;
            UserAccounts = new UserCollection();
            Bluetooth = false;
        }

        /// <summary>
        /// Builds a controller from a library entry: the base constructor gets the node, then
        /// EthernetCapable is copied from it and RoomNumber starts at 1. SetDefaultLocation
        /// receives the new object before the DST settings are assigned, so the later DST and
        /// DSTActivationMode assignments win over anything it sets for them.
        /// </summary>
        public FrescoModel(ControllerLibraryNode controllerLibraryNode) : base (controllerLibraryNode)
        {
            Name = "Lighting Controller";

            DeviceId = 0;

            HardwareType = HardwareNodeType.ZENROTROController;

            GeoLocationsViewModel.SetDefaultLocation(this);

            DST = true;
            DSTActivationMode = DSTActivationMode.On;
                        
            EthernetCapable = controllerLibraryNode.EthernetCapable;

            RoomNumber = 1;
            UserAccounts = new UserCollection();
            Bluetooth = false;
        }

        /// <summary>
        /// Same as the single-argument library-node constructor, but the system data is also passed
        /// to the base, and the displayed input and output counts start at 0.
        /// </summary>
        public FrescoModel(ControllerLibraryNode controllerLibraryNode, SystemDataModel systemData) : base(controllerLibraryNode, systemData)
        {
            Name = "Lighting Controller";

            DeviceId = 0;

            HardwareType = HardwareNodeType.ZENROTROController;

            GeoLocationsViewModel.SetDefaultLocation(this);

            DST = true;
            DSTActivationMode = DSTActivationMode.On;

            EthernetCapable = controllerLibraryNode.EthernetCapable;

            RoomNumber = 1;
            UserAccounts = new UserCollection();
            Bluetooth = false;

            NumberOfInputsToDisplay = 0;
            NumberOfOutputsToDisplay = 0;
        }

        #endregion

        #region getter setters

        /// <summary>
        /// Every simple property below follows one pattern. An equal value returns with no
        /// notification; otherwise the old value is read, the field is stored, and
        /// NotifyPropertyChanged gets the name plus the old and new values. Value types compare
        /// with ==, while the reference-typed ones (IPAddress, UserCollection, FixedLengthString,
        /// byte[]) go through object.Equals.
        /// </summary>
        private uint _roomNumber;
        public uint RoomNumber
        {
            get { return _roomNumber; }
            set
            {
                if ((_roomNumber) == value)
                    return;

                var oldValue = RoomNumber;
                _roomNumber = value;
                var newValue = RoomNumber;
                NotifyPropertyChanged(nameof(RoomNumber), oldValue, newValue);
            }
        }

                     

        private byte _areaNumber;
        public byte AreaNumber
        {
            get { return _areaNumber; }
            set
            {
                if ((_areaNumber) == value)
                    return;

                var oldValue = AreaNumber;                
                _areaNumber = value;
                var newValue = AreaNumber;
                NotifyPropertyChanged(nameof(AreaNumber), oldValue, newValue);
            }
        }

        /// <summary>
        /// Starts false. The library-node constructors copy it from the node, and LoadFromXml
        /// replaces it only when the file carries the attribute.
        /// </summary>
        private bool _EthernetCapable;
        public bool EthernetCapable
        {
            get { return _EthernetCapable; }
            set
            {
                if ((_EthernetCapable) == value)
                    return;

                var oldValue = EthernetCapable;
                _EthernetCapable = value;
                var newValue = EthernetCapable;
                NotifyPropertyChanged(nameof(EthernetCapable), oldValue, newValue);
            }
        }

        /// <summary>
        /// LogoEnabled and StartWithLightsOn start true, while the other six feature switches start
        /// false. All eight are packed into bit flags by GetBinaryAttributeFlags and restored by
        /// ParseBinaryAttributeFlags.
        /// </summary>
        private bool _logoEnabled = true;
        public bool LogoEnabled
        {
            get { return _logoEnabled; }
            set
            {
                if ((_logoEnabled) == value)
                    return;

                var oldValue = LogoEnabled;                
                _logoEnabled = value;
                var newValue = LogoEnabled;
                NotifyPropertyChanged(nameof(LogoEnabled), oldValue, newValue);
            }
        }

        private bool _startWithLightsOn = true;
        public bool StartWithLightsOn
        {
            get { return _startWithLightsOn; }
            set
            {
                if ((_startWithLightsOn) == value)
                    return;

                var oldValue = StartWithLightsOn;                
                _startWithLightsOn = value;
                var newValue = StartWithLightsOn;
                NotifyPropertyChanged(nameof(StartWithLightsOn), oldValue, newValue);
            }
        }

        private bool _climate;
        public bool Climate
        {
            get { return _climate; }
            set
            {
                if ((_climate) == value)
                    return;

                var oldValue = Climate;                
                _climate = value;
                var newValue = Climate;
                NotifyPropertyChanged(nameof(Climate), oldValue, newValue);
            }
        }

        private bool _displayLightButton;
        public bool DisplayLightButton
        {
            get { return _displayLightButton; }
            set
            {
                if ((_displayLightButton) == value)
                    return;

                var oldValue = DisplayLightButton;                
                _displayLightButton = value;
                var newValue = DisplayLightButton;
                NotifyPropertyChanged(nameof(DisplayLightButton), oldValue, newValue);
            }
        }

        private bool _roomLink;
        public bool RoomLink
        {
            get { return _roomLink; }
            set
            {
                if ((_roomLink) == value)
                    return;

                var oldValue = RoomLink;                
                _roomLink = value;
                var newValue = RoomLink;
                NotifyPropertyChanged(nameof(RoomLink), oldValue, newValue);
            }
        }

        private bool _shades;
        public bool Shades
        {
            get { return _shades; }
            set
            {
                if ((_shades) == value)
                    return;

                var oldValue = Shades;                
                _shades = value;
                var newValue = Shades;
                NotifyPropertyChanged(nameof(Shades), oldValue, newValue);
            }
        }

        private bool _av;
        public bool AV
        {
            get { return _av; }
            set
            {
                if ((_av) == value)
                    return;

                var oldValue = AV;                
                _av = value;
                var newValue = AV;
                NotifyPropertyChanged(nameof(AV), oldValue, newValue);
            }
        }

        private bool _DST;
        public bool DST
        {
            get { return _DST; }
            set
            {
                if ((_DST) == value)
                    return;

                var oldValue = DST;                
                _DST = value;
                var newValue = DST;
                NotifyPropertyChanged(nameof(DST), oldValue, newValue);
            }
        }

        /// <summary>The designer's notes on the controller (the editor's Notes box).</summary>
        public string Notes { get; set; } = string.Empty;

        private bool _Bluetooth;
        public bool Bluetooth
        {
            get { return _Bluetooth; }
            set
            {
                if ((_Bluetooth) == value)
                    return;

                var oldValue = Bluetooth;                
                _Bluetooth = value;
                var newValue = Bluetooth;
                NotifyPropertyChanged(nameof(Bluetooth), oldValue, newValue);
            }
        }

        /// <summary>
        /// BrightnessLevel, DimnessLevel and ProximityThreshold treat -1 as not set: SaveToXml
        /// omits the attribute for -1, and loading a file without the attribute keeps the current
        /// value, which is the field default on a fresh object.
        /// </summary>
        private int _brightnessLevel = 80; // default to 80
        public int BrightnessLevel
        {
            get { return _brightnessLevel; }
            set
            {
                if ((_brightnessLevel) == value)
                    return;

                var oldValue = BrightnessLevel;                
                _brightnessLevel = value;
                var newValue = BrightnessLevel;
                NotifyPropertyChanged(nameof(BrightnessLevel), oldValue, newValue);
            }
        }

        private int _dimnessLevel = 9; // default 9
        public int DimnessLevel
        {
            get { return _dimnessLevel; }
            set
            {
                if ((_dimnessLevel) == value)
                    return;

                var oldValue = DimnessLevel;                
                _dimnessLevel = value;
                var newValue = DimnessLevel;
                NotifyPropertyChanged(nameof(DimnessLevel), oldValue, newValue);
            }
        }

        private uint _activityTimeout = 300;
        public uint ActivityTimeout
        {
            get { return _activityTimeout; }
            set
            {
                if ((_activityTimeout) == value)
                    return;

                var oldValue = ActivityTimeout;                
                _activityTimeout = value;
                var newValue = ActivityTimeout;
                NotifyPropertyChanged(nameof(ActivityTimeout), oldValue, newValue);
            }
        }

        private uint _screenTimeoutToDim = 60;
        public uint ScreenTimeoutToDim
        {
            get { return _screenTimeoutToDim; }
            set
            {
                if ((_screenTimeoutToDim) == value)
                    return;

                var oldValue = ScreenTimeoutToDim;                
                _screenTimeoutToDim = value;
                var newValue = ScreenTimeoutToDim;
                NotifyPropertyChanged(nameof(ScreenTimeoutToDim), oldValue, newValue);
            }
        }

        private uint _screenTimeoutToOff = 0;
        public uint ScreenTimeoutToOff
        {
            get { return _screenTimeoutToOff; }
            set
            {
                if ((_screenTimeoutToOff) == value)
                    return;

                var oldValue = ScreenTimeoutToOff;                
                _screenTimeoutToOff = value;
                var newValue = ScreenTimeoutToOff;
                NotifyPropertyChanged(nameof(ScreenTimeoutToOff), oldValue, newValue);
            }
        }

        private int _proximityThreshold = 15; // default 15
        public int ProximityThreshold
        {
            get { return _proximityThreshold; }
            set
            {
                if ((_proximityThreshold) == value)
                    return;

                var oldValue = ProximityThreshold;                
                _proximityThreshold = value;
                var newValue = ProximityThreshold;
                NotifyPropertyChanged(nameof(ProximityThreshold), oldValue, newValue);
            }
        }

        /// <summary>
        /// Loaded from the enum's name text, matched case-insensitively; SaveToXml writes the name
        /// produced by ToString.
        /// </summary>
        private FirmwareDMXSpeed _DMXSpeed;
        public FirmwareDMXSpeed DMXSpeed
        {
            get { return _DMXSpeed; }
            set
            {
                if ((_DMXSpeed) == value)
                    return;

                var oldValue = DMXSpeed;                
                _DMXSpeed = value;
                var newValue = DMXSpeed;
                NotifyPropertyChanged(nameof(DMXSpeed), oldValue, newValue);
            }
        }



        /// <summary>
        /// The collection reference is compared with Equals. LoadFromXml fills the existing
        /// instance rather than assigning a new one, so loading users never goes through this
        /// setter.
        /// </summary>
        private UserCollection _UserAccounts;
        public UserCollection UserAccounts
        {
            get { return _UserAccounts; }
            set
            {
                if (Equals(_UserAccounts, value))
                    return;

                var oldValue = UserAccounts;                
                _UserAccounts = value;
                var newValue = UserAccounts;
                NotifyPropertyChanged<UserCollection>(nameof(UserAccounts), oldValue, newValue);
            }
        }

        /// <summary>
        /// Id and FormattedName are read-only aliases of the base members HotelNumber and
        /// NameAndHotel, and they raise no notifications of their own.
        /// </summary>
        public string Id
        {
            get { return base.HotelNumber; }
        }


        public string FormattedName
        {
            get { return NameAndHotel; }
        }



        // Network Settings
        private FirmwareIPType _IPType = FirmwareIPType.DHCP;
        public FirmwareIPType IPType
        {
            get { return _IPType; }
            set
            {
                if ((_IPType) == value)
                    return;

                var oldValue = IPType;                
                _IPType = value;
                var newValue = IPType;
                NotifyPropertyChanged(nameof(IPType), oldValue, newValue);
            }
        }

        private IPAddress _IP = new IPAddress(new byte[] { 192, 168, 0, 10 });
        public IPAddress IP
        {
            get { return _IP; }
            set
            {
                if (Equals(_IP, value))
                    return;

                var oldValue = IP;                
                _IP = value;
                var newValue = IP;
                NotifyPropertyChanged<IPAddress>(nameof(IP), oldValue, newValue);
            }
        }

        private IPAddress _DefaultGateway = new IPAddress(new byte[] { 192, 168, 0, 1 });
        public IPAddress DefaultGateway
        {
            get { return _DefaultGateway; }
            set
            {
                if (Equals(_DefaultGateway, value))
                    return;

                var oldValue = DefaultGateway;                
                _DefaultGateway = value;
                var newValue = DefaultGateway;
                NotifyPropertyChanged<IPAddress>(nameof(DefaultGateway), oldValue, newValue);
            }
        }

        private IPAddress _IPSubnet = new IPAddress(new byte[] { 255, 255, 255, 0 });
        public IPAddress IPSubnet
        {
            get { return _IPSubnet; }
            set
            {
                if (Equals(_IPSubnet, value))
                    return;

                var oldValue = IPSubnet;                
                _IPSubnet = value;
                var newValue = IPSubnet;
                NotifyPropertyChanged<IPAddress>(nameof(IPSubnet), oldValue, newValue);
            }
        }

        private IPAddress _IPBroadcast = new IPAddress(new byte[] { 192, 168, 0, 255 });
        public IPAddress IPBroadcast
        {
            get { return _IPBroadcast; }
            set
            {
                if (Equals(_IPBroadcast, value))
                    return;

                var oldValue = IPBroadcast;                
                _IPBroadcast = value;
                var newValue = IPBroadcast;
                NotifyPropertyChanged<IPAddress>(nameof(IPBroadcast), oldValue, newValue);
            }
        }

        /// <summary>
        /// Reports the BACnet device ID. While nothing is stored (NativeBACnetID is 0), it is 42000
        /// plus the network ID, so network ID 5 gives 42005, and the value follows later network ID
        /// changes. A non-zero stored ID is returned as is.
        /// </summary>
        public uint FormattedBACnetID
        {
            get
            {
                if (NativeBACnetID == 0)
                {
                    //Default formatted ID to 42000 + network ID, unless ID is specifically set to the same.
                    return Convert.ToUInt32(42000 + NetworkId);
                }
                else
                {
                    return NativeBACnetID;
                }
            }
            // Stores a new ID only when three things hold: it differs from what is shown, it is
            // not the current default while nothing is stored, and it lies in 1..4194303 (2^22 −
            // 1). A value of 0 or above the range is silently ignored, so the stored ID can never
            // return to 0 through this setter.
            set
            {
                if (this.FormattedBACnetID == value)
                {
                    return;
                }

                // Example: with network ID 5 and nothing stored, writing 42005 returns here, so
                // the ID keeps tracking the network ID instead of being fixed at 42005.
                if ((value == Convert.ToUInt32(42000 + NetworkId))  && NativeBACnetID == 0) //Just so it doesn't accidently get saved as format. - Use default.
                {
                    return;
                }

                // Once an ID is stored, writing the default number stores it too. For example,
                // with stored 43000 and network ID 5, writing 42005 stores 42005, which then no
                // longer follows the network ID.
                if (NativeBACnetID != value && value > 0 && value <= 4194303)
                {
                    this.NativeBACnetID = value;
                    // NativeBACnetID's setter has already raised FormattedBACnetID with old and
                    // new values; this call raises the same name once more without them.
                    NotifyPropertyChanged("FormattedBACnetID");
                }
            }
        }

        /// <summary>
        /// Backing value for the stored BACnet ID, where 0 means use the 42000-based default. Its
        /// setter is private and is reached only through FormattedBACnetID.
        /// </summary>
        private uint _BACnetID;
        public uint NativeBACnetID
        {
            get { return _BACnetID; }
            private set
            {
                if ((_BACnetID) == value)
                    return;

                var oldValue = NativeBACnetID;
                // The formatted value is captured on both sides of the write, so listeners to
                // FormattedBACnetID hear about the change even though only the stored field moved.
                // For example, going from 0 to 43000 with network ID 5 reports 42005 → 43000.
                var oldFormatted = FormattedBACnetID;
                _BACnetID = value;
                var newValue = NativeBACnetID;
                var newFormatted = FormattedBACnetID;
                NotifyPropertyChanged<uint>(nameof(FormattedBACnetID), oldFormatted, newFormatted);
                NotifyPropertyChanged(nameof(NativeBACnetID), oldValue, newValue);
            }
        }

        /// <summary>
        /// Shows the stored port when it is non-zero, otherwise DefaultBACnetPort.
        /// </summary>
        public ushort FormattedBACnetPort
        {
            get
            {
                if (NativeBACnetPort == 0)
                {
                    return DefaultBACnetPort;
                }
                else
                {
                    return NativeBACnetPort;
                }
            }

            // Writing DefaultBACnetPort while nothing is stored leaves the stored port at 0, so it
            // keeps meaning default; any other non-zero value is stored, and 0 is ignored.
            // Example: stored 0, writing 47808 keeps 0; writing 47809 stores 47809; writing 47808
            // after that stores 47808, because the stored port is no longer 0.
            set
            {
                var oldValue = this.FormattedBACnetPort;

                if (value == DefaultBACnetPort && NativeBACnetPort == 0)
                {
                    //Don't give formatted the same number. Keep setting 0.
                }
                else if (value > 0)
                {
                    NativeBACnetPort = value;
                    this.NotifyPropertyChanged("BacNetPort");
                }

                var newValue = this.FormattedBACnetPort;
                // This notification runs on every write, including ones that change nothing, in
                // which case the old and new values passed are equal.
                NotifyPropertyChanged<ushort>(nameof(FormattedBACnetPort), oldValue, newValue);
            }
        }

        /// <summary>
        /// Stored BACnet port, where 0 means default. As with NativeBACnetID, its private setter
        /// reports the derived FormattedBACnetPort change before its own.
        /// </summary>
        private ushort _BACnetPort;
        public ushort NativeBACnetPort
        {
            get { return _BACnetPort; }
            private set
            {
                if ((_BACnetPort) == value)
                    return;

                var oldValue = NativeBACnetPort;
                var oldFormatted = FormattedBACnetPort;
                _BACnetPort = value;
                var newValue = NativeBACnetPort;
                var newFormatted = FormattedBACnetPort;
                NotifyPropertyChanged<ushort>(nameof(FormattedBACnetPort), oldFormatted, newFormatted);
                NotifyPropertyChanged(nameof(NativeBACnetPort), oldValue, newValue);
            }
        }

        /// <summary>
        /// Starts at Constants.DefaultFrescoPort. The setter ignores 0, keeping the previous port
        /// and raising nothing.
        /// </summary>
        ushort frescoPort = Constants.DefaultFrescoPort;
        public ushort FrescoPort
        {
            get { return frescoPort; }
            set
            {
                if ((frescoPort) == value)
                    return;

                var oldValue = FrescoPort;
                if (value > 0)
                {
                    frescoPort = value;
                    var newValue = FrescoPort;
                    NotifyPropertyChanged(nameof(FrescoPort), oldValue, newValue);
                }
            }
        }


        private uint _BACnetRevision;
        public uint BACnetRevision
        {
            get { return _BACnetRevision; }
            set
            {
                if ((_BACnetRevision) == value)
                    return;

                var oldValue = BACnetRevision;
                _BACnetRevision = value;
                var newValue = BACnetRevision;
                NotifyPropertyChanged(nameof(BACnetRevision), oldValue, newValue);
            }
        }

        // Setting for Start of Day

        short rolloverOffset = 0;
        /// <summary>
        /// The start of day as a signed count of minutes from midnight. StartOfDayHour,
        /// StartOfDayMinute and StartOfDayAMPM are 12-hour views computed from it on every read, so
        /// a change here has to raise all four names.
        /// </summary>
        public Int16 RolloverOffset
        {
            get
            {
                return rolloverOffset;
            }

            set
            {
                //if the rollover value int16 value has changed, 
                //then notify of this change in the following properties : RolloverOffset, StartOfDayHour, StartOfDayMinute and StartOfDayAMPM.
                if (rolloverOffset != value)
                {
                    rolloverOffset = value;
                    NotifyPropertyChanged("RolloverOffset");
                    NotifyPropertyChanged("StartOfDayHour");
                    NotifyPropertyChanged("StartOfDayMinute");
                    NotifyPropertyChanged("StartOfDayAMPM");
                }
            }
        }

        /// <summary>
        /// Whole hours are offset / 60 (integer division), folded onto 1–12: 0 becomes 12, and
        /// 13–23 lose 12. Examples: 390 → 6 (6:30 AM), 810 → 13 → 1 (1:30 PM), 720 → 12 (noon, PM),
        /// 0 → 12 (midnight, AM).
        /// </summary>
        public int StartOfDayHour
        {
            get
            {                
                var hour = System.Convert.ToInt32(RolloverOffset / 60);
                if (hour > 12)
                {
                    hour = hour - 12;
                }
                else if (hour == 0)
                {
                    hour = 12;
                }
                return hour;
            }
            set
            {                
                var oldValue = StartOfDayHour;

                if (StartOfDayHour == value)
                    return;
                // The minute and the current half of the day are kept, and value % 12 maps 12 to
                // 0, so 12 AM is midnight and 12 PM is noon. At 1:30 PM (810), setting 12 gives 30
                // + 12×60 = 750 (12:30 PM); at 6:30 AM (390), setting 12 gives 30 + 0 = 30 (12:30
                // AM).
                if (StartOfDayAMPM == "PM")
                {
                    RolloverOffset = (short)(StartOfDayMinute + ((value % 12 + 12) * 60));
                }
                else
                {
                    RolloverOffset = (short)(StartOfDayMinute + (value % 12 * 60));
                }                
                // The RolloverOffset write above already raised StartOfDayHour by name; this
                // second notification adds the old and new values.
                var newValue = StartOfDayHour;
                NotifyPropertyChanged(nameof(StartOfDayHour), oldValue, newValue);
            }
        }

        public int StartOfDayMinute
        {
            get
            {
                // Minutes past the hour are offset % 60; for example, 405 gives 45.
                return (System.Convert.ToInt32(RolloverOffset % 60));
            }
            set
            {                
                var oldValue = StartOfDayMinute;

                if (StartOfDayMinute == value)
                    return;
                // Dividing then multiplying by 60 drops the old minutes before the new ones are
                // added: 390 with 45 gives 360 + 45 = 405 (6:45 AM). The value is not
                // range-checked, so 75 would give 435, which reads back as 7:15.
                RolloverOffset = (short)((RolloverOffset / 60 * 60) + value);                
                var newValue = StartOfDayMinute;
                NotifyPropertyChanged(nameof(StartOfDayMinute), oldValue, newValue);
            }
        }

        public string StartOfDayAMPM
        {
            get
            {
                // Offsets under 12 whole hours (0–719) read as AM and 720 upward read as PM; for
                // example, 719 is AM and 720 is PM.
                if (System.Math.Abs(RolloverOffset / 60) < 12)
                {
                    return "AM";
                }
                else
                {
                    return "PM";
                }
            }
            // Switching the half of the day keeps the 12-hour hour and the minute. Any string
            // other than "AM" in any case selects PM, and a null value throws at ToUpper.
            // Examples: 6:30 AM (390) to PM gives (6+12)×60+30 = 1110; 12:10 PM (730) to AM gives
            // 10; 12:10 AM (10) to PM gives 12×60+10 = 730.
            set
            {
                var oldValue = StartOfDayAMPM;

                // This early-exit comparison is case-sensitive, so "pm" while already PM goes on
                // to recompute, which produces the same offset.
                if (String.Equals(StartOfDayAMPM, value))
                    return;
                if (value.ToUpper() == "AM")
                {
                    if (StartOfDayHour == 12)
                    {
                        RolloverOffset = (short)StartOfDayMinute;
                    }
                    else
                    {
                        RolloverOffset = (short)((StartOfDayHour * 60) + StartOfDayMinute);
                    }
                }
                else
                {
                    if (StartOfDayHour == 12)
                    {
                        RolloverOffset = (short)((StartOfDayHour * 60) + StartOfDayMinute);
                    }
                    else
                    {
                        RolloverOffset = (short)(((StartOfDayHour + 12) * 60) + StartOfDayMinute);
                    }
                }
                var newValue = StartOfDayAMPM;
                NotifyPropertyChanged(nameof(StartOfDayAMPM), oldValue, newValue);
            }
        }

        private Int16 _LocationIndex;
        public Int16 LocationIndex
        {
            get { return _LocationIndex; }
            set
            {
                if ((_LocationIndex) == value)
                    return;

                var oldValue = LocationIndex;
                _LocationIndex = value;
                var newValue = LocationIndex;
                NotifyPropertyChanged(nameof(LocationIndex), oldValue, newValue);
            }
        }

        // Geographic location / Astro
        private FixedLengthString _GeographicLocation;
        /// <summary>
        /// Besides direct assignment here and in LoadFromXml, the Longitude, Latitude, TimeZone and
        /// DSTActivationMode setters raise this name. So do three of the four DST array setters, so
        /// watchers of GeographicLocation also hear about those edits.
        /// </summary>
        public FixedLengthString GeographicLocation
        {
            get { return _GeographicLocation; }
            set
            {
                if (Equals(_GeographicLocation, value))
                    return;

                var oldValue = GeographicLocation;                
                _GeographicLocation = value;
                var newValue = GeographicLocation;
                NotifyPropertyChanged<FixedLengthString>(nameof(GeographicLocation), oldValue, newValue);
            }
        }

        /// <summary>
        /// Longitude, Latitude and TimeZone are whole Int16 values, and TimeZone starts at 7.
        /// LoadFromXml writes their fields directly, so values loaded from a file raise no
        /// notifications.
        /// </summary>
        short longitude = 0;
        public Int16 Longitude
        {
            get { return longitude; }
            set
            {
                if (longitude == value)
                    return;

                var oldValue = Longitude;
                longitude = value;
                var newValue = Longitude;
                NotifyPropertyChanged(nameof(Longitude), oldValue, newValue);
                NotifyPropertyChanged("GeographicLocation");
            }
        }

        short latitude = 0;
        public Int16 Latitude
        {
            get { return latitude; }
            set
            {
                if (latitude == value)
                    return;

                var oldValue = Latitude;
                latitude = value;
                var newValue = Latitude;
                NotifyPropertyChanged(nameof(Latitude), oldValue, newValue);
                NotifyPropertyChanged("GeographicLocation");
            }
        }

        short timeZone = 7;
        public Int16 TimeZone
        {
            get { return timeZone; }
            set
            {
                if (timeZone == value)
                    return;

                var oldValue = TimeZone;
                timeZone = value;
                var newValue = TimeZone;
                NotifyPropertyChanged(nameof(TimeZone), oldValue, newValue);
                NotifyPropertyChanged("GeographicLocation");
            }
        }
        
        /// <summary>
        /// The constructors set this through the property, while LoadFromXml writes the field
        /// directly after a case-insensitive parse of the saved name.
        /// </summary>
        DSTActivationMode dstActivationMode = DSTActivationMode.On;
        public DSTActivationMode DSTActivationMode
        {
            get { return dstActivationMode; }
            set
            {
                if (dstActivationMode == value)
                    return;

                var oldValue = DSTActivationMode;
                dstActivationMode = value;
                var newValue = DSTActivationMode;
                NotifyPropertyChanged(nameof(DSTActivationMode), oldValue, newValue);
                NotifyPropertyChanged("GeographicLocation");
            }
        }

        byte[] _AstroUndefinedData;
        /// <summary>
        /// Raw bytes are kept as they are and saved as Base64, and SaveToXml skips them while null.
        /// Equals on arrays compares references, so assigning a different array with the same
        /// contents still raises a change.
        /// </summary>
        public byte[] AstroUndefinedData
        {
            get { return _AstroUndefinedData; }
            set
            {
                if (Equals(_AstroUndefinedData, value))
                    return;

                var oldValue = AstroUndefinedData;                
                _AstroUndefinedData = value;
                var newValue = AstroUndefinedData;
                NotifyPropertyChanged<byte[]>(nameof(AstroUndefinedData), oldValue, newValue);
            }
        }

        /// <summary>
        /// DSTStartTime and DSTEndTime use the same minutes-from-midnight encoding as
        /// RolloverOffset, but unsigned; the default 120 reads as 2:00 AM. Their Hour, Minute and
        /// AMPM views below are derived the same way as the start-of-day ones.
        /// </summary>
        ushort dstStartTime = 120;
        public UInt16 DSTStartTime
        {
            get { return dstStartTime; }
            set
            {
                //if the dstStart ushort value has changed, 
                //then notify of this change in the following properties : DSTStartTime, DSTStartHour, DSTStartMinute and DSTStartAMPM.
                if (dstStartTime != value)
                {
                    dstStartTime = value;
                    NotifyPropertyChanged(nameof(DSTStartTime));
                    NotifyPropertyChanged(nameof(DSTStartHour));
                    NotifyPropertyChanged(nameof(DSTStartMinute));
                    NotifyPropertyChanged(nameof(DSTStartAMPM));
                }
            }
        }

        public int DSTStartHour
        {
            get
            {
                // Same folding onto 1–12 as StartOfDayHour; for example, 900 → 15 → 3 PM and 120 →
                // 2 AM.
                var hour = System.Convert.ToInt32(DSTStartTime / 60);
                if (hour > 12)
                {
                    hour = hour - 12;
                }
                else if (hour == 0)
                {
                    hour = 12;
                }
                return hour;
            }
            set
            {
                var oldValue = DSTStartHour;

                if (DSTStartHour == value)
                    return;
                // Example: at 3:20 PM (920), setting 4 gives 20 + (4+12)×60 = 980 (4:20 PM); at
                // 2:00 AM (120), setting 5 gives 0 + 300 = 300 (5:00 AM).
                if (DSTStartAMPM == "PM")
                {
                    DSTStartTime = (ushort)(DSTStartMinute + ((value + 12) * 60));
                }
                else
                {
                    DSTStartTime = (ushort)(DSTStartMinute + (value * 60));
                }
                var newValue = DSTStartHour;
                NotifyPropertyChanged(nameof(DSTStartHour), oldValue, newValue);
            }
        }

        public int DSTStartMinute
        {
            get
            {
                return (System.Convert.ToInt32(DSTStartTime % 60));
            }
            set
            {
                var oldValue = DSTStartMinute;

                if (DSTStartMinute == value)
                    return;
                // Keeps the whole hours and replaces the minutes; for example, 120 with 45 gives
                // 165 (2:45 AM).
                DSTStartTime = (ushort)(((DSTStartTime / 60) * 60) + value);
                var newValue = DSTStartMinute;
                NotifyPropertyChanged(nameof(DSTStartMinute), oldValue, newValue);
            }
        }

        public string DSTStartAMPM
        {
            get
            {
                if (System.Math.Abs(DSTStartTime / 60) < 12)
                {
                    return "AM";
                }
                else
                {
                    return "PM";
                }
            }
            set
            {
                var oldValue = DSTStartAMPM;

                if (String.Equals(DSTStartAMPM, value))
                    return;
                // Same rules as StartOfDayAMPM. Example: 2:00 AM (120) to PM gives (2+12)×60 =
                // 840, and 2:00 PM (840) back to AM gives 120.
                if (value.ToUpper() == "AM")
                {
                    if (DSTStartHour == 12)
                    {
                        DSTStartTime = (ushort)(DSTStartMinute);
                    }
                    else
                    {
                        DSTStartTime = (ushort)((DSTStartHour * 60) + DSTStartMinute);
                    }
                }
                else
                {
                    if (DSTStartHour == 12)
                    {
                        DSTStartTime = (ushort)((DSTStartHour * 60) + DSTStartMinute);
                    }
                    else
                    {
                        DSTStartTime = (ushort)(((DSTStartHour + 12) * 60) + DSTStartMinute);
                    }
                }
                var newValue = DSTStartAMPM;
                NotifyPropertyChanged(nameof(DSTStartAMPM), oldValue, newValue);
            }
        }

        /// <summary>
        /// End-of-DST counterpart of DSTStartTime, with the same default of 120; its derived views
        /// below follow the same rules.
        /// </summary>
        ushort dstEndTime = 120;
        public UInt16 DSTEndTime
        {
            get { return dstEndTime; }
            set
            {
                //if the dstEnd ushort value has changed, 
                //then notify of this change in the following properties : DSTEndTime, DSTEndHour, DSTEndMinute and DSTEndAMPM.
                if (dstEndTime != value)
                {
                    dstEndTime = value;
                    NotifyPropertyChanged(nameof(DSTEndTime));
                    NotifyPropertyChanged(nameof(DSTEndHour));
                    NotifyPropertyChanged(nameof(DSTEndMinute));
                    NotifyPropertyChanged(nameof(DSTEndAMPM));
                }
            }
        }

        public int DSTEndHour
        {
            get
            {
                var hour = System.Convert.ToInt32(DSTEndTime / 60);
                if (hour > 12)
                {
                    hour = hour - 12;
                }
                else if (hour == 0)
                {
                    hour = 12;
                }
                return hour;
            }
            set
            {
                var oldValue = DSTEndHour;

                if (DSTEndHour == value)
                    return;
                // Example: at 1:00 AM (60), setting 3 gives 0 + 3×60 = 180; at 11:30 PM (1410),
                // setting 10 gives 30 + 22×60 = 1350.
                if (DSTEndAMPM == "PM")
                {
                    DSTEndTime = (ushort)(DSTEndMinute + ((value + 12) * 60));
                }
                else
                {
                    DSTEndTime = (ushort)(DSTEndMinute + (value * 60));
                }
                var newValue = DSTEndHour;
                NotifyPropertyChanged(nameof(DSTEndHour), oldValue, newValue);
            }
        }

        public int DSTEndMinute
        {
            get
            {
                return (System.Convert.ToInt32(DSTEndTime % 60));
            }
            set
            {
                var oldValue = DSTEndMinute;

                if (DSTEndMinute == value)
                    return;
                DSTEndTime = (ushort)(((DSTEndTime / 60) * 60) + value);
                var newValue = DSTEndMinute;
                NotifyPropertyChanged(nameof(DSTEndMinute), oldValue, newValue);
            }
        }

        public string DSTEndAMPM
        {
            get
            {
                if (System.Math.Abs(DSTEndTime / 60) < 12)
                {
                    return "AM";
                }
                else
                {
                    return "PM";
                }
            }
            set
            {
                var oldValue = DSTEndAMPM;

                if (String.Equals(DSTEndAMPM, value))
                    return;
                // Example: 11:30 PM (1410) reads as hour 11, so switching to AM gives 11×60 + 30 =
                // 690.
                if (value.ToUpper() == "AM")
                {
                    if (DSTEndHour == 12)
                    {
                        DSTEndTime = (ushort)(DSTEndMinute);
                    }
                    else
                    {
                        DSTEndTime = (ushort)((DSTEndHour * 60) + DSTEndMinute);
                    }
                }
                else
                {
                    if (DSTEndHour == 12)
                    {
                        DSTEndTime = (ushort)((DSTEndHour * 60) + DSTEndMinute);
                    }
                    else
                    {
                        DSTEndTime = (ushort)(((DSTEndHour + 12) * 60) + DSTEndMinute);
                    }
                }
                var newValue = DSTEndAMPM;
                NotifyPropertyChanged(nameof(DSTEndAMPM), oldValue, newValue);
            }
        }

        /// <summary>
        /// Two-entry DST rule tables, indexed 0 and 1 and saved as attributes with the suffixes 0
        /// and 1. readonly fixes only the array references; the Set methods and LoadFromXml
        /// overwrite the contents in place.
        /// </summary>
        readonly byte[] dstMonth = new byte[] { 2, 10 };
        readonly byte[] dstWeekOfMonth = new byte[] { 2, 1 };
        readonly byte[] dstDayOfWeek = new byte[2]; // { 0,0 }
        readonly UInt16[] dstTimeOffset = new UInt16[] { 60, 60 };

        /// <summary>
        /// These accessors use the raw index without checking it, so any index other than 0 or 1
        /// throws IndexOutOfRangeException.
        /// </summary>
        public UInt16 GetDSTTimeOffset(int i)
        {
            return dstTimeOffset[i];
        }
        /// <summary>
        /// The setters write without comparing to the old entry and raise a name-only
        /// GeographicLocation change rather than a change for the entry itself.
        /// </summary>
        public void SetDSTTimeOffset(int i, UInt16 value)
        {
            dstTimeOffset[i] = value;
            NotifyPropertyChanged("GeographicLocation");
        }

        public Byte GetDSTMonth(int i)
        {
            return dstMonth[i];
        }
        public void SetDSTMonth(int i, Byte value)
        {
            dstMonth[i] = value;
            NotifyPropertyChanged("GeographicLocation");
        }

        public Byte GetDSTWeekOfMonth(int i)
        {
            return dstWeekOfMonth[i];
        }
        public void SetDSTWeekOfMonth(int i, Byte value)
        {
            dstWeekOfMonth[i] = value;
            NotifyPropertyChanged("GeographicLocation");
        }

        public Byte GetDSTDayOfWeek(int i)
        {
            return dstDayOfWeek[i];
        }
        public void SetDSTDayOfWeek(int i, Byte value)
        {
            dstDayOfWeek[i] = value;
        }

        /// <summary>
        /// Text form of the start of day relative to midnight: 0 gives "Midnight", 90 gives
        /// "Midnight +90 Minutes" and -30 gives "Midnight -30 Minutes".
        /// </summary>
        public string GetStartOfDayString()
        {
            var startOfDay = "Midnight";
            if (RolloverOffset > 0)
            {
                startOfDay = startOfDay + " +" + RolloverOffset + " Minutes";
            }
            else if (RolloverOffset < 0)
            {
                // The minus sign is written by hand and the count is negated after widening to
                // int, so short.MinValue prints as -32768 minutes rather than overflowing back to
                // a negative number.
                startOfDay = startOfDay + " -" + (-(int)RolloverOffset) + " Minutes";
            }
            return startOfDay;
        }


        #endregion

        /// <summary>
        /// Supplies CurrentFileVersion to the base class through this override.
        /// </summary>
        protected override double FileVersion
        {
            get { return CurrentFileVersion; }
        }

        /// <summary>
        /// Value comparison of two controllers. Null or a different runtime type, including a
        /// subclass, gives false. User accounts must match in count and in order, element by
        /// element, and then the base comparison and every condition below must hold.
        /// </summary>
        public override bool IsEqual(Object value)
        {
            if (value == null)
            {
                return false;
            }
            if (value.GetType() != this.GetType())
            {
                return false;
            }
            var comparison = (FrescoModel)value;

            if (this.UserAccounts.Count != comparison.UserAccounts.Count)
                return false;
            for (int i = 0; i < this.UserAccounts.Count; i++)
            {
                if (!this.UserAccounts.Collection[i].Equals(comparison.UserAccounts.Collection[i]))
                    return false; // out
            }

            // The BACnet ID and port are compared through their Formatted views, so a stored 0 and
            // an explicitly stored default number compare equal. For example, stored 0 with
            // network ID 5 matches stored 42005 with the same network ID.
            if (base.IsEqual(comparison) &&
                 GeographicLocation.Equals(comparison.GeographicLocation) &&
                longitude == comparison.Longitude &&
                latitude == comparison.Latitude &&
                timeZone == comparison.TimeZone &&
                dstActivationMode == comparison.dstActivationMode &&
                DSTStartTime == comparison.DSTStartTime &&
                DSTEndTime == comparison.DSTEndTime &&
                dstTimeOffset[0] == comparison.GetDSTTimeOffset(0) &&
                dstTimeOffset[1] == comparison.GetDSTTimeOffset(1) &&
                dstMonth[0] == comparison.GetDSTMonth(0) &&
                dstMonth[1] == comparison.GetDSTMonth(1) &&
                dstWeekOfMonth[0] == comparison.GetDSTWeekOfMonth(0) &&
                dstWeekOfMonth[1] == comparison.GetDSTWeekOfMonth(1) &&
                dstDayOfWeek[0] == comparison.GetDSTDayOfWeek(0) &&
                dstDayOfWeek[1] == comparison.GetDSTDayOfWeek(1) &&

                RoomNumber == comparison.RoomNumber &&
                AreaNumber == comparison.AreaNumber &&
                LogoEnabled == comparison.LogoEnabled &&
                StartWithLightsOn == comparison.StartWithLightsOn &&
                Climate == comparison.Climate &&
                EthernetCapable == comparison.EthernetCapable &&
                RoomLink == comparison.RoomLink &&
                DisplayLightButton == comparison.DisplayLightButton &&
                Shades == comparison.Shades &&
                AV == comparison.AV &&
                DST == comparison.DST &&
                Bluetooth == comparison.Bluetooth &&
                BrightnessLevel == comparison.BrightnessLevel &&
                DimnessLevel == comparison.DimnessLevel &&
                ActivityTimeout == comparison.ActivityTimeout &&
                ScreenTimeoutToDim == comparison.ScreenTimeoutToDim &&
                ScreenTimeoutToOff == comparison.ScreenTimeoutToOff &&
                ProximityThreshold == comparison.ProximityThreshold &&
                DMXSpeed == comparison.DMXSpeed &&
                RolloverOffset == comparison.RolloverOffset &&
                FormattedBACnetID == comparison.FormattedBACnetID &&
                FormattedBACnetPort == comparison.FormattedBACnetPort &&
                FrescoPort == comparison.FrescoPort &&
                BACnetRevision == comparison.BACnetRevision)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #region load/save

        /// <summary>
        /// Writes this controller as one element named XmlNodeName: its own settings as attributes
        /// first, then the base class's part, then, optionally, the user collection. The element is
        /// still open when this method returns.
        /// </summary>
        public void SaveToXml(System.Xml.XmlWriter writer, SystemDataModel systemData, bool saveUserAccounts)
        {
            writer.WriteStartElement(XmlNodeName);

            // Network
            writer.WriteAttributeString("IPType", IPType.ToString());
            // Addresses are written by IPAddress.ToString and read back by IPAddress.Parse; IPType
            // is written as its enum name.
            writer.WriteAttributeString("IPAddress", IP.ToString());
            writer.WriteAttributeString("IPSubnet", IPSubnet.ToString());
            writer.WriteAttributeString("DefaultGateway", DefaultGateway.ToString());
            writer.WriteAttributeString("IPBroadcast", IPBroadcast.ToString());
            writer.WriteAttributeString("RolloverOffset", Convert.ToString(RolloverOffset));
            
            var parm1 = RoomNumber.ToString();
            writer.WriteAttributeString("RoomNumber", parm1);
            
            var parm2 = AreaNumber.ToString();
            writer.WriteAttributeString("AreaNumber", parm2);            
            // Attribute names mix cases (logoenabled, RoomLink), and attribute lookup by name is
            // case-sensitive, so LoadFromXml must use exactly these spellings.
            writer.WriteAttributeString("logoenabled", LogoEnabled.ToString());
            writer.WriteAttributeString("startwithlightson", StartWithLightsOn.ToString());
            writer.WriteAttributeString("climate", Climate.ToString());
            writer.WriteAttributeString("EthernetCapable", EthernetCapable.ToString());
            writer.WriteAttributeString("DisplayLightButton", DisplayLightButton.ToString());
            writer.WriteAttributeString("RoomLink", RoomLink.ToString());
            writer.WriteAttributeString("shades", Shades.ToString());
            writer.WriteAttributeString("av", AV.ToString());
            writer.WriteAttributeString("dst", DST.ToString());
            writer.WriteAttributeString("Bluetooth", Bluetooth.ToString());
            writer.WriteAttributeString("Notes", Notes);
            // The BACnet ID and port are saved as their Formatted values, so a default is written
            // as the number it stands for at save time, such as 42005 or 47808. On a fresh object,
            // loading 47808 through FormattedBACnetPort turns it back into a stored 0.
            writer.WriteAttributeString("BacNetID", this.FormattedBACnetID.ToString());
            writer.WriteAttributeString("BacNetPort", this.FormattedBACnetPort.ToString());
            writer.WriteAttributeString("FrescoPort", this.FrescoPort.ToString());
            writer.WriteAttributeString("BACnetRevision", BACnetRevision.ToString());

            if (BrightnessLevel != -1)
                writer.WriteAttributeString("brightnesslevel", BrightnessLevel.ToString());

            if (DimnessLevel != -1)
                writer.WriteAttributeString("dimnesslevel", DimnessLevel.ToString());

            writer.WriteAttributeString("activitytimeout", ActivityTimeout.ToString());
            writer.WriteAttributeString("screentimeouttodim", ScreenTimeoutToDim.ToString());
            writer.WriteAttributeString("screentimeouttooff", ScreenTimeoutToOff.ToString());

            if (ProximityThreshold != -1)
                writer.WriteAttributeString("proximitythreshold", ProximityThreshold.ToString());

            writer.WriteAttributeString("dmxspeed", DMXSpeed.ToString());

            // Geographic Location
            if (!String.IsNullOrEmpty((string)GeographicLocation))
            {
                // Written only when its string form is non-empty, and trailing NUL padding is
                // trimmed so that the attribute holds just the text.
                writer.WriteAttributeString("GeographicLocation", GeographicLocation.Value.TrimEnd('\0'));
            }
            
            writer.WriteAttributeString("LocationIndex", Convert.ToString(LocationIndex));
            writer.WriteAttributeString("Longitude", Convert.ToString(longitude));
            writer.WriteAttributeString("Latitude", Convert.ToString(latitude));
            writer.WriteAttributeString("TimeZone", Convert.ToString(timeZone));            
            writer.WriteAttributeString("DSTSetting", dstActivationMode.ToString());

            writer.WriteAttributeString("DSTStartTime", Convert.ToString(DSTStartTime));
            writer.WriteAttributeString("DSTEndTime", Convert.ToString(DSTEndTime));
            // Writes TimeOffset, Month, WeekOfMonth and DayOfWeek with the suffix 0 and again with
            // the suffix 1; LoadFromXml reads the same names.
            for (int i = 0; i < 2; i++)
            {
                writer.WriteAttributeString("TimeOffset" + Convert.ToString(i), Convert.ToString(dstTimeOffset[i]));
                writer.WriteAttributeString("Month" + Convert.ToString(i), Convert.ToString(dstMonth[i]));
                writer.WriteAttributeString("WeekOfMonth" + Convert.ToString(i), Convert.ToString(dstWeekOfMonth[i]));
                writer.WriteAttributeString("DayOfWeek" + Convert.ToString(i), Convert.ToString(dstDayOfWeek[i]));
            }

            if (AstroUndefinedData != null)
            {
                writer.WriteAttributeString("AstroUndefinedData", Convert.ToBase64String(AstroUndefinedData));
            }

            // Every attribute of this class must be written before this call, because XmlWriter
            // accepts attributes only until element content is written, and the base or
            // UserAccounts may write content.
            base.SaveToXml(writer, systemData);

            // When saveUserAccounts is false, the accounts are left out of the element, and a
            // later load keeps whatever accounts the object already holds.
            if (saveUserAccounts)
                UserAccounts.SaveToXml(writer);        
        }

        /// <summary>
        /// Reads settings back from one element, where every attribute is optional and an absent
        /// one keeps the current value. It returns true on success. Any exception, such as a bad
        /// number, an unknown enum name, bad Base64 or a bad address, is logged and gives false,
        /// and values read before the failure stay applied.
        /// </summary>
        public bool LoadFromXml(XmlNode xmlNode, SystemDataModel systemData, bool loadUsers)
        {
            try
            {
                // Network Settings
                if (xmlNode.Attributes["IPType"] != null)
                {
                    // Parse the enum, ignoring case.
                    IPType = (FirmwareIPType)Enum.Parse(typeof(FirmwareIPType), xmlNode.Attributes["IPType"].Value, true);
                }

                // IPType is read before this, so the gateway fallback below sees the address mode
                // from the file.
                if (xmlNode.Attributes["IPAddress"] != null)
                {
                    IP = IPAddress.Parse(xmlNode.Attributes["IPAddress"].Value);
                }

                if (xmlNode.Attributes["IPSubnet"] != null)
                {
                    IPSubnet = IPAddress.Parse(xmlNode.Attributes["IPSubnet"].Value);
                }

                if (xmlNode.Attributes["DefaultGateway"] == null)
                {
                    if (IP != null && IPSubnet != null && IP != IPAddress.Any)
                    {
                        if (IPType == FirmwareIPType.Static)
                        {
                            var ipBytes = IP.GetAddressBytes();
                            var subBytes = IPSubnet.GetAddressBytes();

                            DefaultGateway = new IPAddress(new[] { (byte)(ipBytes[0] & subBytes[0]), (byte)(ipBytes[1] & subBytes[1]),
                                                                (byte)(ipBytes[2] & subBytes[2]), (byte)((ipBytes[3] & subBytes[3]) + 1)  });
                        }
                    }
                }
                else
                {
                    DefaultGateway = IPAddress.Parse(xmlNode.Attributes["DefaultGateway"].Value);
                }

                if (xmlNode.Attributes["IPBroadcast"] != null)
                {
                    IPBroadcast = IPAddress.Parse(xmlNode.Attributes["IPBroadcast"].Value);
                }

                

                // The ID and port go through their Formatted setters, so a saved value equal to
                // the current default stays unstored, and 0 or an out-of-range ID is dropped
                // without error.
                if (xmlNode.Attributes["BacNetID"] != null)
                {
                    this.FormattedBACnetID = Convert.ToUInt32(xmlNode.Attributes["BacNetID"].Value);
                }


                if (xmlNode.Attributes["BacNetPort"] != null)
                {
                    this.FormattedBACnetPort = Convert.ToUInt16(xmlNode.Attributes["BacNetPort"].Value);
                }

                if (xmlNode.Attributes["FrescoPort"] != null)
                {
                    this.FrescoPort = Convert.ToUInt16(xmlNode.Attributes["FrescoPort"].Value);
                }

                if (xmlNode.Attributes["BACnetRevision"] != null)
                {
                    BACnetRevision = Convert.ToUInt32(xmlNode.Attributes["BACnetRevision"].Value);
                }

                if (xmlNode.Attributes["RolloverOffset"] != null)
                {
                    RolloverOffset = Convert.ToInt16(xmlNode.Attributes["RolloverOffset"].Value);
                }

                if (xmlNode.Attributes["RoomNumber"] != null)
                {
                    RoomNumber = Convert.ToUInt32(xmlNode.Attributes["RoomNumber"].Value);
                }

                if (xmlNode.Attributes["AreaNumber"] != null)
                {
                    AreaNumber = Convert.ToByte(xmlNode.Attributes["AreaNumber"].Value);
                }

                // 5. Load base
                base.LoadFromXml(xmlNode, systemData);
                // After the base class loads its part, DeviceId is forced back to 0, whatever
                // value the base read.
                this.DeviceId = 0; 

                // Geographic Settings
                if (xmlNode.Attributes["GeographicLocation"] != null)
                {
                    GeographicLocation = (FixedLengthString)xmlNode.Attributes["GeographicLocation"].Value;
                }

                if (xmlNode.Attributes["LocationIndex"] != null)
                {
                    LocationIndex = Convert.ToInt16(xmlNode.Attributes["LocationIndex"].Value);
                }

                // Longitude, latitude and time zone go straight into their fields, bypassing the
                // setters, so no change notifications fire for them.
                if (xmlNode.Attributes["Longitude"] != null)
                {
                    longitude = Convert.ToInt16(xmlNode.Attributes["Longitude"].Value);
                }

                if (xmlNode.Attributes["Latitude"] != null)
                {
                    latitude = Convert.ToInt16(xmlNode.Attributes["Latitude"].Value);
                }

                if (xmlNode.Attributes["TimeZone"] != null)
                {
                    timeZone = Convert.ToInt16(xmlNode.Attributes["TimeZone"].Value);
                }

                // 6. Load options
                if (xmlNode.Attributes["logoenabled"] != null)
                {
                    // Convert.ToBoolean accepts "True" and "False" in any case, which matches the
                    // bool.ToString text that SaveToXml writes.
                    LogoEnabled = Convert.ToBoolean(xmlNode.Attributes["logoenabled"].Value);
                }

                if (xmlNode.Attributes["startwithlightson"] != null)
                {
                    StartWithLightsOn = Convert.ToBoolean(xmlNode.Attributes["startwithlightson"].Value);
                }

                if (xmlNode.Attributes["climate"] != null)
                {
                    Climate = Convert.ToBoolean(xmlNode.Attributes["climate"].Value);
                }

                // When the attribute is absent, the current value is kept.
                if (xmlNode.Attributes["EthernetCapable"] != null)
                {
                    EthernetCapable = Convert.ToBoolean(xmlNode.Attributes["EthernetCapable"].Value);
                }

                if (xmlNode.Attributes["DisplayLightButton"] != null)
                {
                    DisplayLightButton = Convert.ToBoolean(xmlNode.Attributes["DisplayLightButton"].Value);
                }

                if (xmlNode.Attributes["RoomLink"] != null)
                {
                    RoomLink = Convert.ToBoolean(xmlNode.Attributes["RoomLink"].Value);
                }

                if (xmlNode.Attributes["shades"] != null)
                {
                    Shades = Convert.ToBoolean(xmlNode.Attributes["shades"].Value);
                }

                if (xmlNode.Attributes["av"] != null)
                {
                    AV = Convert.ToBoolean(xmlNode.Attributes["av"].Value);
                }

                if (xmlNode.Attributes["dst"] != null)
                {
                    DST = Convert.ToBoolean(xmlNode.Attributes["dst"].Value);
                }

                if (xmlNode.Attributes["Notes"] != null)
                {
                    Notes = xmlNode.Attributes["Notes"].Value;
                }

                if (xmlNode.Attributes["Bluetooth"] != null)
                {
                    Bluetooth = Convert.ToBoolean(xmlNode.Attributes["Bluetooth"].Value);
                }

                // Brightness and dimness are parsed as Int16 and widened to int, so a saved value
                // outside -32768..32767 throws and fails the whole load.
                if (xmlNode.Attributes["brightnesslevel"] != null)
                {
                    BrightnessLevel = Convert.ToInt16(xmlNode.Attributes["brightnesslevel"].Value);
                }

                if (xmlNode.Attributes["dimnesslevel"] != null)
                {
                    DimnessLevel = Convert.ToInt16(xmlNode.Attributes["dimnesslevel"].Value);
                }

                if (xmlNode.Attributes["activitytimeout"] != null)
                {
                    ActivityTimeout = Convert.ToUInt32(xmlNode.Attributes["activitytimeout"].Value);
                }

                if (xmlNode.Attributes["screentimeouttodim"] != null)
                {
                    ScreenTimeoutToDim = Convert.ToUInt32(xmlNode.Attributes["screentimeouttodim"].Value);
                }

                if (xmlNode.Attributes["screentimeouttooff"] != null)
                {
                    ScreenTimeoutToOff = Convert.ToUInt32(xmlNode.Attributes["screentimeouttooff"].Value);
                }

                if (xmlNode.Attributes["proximitythreshold"] != null)
                {
                    ProximityThreshold = Convert.ToInt32(xmlNode.Attributes["proximitythreshold"].Value);
                }

                if (xmlNode.Attributes["dmxspeed"] != null)
                {
                    DMXSpeed = (FirmwareDMXSpeed)Enum.Parse(typeof(FirmwareDMXSpeed), xmlNode.Attributes["dmxspeed"].Value, true);
                }

                // DST parsing
                if (xmlNode.Attributes["DSTSetting"] != null)
                {
                    // Enum names are matched ignoring case, and a name that DSTActivationMode does
                    // not define throws and fails the load.
                    dstActivationMode = (DSTActivationMode)Enum.Parse(typeof(DSTActivationMode), xmlNode.Attributes["DSTSetting"].Value, true);
                }

                if (xmlNode.Attributes["AstroUndefinedData"] != null)
                {
                    AstroUndefinedData = Convert.FromBase64String(xmlNode.Attributes["AstroUndefinedData"].Value);
                }
                
                // TimeOfChange0 and TimeOfChange1 are multiplied by 60 into the DST times, so 2
                // becomes 120. DSTStartTime and DSTEndTime are read afterwards, so when both forms
                // are present the minute values win.
                if (xmlNode.Attributes["TimeOfChange0"] != null)
                {

                    DSTStartTime = (ushort)(Convert.ToUInt16(xmlNode.Attributes["TimeOfChange0"].Value) * 60);
                }
                if (xmlNode.Attributes["TimeOfChange1"] != null)
                {
                    DSTEndTime = (ushort)(Convert.ToUInt16(xmlNode.Attributes["TimeOfChange1"].Value) * 60);
                }

                if (xmlNode.Attributes["DSTStartTime"] != null)
                {
                    DSTStartTime = Convert.ToUInt16(xmlNode.Attributes["DSTStartTime"].Value);
                }
                if (xmlNode.Attributes["DSTEndTime"] != null)
                {
                    DSTEndTime = Convert.ToUInt16(xmlNode.Attributes["DSTEndTime"].Value);
                }

                // The four DST rule arrays are overwritten in place for each index found, without
                // raising notifications.
                for (int i = 0; i < 2; i++)
                {
                    if (xmlNode.Attributes["TimeOffset" + i] != null)
                    {
                        dstTimeOffset[i] = Convert.ToUInt16(xmlNode.Attributes["TimeOffset" + i].Value);
                    }

                    if (xmlNode.Attributes["Month" + i] != null)
                    {
                        dstMonth[i] = Convert.ToByte(xmlNode.Attributes["Month" + i].Value);
                    }

                    if (xmlNode.Attributes["WeekOfMonth" + i] != null)
                    {
                        dstWeekOfMonth[i] = Convert.ToByte(xmlNode.Attributes["WeekOfMonth" + i].Value);
                    }

                    if (xmlNode.Attributes["DayOfWeek" + i] != null)
                    {
                        dstDayOfWeek[i] = Convert.ToByte(xmlNode.Attributes["DayOfWeek" + i].Value);
                    }
                }

                if (loadUsers)
                {
                    if (xmlNode.HasChildNodes)
                    {
                        foreach (XmlNode childNode in xmlNode.ChildNodes)
                        {
                            // Each child named user_collection is passed in turn to LoadFromXml on
                            // the existing collection; other child nodes are skipped here.
                            if (childNode.Name.Equals("user_collection"))
                                this.UserAccounts.LoadFromXml(childNode);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so callers learn of the failure only
                // from the false result.
                ErrorHandler.ErrorMessage("Error reading project file.", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, ex, TraceEventType.Error);
                return false; // read config from xml is a critical failure.
            }

            return true;
        }
        #endregion load/save

        /// <summary>
        /// Clears the base class's Updating flag and then raises the name
        /// EVENT_HARDWARE_MASTER_CHANGED through NotifyPropertyChanged. Because the flag is cleared
        /// first, any handler already sees Updating as false.
        /// </summary>
        public void EndUpdateAndFireEvent() 
        {
            Updating = false;

            //Fire Updated Event
            NotifyPropertyChanged("EVENT_HARDWARE_MASTER_CHANGED");
        }

        #region Binary Attribute/flags

        /// <summary>
        /// Packs the eight feature switches into one word by OR-ing their BinaryAttribute bits onto
        /// None; if only LogoEnabled and Climate are true, the result is Logo | Climate.
        /// </summary>
        public uint GetBinaryAttributeFlags()
        {
            BinaryAttribute bAttributes = BinaryAttribute.None;

            if (LogoEnabled)
            {
                bAttributes |= BinaryAttribute.Logo;
            }
            if (StartWithLightsOn)
            {
                bAttributes |= BinaryAttribute.StartOnLightsOn;
            }
            if (Climate)
            {
                bAttributes |= BinaryAttribute.Climate;
            }
            if (RoomLink)
            {
                bAttributes |= BinaryAttribute.RoomLink;
            }
            if (DisplayLightButton)
            {
                bAttributes |= BinaryAttribute.DisplayLightButton;
            }
            if (Shades)
            {
                bAttributes |= BinaryAttribute.Shades;
            }
            if (AV)
            {
                bAttributes |= BinaryAttribute.AV;
            }
            if (Bluetooth)
            {
                bAttributes |= BinaryAttribute.Bluetooth;
            }

            return (uint)bAttributes;
        }

        /// <summary>
        /// Inverse of GetBinaryAttributeFlags: all eight switches are reset to false and then set
        /// true for each bit present, so a missing bit clears its switch and unknown bits are
        /// ignored. A switch that is already true and still flagged goes false and then true,
        /// raising two notifications.
        /// </summary>
        public void ParseBinaryAttributeFlags(uint flag)
        {
            ResetAttributeAbility();

            if ((flag & (uint)BinaryAttribute.Logo) != 0)
            {
                LogoEnabled = true;
            }

            if ((flag & (uint)BinaryAttribute.StartOnLightsOn) != 0)
            {
                StartWithLightsOn = true;
            }

            if ((flag & (uint)BinaryAttribute.Climate) != 0)
            {
                Climate = true;
            }

            if ((flag & (uint)BinaryAttribute.DisplayLightButton) != 0)
            {
                DisplayLightButton = true;
            }
            if ((flag & (uint)BinaryAttribute.RoomLink) != 0)
            {
                RoomLink = true;
            }
            if ((flag & (uint)BinaryAttribute.Shades) != 0)
            {
                Shades = true;
            }
            if ((flag & (uint)BinaryAttribute.AV) != 0)
            {
                AV = true;
            } 
            if ((flag & (uint)BinaryAttribute.Bluetooth) != 0)
            {
                Bluetooth = true;
            }
        }

        /// <summary>
        /// Sets the eight feature switches to false through their setters, which raises a
        /// notification for each one that was true.
        /// </summary>
        void ResetAttributeAbility()
        {
            LogoEnabled = false;
            StartWithLightsOn = false;
            Climate = false;
            RoomLink = false;
            DisplayLightButton = false;
            Shades = false;
            AV = false;
            Bluetooth = false;
        }
        #endregion
    }
}
