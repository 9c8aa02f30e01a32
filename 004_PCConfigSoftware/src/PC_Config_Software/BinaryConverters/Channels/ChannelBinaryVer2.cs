/*
 * Reads and writes per-room channel assignment files in the version 2 layout. A file is a version
 * byte, then a 16-bit record length that leaves out the 2-byte CRC, then records made of a packed
 * FirmwareSceneChannelAssignmentStruct plus optional extra bytes. Files and folders follow
 * path/area/Room/roomHex/Channels/C<n>.bin, and the record fields decode as in the version 0
 * converter. On top of that, ReadBinary checks the header and keeps extra bytes in each
 * assignment's UndefinedData. WriteBinary writes those bytes back after the struct, zero-filled or
 * cut to extraDataSize.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

using NLog;

using PC_Config_Software.Area;
using PC_Config_Software.Group.ViewModel;
using PC_Config_Software.Model;
using PC_Config_Software.Scene;
using PC_Config_Software.Utility;
using PC_Config_Software.Zone;

namespace PC_Config_Software.BinaryConverters.Channels
{
	public static class ChannelBinaryVer2
	{
		private static Logger Log { get; } = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// Written as the first byte of every channel file and required to match on read.
		/// </summary>
		private const byte ConverterVersion = 2;

		/// <summary>
		/// Loads one channel file into room. Returns false for a wrong version, an undersized
		/// record length or an IOException. CRC errors, a missing channel and a truncated last
		/// record are reported but still return true.
		/// </summary>
		internal static bool ReadBinary(
			string fileAndPath,
			PC_Config_Software.App.SystemDataModel systemData,
			PC_Config_Software.Room.RoomModel room)
		{
			uint validChannelId = 0; // just used for identifying mangled data problems

			try
			{
				// Pull directory out of the filename string
				string[] directoryPath = fileAndPath.Split(Path.DirectorySeparatorChar);
				// Five segments from the end is the area folder in decimal and three from the end
				// is the room folder in hex; for ...\2\Room\ff\Channels\C3.bin that is area 2 and
				// room 255.
				string theRoomIdString = directoryPath[directoryPath.Length - 5];
				string theAreaIdString = directoryPath[directoryPath.Length - 3];

				byte theAreaId = Convert.ToByte(theRoomIdString);
				uint theRoomId = Convert.ToUInt32(theAreaIdString, 16);

				// FileShare.ReadWrite lets the file open even while other handles have it open for
				// reading or writing.
				using (var channelFile = new BinaryReader(File.Open(fileAndPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
				{
					FirmwareSceneChannelAssignmentStruct lClrRecord;
					byte version = channelFile.ReadByte();
					if (version != ConverterVersion)
					{
						ErrorHandler.ErrorMessage(
							"The channel file version is " + version + ", expecting " + ConverterVersion + ".",
							ErrorTypes.IncompatibleVersion,
							MethodBase.GetCurrentMethod().Name,
							null,
							TraceEventType.Error);
						return false;
					}

					// Read name size
					short numDataBytes = channelFile.ReadInt16();
					// numDataBytes leaves out the CRC, so each record is numDataBytes + 2 bytes. A
					// value below the struct size minus 2 cannot hold the known fields and the
					// file is rejected.
					int sizeOfConfigChannelRecord = Marshal.SizeOf(typeof (FirmwareSceneChannelAssignmentStruct));
					if (numDataBytes < sizeOfConfigChannelRecord - 2)
					{
						ErrorHandler.ErrorMessage(
							"The channel file record size " + numDataBytes + " is smaller than " + (sizeOfConfigChannelRecord - 2) + ".",
							ErrorTypes.CorruptedData,
							MethodBase.GetCurrentMethod().Name,
							null,
							TraceEventType.Error);
						return false;
					}


					// Pull file name out of the filename string
					byte theChannelId = Convert.ToByte(
						Regex.Replace(Path.GetFileNameWithoutExtension(fileAndPath), "[^.0-9]", string.Empty));

					// hardware is 0 based, PC is 1 based
					theChannelId -= 1;

					/* Process device record data */
					while (channelFile.BaseStream.Position != channelFile.BaseStream.Length)
					{
						// Reads whole records, extra bytes included. The channel was taken from
						// the file name, so C1.bin fills channel 0.
						var configStructBytes = channelFile.ReadBytes(numDataBytes + 2);
						if (configStructBytes.Length < numDataBytes + 2)
						{
							ErrorHandler.ErrorMessage(
								"Incomplete record in Channel file after record #" + validChannelId,
								ErrorTypes.CorruptedData,
								MethodBase.GetCurrentMethod().Name,
								null,
								TraceEventType.Error);
							break;
						}
						// Only the leading struct-sized part is marshalled; the trailing extra
						// bytes are copied out at the end of the valid branch.
						GCHandle gcHandle = GCHandle.Alloc(configStructBytes, GCHandleType.Pinned);
						lClrRecord = (FirmwareSceneChannelAssignmentStruct) Marshal.PtrToStructure(
							gcHandle.AddrOfPinnedObject(), typeof (FirmwareSceneChannelAssignmentStruct));
						gcHandle.Free();

						// If record is valid
						if (lClrRecord.CRC16 != 0)
						{
							// Validate CRC
							if (lClrRecord.CRC16 !=
							    FrescoFileUtilities.GetCRC16(configStructBytes))
							{
								// Both this path and the valid one bump validChannelId, so it
								// counts records with a nonzero CRC. Records with CRC 0 are
								// skipped silently.
								ErrorHandler.ErrorMessage(
									"Error in CRC calculation in Channel file for record #" + ++validChannelId,
									ErrorTypes.CorruptedData,
									MethodBase.GetCurrentMethod().Name,
									null,
									TraceEventType.Error);
							}
							else
							{
								validChannelId++;

								// always 72 channels per room
								room.NumberOfChannels = 72;

								// now update our scenes
								ChannelAssignmentModel channelAssignment = room.GetChannelAssignment(theChannelId);

								// A channel id the room does not hold is reported, and the loop
								// moves on to the next record.
								if (channelAssignment == null)
								{
									ErrorHandler.ErrorMessage(
										"Error locating channel record.  Channel id " + theChannelId + " is missing.",
										ErrorTypes.CorruptedData,
										MethodBase.GetCurrentMethod().Name,
										null,
										TraceEventType.Error);
									continue;
								}
								channelAssignment.ChannelNumber = theChannelId;
								// Attribute bits: a value of 10 sets NonDimming (2) and RaiseLower
								// (8) and clears the rest.
								channelAssignment.MasterAffects = (lClrRecord.Attribute &
								                                   1) > 0;
								channelAssignment.NonDimming = (lClrRecord.Attribute &
								                                2) > 0;
								channelAssignment.ShadeChannel =
									(lClrRecord.Attribute & 4) > 0;
								channelAssignment.RaiseLower =
									(lClrRecord.Attribute & 8) > 0;
								channelAssignment.ShadeBlackout =
									(lClrRecord.Attribute & 16) > 0;
								channelAssignment.Name = (string) (FixedLengthString) lClrRecord.Name;
								channelAssignment.TargetId = lClrRecord.ControlId;

								// ControlType 1 means group and 2 zone; other values leave
								// TargetType unchanged.
								if (lClrRecord.ControlType == 1) // 1 = Group
								{
									// If no group with this id exists, one named like "Group 12"
									// is added to systemData.
									channelAssignment.TargetType = Constants.ChannelTargetTypeEnum.Group;

									// check if group exists in system data, add if it doesn't
									if (systemData.Groups.GetGroup(channelAssignment.TargetId) == null)
									{
										// a 'missing group' is always created by hardware, so we no longer need to check for IsShade
										systemData.AddGroup(
											new GroupViewModel(channelAssignment.TargetId,
											                   "Group " + channelAssignment.TargetId),
											                   true);
									}
								}
								else if (lClrRecord.ControlType == 2) // 2 = Zone
								{
									channelAssignment.TargetType = Constants.ChannelTargetTypeEnum.Zone;

									// check if zone exists in system data, add if it doesn't
									if (systemData.Zones.GetZone(channelAssignment.TargetId) == null)
									{
										// A referenced zone that is missing is created with a
										// default name such as "Zone 7", after a warning is
										// logged.
										Log.Warn($"No zone with Id {channelAssignment.TargetId} was found for channel {channelAssignment.ChannelNumber}. Creating a new one");
										systemData.Zones
										          .AddZone(
											          new ZoneModel(channelAssignment.TargetId,
											                        "Zone " + channelAssignment.TargetId), true);
									}
								}

								channelAssignment.Type = Constants.ChannelRecType.Invalid;

								// Collect undefined data so that we can preserve it
								if (numDataBytes > sizeOfConfigChannelRecord - 2)
								{
									// Example: if the struct marshals to S bytes and the header
									// holds S + 4, each record is S + 6 bytes. The 6 extra bytes
									// are copied from offset S.
									int undefinedDataSize = numDataBytes - (sizeOfConfigChannelRecord - 2);
									channelAssignment.UndefinedData = new byte[undefinedDataSize];
									Buffer.BlockCopy(configStructBytes, sizeOfConfigChannelRecord, channelAssignment.UndefinedData, 0, undefinedDataSize);
								}
								else if (Constants.CreatePhatFiles)
								{
									// With no extra bytes in the file and CreatePhatFiles set, a
									// fixed marker byte sequence is stored as UndefinedData
									// instead.
									channelAssignment.UndefinedData = new byte[] {0x50, 0x68, 0x61, 0x74, 0x20, 0x46, 0x69, 0x6c, 0x65}; // Phat File
								}
							}
						}
					}
				}
			}
			catch (IOException e)
			{
				ErrorHandler.ErrorMessage(
					"Error loading scene channel file (" + fileAndPath + ").",
					ErrorTypes.FileError,
					MethodBase.GetCurrentMethod().Name,
					e,
					TraceEventType.Error);
				// Only IOException is turned into false; other exceptions reach the caller.
				return false;
			}
			return true;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct FirmwareSceneChannelAssignmentStruct
		{
			public ushort CRC16;
			public byte ControlType;
			public uint ControlId;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
			public char[] Name;

			public byte Pad2;
			public byte Attribute; // master affects is 1, non-dim is 2, shade is 4, raise/lower is 8, shade blackout is 16
		}

		/// <summary>
		/// Writes one file per assigned channel, each with its own version byte and record length.
		/// Returns the number of files written, or -1 at the first failure, leaving earlier files
		/// in place.
		/// </summary>
		internal static int WriteBinary(
			string path,
			PC_Config_Software.App.SystemDataModel systemData,
			ushort extraDataSize)
		{
			FirmwareSceneChannelAssignmentStruct sceneChannelAssignment = new FirmwareSceneChannelAssignmentStruct();
			int numWritten = 0;
			try
			{
				Directory.CreateDirectory(path);

				for (int ai = 0; ai < systemData.Areas.Count; ai++)
				{
					AreaModel area = systemData.Areas[ai];
					Directory.CreateDirectory(Path.Combine(path, area.Id.ToString()));
					// Starting at 1 leaves out the room at index 0; a room whose Id is 0 is
					// skipped too.
					for (int i = 1; i < area.RoomCount; i++)
					{
						PC_Config_Software.Room.RoomModel curRoom = area.GetRoomByIndex(i);
						if (curRoom.Id == 0)
						{
							continue; // Cluster Controller
						}

						Directory.CreateDirectory(Path.Combine(path, area.Id.ToString(), "Room", string.Format("{0:x}", curRoom.Id)));
						Directory.CreateDirectory(Path.Combine(path, area.Id.ToString(), "Room", string.Format("{0:x}", curRoom.Id),
						                                       "Channels"));
						foreach (ChannelAssignmentModel channel in curRoom.ChannelAssignmentCollection)
						{
							// Ignore unassigned channels.
							if (channel.TargetType == Constants.ChannelTargetTypeEnum.NA)
							{
								continue;
							}

							try
							{
								// Model channel 0 becomes C1.bin, which ReadBinary turns back into
								// 0. FileMode.Create overwrites an existing file.
								using (var writer = new BinaryWriter(File.Open(
									Path.Combine(path, area.Id.ToString(), "Room", string.Format("{0:x}", curRoom.Id),
									             "Channels\\C" + (channel.ChannelNumber + 1) + ".bin"), FileMode.Create)))
								{
									writer.Write(ConverterVersion);
									// The length field is struct size minus the 2 CRC bytes plus
									// extraDataSize. For a 20-byte struct and extraDataSize 6 it
									// is 24, and each record takes 26 bytes, as ReadBinary
									// expects.
									short sizeOfConfigStruct =
										(short) (Marshal.SizeOf(typeof (FirmwareSceneChannelAssignmentStruct)) - 2);
									writer.Write((short) (sizeOfConfigStruct + extraDataSize));


									sceneChannelAssignment.Attribute = 0;
									if (channel.MasterAffects)
										sceneChannelAssignment.Attribute++;
									if (channel.NonDimming)
										sceneChannelAssignment.Attribute += 2;
									if (channel.ShadeChannel)
										sceneChannelAssignment.Attribute += 4;
									if (channel.RaiseLower)
										sceneChannelAssignment.Attribute += 8;
									if (channel.ShadeBlackout)
										sceneChannelAssignment.Attribute += 16;

									// Names shorter than 32 characters are filled out with nulls
									// to the field width.
									sceneChannelAssignment.Name = channel.Name.PadRight(32, (char) 0x00).ToCharArray(); // pad with Nulls
									sceneChannelAssignment.ControlId = channel.TargetId;

									// 1 = Group
									// 2 = Zone
									if (channel.TargetType == Constants.ChannelTargetTypeEnum.Group)
									{
										sceneChannelAssignment.ControlType = 1;
									}
									else if (channel.TargetType == Constants.ChannelTargetTypeEnum.Zone)
									{
										sceneChannelAssignment.ControlType = 2;
									}
									else
									{
										// Target types other than group and zone are written as 0,
										// which ReadBinary maps to neither.
										sceneChannelAssignment.ControlType = 0;
									}

									// Bytes past the struct start as zeros. A channel with no or
									// shorter UndefinedData gets zero fill, and longer
									// UndefinedData is cut to extraDataSize.
									byte[] rawRecord =
										new byte[Marshal.SizeOf(sceneChannelAssignment.GetType()) + extraDataSize];
									GCHandle gcHandle = GCHandle.Alloc(rawRecord, GCHandleType.Pinned);
									// Marshalled once to get the bytes the CRC covers, then again
									// below so the buffer holds the new CRC before it is written.
									Marshal.StructureToPtr(sceneChannelAssignment, gcHandle.AddrOfPinnedObject(), true);

									if (channel.UndefinedData != null)
									{
										Buffer.BlockCopy(channel.UndefinedData, 0, rawRecord, Marshal.SizeOf(sceneChannelAssignment.GetType()), Math.Min(channel.UndefinedData.Length, extraDataSize));
									}

									sceneChannelAssignment.CRC16 = FrescoFileUtilities.GetCRC16(rawRecord);

									Marshal.StructureToPtr(sceneChannelAssignment, gcHandle.AddrOfPinnedObject(), true);

									writer.Write(rawRecord, 0, rawRecord.Length);
									gcHandle.Free();
									// Counted only after the record is written, so the result is
									// the number of channel files produced.
									++numWritten;
								}
							}
							catch (Exception e)
							{
								ErrorHandler.ErrorMessage(
									"Error writing channel file (" + Path.Combine(
										path, area.Id.ToString(), "Room", string.Format("{0:x}", curRoom.Id),
										"Channels\\C" + (channel.ChannelNumber + 1) + ".bin") + ").",
									ErrorTypes.FileError,
									MethodBase.GetCurrentMethod().Name,
									e,
									TraceEventType.Error);
								// Stops at the first failure; files written so far are not
								// removed.
								return -1;
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				ErrorHandler.ErrorMessage(
					"Error loading scene channel file.",
					ErrorTypes.FileError,
					MethodBase.GetCurrentMethod().Name,
					e,
					TraceEventType.Error);
				return -1;
			}

			return numWritten;
		}
	}
}
