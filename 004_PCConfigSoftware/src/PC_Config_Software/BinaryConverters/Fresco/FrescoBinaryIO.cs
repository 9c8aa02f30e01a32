/*
 * Reads and writes a controller's Settings.bin by handing the work to a converter chosen by
 * version. Reading takes the version number stored in the file and, for version 2, narrows the
 * choice by the firmware version in infoTxt. Writing instead takes infoTxt.SettingsFileVersion, so
 * the two choices come from different sources. After the settings file, writing also produces
 * nOutputs.bin and nInputs.bin in the same folder and adds up the counts the writers return.
 */
using System;
using System.IO;
using PC_Config_Software.App;
using PC_Config_Software.BinaryConverters.DalriRioInputs;
using PC_Config_Software.BinaryConverters.DalriRioOutputs;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Utility;
using System.Diagnostics;
using System.Reflection;

using FrescoService.FirmwareInfo;

namespace PC_Config_Software.BinaryConverters.Fresco {
    public static class FrescoBinaryIO {
        public const string FrescoFileName = "Settings.bin";

        /// <summary>
        /// Returns the node built by the chosen reader, or null for an unsupported version.
        /// clusterControllerNode is passed by ref so the reader can set it. Version 1 has no case
        /// here, so it is reported as unsupported.
        /// </summary>
        public static HardwareNode ReadBinary(string path, ref HardwareNode clusterControllerNode, SystemDataModel systemData, bool displayError, InfoTxtModel infoTxt, bool addNodeToTree = true)
        {
            var versionNumber = FrescoFileUtilities.GetVersionNumber(path, FrescoFileName);
            HardwareNode hardwareNode;

            switch (versionNumber) {
                case 0:
                    hardwareNode = FrescoBinaryVer0.ReadBinary(path, ref clusterControllerNode, systemData, displayError, addNodeToTree);
                    break;
                case 2:
                    // Version 2 files are split three ways by firmware version. For example, 109.9
                    // uses Ver2_109 and 110.5 uses Ver2a_110, while 111.0 or later uses Ver2b_111,
                    // the only reader that is also given the firmware version.
                    if (infoTxt.NumericFirmwareVersion < new Version("110.0"))
                        hardwareNode = FrescoBinaryVer2_109.ReadBinary(path, ref clusterControllerNode, systemData, displayError, addNodeToTree);
                    else if (infoTxt.NumericFirmwareVersion < new Version("111.0"))
                        hardwareNode = FrescoBinaryVer2a_110.ReadBinary(path, ref clusterControllerNode, systemData, displayError, addNodeToTree);
                    else
                        hardwareNode = FrescoBinaryVer2b_111.ReadBinary(path, ref clusterControllerNode, systemData, infoTxt.NumericFirmwareVersion, displayError, addNodeToTree);
                    break;
                default:
                    ErrorHandler.ErrorMessage("Unsupported file version (" + versionNumber + "), can not read Fresco Controller file", ErrorTypes.IncompatibleVersion, System.Reflection.MethodBase.GetCurrentMethod().Name, null, TraceEventType.Information);
                    return null;
            }
            return hardwareNode;
        }

        public static int WriteBinary(string path, HardwareNode controllerNode, InfoTxtModel infoTxt, SystemDataModel systemData)
        {
            var modified = 0;
            // Versions 0 and 1 both use the Ver0 writer. For version 2 the record size from
            // infoTxt goes through UnknownDataSize with the struct type of the writer picked by
            // the same firmware thresholds as ReadBinary.
            switch (infoTxt.SettingsFileVersion) {
                case 0:
                case 1:
                    modified += FrescoBinaryVer0.WriteBinary(path, controllerNode);
                    break;
                case 2:
                    if (infoTxt.NumericFirmwareVersion < new Version("110.0"))
                         modified += FrescoBinaryVer2_109.WriteBinary(path, controllerNode, FrescoFileUtilities.UnknownDataSize<FrescoBinaryVer2_109.FirmwareSettingsStruct>(infoTxt.SettingsFileRecordSize));
                    
                    else if (infoTxt.NumericFirmwareVersion < new Version("111.0"))
                        modified += FrescoBinaryVer2a_110.WriteBinary(path, controllerNode, FrescoFileUtilities.UnknownDataSize<FrescoBinaryVer2a_110.FirmwareSettingsStruct>(infoTxt.SettingsFileRecordSize));
                    else
                    {
                        modified += FrescoBinaryVer2b_111.WriteBinary(path, controllerNode, FrescoFileUtilities.UnknownDataSize<FrescoBinaryVer2b_111.FirmwareSettingsStruct>(infoTxt.SettingsFileRecordSize));
                        DalriRioInputBinaryIO.WriteBinary(Path.Combine(path, "nInputs.bin"), controllerNode, infoTxt, systemData);
                    }
                    break;
                default:
                    // This message reports DalriRioOutputVersion, although the switch is on
                    // SettingsFileVersion.
                    ErrorHandler.ErrorMessage("Unsupported Firmware version (" + infoTxt.DalriRioOutputVersion + "), can not write dalriRio device file", ErrorTypes.IncompatibleVersion, MethodBase.GetCurrentMethod().Name);
                    // An unsupported version stops here, so neither nOutputs.bin nor nInputs.bin
                    // is written.
                    return -1;
            }
            modified += DalriRioOutputBinaryIO.WriteBinary(Path.Combine(path, "nOutputs.bin"), controllerNode, infoTxt, systemData);
            modified += DalriRioInputBinaryIO.WriteBinary(Path.Combine(path, "nInputs.bin"), controllerNode, infoTxt, systemData);
            return modified;
        }
    }
}
