/*
 * Converts an ADR server configuration and its objects between view models and two files,
 * adrconfg.bin and adrobjec.bin. Both files are tagged with converter version 2 and go through the
 * shared FrescoFileUtilities record readers and writers. Reading builds one server from the first
 * config record, attaches every object record to it, and only then registers the server with the
 * ADR editor. Writing stores the server that belongs to the cluster controller's network as one
 * config record plus one record per object. Bytes beyond each struct are kept in UndefinedData and
 * written back, with the extra size taken from the record sizes in the info text.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using FrescoService.FirmwareInfo;
using FrescoService.Utility;
using LanguageExt;
using PC_Config_Software.ADR;
using PC_Config_Software.App;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Utility;
using static PC_Config_Software.Utility.FrescoFileUtilities;
using static LanguageExt.Prelude;

namespace PC_Config_Software.BinaryConverters.ADR
{
	public static class ADRBinaryVer2
	{
		private const byte ConverterVersion = 2;

		/// <summary>
		/// Packed with no padding, so the field order is the on-disk order: a 2-byte CRC and then
		/// the 4-byte BACnet server id, 6 bytes in all. The CRC property lets the shared helpers
		/// read and set the checksum.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct AdrServerConfigurationStruct : ICrc
		{
			public ushort CRC16;
			public uint BacnetServerId;

			public ushort CRC { get { return CRC16; } set { CRC16 = value; } }
		};

		/// <summary>
		/// Packed record of 12 bytes: the CRC, the object id, the type byte, the 4-byte target id
		/// and the three percentage levels.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct AdrObjectStruct : ICrc
		{
			public ushort CRC16;
			public ushort Id;
			public byte ObjectType;
			public uint ObjectId;
			public byte LowPercentage;
			public byte MediumPercentage;
			public byte HighPercentage;

			public ushort CRC { get { return CRC16; } set { CRC16 = value; } }
		}

		internal static bool ReadBinary(string path, HardwareNode clusterControllerNode, SystemDataModel systemData)
		{
			// adrconfg.bin only has one record in it so discard unused information
			var adrConfigPath = Path.Combine(path, "adrconfg.bin");
			var adrObjectsPath = Path.Combine(path, "adrobjec.bin");
			// Both files are required; if either one is absent, nothing is loaded and the read
			// fails.
			if (!File.Exists(adrConfigPath) || !File.Exists(adrObjectsPath))
			{
				return false;
			}

			try
			{
				var config = ReadStructs<AdrServerConfigurationStruct>(adrConfigPath, ConverterVersion)
					.Map(s => new AdrServerConfigurationViewModel(systemData, null)
					{
						BACnetDeviceId = s.Item1.BacnetServerId,
						NetworkId = clusterControllerNode.DataObject.NetworkId,
						UndefinedData = s.Item2
					})
					.FirstOrDefault();
				// An empty config file yields no server to attach objects to, so the read fails
				// before the objects file is opened.
				if (config == null)
				{
					return false;
				}

				// Only the low nibble of ObjectType selects the control type. ObjectId becomes
				// GroupId or ZoneId according to that type, and the other id stays 0.
				ReadStructs<AdrObjectStruct>(adrObjectsPath, ConverterVersion)
					.Map(s => new
						{
							s,
							objType = (FirmwareControlType2)(byte)(s.Item1.ObjectType & 0x0F)
						})
					.Map(a => new AdrObjectViewModel(a.s.Item1.Id, config, systemData)
						{
							ObjectType = a.objType,
							GroupId = (uint)(a.objType == FirmwareControlType2.Group ? a.s.Item1.ObjectId : 0),
							ZoneId = (uint)(a.objType == FirmwareControlType2.Zone ? a.s.Item1.ObjectId : 0),
							LowPercentage = a.s.Item1.LowPercentage,
							MediumPercentage = a.s.Item1.MediumPercentage,
							HighPercentage = a.s.Item1.HighPercentage,
							UndefinedData = a.s.Item2
						})
					.Iter(config.Add);

				// The server is registered only after all of its objects are attached, so a
				// failure part-way through the objects file leaves the editor unchanged.
				systemData.AdrEditorViewModel.AddAdr(config);
			}
			catch (System.Exception ex) when (ex is IOException || ex is System.InvalidOperationException)
			{
				ErrorHandler.ErrorMessage($"Error loading ADR files {adrConfigPath} or {adrObjectsPath}.",
					ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, ex, System.Diagnostics.TraceEventType.Error);
				return false;
			}

			return true;
		}

		internal static int WriteBinary(string path, HardwareNode clusterControllerNode, SystemDataModel systemData, InfoTxtModel infoTxt)
		{
			// A server is chosen only when the node's controller id is 1, the server's network id
			// matches the node's, and the server has at least one object. Otherwise nothing is
			// written and 0 is returned.
			Option<AdrServerConfigurationViewModel> adrServerConfigurationViewModelOption = systemData.AdrEditorViewModel.AdrServers
				.Find(s => s.NetworkId == clusterControllerNode.DataObject.NetworkId
					&& clusterControllerNode.DataObject.ControllerId == 1
					&& s.AdrObjectViews.Any());

			return adrServerConfigurationViewModelOption.Match<int>(
				adr => {
					try
					{
						Directory.CreateDirectory(path);

						// note the single element as we only ever need to store one record
						FrescoFileUtilities.WriteBinary(Path.Combine(path, "adrconfg.bin"), ConverterVersion,
							new[] { (new AdrServerConfigurationStruct { BacnetServerId = adr.BACnetDeviceId }, adr.UndefinedData) },
							UnknownDataSize<AdrServerConfigurationStruct>(infoTxt.ADRConfigFileRecordSize));

						return FrescoFileUtilities.WriteBinary(Path.Combine(path, "adrobjec.bin"), ConverterVersion,
							adr.AdrObjectViews
							.Map(o => (new AdrObjectStruct
							{
								Id = o.Id,
								ObjectType = (byte)o.ObjectType,
								ObjectId = o.ObjectId,
								LowPercentage = o.LowPercentage,
								MediumPercentage = o.MediumPercentage,
								HighPercentage = o.HighPercentage
							}, o.UndefinedData)),
							UnknownDataSize<AdrObjectStruct>(infoTxt.ADRObjectsFileRecordSize));
					}
					catch (IOException ex)
					{
						ErrorHandler.ErrorMessage("Error writing binary ADR files.",
							ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, ex, System.Diagnostics.TraceEventType.Error);
						// IO failures are logged and reported as -1, which keeps them distinct
						// from the 0 returned when there is nothing to write.
						return -1;
					}
				},
				() => 0
			);
		}
	}
}
