using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PC_Config_Software.AddComponent.ViewModel;
using PC_Config_Software.App;
using PC_Config_Software.DalriRio;
using PC_Config_Software.DMX;
using PC_Config_Software.Frescos.ViewModel;
using PC_Config_Software.HardwareModels;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Inputs.ViewModel;
using PC_Config_Software.LibraryLoaders;
using PC_Config_Software.RelayPanel.ViewModel;
using PC_Config_Software.Shared.SelectRoom;
using GalaSoft.MvvmLight.Messaging;
using PC_Config_Software.Utility;
using Xunit;
using static PC_Config_Software.Utility.FrescoFileUtilities;

namespace Tests.PCConfig
{
	/// <summary>The dalriRio device editor and the DMX page in the main window under Xvfb.</summary>
	public class DeviceEditorTests : System.IDisposable
	{
		private readonly MainForm form = new MainForm();
		private readonly MainDocumentClass doc;
		private readonly HardwareNode master;

		public DeviceEditorTests()
		{
			form.Show();
			doc = (MainDocumentClass)typeof(MainForm).GetField("doc", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
			doc.SystemData.HardwareNodes.UpdateAddNodes();
			master = Add(Constants.HardwareNodeType.AddMaster, "Lighting Controller").Single();
		}

		public void Dispose() => form.Dispose();

		private System.Collections.Generic.List<HardwareNode> Add(Constants.HardwareNodeType addType, string name, int count = 1) =>
			HardwarePageTests.Add(doc.SystemData, (master == null ? doc.SystemData.HardwareNodes.Collection : master.Descendants()).First(n => n.NodeType == addType), name, count).AddedNodes;

		private static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

		private static T Find<T>(Control parent) where T : Control =>
			parent.Controls.OfType<T>().FirstOrDefault() ?? parent.Controls.Cast<Control>().Select(Find<T>).FirstOrDefault(c => c != null);

		/// <summary>
		/// MvvmLight's messenger posts its clean-up to the context of the thread that made it, which under Mono's WinForms can
		/// be another test's window thread and hang: one made without a context cleans up at once.
		/// </summary>
		private static void NewMessenger()
		{
			var context = System.Threading.SynchronizationContext.Current;
			System.Threading.SynchronizationContext.SetSynchronizationContext(null);
			Messenger.OverrideDefault(new Messenger());
			System.Threading.SynchronizationContext.SetSynchronizationContext(context);
		}

		[Fact]
		public void DalriRioEditorWritesASettingAndAnInputToTheDevice()
		{
			var node = Add(Constants.HardwareNodeType.AddDalriRio, "Photocell").Single();
			var device = (DalriRioDeviceModel)node.DataObject;
			form.EnableMenus();
			form.ProcessTabChange(MainForm.SelectedPage.HardwareTab);
			doc.Dirty = false;
			form.SelectEditor(node);
			var editor = Find<DalriRioEditor>(form);
			Assert.False(doc.Dirty);

			Find<ComboBox>(editor, "comboBoxCloudDetection").SelectedValue = DalriRioEnabledState.Disabled;
			Assert.Equal(DalriRioEnabledState.Disabled, device.CloudDetection);
			Assert.True(doc.Dirty, "setting");

			doc.Dirty = false;
			typeof(DalriRioEditor).GetMethod("OnLabelInputsClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(editor, new object[] { null, null });
			Application.DoEvents();
			var row = Find<DataGridView>(editor, "Grid").Rows[0];
			row.Cells["controlTypeComboBoxColumn"].Value = FirmwareControlType2.Zone;
			var input = (InputViewModel)row.DataBoundItem;
			Assert.Same(device, input.ParentDevice);
			Assert.Equal(FirmwareControlType2.Zone, input.ControlType);
			Assert.True(doc.Dirty);

			// The WPF editor's row over the same input: in a room without channels or scenes, Channel and Scene leave no target.
			var wpfRow = new InputGridViewModel(input, doc.SystemData) { ControlType = FirmwareControlType2.Channel };
			Assert.Equal(uint.MaxValue, input.ObjectId);
			wpfRow.ControlType = FirmwareControlType2.Scene;
			Assert.Equal(uint.MaxValue, input.ObjectId);
		}

		/// <summary>
		/// The DMX page: the controller's fixtures at their start slots, two that share slots shown
		/// as one overlap, and a fixture dragged to a free slot takes it as its start address, which marks the project dirty.
		/// </summary>
		[Fact]
		public void DmxPagePlacesFixturesReportsOverlapsAndMovesAFixture()
		{
			var fixtures = Add(Constants.HardwareNodeType.AddDMX, "RGB", 3);
			var starts = new short[] { 1, 3, 10 };
			for (int i = 0; i < 3; i++) ((DMXModel)fixtures[i].DataObject).StartAddress = starts[i];
			form.EnableMenus();
			form.ProcessTabChange(MainForm.SelectedPage.DMXTab);
			var page = Find<DMXSlotControl>(form);
			var cells = (DMXCellManager)typeof(DMXSlotControl).GetField("dmxCellManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
			Assert.Equal(new[] { 0, 2, 9 }, cells.DmxDeviceToCellMap.Select(c => c.CellNumber));
			Assert.Equal(new[] { true, true, false }, cells.DmxDeviceToCellMap.Select(c => c.Overlapped));
			Assert.Equal((0, 5), (cells.DmxDeviceToCellMap[1].VirtualCellNumber, cells.DmxDeviceToCellMap[1].VirtualFootprint));
			Assert.Equal(new[] { fixtures[0].Text, fixtures[1].Text }, cells.GetDeviceNames(3));

			doc.Dirty = false;
			// Slot 3's fixture dropped on slot 40 (column 8 of row 2).
			var area = page.DisplayRectangle;
			int width = area.Width / 32, height = area.Height / 16;
			Cursor.Position = page.PointToScreen(new System.Drawing.Point((area.Width - width * 32) / 2 + 7 * width + width / 2, (area.Height - height * 16) / 2 + height + height / 2));
			typeof(Control).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(page, new object[] { new DragEventArgs(new DataObject(3), 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move) });
			Assert.Equal(40, ((DMXModel)fixtures[1].DataObject).StartAddress);
			Assert.All(cells.DmxDeviceToCellMap, c => Assert.False(c.Overlapped));
			Assert.True(doc.Dirty);
		}

		/// <summary>
		/// A relay panel (as the add step builds it: the enclosure over its card and relay) asks for the change-parent dialog; a serial that another panel on
		/// the bus has is refused, a free one goes to the panel, its cards and relays.
		/// </summary>
		[Fact]
		public void RelayPanelTakesANewParentSerialOnlyWhenNoOtherDeviceHasIt()
		{
			var bus = master.Nodes.Cast<HardwareNode>().First(n => n.DataObject.Bus == Constants.BusTypes.dalriRio);
			var library = DalriRioLibrary.ReadLibrary();
			HardwareNode Device(string model, uint serial, bool panel) => new HardwareNode(new DalriRioDeviceModel(library.GetNodeByModelId(model))
				{ SerialAddress = serial, ParentSerial = serial & 0xF00, IsVirtual = panel, CardNumber = 1, HardwareType = Constants.HardwareNodeType.DalriRioDevice });
			foreach (var serial in new uint[] { 0x100, 0x200 })
			{
				var enclosure = Device("526", serial, true);
				enclosure.Nodes.Add(Device("526", serial + 0x10, false));
				enclosure.Nodes.Add(Device("527", serial + 0x11, false));
				bus.Nodes.Add(enclosure);
			}
			var panel = bus.Nodes.Cast<HardwareNode>().First(n => n.DataObject.IsVirtual);
			ChangeParentAddressViewModel dialog = null;
			NewMessenger();
			Messenger.Default.Register<ChangeParentAddressViewModel>(this, RelayPanelEditorViewModel.ShowChangeParentDialog, m => dialog = m);
			new RelayPanelEditorViewModel(panel, doc).ShowChangeParentDialogCommand.Execute(null);
			Messenger.Default.Unregister(this);
			Assert.Equal(0x100u, dialog.CurrentParent);
			doc.Dirty = false;

			dialog.NewParent = 0x200;
			dialog.MassEditCommand.Execute(null);
			Assert.True(dialog.ParentAlreadyExists);
			Assert.Equal(0x100u, ((DalriRioDeviceModel)panel.DataObject).ParentSerial);
			Assert.False(doc.Dirty);

			dialog.NewParent = 0x300;
			dialog.MassEditCommand.Execute(null);
			Assert.False(dialog.ParentAlreadyExists);
			Assert.All(panel.Descendants().Concat(new[] { panel }), n => Assert.Equal(0x300u, ((DalriRioDeviceModel)n.DataObject).ParentSerial));
			Assert.Equal(0x300u, dialog.CurrentParent);
			Assert.True(doc.Dirty);
		}

		/// <summary>
		/// Two controller nodes opened one after the other, each making its editor's FrescoEditorViewModel: the room
		/// chosen after the Virtual Inputs view's Add becomes one link, not one per editor opened in the run.
		/// </summary>
		[Fact]
		public void ARoomLinkGoesToTheControllerBeingEditedOnly()
		{
			NewMessenger();
			var links = doc.SystemData.Inputs.Collection.Count;
			new FrescoEditorViewModel(doc);
			new FrescoEditorViewModel(doc);
			Messenger.Default.Send(new SelectRoomViewModel(FirmwareObjType.OBJ_TYPE_ROOM, 1), FrescoEditorViewModel.ShowSelectRoomForInputResult);
			Assert.Equal(links + 1, doc.SystemData.Inputs.Collection.Count);

			// The room picker under a typed name: ticking a room refreshes its confirmation and tip.
			var picker = new SelectRoomViewModel(FirmwareObjType.OBJ_TYPE_ROOM) { IsManualName = true, RoomName = "Lobby" };
			var changed = new System.Collections.Generic.List<string>();
			picker.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
			picker.RoomArray[2] = true;
			Assert.Equal(new[] { "DoneCommand", "OkToolTip" }, changed);
		}
	}
}
