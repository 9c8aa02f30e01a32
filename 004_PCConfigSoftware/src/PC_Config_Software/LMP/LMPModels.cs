using PC_Config_Software.HardwareModels;
using PC_Config_Software.Utility;
using PC_Config_Software.ViewModel;

namespace PC_Config_Software.LMP
{
    /// <summary>An LMP panel controller.</summary>
    public class LMPPanelModel : ControllerModel
    {
        public LMPPanelModel()
        {
            HardwareType = Constants.HardwareNodeType.LMPPanelController;
            Bus = Constants.BusTypes.LMP;
        }
    }

    /// <summary>A module in a slot of an LMP panel.</summary>
    public class LMPModuleModel : ComponentViewModel
    {
        public LMPModuleModel()
        {
            HardwareType = Constants.HardwareNodeType.LMPModule;
            Bus = Constants.BusTypes.LMP;
        }

        /// <summary>True once the module has been put in a slot of the panel.</summary>
        public bool ModuleSlotAssigned { get; set; }
    }
}
