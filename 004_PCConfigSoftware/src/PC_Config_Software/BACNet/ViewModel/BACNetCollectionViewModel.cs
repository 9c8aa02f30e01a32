using System.Linq;
using System.Collections.ObjectModel;
using System.Xml;
using PC_Config_Software.App;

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
