/*
 * Reads and writes the version-2 BACnet device inputs file, mapping each fixed-layout firmware
 * record to an InputViewModel on a BACnet device. The file holds one version byte, then a 16-bit
 * record size that excludes the 2-byte CRC, then records made of a CRC, the struct body and
 * optional extra bytes. Reading checks each record, finds or creates the input on the BACnet
 * device under a ZENROTRO controller, fills it, and makes sure its group or zone exists. Writing
 * emits the controller's own BACnet inputs and then those of the devices on its BACnet buses, and
 * deletes the file when none were written.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using FrescoService.Utility;
using NLog;
using PC_Config_Software.App;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Inputs.ViewModel;
using PC_Config_Software.Utility;
using static PC_Config_Software.Utility.FrescoFileUtilities;
using static PC_Config_Software.Utility.Constants;

namespace PC_Config_Software.BinaryConverters.BACnetDeviceInputs
{
	public static class BACnetDeviceInputBinaryVer2
	{
		private const byte ConverterVersion = 2;
		private static Logger Log { get; } = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Read the from the specified file.
		/// </summary>
		/// <param name="pathAndFile">The path and file.</param>
		/// <param name="controllerNode">The controller node.</param>
		/// <param name="systemData">The system data.</param>
		internal static bool ReadBinary(string pathAndFile, HardwareNode controllerNode, SystemDataModel systemData)
		{
			// One-based count of records read; it is used only to name the record in CRC error
			// messages.
			uint i = 0;
			short recordSize = 0;

			if (controllerNode == null)
			{
				ErrorHandler.ErrorMessage("Controller is missing.", ErrorTypes.MissingData, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
				return false;
			}

			if (!File.Exists(pathAndFile))
			{
				return false;
			}

			try
			{
				using (var theFile = new BinaryReader(File.Open(pathAndFile, FileMode.Open, FileAccess.Read)))
				{
					// An empty file has no version byte, so it is treated as a failed read.
					if (theFile.BaseStream.Length < 1)
					{
						return false;
					}

					//ReadVersionNumber
					var fileVersion = theFile.ReadByte();
					// Files older than version 2 are rejected. Newer versions are read with this
					// same layout.
					if (fileVersion < ConverterVersion)
					{
						ErrorHandler.ErrorMessage("The Inputs file version is " + fileVersion + ", expecting " + ConverterVersion + ".", ErrorTypes.IncompatibleVersion, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
						return false;
					}
					recordSize = theFile.ReadInt16();
					var fixedSize = Marshal.SizeOf(typeof(FirmwareBACnetDeviceInputsStruct));
					while (theFile.BaseStream.Position != theFile.BaseStream.Length)
					{
						i++;
						// The header size leaves out the CRC, so each record read takes recordSize
						// plus 2 bytes, starting with the CRC.
						var recordBytes = theFile.ReadBytes(recordSize + sizeof(ushort));
						var firmwareBACnetDeviceInputStruct = FrescoService.Utility.FSUtility.StructFromBytes<FirmwareBACnetDeviceInputsStruct>(recordBytes);
						// ignore nulls and non-BACnet inputs
						if (firmwareBACnetDeviceInputStruct.InputOutputId == 0 || firmwareBACnetDeviceInputStruct.InputType != FirmwareInputType.BACnetInput || firmwareBACnetDeviceInputStruct.CRC16 == 0)
						{
							continue;
						}

						// A record with a bad CRC is reported with its record number and skipped;
						// the records after it are still read.
						if (firmwareBACnetDeviceInputStruct.CRC16 != GetCRC16(recordBytes))
						{
							ErrorHandler.ErrorMessage("Error in CRC calculation in input file for record #" + i, ErrorTypes.CorruptedData, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
							continue;
						}

						// Null means the node is not the ZENROTRO controller or the record's
						// device could not be found; such records are skipped.
						var currentInput = GetOrCreateInputRecord(controllerNode, firmwareBACnetDeviceInputStruct, systemData);
						if (currentInput == null)
						{
							continue;
						}

						FillInputRecord(ref currentInput, firmwareBACnetDeviceInputStruct);
						// The input is filled before its group or zone is created, and the group
						// or zone is created only if it does not already exist.
						AddZoneOrGroupRecord(systemData, firmwareBACnetDeviceInputStruct);

						// Bytes past the struct body are kept so they can be written back. For
						// example, with a 30-byte struct (28 bytes without the CRC) and a stored
						// record size of 32, padSize is 4, and bytes 30 to 33 of the 34-byte
						// record are copied.
						if (recordSize > fixedSize - sizeof(ushort))
						{
							var padSize = recordSize - (fixedSize - sizeof(ushort));
							currentInput.UndefinedData = new byte[padSize];
							Buffer.BlockCopy(recordBytes, fixedSize, currentInput.UndefinedData, 0, padSize);
						}
						else if (Constants.CreatePhatFiles)
						{
							// When the flag is set and a record has no extra bytes, a fixed
							// placeholder byte sequence is stored as UndefinedData instead.
							currentInput.UndefinedData = new byte[]
							{0x50, 0x68, 0x61, 0x74, 0x20, 0x46, 0x69, 0x6c, 0x65};
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any exception stops the read and returns false. Inputs, groups and zones added
				// from earlier records stay in the system data.
				ErrorHandler.ErrorMessage("Error loading input file (" + pathAndFile + ").",
					ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, ex, TraceEventType.Error);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Write the controller's binary file.
		/// </summary>
		/// <param name="pathAndFile">The path and file.</param>
		/// <param name="controllerNode">The controller node.</param>
		/// <param name="extraDataSize">The size of the "extra" data.</param>
		/// <param name="systemData">The system data.</param>
		/// <returns></returns>
		internal static int WriteBinary(string pathAndFile, HardwareNode controllerNode, ushort extraDataSize, SystemDataModel systemData)
		{
			var counter = 0;
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(pathAndFile));
				using (var theFile = new BinaryWriter(File.Open(pathAndFile, FileMode.Create)))
				{
					//Write Version Number
					theFile.Write(ConverterVersion);
					// The record size stored in the header excludes the CRC, matching how the
					// reader adds 2 bytes back. Adding extraDataSize tells readers how many extra
					// bytes follow each struct.
					var recordSize = (short)(Marshal.SizeOf(typeof(FirmwareBACnetDeviceInputsStruct)) - sizeof(short));
					theFile.Write((short)(recordSize + extraDataSize));

					// Only an ZENROTRO controller writes records: first its own inputs, then the inputs
					// of each device on its BACnet buses.
					if (controllerNode.NodeType == HardwareNodeType.ZENROTROController)
					{
						// For any other node type the file holds only the header, and because
						// counter stays 0 the file is deleted below.
						counter += WriteInputs(theFile, controllerNode, extraDataSize, systemData);

						foreach (HardwareNode controllerSubnets in controllerNode.Nodes)
						{
							// Only bus nodes whose bus type is BACnet are searched for devices.
							if (controllerSubnets.NodeType != HardwareNodeType.Bus || controllerSubnets.DataObject.Bus != BusTypes.BACnet)
							{
								continue;
							}
							foreach (HardwareNode device in controllerSubnets.Nodes)
							{
								if (device.NodeType == HardwareNodeType.BACnetBusDevice)
								{
									counter += WriteInputs(theFile, device, extraDataSize, systemData);
								}
							}
						}
					}
				}
				if (counter == 0) // if the file is empty, delete it and exit gracefully
				{
					File.Delete(pathAndFile);
				}
			}
			catch (Exception ex)
			{
				ErrorHandler.ErrorMessage("Error writing input file (" + pathAndFile + ").",
						ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, ex, TraceEventType.Error);
				// On any failure the error is logged and -1 is returned instead of a record count.
				return -1;
			}
			return counter;
		}

		/// <summary>
		/// Gets the or create input record.
		/// </summary>
		/// <param name="componentNode">The component node.</param>
		/// <param name="firmwareBACnetDeviceInputStruct">The firmware Bacnet device input structure.</param>
		/// <param name="systemData">The system data.</param>
		/// <returns>InputViewModel.</returns>
		private static InputViewModel GetOrCreateInputRecord(HardwareNode componentNode,
			FirmwareBACnetDeviceInputsStruct firmwareBACnetDeviceInputStruct, SystemDataModel systemData)
		{
			// Inputs are attached only when the node is the ZENROTRO controller. Any other node yields
			// null.
			if (componentNode.NodeType != HardwareNodeType.ZENROTROController)
			{
				return null;
			}

			// The record's device id identifies which device on the controller's BACnet bus owns
			// the input.
			var deviceID = firmwareBACnetDeviceInputStruct.FirmwareBACnetInput.DeviceID;
			// Stored ids are offset by 255 from the input index, so a stored 256 maps to input
			// index 1; WriteInputs adds the 255 back.
			var inputOutputId = firmwareBACnetDeviceInputStruct.InputOutputId - 255;
			var device = componentNode.GetAttachedDevice(BusTypes.BACnet, deviceID);
			if (device == null)
			{
				Log.Warn("Cannot locate the BACnet device to attach the input record to.");
				return null;
			}
			// If an input with the same index already exists on the device, it is reused, so a
			// repeated record updates that entry instead of adding a second one.
			foreach (var inputs in systemData.Inputs.GetInputs(device.DataObject))
			{
				if (inputs.InputIndex == inputOutputId)
				{
					return inputs;
				}
			}
			// New inputs are created as BACnet inputs on the device and added to the system data
			// before their fields are filled.
			var currentInput = new InputViewModel(device.DataObject)
			{
				InputIndex = inputOutputId,
				SwitchType = FirmwareInputType.BACnetInput,
			};
			systemData.Inputs.Add(currentInput, true);
			return currentInput;
		}

		/// <summary>
		/// Adds the zone or group record.
		/// </summary>
		/// <param name="systemData">The system data.</param>
		/// <param name="firmwareBACnetDeviceInputStruct">The firmware Bacnet device input structure.</param>
		private static void AddZoneOrGroupRecord(SystemDataModel systemData, FirmwareBACnetDeviceInputsStruct firmwareBACnetDeviceInputStruct)
		{
			// The low nibble of Attribute is the control type. A referenced group is created as
			// "Group N" when it is missing. A missing zone is created as "Zone N" with a warning,
			// and other control types need no record.
			if ((firmwareBACnetDeviceInputStruct.Attribute & 0x0F) == (byte)FirmwareControlType2.Group)
			{
				if (systemData.Groups.GetGroup(firmwareBACnetDeviceInputStruct.ControlId) == null)
				{
					var group = new PC_Config_Software.Group.ViewModel.GroupViewModel(firmwareBACnetDeviceInputStruct.ControlId,
						"Group " + firmwareBACnetDeviceInputStruct.ControlId);
					systemData.AddGroup(group, true);
				}
			}
			else if ((firmwareBACnetDeviceInputStruct.Attribute & 0x0F) == (byte)FirmwareControlType2.Zone)
			{
				if (systemData.Zones.GetZone(firmwareBACnetDeviceInputStruct.ControlId) == null)
				{
					Log.Warn($"No zone with Id {firmwareBACnetDeviceInputStruct.ControlId} was found for BACnet input {firmwareBACnetDeviceInputStruct.InputOutputId}. Creating a new one");
					var zone = new Zone.ZoneModel(firmwareBACnetDeviceInputStruct.ControlId,
						"Zone " + firmwareBACnetDeviceInputStruct.ControlId);
					systemData.Zones.AddZone(zone, true);
				}
			}
		}

		/// <summary>
		/// Fills the input record.
		/// </summary>
		/// <param name="currentInput">The current input.</param>
		/// <param name="firmwareBACnetDeviceInputStruct">The firmware Bacnet device input structure.</param>
		private static void FillInputRecord(ref InputViewModel currentInput,
			FirmwareBACnetDeviceInputsStruct firmwareBACnetDeviceInputStruct)
		{
			currentInput.RawInputIndex = firmwareBACnetDeviceInputStruct.InputOutputId;
			// Attribute packs the control type in the low nibble and the button type in the high
			// nibble; for example, 0x23 gives control type 3 and button type 2.
			currentInput.ControlType = (FirmwareControlType2)(firmwareBACnetDeviceInputStruct.Attribute & 0x0F);
			currentInput.ButtonType = (FirmwareButtonType2)((firmwareBACnetDeviceInputStruct.Attribute & 0xF0) >> 4);
			
			// For channel and scene targets, ControlId packs the room and the target id together,
			// so both are decoded; other types use ControlId directly as the object id.
			if ((firmwareBACnetDeviceInputStruct.Attribute & 0x0F) == (byte)FirmwareControlType2.Channel ||
				(firmwareBACnetDeviceInputStruct.Attribute & 0x0F) == (byte)FirmwareControlType2.Scene)
			{
				currentInput.RoomId = DecodeControllerRoom(firmwareBACnetDeviceInputStruct.ControlId);
				currentInput.ObjectId = DecodeTargetId(firmwareBACnetDeviceInputStruct.ControlId);
			}
			else
			{
				currentInput.ObjectId = firmwareBACnetDeviceInputStruct.ControlId;
			}
			
			currentInput.SwitchType = firmwareBACnetDeviceInputStruct.InputType;
			// Warn keeps the warn time in its low 7 bits and uses bit 7 to choose dim over blink;
			// for example, 0x85 gives a warn time of 5 with the Dim warning type.
			currentInput.WarnTime = (byte)(firmwareBACnetDeviceInputStruct.Warn & 0x7F);
			currentInput.ControlAttributeType = firmwareBACnetDeviceInputStruct.FirmwareBACnetInput.AttributeType;
			currentInput.TimeoutInMinutes = firmwareBACnetDeviceInputStruct.TimeoutInMinutes;
			// BACnetID holds the object instance in its low 22 bits and the object type in its top
			// 10 bits; for example, 0x00C00005 gives instance 5 and type 3.
			currentInput.BACnetObjectInstance = firmwareBACnetDeviceInputStruct.FirmwareBACnetInput.BACnetID & 0x3FFFFF;
			currentInput.BACnetAttributeType = (FirmwareBACnetObjectType)((firmwareBACnetDeviceInputStruct.FirmwareBACnetInput.BACnetID >> 22) & 0x3FF);
			currentInput.BACnetSubscriptionMode = firmwareBACnetDeviceInputStruct.FirmwareBACnetInput.SubscriptionMode;
			currentInput.BACnetPollingRate = firmwareBACnetDeviceInputStruct.FirmwareBACnetInput.PollingRate;
			currentInput.BACnetThreshold = firmwareBACnetDeviceInputStruct.FirmwareBACnetInput.Threshold;
			currentInput.BACnetCOVTimeout = firmwareBACnetDeviceInputStruct.FirmwareBACnetInput.COVTimeout;

			currentInput.WarningType = (firmwareBACnetDeviceInputStruct.Warn & 0x80) != 0 ? WarningType.Dim : WarningType.Blink;
		}

		/// <summary>
		/// Writes the inputs.
		/// </summary>
		/// <param name="bw">The bw.</param>
		/// <param name="node">The node.</param>
		/// <param name="extraDataLength">Length of the extra data.</param>
		/// <param name="systemData">The system data.</param>
		/// <returns>System.Int32.</returns>
		private static int WriteInputs(BinaryWriter bw, HardwareNode node, int extraDataLength, SystemDataModel systemData)
		{
			var counter = 0;
			// Only inputs whose switch type is BACnet input are written; the node's other inputs
			// are skipped.
			foreach (var input in systemData.Inputs.GetInputs(node.DataObject)
				.Filter(x => x.SwitchType == FirmwareInputType.BACnetInput))
			{
				var firmwarePricketInputStruct = new FirmwareBACnetDeviceInputsStruct();
				// This is a nasty hack as instead of the output_ids address zenrotro controller uses room controller
				// indexes with Dalririo inputs. I tried to add a new union branch for this but zenrotro controller crashes
				// because it reports an unexpected size - more flash code :(
				if (input.ControlType == FirmwareControlType2.Channel || input.ControlType == FirmwareControlType2.Scene)
				{
					// Channel and scene targets pack the object id, cut to one byte, together with
					// the room id, which is the reverse of the decoding in FillInputRecord.
					firmwarePricketInputStruct.ControlId = EncodeDalriRioInputIdAndRoom((byte)input.ObjectId, input.RoomId);
				}
				else
				{
					firmwarePricketInputStruct.ControlId = input.ObjectId;
				}

				// The 255 offset is the reverse of the subtraction in GetOrCreateInputRecord.
				firmwarePricketInputStruct.InputOutputId = input.InputIndex + 255u;

				firmwarePricketInputStruct.InputType = input.SwitchType;
				firmwarePricketInputStruct.Warn = input.WarnTime;
				// Bit 7 of Warn marks the dim warning type; a warn time above 127 would overlap
				// that bit.
				if (input.WarningType == WarningType.Dim)
				{
					firmwarePricketInputStruct.Warn |= 0x80;
				}
				firmwarePricketInputStruct.TimeoutInMinutes = input.TimeoutInMinutes;
				// Both parts are masked to their own nibble, so the addition works like a bitwise
				// OR.
				firmwarePricketInputStruct.Attribute = (byte)((byte)input.ControlType & 0x0F);
				firmwarePricketInputStruct.Attribute += (byte)(((byte)input.ButtonType << 4) & 0xF0);
				firmwarePricketInputStruct.FirmwareBACnetInput.BACnetID = 0;
				// Packs the instance into the low 22 bits and the object type into the top 10
				// bits, the reverse of the split on read.
				firmwarePricketInputStruct.FirmwareBACnetInput.BACnetID = input.BACnetObjectInstance & 0x3FFFFF;
				firmwarePricketInputStruct.FirmwareBACnetInput.BACnetID |= (((ushort)input.BACnetAttributeType) & 0x3FFu) << 22;
				firmwarePricketInputStruct.FirmwareBACnetInput.AttributeType = input.ControlAttributeType;
				firmwarePricketInputStruct.FirmwareBACnetInput.SubscriptionMode = input.BACnetSubscriptionMode;
				// The node's device id, cut to one byte, is what the reader uses to find the
				// device again.
				firmwarePricketInputStruct.FirmwareBACnetInput.DeviceID = (byte)node.DataObject.DeviceId;
				firmwarePricketInputStruct.FirmwareBACnetInput.PollingRate = input.BACnetPollingRate;
				firmwarePricketInputStruct.FirmwareBACnetInput.Threshold = input.BACnetThreshold;
				firmwarePricketInputStruct.FirmwareBACnetInput.COVTimeout = input.BACnetCOVTimeout;

				// Serializes the struct together with the input's preserved extra bytes and the
				// extra length declared in the header.
				bw.Write(FrescoService.Utility.FSUtility.BytesFromStruct(firmwarePricketInputStruct, input.UndefinedData, extraDataLength));
				counter++;
			}
			return counter;
		}

		/// <summary>
		/// Struct representing a BACnet device input
		/// </summary>
		[StructLayout(LayoutKind.Explicit, Pack = 1)]
		internal struct FirmwareBACnetDeviceInputsStruct : ICrc
		{
			/// <summary>
			/// Explicit offsets fix the on-disk layout. OccTimeOut and TimeoutInMinutes both start
			/// at offset 12, so they are two views of the same bytes, and no field is placed at
			/// offset 15.
			/// </summary>
			[FieldOffset(0)]
			public ushort CRC16;
			[FieldOffset(2)]
			public uint InputOutputId;
			[FieldOffset(6)]
			public FirmwareInputType InputType;
			[FieldOffset(7)]
			public byte Attribute;
			[FieldOffset(8)]
			public uint ControlId;
			[FieldOffset(12)]
			public OccupancyTimeout OccTimeOut;
			[FieldOffset(12)]
			public ushort TimeoutInMinutes;
			[FieldOffset(14)]
			public byte Warn;
			/// <summary>
			/// The BACnet-specific block begins at offset 16 and is laid out by the packed nested
			/// struct.
			/// </summary>
			[FieldOffset(16)]
			public FirmwareBACnetInput FirmwareBACnetInput;

			public ushort CRC { get { return CRC16; } set { CRC16 = value; } }
		};
		/// <summary>
		/// Packed sequentially with no padding, so its fields follow each other on disk in
		/// declaration order.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct FirmwareBACnetInput
		{
			// bits 0 - 21 = BACnet instance
			// bits 22 - 31 = BACnet attribute type
			public UInt32 BACnetID;
			public byte DeviceID;
			public BACnetSubscriptionMode SubscriptionMode;
			public UInt32 PollingRate;
			public FirmwareControlAttributeType AttributeType;
			public byte Threshold;
			public UInt16 COVTimeout;
		};
	}
}
