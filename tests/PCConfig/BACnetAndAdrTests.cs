/*
 * Checks BACnet map rules in a project: duplicate maps and duplicate instance numbers refused,
 * maps following a network id change and saved to XML, and an ADR server configuration surviving a
 * save and load.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using PC_Config_Software.ADR;
using PC_Config_Software.App;
using PC_Config_Software.BACNet.ViewModel;
using PC_Config_Software.Frescos;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Utility;
using PC_Config_Software.Zone;
using Xunit;

namespace Tests.PCConfig
{
	public class BACnetAndAdrTests
	{
		[Fact]
		public void BACnetMapsOfTheSameObjectAndTheSameInstanceAreRefusedAndFollowTheNetworkId()
		{
			var sd = new SystemDataModel();
			sd.HardwareNodes.AddHardwareNode(null, new HardwareNode(new FrescoModel { NetworkId = 1, ControllerId = 1 }));
			var corridor = new ZoneModel(7, "Corridor");
			var hall = new ZoneModel(8, "Hall");
			sd.Zones.AddZone(corridor);
			sd.Zones.AddZone(hall);
			var page = new BACnetGridViewModel(sd);
			var add = page.AddMap;

			add.CurrentZone = corridor;
			add.AddCommand.Execute(null);
			// A map deleted can be added again.
			sd.BACNet.Collection.Clear();
			add.AddCommand.Execute(null);
			Assert.Single(page.Maps);
			// The same zone mapped the same way again is refused; another zone takes the next instance.
			Assert.False(add.AddCommand.CanExecute(null));
			add.CurrentZone = hall;
			add.AddCommand.Execute(null);
			Assert.Equal(new uint[] { 0, 1 }, page.Maps.Select(m => m.ObjectInstance));

			// An instance set to one the network's other map of its BACnet type has is refused.
			var second = page.Maps[1];
			// Instance 0 is already held by Corridor's map of the same type, so validation returns
			// an empty result and moves Hall's map back to 1.
			second.ObjectInstance = 0;
			Assert.Empty(sd.BACNet.ValidateAndCorrectObjectInstances(second));
			Assert.Equal(1u, second.ObjectInstance);

			sd.BACNet.ChangeNetworkId(1, 4);
			Assert.All(sd.BACNet.Collection, m => Assert.Equal(4, m.NetworkId));
			// Hall, zone 8, must be saved as an AnalogValue setpoint with instance 1 on the new
			// network 4.
			Assert.Contains("BACnetObjectType=\"AnalogValue\" ObjectInstance=\"1\" ObjectId=\"8\" ControlType=\"OBJ_TYPE_ZONE\" MapType=\"SetPoint\" NetworkId=\"4\"", SystemDataModelTests.Save(sd));
		}

		[Fact]
		public void AdrConfigurationSavedInTheProjectLoadsBack()
		{
			var sd = new SystemDataModel();
			sd.Zones.AddZone(new ZoneModel(7, "Corridor"));
			var server = new AdrServerConfigurationViewModel(sd) { NetworkId = 2, BACnetDeviceId = 4000 };
			server.Add(new AdrObjectViewModel(3, server, sd) { ZoneId = 7, LowPercentage = 60 });
			sd.AdrEditorViewModel.AddAdr(server);
			var saved = SystemDataModelTests.Save(sd);

			// Loading replaces the servers the project had.
			sd.AdrEditorViewModel.AddAdr(new AdrServerConfigurationViewModel(sd) { NetworkId = 5 });
			Assert.True(sd.LoadFromStream(new MemoryStream(Encoding.UTF8.GetBytes(saved)), out _, Guid.NewGuid()));

			// Single fails if the network 5 server added before the load were still there: only
			// the saved network 2 server may remain.
			var loaded = sd.AdrEditorViewModel.AdrServers.Single();
			Assert.Equal(2, loaded.NetworkId);
			Assert.Equal(4000u, loaded.BACnetDeviceId);
			var adr = loaded.AdrObjectViews.Single();
			Assert.Equal(3, adr.Id);
			// The object name is built from the zone's id and the zone's name.
			Assert.Equal("7 - Corridor", adr.ObjectName);
			Assert.Equal(60, adr.LowPercentage);
		}
	}
}
