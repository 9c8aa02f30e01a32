/*
 * Routes reading and writing of the dalriRio output file to a versioned converter. Reading picks
 * the converter from the version number stored in the file, while writing picks it from the output
 * version in the info model. In both directions, version 2 is split further by the numeric
 * firmware version. Unsupported versions are reported through the error handler and give false on
 * read or -1 on write.
 */
using System;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Utility;
using System.Reflection;
using FrescoService.FirmwareInfo;
using PC_Config_Software.App;
using MethodBase = System.Reflection.MethodBase;

namespace PC_Config_Software.BinaryConverters.DalriRioOutputs
{
	public static class DalriRioOutputBinaryIO
	{
		public static bool ReadBinary(string pathAndFileName, HardwareNode clusterControllerNode, SystemDataModel systemData, InfoTxtModel infoTxt)
		{
			var versionNumber = FrescoFileUtilities.GetVersionNumber(pathAndFileName);
			switch (versionNumber)
			{
				case 0:
					return DalriRioOutputBinaryVer0.ReadBinary(pathAndFileName, clusterControllerNode, systemData);
				case 1:
					return DalriRioOutputBinaryVer1.ReadBinary(pathAndFileName, clusterControllerNode, systemData);
				case 2:
					// Version 2 is resolved by firmware: below 111.0 uses Ver2, from 111.0 up to
					// but not including 112.0 uses Ver2a, and 112.0 or later falls through to the
					// Ver3 layout; for example, firmware 111.5 reads with Ver2a.
					if (infoTxt.NumericFirmwareVersion < new Version("111.0"))
					{
						return DalriRioOutputBinaryVer2.ReadBinary(pathAndFileName, clusterControllerNode, systemData);
					}

					if (infoTxt.NumericFirmwareVersion >= new Version("111.0") && infoTxt.NumericFirmwareVersion < new Version("112.0"))
						return DalriRioOutputBinaryVer2a.ReadBinary(pathAndFileName, clusterControllerNode,
							systemData);

					return DalriRioOutputBinaryVer3.ReadBinary(pathAndFileName, clusterControllerNode, systemData);
				case 3:
					return DalriRioOutputBinaryVer3.ReadBinary(pathAndFileName, clusterControllerNode, systemData);
				default:
					ErrorHandler.ErrorMessage("Unsupported file version (" + versionNumber + "), can not read dalriRio output file", ErrorTypes.IncompatibleVersion, MethodBase.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Information);
					return false;
			}
		}

		public static int WriteBinary(string pathAndFileName, HardwareNode clusterControllerNode, InfoTxtModel infoTxt, SystemDataModel systemData)
		{
			// Unlike reading, the version comes from infoTxt rather than from any existing file,
			// so the written layout follows the target firmware.
			switch (infoTxt.DalriRioOutputVersion)
			{
				case 0:
					return DalriRioOutputBinaryVer0.WriteBinary(pathAndFileName, clusterControllerNode, systemData);
				case 1:
					return DalriRioOutputBinaryVer1.WriteBinary(pathAndFileName, clusterControllerNode, systemData);
				case 2:
					// Each newer layout also receives a value built from the record size in
					// infoTxt and that version's struct type, which the version 0 and 1 writers do
					// not take.
					if (infoTxt.NumericFirmwareVersion < new Version("111.0"))
						return DalriRioOutputBinaryVer2.WriteBinary(pathAndFileName, clusterControllerNode,
							FrescoFileUtilities.UnknownDataSize<DalriRioOutputBinaryVer2.FirmwareDalriRioOutputStruct>(infoTxt.DalriRioOutputRecordSize), systemData);
					if (infoTxt.NumericFirmwareVersion >= new Version("111.0") && infoTxt.NumericFirmwareVersion < new Version("112.0"))
						return DalriRioOutputBinaryVer2a.WriteBinary(pathAndFileName, clusterControllerNode,
							FrescoFileUtilities.UnknownDataSize<DalriRioOutputBinaryVer2a.FirmwareDalriRioOutputStruct>(infoTxt.DalriRioOutputRecordSize), systemData);
					return DalriRioOutputBinaryVer3.WriteBinary(pathAndFileName, clusterControllerNode,
						FrescoFileUtilities.UnknownDataSize<DalriRioOutputBinaryVer3.FirmwareDalriRioOutputStruct>(infoTxt.DalriRioOutputRecordSize), systemData);
				case 3:
					return DalriRioOutputBinaryVer3.WriteBinary(pathAndFileName, clusterControllerNode,
						FrescoFileUtilities.UnknownDataSize<DalriRioOutputBinaryVer3.FirmwareDalriRioOutputStruct>(infoTxt.DalriRioOutputRecordSize), systemData);
				default:
					ErrorHandler.ErrorMessage("Unsupported Firmware version (" + infoTxt.DalriRioOutputVersion + "), can not write dalriRio output file", ErrorTypes.IncompatibleVersion, MethodBase.GetCurrentMethod().Name);
					// -1 marks failure, since writers such as Ver1 return a record count, which
					// may be 0.
					return -1;
			}
		}
	}
}
