/*
 * Orders HardwareNode items by network id, controller id, bus, then device id, with each key
 * compared by subtraction.
 */
using System.Collections;

namespace PC_Config_Software.HardwareTree
{
    public class NodeSorter : IComparer
    {
        public int Compare(object x, object y)
        {
            var node1 = x as HardwareNode;
            var node2 = y as HardwareNode;

            if (node1.DataObject.NetworkId != node2.DataObject.NetworkId)
                return node1.DataObject.NetworkId - node2.DataObject.NetworkId;

            if (node1.DataObject.ControllerId != node2.DataObject.ControllerId)
                return node1.DataObject.ControllerId - node2.DataObject.ControllerId;

            if (node1.DataObject.Bus != node2.DataObject.Bus)
                return node2.DataObject.Bus - node1.DataObject.Bus;

            return node1.DataObject.DeviceId - node2.DataObject.DeviceId;
        }
    }
}
