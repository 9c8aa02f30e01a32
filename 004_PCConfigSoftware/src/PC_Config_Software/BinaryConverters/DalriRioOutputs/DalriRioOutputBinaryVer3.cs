using System.IO;
using System.Runtime.InteropServices;
using PC_Config_Software.App;
using PC_Config_Software.HardwareTree;

namespace PC_Config_Software.BinaryConverters.DalriRioOutputs
{
	/// <summary>
	/// The dalriRio outputs file of firmware 112 and later (file version 3). Its records keep the
	/// layout of version 2a (output, zone, relay, dimmer, capabilities); firmware fields past them
	/// are carried as each output's extra bytes, as in every version 2 file.
	/// </summary>
	public static class DalriRioOutputBinaryVer3
	{
		private const byte ConverterVersion = 3;

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct FirmwareDalriRioOutputStruct
		{
			public DalriRioOutputBinaryVer2a.FirmwareDalriRioOutputStruct Record;
		}

		internal static bool ReadBinary(string pathAndFileName, HardwareNode controllerNode, SystemDataModel systemData) =>
			DalriRioOutputBinaryVer2a.ReadBinary(pathAndFileName, controllerNode, systemData);

		internal static int WriteBinary(string pathAndFileName, HardwareNode clusterControllerNode, ushort extraDataSize, SystemDataModel systemData)
		{
			var records = DalriRioOutputBinaryVer2a.WriteBinary(pathAndFileName, clusterControllerNode, extraDataSize, systemData);
			if (records > 0)
			{
				using (var file = File.Open(pathAndFileName, FileMode.Open))
					file.WriteByte(ConverterVersion);
			}
			return records;
		}
	}
}
