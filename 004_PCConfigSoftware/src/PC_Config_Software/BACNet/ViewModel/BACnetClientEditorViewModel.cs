using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using PC_Config_Software.App;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Inputs.ViewModel;
using PC_Config_Software.Outputs.ViewModel;
using PC_Config_Software.Utility;

namespace PC_Config_Software.BACNet.ViewModel
{
    /// <summary>
    /// The editor of a BACnet client device node: its name, its BACnet device instance (which no
    /// other BACnet device of the project may have) and the BACnet objects of its inputs and outputs.
    /// </summary>
    public class BACnetClientEditorViewModel : ViewModelBase
    {
        public SystemDataModel SystemData { get; private set; }

        public BACnetClientDeviceViewModel Device { get; private set; }

        public void Initialize(SystemDataModel systemData, HardwareNode node)
        {
            SystemData = systemData;
            Device = (BACnetClientDeviceViewModel)node.DataObject;
            RaisePropertyChanged(string.Empty);
        }

        public string Name
        {
            get => Device.Name;
            set { Device.Name = value; RaisePropertyChanged(); }
        }

        public uint ObjectInstance
        {
            get => Device.ObjectInstance;
            set { Device.ObjectInstance = value; RaisePropertyChanged(); }
        }

        public List<InputViewModel> Inputs => SystemData.Inputs.Collection.Where(i => i.ParentDevice == Device).ToList();

        public List<OutputViewModel> Outputs => SystemData.Outputs.Collection.Where(o => o.ParentDevice == Device).ToList();

        /// <summary>The values the grids' lists offer.</summary>
        public Array ObjectTypes { get; } = Enum.GetValues(typeof(FrescoFileUtilities.FirmwareBACnetObjectType));
        public Array SubscriptionModes { get; } = Enum.GetValues(typeof(FrescoFileUtilities.BACnetSubscriptionMode));
        public Array Priorities { get; } = Enum.GetValues(typeof(FrescoFileUtilities.BACnetPriority));
        public Array OffTypes { get; } = Enum.GetValues(typeof(FrescoFileUtilities.BACnetOffType));
        public Array ControlAttributeTypes { get; } = Enum.GetValues(typeof(FrescoFileUtilities.BACnetMappedControlAttributeType));

        private IEnumerable<BACnetClientDeviceViewModel> OtherDevices => SystemData.HardwareNodes.GetListOfNodes(Constants.HardwareNodeType.BACnetBusDevice)
            .Select(n => n.DataObject).OfType<BACnetClientDeviceViewModel>().Where(d => d != Device);

        /// <summary>True when another BACnet device of the project has this instance.</summary>
        public bool IsInstanceTaken(uint instance) => OtherDevices.Any(d => d.ObjectInstance == instance);

        /// <summary>The lowest instance that no other BACnet device of the project has.</summary>
        public uint NewBACnetObjectInstance() => Extensions.NextUInts(x => !IsInstanceTaken(x)).First().Value;
    }
}
