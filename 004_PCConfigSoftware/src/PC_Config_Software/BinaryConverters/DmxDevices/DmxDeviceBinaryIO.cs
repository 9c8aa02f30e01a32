/*
 * Routes reading and writing of the Dmx.bin device file to a converter for one format. Reading
 * chooses the converter from the version number stored with the file. Writing chooses it from the
 * DMX file version in the info model. For format 2, both methods also compare the firmware version
 * with 109.0 to choose between the Ver2 and Ver2a layouts. Reading only checks that Dmx.bin
 * exists; the converters do all the file work.
 */
using System;
using System.IO;
using FrescoService.FirmwareInfo;
using PC_Config_Software.App;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Utility;

namespace PC_Config_Software.BinaryConverters.DmxDevices
{
    public static class DmxDeviceBinaryIO
    {
        #region Binary READ/WRITE

        public static bool ReadBinary(string path, HardwareNode clusterControllerNode,
           SystemDataModel systemData, InfoTxtModel infoTxt)
        {
            string binaryFile = Path.Combine(path, "Dmx.bin");
            // A missing Dmx.bin is not an error: nothing is read and the method returns true.
            if (File.Exists(binaryFile))
            {
                int binaryFileVersion = FrescoFileUtilities.GetVersionNumber(path, "Dmx.bin");
                switch (binaryFileVersion)
                {
                    // Version -100 is accepted without reading anything, so the method still
                    // returns true.
                    case -100:
                        break;
                    case 0:
                        DmxDeviceBinaryVer0.ReadBinary(path, clusterControllerNode, systemData);
                        break;
                    case 2:
                        // The firmware version chooses the layout: firmware 108.9 reads as Ver2,
                        // and 109.0 or later reads as Ver2a.
                        if (infoTxt.NumericFirmwareVersion < new Version("109.0"))
                        {
                            DmxDeviceBinaryVer2.ReadBinary(path, clusterControllerNode, systemData);
                        }
                        else
                        {
                            DmxDeviceBinaryVer2a.ReadBinary(path, clusterControllerNode, systemData);
                        }
                        break;
                    default:
                        ErrorHandler.ErrorMessage("Unsupported file version (" + binaryFileVersion + "), can not read dmx device file", ErrorTypes.IncompatibleVersion, System.Reflection.MethodBase.GetCurrentMethod().Name);
                        return false;
                }
            }
            // The readers' own bool results are not passed on, so every handled version ends here
            // with true.
            return true;
        }

        /// <summary>
        /// Returns the number of records written, or -1 when the file version is unsupported or the
        /// chosen writer fails.
        /// </summary>
        public static int WriteBinary(string path, HardwareNode clusterControllerNode, InfoTxtModel infoTxt,
            SystemDataModel systemData)
        {
            int numberDMXnodes = 0;
            int fileVersion = infoTxt.DMXFileVersion;
            switch (fileVersion)
            {
                case 0:
                // Versions 0 and 1 both use the Ver0 writer, which stamps the file with converter
                // version 0. Because the count starts at 0, a -1 from that writer passes straight
                // through.
                case 1:
                    numberDMXnodes += DmxDeviceBinaryVer0.WriteBinary(path, clusterControllerNode, systemData);
                    break;
                case 2:
                    if (infoTxt.NumericFirmwareVersion < new Version("109.0"))
                    {
                        return DmxDeviceBinaryVer2.WriteBinary(path, clusterControllerNode, FrescoFileUtilities.UnknownDataSize<DmxDeviceBinaryVer2.FirmwareDMXOutputStruct>(infoTxt.DMXFileRecordSize), systemData);
                    }
                    else
                    {
                        return DmxDeviceBinaryVer2a.WriteBinary(path, clusterControllerNode, FrescoFileUtilities.UnknownDataSize<DmxDeviceBinaryVer2a.FirmwareDMXOutputStruct>(infoTxt.DMXFileRecordSize), systemData);
                    }
                default:
                    ErrorHandler.ErrorMessage("Unsupported Firmware version (" + infoTxt.DMXFileVersion + "), can not write DMX device file", ErrorTypes.IncompatibleVersion, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return -1;
            }
            return numberDMXnodes;
        }

        #endregion Binary READ/WRITE
    }
}
