/*
 * Two placeholder tree entries that stand where something new can be added: one after the networks
 * and one under a BACnet bus. Each one overrides Name with its own field and reports a change with
 * both the old and the new value.
 */
using System;
using PC_Config_Software.ViewModel;

namespace PC_Config_Software.HardwareTree
{
    /// <summary>Placeholder at the end of the tree that adds a new network's master controller.</summary>
    public class AddMasterTreeNode : ComponentViewModel
    {
        private string _name;

        public sealed override string Name
        {
            get { return _name; }
            set
            {
                // The comparison is ordinal, so only an exact change of text notifies.
                if (string.Equals(_name, value, StringComparison.Ordinal)) return;
                // The old value is read before the field is overwritten, so the notification can
                // carry both values.
                var oldVal = Name;
                _name = value;
                NotifyPropertyChanged(nameof(Name), oldVal, Name);
            }
        }

        public AddMasterTreeNode()
        {
            Name = "<Click To Add Master>";
            // Network 255 sorts this placeholder after every network.
            NetworkId = 255;
            ControllerId = 255;
            DeviceId = 999999999;
        }
    }

    /// <summary>Placeholder under a BACnet bus that adds a BACnet client device.</summary>
    public class AddBACnetTreeNode : ComponentViewModel
    {
        private string _name;

        public sealed override string Name
        {
            get { return _name; }
            set
            {
                if (string.Equals(_name, value, StringComparison.Ordinal)) return;
                var oldVal = Name;
                _name = value;
                NotifyPropertyChanged(nameof(Name), oldVal, Name);
            }
        }

        public AddBACnetTreeNode(ComponentViewModel parentModel)
        {
            Name = "<Click To Add BACnet Device>";
            // Copies the parent's network, controller and bus, so the placeholder carries the same
            // address as the bus it sits under.
            NetworkId = parentModel.NetworkId;
            ControllerId = parentModel.ControllerId;
            Bus = parentModel.Bus;
            DeviceId = 999999999;
        }
    }
}
