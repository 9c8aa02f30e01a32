/*
 * Checks whether rowInput is a different daylight input, with the same control type as ivm, that
 * already targets object id. Identity is the full network, controller, bus, device and input-index
 * tuple.
 */
using NLog;
using System.Windows.Forms;
using PC_Config_Software.App;
using FrescoUI.Utility;
using PC_Config_Software.CustomControls;
using PC_Config_Software.Inputs.ViewModel;
using PC_Config_Software.Utility;
using static PC_Config_Software.Utility.FrescoFileUtilities;

namespace PC_Config_Software.Inputs
{
    public partial class InputGridViewControl : UserControl
    {
        private static Logger Log { get; } = LogManager.GetCurrentClassLogger();


        /// <summary>
        /// Returns true only when three things hold: rowInput is not the same input as ivm, it is a
        /// dalriRioDaylight input with ivm's ControlType, and its ObjectId equals id.
        /// </summary>
        internal static bool IsOtherDaylightInputForObject(InputViewModel rowInput, InputViewModel ivm, uint id) => !((rowInput.NetworkId == ivm.NetworkId) && (rowInput.ControllerId == ivm.ControllerId) && (rowInput.Bus == ivm.Bus) && (rowInput.DeviceId == ivm.DeviceId) && (rowInput.InputIndex == ivm.InputIndex)) && ((rowInput.SwitchType == FirmwareInputType.dalriRioDaylight) && (rowInput.ControlType == ivm.ControlType)) && (rowInput.ObjectId == id);
    }
}
