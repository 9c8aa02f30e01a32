using PC_Config_Software.HardwareTree;
using PC_Config_Software.Utility;
using FrescoService.FirmwareInfo;
using PC_Config_Software.App;
using MethodBase = System.Reflection.MethodBase;

namespace PC_Config_Software.BinaryConverters.DalriRioInputs
{
    /// <summary>
    /// Picks the inputs-file converter from the file's version byte on read, and from the
    /// controller's info on write. Only the version 2 layout (DalriRioInputBinaryVer2a) is known.
    /// </summary>
    public static class DalriRioInputBinaryIO
    {
        public static bool ReadBinary(string pathAndFileName, HardwareNode clusterControllerNode, SystemDataModel systemData, InfoTxtModel infoTxt)
        {
            var versionNumber = FrescoFileUtilities.GetVersionNumber(pathAndFileName);
            switch (versionNumber)
            {
                // No inputs file: nothing to read.
                case -100:
                    return true;
                case 2:
                    return DalriRioInputBinaryVer2a.ReadBinary(pathAndFileName, clusterControllerNode, systemData);
                default:
                    ErrorHandler.ErrorMessage("Unsupported file version (" + versionNumber + "), can not read dalriRio input file", ErrorTypes.IncompatibleVersion, MethodBase.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Information);
                    return false;
            }
        }

        /// <summary>Returns the record count, or -1 if the version is unsupported.</summary>
        public static int WriteBinary(string pathAndFileName, HardwareNode clusterControllerNode, InfoTxtModel infoTxt, SystemDataModel systemData)
        {
            switch (infoTxt.DalriRioInputVersion)
            {
                // Firmware whose INFO.TXT names no inputs file gets none.
                case 0:
                    return 0;
                case 2:
                    return DalriRioInputBinaryVer2a.WriteBinary(pathAndFileName, clusterControllerNode,
                        FrescoFileUtilities.UnknownDataSize<DalriRioInputBinaryVer2a.FirmwareDalriRioInputsStruct>(infoTxt.DalriRioInputRecordSize), systemData);
                default:
                    ErrorHandler.ErrorMessage("Unsupported Firmware version (" + infoTxt.DalriRioInputVersion + "), can not write dalriRio input file", ErrorTypes.IncompatibleVersion, MethodBase.GetCurrentMethod().Name);
                    return -1;
            }
        }
    }
}
