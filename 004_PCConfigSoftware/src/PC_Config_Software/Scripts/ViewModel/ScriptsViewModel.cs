using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using PC_Config_Software.App;
using PC_Config_Software.Frescos;
using static PC_Config_Software.Utility.Constants;

namespace PC_Config_Software.Scripts.ViewModel
{
    /// <summary>
    /// The scripts of the project: one ScriptControllerViewModel per controller that has scripts.
    /// Saved in the project XML as "ScriptCollection".
    /// </summary>
    public class ScriptsViewModel : INotifyPropertyChanged
    {
        public const string XmlNodeName = "ScriptCollection";

        private readonly SystemDataModel systemData;

        public ScriptsViewModel(SystemDataModel systemData)
        {
            this.systemData = systemData;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<ScriptControllerViewModel> Scripts { get; } = new ObservableCollection<ScriptControllerViewModel>();

        /// <summary>The controllers of the hardware tree, which can hold scripts.</summary>
        public IList<FrescoModel> Frescos => systemData.HardwareNodes.GetListOfNodes(HardwareNodeType.ZENROTROController)
            .Select(n => n.DataObject).OfType<FrescoModel>().ToList();

        /// <summary>The script controller with this hotel number ("network.controller"), or null.</summary>
        public ScriptControllerViewModel GetScriptController(string hotelNumber) => Scripts.FirstOrDefault(s => s.HotelNumber == hotelNumber);

        public void Clear()
        {
            Scripts.Clear();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Clear"));
        }

        /// <summary>False when a controller element lacks its ids or a step failed to load; the rest still loads.</summary>
        public bool LoadFromXml(XmlNode node)
        {
            var loaded = true;
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name != ScriptControllerViewModel.XmlNodeName) continue;
                if (!byte.TryParse(child.Attributes?["network"]?.Value, out var networkId) ||
                    !byte.TryParse(child.Attributes["controller"]?.Value, out var controllerId))
                {
                    loaded = false;
                    continue;
                }
                var controller = new ScriptControllerViewModel(this, networkId, controllerId);
                loaded &= controller.LoadFromXml(child);
                Scripts.Add(controller);
            }
            return loaded;
        }

        public void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement(XmlNodeName);
            foreach (var controller in Scripts) controller.SaveToXml(writer);
            writer.WriteEndElement();
        }
    }
}
