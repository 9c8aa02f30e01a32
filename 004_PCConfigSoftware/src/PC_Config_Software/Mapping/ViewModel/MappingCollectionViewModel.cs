using System.ComponentModel;
using LanguageExt;
using PC_Config_Software.HardwareModels;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Utility;
using static PC_Config_Software.Utility.Constants;

namespace PC_Config_Software.Mapping.ViewModel
{
    /// <summary>
    /// wrapper for mapping view
    /// based on the hardware tree
    /// all view models similate the hardware tree model
    /// and are updated all ready
    /// This viewmodel creates a view of the model for data entry
    /// </summary>
    public class MappingCollectionViewModel
    {
        /// <summary>
        /// Replaced wholesale by BuildMappingCollection, so a list held from an earlier build stops
        /// receiving changes once the tree is rebuilt.
        /// </summary>
        public SortableBindingList<MappingViewModel> Collection { get; private set; }

        /// <summary>
        /// Takes controllers plus dalriRio devices that are not ARP relays, not DC2DC sub devices and
        /// not real ARP panels; a virtual ARP panel is the one panel kept. Every build ends by
        /// validating, so fresh rows carry current duplicate messages.
        /// </summary>
        public void BuildMappingCollection(HardwareNodeCollection hardwareNodes)
        {
            Collection = new SortableBindingList<MappingViewModel>();

            //
            // Build a list of top level hardware nodes
            //
            foreach (var hardwareNode in hardwareNodes.Collection.Descendants().Filter(node =>
                node.NodeType.IsController() ||
                node.NodeType == HardwareNodeType.DalriRioDevice &&
                node.DataObject is DalriRioDeviceModel model && (model.IsVirtual && model.IsArpPanel ||
                                                               !model.IsArpRelay && !model.IsArpPanel &&
                                                               !model.IsDc2DcSubDevice)))
            {
                Collection.Add(new MappingViewModel(hardwareNode));
            }

            ValidateCollection();
        }

        /// <summary>
        /// Sorts a copy so the rows behind Collection keep their order. With fewer than two rows
        /// nothing is cleared, so a message left on a single row stays.
        /// </summary>
        public void ValidateCollection()
        {
            if (Collection.Count > 1)
            {
                var duplicateBinding = new SortableBindingList<MappingViewModel>(Collection);

                foreach (MappingViewModel mappingViewModel in duplicateBinding)
                {
                    // Clear out any previous message so we don't add to existing duplicate messages
                    mappingViewModel.ErrorMessage = string.Empty;
                }

                // Sort so we can compare adjacent items for duplicates
                duplicateBinding.Sort(nameof(MappingViewModel.SerialAddress), ListSortDirection.Ascending);

                // Each adjacent pair is checked, then the scan walks back from i-2 over every row
                // whose "526" range (its address and the next eight) could still reach row i, so
                // 130 ("526"), 131, 135 marks 135 against 130 too, and 130, 131, 131 marks all
                // three against each other.
                for (var i = 1; i < duplicateBinding.Count; i++)
                {
                    CheckForDalriRioDup(duplicateBinding[i - 1], duplicateBinding[i]);
                    for (int j = i - 2; j >= 0 && duplicateBinding[j].SerialAddress + 8 >= duplicateBinding[i].SerialAddress; j--)
                    {
                        CheckForDalriRioDup(duplicateBinding[j], duplicateBinding[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Only dalriRio devices are compared. uint.MaxValue and addresses below 128 are skipped. A
        /// device keyed "526" claims its own address and the next eight, so 130 clashes with
        /// anything from 130 to 138. On a clash each row gets the other's hotel number.
        /// </summary>
        private static bool CheckForDalriRioDup(MappingViewModel first, MappingViewModel second)
        {
            if (first.HardwareType == HardwareNodeType.DalriRioDevice &&
                second.HardwareType == HardwareNodeType.DalriRioDevice)
            {
                // Two controls have the same serial address
                if (first.LibraryKey == "526" &&
                    first.SerialAddress != uint.MaxValue && first.SerialAddress >= 128)
                {
                    // Only the lower address of the pair is widened. Because the list is sorted
                    // ascending by SerialAddress, first is normally the lower.
                    if (first.SerialAddress <= second.SerialAddress && first.SerialAddress + 8 >= second.SerialAddress)
                    {
                        second.AddErrorNode(first);
                        first.AddErrorNode(second);
                        return true;
                    }
                }
                else if (second.LibraryKey == "526" &&
                         second.SerialAddress != uint.MaxValue && second.SerialAddress >= 128)
                {
                    // When the "526" device sorts second, this only fires if both addresses are
                    // equal, since the sort puts first below or at second.
                    if (second.SerialAddress <= first.SerialAddress && second.SerialAddress + 8 >= first.SerialAddress)
                    {
                        second.AddErrorNode(first);
                        first.AddErrorNode(second);
                        return true;
                    }
                }
                else
                {
                    // Between two devices that are not "526", only an exact address match counts.
                    if (first.SerialAddress != uint.MaxValue && first.SerialAddress >= 128 &&
                        second.SerialAddress != uint.MaxValue && second.SerialAddress >= 128 &&
                        first.LibraryKey != "526" &&
                        second.LibraryKey != "526" &&
                        first.SerialAddress == second.SerialAddress)
                    {
                        second.AddErrorNode(first);
                        first.AddErrorNode(second);
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
