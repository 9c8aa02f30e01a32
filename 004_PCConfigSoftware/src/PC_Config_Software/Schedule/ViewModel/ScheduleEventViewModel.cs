/*
 * Wraps one schedule event model for data binding. Most properties read or write a field of the
 * underlying ScheduleEventModel and then raise PropertyChanged for every other property derived
 * from that field. The packed ObjectId and Parameter words are exposed through several typed
 * views: room and scene/channel bytes, controller and script halves, input addressing, RGB colour,
 * level, mask bits and a signed value. The time word is read either as minutes of the day or as a
 * signed sunrise/sunset offset, depending on TimeType. The parent SchedulesViewModel supplies
 * system data for name lookups and the sunrise/sunset minutes. SaveToXml and LoadFromXml
 * round-trip an event as one XML element, and CompareTo orders events by their effective minute of
 * the day.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Xml;
using Core;
using PC_Config_Software.App;
using PC_Config_Software.Group.ViewModel;
using PC_Config_Software.Inputs.ViewModel;
using PC_Config_Software.Room;
using PC_Config_Software.Scene;
using PC_Config_Software.Schedule.Model;
using PC_Config_Software.Scripts.ViewModel;
using PC_Config_Software.Utility;
using PC_Config_Software.Zone;
namespace PC_Config_Software.Schedule.ViewModel
{
    public class ScheduleEventViewModel : INotifyPropertyChanged, IComparable<ScheduleEventViewModel>
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public const string XmlNodeName = "ScheduleEvent";
        /// <summary>
        /// Written as the Version attribute by SaveToXml; LoadFromXml does not read it back.
        /// </summary>
        const double CurrentFileVersion = 1.0;
        /// <summary>
        /// Backing field for Input, used instead of the model's ObjectId whenever ObjectType is
        /// Input.
        /// </summary>
        InputViewModel input;

        /// <summary>
        /// Holds the raw stored values; almost every public property is a view over one of its
        /// fields.
        /// </summary>
        ScheduleEventModel ScheduleEvent { get; }
        /// <summary>
        /// Parent view model that supplies SystemData for lookups and the sunrise and sunset
        /// minutes used by the time properties.
        /// </summary>
        SchedulesViewModel SchedulesViewModel { get; }

        public ScheduleEventViewModel(SchedulesViewModel schedulesViewModel, ushort eventId)
        {
            this.SchedulesViewModel = schedulesViewModel;
            // Subscribing here lets a change of the parent's GeographicLocation refresh
            // GetSunRiseSunset, through SchedulesViewModel_PropertyChanged.
            this.SchedulesViewModel.PropertyChanged += SchedulesViewModel_PropertyChanged;
            this.ScheduleEvent = new ScheduleEventModel();
            this.EventID = eventId;
        }

        /// <summary>
        /// Copy constructor. It goes through the public setters, so ObjectType is assigned before
        /// ObjectId, which lets an input address be decoded back into an InputViewModel lookup.
        /// TimeType is assigned before Time, because the TimeType setter may zero Time.
        /// </summary>
        public ScheduleEventViewModel(SchedulesViewModel schedulesViewModel, ScheduleEventViewModel existingEvent) : this(schedulesViewModel, existingEvent.EventID)
        {
            ScheduleEvent = new ScheduleEventModel();
            this.EventID = existingEvent.EventID;
            this.ActionType = existingEvent.ActionType;
            this.Parameter = existingEvent.Parameter;
            this.ObjectType = existingEvent.ObjectType;
            this.ObjectId = existingEvent.ObjectId;
            this.TimeType = existingEvent.TimeType;
            this.Time = existingEvent.Time;
            this.WarnTime = existingEvent.WarnTime;

            // The extra bytes are cloned so the copy and the original never share one array.
            if (existingEvent.UndefinedData != null)
            {
                this.UndefinedData = (byte[])existingEvent.UndefinedData.Clone();
            }
        }

        /// <summary>
        /// Setting the input changes what ObjectId, Controller and FormattedDescription report for
        /// input events, so each of them is notified as well.
        /// </summary>
        public InputViewModel Input
        {
            get { return input; }
            set
            {
                if (Equals(input, value)) return;
                input = value;
                NotifyPropertyChanged(nameof(ObjectId));
                NotifyPropertyChanged(nameof(Controller));
                NotifyPropertyChanged(nameof(FormattedDescription));
                NotifyPropertyChanged(nameof(Input));
            }
        }

        #region Bool Parameters
        /// <summary>
        /// Bit 0 of Parameter. GetActionString renders it as "Mask ONs" or "Unmask ONs"; for
        /// example, Parameter 5 sets this flag and MaskTimeouts.
        /// </summary>
        public Boolean MaskOnAndRaise
        {
            get
            {
                if ((Parameter & 1) != 0)
                {
                    return true;
                }
                return false;
            }
            set
            {
                // Returning early on an unchanged value avoids a redundant Parameter write and its
                // notification cascade.
                if (MaskOnAndRaise == value) return;

                if (value)
                {
                    Parameter |= 1;
                }
                else
                {
                    // The uint literal keeps the complement unsigned, so only bit 0 is cleared and
                    // the upper bits of Parameter are left intact.
                    Parameter &= ~1u;
                }
                NotifyPropertyChanged(nameof(MaskOnAndRaise));
            }
        }

        /// <summary>
        /// Bit 1 of Parameter, rendered as "Mask OFFs" or "Unmask OFFs"; a Parameter of 3 reports
        /// both this flag and MaskOnAndRaise as set.
        /// </summary>
        public Boolean MaskOffAndLower
        {
            get
            {
                if ((Parameter & 2) != 0)
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (MaskOffAndLower == value) return;

                if (value)
                {
                    Parameter |= 2;
                }
                else
                {
                    Parameter &= ~2u;
                }
                NotifyPropertyChanged(nameof(MaskOffAndLower));
            }
        }

        /// <summary>
        /// Bit 2 of Parameter, rendered as "Mask TIMEOUTs" or "Unmask TIMEOUTs".
        /// </summary>
        public Boolean MaskTimeouts
        {
            get
            {
                if ((Parameter & 4) != 0)
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (MaskTimeouts == value) return;

                if (value)
                {
                    Parameter |= 4;
                }
                else
                {
                    Parameter &= ~4u;
                }
                NotifyPropertyChanged(nameof(MaskTimeouts));
            }
        }
        #endregion

        #region Time Parameters
        /// <summary>
        /// TimeType decides how the Time word is read: as minutes since midnight for TimeClock, or
        /// as a signed offset for Sunrise and Sunset. Every time-derived property is therefore
        /// re-notified, even when the value is unchanged.
        /// </summary>
        public ScheduleEventModel.EventTimeType TimeType
        {
            get
            {
                return ScheduleEvent.TimeType;
            }
            set
            {
                if (ScheduleEvent.TimeType != value)
                {
                    // Time is cleared while TimeType still holds the old value, so the Time
                    // setter's notifications still see TimeClock.
                    if (ScheduleEvent.TimeType == ScheduleEventModel.EventTimeType.TimeClock)
                    {
                        // clear the default value that might have been set before.
                        this.Time = 0;
                    }
                    ScheduleEvent.TimeType = value;
                    SendTimeChangeEvent();
                    // The sunrise or sunset label depends only on TimeType, so it is refreshed
                    // only when the type actually changes.
                    NotifyPropertyChanged("GetSunRiseSunset");
                }
                NotifyPropertyChanged(nameof(TimeText));
                NotifyPropertyChanged(nameof(GetEventTimeInMinutes));
                NotifyPropertyChanged(nameof(TimeOffset));
                NotifyPropertyChanged(nameof(TimeOffsetABS));
                NotifyPropertyChanged(nameof(TimeType));
            }
        }
        #endregion

        #region Core Parameters
        public UInt16 EventID
        {
            get { return ScheduleEvent.EventID; }
            // Private, so an event's ID is fixed at construction and copied only through the
            // constructors.
            private set
            {
                if (ScheduleEvent.EventID != value)
                {
                    ScheduleEvent.EventID = value;
                    NotifyPropertyChanged(nameof(EventID));
                }
            }
        }
        /// <summary>
        /// Parameter, Level, LinkOption and the description are all interpreted according to
        /// ActionType, so they are re-notified even when the action itself does not change.
        /// </summary>
        public ActionType ActionType
        {
            get
            {
                return ScheduleEvent.ActionType;
            }
            set
            {
                if (ScheduleEvent.ActionType != value)
                {
                    ScheduleEvent.ActionType = value;
                    NotifyPropertyChanged(nameof(ActionType));
                }

                NotifyPropertyChanged(nameof(Parameter));
                NotifyPropertyChanged(nameof(MaskOnAndRaise));
                NotifyPropertyChanged(nameof(MaskOffAndLower));
                NotifyPropertyChanged(nameof(MaskTimeouts));
                NotifyPropertyChanged(nameof(LinkOption));
                NotifyPropertyChanged(nameof(Level));
                NotifyPropertyChanged(nameof(ColorTemp));
                NotifyPropertyChanged(nameof(Color));
                NotifyPropertyChanged(nameof(FormattedDescription));
            }
        }

        public ObjectType ObjectType
        {
            get
            {
                return ScheduleEvent.ObjectType;
            }
            set
            {
                if (ScheduleEvent.ObjectType != value)
                {
                    ScheduleEvent.ObjectType = value;
                    NotifyPropertyChanged(nameof(ObjectType));
                }
                NotifyPropertyChanged(nameof(ObjectId));
                NotifyPropertyChanged(nameof(Controller));
                NotifyPropertyChanged(nameof(FormattedDescription));
            }
        }

        /// <summary>
        /// Minutes of warning before a turn-off, capped at 30; for example, assigning 45 stores 30.
        /// AddWarnTime adds the value to the description.
        /// </summary>
        public Byte WarnTime
        {
            get
            {
                return ScheduleEvent.WarnTime;
            }
            set
            {
                if (ScheduleEvent.WarnTime != value)
                {
                    if (value > 30)
                    {
                        ScheduleEvent.WarnTime = 30;
                    }
                    else if (value < 0)
                    {
                        ScheduleEvent.WarnTime = 0;
                    }
                    else
                    {
                        ScheduleEvent.WarnTime = value;
                    }
                    NotifyPropertyChanged(nameof(WarnTime));
                }
                // Raised on every assignment, because AddWarnTime reads WarnTime when building the
                // target text.
                NotifyPropertyChanged(nameof(FormattedDescription));
            }
        }
        #endregion

        #region Parameters
        /// <summary>
        /// For input events the value comes from the selected InputViewModel's encoded ID, and the
        /// model field is ignored; for all other types it is the raw model field. The setter
        /// follows the same split, so ObjectType must be set first.
        /// </summary>
        public UInt32 ObjectId
        {
            get
            {
                if (this.ObjectType == ObjectType.Input)
                {
                    return (this.Input == null) ? 0 : this.Input.EvrimexEncodedId;
                }
                else
                {
                    return ScheduleEvent.ObjectId;
                }
            }
            set
            {
                if (this.ObjectType == ObjectType.Input)
                {
                    // Input address layout: network in bits 24-31, subnet in bits 16-23, device in
                    // bits 9-15, input number in bits 0-8. For example, 16910851 (0x01020A03)
                    // decodes to network 1, subnet 2, device 5, input 3.
                    byte NetworkId = (byte)(value >> 24);
                    byte Subnet = (byte)((value >> 16) & 255);
                    int DeviceId = (byte)((value >> 9) & 127);
                    ushort InputNumber = (ushort)(value & 511);

                    // The stored value becomes whatever input the system data returns for that
                    // address. The ObjectId later reported is that input's own encoded ID, or 0
                    // when the lookup yields null.
                    InputViewModel tempVM = SchedulesViewModel.SystemData.Inputs.GetInput(NetworkId, Subnet, DeviceId, InputNumber);
                    if (tempVM != Input)
                    {
                        Input = tempVM;
                        NotifyPropertyChanged(nameof(ObjectId));
                    }
                }
                else
                {
                    if (ScheduleEvent.ObjectId != value)
                    {
                        ScheduleEvent.ObjectId = value;
                        NotifyPropertyChanged(nameof(ObjectId));
                    }
                }
                NotifyPropertyChanged(nameof(Controller));
                NotifyPropertyChanged(nameof(FormattedDescription));
            }
        }
        /// <summary>
        /// Room number kept above the low byte of ObjectId; for example, ObjectId 775 (0x307) gives
        /// room 3 and SceneOrChannelId 7.
        /// </summary>
        public UInt32 RoomId
        {
            get
            {
                return ScheduleEvent.ObjectId >> 8;
            }
            set
            {
                if (this.RoomId != value)
                {
                    // Recombines the new room with the current scene or channel byte; room 4 with
                    // byte 7 gives 0x407 (1031).
                    uint objectId = (value << 8) | this.SceneOrChannelId;
                    this.ObjectId = objectId;
                    NotifyPropertyChanged(nameof(RoomId));
                }
            }
        }
        /// <summary>
        /// Network and subnet taken from the top two bytes of ObjectId and shown as
        /// "network.subnet"; for example, 0x01020012 gives "1.2". For input events these bytes come
        /// from the selected input's encoded ID.
        /// </summary>
        public String Controller
        {
            get
            {
                byte Network = (byte)((this.ObjectId & 0xff000000) >> 24);
                byte Subnet = (byte)((this.ObjectId & 0x00ff0000) >> 16);
                return Network.ToString() + "." + Subnet.ToString();
            }
            set
            {
                if (String.Equals(Controller, value)) { return; }
                if (!String.IsNullOrEmpty(value))
                {
                    // Needs at least two dot-separated parts; extra parts are ignored.
                    // Convert.ToUInt32 throws FormatException on a non-numeric part.
                    string[] splitSubnets = value.Split('.');

                    if (splitSubnets.Length > 1)
                    {
                        // For example, ObjectId 0x00000012 with "1.2" becomes 0x01020012: the low
                        // 16 bits are kept and the top two bytes are replaced.
                        uint tempVal = this.ObjectId;
                        tempVal &= 0x0000ffff; // Clear the Subnet and NetworkId bytes.
                        tempVal += Convert.ToUInt32(splitSubnets[0]) << 24; // Set the network ID byte.
                        tempVal += Convert.ToUInt32(splitSubnets[1]) << 16; // Set the sub-net byte.

                        this.ObjectId = tempVal; //Trigger any property change notifications.
                    }
                }
                NotifyPropertyChanged(nameof(FormattedDescription));
                NotifyPropertyChanged(nameof(Controller));
            }
        }

        /// <summary>
        /// Low 16 bits of ObjectId. Its high half is the controller address that Controller reads.
        /// </summary>
        public UInt32 ScriptId
        {
            get
            {
                return ScheduleEvent.ObjectId & 0x0000ffff;
            }
            set
            {
                if (ScriptId == value) return;

                // Keeps the controller half of ObjectId and replaces the script number; for
                // example, 0x01020012 with script 5 becomes 0x01020005.
                UInt32 objectId = (ObjectId & 0xffff0000) + value;
                ObjectId = objectId;
                NotifyPropertyChanged(nameof(ScriptId));
                NotifyPropertyChanged(nameof(FormattedDescription));
            }
        }

        /// <summary>
        /// Low byte of the model's ObjectId, read as a scene number or a channel number within the
        /// room given by RoomId.
        /// </summary>
        public byte SceneOrChannelId
        {
            get
            {
                return (byte)(ScheduleEvent.ObjectId & 0xff);
            }
            set
            {

                if (this.SceneOrChannelId != value)
                {
                    // Keeps the current room and replaces the low byte; room 3 with byte 9 gives
                    // 0x309.
                    uint objectId = (this.RoomId << 8) | value;
                    this.ObjectId = objectId;
                    NotifyPropertyChanged(nameof(SceneOrChannelId));
                }
            }
        }
        /// <summary>
        /// Start and Stop report fixed values of 100 and 0 whatever is stored; all other actions
        /// report the stored word. SaveToXml writes the stored word, not this getter, so the stored
        /// value survives a switch of action.
        /// </summary>
        public UInt32 Parameter
        {
            get
            {
                if (ActionType == ActionType.Start)
                {
                    return 100;
                }
                if (ActionType == ActionType.Stop)
                {
                    return 0;
                }
                return ScheduleEvent.Parameter;
            }
            set
            {
                if (ScheduleEvent.Parameter != value)
                {
                    ScheduleEvent.Parameter = value;
                    NotifyPropertyChanged(nameof(Parameter));
                    NotifyPropertyChanged(nameof(ColorTemp));
                    NotifyPropertyChanged(nameof(DeltaUV));
                    NotifyPropertyChanged(nameof(I32));
                    NotifyPropertyChanged(nameof(MaskOnAndRaise));
                    NotifyPropertyChanged(nameof(MaskOffAndLower));
                    NotifyPropertyChanged(nameof(MaskTimeouts));
                    NotifyPropertyChanged(nameof(LinkOption));
                }
                // Level, Color and the description are notified even when the stored word is
                // unchanged, since their reading of it may have changed with ActionType.
                NotifyPropertyChanged(nameof(Level));
                NotifyPropertyChanged(nameof(Color));
                NotifyPropertyChanged(nameof(FormattedDescription));
            }
        }
        /// <summary>
        /// The whole Parameter word cast straight to the enum. GetActionString shows SetLink events
        /// as "Unlinked" only when the word is 0.
        /// </summary>
        public ScheduleEventModel.LinkOptions LinkOption
        {
            get
            {
                return (ScheduleEventModel.LinkOptions)(int)Parameter;
            }
            set
            {
                if (LinkOption == value)
                {
                    return;
                }
                Parameter = (uint)value;
                NotifyPropertyChanged(nameof(LinkOption));
            }
        }

        /// <summary>
        /// Only SetLevel actions expose the parameter as a level, taken from its low byte; every
        /// other action reports 0.
        /// </summary>
        public Byte Level
        {
            get
            {
                if (ActionType == ActionType.SetLevel)
                {
                    return (byte)Parameter;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                if (Level == value) return;

                // Writes only for SetLevel actions, and caps values above 100 at 100; for example,
                // 150 stores 100.
                if (ActionType == ActionType.SetLevel && Parameter != value)
                {
                    if (value < 0)
                    {
                        Parameter = 0;
                    }
                    else if (value > 100)
                    {
                        Parameter = 100;
                    }
                    else
                    {
                        Parameter = value;
                        NotifyPropertyChanged(nameof(Level));
                    }
                }
            }
        }
        /// <summary>
        /// Display text for colour temperature; a Parameter of 2700 gives "2700K".
        /// </summary>
        public String ColorTemp
        {
            get
            {
                return Parameter.ToString() + "K";
            }
        }

        /// <summary>
        /// Display text for the signed value; a stored 0xFFFFFFFB reads as I32 -5 and shows as
        /// "-5%".
        /// </summary>
        public String DeltaUV
        {
            get
            {
                return I32.ToString() + "%";
            }
        }

        /// <summary>
        /// Parameter holds red in bits 0-7, green in bits 8-15 and blue in bits 16-23. The getter
        /// ignores bits 24-31 and always returns an alpha of 255.
        /// </summary>
        public Color Color
        {
            get
            {
                byte Blue = (byte)(Parameter >> 16);
                byte Green = (byte)(Parameter >> 8);
                byte Red = (byte)(Parameter);

                return Color.FromArgb(255, Red, Green, Blue);
            }
            set
            {
                if (Color == value) return;
                
                // For example, an opaque colour with R=255, G=128, B=0 packs as 0xFF0080FF, with
                // alpha in the top byte, green in the second and red in the lowest.
                UInt32 newColor = (uint)(value.A << 24) | value.R | (uint)value.G << 8 | (uint)value.B << 16;
                if (Parameter != newColor)
                {
                    Parameter = newColor;
                    NotifyPropertyChanged(nameof(Color));
                }
            }
        }
        /// <summary>
        /// Reinterprets the raw stored word as signed and bypasses Parameter's Start/Stop
        /// overrides; for example, -5 is stored as 4294967291.
        /// </summary>
        public Int32 I32
        {
            get
            {
                return (Int32)ScheduleEvent.Parameter;
            }
            set
            {
                if ((Int32)ScheduleEvent.Parameter != value)
                {
                    ScheduleEvent.Parameter = (UInt32)value;
                    NotifyPropertyChanged(nameof(I32));                    
                }
                NotifyPropertyChanged(nameof(DeltaUV));
            }
        }
        /// <summary>
        /// Unsigned view of the raw stored word, also bypassing the Start/Stop overrides of
        /// Parameter.
        /// </summary>
        public UInt32 U32
        {
            get
            {
                return ScheduleEvent.Parameter;
            }
            set
            {
                if (ScheduleEvent.Parameter != value)
                {
                    ScheduleEvent.Parameter = value;
                    NotifyPropertyChanged(nameof(U32));
                }
            }
        }
        #endregion

        #region Time
        /// <summary>
        /// Raw 16-bit time word. For TimeClock events it holds minutes since midnight (810 is 1:30
        /// PM); for Sunrise and Sunset it holds a signed offset, which TimeOffset reinterprets.
        /// </summary>
        public UInt16 Time
        {
            get
            {
                return ScheduleEvent.Time;
            }
            set
            {
                if (ScheduleEvent.Time != value)
                {
                    ScheduleEvent.Time = value;
                    SendTimeChangeEvent();
                }
                NotifyPropertyChanged(nameof(TimeText));
                NotifyPropertyChanged(nameof(GetEventTimeInMinutes));
                NotifyPropertyChanged(nameof(DateTimeFormat));
                NotifyPropertyChanged(nameof(Time));
            }
        }

        /// <summary>
        /// Twelve-hour hour text. The 24-hour hour from the minutes is reparsed and reformatted, so
        /// Time 810 gives "13" and then "01", and Time 0 gives "12".
        /// </summary>
        public String Hour
        {
            get
            {
                DateTime time = DateTime.ParseExact(TimeSpan.FromMinutes(ScheduleEvent.Time).ToString("hh"), "HH", null);
                return time.ToString("hh");
            }
            set
            {
                if (String.Equals(Hour, value)) { return; }

                ushort tempHour = Convert.ToUInt16(value);

                // Writes the model directly and keeps the current AM/PM half. 12 maps to hour 0 of
                // that half; for example, Time 810 set to "3" gives 30 + 720 + 180 = 930 (3:30
                // PM).
                if (AmPmIndicator == "AM")
                {
                    this.ScheduleEvent.Time = (ushort)(this.ScheduleEvent.Time % 60);
                    if (tempHour != 12)
                    {
                        this.ScheduleEvent.Time += (ushort)(tempHour * 60);
                    }
                }
                else
                {
                    this.ScheduleEvent.Time = (ushort)((this.ScheduleEvent.Time % 60) + 720);

                    if (tempHour != 12)
                    {
                        this.ScheduleEvent.Time += (ushort)(tempHour * 60);
                    }
                }
                // The model was written directly, bypassing the Time setter, so the time
                // notifications are raised here.
                SendTimeChangeEvent();
                NotifyPropertyChanged(nameof(Hour));
            }
        }

        public String Minute
        {
            get
            {
                return TimeSpan.FromMinutes(ScheduleEvent.Time).ToString("mm");
            }
            set
            {
                if (String.Equals(Minute, value)) { return; }

                // For clock times the hour is kept and the minutes replaced; Time 930 with "45"
                // becomes 900 + 45 = 945. For sunrise and sunset the text is parsed as the signed
                // offset instead. For None nothing is stored.
                if (TimeType == ScheduleEventModel.EventTimeType.TimeClock)
                {
                    ScheduleEvent.Time = (ushort)((ScheduleEvent.Time / 60) * 60);
                    ScheduleEvent.Time += Convert.ToUInt16(value);
                }
                else if (TimeType == ScheduleEventModel.EventTimeType.Sunrise || TimeType == ScheduleEventModel.EventTimeType.Sunset)
                {
                    TimeOffset = Convert.ToInt16(value);
                    SendTimeChangeEvent();
                }

                NotifyPropertyChanged(nameof(Minute));
            }
        }

        /// <summary>
        /// Minutes 720 and above (noon onwards) are reported as PM.
        /// </summary>
        public String AmPmIndicator
        {
            get
            {
                if (ScheduleEvent.Time >= 720)
                {
                    return "PM";
                }
                else
                {
                    return "AM";
                }
            }
            set
            {
                if (String.Equals(AmPmIndicator, value)) return;

                // Accepts "A"/"AM" and "P"/"PM" and moves Time by 720 minutes into that half; for
                // example, 810 set to "AM" becomes 90. Any other text leaves Time unchanged.
                if (value == "A" || value == "AM")
                {
                    if (ScheduleEvent.Time >= 720)
                    {
                        ScheduleEvent.Time -= 720;
                    }
                    SendTimeChangeEvent();
                }
                else if (value == "P" || value == "PM")
                {
                    if (ScheduleEvent.Time < 720)
                    {
                        ScheduleEvent.Time += 720;
                    }
                    SendTimeChangeEvent();
                }
                NotifyPropertyChanged(nameof(AmPmIndicator));
            }
        }

        /// <summary>
        /// Display text for the time column. Sunrise and sunset show the signed offset (an offset
        /// of -15 gives "Sunrise - 15 min"); clock times show a 12-hour time, so 810 gives "01:30
        /// PM" with the current culture's AM/PM designator.
        /// </summary>
        public String TimeText
        {
            get
            {
                switch (TimeType)
                {
                    case ScheduleEventModel.EventTimeType.Sunrise:
                        if (TimeOffset < 0)
                        {
                            return ("Sunrise - " + Math.Abs(TimeOffset) + " min");
                        }
                        else if (TimeOffset > 0)
                        {
                            return ("Sunrise + " + TimeOffset + " min");
                        }
                        else
                        {
                            return "Sunrise";
                        }
                    case ScheduleEventModel.EventTimeType.Sunset:
                        if (TimeOffset < 0)
                        {
                            return ("Sunset - " + Math.Abs(TimeOffset) + " min");
                        }
                        else if (TimeOffset > 0)
                        {
                            return ("Sunset + " + TimeOffset + " min");
                        }
                        else
                        {
                            return "Sunset";
                        }
                    case ScheduleEventModel.EventTimeType.TimeClock:
                        // The minutes are formatted as 24-hour "hh:mm", parsed back as a DateTime
                        // and reformatted with an AM/PM suffix.
                        return DateTime.ParseExact(TimeSpan.FromMinutes(Time).ToString("hh\\:mm"), "HH:mm", null).ToString("hh:mm tt");
                    case ScheduleEventModel.EventTimeType.None:
                    default:
                        return string.Empty;
                }
            }
        }

        #endregion

        public String FormattedDescription
        {
            get
            {
                // Joins the action text and the target text; for example, a SetLevel 0 zone event
                // could read "Set Intensity to 0% for zone 5 and warn 10 minutes before turning
                // off".
                return GetActionString(ActionType, Parameter) + " " + GetTargetString(ObjectType, ObjectId, SchedulesViewModel.SystemData);
            }
        }

        /// <summary>
        /// Effective minute of the day, used by CompareTo. Sunrise and sunset events add their
        /// signed offset to the parent's current minutes; for example, sunrise 390 with an offset
        /// of -20 gives 370. Other types return the raw Time.
        /// </summary>
        public UInt16 GetEventTimeInMinutes
        {
            get
            {
                UInt16 EventTime;
                if (TimeType == ScheduleEventModel.EventTimeType.Sunrise)
                {
                    EventTime = (UInt16)(SchedulesViewModel.SunriseMinutes + (Int16)TimeOffset);
                }
                else if (TimeType == ScheduleEventModel.EventTimeType.Sunset)
                {
                    EventTime = (UInt16)(SchedulesViewModel.SunsetMinutes + (Int16)TimeOffset);
                }
                else
                {
                    EventTime = Time;
                }
                return EventTime;
            }
        }

        /// <summary>
        /// Shows today's unshifted sunrise or sunset time in parentheses, for example "(6:30 AM)"
        /// for 390 minutes. It is refreshed when TimeType or the parent's GeographicLocation
        /// changes.
        /// </summary>
        public string GetSunRiseSunset
        {
            get
            {
                if (TimeType == ScheduleEventModel.EventTimeType.Sunrise)  
                {
                    TimeSpan ts = TimeSpan.FromMinutes(SchedulesViewModel.SunriseMinutes);

                    DateTime timeForDay = DateTime.Today + ts;
                    return ("(" + timeForDay.ToString("h:mm tt") + ")");
                } 
                else if (TimeType == ScheduleEventModel.EventTimeType.Sunset) 
                {
                    TimeSpan ts = TimeSpan.FromMinutes(SchedulesViewModel.SunsetMinutes);

                    DateTime timeForDay = DateTime.Today + ts;
                    return ("(" + timeForDay.ToString("h:mm tt") + ")");
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Signed offset stored in the 16-bit Time word for sunrise and sunset events; -15 is
        /// stored as 65521 and read back as -15. Other time types report 0.
        /// </summary>
        public short TimeOffset
        {
            get
            {
                if (TimeType == ScheduleEventModel.EventTimeType.Sunrise || TimeType == ScheduleEventModel.EventTimeType.Sunset)
                {
                    return (short)ScheduleEvent.Time;
                }
                return 0;
            }
            set
            {
                if (TimeOffset == value) return;
                if ((short)ScheduleEvent.Time != value)
                {
                    // Other time types ignore the assignment, but the time-derived properties are
                    // still notified.
                    if (TimeType == ScheduleEventModel.EventTimeType.Sunrise || TimeType == ScheduleEventModel.EventTimeType.Sunset)
                    {
                        ScheduleEvent.Time = (ushort)value;
                        SendTimeChangeEvent();
                    }
                }
                NotifyPropertyChanged(nameof(TimeText));
                NotifyPropertyChanged(nameof(GetEventTimeInMinutes));
                NotifyPropertyChanged(nameof(TimeOffset));
            }
        }

        /// <summary>
        /// Magnitude of the sunrise or sunset offset, so -15 and 15 both give 15.
        /// </summary>
        public Int16 TimeOffsetABS
        {
            get
            {
                if (TimeType == ScheduleEventModel.EventTimeType.Sunrise || TimeType == ScheduleEventModel.EventTimeType.Sunset)
                {
                    return (Int16)Math.Abs((short)ScheduleEvent.Time);
                }
                return 0;
            }
        }

        /// <summary>
        /// Carries the clock time on a fixed date so a time-picker control can bind to it; Time 810
        /// becomes 13:30 on that date.
        /// </summary>
        public DateTime DateTimeFormat
        {
            get
            {
                if (Time > 1440)
                {
                    return new DateTime(2000, 1, 1, 0, 0, 0);
                }
                return new DateTime(2000, 1, 1, Time / 60, Time % 60, 0);
            }
            set
            {
                if (DateTime.Equals(DateTimeFormat, value)) { return; }
                // Seconds are truncated; 13:30:45 stores 810.
                Time = (ushort)value.TimeOfDay.TotalMinutes;
                SendTimeChangeEvent();
                NotifyPropertyChanged(nameof(DateTimeFormat));                
            }
        }

        /// <summary>
        /// Opaque bytes carried through copy, save and load as base64, and never interpreted here.
        /// </summary>
        public byte[] UndefinedData
        {
            get
            {
                return ScheduleEvent.UndefinedData;
            }
            set
            {
                if (Equals(UndefinedData, value)) { return; }
                ScheduleEvent.UndefinedData = value;
                NotifyPropertyChanged(nameof(UndefinedData));
            }
        }

        #region Common Functions
        /// <summary>
        /// Raises change notifications for all the time views that are read from the same Time
        /// word, so bindings that use any one of them refresh after a write made through another.
        /// </summary>
        public void SendTimeChangeEvent()
        {
            NotifyPropertyChanged(nameof(TimeType));
            NotifyPropertyChanged(nameof(Time));
            NotifyPropertyChanged(nameof(Hour));
            NotifyPropertyChanged(nameof(Minute));
            NotifyPropertyChanged(nameof(AmPmIndicator));
            NotifyPropertyChanged(nameof(TimeOffset));
            NotifyPropertyChanged(nameof(TimeOffsetABS));
            NotifyPropertyChanged(nameof(DateTimeFormat));
        }
        
        /// <summary>
        /// Field-by-field comparison through the public getters. For input events ObjectId
        /// therefore comes from the selected input, and Parameter includes the Start/Stop
        /// overrides. Name and UndefinedData are not compared.
        /// </summary>
        public bool IsEqual(Object value)
        {
            if (value == null)
            {
                return false;
            }
            if (value.GetType() != GetType())
            {
                return false;
            }
            ScheduleEventViewModel other = (ScheduleEventViewModel)value;
            if (ActionType != other.ActionType)
            {
                return false;
            }
            if (Color != other.Color)
            {
                return false;
            }
            if (EventID != other.EventID)
            {
                return false;
            }
            if (ObjectId != other.ObjectId)
            {
                return false;
            }
            if (ObjectType != other.ObjectType)
            {
                return false;
            }
            if (Parameter != other.Parameter)
            {
                return false;
            }
            if (Time != other.Time)
            {
                return false;
            }
            if (TimeType != other.TimeType)
            {
                return false;
            }
            if (WarnTime != other.WarnTime)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes one element of attributes. ObjectId goes through its getter, so input events save
        /// the input's encoded ID. Parameter and Time are the raw model values. Name and
        /// UndefinedData are written only when present.
        /// </summary>
        public void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement(XmlNodeName);
            writer.WriteAttributeString("Version", Convert.ToString(CurrentFileVersion));
            writer.WriteAttributeString("TimeType", TimeType.ToString());
            writer.WriteAttributeString("EventID", EventID.ToString());
            writer.WriteAttributeString("ActionType", ActionType.ToString());
            writer.WriteAttributeString("ObjectType", ObjectType.ToString());
            writer.WriteAttributeString("WarnTime", WarnTime.ToString());
            writer.WriteAttributeString("ObjectId", ObjectId.ToString());
            writer.WriteAttributeString("Parameter", ScheduleEvent.Parameter.ToString());
            writer.WriteAttributeString("Time", ScheduleEvent.Time.ToString());
            if (!String.IsNullOrEmpty(ScheduleEvent.Name))
            {
                writer.WriteAttributeString("Name", ScheduleEvent.Name.ToString());
            }
            if (this.UndefinedData != null)
            {
                writer.WriteAttributeString("UndefinedData", Convert.ToBase64String(this.UndefinedData));
            }            
            writer.WriteEndElement();
        }

        /// <summary>
        /// Rebuilds an event through the public setters, in an order that matters: ObjectType
        /// before ObjectId, so input addresses are decoded; and TimeType before Time, because the
        /// TimeType setter may zero Time. Missing attributes leave defaults, and a missing EventID
        /// becomes 0. Any exception is reported through ErrorHandler and yields null.
        /// </summary>
        public static ScheduleEventViewModel LoadFromXml(XmlNode node, SchedulesViewModel schedulesViewModel)
        {
            try
            {
                ScheduleEventViewModel scheduleEvent = new ScheduleEventViewModel(schedulesViewModel, Convert.ToUInt16(node.Attributes["EventID"]?.Value ?? "0"));

                if (node.Attributes["TimeType"] != null)
                {

                    scheduleEvent.TimeType = (ScheduleEventModel.EventTimeType)EnumUtils.EnumValueOf(node.Attributes["TimeType"].Value, typeof(ScheduleEventModel.EventTimeType));
                }

                // The older "Action" attribute is read first, so "ActionType" overrides it when
                // both are present.
                if (node.Attributes["Action"] != null)
                {
                    scheduleEvent.ActionType = (ActionType)EnumUtils.EnumValueOf(node.Attributes["Action"].Value, typeof(ActionType));
                }

                if (node.Attributes["ActionType"] != null)
                {
                    scheduleEvent.ActionType = (ActionType)EnumUtils.EnumValueOf(node.Attributes["ActionType"].Value, typeof(ActionType));
                }

                if (node.Attributes["ObjectType"] != null)
                {
                    scheduleEvent.ObjectType = (ObjectType)EnumUtils.EnumValueOf(node.Attributes["ObjectType"].Value, typeof(ObjectType));
                }

                if (node.Attributes["WarnTime"] != null)
                {
                    scheduleEvent.WarnTime = Convert.ToByte(node.Attributes["WarnTime"].Value);
                }

                if (node.Attributes["ObjectId"] != null)
                {
                    scheduleEvent.ObjectId = Convert.ToUInt32(node.Attributes["ObjectId"].Value);
                }

                if (node.Attributes["Parameter"] != null)
                {
                    scheduleEvent.Parameter = Convert.ToUInt32(node.Attributes["Parameter"].Value);
                }

                if (node.Attributes["Time"] != null)
                {
                    scheduleEvent.Time = Convert.ToUInt16(node.Attributes["Time"].Value);
                }

                if (node.Attributes["Name"] != null)
                {
                    // Name has no view-model property, so it is assigned on the model directly.
                    scheduleEvent.ScheduleEvent.Name = node.Attributes["Name"].Value;
                }

                if (node.Attributes["UndefinedData"] != null)
                {
                    scheduleEvent.UndefinedData = Convert.FromBase64String(node.Attributes["UndefinedData"].Value);
                }

                return scheduleEvent;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorMessage("Error loading schedule event file.", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, ex, TraceEventType.Information);
            }
            return null;
        }
       
        /// <summary>
        /// Orders by effective minute of the day, so sunrise and sunset events sort by their
        /// shifted times. A null other sorts before this event.
        /// </summary>
        public int CompareTo(ScheduleEventViewModel other)
        {
            if (other == null)
            {
                return 1;
            }

            return this.GetEventTimeInMinutes.CompareTo(other.GetEventTimeInMinutes);
        }

        /// <summary>
        /// The null-conditional invoke lets notifications be raised safely while nothing is
        /// subscribed, as during construction.
        /// </summary>
        protected void NotifyPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region static methods
        /// <summary>
        /// result1 arrives as a boxed uint (Parameter), so every cast unboxes it as uint first.
        /// </summary>
        static string GetActionString(ActionType actionType, object result1)
        {
            switch (actionType)
            {
                case ActionType.Start:
                case ActionType.Stop:
                    return actionType.ToString();
                case ActionType.SetLevel:
                    return "Set Intensity to " + result1 + "%";
                case ActionType.SetColor:
                    // On a little-endian machine GetBytes gives [R, G, B, A]. After the reverse,
                    // indices 3, 2 and 1 hold red, green and blue, matching the layout that Color
                    // packs.
                    byte[] ColorArray = BitConverter.GetBytes((uint)result1);
                    Array.Reverse(ColorArray, 0, ColorArray.Length);
                    return "Set Color to RGB(" + ColorArray[3] + "," + ColorArray[2] + "," + ColorArray[1] + ")";
                case ActionType.SetColorTemp:
                    return "Set Color Temp to " + result1 + "K";
                case ActionType.SetDeltaUV:
                    // Reinterprets the word as signed, so 0xFFFFFFFB shows as "Set Delta UV to
                    // -5%".
                    int result = (int)(uint)result1;
                    if (result > 0)
                    {
                        return ("Set Delta UV to " + result + "%");
                    }
                    else if (result < 0)
                    {
                        return ("Set Delta UV to " + result + "%");
                    }
                    else
                    {
                        return "Set Delta UV to 0";
                    }
                case ActionType.SetLink:
                    if ((uint)result1 == 0)
                    {
                        return "Unlinked";
                    }
                    else
                    {
                        return "Linked";
                    }
                // Lists each set flag joined by " & "; for example, bits 1 and 4 give "Mask ONs &
                // Mask TIMEOUTs". With no flags set the text is just "Mask".
                case ActionType.Mask:
                    uint maskResult = (uint)result1;
                    string MaskMessage = string.Empty;
                    if ((maskResult & 1) != 0) MaskMessage = "Mask ONs";
                    if ((maskResult & 2) != 0)
                    {
                        if (!string.IsNullOrEmpty(MaskMessage)) MaskMessage += " & ";
                        MaskMessage += "Mask OFFs";
                    }
                    if ((maskResult & 4) != 0)
                    {
                        if (!string.IsNullOrEmpty(MaskMessage)) MaskMessage += " & ";
                        MaskMessage += "Mask TIMEOUTs";
                    }
                    if (string.IsNullOrEmpty(MaskMessage)) MaskMessage = "Mask";
                    return MaskMessage;
                case ActionType.UnMask:
                    uint unmaskResult = (uint)result1;
                    string unMaskMessage = string.Empty;
                    if ((unmaskResult & 1) != 0) unMaskMessage = "Unmask ONs";
                    if ((unmaskResult & 2) != 0)
                    {
                        if (!string.IsNullOrEmpty(unMaskMessage)) unMaskMessage += " & ";
                        unMaskMessage += "Unmask OFFs";
                    }
                    if ((unmaskResult & 4) != 0)
                    {
                        if (!string.IsNullOrEmpty(unMaskMessage)) unMaskMessage += " & ";
                        unMaskMessage += "Unmask TIMEOUTs";
                    }
                    if (string.IsNullOrEmpty(unMaskMessage)) unMaskMessage = "Unmask";
                    return unMaskMessage;
                default:
                    return "None";
            }
        }

        /// <summary>
        /// Builds the "for ..." part of the description from system data, falling back to the raw
        /// number when a lookup returns null. Throws ArgumentException when systemData is null.
        /// Script and Input targets read this instance's Controller, ScriptId and Input rather than
        /// the objectId argument.
        /// </summary>
        string GetTargetString(ObjectType objectType, uint objectId, SystemDataModel systemData)
        {
            if (systemData == null)
            {
                throw new ArgumentException("Parameter cannot be null", nameof(systemData));
            }

            switch (objectType)
            {
                case ObjectType.Zone:
                    string zoneString;
                    ZoneModel zoneModel = systemData.Zones.GetZone(objectId);
                    if (zoneModel != null) // Zone Name
                    {
                        // Shows the default name in parentheses only for a renamed zone; ID 0xffff
                        // always shows just the name.
                        if (zoneModel.DefaultName == zoneModel.Name || objectId == 0xffff)
                        {
                            zoneString = "for " + zoneModel.Name;
                        }
                        else
                        {
                            zoneString = "for " + zoneModel.Name + " (" + zoneModel.DefaultName + ")";
                        }
                    }
                    else // Using the Address
                    {
                        zoneString = "for zone " + objectId;
                    }
                    zoneString += AddWarnTime();
                    return zoneString;

                case ObjectType.Group:
                    string groupString;
                    GroupViewModel groupModel = systemData.Groups.GetGroup(objectId);
                    if (groupModel != null)
                    {
                        if (groupModel.DefaultName == groupModel.Name)
                        {
                            groupString = "for " + groupModel.Name;
                        }
                        else
                        {
                            groupString = "for " + groupModel.Name + " (" + groupModel.DefaultName + ")";
                        }
                    }
                    else
                    {
                        groupString = "for group " + objectId;
                    }
                    groupString += AddWarnTime();
                    return groupString;

                case ObjectType.Channel:
                    string channelString;
                    // Splits the ID as RoomId and SceneOrChannelId do; 775 is channel 7 in room 3,
                    // looked up in area 0.
                    byte tempByte = (byte)objectId;
                    uint tempRoom = objectId >> 8;
                    RoomModel roomChannels = systemData.Areas.GetRoom(0, tempRoom);
                    if (roomChannels != null)
                    {
                        ChannelAssignmentModel channel = roomChannels.GetChannelAssignment(tempByte);
                        if (channel != null)
                        {
                            channelString = "for channel " + channel.Name + " in room " + roomChannels.Name;
                        }
                        else
                        {
                            channelString = "for channel " + tempByte + " in room " + roomChannels.Name;
                        }
                    }
                    else
                    {
                        channelString = "for channel " + tempByte + " in room " + tempRoom;
                    }
                    channelString += AddWarnTime();
                    return channelString;

                case ObjectType.Scene:
                    string sceneString;
                    // Same split as for channels; 775 is scene 7 in room 3.
                    byte tempByte2 = (byte)objectId;
                    uint tempRoom2 = objectId >> 8;
                    RoomModel roomScenes = systemData.Areas.GetRoom(0, tempRoom2);
                    if (roomScenes != null)
                    {
                        SceneModel scene = roomScenes.Scenes.GetScene(tempByte2);
                        if (scene != null)
                        {
                            sceneString = "for scene " + scene.Name + " in room " + roomScenes.Name;
                        }
                        else
                        {
                            sceneString = "for scene " + tempByte2 + " in room " + roomScenes.Name;
                        }
                    }
                    else
                    {
                        sceneString = "for scene " + tempByte2 + " in room " + tempRoom2;
                    }
                    sceneString += AddWarnTime();
                    return sceneString;                

                case ObjectType.Script:
                    string tempString;
                    ScriptControllerViewModel scriptController = systemData.ScriptVM.GetScriptController(this.Controller);
                    if (scriptController != null)
                    {
                        ScriptViewModel script = scriptController.GetScript(this.ScriptId);
                        if (script != null)
                        {
                            tempString = "the script " + script.Name + " on controller " + scriptController.NameAndHotel;
                        }
                        else
                        {
                            tempString = "the script " + this.ScriptId + " on controller " + scriptController.NameAndHotel;
                        }
                    }
                    else
                    {
                        tempString = "the script " + this.ScriptId + " on controller " + this.Controller;
                    }
                    tempString += AddWarnTime();
                    return tempString;

                case ObjectType.Input:
                    string tempString2;
                    if (this.Input != null)
                    {
                        tempString2 = "for input " + Input.NameAndDevice;
                    }
                    else
                    {
                        tempString2 = "for input ";
                    }
                    tempString2 += AddWarnTime();
                    return tempString2;

                case ObjectType.Link:
                    // Link targets get no warn-time suffix; when the room lookup fails, the ID is
                    // passed to RoomNumberConvert.RoomLetter instead.
                    RoomModel room = systemData.Areas.GetRoom(0, objectId);
                    if (room != null)
                    {
                        return ("room " + room.Name);
                    }
                    return ("rooms " + RoomNumberConvert.RoomLetter(objectId));

                case ObjectType.None:
                default:
                    return (string.Empty);
            }
        }

        /// <summary>
        /// The warning is described only for a SetLevel action with a level of 0; every other
        /// action yields an empty suffix.
        /// </summary>
        private string AddWarnTime()
        {
            if (this.ActionType == ActionType.SetLevel && this.Parameter == 0) // if it is a turn off action
            {
                return " and warn " + WarnTime + " minutes before turning off";
            }
            return string.Empty;
        }

        private void SchedulesViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Only a location change matters here: it moves the sunrise and sunset times shown
                // by GetSunRiseSunset.
                case nameof(SchedulesViewModel.GeographicLocation):
                    NotifyPropertyChanged(nameof(GetSunRiseSunset));
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
