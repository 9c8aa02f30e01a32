/*
 * Drives the main window's Inputs, Outputs and Mapping pages over a project built anew for each
 * test: a controller and four dalriRio devices added through the tree's Add placeholders. ShowPage
 * switches to a tab and returns its visible grid, and Row and Enabled read cells. Tests set values
 * through cells or mass-change forms and check the bound view models. The room warning flag lives
 * in the application's static Settings object, which persists between tests.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PC_Config_Software.AddComponent.ViewModel;
using PC_Config_Software.App;
using PC_Config_Software.HardwareModels;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Inputs;
using PC_Config_Software.Inputs.ViewModel;
using PC_Config_Software.Mapping.ViewModel;
using PC_Config_Software.Outputs;
using PC_Config_Software.Outputs.ViewModel;
using PC_Config_Software.Utility;
using PC_Config_Software.Zone;
using Xunit;
using static PC_Config_Software.Utility.FrescoFileUtilities;

namespace Tests.PCConfig
{
	/// <summary>
	/// The Inputs, Outputs and Mapping pages: the main window's pages over a project with a
	/// controller, a button station and dalriRio devices, as the window shows them under Xvfb.
	/// </summary>
	public class InputOutputPageTests : System.IDisposable
	{
		private readonly MainForm form = new MainForm();
		private readonly MainDocumentClass doc;
		private readonly SystemDataModel sd;
		private readonly HardwareNode master;

		public InputOutputPageTests()
		{
			form.Show();
			// doc is a private field of MainForm, so reflection reads it.
			doc = (MainDocumentClass)typeof(MainForm).GetField("doc", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
			sd = doc.SystemData;
			// Creates the Add placeholder nodes that Add looks up by NodeType.
			sd.HardwareNodes.UpdateAddNodes();
			// master is still null during this call, so Add searches the top-level nodes;
			// afterwards it searches master's descendants, which puts the four devices under the
			// controller.
			master = Add(Constants.HardwareNodeType.AddMaster, "Lighting Controller");
			foreach (var device in new[] { "Occupancy Sensor", "Photocell", "Dimmer", "Relay" }) Add(Constants.HardwareNodeType.AddDalriRio, device);
		}

		public void Dispose() => form.Dispose();

		private HardwareNode Add(Constants.HardwareNodeType addType, string name) =>
			HardwarePageTests.Add(sd, (master == null ? sd.HardwareNodes.Collection : master.Descendants()).First(n => n.NodeType == addType), name).AddedNodes.Single();

		/// <summary>
		/// DoEvents lets the tab change's pending work run, so the page's grid exists before Find
		/// looks for it.
		/// </summary>
		private DataGridView ShowPage(MainForm.SelectedPage page)
		{
			form.EnableMenus();
			form.ProcessTabChange(page);
			Application.DoEvents();
			return Find<DataGridView>(form);
		}

		/// <summary>
		/// Checks direct children before descending and skips hidden controls throughout, so it
		/// finds the shown page's grid and not one from another tab; it returns null when none is
		/// visible.
		/// </summary>
		private static T Find<T>(Control parent) where T : Control =>
			parent.Controls.OfType<T>().FirstOrDefault(c => c.Visible) ?? parent.Controls.Cast<Control>().Where(c => c.Visible).Select(Find<T>).FirstOrDefault(c => c != null);

		private static DataGridViewRow Row(DataGridView grid, FirmwareInputType type) =>
			grid.Rows.Cast<DataGridViewRow>().First(r => ((InputViewModel)r.DataBoundItem).SwitchType == type);

		/// <summary>
		/// A cell counts as enabled when it is not read-only.
		/// </summary>
		private static bool Enabled(DataGridViewRow row, string column) => !row.Cells[column].ReadOnly;

		[Fact]
		public void InputAndOutputPagesShowTheDalriRioDevicesInputsAndOutputs()
		{
			var inputs = ShowPage(MainForm.SelectedPage.InputTab);
			Assert.IsType<InputGridViewControl>(inputs.Parent);
			// The rows are exactly the displayable inputs, in collection order.
			Assert.Equal(sd.Inputs.Collection.Where(i => i.IsDisplayable), inputs.Rows.Cast<DataGridViewRow>().Select(r => r.DataBoundItem));
			Assert.Equal(2, inputs.Rows.Count);

			var outputs = ShowPage(MainForm.SelectedPage.OutputTab);
			Assert.IsType<OutputGridViewControl>(outputs.Parent);
			// The types are sorted by name, so the row order does not matter.
			Assert.Equal(new[] { "DalriRioDimmer", "DalriRioRelay" },
				outputs.Rows.Cast<DataGridViewRow>().Select(r => ((OutputViewModel)r.DataBoundItem).OutputType.ToString()).OrderBy(t => t));
		}

		/// <summary>
		/// A control type chosen in the grid: the row's cells follow it (target list, attribute;
		/// an occupancy sensor's timeout once it controls a zone, on the page's next showing); a button station's input
		/// gets the button types of its switch and the LED choices of its button type.
		/// </summary>
		[Fact]
		public void InputRowsFollowTheirSwitchAndControlType()
		{
			var station = Add(Constants.HardwareNodeType.AddController, "4 Button Station");
			// The contact is added before the page is shown, so its row appears in the grid.
			var contact = new InputViewModel(station.DataObject) { InputIndex = 1, SwitchType = FirmwareInputType.Input, ButtonType = FirmwareButtonType2.Off };
			sd.Inputs.Add(contact, false);
			var grid = ShowPage(MainForm.SelectedPage.InputTab);
			var sensor = Row(grid, FirmwareInputType.dalriRioOccupancySensor);
			// Before a control type is chosen, neither the timeout nor the target can be edited.
			Assert.False(Enabled(sensor, "timeoutComboBoxColumn"));
			Assert.False(Enabled(sensor, "controlIdComboBoxColumn"));

			sensor.Cells["controlTypeComboBoxColumn"].Value = FirmwareControlType2.Zone;
			var input = (InputViewModel)sensor.DataBoundItem;
			// Choosing Zone sets the attribute to Intensity and leaves the target at
			// uint.MaxValue, with no zone chosen yet, while opening the target cell.
			Assert.Equal(FirmwareControlAttributeType.Intensity, input.ControlAttributeType);
			Assert.Equal(uint.MaxValue, input.ObjectId);
			Assert.True(Enabled(sensor, "controlIdComboBoxColumn"));
			// The timeout cells follow the new control type only when the page is built again, so
			// the test leaves the page and returns.
			ShowPage(MainForm.SelectedPage.OutputTab);
			grid = ShowPage(MainForm.SelectedPage.InputTab);
			sensor = Row(grid, FirmwareInputType.dalriRioOccupancySensor);
			Assert.True(Enabled(sensor, "timeoutComboBoxColumn"));
			Assert.True(Enabled(sensor, "occupancyModeComboBoxColumn"));
			// The TimeoutInMinutes column stays read-only even while the timeout combo box is
			// open.
			Assert.False(Enabled(sensor, "TimeoutInMinutes"));
			// Link closes the timeout again and resets TimeoutInMinutes to 0.
			sensor.Cells["controlTypeComboBoxColumn"].Value = FirmwareControlType2.Link;
			Assert.False(Enabled(sensor, "timeoutComboBoxColumn"));
			Assert.Equal(0, input.TimeoutInMinutes);

			var row = grid.Rows.Cast<DataGridViewRow>().Single(r => r.DataBoundItem == contact);
			row.Cells["controlTypeComboBoxColumn"].Value = FirmwareControlType2.Scene;
			var buttons = (DataGridViewComboBoxCell)row.Cells["ButtonType"];
			// An Input switch offers these six button types; Off, which the contact started with,
			// is not among them.
			Assert.Equal("On Off Toggle Raise Lower ToggleRaiseLower",
				string.Join(" ", ((System.Collections.IList)buttons.DataSource).Cast<System.Collections.Generic.KeyValuePair<FirmwareButtonType2, string>>().Select(p => p.Key)));
			Assert.Equal(FirmwareLEDBehavior.OnAllChannelOff, contact.LEDBehavior);
			Assert.True(Enabled(row, "roomIdComboBoxColumn"));
			row.Cells["ButtonType"].Value = FirmwareButtonType2.Raise;
			// Raise gives LED behavior Enabled and narrows the LED choices to two.
			Assert.Equal(FirmwareLEDBehavior.Enabled, contact.LEDBehavior);
			Assert.Equal(2, ((System.Collections.IList)((DataGridViewComboBoxCell)row.Cells["LEDBehavior"]).DataSource).Count);
		}

		/// <summary>
		/// A room given to an input other than its controller's asks first: No puts room 0 back,
		/// and "do not show again" turns the warning off.
		/// </summary>
		private static bool DisplayRoomSettingWarning
		{
			// Reflection reaches the Settings type's Default instance, so this reads and writes
			// the same stored value the window uses.
			get => (bool)WarningSetting.GetValue(Settings);
			set => WarningSetting.SetValue(Settings, value);
		}

		private static object Settings => typeof(MainForm).Assembly.GetType("PC_Config_Software.Properties.Settings").GetProperty("Default").GetValue(null);

		private static PropertyInfo WarningSetting => Settings.GetType().GetProperty("DisplayRoomSettingWarning");

		[Fact]
		public void RoomAssignmentWarningAsksBeforeAnotherRoom()
		{
			// Turned on first, so the warning shows whatever an earlier test left.
			DisplayRoomSettingWarning = true;
			var grid = ShowPage(MainForm.SelectedPage.InputTab);
			var row = Row(grid, FirmwareInputType.dalriRioDaylight);
			var answer = "buttonNo";
			// Setting the room cell opens the warning modally and blocks this thread until it
			// closes. The answer must therefore come from this WinForms timer, whose ticks run
			// inside the dialog's message loop.
			var timer = new Timer { Interval = 50 };
			timer.Tick += (o, e) =>
			{
				var warning = Application.OpenForms.OfType<RoomAssignmentWarning>().FirstOrDefault();
				if (warning == null) return;
				// Stopped once the warning is found, so each Start gives exactly one click.
				timer.Stop();
				if (answer == "buttonYes") ((CheckBox)warning.Controls["checkBoxDoNotShowMeAgain"]).Checked = true;
				((Button)warning.Controls[answer]).PerformClick();
			};
			timer.Start();
			row.Cells["roomIdComboBoxColumn"].Value = 7u;
			// No undid the change: RoomId stays 0.
			Assert.Equal(0u, ((InputViewModel)row.DataBoundItem).RoomId);

			// The tick handler reads answer when it fires, so changing it here changes the next
			// click.
			answer = "buttonYes";
			timer.Start();
			row.Cells["roomIdComboBoxColumn"].Value = 7u;
			Assert.Equal(7u, ((InputViewModel)row.DataBoundItem).RoomId);
			// Yes with the box ticked turned the stored setting off.
			Assert.False(DisplayRoomSettingWarning);
			timer.Dispose();
		}

		/// <summary>Each output's settings are open only where its type and library capability allow them.</summary>
		[Fact]
		public void OutputCellsFollowTheOutputsCapability()
		{
			var grid = ShowPage(MainForm.SelectedPage.OutputTab);
			var dimmer = grid.Rows.Cast<DataGridViewRow>().Single(r => ((OutputViewModel)r.DataBoundItem).OutputType == Constants.OutputTypeEnum.DalriRioDimmer);
			var relay = grid.Rows.Cast<DataGridViewRow>().Single(r => r != dimmer);
			// The dimmer's level and curve cells are open; its relay and threshold cells are not.
			Assert.Equal((true, true, true, false, false), (Enabled(dimmer, "LowSet"), Enabled(dimmer, "HighSet"), Enabled(dimmer, "DalriRioDimmerCurve"), Enabled(dimmer, "DalriRioRelay"), Enabled(dimmer, "Threshold")));
			Assert.Equal((false, false, false, true), (Enabled(relay, "LowSet"), Enabled(relay, "HighSet"), Enabled(relay, "DalriRioDimmerCurve"), Enabled(relay, "DalriRioRelay")));
			Assert.Equal(VoltageSetting.HighVoltageSettings, ((DataGridViewComboBoxCell)dimmer.Cells["HighSet"]).DataSource);
			Assert.False(grid.Columns["Relay"].Visible);
		}

		/// <summary>
		/// The mass changes over cells of two rows: OutputMassChangeForm writes the chosen zone into
		/// both outputs, InputMassChangeForm the chosen control type into both inputs.
		/// </summary>
		[Fact]
		public void MassChangeSetsTheZoneOfEverySelectedRow()
		{
			sd.Zones.AddZone(new ZoneModel(5, string.Empty), false);
			var grid = ShowPage(MainForm.SelectedPage.OutputTab);
			// Clears the selection first, so only the cells picked next reach the mass-change
			// form.
			grid.ClearSelection();
			foreach (DataGridViewRow row in grid.Rows) row.Cells["ZoneId"].Selected = true;
			using (var change = new OutputMassChangeForm(doc, grid))
			{
				change.Show();
				var zones = Find<ComboBox>(change);
				// Choosing zone 5 in the combo box is all the test does; no button is pressed, yet
				// both outputs hold zone 5 afterwards.
				zones.SelectedIndex = ((System.Collections.IList)zones.DataSource).Cast<ZoneModel>().ToList().FindIndex(z => z.Id == 5);
			}
			Assert.All(grid.Rows.Cast<DataGridViewRow>(), r => Assert.Equal(5u, ((OutputViewModel)r.DataBoundItem).ZoneId));

			grid = ShowPage(MainForm.SelectedPage.InputTab);
			grid.ClearSelection();
			foreach (DataGridViewRow row in grid.Rows) row.Cells["controlTypeComboBoxColumn"].Selected = true;
			using (var change = new InputMassChangeForm((InputGridViewControl)grid.Parent))
			{
				change.Show();
				var types = Find<ComboBox>(change);
				types.SelectedValue = FirmwareControlType2.Channel;
			}
			// The check runs over the project's whole input collection.
			Assert.All(sd.Inputs.Collection, i => Assert.Equal(FirmwareControlType2.Channel, i.ControlType));
		}

		/// <summary>
		/// OutputMassChangeForm over the Zone ID and High Set cells of a high-voltage dimmer and a
		/// low-voltage relay: opening it changes no zone, and a low-voltage high set goes into the
		/// relay's row only.
		/// </summary>
		[Fact]
		public void MassChangeWritesOnlyWhatIsChosenIntoRowsOfItsKind()
		{
			sd.Zones.AddZone(new ZoneModel(5, string.Empty), false);
			var outputs = sd.Outputs.Collection.ToList();
			var relay = outputs.Single(o => o.OutputType == Constants.OutputTypeEnum.DalriRioRelay);
			var dimmer = outputs.Single(o => o.OutputType == Constants.OutputTypeEnum.DalriRioDimmer);
			// Lets the relay take high and low settings, so the High Set column applies to it too.
			relay.OutputCapability.HighLowSupported = true;
			var zones = outputs.Select(o => o.ZoneId).ToList();
			var dimmerHighSet = dimmer.HighSet;
			// Picks a low-voltage setting that differs from both outputs' current high set, so any
			// write shows.
			var key = VoltageSetting.LowVoltageSettings.First(k => k.Key != relay.HighSet && k.Key != dimmerHighSet).Key;
			var grid = ShowPage(MainForm.SelectedPage.OutputTab);
			grid.ClearSelection();
			// The chained assignment selects both the ZoneId and the HighSet cell of each row.
			foreach (DataGridViewRow row in grid.Rows) row.Cells["ZoneId"].Selected = row.Cells["HighSet"].Selected = true;
			using (var change = new OutputMassChangeForm(doc, grid))
			{
				change.Show();
				// Opening the form with ZoneId cells selected writes no zone by itself.
				Assert.Equal(zones, outputs.Select(o => o.ZoneId));
				var table = (TableLayoutPanel)change.Controls.Find("tableLayoutPanel1", true).Single();
				var label = table.Controls.OfType<Label>().Single(l => l.Text == "Low Voltage High Set:");
				// The combo box is the control in column 1 of the label's row.
				var lowVoltageHighSet = (ComboBox)table.GetControlFromPosition(1, table.GetPositionFromControl(label).Row);
				lowVoltageHighSet.SelectedValue = key;
			}
			// Only the relay takes the low-voltage value; the dimmer keeps its high set.
			Assert.Equal(key, relay.HighSet);
			Assert.Equal(dimmerHighSet, dimmer.HighSet);
		}

		/// <summary>The mapping rows are the controller and the dalriRio devices; two devices at one address are flagged with each other's number.</summary>
		[Fact]
		public void MappingCollectionFlagsDevicesSharingAnAddress()
		{
			var mapping = new MappingCollectionViewModel();
			mapping.BuildMappingCollection(sd.HardwareNodes);
			// Five rows: the controller and the four devices.
			Assert.Equal(5, mapping.Collection.Count);
			Assert.All(mapping.Collection, m => Assert.Empty(m.ErrorMessage));

			var devices = mapping.Collection.Where(m => m.HardwareType == Constants.HardwareNodeType.DalriRioDevice).ToList();
			devices[0].SerialAddress = devices[2].SerialAddress = 200;
			mapping.ValidateCollection();
			// Each of the pair names the other's HotelNumber, and device 1 stays untouched.
			Assert.Equal("Serial duplicates " + devices[2].HotelNumber, devices[0].ErrorMessage);
			Assert.Equal("Serial duplicates " + devices[0].HotelNumber, devices[2].ErrorMessage);
			Assert.Empty(devices[1].ErrorMessage);

			// A relay card ("526") at 130 takes 130 to 138, so 135, two rows on, clashes with it too.
			devices[0].Hardware.DataObject.LibraryKey = "526";
			(devices[0].SerialAddress, devices[1].SerialAddress, devices[2].SerialAddress, devices[3].SerialAddress) = (130, 131, 135, 200);
			mapping.ValidateCollection();
			// Device 2 at 135 shares no exact serial with another device, so its message comes
			// from falling inside device 0's range.
			Assert.Contains(devices[0].HotelNumber, devices[2].ErrorMessage);
		}
	}
}
