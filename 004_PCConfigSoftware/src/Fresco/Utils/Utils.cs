/*
 * Plain data models for day schedules, special days, astronomic and daylight-saving settings and
 * schedule events, plus a bindable radio flag and a built-in holiday table. Each constructor
 * copies its arguments into properties and fills in derived values such as default names, a
 * composed event name and the two dst_t records. The classes share no state; HolidayData builds a
 * new dictionary on each call. The date formats in that table, a bare "M/D" or a list of
 * "M/D/YYYY" per year, are the two forms that SpecialAssignItemModel.CurrentSpecialDayDate
 * handles.
 */
using Fresco.Utils.ViewModel;
using PC_Config_Software.Group.ViewModel;
using PC_Config_Software.Inputs.ViewModel;
using PC_Config_Software.Scene;
using PC_Config_Software.Zone;
using System;
using System.Collections.Generic;

namespace Fresco.Utils
{
    public class DaySheduleModel
    {
        /// <summary>
        /// Optional lists and byte arrays stay null when omitted; nothing here creates empty ones.
        /// Only an exactly empty name is replaced, so id 7 gives "Schedule7", while a null name
        /// stays null.
        /// </summary>
        public DaySheduleModel(ushort _daySchedule_id_id, byte _eventListID,EventListViewModel scheduleEventListViewModel, string dayScheduleName, schedule_type_t _daySchedule_id_schedule_type = schedule_type_t.SCHEDULE_TYPE_NONE, ushort _recurrenceID = 0, uint _dayScheduleWeeklyDate = 0, List<string> _dayScheduleYearlyDate = null, List<string> _dayScheduleOnetimeDate = null, string _dateRun = "", byte [] _undefinedData = null, Dictionary<int,List<String>> _recurrenceGroups = null)
        {
            // dse is local and is only used to read the id for the default name. It is not stored
            // in any property.
            day_schedule_id_t dse = new day_schedule_id_t();
            dse.schedule_type = _daySchedule_id_schedule_type;

            dse.schedule_type = DaySchedule_id_schedule_type;
            dse.id = _daySchedule_id_id;
            DaySchedule_id_schedule_type = _daySchedule_id_schedule_type;
            DaySchedule_id_id = _daySchedule_id_id;
            Schedule_EventListID = _eventListID;
            DaySchedule_RecurrenceID = _recurrenceID;
            DayScheduleWeeklyDate = _dayScheduleWeeklyDate;
            DayScheduleYearlyDate = _dayScheduleYearlyDate;
            DayScheduleOnetimeDate = _dayScheduleOnetimeDate;
            DayScheduleUndefinedData = _undefinedData;
            RecurrenceGroups = _recurrenceGroups;

            if (dayScheduleName == "")
            {
                dayScheduleName = "Schedule" + dse.id.ToString();
            }

            DayScheduleName = dayScheduleName;
            ScheduleEventListViewModel = scheduleEventListViewModel;
            DateRun = _dateRun;
        }

        /// <summary>
        /// Gets or sets the schedule_type.
        /// </summary>
        public schedule_type_t DaySchedule_id_schedule_type { get; set; }
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        public ushort DaySchedule_id_id { get; set; }
        /// <summary>
        /// Gets or sets the schedule_ EventListID.
        /// </summary>
        public byte Schedule_EventListID { get; set; }

        /// <summary>
        /// Gets or sets the day schedule recurrence.
        /// </summary>
        public ushort DaySchedule_RecurrenceID { get; set; }

        public uint DayScheduleWeeklyDate { get; set; }
        public List<string> DayScheduleYearlyDate { get; set; }

        public List<string> DayScheduleOnetimeDate { get; set; }

        public Dictionary<int, List<String>> RecurrenceGroups { get; set; }

        /// <summary>
        /// Gets or sets the name of the day schedule.
        /// </summary>
        public string DayScheduleName { get; set; }
        /// <summary>
        /// Gets or sets the schedule event list view model.
        /// </summary>
        public EventListViewModel ScheduleEventListViewModel { get; set; }
        /// <summary>
        /// Gets or sets the date run.
        /// </summary>
        public string DateRun { get; set; }

        public byte[] DayScheduleUndefinedData { get; set; }
    }

    /// <summary>
    /// One special-day assignment: a name, its date strings, the recurrence type with its display
    /// text, and the day schedule to run. Properties hold the constructor arguments as given.
    /// </summary>
    public class SpecialAssignItemModel
    {
        public SpecialAssignItemModel(string _specialDayName, List<string> _specialDayDate, schedule_type_t _specialDayRecurrence,string specialDayRecurrenceDisp,
            DaySheduleModel _specialDaySchedule, int _specialDayRecurrenceID = 0)
        {
            SpecialDayName = _specialDayName;
            SpecialDayDate = _specialDayDate;
            SpecialDayRecurrence = _specialDayRecurrence;
            SpecialDayRecurrenceDisp = specialDayRecurrenceDisp;
            SpecialDaySchedule = _specialDaySchedule;
            SpecialDayRecurrenceID = _specialDayRecurrenceID; 
        }
        public string SpecialDayName { get; set; }
        public List<string> SpecialDayDate { get; set; }
        public schedule_type_t SpecialDayRecurrence { get; set; }
        public string SpecialDayRecurrenceDisp { get; set; }

        public DaySheduleModel SpecialDaySchedule {get;set;}

        public int SpecialDayRecurrenceID { get; set; }

        /// <summary>
        /// Picks the date to show for this special day. A single entry is returned as is. If the
        /// first entry has month, day and year parts, the first entry that is not before the
        /// current moment is returned. Otherwise the first entry is used. For example, with the
        /// dates "4/20/2014" through "3/31/2024" and a clock past all of them, the result is
        /// "4/20/2014".
        /// </summary>
        public string CurrentSpecialDayDate
        {
            get
            {
                try
                {

                    // A null list throws here, and an empty list throws at index 0. Both land in
                    // the catch and give an empty string.
                    if ((SpecialDayDate.Count == 1))              
                    {
                        return SpecialDayDate[0];
                    }

                    if (SpecialDayDate[0].Split('/').Length == 3)
                    {
                        foreach (string dt in SpecialDayDate)
                        {
                            // DateTime.Parse reads the text with the current culture, so a date it
                            // cannot read ends in the catch and returns an empty string. The
                            // comparison includes the time of day: today's date parses as
                            // midnight, is earlier than now, and is skipped.
                            if (DateTime.Parse(dt) >= DateTime.Now)
                            {
                                return dt;
                            }
                        }
                    }
                    
                    // Reached when every dated entry has passed or the entries have no year.
                    return SpecialDayDate[0];
                    

                }
                catch { }

                return string.Empty;
            }
        }
    }

    /// <summary>
    /// Location and daylight-saving settings. The constructor keeps the begin and end DST fields
    /// twice: as flat properties and inside Dst_begin and Dst_end. Nothing links the two, so
    /// setting Month_begin later does not change Dst_begin.month, and the reverse is also true.
    /// </summary>
    public class AstronomicSettingsModel
    {
        public AstronomicSettingsModel(ushort flags,short index,short longitude,short latitude,short timeZone, byte month_begin, byte week_of_month_begin, byte day_of_week_begin, ushort time_of_change_begin, ushort time_offset_begin, byte month_end, byte week_of_month_end, byte day_of_week_end, ushort time_of_change_end, ushort time_offset_end, string name, string sunrise, string sunset)
        {
            Month_begin = month_begin;
            Week_of_month_begin = week_of_month_begin;
            Day_of_week_begin = day_of_week_begin;
            Time_of_change_begin = time_of_change_begin;
            Time_offset_begin = time_offset_begin;
            Month_end = month_end;
            Week_of_month_end = week_of_month_end;
            Day_of_week_end = day_of_week_end;
            Time_of_change_end = time_of_change_end;
            Time_offset_end = time_offset_end;

            dst_t dst_Begin = new dst_t();
            dst_Begin.month = month_begin;
            dst_Begin.week_of_month = week_of_month_begin;
            dst_Begin.day_of_week = day_of_week_begin;
            dst_Begin.time_of_change = time_of_change_begin;
            dst_Begin.time_offset = time_offset_begin;

            dst_t dst_End = new dst_t();
            dst_End.month = month_end;
            dst_End.week_of_month = week_of_month_end;
            dst_End.day_of_week = day_of_week_end;
            dst_End.time_of_change = time_of_change_end;
            dst_End.time_offset = time_offset_end;

            Flags = flags;
            Dst_begin = dst_Begin;
            Dst_end = dst_End;
            Index = index;
            Longitude = longitude;
            Latitude = latitude;
            TimeZone = timeZone;
            Name = name;
            Sunrise = sunrise;
            Sunset = sunset;
        }

        public byte Month_begin { get; set; }

        public byte Week_of_month_begin { get; set; }

        public byte Day_of_week_begin { get; set; }

        public ushort Time_of_change_begin { get; set; }

        public ushort Time_offset_begin { get; set; }

        public byte Month_end { get; set; }

        public byte Week_of_month_end { get; set; }

        public byte Day_of_week_end { get; set; }

        public ushort Time_of_change_end { get; set; }

        public ushort Time_offset_end { get; set; }

        public ushort Flags { get; set; }

        public dst_t Dst_begin { get; set; }

        public dst_t Dst_end { get; set; }

        public short Index { get; set; }

        public short Longitude { get; set; }

        public short Latitude { get; set; }

        public short TimeZone { get; set; }

        public string Name { get; set; }

        public string Sunrise { get; set; }

        public string Sunset { get; set; }
    }

    /// <summary>
    /// One event record with its id parts, action, target object, parameter and time. The
    /// constructor also builds a readable name in Event_Name_String.
    /// </summary>
    public class _Event_Model
    {
        
        public _Event_Model(byte _event_id_area, event_time_type_t _event_id_time_type, ushort _event_id_id, 
            action_type_t _event_actionType, obj_type_t _event_obj_type, byte _event_warn, uint _event_obj_id, 
            uint _event_parameter, ushort _event_time, byte[] _data = null)
        {
            // ei is built here but never stored, so it has no effect on the model.
            event_id_t ei = new event_id_t();
            ei.time_type = _event_id_time_type;
            ei.id = _event_id_id;

            Event_id_area =  _event_id_area;
            Event_id_time_type = _event_id_time_type;
            Event_id_id = _event_id_id;
            Event_ActionType = _event_actionType;
            Event_Obj_type = _event_obj_type;
            Event_Warn = _event_warn;
            Event_Obj_id = _event_obj_id;
            Event_Parameter = _event_parameter;
            Event_Time = _event_time;

            // A colon goes before the last two digits for values from 1000 up, and after the first
            // digit below that. For example, 1830 becomes "18:30" and 930 becomes "9:30".
            var eventtime = _event_time >= 1000 ? _event_time.ToString().Insert(2, ":") : _event_time.ToString().Insert(1, ":");
            // The parts are joined with no separator between the time and the action name. For
            // example, id 3, time 930, ACTION_SET_LEVEL and parameter 50 give
            // "Event3_9:30ACTION_SET_LEVEL_50".
            string eventNameString = "Event" + _event_id_id.ToString() + "_" + eventtime.ToString() + _event_actionType.ToString()+"_"+_event_parameter.ToString();

            Event_Name_String = eventNameString;
            
        }

        public byte Event_id_area
        {
            get;
            set;
        }

        public event_time_type_t Event_id_time_type
        {
            get;
            set;
        }

        public ushort Event_id_id
        {
            get;
            set;
        }

        public action_type_t Event_ActionType
        {
            get;
            set;
        }

        public obj_type_t Event_Obj_type
        {
            get;
            set;
        }

        public byte Event_Warn
        {
            get;
            set;
        }

        public uint Event_Obj_id
        {
            get;
            set;
        }

        public uint Event_Parameter
        {
            get;
            set;
        }

        public ushort Event_Time
        {
            get;
            set;
        }

        /// <summary>
        /// The constructor does not set this, so it stays null until someone assigns it.
        /// </summary>
        public byte[] Event_Name
        {
            get;
            set;
        }

        public string Event_Name_String
        {
            get;
            set;
        }
    }

    /// <summary>
    /// One row of the editable event list. The time is held as separate hour, minute and am/pm
    /// strings plus a minute count, and the target object is kept both as raw ids and as the zone,
    /// group, channel, scene or input model for display.
    /// </summary>
    public class EventListModel
    {
        /// <summary>
        /// The optional arguments default to 0 minutes, lower object byte 1, room id 1 and offset
        /// text "after".
        /// </summary>
        public EventListModel(event_time_type_t _event_id_time_type, ushort _event_id_id, 
            action_type_t _event_actionType, obj_type_t _event_obj_type, byte _event_warn, uint _event_obj_id, 
            uint _event_parameter, string _event_time_hr, string _event_time_min,string _event_time_ampm, string _event_name,
            ZoneModel _event_lowerByteObjID_showName_zone, GroupModel _event_lowerByteObjID_showName_group,
            ChannelAssignmentModel _event_lowerByteObjID_showName_channel, SceneModel _event_lowerByteObjID_showName_scene, 
            InputViewModel _event_lowerByteObjID_showName_input, ushort _event_time_in_minutes = 0, byte _event_lowerByteObjID = 1, uint _event_upperByteRoomID = 1, 
            string _event_time_offset = "after", byte[] _undefinedData = null)
        {
            Event_id_time_type = _event_id_time_type;
            Event_id_id = _event_id_id;
            Event_ActionType = _event_actionType;
            Event_Obj_type = _event_obj_type;
            Event_Warn = _event_warn;
            Event_Obj_id = _event_obj_id;
            Event_Parameter = _event_parameter;
            Event_Time_Hr = _event_time_hr;
            Event_Time_Min = _event_time_min;
            Event_Time_Ampm = _event_time_ampm;

            // The default name has a space, "Event 3", unlike the "Event3_..." form in
            // _Event_Model. A null name is kept as null.
            if (_event_name == "")
            {
                _event_name = "Event " + _event_id_id.ToString();
            }

            EventNameString = _event_name;
            Event_lowerByteObjID = _event_lowerByteObjID;
            Event_lowerByteObjID_showName_zone = _event_lowerByteObjID_showName_zone;
            Event_lowerByteObjID_showName_group = _event_lowerByteObjID_showName_group;
            Event_lowerByteObjID_showName_channel = _event_lowerByteObjID_showName_channel;
            Event_lowerByteObjID_showName_scene = _event_lowerByteObjID_showName_scene;
            Event_lowerByteObjID_showName_input = _event_lowerByteObjID_showName_input;
            Event_upperByteRoomID = _event_upperByteRoomID;
            Event_time_offset = _event_time_offset;
            Event_time_in_minutes = _event_time_in_minutes;
            Event_undefined_data = _undefinedData;
        }

        public event_time_type_t Event_id_time_type
        {
            get;
            set;
        }

        public ushort Event_id_id
        {
            get;
            set;
        }

        public action_type_t Event_ActionType
        {
            get;
            set;
        }

        public obj_type_t Event_Obj_type
        {
            get;
            set;
        }

        public byte Event_Warn
        {
            get;
            set;
        }

        public uint Event_Obj_id
        {
            get;
            set;
        }

        public uint Event_Parameter
        {
            get;
            set;
        }

        public string Event_Time_Hr
        {
            get;
            set;
        }

        public string Event_Time_Min
        {
            get;
            set;
        }

        public string Event_Time_Ampm
        {
            get;
            set;
        }

        public string EventNameString
        {
            get;
            set;
        }

        public byte Event_lowerByteObjID
        {
            get;
            set;
        }

        /// <summary>
        /// This is not set by the constructor, so it stays 0.
        /// </summary>
        public byte Event_lowerByteObjID_show
        {
            get;
            set;
        }

        public ZoneModel Event_lowerByteObjID_showName_zone
        {
            get;
            set;
        }

        public GroupModel Event_lowerByteObjID_showName_group
        {
            get;
            set;
        }

        public ChannelAssignmentModel Event_lowerByteObjID_showName_channel
        {
            get;
            set;
        }

        public SceneModel Event_lowerByteObjID_showName_scene
        {
            get;
            set;
        }

        public InputViewModel Event_lowerByteObjID_showName_input
        {
            get;
            set;
        }

        public uint Event_upperByteRoomID
        {
            get;
            set;
        }

        public string Event_time_offset
        {
            get;
            set;
        }

        public ushort Event_time_in_minutes
        {
            get;
            set;
        }

        public byte[] Event_undefined_data
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Wraps a single EventListModel so it can be placed in a grouped collection.
    /// </summary>
    public class Schedule_Event_GroupModel
    {
        public Schedule_Event_GroupModel(EventListModel event_list)
        {
            Event_list = event_list;     
        }
        
        public EventListModel Event_list { get; set; }
    }

    /// <summary>
    /// A radio-button state that raises a change notification for RadioIsChecked only when
    /// CheckPropertyChanged returns true. It has no access modifier, so it is internal to this
    /// assembly.
    /// </summary>
    class NotifiableIsChecked : NotifyProperyChangedBase
    {
        bool _RadioIsChecked;

        public bool RadioIsChecked
        {
            get { return _RadioIsChecked; }
            set
            {
                if (CheckPropertyChanged("RadioIsChecked", ref _RadioIsChecked, ref value))
                {
                    FirePropertyChanged("RadioIsChecked");
                }
            }
        }
    }    

    /// <summary>
    /// Returns the built-in holidays keyed by name. Fixed-date holidays have one "M/D" entry that
    /// repeats every year. Movable ones list one "M/D/YYYY" date for each year from 2014 to 2024 in
    /// ascending order, and CurrentSpecialDayDate relies on that order to find the next date. Keys
    /// must stay unique, because Dictionary.Add throws on a repeated name.
    /// </summary>
    public static class HolidayData
    {
        public static Dictionary<string,List<string>> Getdates()
        {
            Dictionary<string, List<string>> HolidayDictionary = new Dictionary<string, List<string>>();
            
            List<string> dates = new List<string>() { "1/1"};
            HolidayDictionary.Add("New Year's Day",dates);

            // Years must stay in ascending order here. The search for the upcoming date stops at
            // the first date that has not yet passed, so an out-of-order entry would be chosen too
            // early.
            dates = new List<string>() {"1/20/2014","1/19/2015","1/18/2016","1/16/2017","1/15/2018","1/21/2019",
                                        "1/20/2020","1/18/2021","1/17/2022","1/16/2023","1/15/2024" };
            HolidayDictionary.Add("Martin Luther King Day", dates);

            dates = new List<string>() { "2/14" };
            HolidayDictionary.Add("Valentine's Day", dates);

            dates = new List<string>() {"2/17/2014","2/16/2015","2/15/2016","2/20/2017","2/19/2018","2/18/2019",
                                        "2/17/2020","2/15/2021","2/21/2022","2/20/2023","2/19/2024" };
            HolidayDictionary.Add("Presidents Day", dates);

            dates = new List<string>() { "3/17" };
            HolidayDictionary.Add("St. Patrick's Day", dates);

            dates = new List<string>() {"4/20/2014","4/5/2015","3/27/2016","4/16/2017","4/1/2018","4/21/2019",
                                        "4/12/2020","4/4/2021","4/17/2022","4/9/2023","3/31/2024" };
            HolidayDictionary.Add("Easter", dates);

            dates = new List<string>() {"4/18/2014","4/3/2015","3/25/2016","4/14/2017","3/30/2018","4/19/2019",
                                        "4/10/2020","4/2/2021","4/15/2022","4/7/2023","3/29/2024" };
            HolidayDictionary.Add("Good Friday", dates);

            dates = new List<string>() {"5/26/2014","5/25/2015","5/30/2016","5/29/2017","5/28/2018","5/27/2019",
                                        "5/25/2020","5/31/2021","5/30/2022","5/29/2023","5/27/2024" };
            HolidayDictionary.Add("Memorial Day", dates);

            dates = new List<string>() { "7/4" };
            HolidayDictionary.Add("Independence Day", dates);

            dates = new List<string>() {"9/1/2014","9/7/2015","9/5/2016","9/4/2017","9/3/2018","9/2/2019",
                                        "9/7/2020","9/6/2021","9/5/2022","9/4/2023","9/2/2024" };
            HolidayDictionary.Add("Labor Day", dates);

            dates = new List<string>() {"10/13/2014","10/12/2015","10/10/2016","10/9/2017","10/8/2018","10/14/2019",
                                        "10/12/2020","10/11/2021","10/10/2022","10/9/2023","10/14/2024" };
            HolidayDictionary.Add("Columbus Day", dates);

            dates = new List<string>() { "10/31" };
            HolidayDictionary.Add("Halloween", dates);

            dates = new List<string>() { "11/11" };
            HolidayDictionary.Add("Veterans Day", dates);

            dates = new List<string>() {"11/27/2014","11/26/2015","11/24/2016","11/23/2017","11/22/2018","11/28/2019",
                                        "11/26/2020","11/25/2021","11/24/2022","11/23/2023","11/28/2024" };
            HolidayDictionary.Add("Thanksgiving Day", dates);

            dates = new List<string>() { "12/25" };
            HolidayDictionary.Add("Christmas Day", dates);

            dates = new List<string>() { "12/31" };
            HolidayDictionary.Add("New Year's Eve", dates);

            return HolidayDictionary;
        }
    }
}
