/*
 * Sends reading and writing of BACMAP.bin to the version 2 converter. On read, the layout is
 * chosen by the version found in the file; on write, by infoTxt.BACNetFileVersion. Version 2 data
 * is handled only when the firmware is 110.0 or newer.
 */
using System;

using FrescoService.FirmwareInfo;

using PC_Config_Software.HardwareTree;

namespace PC_Config_Software.BinaryConverters.BACNet
{
	public static class BACNetBinaryIO
	{
		public static bool ReadBinary(
			string path,
			HardwareNode clusterControllerNode,
			PC_Config_Software.App.SystemDataModel systemData,
			InfoTxtModel infoTxt)
		{
			var version = PC_Config_Software.Utility.FrescoFileUtilities.GetVersionNumber(path, "BACMAP.bin");

			switch (version)
			{
				case 0:
				case 1:
					return true; // no-op
				case 2:
					if (infoTxt.NumericFirmwareVersion >= new Version("110.0"))
					{
						// The converter's bool result is not passed on, so case 2 reports true
						// whether or not the file loaded.
						BACNetBinaryVer2.ReadBinary(path, clusterControllerNode, systemData);
					}
					break;
				default:
					return false;
			}
			return true;
		}

		public static int WriteBinary(
			string path,
			HardwareNode clusterControllerNode,
			InfoTxtModel infoTxt,
			PC_Config_Software.App.SystemDataModel systemData)
		{
			int numBACFiles = 0;
			ushort version = infoTxt.BACNetFileVersion;

			switch (version)
			{
				case 2:
					// Below firmware 110.0 nothing is written and 0 is returned. A -1 from the
					// converter on an IO error passes through as the result.
					if (infoTxt.NumericFirmwareVersion >= new Version("110.0"))
						numBACFiles +=
							BACNetBinaryVer2.WriteBinary(path, clusterControllerNode, systemData,
							                             PC_Config_Software.Utility.FrescoFileUtilities.UnknownDataSize<BACNetBinaryVer2.FirmwareBACNetStruct>(infoTxt.BACNetFileRecordSize));
					break;
				default:
					return 0;
			}
			return numBACFiles;
		}
	}
}
