/*
 * Round-trips schedules through two storage paths and checks one calculation. The first test
 * builds day schedules and special days in a ScheduleViewModel, writes them with
 * WriteSchedulerFiles into the test folder, and reads them back with ReadSchedulerFiles against a
 * document whose project supplies the zone and the schedule names the write handed back. The
 * second calls Utilities.SunRiseSet directly. The third saves a schedule model in the project XML
 * and loads it. It then exports the loaded copy with SchedulesBinaryIO under a layout read from
 * INFO.TXT, and reads that export into a fresh project.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Fresco.Utils;
using Fresco.Utils.FileUtils;
using Fresco.Utils.ViewModel;
using FrescoService.FirmwareInfo;
using PC_Config_Software.App;
using PC_Config_Software.Area;
using PC_Config_Software.BinaryConverters.Schedules;
using PC_Config_Software.Schedule.Model;
using PC_Config_Software.Schedule.ViewModel;
using PC_Config_Software.Zone;
using Xunit;

namespace Tests.PCConfig
{
	/// <summary>
	/// The Schedules page's files as Scheduler.btnSave writes them (WriteSchedulerFiles) and btnLoad reads
	/// them (ReadSchedulerFiles), its sun times, and the schedule model of the project file.
	/// </summary>
	public class SchedulerTests : TestFolder
	{
		/// <summary>
		/// _folder, which every file below is written to or read from, comes from the base class
		/// built with this name.
		/// </summary>
		public SchedulerTests() : base("scheduler") { }

		/// <summary>
		/// Only the time type, event id, time strings and offset vary. Action, object type, the 7
		/// and the level 80 are fixed, and the fixed 7 matches the zone 7 that the read-back takes
		/// the event's name from.
		/// </summary>
		private static EventListModel Event(event_time_type_t type, ushort id, string hr, string min, string ampm, string offset) =>
			new EventListModel(type, id, action_type_t.ACTION_SET_LEVEL, obj_type_t.OBJ_TYPE_ZONE, 0, 7, 80, hr, min, ampm, "", null, null, null, null, null, 0, 1, 1, offset);

		/// <summary>
		/// The id fills both of the first two constructor arguments, and the read-back checks it as
		/// Schedule_EventListID. The events are added to a new EventListViewModel in the order
		/// given.
		/// </summary>
		private static DaySheduleModel Schedule(byte id, string name, params EventListModel[] events)
		{
			var list = new EventListViewModel();
			foreach (var e in events) list.EventListCollection.Add(e);
			return new DaySheduleModel(id, id, list, name);
		}

		[Fact]
		public void SchedulerFilesWrittenReadBack()
		{
			var weekdays = Schedule(3, "Weekdays",
				Event(event_time_type_t.EVENT_TIME_TYPE_TIMECLOCK, 1, "10", "30", "PM", "after"),
				Event(event_time_type_t.EVENT_TIME_TYPE_SUNRISE, 2, "12", "45", "AM", "before"));
			// Stored and read back unchanged as DayScheduleWeeklyDate.
			weekdays.DayScheduleWeeklyDate = 0x3E;
			var holiday = Schedule(4, "Holiday", Event(event_time_type_t.EVENT_TIME_TYPE_TIMECLOCK, 1, "8", "00", "AM", "after"));
			var vm = new ScheduleViewModel();
			vm.DayScheduleCollection.Add(weekdays);
			vm.DayScheduleCollection.Add(holiday);
			// Only weekdays goes into the daily table; holiday is reached only through the two
			// special days, one annual and one one-time.
			vm.DailyAssignmentTable.Add(weekdays);
			vm.SpecialAssignmentTable.Add(new SpecialAssignItemModel("Christmas", new List<string> { "12/25" }, schedule_type_t.SCHEDULE_TYPE_ANNUAL, "Annual", holiday));
			vm.SpecialAssignmentTable.Add(new SpecialAssignItemModel("Opening", new List<string> { "3/7/2027" }, schedule_type_t.SCHEDULE_TYPE_ONETIME, "Onetime", holiday));

			var folder = _folder + Path.DirectorySeparatorChar;
			// names comes back keyed by schedule id and is needed again as SchNames before
			// reading. The event lists are written by a separate call, and holiday's list lands in
			// SCH04.BIN, which is read directly at the end.
			WriteSchedulerFiles.WriteDayScheduleFile(folder, vm, out var names, 2, null, null);
			WriteSchedulerFiles.WriteEventList(folder, vm.DayScheduleCollection, 2);
			Assert.Equal("Holiday", names[4]);
			using (var spday = File.OpenRead(Path.Combine(_folder, "SPDAY.BIN")))
			{
				// SPDAY.BIN holds the special days as a BinaryFormatter-serialized
				// List<SpecialDAY>. Each entry keeps its name and the id of the schedule it runs,
				// here 4 for both.
				var special = (List<SpecialDAY>)new BinaryFormatter().Deserialize(spday);
				Assert.Equal(new[] { ("Christmas", 4), ("Opening", 4) }, special.Select(d => (d.SpecialDayName, d.SpecialDayEventlistID)));
			}

			// The document the program hands in: its project, with the area the events' rooms are looked up in.
			var doc = (MainDocumentClass)FormatterServices.GetUninitializedObject(typeof(MainDocumentClass));
			// GetUninitializedObject skips MainDocumentClass's constructor, so no main form is
			// created and SystemData is the only state set.
			doc.SystemData = new SystemDataModel();
			doc.SystemData.Areas.Add(new AreaModel { Id = 1, Name = "Site" });
			doc.SystemData.Zones.AddZone(new ZoneModel(7, "Hall"));
			// Hands the reader the schedule names that the write returned.
			doc.SystemData.SchNames = names;
			var read = new ScheduleViewModel();
			Assert.True(ReadSchedulerFiles.ReadScheduleFile(folder, read, doc));

			var daily = read.DailyAssignmentTable.Single();
			Assert.Equal((byte)3, daily.Schedule_EventListID);
			Assert.Equal(0x3Eu, daily.DayScheduleWeeklyDate);
			Assert.Equal("Weekdays", daily.DayScheduleName);
			var events = daily.ScheduleEventListViewModel.EventListCollection;
			Assert.Equal(new[] { "10", "30", "PM", "after" }, new[] { events[0].Event_Time_Hr, events[0].Event_Time_Min, events[0].Event_Time_Ampm, events[0].Event_time_offset });
			Assert.Equal(event_time_type_t.EVENT_TIME_TYPE_SUNRISE, events[1].Event_id_time_type);
			Assert.Equal(new[] { "12", "45", "AM", "before" }, new[] { events[1].Event_Time_Hr, events[1].Event_Time_Min, events[1].Event_Time_Ampm, events[1].Event_time_offset });
			Assert.Equal("Hall", events[0].Event_lowerByteObjID_showName_zone.Name);

			// Special days are picked by recurrence, so the order they come back in is not relied
			// on.
			var annual = read.SpecialAssignmentTable.Single(s => s.SpecialDayRecurrence == schedule_type_t.SCHEDULE_TYPE_ANNUAL);
			Assert.Equal("12/25", annual.CurrentSpecialDayDate);
			Assert.Equal("Holiday", annual.SpecialDaySchedule.DayScheduleName);
			var oneTime = read.SpecialAssignmentTable.Single(s => s.SpecialDayRecurrence == schedule_type_t.SCHEDULE_TYPE_ONETIME);
			Assert.Equal("3/7/2027", oneTime.CurrentSpecialDayDate);
			Assert.Equal((byte)4, oneTime.SpecialDaySchedule.Schedule_EventListID);

			// Reads a single event-list file by its path, here holiday's one event.
			var allEvents = ReadSchedulerFiles.ReadAllEventlistFiles(Path.Combine(_folder, "SCH04.BIN"), doc);
			Assert.Equal("8", allEvents.EventListCollection.Single().Event_Time_Hr);
		}

		/// <summary>Greenwich on midsummer's day (UT), and the midnight sun further north.</summary>
		[Fact]
		public void SunriseAndSunsetForAPlaceAndDate()
		{
			// Arguments are year, month, day, longitude and latitude. trise and tset are hours of
			// the day in UT, so 3.65 to 3.80 is about 03:39 to 03:48, and 20.25 to 20.40 is about
			// 20:15 to 20:24.
			var greenwich = Utilities.SunRiseSet(2024, 6, 21, 0.0, 51.48);
			Assert.Equal(0, greenwich.rc);
			Assert.InRange(greenwich.trise, 3.65, 3.80);
			Assert.InRange(greenwich.tset, 20.25, 20.40);
			// Where the sun does not set, only a non-zero rc is checked, not the times.
			Assert.NotEqual(0, Utilities.SunRiseSet(2024, 6, 21, 15.6, 78.2).rc);
		}

		[Fact]
		public void ScheduleModelSavedInProjectAndExported()
		{
			var sd = new SystemDataModel();
			sd.Areas.Add(new AreaModel { Id = 0, Name = "Site" });
			// The id 4 given here is what the export's Friday assignment must still carry.
			var schedule = sd.Schedules.NewSchedule(4);
			schedule.ScheduleName = "Night";
			schedule.Add(new ScheduleEventViewModel(sd.Schedules, 1) { ObjectType = ObjectType.Zone, ObjectId = 7, ActionType = ActionType.SetLevel, Parameter = 40, TimeType = ScheduleEventModel.EventTimeType.TimeClock, Time = 1320 });
			schedule.Add(new ScheduleEventViewModel(sd.Schedules, 2) { ObjectType = ObjectType.Zone, ObjectId = 7, ActionType = ActionType.SetLevel, Parameter = 0, TimeType = ScheduleEventModel.EventTimeType.Sunrise, Time = 30 });
			sd.Schedules.ScheduleCollection.Add(schedule);
			// Friday points at the schedule object itself, and the one-time assignment below
			// refers to the same object.
			sd.Schedules.Assignments.GetWeekDay(ScheduleAssignmentModel.DaysOfWeek.Friday).Schedule = schedule;
			// Two months ahead of today. Add must report true, and the exported exception must
			// return this exact date.
			var day = DateTime.Today.AddMonths(2);
			Assert.True(sd.Schedules.Assignments.Add(new ScheduleAssignmentViewModel(1) { AssignmentType = ScheduleAssignmentModel.AssignmentTypes.OneTime, AssignmentName = "Opening", Year = (ushort)day.Year, Month = (byte)day.Month, Day = (byte)day.Day, Schedule = schedule }));

			var saved = new MemoryStream();
			// The export below starts from the loaded copy, so it sees only what the project XML
			// kept.
			sd.SaveToStream(saved);
			var loaded = new SystemDataModel();
			Assert.True(loaded.LoadFromStream(new MemoryStream(saved.ToArray()), out _, Guid.NewGuid()));

			// A record size 4 bytes over the older layout's (49): each event carries 4 bytes of its own.
			File.WriteAllText(Path.Combine(_folder, "INFO.TXT"), "FIRMWARE:FR12S200.31\nSCHEDULES:2,53\n");
			// Event 1, the time-clock event, gets the 4 extra bytes. They must come back unchanged
			// even though the sunrise event is read back ahead of it.
			loaded.Schedules.ScheduleCollection.Single().Collection.Single(e => e.EventID == 1).UndefinedData = new byte[] { 1, 2, 3, 4 };
			// WriteBinary takes its record layout from the parsed INFO.TXT, and a positive return
			// is required. It writes under an Area path inside _folder, while ReadBinary is given
			// _folder itself.
			Assert.True(SchedulesBinaryIO.WriteBinary(Path.Combine(_folder, "Area"), loaded, InfoTxtModel.ReadFile(Path.Combine(_folder, "INFO.TXT"))) > 0);
			var exported = new SystemDataModel();
			// Mirrors the source project's area, Id 0.
			exported.Areas.Add(new AreaModel { Id = 0, Name = "Site" });
			Assert.True(SchedulesBinaryIO.ReadBinary(_folder, exported));

			var friday = exported.Schedules.Assignments.GetWeekDay(ScheduleAssignmentModel.DaysOfWeek.Friday).Schedule;
			Assert.Equal((byte)4, friday.ScheduleID);
			// Read back in order of the time of day: the sunrise event first.
			Assert.Equal(new[] { (ScheduleEventModel.EventTimeType.Sunrise, (ushort)30), (ScheduleEventModel.EventTimeType.TimeClock, (ushort)1320) }, friday.Collection.Select(e => (e.TimeType, e.Time)));
			Assert.Equal(new byte[] { 1, 2, 3, 4 }, friday.Collection.Single(e => e.EventID == 1).UndefinedData);
			var exception = exported.Schedules.Assignments.ExceptionAssignmentCollection.Single();
			// Year, month and day come back as the same date that was built from today.
			Assert.Equal(day, exception.Date);
			Assert.Equal("Opening", exception.AssignmentName);
		}
	}
}
