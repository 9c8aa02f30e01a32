/*
 * Checks every ZENROTROController in the hardware tree for dalriRio devices whose device id is
 * above 127. For each dalriRio bus directly under a controller, the code walks the bus subtree to
 * collect non-virtual devices. Each device with an out-of-range id yields a critical error. That
 * error's fix replaces the device id with the first value from NextInts that the hardware tree's
 * uniqueness check accepts for that device.
 */
using System.Collections.Generic;
using PC_Config_Software.App;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Utility;
using static PC_Config_Software.Utility.Constants;
using PC_Config_Software.Validation.ViewModel;

namespace PC_Config_Software.Validation
{
    public static class ValidateDalriRioDeviceID
    {
        public static IEnumerable<ValidateErrorViewModel> Check(SystemDataModel systemData)
        {
            var result = systemData.HardwareNodes.Collection
                .Descendants()
                .Filter(x => x.DataObject.HardwareType == HardwareNodeType.ZENROTROController)
                .Bind(x => Check(x, systemData));
            return result;
        }
        
        public static IEnumerable<ValidateErrorViewModel> Check(HardwareNode node, SystemDataModel systemData)
        {
            // Only buses directly under the controller are examined; devices are then collected
            // from the whole subtree of each dalriRio bus.
            if (node.DataObject.HardwareType == HardwareNodeType.ZENROTROController)
                foreach (HardwareNode hm in node.Nodes)
                {
                    // A bus child that is not dalriRio, or any child that is not a bus, is
                    // skipped, so devices on other bus types are never range-checked.
                    if (hm.DataObject.HardwareType == HardwareNodeType.Bus &&
                        hm.DataObject.Bus == BusTypes.dalriRio)
                        foreach (var vm in ValidateDeviceId(hm, systemData))
                        {
                            yield return vm;
                        }
                }
        }

        /// <summary>
        /// Depth-first walk that adds the node itself when it qualifies and then recurses into
        /// every child; each child must be a HardwareNode or the cast throws.
        /// </summary>
        private static void BuildListOfDalriRioDevices(HardwareNode node, List<HardwareNode> dalririoDevices)
        {
            // Virtual dalriRio devices are left out, so their ids are never range-checked here.
            if (node.DataObject.HardwareType == HardwareNodeType.DalriRioDevice &&
                !node.DataObject.IsVirtual)
                dalririoDevices.Add(node);

            foreach (var n in node.Nodes)
            {
                BuildListOfDalriRioDevices((HardwareNode) n, dalririoDevices);
            }
        }

        private static IEnumerable<ValidateErrorViewModel> ValidateDeviceId(
            HardwareNode node, SystemDataModel systemData)
        {
            // Make a list of all of the dalririo devices on this dalriRio bus
            var dalririoDevices = new List<HardwareNode>();
            BuildListOfDalriRioDevices(node, dalririoDevices);

            // Any devices with invalid device ids should be fixed
            for (int i = 0; i < dalririoDevices.Count; i++)
            {
                // Ids up to and including 127 pass; an id of 128 or more is reported.
                if (dalririoDevices[i].DataObject.DeviceId > 127)
                {
                    // Copying into a local gives each fix its own device. The lambda runs after
                    // the loop ends, when i equals Count, so capturing i would index past the end
                    // of the list.
                    var device = dalririoDevices[i];
                    // Invalid dalriRio device ID error handling event
                    yield return new ValidateErrorViewModel(
                        ValidationErrorType.DalriRioDeviceIdOverMax,
                        ValidationErrorSeverity.Critical,
                        dalririoDevices[i].DataObject.HotelNumber + " " + dalririoDevices[i].DataObject.DeviceName,
                        "The dalriRio device id is outside the range allowed for Fresco dalriRio devices",
                        () => device.DataObject.DeviceId =
                                Extensions.NextInts(x => systemData.HardwareNodes.CheckDeviceIdUniqueness(x, device), 2, true, 127)
                                    .Head().Value);
                }
            }
        }
    }
}
