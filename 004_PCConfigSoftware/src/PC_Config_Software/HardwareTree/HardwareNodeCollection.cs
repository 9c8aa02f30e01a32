using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using PC_Config_Software.App;
using PC_Config_Software.BACNet.ViewModel;
using PC_Config_Software.HardwareModels;
using PC_Config_Software.LibraryLoaders;
using PC_Config_Software.Scripts.ViewModel;
using PC_Config_Software.Utility;
using PC_Config_Software.ViewModel;

namespace PC_Config_Software.HardwareTree
{
    /// <summary>
    /// The hardware tree: masters (controller 1 of each network) at the top, the network's other
    /// controllers and the buses under them, devices under the buses. It works on the tree view's
    /// own node collection, so the view shows the model.
    /// </summary>
    public class HardwareNodeCollection : IEnumerable<HardwareNode>, INotifyPropertyChanged
    {
        public const int MaxDeviceNumber = 127;

        private readonly TreeNodeCollection nodes;
        private readonly SystemDataModel systemData;

        public event PropertyChangedEventHandler PropertyChanged;

        public HardwareNodeCollection(TreeNodeCollection nodes, SystemDataModel systemData)
        {
            this.nodes = nodes;
            this.systemData = systemData;
        }

        public TreeNodeCollection Nodes => nodes;

        /// <summary>Top-level nodes.</summary>
        public IEnumerable<HardwareNode> Collection => nodes.Cast<HardwareNode>();

        public int Count => nodes.Count;

        public HardwareNode this[int index] => (HardwareNode)nodes[index];

        public IEnumerator<HardwareNode> GetEnumerator() => Collection.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        private static bool IsPlaceholder(HardwareNode node) => node.DataObject is AddMasterTreeNode || node.DataObject is AddControllerTreeNode
            || node.DataObject is AddDalriRioTreeNode || node.DataObject is AddDMXTreeNode || node.DataObject is AddBACnetTreeNode || node.DataObject is AddNormanSlotTreeNode;

        private static bool IsController(HardwareNode node) => node.DataObject is ControllerModel;

        /// <summary>Every real node (no placeholders) in the tree.</summary>
        private IEnumerable<HardwareNode> All => HardwareModule.Descendants(nodes).Where(n => !IsPlaceholder(n));

        #region Adding and removing

        /// <summary>
        /// Adds node under parent (at the top when parent is null). A controller that has no buses
        /// yet gets those its library model lists.
        /// </summary>
        public void AddHardwareNode(HardwareNode parent, HardwareNode node)
        {
            (parent == null ? nodes : parent.Nodes).Add(node);

            if (IsController(node) && !node.Nodes.Cast<HardwareNode>().Any(n => n.NodeType == Constants.HardwareNodeType.Bus))
            {
                var library = node.DataObject.LibraryKey == null ? null : ControllerLibrary.GetNode(node.DataObject.LibraryKey);
                if (library != null)
                {
                    foreach (var bus in library.OutputBus.Distinct())
                    {
                        AddBus(node, bus);
                    }
                }
            }

            OnPropertyChanged(MainDocumentClass.EventComponentAdded);
        }

        /// <summary>
        /// Adds node where its address puts it: a controller under its network's master (at the top
        /// when the network has none), a device under its controller's bus of the same type, the
        /// bus made when missing. False when a device's controller is not in the tree.
        /// </summary>
        public bool AddNodeAndCreateParentIfNeeded(HardwareNode node, SystemDataModel systemData)
        {
            var model = node.DataObject;

            if (IsController(node))
            {
                var master = GetMasterNode(model.NetworkId);
                AddHardwareNode(master == null || master == node ? null : master, node);
                return true;
            }

            var controller = GetControllerNode(model.NetworkId, model.ControllerId);
            if (controller == null) return false;

            var busNode = controller.Nodes.Cast<HardwareNode>().FirstOrDefault(n => n.NodeType == Constants.HardwareNodeType.Bus && n.DataObject.Bus == model.Bus)
                          ?? AddBus(controller, model.Bus);
            AddHardwareNode(busNode, node);
            return true;
        }

        /// <summary>
        /// Moves (or adds) node under parent. With updateIds the node and everything under it take
        /// the network id (and, below a controller, the controller id) of the new parent.
        /// </summary>
        public void MergeHardwareNode(HardwareNode parent, HardwareNode node, bool updateIds)
        {
            if (node.TreeView != null || node.Parent != null) node.Remove();

            AddHardwareNode(parent, node);

            if (updateIds && parent != null)
            {
                UpdateAllNetworkIds(parent.DataObject.NetworkId, node);
                if (!IsController(node)) UpdateAllControllerIds(parent.DataObject.ControllerId, node);
            }

            UpdateAddNodes();
        }

        /// <summary>Removes node, everything under it, and the inputs and outputs of those devices.</summary>
        public void DeleteHardwareNode(HardwareNode node)
        {
            if (node == null) return;

            var removed = new[] { node }.Concat(HardwareModule.Descendants(node)).ToList();
            var models = new HashSet<ComponentViewModel>(removed.Select(n => n.DataObject));

            if (systemData != null)
            {
                foreach (var input in systemData.Inputs.Collection.Where(i => models.Contains(i.ParentDevice)).ToList())
                    systemData.Inputs.Collection.Remove(input);
                foreach (var output in systemData.Outputs.Collection.Where(o => models.Contains(o.ParentDevice)).ToList())
                    systemData.Outputs.Collection.Remove(output);
            }

            removed.ForEach(n => n.RemoveEvent());
            node.Remove();

            UpdateAddNodes();
            OnPropertyChanged(Constants.EventHardwareTreeUpdated);
        }

        public HardwareNode AddDMXBus(HardwareNode controllerNode)
        {
            return controllerNode.Nodes.Cast<HardwareNode>().FirstOrDefault(n => n.NodeType == Constants.HardwareNodeType.Bus && n.DataObject.Bus == Constants.BusTypes.DMX)
                   ?? AddBus(controllerNode, Constants.BusTypes.DMX);
        }

        public void RemoveDMXBus(HardwareNode controllerNode)
        {
            DeleteHardwareNode(controllerNode.Nodes.Cast<HardwareNode>().FirstOrDefault(n => n.NodeType == Constants.HardwareNodeType.Bus && n.DataObject.Bus == Constants.BusTypes.DMX));
        }

        private HardwareNode AddBus(HardwareNode controllerNode, Constants.BusTypes bus)
        {
            var busNode = new HardwareNode(new BusModel(controllerNode.DataObject, bus));
            controllerNode.Nodes.Add(busNode);
            OnPropertyChanged(Constants.EventHardwareBusChanged);
            return busNode;
        }

        /// <summary>
        /// Rebuilds the "click to add" placeholders: one for a new master at the end of the tree,
        /// one for a new controller under each master, one for a new device under each bus.
        /// </summary>
        public void UpdateAddNodes()
        {
            foreach (var placeholder in HardwareModule.Descendants(nodes).Where(IsPlaceholder).ToList())
            {
                placeholder.RemoveEvent();
                placeholder.Remove();
            }

            foreach (var node in HardwareModule.Descendants(nodes).ToList())
            {
                if (node.NodeType != Constants.HardwareNodeType.Bus)
                {
                    if (node.Parent == null && IsController(node))
                        node.Nodes.Add(new HardwareNode(new AddControllerTreeNode(node.DataObject)));
                    continue;
                }

                switch (node.DataObject.Bus)
                {
                    case Constants.BusTypes.dalriRio:
                        node.Nodes.Add(new HardwareNode(new AddDalriRioTreeNode(node.DataObject)));
                        break;
                    case Constants.BusTypes.DMX:
                        node.Nodes.Add(new HardwareNode(new AddDMXTreeNode(node.DataObject)));
                        break;
                    case Constants.BusTypes.LMP:
                        node.Nodes.Add(new HardwareNode(new AddNormanSlotTreeNode(node.DataObject)));
                        break;
                    case Constants.BusTypes.BACnet:
                        node.Nodes.Add(new HardwareNode(new AddBACnetTreeNode(node.DataObject)));
                        break;
                }
            }

            nodes.Add(new HardwareNode(new AddMasterTreeNode()));
        }

        #endregion Adding and removing

        #region Lookups

        /// <summary>The top-level controller of the network, or null.</summary>
        public HardwareNode GetMasterNode(byte networkId) => Collection.FirstOrDefault(n => IsController(n) && n.DataObject.NetworkId == networkId);

        public HardwareNode GetControllerNode(byte networkId, byte controllerId) =>
            All.FirstOrDefault(n => IsController(n) && n.DataObject.NetworkId == networkId && n.DataObject.ControllerId == controllerId);

        public HardwareNode GetControllerNodeBySerialAddress(uint serialAddress) =>
            All.FirstOrDefault(n => IsController(n) && n.DataObject.SerialAddress == serialAddress);

        public IEnumerable<HardwareNode> GetListOfNodes(Constants.HardwareNodeType type) => All.Where(n => n.NodeType == type).ToList();

        /// <summary>
        /// The lowest device number from 1 to 127 that no device of the type uses on the controller
        /// of node (node itself or the controller above it); null when all are taken.
        /// </summary>
        public int? GetLowestAvailableDeviceNumber(HardwareNode node, Constants.HardwareNodeType type)
        {
            var controller = ControllerOf(node);
            var used = new HashSet<int>((controller == null ? Enumerable.Empty<HardwareNode>() : HardwareModule.Descendants(controller))
                .Where(n => n.NodeType == type && !IsPlaceholder(n)).Select(n => n.DataObject.DeviceId));

            for (var id = 1; id <= MaxDeviceNumber; id++)
            {
                if (!used.Contains(id)) return id;
            }

            return null;
        }

        private static HardwareNode ControllerOf(HardwareNode node)
        {
            while (node != null && !IsController(node)) node = node.Parent;
            return node;
        }

        /// <summary>True when no other network's master uses networkId.</summary>
        public bool CheckNetworkIdUniqueness(byte networkId, HardwareNode node)
        {
            var own = node;
            while (own?.Parent != null) own = own.Parent;
            return !Collection.Any(n => n != own && IsController(n) && n.DataObject.NetworkId == networkId);
        }

        /// <summary>True when no other controller of node's network uses controllerId.</summary>
        public bool CheckControllerIdUniqueness(byte controllerId, HardwareNode node)
        {
            return !All.Any(n => n != node && IsController(n) && n.DataObject.NetworkId == node.DataObject.NetworkId && n.DataObject.ControllerId == controllerId);
        }

        /// <summary>True when no other device on node's controller and bus uses deviceId.</summary>
        public bool CheckDeviceIdUniqueness(int deviceId, HardwareNode node)
        {
            var controller = ControllerOf(node.Parent ?? node);
            if (controller == null) return true;
            return !HardwareModule.Descendants(controller).Any(n => n != node && !IsPlaceholder(n) && n.NodeType.IsDevice()
                && n.DataObject.Bus == node.DataObject.Bus && n.DataObject.DeviceId == deviceId);
        }

        /// <summary>Gives node and everything under it the network id.</summary>
        public void UpdateAllNetworkIds(byte networkId, HardwareNode node)
        {
            foreach (var n in new[] { node }.Concat(HardwareModule.Descendants(node)))
            {
                foreach (var scripts in ScriptControllers(n)) scripts.NetworkId = networkId;
                n.DataObject.NetworkId = networkId;
            }
            OnPropertyChanged(Constants.EventHardwareControllerChanged);
        }

        /// <summary>The script controllers of a controller node, by its ids.</summary>
        private List<ScriptControllerViewModel> ScriptControllers(HardwareNode node) => IsController(node) && systemData != null
            ? systemData.ScriptVM.Scripts.Where(s => s.NetworkId == node.DataObject.NetworkId && s.ControllerId == node.DataObject.ControllerId).ToList()
            : new List<ScriptControllerViewModel>();

        /// <summary>Gives node and everything under it the controller id.</summary>
        public void UpdateAllControllerIds(byte controllerId, HardwareNode node)
        {
            foreach (var n in new[] { node }.Concat(HardwareModule.Descendants(node)))
            {
                foreach (var scripts in ScriptControllers(n)) scripts.ControllerId = controllerId;
                n.DataObject.ControllerId = controllerId;
            }
            OnPropertyChanged(Constants.EventHardwareControllerChanged);
        }

        /// <summary>"Network n, Controller c" and, for a device, ", Device d".</summary>
        public static string GetNodeAddress(HardwareNode node)
        {
            var model = node.DataObject;
            var address = $"Network {model.NetworkId}, Controller {model.ControllerId}";
            return node.NodeType.IsDevice() ? $"{address}, Device {model.DeviceId}" : address;
        }

        #endregion Lookups
    }

    public static class HardwareModule
    {
        /// <summary>Every node under the collection, depth first, parents before children.</summary>
        public static IEnumerable<HardwareNode> Descendants(TreeNodeCollection nodes)
        {
            foreach (HardwareNode node in nodes)
            {
                yield return node;
                foreach (var child in Descendants(node.Nodes)) yield return child;
            }
        }

        public static IEnumerable<HardwareNode> Descendants(this IEnumerable<HardwareNode> nodes) =>
            nodes.SelectMany(n => new[] { n }.Concat(Descendants(n.Nodes)));

        /// <summary>Every node under node, not node itself.</summary>
        public static IEnumerable<HardwareNode> Descendants(this HardwareNode node) => Descendants(node.Nodes);

        /// <summary>The nodes directly under the collection.</summary>
        public static IEnumerable<HardwareNode> Children(this TreeNodeCollection nodes) => nodes.Cast<HardwareNode>();

        /// <summary>The nodes directly under node.</summary>
        public static IEnumerable<HardwareNode> Children(this HardwareNode node) => node.Nodes.Children();

        /// <summary>The data objects of the nodes that are of type T.</summary>
        public static IEnumerable<T> ComponentsOfType<T>(this IEnumerable<HardwareNode> nodes) => nodes.Select(n => n.DataObject).OfType<T>();
    }
}
