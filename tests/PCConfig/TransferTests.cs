using System.ComponentModel;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using ControllerStandIn;
using Core.Security;
using Fresco.Utils.FileUtils;
using Fresco.Utils.ViewModel;
using FsProtocol = FrescoService.Network.FsProtocol;
using FrescoService.Services;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using FrescoService.FirmwareInfo;
using PC_Config_Software.AddComponent.ViewModel;
using PC_Config_Software.App;
using PC_Config_Software.Area;
using PC_Config_Software.BinaryConverters.Fresco;
using PC_Config_Software.ConflictManager;
using PC_Config_Software.Export;
using PC_Config_Software.Frescos;
using PC_Config_Software.Group.ViewModel;
using PC_Config_Software.HardwareModels;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Import;
using PC_Config_Software.Room;
using PC_Config_Software.Scene;
using PC_Config_Software.Schedule.Model;
using PC_Config_Software.Schedule.ViewModel;
using PC_Config_Software.Transfer;
using PC_Config_Software.Transfer.ViewModel;
using PC_Config_Software.User.Model;
using PC_Config_Software.Utility;
using PC_Config_Software.Zone;
using Xunit;

namespace Tests.PCConfig
{
	/// <summary>
	/// The Send and Import pages' steps: on a drive, USBExport.SaveBinaryToUSB onto a folder standing
	/// for the controller's drive, USBLoad back from it; on the network, EthernetExport, EthernetLoad
	/// and EthernetLoadVer2 against the controller stand-in found by EthernetConnectionViewModel.
	/// FsProtocol.FS_PORT and the security module's key file are static, as in the other tests that set them.
	/// </summary>
	[Collection("SecurityModule")]
	public class TransferTests : TestFolder
	{
		public TransferTests() : base("transfer")
		{
			// The option that lets the Send page find the attached controller in the project by itself.
			var settings = typeof(MainDocumentClass).Assembly.GetType("PC_Config_Software.Properties.Settings").GetProperty("Default").GetValue(null);
			((System.Configuration.ApplicationSettingsBase)settings)["AutomaticFrescoIDForTransfer"] = true;
		}

		private string Drive => _folder + Path.DirectorySeparatorChar;

		private static HardwareNode Add(SystemDataModel sd, HardwareNode addNode, string name) => HardwarePageTests.Add(sd, addNode, name).AddedNodes.Single();

		private static HardwareNode AddNode(SystemDataModel sd, Constants.HardwareNodeType type) =>
			sd.HardwareNodes.Collection.Descendants().First(n => n.NodeType == type);

		/// <summary>A controller with a dalriRio dimmer, an occupancy sensor (sensitivity 3) and a DMX RGB fixture (in zone 8), a user, zones, a group, a room with a scene (its second channel coloured), a schedule.</summary>
		private static (SystemDataModel, HardwareNode) Project()
		{
			var sd = new SystemDataModel();
			sd.HardwareNodes.UpdateAddNodes();
			var master = Add(sd, AddNode(sd, Constants.HardwareNodeType.AddMaster), "Lighting Controller");
			Add(sd, AddNode(sd, Constants.HardwareNodeType.AddDalriRio), "Dimmer");
			sd.Inputs.GetInputs((DalriRioDeviceModel)Add(sd, AddNode(sd, Constants.HardwareNodeType.AddDalriRio), "Occupancy Sensor").DataObject).Single().OccSensitivity = 3;
			var rgb = Add(sd, AddNode(sd, Constants.HardwareNodeType.AddDMX), "RGB").DataObject;
			((DMXModel)rgb).StartAddress = 9;
			sd.Outputs.GetOutputs(rgb).Single().ZoneId = 8;
			((FrescoModel)master.DataObject).UserAccounts.Add(new UserModel { Name = "admin", Password = "4321", Access = FrescoFileUtilities.FirmwareUserAccess.Admin }, true);

			var zone = new ZoneModel(7, "Corridor");
			sd.Zones.AddZone(zone);
			sd.Zones.AddZone(new ZoneModel(8, "Stairs"));
			var group = new GroupViewModel(2, "All lights");
			group.AddZone(zone);
			sd.AddGroup(group, false);

			var room = new RoomModel(3u) { Name = "Hall" };
			room.AddChannel(new ChannelAssignmentModel { ChannelNumber = 0, TargetType = Constants.ChannelTargetTypeEnum.Zone, TargetId = 7, Name = "Lights" });
			room.AddChannel(new ChannelAssignmentModel { ChannelNumber = 1, TargetType = Constants.ChannelTargetTypeEnum.Zone, TargetId = 8, Name = "Colour" });
			var scene = new SceneModel(1) { Valid = true, Name = "Evening", FadeTime = 30, SceneType = FrescoFileUtilities.FirmwareSceneType.Static };
			scene.NumberOfChannels = room.NumberOfChannels;
			scene.GetChannel(0).Intensity = 40;
			scene.GetChannel(1).MyColor = System.Drawing.Color.FromArgb(0, 128, 255);
			room.Scenes.Add(scene, false);
			sd.Areas.GetArea(0).AddRoom(room);

			var schedule = sd.Schedules.NewSchedule(4);
			schedule.ScheduleName = "Night";
			schedule.Add(new ScheduleEventViewModel(sd.Schedules, 1) { ObjectType = ObjectType.Zone, ObjectId = 7, ActionType = ActionType.SetLevel, Parameter = 40, TimeType = ScheduleEventModel.EventTimeType.TimeClock, Time = 1320 });
			sd.Schedules.ScheduleCollection.Add(schedule);
			sd.Schedules.Assignments.GetWeekDay(ScheduleAssignmentModel.DaysOfWeek.Friday).Schedule = schedule;
			return (sd, master);
		}

		/// <summary>The window's document over a project, as SendBinaryForm hands it to USBExport.</summary>
		private static MainDocumentClass Document(SystemDataModel sd)
		{
			var doc = (MainDocumentClass)FormatterServices.GetUninitializedObject(typeof(MainDocumentClass));
			doc.SystemData = sd;
			return doc;
		}

		private SystemDataModel SendAndImport(SystemDataModel sd, HardwareNode master, MainDocumentClass doc = null)
		{
			// The drive of a controller that already holds a program: its settings identify it.
			var info = new InfoTxtModel();
			if (File.Exists(Path.Combine(_folder, "INFO.TXT"))) info.ReadInfoFile(Path.Combine(_folder, "INFO.TXT"));
			var local = Directory.CreateDirectory(Path.Combine(_folder, "Bin", "Local")).FullName + Path.DirectorySeparatorChar;
			FrescoBinaryIO.WriteBinary(local, master, info, sd);

			var worker = new BackgroundWorker { WorkerReportsProgress = true };
			Assert.True(new USBExport(doc ?? Document(sd), default).SaveBinaryToUSB(Drive, worker, new DoWorkEventArgs(null), ref info));
			var loaded = new SystemDataModel();
			Assert.True(new USBLoad().LoadBinary(loaded, Drive));
			return loaded;
		}

		/// <summary>The controller stand-in, found on loopback as the Ethernet list finds it.</summary>
		private (Controller, DiscoveredControllerViewModel) Discover(string firmware, PassphraseCache cache, string passphrase = null)
		{
			FsProtocol.FS_PORT = (ushort)Service.StandInTests.FreePort(SocketType.Dgram);
			var controller = new Controller { Port = FsProtocol.FS_PORT, Root = Path.Combine(_folder, "controller"), Firmware = firmware, Passphrase = passphrase }.Start();
			var list = new EthernetConnectionViewModel { Link = new IpLink("lo", "127.0.0.1", "255.0.0.0") };
			System.Threading.Tasks.Task.Run(() => list.DiscoverAsync(cache, ProjectId)).Wait();
			return (controller, list.Controllers.ControllerCollection.Single());
		}

		private static readonly System.Guid ProjectId = System.Guid.NewGuid();

		/// <summary>SendBinaryForm's network step; its reboot question is answered Yes.</summary>
		private static bool SendOverNetwork(SystemDataModel sd, PassphraseCache cache, DiscoveredControllerViewModel controller)
		{
			sd.Project.Id = ProjectId;
			var doc = Document(sd);
			typeof(MainDocumentClass).GetField("_passphraseCache", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(doc, new System.Lazy<PassphraseCache>(() => cache));
			using (var timer = new Timer { Interval = 100, Enabled = true })
			{
				timer.Tick += (s, e) => Application.OpenForms.OfType<RebootForm>().ToList().ForEach(f => f.DialogResult = DialogResult.Yes);
				return new EthernetExport(doc, Screen.PrimaryScreen).SaveBinaryToEthernet(controller, new BackgroundWorker { WorkerReportsProgress = true }, new DoWorkEventArgs(null));
			}
		}

		private static SystemDataModel Imported(System.Func<SystemDataModel, bool> load)
		{
			var loaded = new SystemDataModel();
			loaded.Project.Id = ProjectId;
			Assert.True(load(loaded));
			return loaded;
		}

		/// <summary>Firmware older than 200.30: the files one by one over the legacy file system, and back.</summary>
		[Fact]
		public void ProjectSentOverTheNetworkToOlderFirmwareImportsBackEqual()
		{
			var (sd, _) = Project();
			var (controller, found) = Discover("FR12S200.20", PassphraseCache.Empty);
			using (controller)
			{
				Assert.Equal(new System.Version(200, 20), found.FirmwareVersion);
				Assert.True(SendOverNetwork(sd, PassphraseCache.Empty, found));
				Assert.Equal(new[] { "reset" }, controller.Events);
				Assert.True(File.Exists(Path.Combine(controller.Root, "Bin", "System", "zones.bin")));
				using (var load = new EthernetLoad())
					AssertEqualProjects(sd, Imported(loaded => load.LoadBinary(loaded, PassphraseCache.Empty, found)));
			}
		}

		/// <summary>Firmware 200.30 and later: the zipped program written, executed, the controller reset; and read back.</summary>
		[Fact]
		public void ProjectSentOverTheNetworkAsOneProgramImportsBackEqual()
		{
			var (sd, _) = Project();
			var (controller, found) = Discover("FR12S200.31", PassphraseCache.Empty);
			using (controller)
			{
				Assert.True(SendOverNetwork(sd, PassphraseCache.Empty, found));
				Assert.Equal(new[] { "execute 15.0", "reset" }, controller.Events);
				var imported = Imported(loaded => EthernetLoadVer2.LoadBinary(loaded, PassphraseCache.Empty, found));
				AssertEqualProjects(sd, imported);
				Assert.Equal(controller.Serial, imported.HardwareNodes.Collection.Descendants().First(n => n.DataObject is FrescoModel).DataObject.SerialAddress);
			}
		}

		/// <summary>An encrypted project: its passphrase seals the frames; another one gets no answer.</summary>
		[Fact]
		public void EncryptedProjectIsSentAndImportedWithItsPassphraseOnly()
		{
			SecurityModule.KeyFilePath = Path.Combine(_folder, "Passphrases.key");
			PassphraseCache Cache(string passphrase) => SecurityModule.AddOrUpdateProject(PassphraseCache.Empty, ProjectId,
				(SecurityModule.ToEncryptedString(Secure(passphrase)), Secure(passphrase).ToEncryptedHash()));
			var (sd, _) = Project();
			var (controller, found) = Discover("FR12S200.31", Cache("open sesame"), "open sesame");
			using (controller)
			{
				Assert.True(found.Connection.Encrypted);
				Assert.True(SendOverNetwork(sd, Cache("open sesame"), found));
				AssertEqualProjects(sd, Imported(loaded => EthernetLoadVer2.LoadBinary(loaded, Cache("open sesame"), found)));
				Assert.False(SendOverNetwork(sd, Cache("open sesame!"), found));
			}
		}

		/// <summary>File > Factory reset, network branch: the controller's Bin tree is emptied, the folder stays.</summary>
		[Fact]
		public void FactoryResetOverTheNetworkEmptiesTheBinTree()
		{
			var (sd, _) = Project();
			var (controller, found) = Discover("FR12S200.31", PassphraseCache.Empty);
			using (controller)
			{
				Assert.True(SendOverNetwork(sd, PassphraseCache.Empty, found));
				Assert.True(File.Exists(Path.Combine(controller.Root, "Bin", "Local", "Settings.bin")));
				using (var connector = new NetworkConnector(found, PassphraseCache.Empty, ProjectId))
					PC_Config_Software.FactoryReset.FactoryReset.EraseBin(connector);
				Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(controller.Root, "Bin")));
			}
		}

		private static string Xml(System.Action<System.Xml.XmlWriter> save)
		{
			var text = new StringWriter();
			using (var writer = System.Xml.XmlWriter.Create(text)) save(writer);
			return text.ToString();
		}

		private static void AssertEqualProjects(SystemDataModel sent, SystemDataModel loaded)
		{
			string Devices(SystemDataModel sd) => string.Join(";", sd.HardwareNodes.Collection.Descendants().Select(n => n.DataObject)
				.Where(o => o != null && !string.IsNullOrEmpty(o.HotelNumber) && o.HardwareType != Constants.HardwareNodeType.Bus && !o.HardwareType.ToString().StartsWith("Add"))
				.Select(o => $"{o.HardwareType} {o.HotelNumber} {o.LibraryKey}"));
			Assert.Equal(Devices(sent), Devices(loaded));
			Assert.Equal(9, loaded.HardwareNodes.Collection.Descendants().Select(n => n.DataObject).OfType<DMXModel>().Single().StartAddress);
			var user = ((FrescoModel)loaded.HardwareNodes.Collection.Descendants().First(n => n.DataObject is FrescoModel).DataObject).UserAccounts.Collection.Single();
			Assert.Equal(("admin", "4321", FrescoFileUtilities.FirmwareUserAccess.Admin), (user.Name, user.Password, user.Access));
			Assert.Equal(sent.Zones.Collection.Select(z => z.Id + z.Name), loaded.Zones.Collection.Select(z => z.Id + z.Name));
			Assert.Equal("Corridor", loaded.GetGroupContainingZone(7).ZoneCollection.Single().Name);
			var room = loaded.GetRoom(0, 3);
			Assert.Equal("Hall", room.Name);
			Assert.Equal(Xml(sent.GetRoom(0, 3).GetChannelAssignment(0).SaveToXml), Xml(room.GetChannelAssignment(0).SaveToXml));
			// A scene holds the room's channels; the attributes its zone's outputs lack are not sent.
			string Scene(SceneModel s) => $"{s.Id} {s.Name} {s.FadeTime} {s.SceneType} {s.NumberOfChannels} {s.GetChannel(0).Include} {s.GetChannel(0).Intensity} {s.GetChannel(1).MyColor.ToArgb():X}";
			Assert.Equal(Scene(sent.GetRoom(0, 3).Scenes.GetScene(1)), Scene(room.Scenes.GetScene(1)));
			Assert.Equal(4, loaded.Schedules.Assignments.GetWeekDay(ScheduleAssignmentModel.DaysOfWeek.Friday).Schedule.ScheduleID);
			Assert.Equal(1320, loaded.Schedules.ScheduleCollection.Single().Collection.Single().Time);
		}

		/// <summary>
		/// Import's merge: a room of the imported project that the open one has is reassigned to the
		/// proposed free number (the room picker is WPF and does not open here); the imported network,
		/// zone and rooms join the open project's.
		/// </summary>
		[Fact]
		public void MergedProjectKeepsBothConflictingRoomsAsConflictManagerResolvesThem()
		{
			var (open, _) = Project();
			var (sent, master) = Project();
			master.DataObject.NetworkId = 2;
			var imported = SendAndImport(sent, master);
			imported.GetRoom(0, 3).Name = "Office";
			imported.Zones.AddZone(new ZoneModel(9, "Porch"));
			var openRoom = open.GetRoom(0, 3);

			using (var merge = new ConflictManager(Document(open), imported))
			{
				Assert.True(merge.ConflictExist);
				var conflict = merge.RoomConflicts.Single();
				Assert.Equal(1u, conflict.NewRoomId);
				Assert.ThrowsAny<System.Exception>(() => conflict.Resolution = ConflictResolution.Update);
				merge.MergeData();
			}

			Assert.Same(openRoom, open.GetRoom(0, 3));
			Assert.Equal("Office", open.GetRoom(0, 1).Name);
			Assert.Equal("Evening", open.GetRoom(0, 1).Scenes.GetScene(1).Name);
			Assert.Equal(new byte[] { 1, 2 }, open.HardwareNodes.Collection.Where(n => n.NodeType == Constants.HardwareNodeType.ZENROTROController).Select(n => n.DataObject.NetworkId));
			Assert.Equal("Porch", open.Zones.GetZone(9).Name);
			// The merged controller has its "<Click To Add …>" nodes, as after an import.
			Assert.Equal(2, open.HardwareNodes.Collection.Descendants().Count(n => n.DataObject is AddControllerTreeNode));
			Assert.Equal(2, open.HardwareNodes.Collection.Descendants().Count(n => n.DataObject is AddDalriRioTreeNode));
		}

		/// <summary>File > Factory reset, drive branch: the controller's Bin tree goes, its INFO.TXT stays.</summary>
		[Fact]
		public void FactoryResetOfADriveDeletesItsProgram()
		{
			var (sd, master) = Project();
			File.WriteAllText(Path.Combine(_folder, "INFO.TXT"), "FIRMWARE:FR10X200.30");
			SendAndImport(sd, master);
			PC_Config_Software.FactoryReset.FactoryReset.ResetDrive(Drive);
			Assert.False(Directory.Exists(Path.Combine(_folder, "Bin")));
			Assert.True(File.Exists(Path.Combine(_folder, "INFO.TXT")));
		}

		/// <summary>A controller renumbered after its scripts were written: they follow its ids and are sent.</summary>
		[Fact]
		public void ScriptsOfARenumberedControllerAreSent()
		{
			File.WriteAllText(Path.Combine(_folder, "INFO.TXT"), "FIRMWARE:FR10X200.30");
			var (sd, master) = Project();
			sd.ScriptVM.AddScript((FrescoModel)master.DataObject).Name = "Evening";
			sd.HardwareNodes.UpdateAllNetworkIds(3, master);
			sd.HardwareNodes.UpdateAllControllerIds(2, master);
			SendAndImport(sd, master);
			Assert.Contains("network=\"3\" controller=\"2\"", File.ReadAllText(Path.Combine(_folder, "Bin", "Local", "Scripts.xml")));
		}

		/// <summary>After the Schedules page has saved (Scheduler.btnSave sets the staging folder), a send still carries the names.</summary>
		[Fact]
		public void NamesAreSentAfterTheSchedulesPageSaved()
		{
			var (sd, master) = Project();
			var doc = Document(sd);
			doc.StagingFolder = WriteSchedulerFiles.WriteDayScheduleFile(Path.Combine(_folder, "Schedule") + Path.DirectorySeparatorChar, new ScheduleViewModel(), out _, 2, doc, null);
			AssertEqualProjects(sd, SendAndImport(sd, master, doc));
		}

		/// <summary>No INFO.TXT on the drive: every file is written and read in version 0.</summary>
		[Fact]
		public void ProjectSentToADriveWithoutInfoFileImportsBackEqual()
		{
			var (sd, master) = Project();
			var loaded = SendAndImport(sd, master);
			Assert.Equal(0, File.ReadAllBytes(Path.Combine(_folder, "Bin", "System", "zones.bin"))[0]);
			AssertEqualProjects(sd, loaded);
		}

		/// <summary>An INFO.TXT asking for the newest versions, with longer records than the program knows.</summary>
		[Fact]
		public void ProjectSentToADriveAskingForTheNewestVersionsImportsBackEqual()
		{
			File.WriteAllLines(Path.Combine(_folder, "INFO.TXT"), new[] { "FIRMWARE:FR10X200.30", "SERIAL_ID:1A2B" }
				.Concat(new[] { "SETTINGS", "DEVICES", "INPUTS", "DMX", "CONTROLLERS", "GROUPS", "SCENES", "CHANNELS", "SCHEDULES", "EVENTS", "ASTRO", "BACNET", "BACNET_DEVICES", "BACNET_INPUTS", "BACNET_OUTPUTS", "ADR_CONFIG", "ADR_OBJECTS", "USERS" }.Select(k => k + ":2"))
				.Concat(new[] { "OUTPUTS:3", "NAMES:2,60", "ZONES:2,20", "ROOMS:2,16" }));
			var (sd, master) = Project();
			sd.ScriptVM.AddScript((FrescoModel)master.DataObject).Name = "Evening";
			var loaded = SendAndImport(sd, master);
			// Firmware 200 and later gets the controller's scripts as XML.
			Assert.Contains("Evening", File.ReadAllText(Path.Combine(_folder, "Bin", "Local", "Scripts.xml")));
			Assert.Equal(3, File.ReadAllBytes(Path.Combine(_folder, "Bin", "Local", "nOutputs.bin"))[0]);
			Assert.Equal(2, File.ReadAllBytes(Path.Combine(_folder, "Bin", "System", "names.bin"))[0]);
			AssertEqualProjects(sd, loaded);
			// The inputs file (INPUTS:2) keeps the occupancy sensor's sensitivity.
			Assert.Equal(3, loaded.Inputs.Collection.Single(i => i.SwitchType == FrescoFileUtilities.FirmwareInputType.dalriRioOccupancySensor).OccSensitivity);
			Assert.Equal("Evening", loaded.ScriptVM.Scripts.Single().GetScript(1).Name);
			Assert.Equal(0x1A2Bu, loaded.HardwareNodes.Collection.Descendants().First(n => n.DataObject is FrescoModel).DataObject.SerialAddress);
		}
	}
}
