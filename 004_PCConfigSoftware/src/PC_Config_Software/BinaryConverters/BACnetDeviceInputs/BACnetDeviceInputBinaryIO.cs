/*
 * Reads and writes the BACnet device inputs file by picking a layout from a version number and
 * handing the work to BACnetDeviceInputBinaryVer2, the one layout handled; reading takes the
 * number from the file itself, writing takes it from the controller's InfoTxtModel.
 */
using System.Reflection;
using FrescoService.FirmwareInfo;
using PC_Config_Software.App;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Utility;

namespace PC_Config_Software.BinaryConverters.BACnetDeviceInputs
{
	/// <summary>
	/// Picks the BACnet device inputs converter (Local\bacin.bin): the file's version byte on read,
	/// the controller's info on write. Only version 2 has a layout.
	/// </summary>
	public static class BACnetDeviceInputBinaryIO
	{
		public static bool ReadBinary(string pathAndFileName, HardwareNode clusterControllerNode, SystemDataModel systemData, InfoTxtModel infoTxt)
		{
			var versionNumber = FrescoFileUtilities.GetVersionNumber(pathAndFileName);
			switch (versionNumber)
			{
				// Treated as a successful read with nothing loaded.
				case -100:
					return true;
				case 2:
					return BACnetDeviceInputBinaryVer2.ReadBinary(pathAndFileName, clusterControllerNode, systemData);
				default:
					ErrorHandler.ErrorMessage("Unsupported file version (" + versionNumber + "), can not read BACnet input file", ErrorTypes.IncompatibleVersion, MethodBase.GetCurrentMethod().Name);
					return false;
			}
		}

		public static int WriteBinary(string pathAndFileName, HardwareNode clusterControllerNode, InfoTxtModel infoTxt, SystemDataModel systemData)
		{
			switch (infoTxt.BACnetDeviceInputFileVersion)
			{
				// Firmware without the file (no BACNET_INPUTS line) gets none.
				case 0:
					return 0;
				case 2:
					// The controller's reported record size goes through UnknownDataSize against
					// the Ver2 struct, and the writer gets that result, not the raw size.
					return BACnetDeviceInputBinaryVer2.WriteBinary(pathAndFileName, clusterControllerNode,
						FrescoFileUtilities.UnknownDataSize<BACnetDeviceInputBinaryVer2.FirmwareBACnetDeviceInputsStruct>(infoTxt.BACnetDeviceInputFileRecordSize), systemData);
				default:
					// -1 sets an unknown version apart from 0, which only means that no file is
					// written.
					ErrorHandler.ErrorMessage("Unsupported Firmware version (" + infoTxt.BACnetDeviceInputFileVersion + "), can not write BACnet input file", ErrorTypes.IncompatibleVersion, MethodBase.GetCurrentMethod().Name);
					return -1;
			}
		}
	}
}
