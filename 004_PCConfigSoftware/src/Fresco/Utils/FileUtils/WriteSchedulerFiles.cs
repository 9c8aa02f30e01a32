using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using Fresco.Utils.ViewModel;
using FrescoService.FirmwareInfo;
using PC_Config_Software.App;
using PC_Config_Software.Utility;

namespace Fresco.Utils.FileUtils
{
    /// <summary>
    /// Writes the scheduler's files, the inverse of ReadSchedulerFiles: ASSIGN.BIN (the weekly,
    /// one-time and annual assignments), SPDAY.BIN (the special days) and SCHnn.BIN (the events of
    /// day schedule nn). Each file is a version byte, from version 2 on the record size (Int16),
    /// then records of CRC16 (little-endian) and the packed structure.
    /// </summary>
    public static class WriteSchedulerFiles
    {
        /// <summary>
        /// Writes ASSIGN.BIN and SPDAY.BIN into the folder and gives the names of the day
        /// schedules by event list id. Returns the staging folder the files were made under, with
        /// the names.bin that the send's names start from.
        /// </summary>
        public static string WriteDayScheduleFile(string filePath, ScheduleViewModel scheduleVM, out Dictionary<byte, string> schNames, int ver, MainDocumentClass mainDoc, InfoTxtModel infoTxt)
        {
            schNames = new Dictionary<byte, string>();
            foreach (var schedule in scheduleVM.DayScheduleCollection)
                schNames[schedule.Schedule_EventListID] = schedule.DayScheduleName;

            var records = new List<day_schedule_t>();
            ushort id = 1;
            foreach (var schedule in scheduleVM.DailyAssignmentTable)
            {
                for (byte day = 0; day < 7; day++)
                {
                    if ((schedule.DayScheduleWeeklyDate & (1u << day)) != 0)
                        records.Add(new day_schedule_t { schedule_id = new day_schedule_id_t { schedule_type = schedule_type_t.SCHEDULE_TYPE_WEEKLY, id = id++ }, eventListID = schedule.Schedule_EventListID, recurrenceID = schedule.DaySchedule_RecurrenceID, weekday = day });
                }
            }

            var specialDays = new List<SpecialDAY>();
            foreach (var item in scheduleVM.SpecialAssignmentTable)
            {
                specialDays.Add(new SpecialDAY(item.SpecialDayName, item.SpecialDayDate, item.SpecialDayRecurrence, item.SpecialDayRecurrenceDisp,
                    item.SpecialDaySchedule == null ? -1 : item.SpecialDaySchedule.Schedule_EventListID, (ushort)item.SpecialDayRecurrenceID));
                if (item.SpecialDaySchedule == null) continue;
                foreach (var date in item.SpecialDayDate)
                {
                    // One-time dates are month/day/year, annual ones month/day.
                    var parts = date.Split('/').Select(ushort.Parse).ToArray();
                    var record = new day_schedule_t { schedule_id = new day_schedule_id_t { schedule_type = item.SpecialDayRecurrence, id = id++ }, eventListID = item.SpecialDaySchedule.Schedule_EventListID, recurrenceID = (ushort)item.SpecialDayRecurrenceID };
                    if (item.SpecialDayRecurrence == schedule_type_t.SCHEDULE_TYPE_ONETIME && parts.Length == 3)
                        record.onetime = new onetime_date_t { month = (byte)parts[0], day = (byte)parts[1], year = parts[2] };
                    else if (item.SpecialDayRecurrence == schedule_type_t.SCHEDULE_TYPE_ANNUAL && parts.Length >= 2)
                        record.annual = new annual_date_t { month = (byte)parts[0], day = (byte)parts[1] };
                    else continue;
                    records.Add(record);
                }
            }

            Directory.CreateDirectory(filePath);
            WriteRecords(Path.Combine(filePath, "ASSIGN.BIN"), records, ver);
            using (var stream = File.Create(Path.Combine(filePath, "SPDAY.BIN")))
                new BinaryFormatter().Serialize(stream, specialDays);
            // The send's global names are appended to this names.bin (NameBinaryVer0.SaveGlobalNamesToBinary
            // copies it from the returned folder): its version byte (0) alone. Schedule name records are
            // not written, because the import's names reader looks each up in SystemData.Schedules, which
            // holds none of these schedules (their files stay here), and fails on one it lacks.
            Directory.CreateDirectory(Constants.LocalScheduleFilePath);
            File.WriteAllBytes(Path.Combine(Constants.LocalScheduleFilePath, "names.bin"), new byte[] { 0 });
            return Constants.LocalScheduleFilePath;
        }

        /// <summary>Writes SCHnn.BIN for each day schedule: its events, nn being its event list id.</summary>
        public static void WriteEventList(string filePath, ObservableCollection<DaySheduleModel> daySchedules, int ver)
        {
            foreach (var schedule in daySchedules)
            {
                var events = schedule.ScheduleEventListViewModel.EventListCollection.Select(ev =>
                {
                    // Sunrise and sunset events keep their offset, negative before the sun's time.
                    int minutes = Utilities.GetEventTimeInMinutes(event_time_type_t.EVENT_TIME_TYPE_TIMECLOCK, 0, 0, "after", ev.Event_Time_Hr, ev.Event_Time_Min, ev.Event_Time_Ampm);
                    if (ev.Event_id_time_type != event_time_type_t.EVENT_TIME_TYPE_TIMECLOCK && ev.Event_time_offset == "before")
                        minutes = -minutes;
                    var name = new char[SchConstants.MAX_NAME_LEN + 1];
                    (ev.EventNameString ?? string.Empty).Take(SchConstants.MAX_NAME_LEN).ToArray().CopyTo(name, 0);
                    return new edit_event_t
                    {
                        event_id = new event_id_t { time_type = ev.Event_id_time_type, id = ev.Event_id_id },
                        action = ev.Event_ActionType,
                        obj_type = ev.Event_Obj_type,
                        warn = ev.Event_Warn,
                        obj_id = ev.Event_Obj_id,
                        parameter = ev.Event_Parameter,
                        time = (ushort)minutes,
                        name = name,
                    };
                }).ToList();
                WriteRecords(filePath + "SCH" + schedule.Schedule_EventListID.ToString("D2") + ".BIN", events, ver);
            }
        }

        private static void WriteRecords<T>(string file, List<T> records, int ver)
        {
            int size = Marshal.SizeOf(typeof(T));
            using (var writer = new BinaryWriter(File.Create(file)))
            {
                writer.Write((byte)ver);
                if (ver >= 2) writer.Write((short)size);
                foreach (var record in records)
                {
                    var data = new byte[size];
                    var handle = GCHandle.Alloc(data, GCHandleType.Pinned);
                    Marshal.StructureToPtr(record, handle.AddrOfPinnedObject(), false);
                    handle.Free();
                    writer.Write(Utilities.GetCRC16(data));
                    writer.Write(data);
                }
            }
        }
    }
}
