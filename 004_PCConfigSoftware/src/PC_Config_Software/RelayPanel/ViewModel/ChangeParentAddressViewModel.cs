/*
 * Moves a relay panel to a new parent serial after checking that no other device under the same
 * parent node already uses that number. On success the panel model rewrites the serials of itself
 * and its members.
 */
using System.Linq;
using System.Windows.Input;
using FrescoUI.Utility;
using GalaSoft.MvvmLight;
using PC_Config_Software.HardwareModels;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.RelayPanel.Model;

namespace PC_Config_Software.RelayPanel.ViewModel
{
    /// <summary>
    /// The change-parent dialog: a new parent serial for the panel, refused when a device on the
    /// panel's bus outside the panel already has it as serial or parent serial.
    /// </summary>
    public class ChangeParentAddressViewModel : ViewModelBase
    {
        private readonly RelayPanelModel panel;
        private uint newParent;
        private bool parentAlreadyExists;

        public ChangeParentAddressViewModel(RelayPanelModel panel, bool areThereDeleted)
        {
            this.panel = panel;
            AreThereDeleted = areThereDeleted;
            // The dialog opens showing the current parent.
            newParent = CurrentParent;
            MassEditCommand = new DelegateCommand(o => Update());
        }

        public uint CurrentParent => panel.Device.ParentSerial;

        public uint NewParent
        {
            get => newParent;
            set
            {
                // Editing the number clears an earlier conflict warning.
                if (Set(ref newParent, value)) ParentAlreadyExists = false;
            }
        }

        public bool ParentAlreadyExists
        {
            get => parentAlreadyExists;
            private set => Set(ref parentAlreadyExists, value);
        }

        public bool AreThereDeleted { get; }

        public ICommand MassEditCommand { get; }

        /// <summary>True when the panel took the new parent.</summary>
        private bool Update()
        {
            // The panel and its members are kept out of the check, so the panel's own serials
            // never count as a conflict.
            var panelDevices = panel.Members.Concat(new[] { panel.Device }).ToList();
            // The search covers every device below the panel node's parent, and with no parent it
            // finds nothing. If a device elsewhere has serial 200, NewParent 200 is refused.
            ParentAlreadyExists = (panel.Node.Parent?.Descendants() ?? Enumerable.Empty<HardwareNode>())
                .Select(n => n.DataObject).OfType<DalriRioDeviceModel>()
                .Any(d => !panelDevices.Contains(d) && (d.SerialAddress == NewParent || d.ParentSerial == NewParent));
            if (ParentAlreadyExists) return false;
            panel.ChangeParent(NewParent);
            // CurrentParent is computed from the device, so bindings must be told that it changed.
            RaisePropertyChanged(nameof(CurrentParent));
            return true;
        }
    }
}
