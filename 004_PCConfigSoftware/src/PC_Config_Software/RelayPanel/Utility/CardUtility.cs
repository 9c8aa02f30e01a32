using System.Linq;
using PC_Config_Software.HardwareModels;
using PC_Config_Software.HardwareTree;

namespace PC_Config_Software.RelayPanel.Utility
{
    /// <summary>
    /// Serial addresses of a relay panel's cards (library model 526) and of their relays (527).
    /// </summary>
    public static class CardUtility
    {
        /// <summary>
        /// Gives the node the serial; 0 (no serial entered) leaves it unassigned (uint.MaxValue).
        /// A card's relays, its siblings with the same card number, keep their offsets from the
        /// card's serial.
        /// </summary>
        public static void UpdateCardSerial(HardwareNode node, uint serial)
        {
            var newSerial = serial == 0 ? uint.MaxValue : serial;
            var oldSerial = node.DataObject.SerialAddress;
            if (node.DataObject is DalriRioDeviceModel card && card.IsArpPanel && node.Parent != null
                && oldSerial != uint.MaxValue && newSerial != uint.MaxValue)
            {
                foreach (var relay in node.Parent.Nodes.Cast<HardwareNode>().Select(n => n.DataObject).OfType<DalriRioDeviceModel>()
                    .Where(r => r.IsArpRelay && r.CardNumber == card.CardNumber))
                {
                    relay.SerialAddress = newSerial + (relay.SerialAddress - oldSerial);
                }
            }
            node.DataObject.SerialAddress = newSerial;
        }
    }
}
