/*
 * Loads a scheduler's binary files from a folder into a ScheduleViewModel and into event-list view
 * models. ReadScheduleFile is the main path. It clears the daily and special assignment tables and
 * takes schedule names from the system data, or from an old-format SCNAMES.BIN, which it then
 * deletes. It then walks the CRC-checked records of ASSIGN.BIN and builds weekly rows or one-time
 * and annual special rows, calling ReadEventList the first time an event list id has no row to
 * reuse. Every record file shares one layout: a format-version byte, a little-endian Int16 record
 * size when the version is 2 or more, then repeated pairs of a two-byte CRC and the record bytes.
 * ReadAstroFile must install AstronomicSettings before calling CalculateSunRiseSet, because that
 * method reads the DST rules from the view model.
 */
using Fresco.Utils.ViewModel;
using PC_Config_Software.App;
using PC_Config_Software.Group;
using PC_Config_Software.Room;
using PC_Config_Software.Scene;
using PC_Config_Software.Utility;
using PC_Config_Software.Zone;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Fresco.Utils;
using PC_Config_Software.Inputs;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Diagnostics;

namespace Fresco.Utils.FileUtils
{
    /// <summary>
    /// Stateless reader. Each public method takes the paths and target models it needs as
    /// arguments, so calls share nothing but the view models passed in.
    /// </summary>
    public static class ReadSchedulerFiles
    {
        #region Structs

        /// <summary>
        /// Holds sunrise and sunset as minutes after midnight. CalculateSunRiseSet leaves both at 0
        /// when it cannot compute them or when a sum reaches 1440.
        /// </summary>
        public struct CalSunRiseSet
        {
            public ushort sunrise { get; set; }
            public ushort sunset { get; set; }
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Restricts the types BinaryFormatter may build from SCNAMES.BIN. Allowed are byte,
        /// string, arrays of either, and System.Collections.Generic types from the core library
        /// whose generic arguments are all byte or string, such as Dictionary&lt;byte,string&gt;
        /// and KeyValuePair&lt;byte,string&gt;[]. Any other type throws, and ReadScheduleFile turns
        /// that into a false result.
        /// </summary>
        private sealed class ScheduleNamesBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // With throwOnError false, an unresolvable name gives null rather than an
                // exception, and null falls through to the throw below.
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                // Arrays are judged by their element type, so byte[] and string[] pass the same
                // test as byte and string.
                Type element = (type != null && type.IsArray) ? type.GetElementType() : type;
                // The assembly comparison keeps accepted types to the core library that defines
                // object, so a look-alike type from another assembly in the same namespace is
                // rejected.
                if (element != null && element.Assembly == typeof(object).Assembly
                    && (element == typeof(byte) || element == typeof(string)
                        || (element.Namespace == "System.Collections.Generic"
                            && element.GetGenericArguments().All(t => t == typeof(byte) || t == typeof(string)))))
                {
                    return type;
                }
                // The thrown SerializationException aborts Deserialize. The caller's
                // SerializationException handler reports it as an error opening the schedule.
                throw new SerializationException("Unexpected type in schedule names file: " + typeName);
            }
        }

        #endregion

        #region ReadScheduleFile Methods
        /// <summary>
        /// filePath is the folder holding the .BIN files. The method returns false after reporting
        /// through ErrorHandler when listing, reading, deleting or decoding fails. It returns true
        /// otherwise, including when the view model is null or the folder does not exist, in which
        /// case nothing is read or cleared. Rows added before a failure stay in the tables.
        /// </summary>
        public static bool ReadScheduleFile(string filePath, ScheduleViewModel _scheduleViewModelInstance, MainDocumentClass mainDocWinForms)
        {
            day_schedule_data_t _dayscheduleData = new day_schedule_data_t();
            if (_scheduleViewModelInstance != null)
            {

                if (Directory.Exists(filePath))
                {
                   
                    // The daily and special tables are the live collections of the view model, so
                    // rows added below appear in it directly.
                    ObservableCollection<DaySheduleModel> _dayScheduleCollection = _scheduleViewModelInstance.DayScheduleCollection;
                    ObservableCollection<DaySheduleModel> _dayAssignmentTable = _scheduleViewModelInstance.DailyAssignmentTable;
                    ObservableCollection<SpecialAssignItemModel> _specialAssignmentTable = _scheduleViewModelInstance.SpecialAssignmentTable;

                    // Both tables are emptied before reading so that a reload does not duplicate
                    // rows. DayScheduleCollection is left as it is.
                    _dayAssignmentTable.Clear();
                    _specialAssignmentTable.Clear();

                    string[] paths = new string[] { "" };
                    try
                    {
                        // Only *.BIN files directly in the folder are listed. The loop below picks
                        // ASSIGN.BIN out of this list by name.
                        paths = Directory.GetFiles(filePath, "*.BIN");
                        List<string> listDirs = new List<string>();
                        listDirs.AddRange(paths);
                    }
                    catch (IOException e)
                    {
                        // A listing failure ends the load before any names or records are read.
                        ErrorHandler.ErrorMessage("Error reading file list.", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, e, TraceEventType.Error);
                        return false;
                    }
                    Dictionary<byte, string> _scheduleNameDictionary = new Dictionary<byte, string>();
                    // The names start as the system data's own dictionary object, assigned by
                    // reference. The freshly created dictionary above is discarded.
                    _scheduleNameDictionary = mainDocWinForms.SystemData.SchNames;
                    // SCNAMES.BIN holds the names in the old BinaryFormatter format. When present,
                    // its dictionary replaces the system data names for this load only; this
                    // method does not write them back.
                    string _scheduleNameFile = Path.Combine(filePath, "SCNAMES.BIN");
                    if (File.Exists(_scheduleNameFile))
                    {
                        try
                        {
                            using (Stream stream = File.Open(_scheduleNameFile, FileMode.Open))
                            {
                                BinaryFormatter bin = new BinaryFormatter();
                                // The binder is set before Deserialize so that every type named in
                                // the stream goes through ScheduleNamesBinder.
                                bin.Binder = new ScheduleNamesBinder();
                                // A stream whose root object is some other allowed type, such as a
                                // string, fails this cast and lands in the InvalidCastException
                                // handler.
                                _scheduleNameDictionary = (Dictionary<byte, string>)bin.Deserialize(stream);
                            }
                        }
                        catch (IOException e)
                        {
                            ErrorHandler.ErrorMessage("Error opening schedule.", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, e, TraceEventType.Error);
                            return false;
                        }
                        catch (SerializationException e)
                        {
                            ErrorHandler.ErrorMessage("Error opening schedule.", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, e, TraceEventType.Error);
                            return false;
                        }
                        catch (InvalidCastException e)
                        {
                            ErrorHandler.ErrorMessage("Error opening schedule.", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, e, TraceEventType.Error);
                            return false;
                        }
                        try
                        {
                            // The old file is deleted only after it was read without error. A
                            // delete failure aborts the whole load before ASSIGN.BIN is processed.
                            File.Delete(_scheduleNameFile);
                        }
                        catch (IOException e)
                        {
                            ErrorHandler.ErrorMessage("Error deleting old format schedule names file.", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, e, TraceEventType.Error);
                            return false;
                        }
                    }

                    // A recSize of 0 marks a format without a size header (version below 2). In
                    // that case each record is read at exactly the struct size and no extra bytes
                    // are kept.
                    short recSize = 0;
                    foreach (string dirName in paths)
                    {
                        // The test is a substring match on the full path returned by GetFiles, and
                        // the existence check guards against the file vanishing since the listing.
                        if (dirName.Contains("ASSIGN.BIN") && File.Exists(dirName))
                        {
                            try
                            {
                                using (BinaryReader reader = new BinaryReader(File.Open(dirName, FileMode.Open)))
                                {
                                    // An empty ASSIGN.BIN ends the load with false and no error
                                    // message. Failures further down are caught and reported by
                                    // the handler at the end.
                                    if (reader.BaseStream.Length < 1)
                                    {
                                        reader.Close();
                                        return false;
                                    }

                                    byte bin_frmt_ver = reader.ReadByte();
                                    // size is the unmanaged size of day_schedule_t, the minimum
                                    // record length this reader can map onto the struct.
                                    int size = Marshal.SizeOf(typeof(day_schedule_t));

                                    // From format version 2, and only when two more bytes exist,
                                    // the header carries the record size as a little-endian Int16.
                                    // For example, version 2 followed by bytes 0x18 0x00 gives
                                    // recSize 24.
                                    if (bin_frmt_ver >= 2 && reader.BaseStream.Position + 2 <= reader.BaseStream.Length)
                                    {
                                        recSize = reader.ReadInt16();
                                        // A record shorter than the struct cannot be mapped, so
                                        // the file is refused as an incompatible version. Longer
                                        // records are accepted and their tail is kept below.
                                        if (recSize < size)
                                        {
                                            ErrorHandler.ErrorMessage("The schedule file record size is " + recSize + ", expecting " + size + ".",
                                                                            ErrorTypes.IncompatibleVersion, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
                                            return false;
                                        }
                                    }
                                    // Records follow one another until the end of the stream. Each
                                    // is a two-byte CRC followed by byteSiz bytes of schedule
                                    // data.
                                    while (reader.BaseStream.Position != reader.BaseStream.Length)
                                    {
                                        day_schedule_t _dayScheduleRead = new day_schedule_t();

                                        byte[] crc = reader.ReadBytes(2);
                                        int byteSiz = Marshal.SizeOf(typeof(day_schedule_t));

                                        // When the header declares longer records, the read length
                                        // grows to recSize. For example, with a 20-byte struct and
                                        // recSize 24, byteSiz becomes 20 + 4 = 24, so the next
                                        // record starts at the right offset.
                                        if (recSize > byteSiz)
                                            byteSiz = byteSiz + (recSize - byteSiz);

                                        byte[] dayscheduleData = new byte[byteSiz];
                                        // ReadBytes returns a new array, replacing the one
                                        // allocated just above. Near the end of the stream it may
                                        // return fewer bytes than asked for.
                                        dayscheduleData = reader.ReadBytes(byteSiz); // Schedule data.

                                        // The stored CRC is little-endian. Bytes 0x34, 0x12 give
                                        // 0x12 * 256 + 0x34 = 0x1234. A record whose CRC does not
                                        // match is skipped without a message, and reading goes on
                                        // with the next one.
                                        if (Utilities.GetCRC16(dayscheduleData) == crc[1] * 256 + crc[0])
                                        {
                                            // The array is pinned so that PtrToStructure can copy
                                            // from a fixed address. The handle is freed right
                                            // after the struct copy is made.
                                            GCHandle handle = GCHandle.Alloc(dayscheduleData, GCHandleType.Pinned);
                                            _dayScheduleRead = (day_schedule_t)Marshal.PtrToStructure(
                                            handle.AddrOfPinnedObject(), typeof(day_schedule_t));
                                            handle.Free();

                                            String nameSch = "";
                                            // Records with event list id 0 add nothing. This
                                            // includes the extra-byte copy, which sits inside this
                                            // block.
                                            if (_dayScheduleRead.eventListID != 0)
                                            {
                                                // Known ids take their stored name. Others get a
                                                // generated name, for example id 7 becomes "Schedule
                                                // 7".
                                                if (_scheduleNameDictionary.ContainsKey(_dayScheduleRead.eventListID))
                                                {
                                                    nameSch = _scheduleNameDictionary[_dayScheduleRead.eventListID];
                                                }
                                                else
                                                {
                                                    nameSch = "Schedule " + _dayScheduleRead.eventListID;
                                                }
                                                // Weekly records produce one row per event list in
                                                // the daily table. Each record contributes a single
                                                // weekday bit to that row.
                                                if (_dayScheduleRead.schedule_id.schedule_type == schedule_type_t.SCHEDULE_TYPE_WEEKLY)
                                                {
                                                    // If a weekly row for this list already exists, only
                                                    // its weekday mask changes, and no event list file
                                                    // is read again.
                                                    DaySheduleModel existingListIdAssignment = _dayAssignmentTable.Where(ds => ds.Schedule_EventListID == _dayScheduleRead.eventListID).FirstOrDefault();
                                                    if (existingListIdAssignment != null)
                                                    {
                                                        // Each weekday maps to one bit. Weekday 3 gives 1 <<
                                                        // 3 = 8, so an existing mask of 0x02 becomes 0x0A.
                                                        int currentSelectedWeeklyDay = 1 << (_dayScheduleRead.weekday);
                                                        int tmp = (int)existingListIdAssignment.DayScheduleWeeklyDate;
                                                        tmp |= currentSelectedWeeklyDay;
                                                        existingListIdAssignment.DayScheduleWeeklyDate = (UInt32)tmp;
                                                    }
                                                    else
                                                    {
                                                        // The event list is read only for the first record
                                                        // of a list. A null result (a read error) drops the
                                                        // record. A missing SCH file gives an empty list,
                                                        // and the row is still added.
                                                        EventListViewModel _evLst = ReadEventList(filePath, _dayScheduleRead.eventListID, mainDocWinForms);
                                                        if (_evLst != null)
                                                        {
                                                            UInt32 _weeklyDate = 0;
                                                            List<string> weekdays = new List<string>();
                                                            List<string> scheduleDates = new List<string>();

                                                            // This test repeats the branch condition above and
                                                            // so always holds here. The new row starts with only
                                                            // this record's weekday bit, e.g. weekday 0 gives
                                                            // mask 1.
                                                            if (_dayScheduleRead.schedule_id.schedule_type == schedule_type_t.SCHEDULE_TYPE_WEEKLY)
                                                            {
                                                                int tmp = 0;
                                                                int currentSelectedWeeklyDay = 1 << (_dayScheduleRead.weekday);
                                                                _weeklyDate = (UInt32)(tmp | currentSelectedWeeklyDay);
                                                            }
                                                            // The weekly row gets empty weekday and date lists,
                                                            // empty display text and null recurrence groups.
                                                            // Only the mask and the ids carry the schedule.
                                                            _dayAssignmentTable.Add(new DaySheduleModel(_dayScheduleRead.schedule_id.id,
                                                                                                                    _dayScheduleRead.eventListID,
                                                                                                                    _evLst,
                                                                                                                    nameSch,
                                                                                                                    _dayScheduleRead.schedule_id.schedule_type,
                                                                                                                    _dayScheduleRead.recurrenceID,
                                                                                                                    _weeklyDate,
                                                                                                                    weekdays,
                                                                                                                    scheduleDates,
                                                                                                                    "",
                                                                                                                    null,
                                                                                                                    null

                                                                ));
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // One-time records become rows in the special table
                                                    // keyed by a month, day and year string. The numbers
                                                    // are converted with ToString, so they carry no zero
                                                    // padding.
                                                    if (_dayScheduleRead.schedule_id.schedule_type == schedule_type_t.SCHEDULE_TYPE_ONETIME)
                                                    {
                                                        string _year = _dayScheduleRead.onetime.year.ToString();
                                                        string _month = _dayScheduleRead.onetime.month.ToString();
                                                        string _day = _dayScheduleRead.onetime.day.ToString();
                                                        string _date = _month + ReadSchedulerFilesConstants.SLASH + _day + ReadSchedulerFilesConstants.SLASH + _year;

                                                        // Collects every special row already pointing at a
                                                        // schedule for this event list, whatever its date.
                                                        // Which branch follows depends on whether any were
                                                        // found.
                                                        List<SpecialAssignItemModel> _daysFound = new List<SpecialAssignItemModel>();

                                                        for (int i = 0; i < _specialAssignmentTable.Count; i++)
                                                        {
                                                            if (_specialAssignmentTable[i].SpecialDaySchedule != null
                                                                && _specialAssignmentTable[i].SpecialDaySchedule.Schedule_EventListID == _dayScheduleRead.eventListID)
                                                            {
                                                                _daysFound.Add(_specialAssignmentTable[i]);
                                                            }
                                                        }

                                                        UInt32 _weeklyDate = 0;
                                                        List<string> weekdays = new List<string>();
                                                        List<string> scheduleDates = new List<string>();
                                                        // scheduleDates and _oneTimeDateValue each start
                                                        // with just this record's date. They seed any new
                                                        // model or row built below.
                                                        List<string> _oneTimeDateValue = new List<string>();
                                                        scheduleDates.Add(_date);
                                                        _oneTimeDateValue.Add(_date);

                                                        // Branch for an event list that already has special
                                                        // rows. The date is merged into their shared
                                                        // schedule model, and a new row is added only when
                                                        // no row lists the date yet.
                                                        if (_daysFound.Count > 0)
                                                        {
                                                            // Rows for the same list can share one
                                                            // DaySheduleModel, so the Contains check keeps the
                                                            // date from being added twice to that shared list.
                                                            // Every model found here leaves with a non-null
                                                            // RecurrenceGroups.
                                                            foreach (SpecialAssignItemModel item in _daysFound)
                                                            {
                                                                if (item.SpecialDaySchedule != null)
                                                                {
                                                                    if (item.SpecialDaySchedule.DayScheduleOnetimeDate != null && !item.SpecialDaySchedule.DayScheduleOnetimeDate.Contains(_date))
                                                                    {
                                                                        item.SpecialDaySchedule.DayScheduleOnetimeDate.Add(_date);
                                                                    }
                                                                    if (item.SpecialDaySchedule.RecurrenceGroups == null)
                                                                    {
                                                                        item.SpecialDaySchedule.RecurrenceGroups = new Dictionary<int, List<string>>();
                                                                    }
                                                                }
                                                            }

                                                            SpecialAssignItemModel _dayScheduleItem = null;
                                                            // Recurrence id 0 means no recurrence group, so a
                                                            // row is searched for only when the id is non-zero,
                                                            // matching on the row's own recurrence id.
                                                            if (_dayScheduleRead.recurrenceID != 0)
                                                            {
                                                                _dayScheduleItem = _daysFound.Where(ds => ds.SpecialDayRecurrenceID == _dayScheduleRead.recurrenceID).FirstOrDefault();
                                                            }

                                                            // A row from the same recurrence gains this date in
                                                            // SpecialDayDate. The date also joins that
                                                            // recurrence's group in the schedule model, and the
                                                            // group is created when it is missing.
                                                            if (_dayScheduleItem != null)
                                                            {
                                                                _dayScheduleItem.SpecialDayDate.Add(_date);
                                                                if (_dayScheduleRead.recurrenceID != 0)
                                                                {
                                                                    if (_dayScheduleItem.SpecialDaySchedule.RecurrenceGroups.ContainsKey(_dayScheduleRead.recurrenceID))
                                                                    {
                                                                        _dayScheduleItem.SpecialDaySchedule.RecurrenceGroups[_dayScheduleRead.recurrenceID].Add(_date);
                                                                    }
                                                                    else
                                                                    {
                                                                        if (_dayScheduleItem.SpecialDaySchedule.RecurrenceGroups == null)
                                                                        {
                                                                            _dayScheduleItem.SpecialDaySchedule.RecurrenceGroups = new Dictionary<int, List<string>>();
                                                                        }
                                                                        if (_dayScheduleRead.recurrenceID != 0)
                                                                        {
                                                                            _dayScheduleItem.SpecialDaySchedule.RecurrenceGroups.Add(_dayScheduleRead.recurrenceID, new List<string> { _date });
                                                                        }
                                                                    }
                                                                }
                                                            }

                                                            // A new special row is added only when no row lists
                                                            // this date in SpecialDayDate yet. Otherwise the
                                                            // merges above are the record's only effect.
                                                            SpecialAssignItemModel _foundDate = _specialAssignmentTable.Where(ds => ds.SpecialDayDate.Contains(_date)).FirstOrDefault();
                                                            if (_foundDate == null)
                                                            {
                                                                // The daily table's row for the same list is
                                                                // preferred as the new row's schedule. When there is
                                                                // none, the first found row's schedule model is used
                                                                // instead, as in the else branch.
                                                                DaySheduleModel _foundSchedule = _dayAssignmentTable.Where(ds => ds.Schedule_EventListID == _daysFound[0].SpecialDaySchedule.Schedule_EventListID).FirstOrDefault();
                                                                if (_foundSchedule != null)
                                                                {
                                                                    if (_foundSchedule.RecurrenceGroups == null)
                                                                    {
                                                                        _foundSchedule.RecurrenceGroups = new Dictionary<int, List<string>>();
                                                                    }

                                                                    // The date is appended to its recurrence group. Id 0
                                                                    // is never added as a key here, so a record without
                                                                    // recurrence adds no group entry.
                                                                    if (_foundSchedule.RecurrenceGroups.ContainsKey(_dayScheduleRead.recurrenceID))
                                                                    {
                                                                        _foundSchedule.RecurrenceGroups[_dayScheduleRead.recurrenceID].Add(_date);
                                                                    }
                                                                    else
                                                                    {
                                                                        if (_dayScheduleRead.recurrenceID != 0)
                                                                        {
                                                                            _foundSchedule.RecurrenceGroups.Add(_dayScheduleRead.recurrenceID, new List<string> { _date });
                                                                        }
                                                                    }

                                                                    // The new row carries the date, a list holding only
                                                                    // that date, the one-time type with its "Onetime"
                                                                    // label, the chosen schedule model and the record's
                                                                    // recurrence id.
                                                                    _specialAssignmentTable.Add(new SpecialAssignItemModel(_date,
                                                                        _oneTimeDateValue,
                                                                        schedule_type_t.SCHEDULE_TYPE_ONETIME,
                                                                        "Onetime",
                                                                        _foundSchedule,
                                                                        _dayScheduleRead.recurrenceID));
                                                                }
                                                                else

                                                                {
                                                                    // The same group handling as above, applied to the
                                                                    // first found row's schedule model because no daily
                                                                    // row exists for this list.
                                                                    if (_daysFound[0].SpecialDaySchedule.RecurrenceGroups == null)
                                                                    {
                                                                        _daysFound[0].SpecialDaySchedule.RecurrenceGroups = new Dictionary<int, List<string>>();
                                                                    }

                                                                    if (_daysFound[0].SpecialDaySchedule.RecurrenceGroups.ContainsKey(_dayScheduleRead.recurrenceID))
                                                                    {
                                                                        _daysFound[0].SpecialDaySchedule.RecurrenceGroups[_dayScheduleRead.recurrenceID].Add(_date);
                                                                    }
                                                                    else
                                                                    {
                                                                        if (_dayScheduleRead.recurrenceID != 0)
                                                                        {
                                                                            _daysFound[0].SpecialDaySchedule.RecurrenceGroups.Add(_dayScheduleRead.recurrenceID, new List<string> { _date });
                                                                        }
                                                                    }

                                                                    _specialAssignmentTable.Add(new SpecialAssignItemModel(_date,
                                                                        _oneTimeDateValue,
                                                                        schedule_type_t.SCHEDULE_TYPE_ONETIME,
                                                                        "Onetime",
                                                                        _daysFound[0].SpecialDaySchedule,
                                                                        _dayScheduleRead.recurrenceID));
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Branch for an event list with no special rows yet.
                                                            // A daily row for the same list is reused as the
                                                            // schedule model, so the weekly and one-time rows
                                                            // share it.
                                                            DaySheduleModel existingListIdAssignment = _dayAssignmentTable.Where(ds => ds.Schedule_EventListID == _dayScheduleRead.eventListID).FirstOrDefault();
                                                            if (existingListIdAssignment != null)
                                                            {
                                                                if (existingListIdAssignment.RecurrenceGroups == null)
                                                                {
                                                                    existingListIdAssignment.RecurrenceGroups = new Dictionary<int, List<string>>();
                                                                }

                                                                // Here the date joins a recurrence group only if
                                                                // that group already exists on the reused model. A
                                                                // missing group is not created in this branch.
                                                                if (existingListIdAssignment.RecurrenceGroups.ContainsKey(_dayScheduleRead.recurrenceID))
                                                                {
                                                                    existingListIdAssignment.RecurrenceGroups[_dayScheduleRead.recurrenceID].Add(_date);
                                                                }

                                                                // Unlike the branch below, this path adds the row
                                                                // without first checking whether another row already
                                                                // holds the same date.
                                                                _specialAssignmentTable.Add(new SpecialAssignItemModel(_date, _oneTimeDateValue,
                                                                            schedule_type_t.SCHEDULE_TYPE_ONETIME,
                                                                            "Onetime", existingListIdAssignment, _dayScheduleRead.recurrenceID));
                                                            }
                                                            else
                                                            {
                                                                // No model exists for this list, so its event list
                                                                // is read now. A null result drops the record.
                                                                EventListViewModel _evLst = ReadEventList(filePath, _dayScheduleRead.eventListID, mainDocWinForms);
                                                                if (_evLst != null)
                                                                {
                                                                    // A row whose current date equals this date, from
                                                                    // any event list, stops the record. This keeps at
                                                                    // most one new-schedule row per date on this path.
                                                                    SpecialAssignItemModel existingDateAssignment =
                                                                        _specialAssignmentTable.Where(ds => ds.CurrentSpecialDayDate == _date).FirstOrDefault();

                                                                    if (existingDateAssignment == null)
                                                                    {
                                                                        // The new model's recurrence groups start with this
                                                                        // date under the record's id. A zero id leaves the
                                                                        // dictionary empty.
                                                                        Dictionary<int, List<string>> _dayRecurGroup = new Dictionary<int, List<string>>();
                                                                        if (_dayScheduleRead.recurrenceID != 0)
                                                                        {
                                                                            _dayRecurGroup.Add(_dayScheduleRead.recurrenceID, new List<string> { _date });
                                                                        }

                                                                        // The one-time model gets mask 0, an empty weekday
                                                                        // list, the date in its schedule dates, empty
                                                                        // display text and the recurrence groups just built.
                                                                        DaySheduleModel _tempDayAssign = new DaySheduleModel(_dayScheduleRead.schedule_id.id,
                                                                                                        _dayScheduleRead.eventListID,
                                                                                                        _evLst,
                                                                                                        nameSch,
                                                                                                        _dayScheduleRead.schedule_id.schedule_type,
                                                                                                        _dayScheduleRead.recurrenceID,
                                                                                                        _weeklyDate,
                                                                                                        weekdays,
                                                                                                        scheduleDates,
                                                                                                        "",
                                                                                                        null,
                                                                                                        _dayRecurGroup
                                                                                                        );

                                                                        _specialAssignmentTable.Add(new SpecialAssignItemModel(_date, _oneTimeDateValue,
                                                                                schedule_type_t.SCHEDULE_TYPE_ONETIME,
                                                                                "Onetime", _tempDayAssign, _dayScheduleRead.recurrenceID));
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Annual records repeat every year, so only month
                                                        // and day are kept. They follow the same
                                                        // find-or-create pattern as one-time records, and
                                                        // every annual row gets recurrence id 0.
                                                        if (_dayScheduleRead.schedule_id.schedule_type == schedule_type_t.SCHEDULE_TYPE_ANNUAL)
                                                        {
                                                            // Timezone data not provided, only month and day are specified
                                                            string _month = _dayScheduleRead.annual.month.ToString();
                                                            string _day = _dayScheduleRead.annual.day.ToString();
                                                            string _date = _month + ReadSchedulerFilesConstants.SLASH + _day;
                                                            string _dateDispFormatted = "";

                                                            // The display text wraps the date as SPACE + date +
                                                            // ". ". It is passed only to a schedule model
                                                            // created for an annual date.
                                                            _dateDispFormatted = ReadSchedulerFilesConstants.SPACE + _date + ". ";

                                                            List<SpecialAssignItemModel> _dayscheduleFound = new List<SpecialAssignItemModel>();

                                                            for (int i = 0; i < _specialAssignmentTable.Count; i++)
                                                            {
                                                                if (_specialAssignmentTable[i].SpecialDaySchedule != null
                                                                    && _specialAssignmentTable[i].SpecialDaySchedule.Schedule_EventListID == _dayScheduleRead.eventListID)
                                                                {
                                                                    _dayscheduleFound.Add(_specialAssignmentTable[i]);
                                                                }
                                                            }

                                                            UInt32 _weeklyDate = 0;
                                                            List<string> weekdays = new List<string>();
                                                            List<string> scheduleDates = new List<string>();
                                                            List<string> _annualDateValue = new List<string>();
                                                            // For annual schedules the month and day string goes
                                                            // into the weekdays list, and scheduleDates stays
                                                            // empty. Any model created below gets them in that
                                                            // arrangement.
                                                            weekdays.Add(_date);
                                                            _annualDateValue.Add(_date);

                                                            if (_dayscheduleFound.Count > 0)
                                                            {
                                                                // Every schedule model already used by a special row
                                                                // of this list records the annual date once in
                                                                // DayScheduleYearlyDate.
                                                                foreach (SpecialAssignItemModel item in _dayscheduleFound)
                                                                {
                                                                    if (!item.SpecialDaySchedule.DayScheduleYearlyDate.Contains(_date))
                                                                    {
                                                                        item.SpecialDaySchedule.DayScheduleYearlyDate.Add(_date);
                                                                    }
                                                                }

                                                                // A new annual row is added only if no row has this
                                                                // date as its current date. As with one-time dates,
                                                                // the daily row's model is preferred over the first
                                                                // found row's model.
                                                                SpecialAssignItemModel existingDateAssignment = _specialAssignmentTable.Where(ds => ds.CurrentSpecialDayDate == _date).FirstOrDefault();
                                                                if (existingDateAssignment == null)
                                                                {
                                                                    DaySheduleModel _foundSchedule = _dayAssignmentTable.Where(ds => ds.Schedule_EventListID == _dayscheduleFound[0].SpecialDaySchedule.Schedule_EventListID).FirstOrDefault();
                                                                    if (_foundSchedule != null)
                                                                    {
                                                                        _specialAssignmentTable.Add(new SpecialAssignItemModel(_date,
                                                                                    _annualDateValue,
                                                                                    schedule_type_t.SCHEDULE_TYPE_ANNUAL,
                                                                                    "Annual",
                                                                                    _foundSchedule,
                                                                                    0));
                                                                    }
                                                                    else
                                                                    {
                                                                        _specialAssignmentTable.Add(new SpecialAssignItemModel(_date,
                                                                                    _annualDateValue,
                                                                                    schedule_type_t.SCHEDULE_TYPE_ANNUAL,
                                                                                    "Annual",
                                                                                    _dayscheduleFound[0].SpecialDaySchedule,
                                                                                    0));
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // Branch for a list with no special rows. After the
                                                                // same date check, it reuses the daily row's model
                                                                // or reads the event list to build a new one.
                                                                SpecialAssignItemModel existingDateAssignment = _specialAssignmentTable.Where(ds => ds.CurrentSpecialDayDate == _date).FirstOrDefault();
                                                                if (existingDateAssignment == null)
                                                                {
                                                                    DaySheduleModel existingListIdAssignment = _dayAssignmentTable.Where(ds => ds.Schedule_EventListID == _dayScheduleRead.eventListID).FirstOrDefault();
                                                                    if (existingListIdAssignment != null)
                                                                    {
                                                                        _specialAssignmentTable.Add(new SpecialAssignItemModel(_date,
                                                                                    _annualDateValue,
                                                                                    schedule_type_t.SCHEDULE_TYPE_ANNUAL,
                                                                                    "Annual", existingListIdAssignment, 0));
                                                                    }
                                                                    else
                                                                    {
                                                                        EventListViewModel _evLst = ReadEventList(filePath, _dayScheduleRead.eventListID, mainDocWinForms);
                                                                        if (_evLst != null)
                                                                        {
                                                                            // The new model carries this record's schedule id,
                                                                            // list id, name and type. It also carries the date
                                                                            // in weekdays, mask 0 and the formatted display
                                                                            // text.
                                                                            DaySheduleModel _tempDayAssign = new DaySheduleModel(_dayScheduleRead.schedule_id.id,
                                                                                                            _dayScheduleRead.eventListID,
                                                                                                            _evLst,
                                                                                                            nameSch,
                                                                                                            _dayScheduleRead.schedule_id.schedule_type,
                                                                                                            _dayScheduleRead.recurrenceID,
                                                                                                            _weeklyDate,
                                                                                                            weekdays,
                                                                                                            scheduleDates,
                                                                                                            _dateDispFormatted,
                                                                                                            null,
                                                                                                            null
                                                                            );

                                                                            _specialAssignmentTable.Add(new SpecialAssignItemModel(_date,
                                                                                    _annualDateValue,
                                                                                    schedule_type_t.SCHEDULE_TYPE_ANNUAL,
                                                                                    "Annual",
                                                                                    _tempDayAssign,
                                                                                    0));
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }

                                                    // When records are longer than the struct, the bytes
                                                    // after the struct are copied into undefinedData.
                                                    // With recSize 24 and size 20, that is the 4 bytes
                                                    // at offsets 20 to 23. The array is replaced on each
                                                    // such record.
                                                    if (recSize > size)
                                                    {
                                                        int extraByteSize = recSize - size;
                                                        _dayscheduleData.undefinedData = new byte[extraByteSize];
                                                        System.Buffer.BlockCopy(dayscheduleData, size, _dayscheduleData.undefinedData, DataStructuralConstants.ZERO, extraByteSize);
                                                    }
                                                }
                                            }

                                        }
                                    }

                                    // Closing ends the file handle before the next listed path is
                                    // examined. The using block disposes the reader again on exit.
                                    reader.Close();
                                    reader.Dispose();
                                }
                            }
                            catch (Exception e)
                            {
                                // Any exception while reading ASSIGN.BIN ends the load with false.
                                // Rows already placed in the tables are kept.
                                ErrorHandler.ErrorMessage("Error reading schedule file.", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, e, TraceEventType.Error);
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the SCH file of one event list into a new EventListViewModel. It returns an empty
        /// model when the file does not exist and null after reporting any exception.
        /// </summary>
        private static EventListViewModel ReadEventList(string _filePath, byte _eventListID, MainDocumentClass mainDocWinForms)
        {
            edit_event_data_t _eventdata = new edit_event_data_t();
            String schFilePath = "";
            int size = Marshal.SizeOf(typeof(edit_event_t));

            if (_eventListID < 10)
            {
                // Ids below 10 get a leading zero, so id 5 gives "SCH05.BIN", 12 gives "SCH12.BIN"
                // and 123 gives "SCH123.BIN". The name is appended to the folder string as given,
                // not through Path.Combine.
                schFilePath = _filePath + "SCH0" + _eventListID.ToString() + ".BIN";
            }
            else
            {
                schFilePath = _filePath + "SCH" + _eventListID.ToString() + ".BIN";
            }

            EventListViewModel eventListTemp = new EventListViewModel();
            if (File.Exists(schFilePath))
            {
                try
                {
                    using (BinaryReader reader = new BinaryReader(File.Open(schFilePath, FileMode.Open)))
                    {
                        byte bin_frmt_ver = reader.ReadByte();
                        // Records default to the struct size of edit_event_t. From format version
                        // 2, with two bytes remaining, the header's size is used instead.
                        int recSize = size;
                        if (bin_frmt_ver >= 2 && reader.BaseStream.Position + 2 <= reader.BaseStream.Length)
                        {
                            recSize = reader.ReadInt16();
                        }

                        #region edit event
                        // Each record is a little-endian CRC followed by recSize bytes. A record
                        // failing the CRC is skipped and reading continues.
                        while (reader.BaseStream.Position != reader.BaseStream.Length)
                        {
                            edit_event_t _eventRead = new edit_event_t();

                            byte[] crc = reader.ReadBytes(2);

                            byte[] editEventData = new byte[recSize];
                            editEventData = reader.ReadBytes(recSize);

                            if (Utilities.GetCRC16(editEventData) == crc[1] * 256 + crc[0])
                            {
                                // Pinning fixes the array's address while PtrToStructure copies it
                                // into edit_event_t. The handle is released right after.
                                GCHandle handle = GCHandle.Alloc(editEventData, GCHandleType.Pinned);
                                _eventRead = (edit_event_t)Marshal.PtrToStructure(
                                    handle.AddrOfPinnedObject(), typeof(edit_event_t));
                                handle.Free();

                                int j;

                                // Scans back from the end of the name over zero characters and
                                // stops at index 0. A name of 'A','B',0,0 gives j = 1 and two
                                // characters, and an all-zero name still keeps one character.
                                for (j = _eventRead.name.Length - 1; _eventRead.name[j] == 0 && j > 0; j--) { }
                                char[] newName = new char[j + 1];
                                Array.Copy(_eventRead.name, newName, j + 1);
                                

                                // For channels and scenes the low byte of obj_id is the object
                                // number and the bits above it are the room id. Thus 0x0305 means
                                // object 5 in room 3.
                                byte Event_lowerByteObjID = (byte)(_eventRead.obj_id & 0x00FF);

                                UInt32 Event_upperByteRoomID = (_eventRead.obj_id >> 8);
                                // A room part of 0 is treated as room 1, so 0x0005 means object 5
                                // in room 1.
                                if (Event_upperByteRoomID == 0)
                                {
                                    //room - S0-S99
                                    Event_upperByteRoomID = 1;
                                }

                                // Rooms are looked up only in the first area. An empty area
                                // collection throws here, and the catch below then makes the whole
                                // read return null.
                                RoomModel _room = mainDocWinForms.SystemData.Areas.Collection[0].RoomCollection
                                              .FirstOrDefault(i => i.Id == Event_upperByteRoomID);


                                ChannelAssignmentModel _channel = null;
                                // Channels and scenes resolve only inside the room found above. A
                                // missing room or number leaves them null, and the event is still
                                // added.
                                if (_eventRead.obj_type == obj_type_t.OBJ_TYPE_CHANNEL)
                                {
                                    if (_room != null)
                                    {
                                        var existingResults = _room.ChannelAssignmentCollection.FirstOrDefault(i => i.ChannelNumber == Event_lowerByteObjID);
                                        if (existingResults != null)
                                        {
                                            _channel = existingResults;
                                        }
                                    }
                                }

                                SceneModel _scene = null;
                                if (_eventRead.obj_type == obj_type_t.OBJ_TYPE_SCENE)
                                {
                                    if (_room != null)
                                    {
                                        var existingResults = _room.Scenes.Collection.FirstOrDefault(i => i.Id == Event_lowerByteObjID);
                                        if (existingResults != null)
                                        {
                                            _scene = existingResults;
                                        }
                                    }
                                }

                                ZoneModel _zone = null;
                                if (_eventRead.obj_type == obj_type_t.OBJ_TYPE_ZONE)
                                {
                                    // Zones and groups are matched on the full obj_id rather than
                                    // on its bytes.
                                    var existingResults = mainDocWinForms.SystemData.Zones.Collection.FirstOrDefault(i => i.Id == _eventRead.obj_id);
                                    if (existingResults != null)
                                    {
                                        _zone = existingResults;
                                    }
                                }

                                PC_Config_Software.Group.ViewModel.GroupModel _group = null;
                                if (_eventRead.obj_type == obj_type_t.OBJ_TYPE_GROUP)
                                {
                                    var existingResults = mainDocWinForms.SystemData.Groups.Collection.FirstOrDefault(i => i.Id == _eventRead.obj_id);
                                    if (existingResults != null)
                                    {
                                        _group = existingResults;
                                    }
                                }

                                PC_Config_Software.Inputs.ViewModel.InputViewModel _input = null;
                                if (_eventRead.obj_type == obj_type_t.OBJ_TYPE_INPUT)
                                {
                                    // Input ids pack source in bits 24 to 31, subnet in 16 to 23,
                                    // device in 9 to 15 and key in 0 to 8. For example, 0x01020A05
                                    // gives source 1, subnet 2, device 5 and key 5.
                                    byte _source = (byte)(_eventRead.obj_id >> 24);
                                    byte _subnet = (byte)((_eventRead.obj_id >> 16) & 0xFF);
                                    Int32 _device = (byte)((_eventRead.obj_id >> 9) & 0x7F);
                                    UInt16 _key = (UInt16)(_eventRead.obj_id & 0x1FF);
                                    _input = mainDocWinForms.Inputs.GetInputUsingLookupTable(_source, _subnet, _device, _key);
                                }

                                string _beforeAfter = "";
                                // The stored time is read as a signed 16-bit offset. 0xFFE2 is
                                // -30, so time becomes 30 and the event is "before". 0x001E stays
                                // 30 and is "after".
                                Int16 sTempBeforeAfter = (Int16)_eventRead.time;
                                if (sTempBeforeAfter < 0)
                                {
                                    _eventRead.time = (UInt16)((sTempBeforeAfter) * (-1));
                                    _beforeAfter = "before";
                                }
                                else
                                {
                                    _beforeAfter = "after";
                                }
                                // The minute count is split into hour, minute and am/pm strings.
                                // These and the time type, with the document's sunrise and sunset
                                // minutes, go to GetEventTimeInMinutes for the entry's minute
                                // value.
                                String _hr = Utilities.MinutesToHrConverter(_eventRead.time);
                                String _minutes = Utilities.MinutesToMinConverter(_eventRead.time);
                                String _ampm = Utilities.MinutesToAmpmConverter(_eventRead.time);

                                UInt16 _eventListEntryTimeInMinutes = Utilities.GetEventTimeInMinutes(_eventRead.event_id.time_type,
                                    mainDocWinForms.SunriseMinutes,
                                    mainDocWinForms.SunsetMinutes,
                                    _beforeAfter, _hr, _minutes, _ampm);

                                UInt32 deltaUV = 0;
                                // The delta-uv parameter is read as a 32-bit two's-complement
                                // value. Positive values above 100 become 100, e.g. 150 gives 100.
                                // Values from 0xF0000000 up to just below 0xFFFFFF9C (-100) become
                                // -100, so 0xFFFFFF00 (-256) also gives -100. Values from -100 to
                                // 100 are kept.
                                if (_eventRead.action == action_type_t.ACTION_SET_DELTAUV)
                                {
                                    deltaUV = _eventRead.parameter;
                                    if (deltaUV > 100 && deltaUV < 0xf0000000)
                                    {
                                        _eventRead.parameter = 100;
                                    }
                                    else if (deltaUV >= 0xf0000000 && deltaUV < 0xffffff9c)
                                    {
                                        _eventRead.parameter = 0xffffff9c;
                                    }
                                }

                                // Each decoded record becomes one EventListModel. It keeps both
                                // the raw obj_id and its split parts, the resolved objects (null
                                // when not found) and the computed minute value.
                                eventListTemp.EventListCollection.Add(new EventListModel(_eventRead.event_id.time_type,
                                                        _eventRead.event_id.id,
                                                        _eventRead.action,
                                                        _eventRead.obj_type,
                                                        _eventRead.warn,
                                                        _eventRead.obj_id,
                                                        _eventRead.parameter,
                                                        _hr,
                                                        _minutes,
                                                        _ampm,
                                                        "",
                                                        _zone, _group,
                                                        _channel,
                                                        _scene,
                                                        _input,
                                                        _eventListEntryTimeInMinutes,
                                                        Event_lowerByteObjID,
                                                        Event_upperByteRoomID,
                                                       _beforeAfter,
                                                        null
                                                        ));

                                // Bytes past the struct in longer records are copied into
                                // undefinedData, for example 4 bytes from offset 20 when recSize
                                // is 24 and size is 20. The array is replaced on each record.
                                if (recSize > size)
                                {
                                    int extraByteSize = recSize - size;
                                    _eventdata.undefinedData = new byte[extraByteSize];
                                    System.Buffer.BlockCopy(editEventData, size, _eventdata.undefinedData, DataStructuralConstants.ZERO, extraByteSize);
                                }
                            }
                        }
                        #endregion

                        reader.Close();
                        reader.Dispose();
                    }
                }
                catch (Exception e)
                {
                    // Any exception gives null. ReadScheduleFile then drops the assignment record
                    // that asked for this list.
                    ErrorHandler.ErrorMessage("Error reading event list from files.", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, e, TraceEventType.Error);
                    return null;
                }
            }
            return eventListTemp;
        }

        /// <summary>
        /// Decodes one event list file given by its full path, with the same record layout and
        /// object resolution as ReadEventList. Inputs are looked up only when the inputs collection
        /// is not null. A missing file gives an empty model, and an exception gives null after
        /// reporting.
        /// </summary>
        public static EventListViewModel ReadAllEventlistFiles(string file, MainDocumentClass mainDocWinForms)
        {
            edit_event_data_t _eventdata = new edit_event_data_t();
            EventListViewModel eventListTemp = new EventListViewModel();
            int size = Marshal.SizeOf(typeof(edit_event_t));
            if (File.Exists(file))
            {
                try
                {
                    using (BinaryReader reader = new BinaryReader(File.Open(file, FileMode.Open)))
                    {
                        byte bin_frmt_ver = reader.ReadByte();
                        int recSize = size;
                        // As in the other readers, version 2 or later with two bytes left supplies
                        // the record size. Older files use the struct size.
                        if (bin_frmt_ver >= 2 && reader.BaseStream.Position + 2 <= reader.BaseStream.Length)
                        {
                            recSize = reader.ReadInt16();
                        }

                        #region edit event
                        while (reader.BaseStream.Position != reader.BaseStream.Length)
                        {
                            edit_event_t _eventRead = new edit_event_t();

                            byte[] crc = reader.ReadBytes(2);

                            byte[] editEventData = new byte[recSize];
                            editEventData = reader.ReadBytes(recSize);

                            // Records with a wrong CRC are skipped quietly, and the following
                            // records are still read.
                            if (Utilities.GetCRC16(editEventData) == crc[1] * 256 + crc[0])
                            {
                                GCHandle handle = GCHandle.Alloc(editEventData, GCHandleType.Pinned);
                                _eventRead = (edit_event_t)Marshal.PtrToStructure(
                                    handle.AddrOfPinnedObject(), typeof(edit_event_t));
                                handle.Free();

                                int j;

                                // Trailing zero characters of the name are trimmed. At least one
                                // character is always kept, because the scan stops at index 0.
                                for (j = _eventRead.name.Length - 1; _eventRead.name[j] == 0 && j > 0; j--) { }
                                char[] newName = new char[j + 1];
                                Array.Copy(_eventRead.name, newName, j + 1);

                                byte Event_lowerByteObjID = (byte)(_eventRead.obj_id & 0x00FF);

                                // Room id is obj_id shifted right by 8, with 0 mapped to room 1,
                                // exactly as in ReadEventList.
                                UInt32 Event_upperByteRoomID = (_eventRead.obj_id >> 8);
                                if (Event_upperByteRoomID == 0)
                                {
                                    //room - S0-S99
                                    Event_upperByteRoomID = 1;
                                }

                                // Only the first area's rooms are searched. An empty area
                                // collection throws, and this method then returns null.
                                RoomModel _room = mainDocWinForms.SystemData.Areas.Collection[0].RoomCollection
                                              .FirstOrDefault(i => i.Id == Event_upperByteRoomID);
                                ChannelAssignmentModel _channel = null;
                                if (_eventRead.obj_type == obj_type_t.OBJ_TYPE_CHANNEL)
                                {
                                    if (_room != null)
                                    {
                                        var existingResults = _room.ChannelAssignmentCollection.FirstOrDefault(i => i.ChannelNumber == Event_lowerByteObjID);
                                        if (existingResults != null)
                                        {
                                            _channel = existingResults;
                                        }
                                    }
                                }

                                SceneModel _scene = null;
                                if (_eventRead.obj_type == obj_type_t.OBJ_TYPE_SCENE)
                                {
                                    if (_room != null)
                                    {
                                        var existingResults = _room.Scenes.Collection.FirstOrDefault(i => i.Id == Event_lowerByteObjID);
                                        if (existingResults != null)
                                        {
                                            _scene = existingResults;
                                        }
                                    }
                                }

                                ZoneModel _zone = null;
                                if (_eventRead.obj_type == obj_type_t.OBJ_TYPE_ZONE)
                                {
                                    var existingResults = mainDocWinForms.SystemData.Zones.Collection.FirstOrDefault(i => i.Id == _eventRead.obj_id);
                                    if (existingResults != null)
                                    {
                                        _zone = existingResults;
                                    }
                                }

                                PC_Config_Software.Group.ViewModel.GroupModel _group = null;
                                if (_eventRead.obj_type == obj_type_t.OBJ_TYPE_GROUP)
                                {
                                    var existingResults = mainDocWinForms.SystemData.Groups.Collection.FirstOrDefault(i => i.Id == _eventRead.obj_id);
                                    if (existingResults != null)
                                    {
                                        _group = existingResults;
                                    }
                                }

                                PC_Config_Software.Inputs.ViewModel.InputViewModel _input = null;
                                // This reader also requires the inputs collection to exist before
                                // decoding source, subnet, device and key from obj_id.
                                if (_eventRead.obj_type == obj_type_t.OBJ_TYPE_INPUT && mainDocWinForms.Inputs.Collection != null)
                                {
                                    byte _source = (byte)(_eventRead.obj_id >> 24);
                                    byte _subnet = (byte)((_eventRead.obj_id >> 16) & 0xFF);
                                    Int32 _device = (byte)((_eventRead.obj_id >> 9) & 0x7F);
                                    UInt16 _key = (UInt16)(_eventRead.obj_id & 0x1FF);
                                    _input = mainDocWinForms.Inputs.GetInputUsingLookupTable(_source, _subnet, _device, _key);
                                }

                                string _beforeAfter = "";
                                // Times above 32767 count as "before" and are turned into 65535
                                // minus the stored value. 0xFFE2 (65506) gives 29 minutes before,
                                // and 30 stays 30 minutes after.
                                if (_eventRead.time > short.MaxValue)
                                {
                                    _eventRead.time = (UInt16)((ushort.MaxValue) - System.Convert.ToInt32(_eventRead.time));
                                    _beforeAfter = "before";
                                }
                                else
                                {
                                    _beforeAfter = "after";
                                }

                                String _hr = Utilities.MinutesToHrConverter(_eventRead.time);
                                String _minutes = Utilities.MinutesToMinConverter(_eventRead.time);
                                String _ampm = Utilities.MinutesToAmpmConverter(_eventRead.time);

                                UInt16 _eventListEntryTimeInMinutes = Utilities.GetEventTimeInMinutes(_eventRead.event_id.time_type,
                                    mainDocWinForms.SunriseMinutes,
                                    mainDocWinForms.SunsetMinutes,
                                    _beforeAfter, _hr, _minutes, _ampm);

                                UInt32 deltaUV = 0;
                                // The same delta-uv clamp as in ReadEventList. 150 becomes 100,
                                // 0xFFFFFF00 becomes 0xFFFFFF9C, and values from -100 to 100 pass
                                // unchanged.
                                if (_eventRead.action == action_type_t.ACTION_SET_DELTAUV)
                                {
                                    deltaUV = _eventRead.parameter;
                                    if (deltaUV > 100 && deltaUV < 0xf0000000)
                                    {
                                        _eventRead.parameter = 100;
                                    }
                                    else if (deltaUV >= 0xf0000000 && deltaUV < 0xffffff9c)
                                    {
                                        _eventRead.parameter = 0xffffff9c;
                                    }
                                }

                                eventListTemp.EventListCollection.Add(new EventListModel(_eventRead.event_id.time_type,
                                                        _eventRead.event_id.id,
                                                        _eventRead.action,
                                                            _eventRead.obj_type,
                                                            _eventRead.warn,
                                                            _eventRead.obj_id,
                                                            _eventRead.parameter,
                                                            _hr,
                                                            _minutes,
                                                            _ampm,
                                                            "",
                                                            _zone, _group,
                                                            _channel,
                                                            _scene,
                                                            _input,
                                                            _eventListEntryTimeInMinutes,
                                                            Event_lowerByteObjID,
                                                            Event_upperByteRoomID,
                                                       _beforeAfter,
                                                            null
                                                        ));

                                // Record bytes beyond edit_event_t are copied into undefinedData,
                                // one array per record, as in ReadEventList.
                                if (recSize > size)
                                {
                                    int extraByteSize = recSize - size;
                                    _eventdata.undefinedData = new byte[extraByteSize];
                                    System.Buffer.BlockCopy(editEventData, size, _eventdata.undefinedData, DataStructuralConstants.ZERO, extraByteSize);
                                }
                            }
                        }
                        #endregion

                        reader.Close();
                        reader.Dispose();
                    }
                }
                catch (Exception e)
                {
                    // Any failure returns null, so callers must handle null as well as an empty
                    // list.
                    ErrorHandler.ErrorMessage("Error reading all events.", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, e, TraceEventType.Error);
                    return null;
                }
            }
            return eventListTemp;
        }

        /// <summary>
        /// Reads ASTRO.BIN into the view model's AstronomicSettings, including formatted sunrise
        /// and sunset times. It returns true when the view model is null or the file is missing.
        /// Only IOException is caught and reported, with false; other exceptions reach the caller.
        /// </summary>
        public static bool ReadAstroFile(string filePath, ScheduleViewModel _scheduleViewModelInstance)
        {
            if (_scheduleViewModelInstance != null)
            {
                // The path is built from the first two characters of filePath, such as a drive
                // "D:", plus a fixed folder. "D:\Proj\Sched" thus leads to
                // "D:\Bin\Local\ASTRO.BIN".
                string tempFilPath = filePath.Substring(0, DataStructuralConstants.TWO) + "\\Bin\\Local\\ASTRO.BIN";
                if (File.Exists(tempFilPath))
                {
                    try
                    {
                        using (BinaryReader reader = new BinaryReader(File.Open(tempFilPath, FileMode.Open)))
                        {
                            // No record-size header is read here. Every record is a two-byte CRC
                            // followed by exactly the size of astro_t.
                            byte bin_frmt_ver = reader.ReadByte();
                            // Each valid record replaces AstronomicSettings, so the last record
                            // that passes its CRC is the one left in the view model.
                            while (reader.BaseStream.Position != reader.BaseStream.Length)
                            {
                                byte[] crc = reader.ReadBytes(2);
                                astro_t _astro;

                                int size = Marshal.SizeOf(typeof(astro_t));
                                byte[] astroData = new byte[size];
                                astroData = reader.ReadBytes(size);   // Astro data.

                                // The CRC is little-endian as in the other readers. A mismatch
                                // skips the record and leaves the previous settings in place.
                                if (Utilities.GetCRC16(astroData) == crc[1] * 256 + crc[0])
                                {
                                    GCHandle handle = GCHandle.Alloc(astroData, GCHandleType.Pinned);
                                    _astro = (astro_t)Marshal.PtrToStructure(
                                        handle.AddrOfPinnedObject(), typeof(astro_t));
                                    handle.Free();

                                    int j;
                                    // The name is trimmed of trailing zero characters the same way
                                    // as event names, keeping at least one character.
                                    for (j = _astro.name.Length - 1; _astro.name[j] == 0 && j > 0; j--) { }
                                    char[] newName = new char[j + 1];
                                    Array.Copy(_astro.name, newName, j + 1);

                                    // Only bit 0 of the flags is kept. CalculateSunRiseSet applies
                                    // DST only when this value is 1.
                                    UInt16 flags = (UInt16)(_astro.flags & 1);
                                    // timeZone is stored in minutes and converted to whole hours
                                    // by truncation for the settings, so +330 becomes 5 there; the
                                    // sun times below take the stored minutes.
                                    Int16 timeZone = (Int16)(_astro.timeZone / 60);

                                    // A first model without sun times is installed so that
                                    // CalculateSunRiseSet, which reads the DST rules from
                                    // AstronomicSettings, uses this record's settings.
                                    AstronomicSettingsModel _tempAstroModel = new AstronomicSettingsModel(flags,
                                        _astro.index,
                                        _astro.longitude,
                                        _astro.latitude,
                                        timeZone,
                                        _astro.dst_begin.month,
                                        _astro.dst_begin.week_of_month,
                                        _astro.dst_begin.day_of_week,
                                        _astro.dst_begin.time_of_change,
                                        _astro.dst_begin.time_offset,
                                        _astro.dst_end.month,
                                        _astro.dst_end.week_of_month,
                                        _astro.dst_end.day_of_week,
                                        _astro.dst_end.time_of_change,
                                        _astro.dst_end.time_offset,
                                        new string(newName),
                                        "",
                                        "");

                                    _scheduleViewModelInstance.AstronomicSettings = _tempAstroModel;

                                    // The raw time zone in minutes is passed here, not the
                                    // truncated hours used in the settings model.
                                    CalSunRiseSet calculateSunRise = CalculateSunRiseSet(_scheduleViewModelInstance, _astro.latitude, _astro.longitude, _astro.timeZone);

                                    // Each time is formatted as hour, COLON, minute, SPACE and the
                                    // am/pm marker, using the same converters as the event times.
                                    string formattedSunrise = Utilities.MinutesToHrConverter(calculateSunRise.sunrise) + ReadSchedulerFilesConstants.COLON +
                                                              Utilities.MinutesToMinConverter(calculateSunRise.sunrise) + ReadSchedulerFilesConstants.SPACE +
                                                              Utilities.MinutesToAmpmConverter(calculateSunRise.sunrise);

                                    string formattedSunset = Utilities.MinutesToHrConverter(calculateSunRise.sunset) + ReadSchedulerFilesConstants.COLON +
                                                             Utilities.MinutesToMinConverter(calculateSunRise.sunset) + ReadSchedulerFilesConstants.SPACE +
                                                             Utilities.MinutesToAmpmConverter(calculateSunRise.sunset);

                                    _scheduleViewModelInstance.AstronomicSettings = null;

                                    // The final model repeats the record's fields and adds the two
                                    // formatted times, replacing the temporary model used for the
                                    // calculation.
                                    _scheduleViewModelInstance.AstronomicSettings = new AstronomicSettingsModel(flags,
                                        _astro.index,
                                        _astro.longitude,
                                        _astro.latitude,
                                        timeZone,
                                        _astro.dst_begin.month,
                                        _astro.dst_begin.week_of_month,
                                        _astro.dst_begin.day_of_week,
                                        _astro.dst_begin.time_of_change,
                                        _astro.dst_begin.time_offset,
                                        _astro.dst_end.month,
                                        _astro.dst_end.week_of_month,
                                        _astro.dst_end.day_of_week,
                                        _astro.dst_end.time_of_change,
                                        _astro.dst_end.time_offset,
                                        new string(newName),
                                        formattedSunrise,
                                        formattedSunset);
                                }
                            }
                            reader.Close();
                            reader.Dispose();
                        }
                    }
                    catch (IOException e)
                    {
                        // Only I/O errors are reported and turned into false. A decoding error of
                        // another kind propagates.
                        ErrorHandler.ErrorMessage("Error reading astro file.", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, e, TraceEventType.Error);
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Computes today's sunrise and sunset in local minutes from coordinates given in minutes
        /// of arc and a time zone offset in minutes. It returns 0 for both when the view model or
        /// its AstronomicSettings is null, or when SunRiseSet reports a non-zero rc.
        /// </summary>
        public static CalSunRiseSet CalculateSunRiseSet(ScheduleViewModel scheduleViewModelInstance, short latitude, short longitude, short tz)
        {
            CalSunRiseSet _cal = new CalSunRiseSet();
            double rise_hour = 0;
            double set_hour = 0;
            double _latitude = 0;
            double _longitude = 0;
            byte _minuteAdd = 0;

            if (scheduleViewModelInstance != null)
            {
                AstronomicSettingsModel _scheduleVM = scheduleViewModelInstance.AstronomicSettings;
                if (_scheduleVM != null)
                {
                    // The current local date is used, so the result changes from day to day for
                    // the same settings.
                    DateTime _dateToday = DateTime.Now;

                    // DST applies only when the flag is 1. On the day DST ends nothing is added.
                    // On the day it begins, or while it is in effect, DST_ADD_60 is added.
                    // Otherwise _minuteAdd stays 0.
                    if (_scheduleVM.Flags == 1)
                    {
                        if (Utilities.isDstEnd(_scheduleVM)) { _minuteAdd = ReadSchedulerFilesConstants.DST_ADD_0; }
                        else if (Utilities.isDstBegin(_scheduleVM) || Utilities.isDST(_scheduleVM)) { _minuteAdd = ReadSchedulerFilesConstants.DST_ADD_60; }
                    }

                    // Coordinates stored in minutes of arc become degrees. A latitude of 2430
                    // gives 40.5.
                    _latitude = (double)latitude / 60d;
                    _longitude = (double)longitude / 60d;
                    Utilities.SunRise_Set _sunRiseSet = Utilities.SunRiseSet((UInt32)_dateToday.Year, (byte)_dateToday.Month, (byte)_dateToday.Day,
                                                                                    _longitude, _latitude);
                    rise_hour = _sunRiseSet.trise;
                    set_hour = _sunRiseSet.tset;

                    // A non-zero rc means SunRiseSet gave no usable times for this date and place,
                    // and both results are set to 0.
                    if (_sunRiseSet.rc == 0)
                    {
                        // The hour result of SunRiseSet is converted to minutes, then shifted by
                        // DST and by the time zone in minutes. For example, 11.5 h, +60 and tz
                        // -300 give 690 + 60 - 300 = 450, which is 7:30.
                        _cal.sunrise = (ushort)((rise_hour * 60d) + _minuteAdd + tz);
                        _cal.sunset = (ushort)((set_hour * 60d) + _minuteAdd + tz);

                        // A sum of a full day (1440 minutes) or more is reported as 0 rather than
                        // wrapped into the next day. For example, 1450 gives 0.
                        if (_cal.sunrise >= 1440)
                        { _cal.sunrise = 0; }

                        if (_cal.sunset >= 1440)
                        { _cal.sunset = 0; }
                    } else { _cal.sunrise = 0; _cal.sunset = 0; }

                }
            }
            return _cal;
        }
        #endregion
    }
}
