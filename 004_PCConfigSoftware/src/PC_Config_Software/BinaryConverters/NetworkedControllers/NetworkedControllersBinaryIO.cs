using System.IO;
using System.Linq;
using System.Reflection;

using FrescoService.FirmwareInfo;

using PC_Config_Software.App;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Utility;

namespace PC_Config_Software.BinaryConverters.NetworkedControllers
{
    /// <summary>
    /// A class used to read and write networked controller binary files.
    /// </summary>
    public static class NetworkedControllersBinaryIO
    {
        #region Constants

        /// <summary>
        /// The filename for the Networked Controllers file
        /// </summary>
        public const string NetworkedControllersFileName = "Settings.bin";

        #endregion

        #region Binary file read

        /// <summary>
        /// Reads binary Networked Controllers data from a file.
        /// </summary>
        /// <param name="path">The path to the Networked Controllers file.</param>
        /// <param name="clusterControllerNode">The cluster controller node that the networked node is attached to.</param>
        /// <param name="systemData">The system data container.</param>
        /// <param name="infoTxt">The information file that was read from the network controller</param>
        /// <returns>The hardware node that represents the Networked Controller read from the input file.</returns>
        public static HardwareNode ReadBinary(string path, HardwareNode clusterControllerNode, SystemDataModel systemData, InfoTxtModel infoTxt)
        {
            // Get the version of the Networked Controller file to determine what version converter to use.
            var version = FrescoFileUtilities.GetVersionNumber(path, NetworkedControllersBinaryIO.NetworkedControllersFileName);

            // Only one of the two layout readers runs; which one is chosen by the version byte at
            // the start of the settings file.
            HardwareNode newNode;

            // Versions 0, 1 and 2 are the only readable layouts. Anything else is
            // reported and no node is returned.
            switch (version)
            {
                case 0:
                case 1:
                    newNode = NetworkedControllersBinaryVer0.ReadBinary(path, clusterControllerNode, systemData);
                    break;

                case 2:
                    newNode = NetworkedControllersBinaryVer2.ReadBinary(path, clusterControllerNode, systemData);
                    break;

                // Logged at Information level rather than Error, so an unreadable version is
                // reported but processing of the caller goes on with a null node.
                default:
                    ErrorHandler.ErrorMessage("Unsupported file version (" + version + "), can not read Networked Controller file", ErrorTypes.IncompatibleVersion, MethodInfo.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Information);
                    return null;
            }

            // The output and input files hang their entries off the node built from the settings
            // file. When no settings record produced a node, neither file is read, even if it
            // exists.
            if (newNode != null)
            {
                // dalriRio output file support
                DalriRioOutputs.DalriRioOutputBinaryIO.ReadBinary(Path.Combine(path, "Outputs.bin"), newNode, systemData, infoTxt);

                // dalriRio input file support
                DalriRioInputs.DalriRioInputBinaryIO.ReadBinary(Path.Combine(path, "Inputs.bin"), newNode, systemData, infoTxt);
            }

            // Null when the settings file is missing, empty, of another version, or when no record
            // produced a node.
            return newNode;
        }

        #endregion

        #region Binary file write

        /// <summary>
        /// Write the binary configuration file.
        /// </summary>
        /// <param name="path">Path to the configuration file.</param>
        /// <param name="controllerNode">The HardwareNode with the configuration data to be written.</param>
        /// <param name="infoTxt">File version, used to determine if the firmware file should be written.</param>
        /// <param name="systemData">The system data model.</param>
        /// <returns>The number of devices in the binary file, -1 for an error.</returns>
        public static int WriteBinary(string path, HardwareNode controllerNode, InfoTxtModel infoTxt, SystemDataModel systemData)
        {
            // Running total of entries written to the settings, outputs and inputs files.
            var devicesWritten = 0;

            // The layout to write comes from the firmware's info file, not from the layout the
            // settings were read in. This lets a project be saved in whichever layout the attached
            // controller expects.
            var fileVersion = infoTxt.ControllersFileVersion;
            switch (fileVersion)
            {
                // Layouts 0 and 1 share the same record format, so both are written by the version
                // 0 writer.
                case 0:
                case 1:
                    devicesWritten += NetworkedControllersBinaryVer0.WriteBinary(path, controllerNode);
                    break;

                case 2:
                    // The extra size is the part of each firmware record beyond the known fields
                    // of the version 2 structure. Undefined data kept from a read is written back
                    // into that space so the firmware's extra bytes survive a round trip.
                    devicesWritten += NetworkedControllersBinaryVer2.WriteBinary(path, controllerNode, FrescoFileUtilities.UnknownDataSize<NetworkedControllersBinaryVer2.FirmwareNetworkedControllerStruct>(infoTxt.ControllersRecordSize));
                    break;

                // Nothing has been written when this branch is taken, so no settings, outputs or
                // inputs file is touched.
                default:
                    ErrorHandler.ErrorMessage("Unsupported Firmware version (" + infoTxt.DalriRioOutputVersion + "), can not write dalriRio device file", ErrorTypes.IncompatibleVersion, MethodInfo.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Error);
                    return -1;
            }

            // Write the dalriRio outputs file
            devicesWritten += DalriRioOutputs.DalriRioOutputBinaryIO.WriteBinary(Path.Combine(path, "Outputs.bin"), 
                                                                             controllerNode, 
                                                                             infoTxt, 
                                                                             systemData);

            // Write the dalriRio inputs file
            devicesWritten += DalriRioInputs.DalriRioInputBinaryIO.WriteBinary(Path.Combine(path, "Inputs.bin"), 
                                                                           controllerNode, 
                                                                           infoTxt, 
                                                                           systemData);

            // The sum of the three writers' counts.
            return devicesWritten;
        }

        #endregion
    }
}
