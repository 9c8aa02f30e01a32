using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;

namespace PC_Config_Software.Scripts.ViewModel
{
    /// <summary>
    /// The scripts of one controller (by network and controller id): the root of its script tree,
    /// whose children are ScriptViewModels, and the names of its variables.
    /// </summary>
    public class ScriptControllerViewModel : TreeViewItemViewModel
    {
        public const string XmlNodeName = "ScriptController";

        private readonly ScriptsViewModel owner;

        public ScriptControllerViewModel(ScriptsViewModel owner, byte networkId, byte controllerId)
            : base(null, false)
        {
            this.owner = owner;
            NetworkId = networkId;
            ControllerId = controllerId;
            DataType = TaskItemType.Controller;
        }

        public byte NetworkId { get; }
        public byte ControllerId { get; }

        public string HotelNumber => $"{NetworkId}.{ControllerId}";

        /// <summary>The controller's name and hotel number; the hotel number alone when the hardware has no such controller.</summary>
        public string NameAndHotel => owner.Frescos.FirstOrDefault(f => f.NetworkId == NetworkId && f.ControllerId == ControllerId)?.NameAndHotel ?? HotelNumber;

        /// <summary>Variable names by number: variable 1 is the first.</summary>
        public ObservableCollection<string> VariableNames { get; private set; } = new ObservableCollection<string>();

        public ScriptViewModel GetScript(uint scriptId) => Children.OfType<ScriptViewModel>().FirstOrDefault(s => s.ID == scriptId);

        public override TreeViewItemViewModel DeepCopy()
        {
            var copy = new ScriptControllerViewModel(owner, NetworkId, ControllerId) { VariableNames = new ObservableCollection<string>(VariableNames) };
            foreach (var child in Children)
            {
                var childCopy = child.DeepCopy();
                childCopy.Parent = copy;
                copy.Children.Add(childCopy);
            }
            return copy;
        }

        public override bool LoadFromXml(XmlNode xmlNode)
        {
            var loaded = true;
            foreach (XmlNode childNode in xmlNode.ChildNodes)
            {
                if (childNode.Name == "Variable") VariableNames.Add(childNode.Attributes?["name"]?.Value ?? string.Empty);
                else loaded &= LoadChildNode(childNode);
            }
            return loaded;
        }

        /// <summary>Writes the whole element: the variables, then the scripts with their steps.</summary>
        public override void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement(XmlNodeName);
            writer.WriteAttributeString("network", NetworkId.ToString());
            writer.WriteAttributeString("controller", ControllerId.ToString());
            foreach (var name in VariableNames)
            {
                writer.WriteStartElement("Variable");
                writer.WriteAttributeString("name", name);
                writer.WriteEndElement();
            }
            foreach (var child in Children) ScriptsModule.SaveScriptNode(writer, child);
            writer.WriteEndElement();
        }
    }
}
