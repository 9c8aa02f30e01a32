using PC_Config_Software.App;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Utility;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Linq;
using FrescoService.FirmwareInfo;

namespace PC_Config_Software.BinaryConverters.Names
{
    /// <summary>
    /// Dispatches on the names file version. Reads go by the version stored in the file; writes go
    /// by the version in the info file.
    /// </summary>
    public static class NameBinaryIO
    {
        /// <summary>
        /// Read the data from the names.bin file and store it where the user can view/update it.  If there 
        /// is no names.bin file in the folder, this method does nothing and returns true.  User it called
        /// by the motor IO or load mod IO, because those modules control when we are supposed to read the
        /// data from the files.
        /// </summary>
        /// <param name="path">Path where the names.bin file exists</param>
        /// <param name="clusterControllerNode">Cluster node we will store the data to read</param>
        /// <param name="systemData">ref to where all the otehr hardware is store</param>
        /// <returns>false if there was an error reading the file</returns>
        public static bool ReadBinary(string path, HardwareNode clusterControllerNode, SystemDataModel systemData)
        {
            // A folder with no names.bin is not an error. Nothing is read and the method returns
            // true.
            if (File.Exists(Path.Combine(path, @"names.bin")))
            {
                int version = FrescoFileUtilities.GetVersionNumber(path, @"names.bin");
                // Only versions 0 and 2 have readers. Any other stored version, including 1, is
                // reported as incompatible and makes the method return false.
                switch (version)
                {
                    case 0:
                        // The reader's outcome is not checked. Only an unsupported version makes
                        // this method return false.
                        NameBinaryVer0.ReadBinary(path, clusterControllerNode, systemData);
                        break;
                    case 2:
                        NameBinaryVer2.ReadBinary(path, clusterControllerNode, systemData);
                        break;
                    default:
                        ErrorHandler.ErrorMessage($"Unsupported file version ({version}), can not read names file", ErrorTypes.IncompatibleVersion, MethodBase.GetCurrentMethod().Name);
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Save the names for all the controller, besides the cluster controller,  that our system has to a 
        /// names file.
        /// </summary>
        /// <param name="path">Folder the names file is suppose to go in</param>
        /// <param name="clusterControllerNode">Cluster node with the info for our system</param>
        /// <param name="mainDocument">For data about NodeNames</param>
        /// <returns> 0 on success, -1 on fail</returns>
        public static int SaveOtherControllerNamesToBinary(string path, HardwareNode clusterControllerNode, MainDocumentClass mainDocument, InfoTxtModel infoTxt)
        {
            // Starts at 0 and adds the writer's result, so the return value is whatever the
            // version writer returned.
            int successFlag = 0;

            // The version comes from the firmware's info file, so the file is written in the
            // layout the target firmware expects.
            switch (infoTxt.NamesFileVersion)
            {
                // Versions 0 and 1 share the version 0 writer.
                case (byte)Firmware.NamesFileVersion.NamesVersion0:
                case (byte)Firmware.NamesFileVersion.NamesVersion1:
                    successFlag += NameBinaryVer0.SaveOtherControllerNamesToBinary(path, clusterControllerNode, mainDocument);
                    break;
                case (byte)Firmware.NamesFileVersion.NamesVersion2:
                    // The version 2 record size is taken from the info file's NamesFileRecordSize
                    // rather than from the struct alone. This keeps each written record the size
                    // the firmware reports.
                    successFlag += NameBinaryVer2.SaveOtherControllerNamesToBinary(path, clusterControllerNode, mainDocument, FrescoFileUtilities.UnknownDataSize<NameBinaryVer2.FirmwareNameStruct>(infoTxt.NamesFileRecordSize));
                    break;
                // An unknown version writes nothing and returns -1.
                default:
                    ErrorHandler.ErrorMessage($"Unsupported Firmware version ({infoTxt.AstroFileVersion}), can not write names file", ErrorTypes.IncompatibleVersion, MethodBase.GetCurrentMethod().Name);
                    return -1;
            }

            return successFlag;
        }

        /// <summary>
        /// Save the global and local names to a names file.  Both are saved in the same file.
        /// </summary>
        /// <param name="path">Folder to save the names file</param>
        /// <param name="mainDocument">For the global name strings</param>
        /// <param name="infoTxt">For knowing which version to write</param>
        /// <returns>0 on success, -1 on fail</returns>
        public static int SaveGlobalNamesToBinary(string path, MainDocumentClass mainDocument, InfoTxtModel infoTxt)
        {
            // Same dispatch as the other-controller save. The result is 0 plus the writer's
            // result.
            int successFlag = 0;

            switch (infoTxt.NamesFileVersion)
            {
                case (byte)Firmware.NamesFileVersion.NamesVersion0:
                // Versions 0 and 1 share the version 0 writer.
                case (byte)Firmware.NamesFileVersion.NamesVersion1:
                    successFlag += NameBinaryVer0.SaveGlobalNamesToBinary(path, mainDocument);
                    break;
                case (byte)Firmware.NamesFileVersion.NamesVersion2:
                    // The record size comes from the info file, as in the other version 2 writers.
                    successFlag += NameBinaryVer2.SaveGlobalNamesToBinary(path, mainDocument, FrescoFileUtilities.UnknownDataSize<NameBinaryVer2.FirmwareNameStruct>(infoTxt.NamesFileRecordSize));
                    break;
                // An unknown version writes nothing and returns -1.
                default:
                    ErrorHandler.ErrorMessage($"Unsupported Firmware version ({infoTxt.AstroFileVersion}), can not write names file", ErrorTypes.IncompatibleVersion, MethodBase.GetCurrentMethod().Name);
                    return -1;
            }

            return successFlag;
        }

        /// <summary>
        /// Save the names for our cluster controller in a binary file named names.bin.
        /// </summary>
        /// <param name="path">Folder to save the file</param>
        /// <param name="clusterControllerNode">ClusterController node so we can get our local names</param>
        /// <returns>0 on success, -1 on fail</returns>
        public static int SaveLocalNamesToBinary(string path, HardwareNode clusterControllerNode, InfoTxtModel infoTxt, SystemDataModel systemData)
        {
            // Same dispatch as the other save methods. The result is 0 plus the writer's result.
            int successFlag = 0;

            switch (infoTxt.NamesFileVersion)
            {
                case (byte)Firmware.NamesFileVersion.NamesVersion0:
                case (byte)Firmware.NamesFileVersion.NamesVersion1:
                    // Versions 0 and 1 share the version 0 writer. It takes systemData along with
                    // the cluster node.
                    successFlag += NameBinaryVer0.SaveLocalNamesToBinary(path, clusterControllerNode, systemData);
                    break;
                case (byte)Firmware.NamesFileVersion.NamesVersion2:
                    // The version 2 writer takes the record size from the info file before
                    // systemData. Keep this argument order if the signature changes.
                    successFlag += NameBinaryVer2.SaveLocalNamesToBinary(path, clusterControllerNode, FrescoFileUtilities.UnknownDataSize<NameBinaryVer2.FirmwareNameStruct>(infoTxt.NamesFileRecordSize), systemData);
                    break;
                // An unknown version writes nothing and returns -1.
                default:
                    ErrorHandler.ErrorMessage($"Unsupported Firmware version ({infoTxt.AstroFileVersion}), can not write names file", ErrorTypes.IncompatibleVersion, MethodBase.GetCurrentMethod().Name);
                    return -1;
            }

            return successFlag;
        }
    }
}
