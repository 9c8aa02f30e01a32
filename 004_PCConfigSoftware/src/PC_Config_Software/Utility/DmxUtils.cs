/*
 * Finds the DMX devices whose address ranges overlap a given DMX device among its siblings under
 * the same parent hardware node. The range of each device starts at its StartAddress and spans the
 * Footprint of its library node.
 */
using System.Collections.Generic;
using System.Linq;
using PC_Config_Software.HardwareModels;
using PC_Config_Software.HardwareTree;

namespace PC_Config_Software.Utility
{
	public static class DmxUtils
	{
		public static IEnumerable<DMXModel> OverlappingDmxDevices(HardwareNode dmxDevice)
		{
			// Any input that is null, not a DMX device node, not backed by a DMXModel or without a
			// parent yields an empty sequence.
			if (dmxDevice?.NodeType != Constants.HardwareNodeType.DMXDevice) yield break;
			if (!(dmxDevice.DataObject is DMXModel dmx)) yield break;
			var parent = dmxDevice.Parent;
			if (parent == null) yield break;

			var currentNodeFootprint = dmx.LibraryNode.Footprint;

			foreach (var node in parent.Nodes.Cast<HardwareNode>().Where(n => n.NodeType == Constants.HardwareNodeType.DMXDevice && !n.Equals(dmxDevice)))
			{
				var device = (DMXModel) node.DataObject;
				var footprint = device.LibraryNode.Footprint;
				// Two inclusive ranges overlap when each one ends at or after the other begins.
				// For example, a device at 10 with footprint 5 covers 10 to 14, and dmx at 14 with
				// footprint 3 covers 14 to 16. Then 14 >= 14 and 16 >= 10 both hold, so the device
				// is returned.
				var equalBelow = device.StartAddress + footprint - 1 >= dmx.StartAddress;
				var equalAbove = dmx.StartAddress + currentNodeFootprint - 1 >= device.StartAddress;
				if (equalBelow && equalAbove) yield return device;
			}
		}
	}
}
