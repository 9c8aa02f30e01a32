using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Windows.Forms;
using ControllerStandIn;
using FrescoService.Network;
using FrescoService.Services;
using PC_Config_Software.AddComponent.ViewModel;
using PC_Config_Software.App;
using PC_Config_Software.Frescos;
using PC_Config_Software.HardwareModels;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.LibraryLoaders;
using PC_Config_Software.NetworkTools;
using PC_Config_Software.Utility;
using Xunit;

namespace Tests.PCConfig
{
	/// <summary>The hardware page: the libraries shipped beside the program and the Add nodes' add step.</summary>
	public class HardwarePageTests
	{
		[Fact]
		public void LibrariesLoadTheirShippedFilesAndFindADeviceByItsKey()
		{
			// ControllerLibrary is used statically, while the DalriRio and DMX libraries come from
			// ReadLibrary. Keys are strings for the controller library and for DalriRio model ids,
			// but integers for the DMX library and for DalriRio GetNode.
			Assert.Equal(Constants.HardwareNodeType.ZENROTROController, ControllerLibrary.GetNode("1").NodeType);
			Assert.True(ControllerLibrary.GetNode("1").EthernetCapable);
			Assert.Equal(8, ControllerLibrary.LargestRemoteButtonStation);
			var dalriRio = DalriRioLibrary.ReadLibrary();
			Assert.Equal(Constants.OutputTypeEnum.DalriRioDimmer, dalriRio.GetNode(400).Outputs.Single().OutputCapability.OutputType);
			// The test counts the inputs as Repeats plus one, so model 100's single input entry is
			// expected to have Repeats of 3.
			Assert.Equal(4, dalriRio.GetNodeByModelId("100").Inputs.Single().Repeats + 1);
			Assert.NotNull(dalriRio.GetNodeByModelId("526"));
			var fixture = DeviceDMXLibrary.ReadLibrary().GetNodeByModelId(2);
			Assert.Equal(2, fixture.Footprint);
			Assert.True(fixture.LibraryOutput.OutputCapability.ColorTempSupported);
			Assert.Equal(64, NormanModuleLibrary.GetNodeByModelId("LMP-DALI").Outputs.Single().Repeats + 1);
		}

		/// <summary>The Add node's dialog with the library device of that name chosen and added.</summary>
		internal static AddDeviceViewModel Add(SystemDataModel sd, HardwareNode addNode, string name, int count = 1)
		{
			var add = AddDeviceViewModel.ForAddNode(sd, addNode);
			// Devices holds library nodes of different types, so each name is read by reflection
			// on the item's runtime type. First throws when no device has that name.
			add.SelectedDevice = add.Devices.First(d => (string)d.GetType().GetProperty("Name").GetValue(d) == name);
			add.NumberOfDevicesToAdd = count;
			// The command adds NumberOfDevicesToAdd copies of the chosen device, and the caller
			// reads them back from AddedNodes.
			add.AddComponentCommand.Execute(null);
			return add;
		}

		/// <summary>
		/// Takes the first node of the type from the root collection, or from every descendant of
		/// under. First throws when none matches, so tests call UpdateAddNodes beforehand to put
		/// the Add placeholders into the tree.
		/// </summary>
		private static HardwareNode AddNode(SystemDataModel sd, Constants.HardwareNodeType type, HardwareNode under = null) =>
			(under == null ? sd.HardwareNodes.Collection : under.Descendants()).First(n => n.NodeType == type);

		[Fact]
		public void AddedControllersDalriRioDevicesAndDmxFixturesTakeTheLowestFreeIds()
		{
			var sd = new SystemDataModel();
			sd.HardwareNodes.UpdateAddNodes();
			var master = Add(sd, AddNode(sd, Constants.HardwareNodeType.AddMaster), "Lighting Controller").AddedNodes.Single();
			// A second controller from the same root AddMaster takes network id 2, the next free
			// one, and controller id 1.
			var second = Add(sd, AddNode(sd, Constants.HardwareNodeType.AddMaster), "Lighting Controller").AddedNodes.Single();
			// The station added under the master shares the master's network id 1 and takes
			// controller id 2.
			var station = Add(sd, AddNode(sd, Constants.HardwareNodeType.AddController, master), "4 Button Station").AddedNodes.Single();
			Assert.Equal((1, 1), (master.DataObject.NetworkId, master.DataObject.ControllerId));
			Assert.Equal((2, 1), (second.DataObject.NetworkId, second.DataObject.ControllerId));
			Assert.Equal((1, 2), (station.DataObject.NetworkId, station.DataObject.ControllerId));
			Assert.Same(master, station.Parent);

			// The master's DalriRio bus node, under which the dimmers are expected to be placed.
			var bus = master.Nodes.Cast<HardwareNode>().First(n => n.DataObject.Bus == Constants.BusTypes.dalriRio);
			var dimmers = Add(sd, AddNode(sd, Constants.HardwareNodeType.AddDalriRio, master), "Dimmer", 3).AddedNodes;
			Assert.Equal(new[] { 1, 2, 3 }, dimmers.Select(n => n.DataObject.DeviceId));
			// Deleting the middle dimmer frees id 2. The next add must reuse it rather than take
			// 4, because ids are the lowest free ones, not one past the highest.
			sd.HardwareNodes.DeleteHardwareNode(dimmers[1]);
			var add = AddDeviceViewModel.ForAddNode(sd, AddNode(sd, Constants.HardwareNodeType.AddDalriRio, master));
			Assert.Equal(125, add.MaxNumberOfDevices);
			add.SelectedDevice = add.Devices.OfType<DalriRioLibraryNode>().First(d => d.Model == "400");
			// The zone is set before Execute, and the new dimmer's single output is expected to
			// land in zone 9.
			add.ZoneId = 9;
			add.AddComponentCommand.Execute(null);
			var dimmer = (DalriRioDeviceModel)add.AddedNodes.Single().DataObject;
			Assert.Equal((1, 1, 2), (dimmer.NetworkId, dimmer.ControllerId, dimmer.DeviceId));
			Assert.Same(bus, add.AddedNodes[0].Parent);
			Assert.Equal(9u, sd.Outputs.GetOutputs(dimmer).Single().ZoneId);
			// The placeholder must stay the bus's last child, so new devices go in before it. The
			// pattern yields 0 when LastNode is not a HardwareNode, which fails the assert.
			Assert.Equal(Constants.HardwareNodeType.AddDalriRio, bus.LastNode is HardwareNode last ? last.NodeType : 0);

			// DMX fixtures on the second controller are numbered from 1, independently of the
			// dimmers on the first controller.
			var fixtures = Add(sd, AddNode(sd, Constants.HardwareNodeType.AddDMX, second), "RGB", 2).AddedNodes;
			Assert.Equal(new[] { 1, 2 }, fixtures.Select(n => n.DataObject.DeviceId));
			Assert.All(fixtures, n => Assert.Equal(2, n.DataObject.NetworkId));
			Assert.True(sd.Outputs.GetOutputs(fixtures[0].DataObject).Single().OutputCapability.RGBSupported);
		}

		/// <summary>The Add dialog's zone box left at Create New Zone with one zone for all: the added dimmers' outputs go to one new zone.</summary>
		[Fact]
		public void CreateNewZoneForAllPutsTheAddedOutputsInOneNewZone()
		{
			var sd = new SystemDataModel();
			sd.HardwareNodes.UpdateAddNodes();
			var master = Add(sd, AddNode(sd, Constants.HardwareNodeType.AddMaster), "Lighting Controller").AddedNodes.Single();
			var add = AddDeviceViewModel.ForAddNode(sd, AddNode(sd, Constants.HardwareNodeType.AddDalriRio, master));
			add.SelectedDevice = add.Devices.OfType<DalriRioLibraryNode>().First(d => d.Model == "400");
			add.NumberOfDevicesToAdd = 2;
			add.ZoneId = add.Zones.First(z => z.FormattedName == "Create New Zone").Id;
			add.SingleZone = true;
			add.AddComponentCommand.Execute(null);
			var zone = sd.Zones.Collection.Single(z => z.Id != Constants.ZoneNotSet);
			Assert.All(add.AddedNodes, n => Assert.Equal(zone.Id, sd.Outputs.GetOutputs(n.DataObject).Single().ZoneId));
		}

		/// <summary>The Add Relay Panel dialog's card serials are hex: two less than 10 apart refuse Save and raise the serial error.</summary>
		[Fact]
		public void RelayPanelCardSerialsInHexMustNotOverlap()
		{
			var sd = new SystemDataModel();
			sd.HardwareNodes.UpdateAddNodes();
			var master = Add(sd, AddNode(sd, Constants.HardwareNodeType.AddMaster), "Lighting Controller").AddedNodes.Single();
			// The panel is built for the bus (the parent of the AddDalriRio placeholder). In hex,
			// 0x1A0 = 416 and 0x1A9 = 425, only 9 apart.
			var panel = new RelayPanelViewModel(AddNode(sd, Constants.HardwareNodeType.AddDalriRio, master).Parent, sd, DalriRioLibrary.ReadLibrary())
				{ NumberOfCards = 2, Serial1 = "1A0", Serial2 = "1A9" };
			Assert.False(panel.SaveCommand.CanExecute(null));
			Assert.True(panel.SerialNumberError);
			// 0x1AA = 426 is 10 above 0x1A0, so Save becomes available and the error clears.
			panel.Serial2 = "1AA";
			Assert.True(panel.SaveCommand.CanExecute(null));
			Assert.False(panel.SerialNumberError);
		}
	}

	/// <summary>The controller page's Flash to Find against the controller stand-in (FsProtocol.FS_PORT is shared).</summary>
	[Collection("SecurityModule")]
	public class ControllerFlashTests : TestFolder
	{
		/// <summary>
		/// Gives the test its own folder named flash. The SecurityModule collection keeps it from
		/// running in parallel with other tests that share the static FS_PORT.
		/// </summary>
		public ControllerFlashTests() : base("flash") { }

		[Fact]
		public void FlashToFindBlinksTheControllerUntilClickedAgain()
		{
			FsProtocol.FS_PORT = (ushort)Service.StandInTests.FreePort(SocketType.Dgram);
			using (var controller = new Controller { Port = FsProtocol.FS_PORT, Root = Path.Combine(_folder, "controller") }.Start())
			using (var owner = new Form())
			using (var pickLoopback = new Timer { Interval = 50, Enabled = true })
			{
				// The user in NetworkConnectionForm: the loopback adapter, then Connect.
				pickLoopback.Tick += (s, e) =>
				{
					// Each 50 ms tick returns early until the connection dialog is open, then
					// answers it.
					var dialog = Application.OpenForms.OfType<NetworkConnectionForm>().FirstOrDefault();
					if (dialog == null) return;
					var links = dialog.Controls.OfType<ComboBox>().Single();
					links.SelectedItem = links.Items.Cast<IpLink>().First(l => l.Interface == "127.0.0.1");
					dialog.AcceptButton.PerformClick();
				};
				var model = new FrescoModel { NetworkId = 1, ControllerId = 1, SerialAddress = controller.Serial };

				// The first call on a model returns that model, and a second call on the same
				// model returns null.
				Assert.Same(model, NetworkFunctions.Flash(owner, model));
				Assert.Null(NetworkFunctions.Flash(owner, model));
				var blink = $"identify {(byte)ObjectType.Initialization} 0 ";
				Assert.Equal(new[] { blink + 1, blink + 0 }, controller.Events.Where(e => e.StartsWith("identify")));
			}
		}
	}
}
