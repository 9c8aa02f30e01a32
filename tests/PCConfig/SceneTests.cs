using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using PC_Config_Software.App;
using PC_Config_Software.Frescos;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.LibraryLoaders;
using PC_Config_Software.Outputs.ViewModel;
using PC_Config_Software.Room;
using PC_Config_Software.Scene;
using PC_Config_Software.Utility;
using PC_Config_Software.Zone;
using PC_Config_Software.Zone.ViewModel;
using Xunit;

namespace Tests.PCConfig
{
	/// <summary>
	/// A room's scenes as the room editor edits them: AddSceneForm over SceneEditorControl, its
	/// grid filled by SceneUtility, the mass change form; and the room's deletion.
	/// </summary>
	public class SceneTests
	{
		/// <summary>Zones 3 and 4, each with a dimmable output, and room 5 without channels.</summary>
		private static (MainDocumentClass, RoomModel) Project()
		{
			var doc = new MainDocumentClass(new MainForm());
			var sd = doc.SystemData;
			var fresco = new FrescoModel { NetworkId = 1, ControllerId = 1 };
			sd.HardwareNodes.AddHardwareNode(null, new HardwareNode(fresco));
			foreach (var id in new uint[] { 3, 4 })
			{
				sd.Zones.AddZone(new ZoneModel(id, string.Empty), false);
				var output = new OutputViewModel(fresco) { ZoneId = id, Index = id };
				output.OutputCapability.IntensitySupported = true;
				sd.Outputs.Add(output, false);
			}
			var room = new RoomModel(5u);
			sd.Areas[0].AddRoom(room);
			return (doc, room);
		}

		private static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

		/// <summary>
		/// In a room without channels the grid lists the zones; the included ones become the room's
		/// channels with the levels typed, and Done adds the scene to the room; saved and read back.
		/// </summary>
		[Fact]
		public void SceneAddedWithTwoChannelLevelsLandsInTheRoomAndTheSavedProject()
		{
			var (doc, room) = Project();
			var scene = new SceneModel(room.Scenes.GetNewUniqueId());
			using (var form = new AddSceneForm(doc, room, scene))
			{
				form.Show();
				var grid = Find<DataGridView>(form, "dataGridViewChannels");
				Assert.Equal(new object[] { 3u, 4u, Constants.ZoneNotSet }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["ChannelId"].Value));
				Find<TextBox>(form, "textBoxName").Text = "Dinner";
				grid["Intensity", 0].Value = 40;
				grid["Intensity", 1].Value = 70;
				grid["Include", 2].Value = false;
				Find<Button>(form, "buttonDone").PerformClick();
			}

			Assert.Same(scene, room.Scenes.GetScene(1));
			scene.GetChannel(1).DeltaUV = -100;
			var loaded = new SystemDataModel();
			Assert.True(loaded.LoadFromStream(new MemoryStream(Encoding.UTF8.GetBytes(SystemDataModelTests.Save(doc.SystemData))), out _, System.Guid.NewGuid()));
			var loadedRoom = loaded.GetRoom(0, 5);
			Assert.Equal(new uint[] { 3, 4 }, loadedRoom.ChannelAssignmentCollection.Select(c => c.TargetId));
			var loadedScene = loadedRoom.Scenes.GetScene(1);
			Assert.Equal("Dinner", loadedScene.Name);
			Assert.Equal(new[] { 40000, 70000 }, new[] { 0, 1 }.Select(c => loadedScene.GetChannel(c).Intensity));
			Assert.Equal(-100, loadedScene.GetChannel(1).DeltaUV);
		}

		/// <summary>Room 5 with channels 0 and 1 on zones 3 and 4, and its scene 1.</summary>
		private static (MainDocumentClass, RoomModel, SceneModel) ProjectWithScene()
		{
			var (doc, room) = Project();
			foreach (var zone in new uint[] { 3, 4 })
				room.AddChannel(new ChannelAssignmentModel { ChannelNumber = (byte)(zone - 3), TargetType = Constants.ChannelTargetTypeEnum.Zone, TargetId = zone });
			var scene = new SceneModel(1) { Valid = true };
			room.Scenes.Add(scene, false);
			return (doc, room, scene);
		}

		/// <summary>
		/// A room with channels lists the scene's channels; one mass change sets the selected ones,
		/// intensity and colour temperature (within the output's range; a row without it keeps its own).
		/// </summary>
		[Fact]
		public void MassChangeSetsEverySelectedChannel()
		{
			var (doc, room, scene) = ProjectWithScene();
			// The second output has no colour temperature: its grey cell is selected too.
			var output = doc.SystemData.Outputs.Collection.First();
			output.OutputCapability.ColorTempSupported = true;
			output.OutputCapability.ColorTempRange = new PC_Config_Software.LibraryLoaders.RangeClass { DisplayLow = 2700, DisplayHigh = 6500 };
			var untouched = scene.ChannelAttributeCollection.ElementAt(1).ColorTemp;
			using (var form = new AddSceneForm(doc, room, scene))
			{
				form.Show();
				var grid = Find<DataGridView>(form, "dataGridViewChannels");
				grid["Intensity", 0].Selected = grid["Intensity", 1].Selected = grid["ColorTemp", 0].Selected = grid["ColorTemp", 1].Selected = true;
				using (var massChange = new SceneChannelMassChangeForm(doc, grid))
				{
					var boxes = Find<TableLayoutPanel>(massChange, "tableLayoutPanel1").Controls.OfType<NumericUpDown>().ToList();
					boxes[0].Value = 25;
					Assert.Equal(6500, boxes[1].Maximum);
					boxes[1].Value = 5000;
				}
				Find<Button>(form, "buttonDone").PerformClick();
			}

			Assert.Equal(new[] { 25000, 25000 }, scene.ChannelAttributeCollection.Take(2).Select(c => c.Intensity));
			Assert.Equal(new[] { 5000, untouched }, scene.ChannelAttributeCollection.Take(2).Select(c => c.ColorTemp));
		}

		/// <summary>
		/// Pan, tilt, zoom and focus are shown and typed at the grid's scale, as intensity is: the
		/// model's value divided by its multiplier, and a typed value stored multiplied by it.
		/// </summary>
		[Fact]
		public void PanTiltZoomAndFocusAreShownAndStoredAtTheGridsScale()
		{
			var (doc, room, scene) = ProjectWithScene();
			// Pan and tilt as the shipped library's moving head has them.
			var capability = doc.SystemData.Outputs.Collection.First().OutputCapability = DeviceDMXLibrary.ReadLibrary().Nodes.Single(n => n.Name == "Moving Head").LibraryOutput.OutputCapability;
			capability.ZoomSupported = capability.FocusSupported = true;
			using (var form = new AddSceneForm(doc, room, scene))
			{
				form.Show();
				var grid = Find<DataGridView>(form, "dataGridViewChannels");
				Assert.Equal(new object[] { 50, 50, 50, 50 }, new[] { "Pan", "Tilt", "Zoom", "Focus" }.Select(c => grid[c, 0].Value));
				grid["Pan", 0].Value = 40;
				grid["Tilt", 0].Value = 30;
				grid["Zoom", 0].Value = 20;
				grid["Focus", 0].Value = 10;
				Find<Button>(form, "buttonDone").PerformClick();
			}

			var channel = scene.GetChannel(0);
			Assert.Equal(new[] { 40 * 50, 30 * 100, 20 * 100, 10 * 100 }, new[] { channel.Pan, channel.Tilt, channel.Zoom, channel.Focus });
		}

		/// <summary>
		/// A zone renumbered on the Zones page (ChangeZoneIdViewModel) takes the room's channel with it;
		/// the org tree's Delete (SystemDataModule.RemoveRoom): the room leaves with its scenes and channels.
		/// </summary>
		[Fact]
		public void RenumberedZoneKeepsTheRoomsChannelAndADeletedRoomTakesItsScenes()
		{
			var (doc, room) = Project();
			var channel = new ChannelAssignmentModel { TargetType = Constants.ChannelTargetTypeEnum.Zone, TargetId = 3 };
			room.AddChannel(channel);
			room.Scenes.Add(new SceneModel(1), false);

			new ChangeZoneIdViewModel { SystemData = doc.SystemData, Zone = doc.SystemData.Zones.GetZone(3), ProposedZoneId = "9" }.ProcessZoneIdChangeCommand.Execute(null);
			Assert.Equal(9u, channel.TargetId);

			SystemDataModule.RemoveRoom(doc.SystemData, room);
			Assert.Null(doc.SystemData.Areas.GetSceneCollection(0, 5));
			Assert.Empty(room.Scenes.Collection);
			Assert.Empty(room.ChannelAssignmentCollection);
			Assert.DoesNotContain(SceneModel.XmlNodeName, SystemDataModelTests.Save(doc.SystemData));
		}
	}
}
