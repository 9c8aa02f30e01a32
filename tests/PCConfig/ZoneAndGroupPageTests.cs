using System.Linq;
using PC_Config_Software.App;
using PC_Config_Software.Frescos;
using PC_Config_Software.Group.ViewModel;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Outputs.ViewModel;
using PC_Config_Software.Utility;
using PC_Config_Software.Zone;
using PC_Config_Software.Zone.ViewModel;
using Xunit;

namespace Tests.PCConfig
{
	/// <summary>The Zones and Groups pages' steps as their controls take them, without the window.</summary>
	public class ZoneAndGroupPageTests
	{
		private static (SystemDataModel, OutputViewModel) ProjectWithOutput()
		{
			var sd = new SystemDataModel();
			var node = new HardwareNode(new FrescoModel { NetworkId = 1, ControllerId = 1, Name = "Lobby 1" });
			sd.HardwareNodes.AddHardwareNode(null, node);
			var output = new OutputViewModel((FrescoModel)node.DataObject) { Index = 1, Name = "Downlight", ZoneId = 3 };
			sd.Outputs.Add(output, false);
			return (sd, output);
		}

		/// <summary>
		/// Add (ZoneTreeView: AddZone without event), Change Id (EditZoneControl through
		/// ChangeZoneIdViewModel, carrying the assignments), Delete (ZoneTreeView: SystemDataModel.DeleteZone);
		/// the deleted number is free again.
		/// </summary>
		[Fact]
		public void ZoneAddedRenumberedWithItsOutputsDeletedAndItsNumberReused()
		{
			var (sd, output) = ProjectWithOutput();
			Assert.True(sd.Zones.AddZone(new ZoneModel(3, string.Empty), false));
			Assert.True(sd.Zones.AddZone(new ZoneModel(4, string.Empty), false));
			var zone = sd.Zones.GetZone(3);

			var change = new ChangeZoneIdViewModel { SystemData = sd, Zone = zone, ProposedZoneId = "4" };
			Assert.False(change.ProcessZoneIdChangeCommand.CanExecute(null));
			change.ProposedZoneId = "9";
			change.ProcessZoneIdChangeCommand.Execute(null);
			Assert.Same(zone, sd.Zones.GetZone(9));
			Assert.Null(sd.Zones.GetZone(3));
			Assert.Equal(9u, output.ZoneId);
			Assert.Equal("Zone 9", zone.Name);

			sd.DeleteZone(zone);
			Assert.Equal(Constants.ZoneNotSet, output.ZoneId);
			Assert.Null(sd.Zones.GetZone(9));
			Assert.True(sd.Zones.AddZone(new ZoneModel(9, string.Empty), false));
		}

		/// <summary>
		/// The group page's state: the new group's id is the lowest free one and follows the groups;
		/// the spinner skips ids in use in the way it moved; a deleted selected group is deselected;
		/// the zone list leaves out the Unassigned zone and follows the zones.
		/// </summary>
		[Fact]
		public void GroupEditorProposesFreeIdsAndFollowsTheProject()
		{
			var (sd, _) = ProjectWithOutput();
			foreach (var id in new uint[] { 1, 2, 4 }) sd.AddGroup(new GroupViewModel(id, string.Empty), false);
			var editor = new GroupEditorViewModel { SystemData = sd };
			Assert.Equal(3u, editor.NewGroupID);
			Assert.Equal(5u, GroupCollectionViewModel.ProposeNewGroupId(3, 4, sd));
			Assert.Equal(3u, GroupCollectionViewModel.ProposeNewGroupId(5, 4, sd));
			Assert.Equal(2u, GroupCollectionViewModel.ProposeNewGroupId(2, 1, sd));

			editor.SelectedGroup = sd.Groups.GetGroup(1);
			sd.Groups.Delete(editor.SelectedGroup, sd);
			Assert.Null(editor.SelectedGroup);
			Assert.Equal(1u, editor.NewGroupID);

			Assert.Empty(editor.ZoneCollection);
			sd.Zones.AddZone(new ZoneModel(3, string.Empty));
			Assert.Equal(new uint[] { 3 }, editor.ZoneCollection.Select(z => z.Id));
		}
	}
}
