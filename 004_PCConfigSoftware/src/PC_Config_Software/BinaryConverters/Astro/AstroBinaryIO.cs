/*
 * Picks the versioned converter that reads or writes the controller's astronomic file Astro.bin.
 * Reading follows the version number found in the existing file, while writing follows the astro
 * file version given in the info text model. Unsupported versions are reported through
 * ErrorHandler and return a failure value.
 */
using PC_Config_Software.HardwareTree;
using FrescoService.FirmwareInfo;
using PC_Config_Software.Utility;
using System.Diagnostics;
using System.IO;
using static PC_Config_Software.Utility.FrescoFileUtilities;

namespace PC_Config_Software.BinaryConverters.Astro
{
    // ReSharper disable once InconsistentNaming
    public static class AstroBinaryIO
    {
        /// <summary>
        /// A missing Astro.bin is not an error: the method returns true and leaves the node's data
        /// unchanged. Only versions 0 and 2 have a reader; any other value, including 1, goes to
        /// the default branch.
        /// </summary>
        public static bool ReadBinary(string path, HardwareNode clusterControllerNode)
        {
            if (File.Exists(Path.Combine(path, "Astro.bin")))
            {
                var fileVersion = GetVersionNumber(path, "Astro.bin");
                switch (fileVersion)
                {
                    case 0:
                        AstroBinaryVer0.ReadBinary(path, clusterControllerNode);
                        break;

                    case 2:
                        AstroBinaryVer2.ReadBinary(path, clusterControllerNode);
                        break;

                    default:
                        ErrorHandler.ErrorMessage($"Unsupported file version ({fileVersion}), can not read astronomic file",
                            ErrorTypes.IncompatibleVersion, System.Reflection.MethodBase.GetCurrentMethod().Name, eventType: TraceEventType.Error);
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the converter's record count, or -1 for an unsupported version; the converter
        /// can also return -1 itself.
        /// </summary>
        public static int WriteBinary(string path, HardwareNode clusterControllerNode, InfoTxtModel infoTxt)
        {
            var itemsWritten = 0;

            switch (infoTxt.AstroFileVersion)
            {
                case 0:
                // Versions 0 and 1 share the version 0 layout, and that writer puts version byte 0
                // at the start of the file.
                case 1:
                    itemsWritten += AstroBinaryVer0.WriteBinary(path, clusterControllerNode);
                    break;

                case 2:
                    // UnknownDataSize derives the number of extra bytes per record from the record
                    // size in the info text.
                    itemsWritten += AstroBinaryVer2.WriteBinary(path, clusterControllerNode,
                        UnknownDataSize<AstroBinaryVer2.FirmwareAstroStruct>(infoTxt.AstroFileRecordSize));
                    break;

                default:
                    ErrorHandler.ErrorMessage(
                        $"Unsupported Firmware version ({infoTxt.AstroFileVersion}), can not write astronomic file",
                        ErrorTypes.IncompatibleVersion, System.Reflection.MethodBase.GetCurrentMethod().Name, eventType: TraceEventType.Error);
                    return -1;
            }

            return itemsWritten;
        }
    }
}
