/*
 * Presents one hardware node as a row of the mapping grid. Apart from Hardware and ErrorMessage,
 * every value is read through the node's data object, a ComponentViewModel. When the node or that
 * data object is missing, reads return an empty string, Invalid or 0. The serial address setters
 * write through to the component and raise PropertyChanged only when the value actually changes.
 * MappingCollectionViewModel's validation clears ErrorMessage and then builds it up with
 * AddErrorNode.
 */
using System;
using GalaSoft.MvvmLight;
using PC_Config_Software.HardwareModels;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Mapping.Model;
using PC_Config_Software.ViewModel;
using static PC_Config_Software.Utility.Constants;

namespace PC_Config_Software.Mapping.ViewModel
{
    /// <summary>
    /// The mapping view model used for the view
    /// this by definition cannot change other than
    /// through the changed events from teh model,
    /// therefore there are only property changes
    /// for changed events.
    /// </summary>
    public class MappingViewModel : ViewModelBase
    {
        // Backing field
        private readonly MappingModel model;

        public MappingViewModel(HardwareNode node)
        {
            model = new MappingModel
            {
                // Create new Mapping model
                Hardware = node
            };
        }

        // Binding Properties
        public HardwareNode Hardware => model?.Hardware;

        public string HotelNumber => Component?.HotelNumber ?? string.Empty;

        public string DeviceName => Component?.DeviceName ?? string.Empty;

        public HardwareNodeType HardwareType => Component?.HardwareType ?? HardwareNodeType.Invalid;

        public string Name => Component?.Name ?? string.Empty;

        public string LibraryKey => Component?.LibraryKey ?? string.Empty;

        /// <summary>
        /// The cast relies on HardwareType being DalriRioDevice only when the component is an
        /// DalriRioDeviceModel; any other type shows card 0.
        /// </summary>
        public byte CardNumber => Component?.HardwareType == HardwareNodeType.DalriRioDevice
            ? ((DalriRioDeviceModel) Component).CardNumber
            : (byte) 0;

        public string SerialAddressAsString
        {
            get => Component?.SerialAddressAsString ?? string.Empty;

            // An ordinal match with the current text returns without raising a change. With no
            // component the text is discarded, yet the change event still fires.
            set
            {
                if (string.Equals(SerialAddressAsString, value, StringComparison.Ordinal))
                {
                    return;
                }

                if (Component != null)
                {
                    Component.SerialAddressAsString = value;
                }

                RaisePropertyChanged();
            }
        }

        public uint SerialAddress
        {
            get => Component?.SerialAddress ?? 0;

            set
            {
                if (SerialAddress == value)
                {
                    return;
                }

                if (Component != null)
                {
                    Component.SerialAddress = value;
                }

                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// D16 pads the address to 16 digits so text order follows numeric order. For example,
        /// network 1, controller 2, address 130 gives 1.2,&lt;bus&gt;,0000000000000130, which sorts
        /// before 1.2,&lt;bus&gt;,0000000000001000.
        /// </summary>
        public string SerialAddressSortKey =>
            Component != null
                ? NetworkAndControllerID + "," + Component.Bus + "," + Component.SerialAddress.ToString("D16")
                : string.Empty;

        public string NetworkAndControllerID =>
            Component != null ? Component.NetworkId + "." + Component.ControllerId : string.Empty;

        public string ErrorMessage
        {
            get => model?.ErrorMessage ?? String.Empty;

            set
            {
                if (string.Equals(ErrorMessage, value, StringComparison.Ordinal))
                {
                    return;
                }

                model.ErrorMessage = value;
                RaisePropertyChanged();
            }
        }

        private ComponentViewModel Component => model?.Hardware?.DataObject;

        /// <summary>
        /// The first clash starts the message and later clashes append to it, so clashes with hotel
        /// numbers 5 then 7 produce "Serial duplicates 5, 7". Callers must clear ErrorMessage
        /// first, as ValidateCollection does, or old hotel numbers stay.
        /// </summary>
        public void AddErrorNode(MappingViewModel node)
        {
            if (string.IsNullOrEmpty(model.ErrorMessage))
            {
                ErrorMessage = "Serial duplicates " + node.HotelNumber;
            }
            else
            {
                ErrorMessage += ", " + node.HotelNumber;
            }
        }
    }
}
