using PC_Config_Software.App;
using PC_Config_Software.HardwareTree;

namespace PC_Config_Software.Import
{
    /// <summary>
    /// What the loaders of a controller's binary files share: the project read into, and the node of
    /// the controller whose cluster (Bin\Local) was read, under which the other controllers go.
    /// </summary>
    public class BinaryFileImport
    {
        protected HardwareNode clusterControllerNode;

        protected SystemDataModel SystemData { get; set; }
    }
}
