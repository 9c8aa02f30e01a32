using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using PC_Config_Software.HardwareModels;
using PC_Config_Software.HardwareTree;

namespace PC_Config_Software.RelayPanel.Model
{
    /// <summary>
    /// A relay panel as its editor shows it: the enclosure node (the virtual dalriRio device that
    /// AddComponent's RelayPanelViewModel puts over the cards and relays) with its name, serial and
    /// parent serial, and the panel's switching settings.
    /// </summary>
    public class RelayPanelModel : ObservableObject
    {
        private byte shuntEnabled = 1;
        private byte busSpeedCode;
        private byte busResetDurationValue = 4;
        private byte externalTriggerTypeCode;

        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<HardwareNode, RelayPanelModel> Panels = new System.Runtime.CompilerServices.ConditionalWeakTable<HardwareNode, RelayPanelModel>();

        private RelayPanelModel(HardwareNode panelNode)
        {
            Node = panelNode;
        }

        /// <summary>The panel node's model, one a node, so its settings stay while the node does.</summary>
        public static RelayPanelModel For(HardwareNode panelNode) => Panels.GetValue(panelNode, n => new RelayPanelModel(n));

        public HardwareNode Node { get; }

        public DalriRioDeviceModel Device => (DalriRioDeviceModel)Node.DataObject;

        /// <summary>The panel's cards and relays.</summary>
        public IEnumerable<DalriRioDeviceModel> Members => Node.Descendants().Select(n => n.DataObject).OfType<DalriRioDeviceModel>();

        public string Name
        {
            get => Device.Name;
            set
            {
                Device.Name = value;
                RaisePropertyChanged();
            }
        }

        public uint Serial
        {
            get => Device.SerialAddress;
            set
            {
                Device.SerialAddress = value;
                RaisePropertyChanged();
            }
        }

        public string RelatedParentSerialShowNoSpaces => Device.ParentSerialAsString;

        public Dictionary<byte, string> RelayShuntDelay { get; } = new Dictionary<byte, string> { { 0, "Disabled" }, { 1, "Enabled" } };

        public byte ShuntEnabled
        {
            get => shuntEnabled;
            set => Set(ref shuntEnabled, value);
        }

        public Dictionary<byte, string> BusSpeeds { get; } = new Dictionary<byte, string> { { 0, "BlueBus" }, { 1, "Derivative" } };

        public byte BusSpeedCode
        {
            get => busSpeedCode;
            set
            {
                if (Set(ref busSpeedCode, value))
                {
                    RaisePropertyChanged(nameof(Rate));
                    RaisePropertyChanged(nameof(SwitchingFrequencyValue));
                }
            }
        }

        /// <summary>The switching frequency in Hz: 100 for BlueBus, 250 for Derivative.</summary>
        public int Rate => BusSpeedCode == 0 ? 100 : 250;

        public string SwitchingFrequencyValue => $"{Rate} Hz";

        /// <summary>In quarter seconds, 1 to 255.</summary>
        public byte BusResetDurationValue
        {
            get => busResetDurationValue;
            set
            {
                if (Set(ref busResetDurationValue, value)) RaisePropertyChanged(nameof(BusResetDurationInSeconds));
            }
        }

        public string BusResetDurationInSeconds => $"{BusResetDurationValue / 4.0} s";

        public Dictionary<byte, string> ExternalTriggerType { get; } = new Dictionary<byte, string> { { 0, "Contact closure" }, { 1, "Open collector" } };

        public byte ExternalTriggerTypeCode
        {
            get => externalTriggerTypeCode;
            set => Set(ref externalTriggerTypeCode, value);
        }

        /// <summary>The panel, its cards and its relays take the parent serial; the panel also takes it as its serial.</summary>
        public void ChangeParent(uint parent)
        {
            foreach (var member in Members) member.ParentSerial = parent;
            Device.ParentSerial = parent;
            Serial = parent;
            RaisePropertyChanged(nameof(RelatedParentSerialShowNoSpaces));
        }
    }
}
