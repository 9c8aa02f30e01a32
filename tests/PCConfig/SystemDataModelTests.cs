/*
 * Builds SystemDataModel instances in memory and checks four things. A project holding a
 * controller, area, zone, group, input, output, schedule and script is saved to XML and must load
 * back unchanged. Deleting a zone must strip its references from schedules and scripts while
 * keeping entries of other types that share the id. The hardware tree's network-id and
 * device-number checks are tested, as is reading an old-format project directory written by
 * FrescoBinaryIO. AddController places a FrescoModel under an optional parent, and Save turns a
 * whole model into a UTF-8 string that the other test classes also use to compare or reload
 * projects.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using FrescoService.FirmwareInfo;
using PC_Config_Software.App;
using PC_Config_Software.Area;
using PC_Config_Software.BACNet.ViewModel;
using PC_Config_Software.BinaryConverters.Fresco;
using PC_Config_Software.Frescos;
using PC_Config_Software.Group.ViewModel;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Inputs.ViewModel;
using PC_Config_Software.Outputs.ViewModel;
using PC_Config_Software.Room;
using PC_Config_Software.Schedule.Model;
using PC_Config_Software.Schedule.ViewModel;
using PC_Config_Software.Scripts.Model;
using PC_Config_Software.Scripts.ViewModel;
using PC_Config_Software.Utility;
using PC_Config_Software.Zone;
using Xunit;

namespace Tests.PCConfig
{
	public class SystemDataModelTests
	{
		private static HardwareNode AddController(SystemDataModel sd, byte networkId, byte controllerId, HardwareNode parent = null)
		{
			// The name carries the controller id, so a node read back can be matched to the one
			// written, as the old-format test does with Lobby 4.
			var node = new HardwareNode(new FrescoModel { NetworkId = networkId, ControllerId = controllerId, Name = "Lobby " + controllerId });
			sd.HardwareNodes.AddHardwareNode(parent, node);
			return node;
		}

		/// <summary>
		/// Internal so the scene tests can reuse it; comparing two of these strings is how a round
		/// trip is checked.
		/// </summary>
		internal static string Save(SystemDataModel sd)
		{
			using (var stream = new MemoryStream())
			{
				sd.SaveToStream(stream);
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		[Fact]
		public void ProjectSavedToStreamLoadsBackEqual()
		{
			var sd = new SystemDataModel();
			// The controller's model is kept so the input and output can name it as their parent
			// device.
			var fresco = (FrescoModel)AddController(sd, 1, 1).DataObject;

			var area = new AreaModel { Id = 1, Name = "Ground floor" };
			area.RoomCollection.Add(new RoomModel(3u) { Name = "Hall" });
			sd.Areas.Add(area);
			var zone = new ZoneModel(7, "Corridor");
			sd.Zones.AddZone(zone);
			var group = new GroupViewModel(2, "All lights");
			group.AddZone(zone);
			sd.AddGroup(group, false);
			sd.Inputs.Collection.Add(new InputViewModel(fresco) { Name = "Door switch", WarnTime = 5 });
			sd.Outputs.Add(new OutputViewModel(fresco) { Name = "Downlight", ZoneId = 7 }, false);

			var schedule = sd.Schedules.NewSchedule(4);
			schedule.ScheduleName = "Night";
			schedule.Add(new ScheduleEventViewModel(sd.Schedules, 1) { ObjectType = ObjectType.Zone, ObjectId = 7, ActionType = ActionType.SetLevel, Parameter = 40, TimeType = ScheduleEventModel.EventTimeType.TimeClock, Time = 1320 });
			sd.Schedules.ScheduleCollection.Add(schedule);
			// Friday's assignment refers to the schedule object itself, and loading must restore
			// that link, which is checked by name below.
			sd.Schedules.Assignments.GetWeekDay(ScheduleAssignmentModel.DaysOfWeek.Friday).Schedule = schedule;

			// A script controller for network 1, controller 1, which the loaded model finds again
			// under the key 1.1.
			var scripts = new ScriptControllerViewModel(sd.ScriptVM, 1, 1);
			scripts.VariableNames.Add("count");
			var script = new ScriptViewModel(scripts) { ID = 1, Name = "Evening" };
			var condition = new ConditionViewModel(script) { ObjectType = SubTaskModel.ObjectTypes.Zone, ObjectID = "7", Value = "True" };
			condition.Children.Add(new TrueViewModel(condition));
			script.Children.Add(condition);
			script.Children.Add(new OnEndViewModel(script));
			scripts.Children.Add(script);
			sd.ScriptVM.Scripts.Add(scripts);

			var saved = Save(sd);
			var loaded = new SystemDataModel();
			// The out flag is expected to be false for data that was just written; a fresh Guid is
			// passed as the id.
			Assert.True(loaded.LoadFromStream(new MemoryStream(Encoding.UTF8.GetBytes(saved)), out var converted, Guid.NewGuid()));

			Assert.False(converted);
			// Saving the loaded model again must reproduce the same XML, which catches anything
			// dropped or reordered on load.
			Assert.Equal(saved, Save(loaded));
			Assert.Equal("Hall", loaded.GetRoom(1, 3).Name);
			Assert.Equal("Corridor", loaded.GetGroupContainingZone(7).ZoneCollection.Single().Name);
			Assert.Equal("Night", loaded.Schedules.Assignments.GetWeekDay(ScheduleAssignmentModel.DaysOfWeek.Friday).Schedule.ScheduleName);
			var loadedCondition = (ConditionViewModel)loaded.ScriptVM.GetScriptController("1.1").GetScript(1).Children[0];
			Assert.Equal("7", loadedCondition.ObjectID);
			Assert.IsType<TrueViewModel>(loadedCondition.Children.Single());
			// Same, not Equal: the loaded input's ParentDevice must be the very controller object
			// in the loaded tree.
			Assert.Same(loaded.Inputs.Collection.Single().ParentDevice, loaded.HardwareNodes[0].DataObject);
		}

		[Fact]
		public void DeletingAZoneRemovesItFromSchedulesAndScripts()
		{
			var sd = new SystemDataModel();
			AddController(sd, 1, 1);
			var zone = new ZoneModel(7, "Corridor");
			sd.Zones.AddZone(zone);
			var schedule = sd.Schedules.NewSchedule(1);
			// Two events with id 7, one for a Zone and one for a Group, so the delete has to match
			// on type as well as on id.
			schedule.Add(new ScheduleEventViewModel(sd.Schedules, 1) { ObjectType = ObjectType.Zone, ObjectId = 7 });
			schedule.Add(new ScheduleEventViewModel(sd.Schedules, 2) { ObjectType = ObjectType.Group, ObjectId = 7 });
			sd.Schedules.ScheduleCollection.Add(schedule);
			var scripts = new ScriptControllerViewModel(sd.ScriptVM, 1, 1);
			var script = new ScriptViewModel(scripts);
			// The same pairing in a script: a zone Set and a group Get, both targeting 7.
			script.Children.Add(new SetViewModel(script) { ObjectType = SubTaskModel.ObjectTypes.Zone, TargetID = "7" });
			script.Children.Add(new GetViewModel(script) { ObjectType = SubTaskModel.ObjectTypes.Group, TargetID = "7" });
			scripts.Children.Add(script);
			sd.ScriptVM.Scripts.Add(scripts);

			sd.DeleteZone(zone);

			// Only the group event survives, and only the group Get remains in the script.
			Assert.Equal(ObjectType.Group, schedule.Collection.Single().ObjectType);
			Assert.IsType<GetViewModel>(script.Children.Single());
		}

		[Fact]
		public void HardwareTreeRefusesATakenNetworkIdAndGivesTheLowestFreeDeviceNumber()
		{
			var sd = new SystemDataModel();
			var first = AddController(sd, 1, 1);
			var second = AddController(sd, 2, 1);
			foreach (var deviceId in new[] { 1, 3 })
				sd.HardwareNodes.AddHardwareNode(first, new HardwareNode(new BACnetClientDeviceViewModel(1, 1, deviceId, 0)));

			// Network id 2 belongs to the second controller, so the first controller can't take
			// it, while its own id 1 and the unused 3 are accepted.
			Assert.False(sd.HardwareNodes.CheckNetworkIdUniqueness(2, first));
			Assert.True(sd.HardwareNodes.CheckNetworkIdUniqueness(1, first));
			Assert.True(sd.HardwareNodes.CheckNetworkIdUniqueness(3, second));
			// Device 2 fills the gap between 1 and 3; the second controller has no devices, so it
			// gets 1.
			Assert.Equal(2, sd.HardwareNodes.GetLowestAvailableDeviceNumber(first, Constants.HardwareNodeType.BACnetBusDevice));
			Assert.Equal(1, sd.HardwareNodes.GetLowestAvailableDeviceNumber(second, Constants.HardwareNodeType.BACnetBusDevice));
		}

		[Fact]
		public void OldFormatProjectDirectoryIsRead()
		{
			// A unique temp folder per run, which the finally block deletes even when an assert
			// fails.
			var directory = Path.Combine(Path.GetTempPath(), "pcconfig-old-" + Guid.NewGuid().ToString("N"));
			var local = Path.Combine(directory, "Local") + Path.DirectorySeparatorChar;
			Directory.CreateDirectory(local);
			try
			{
				// The controller's drive as the old format holds it: INFO.TXT (only the inputs file
				// at version 2, whose layout is the one known) and the settings files of Local.
				File.WriteAllText(Path.Combine(directory, "INFO.TXT"), "INPUTS:2\n");
				var info = new InfoTxtModel();
				info.ReadInfoFile(Path.Combine(directory, "INFO.TXT"));
				var source = new SystemDataModel();
				var controller = AddController(source, 3, 4);
				// FrescoBinaryIO writes the source controller's files into Local, and the test
				// expects a positive result.
				Assert.True(FrescoBinaryIO.WriteBinary(local, controller, info, source) > 0);

				var sd = new SystemDataModel();
				// ReadOldFormatProject is given the folder that holds INFO.TXT and Local.
				Assert.True(sd.ReadOldFormatProject(directory));

				// Looks up network 3, controller 4, the ids written from the source model.
				var read = (FrescoModel)sd.HardwareNodes.GetControllerNode(3, 4).DataObject;
				Assert.Equal("Lobby 4", read.Name);
			}
			finally
			{
				Directory.Delete(directory, true);
			}
		}
	}
}
