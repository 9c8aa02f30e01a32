/*
 * Routes the dalriRio device file, nDevices.bin, to the converter class for its format version and
 * passes back what that converter reports. Reading takes the version number that
 * FrescoFileUtilities finds for nDevices.bin under the given path. Writing takes the version from
 * infoTxt instead. For format version 2, both directions also choose among three record layouts by
 * firmware version: below 108.0, below 112.0, or anything higher. ReadBinary only reports whether
 * a converter was found for the version. WriteBinary returns the chosen converter's record count,
 * or -1.
 */
using System;
using FrescoService.FirmwareInfo;
using JetBrains.Annotations;
using NLog;
using PC_Config_Software.App;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Utility;

namespace PC_Config_Software.BinaryConverters.DalriRioDevices
{
    public static class DalriRioDeviceBinaryIO
    {
        public static bool ReadBinary(string path, HardwareNode clusterControllerNode, SystemDataModel systemData, Version version)
        {
            // The version comes from the file on disk, so reading follows whatever format was last
            // written there, whatever firmware is targeted.
            var ver = FrescoFileUtilities.GetVersionNumber(path, "nDevices.bin");
            switch (ver)
            {
                case 0:
                    DalriRioDeviceBinaryVer0.ReadBinary(path, clusterControllerNode, systemData);
                    break;
                case 1:
                    DalriRioDeviceBinaryVer1.ReadBinary(path, clusterControllerNode, systemData);
                    break;
                case 2:
                    // The firmware version picks the layout. For example, 107.9 uses Ver2a, 110.5
                    // uses Ver2, and 112.0 or anything above uses Ver2b.
                    if (version < new Version("108.0"))
                    {
                        DalriRioDeviceBinaryVer2a.ReadBinary(path, clusterControllerNode, systemData);
                    }
                    else if (version < new Version("112.0"))
                    {
                        DalriRioDeviceBinaryVer2.ReadBinary(path, clusterControllerNode, systemData);
                    }
                    else
                    {
                        DalriRioDeviceBinaryVer2b.ReadBinary(path, clusterControllerNode, systemData);
                    }
                    break;
                default:
                    return false;
            }
            // True only means a converter handled the version; the bool returned by the chosen
            // ReadBinary is not passed on.
            return true;
        }

        public static int WriteBinary(string path, HardwareNode clusterControllerNode, InfoTxtModel infoTxt)
        {
            // The result is whatever the chosen converter returns: its record count, 0 when it
            // wrote nothing, or its own -1 on an IO error.
            int result = 0;
            switch (infoTxt.DalriRioDeviceVersion)
            {
                case 0:
                    result += DalriRioDeviceBinaryVer0.WriteBinary(path, clusterControllerNode);
                    break;

                case 1:
                    result += DalriRioDeviceBinaryVer1.WriteBinary(path, clusterControllerNode);
                    break;

                case 2:
                    if (infoTxt.NumericFirmwareVersion < new Version("108.0"))
                    {
                        // The third argument comes from the record size in infoTxt together with
                        // the struct layout of the writer chosen for this firmware range; the same
                        // pattern repeats for the other two ranges.
                        result += DalriRioDeviceBinaryVer2a.WriteBinary(path, clusterControllerNode, FrescoFileUtilities.UnknownDataSize<DalriRioDeviceBinaryVer2a.FirmwareDalriRioDevicesStruct>(infoTxt.DalriRioDeviceRecordSize));
                    }
                    else if (infoTxt.NumericFirmwareVersion < new Version("112.0"))
                    {
                        result += DalriRioDeviceBinaryVer2.WriteBinary(path, clusterControllerNode, FrescoFileUtilities.UnknownDataSize<DalriRioDeviceBinaryVer2.FirmwareDalriRioDevicesStruct>(infoTxt.DalriRioDeviceRecordSize));
                    }
                    else
                    {
                        result += DalriRioDeviceBinaryVer2b.WriteBinary(path, clusterControllerNode, FrescoFileUtilities.UnknownDataSize<DalriRioDeviceBinaryVer2b.FirmwareDalriRioDevicesStruct>(infoTxt.DalriRioDeviceRecordSize));
                    }
                    break;

                default:
                    // An unsupported version logs the error and returns -1, the same value a
                    // converter returns on an IO failure, so callers cannot tell the two cases
                    // apart.
                    ErrorHandler.ErrorMessage("Unsupported Firmware version (" + infoTxt.DalriRioDeviceVersion + "), can not write dalriRio device file", ErrorTypes.IncompatibleVersion,
                        System.Reflection.MethodBase.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Error);
                    return -1;
            }
            return result;
        }
    }
}
