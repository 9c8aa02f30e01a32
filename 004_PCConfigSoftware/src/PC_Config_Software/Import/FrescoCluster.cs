using System.IO;
using System.Xml;
using FrescoService.FirmwareInfo;
using PC_Config_Software.App;
using PC_Config_Software.BinaryConverters.ADR;
using PC_Config_Software.BinaryConverters.Astro;
using PC_Config_Software.BinaryConverters.BACNet;
using PC_Config_Software.BinaryConverters.BACnetDeviceInputs;
using PC_Config_Software.BinaryConverters.BACnetDeviceOutputs;
using PC_Config_Software.BinaryConverters.BACnetDevices;
using PC_Config_Software.BinaryConverters.DalriRioDevices;
using PC_Config_Software.BinaryConverters.DalriRioInputs;
using PC_Config_Software.BinaryConverters.DalriRioOutputs;
using PC_Config_Software.BinaryConverters.DmxDevices;
using PC_Config_Software.BinaryConverters.Fresco;
using PC_Config_Software.BinaryConverters.Names;
using PC_Config_Software.BinaryConverters.NetworkedControllers;
using PC_Config_Software.BinaryConverters.UserAccounts;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.ViewModel;

namespace PC_Config_Software.Import
{
    /// <summary>
    /// Reads a controller's cluster as BinaryFileExport.SaveFrescoCluster wrote it (Bin\Local), and
    /// the other controllers of its network (Bin\ZENROTRO\C&lt;id&gt;).
    /// </summary>
    public static class FrescoCluster
    {
        /// <summary>
        /// Reads the cluster's settings into clusterControllerNode (added to the tree), then the
        /// files of its devices, inputs, outputs, names, BACnet, ADR and scripts. The serial number
        /// given (a drive's INFO.TXT's, or the discovered controller's), if any, is the controller's
        /// serial address. False when the settings file cannot be read.
        /// </summary>
        public static bool ReadFrescoCluster(ref HardwareNode clusterControllerNode, SystemDataModel systemData, InfoTxtModel infoTxt,
            string localPath, bool displayError, uint serialNumber)
        {
            if (FrescoBinaryIO.ReadBinary(localPath, ref clusterControllerNode, systemData, displayError, infoTxt) == null)
                return false;
            if (serialNumber != uint.MaxValue)
                ((ComponentViewModel)clusterControllerNode.DataObject).SerialAddress = serialNumber;

            // The other files are optional: a missing or unreadable one is reported by its reader.
            UserAccountBinaryIO.ReadBinary(localPath, clusterControllerNode);
            AstroBinaryIO.ReadBinary(localPath, clusterControllerNode);
            DalriRioDeviceBinaryIO.ReadBinary(localPath, clusterControllerNode, systemData, infoTxt.NumericFirmwareVersion);
            DalriRioOutputBinaryIO.ReadBinary(Path.Combine(localPath, "nOutputs.bin"), clusterControllerNode, systemData, infoTxt);
            DalriRioInputBinaryIO.ReadBinary(Path.Combine(localPath, "nInputs.bin"), clusterControllerNode, systemData, infoTxt);
            DmxDeviceBinaryIO.ReadBinary(localPath, clusterControllerNode, systemData, infoTxt);
            BACnetDeviceBinaryIO.ReadBinary(localPath, clusterControllerNode, systemData);
            BACnetDeviceInputBinaryIO.ReadBinary(Path.Combine(localPath, "bacin.bin"), clusterControllerNode, systemData, infoTxt);
            BACnetDeviceOutputBinaryIO.ReadBinary(Path.Combine(localPath, "bacout.bin"), clusterControllerNode, systemData, infoTxt);
            NameBinaryIO.ReadBinary(localPath, clusterControllerNode, systemData);
            BACNetBinaryIO.ReadBinary(localPath, clusterControllerNode, systemData, infoTxt);
            ADRBinaryIO.ReadBinary(localPath, clusterControllerNode, systemData);
            if (File.Exists(Path.Combine(localPath, "Scripts.xml")))
            {
                var scripts = new XmlDocument();
                scripts.Load(Path.Combine(localPath, "Scripts.xml"));
                systemData.ScriptVM.LoadFromXml(scripts.DocumentElement);
            }
            return true;
        }

        /// <summary>
        /// Reads one other controller of the cluster's network (an AVI controller or a button
        /// station) from its folder, with its names.
        /// </summary>
        public static void ReadOtherControllers(HardwareNode clusterControllerNode, SystemDataModel systemData, string directory, InfoTxtModel infoTxt)
        {
            var node = NetworkedControllersBinaryIO.ReadBinary(directory, clusterControllerNode, systemData, infoTxt);
            if (node != null)
                NameBinaryIO.ReadBinary(directory, node, systemData);
        }
    }
}
