/*
 * Routes ADR binary reads and writes to a version-specific converter. Reads choose the converter
 * by the version number found for adrconfg.bin in the folder, and writes choose it by the ADR
 * config file version in the info text. Version 2 is the only version with a converter.
 */
using FrescoService.FirmwareInfo;
using LanguageExt;
using PC_Config_Software.App;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Utility;
using static LanguageExt.Prelude;

namespace PC_Config_Software.BinaryConverters.ADR
{
	public static class ADRBinaryIO
	{
		public static bool ReadBinary(string path, HardwareNode clusterControllerNode, SystemDataModel systemData)
		{
			var version = FrescoFileUtilities.GetVersionNumber(path, "adrconfg.bin");
			switch(version)
			{
				case 2:
					ADRBinaryVer2.ReadBinary(path, clusterControllerNode, systemData);
					return true;
				// Versions 0 and 1 count as a successful read, but nothing is loaded.
				case 0:
				case 1:
					return true;

				case -1:
				default:
					return false;
			}
		}

		public static int WriteBinary(string path, HardwareNode clusterControllerNode, SystemDataModel systemData, InfoTxtModel infoTxt)
		{
			var counter = 0;

			var adrVersion = infoTxt.ADRConfigFileVersion;

			switch (adrVersion)
			{
				case 2:
					counter += ADRBinaryVer2.WriteBinary(path, clusterControllerNode, systemData, infoTxt);
					break;
				// Any other version writes nothing and reports zero records.
				default:
					return 0;
			}
			return counter;
		}
	}
}
