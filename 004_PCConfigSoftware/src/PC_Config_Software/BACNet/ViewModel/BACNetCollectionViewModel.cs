using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Xml;
using PC_Config_Software.App;
using PC_Config_Software.Utility;

namespace PC_Config_Software.BACNet.ViewModel
{
    /// <summary>
    /// The project's BACnet map: which lighting objects are shown as which BACnet objects. Saved in
    /// the project XML as "BACNet", one "BACNET_MODEL" element per entry.
    /// </summary>
    public class BACNetCollectionViewModel
    {
        public const string XmlNodeName = "BACNet";

        private readonly SystemDataModel systemData;

        public BACNetCollectionViewModel(SystemDataModel systemData)
        {
            this.systemData = systemData;
        }

        public ObservableCollection<BACNetViewModel> Collection { get; } = new ObservableCollection<BACNetViewModel>();

        /// <summary>An entry that fails to load is left out and makes the result false.</summary>
        public bool LoadFromXml(XmlNode node)
        {
            var loaded = true;
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name != BACNetViewModel.BACNETMODELXML) continue;
                var entry = new BACNetViewModel(systemData);
                if (entry.LoadFromXml(child)) Collection.Add(entry);
                else loaded = false;
            }
            return loaded;
        }

        /// <summary>True when a map of the network already maps the same object the same way.</summary>
        public bool Exists(BACNetViewModel map)
        {
            return Collection.Any(e => e.NetworkId == map.NetworkId && e.MapType == map.MapType && e.ObjectType == map.ObjectType && e.ObjectId == map.ObjectId);
        }

        /// <summary>
        /// A map whose BACnet object (type and instance) another map of its network already has
        /// takes the lowest free instance of its type. Returns the maps of the network that still
        /// share their BACnet object with another.
        /// </summary>
        public IEnumerable<BACNetViewModel> ValidateAndCorrectObjectInstances(BACNetViewModel map)
        {
            var network = Collection.Where(e => e.NetworkId == map.NetworkId).ToList();
            bool taken(uint instance) => network.Any(e => !ReferenceEquals(e, map) && e.BACnetObjectType == map.BACnetObjectType && e.ObjectInstance == instance);
            if (taken(map.ObjectInstance)) map.ObjectInstance = Extensions.NextUInts(x => !taken(x)).First().Value;
            return network.GroupBy(e => new { e.BACnetObjectType, e.ObjectInstance }).Where(g => g.Count() > 1).SelectMany(g => g).ToList();
        }

        /// <summary>The maps of the network take its new id.</summary>
        public void ChangeNetworkId(byte oldId, byte newId)
        {
            foreach (var entry in Collection.Where(e => e.NetworkId == oldId)) entry.NetworkId = newId;
        }

        public void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement(XmlNodeName);
            foreach (var entry in Collection) entry.SaveToXml(writer);
            writer.WriteEndElement();
        }
    }
}
