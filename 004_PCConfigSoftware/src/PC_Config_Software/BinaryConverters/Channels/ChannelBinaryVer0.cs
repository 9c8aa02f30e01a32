/*
 * Reads and writes per-room channel assignment files in the version 0 layout: one leading byte,
 * then fixed-size FirmwareSceneChannelAssignmentStruct records with no size header. WriteBinary
 * lays files out as path/area/Room/roomHex/Channels/C<n>.bin, and ReadBinary relies on that shape,
 * taking the channel from the file name and the area and room from the folder names. Each valid
 * record fills the room's matching ChannelAssignmentModel and adds a group or zone to systemData
 * if the target is not there yet. Attribute flag bits and the 1/2 ControlType codes are encoded
 * and decoded the same way in both directions.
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
	public static class ChannelBinaryVer0
	{
		private static Logger Log { get; } = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// WriteBinary writes a literal 0 as the leading byte, and ReadBinary skips that byte
		/// without comparing it to this value.
		/// </summary>
		private const byte ConverterVersion = 0;

		/// <summary>
		/// Loads one channel file into room. The file name gives the channel, and each record with
		/// a nonzero, matching CRC fills that channel's assignment. Returns false only on an
		/// IOException; exceptions from parsing the path or file name are not caught here.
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
				// In the layout WriteBinary creates, the segment five from the end is the area
				// folder (decimal) and the one three from the end is the room folder (hex). For
				// example, ...\3\Room\1a\Channels\C5.bin gives area 3 and room 0x1A = 26.
				string theRoomIdString = directoryPath[directoryPath.Length - 5];
				string theAreaIdString = directoryPath[directoryPath.Length - 3];

				byte theAreaId = Convert.ToByte(theRoomIdString);
				uint theRoomId = Convert.ToUInt32(theAreaIdString, 16);

				using (var channelFile = new BinaryReader(File.Open(fileAndPath, FileMode.Open, FileAccess.Read)))
				{
					// Skips the single leading byte. The channel id then comes from the file name
					// with everything but digits and dots removed: C12.bin gives 12, stored
					// 0-based as 11.
					channelFile.ReadByte();

					// Pull file name out of the filename string
					byte theChannelId = Convert
						.ToByte(Regex.Replace(Path.GetFileNameWithoutExtension(fileAndPath), "[^.0-9]", string.Empty));

					// hardware is 0 based, PC is 1 based
					theChannelId -= 1;

					/* Process device record data */
					while (channelFile.BaseStream.Position != channelFile.BaseStream.Length)
					{
						FirmwareSceneChannelAssignmentStruct lClrRecord;
						int sizeOfConfigChannelRecord = Marshal.SizeOf(typeof (FirmwareSceneChannelAssignmentStruct));
						// Every record is exactly the marshalled struct size. A short read at the
						// end means a truncated file and ends the loop with a message.
						var configStructBytes = channelFile.ReadBytes(sizeOfConfigChannelRecord);
						if (configStructBytes.Length < sizeOfConfigChannelRecord)
						{
							ErrorHandler.ErrorMessage(
								"Incomplete record in Channel file after record #" + validChannelId,
								ErrorTypes.CorruptedData,
								MethodBase.GetCurrentMethod().Name,
								null,
								TraceEventType.Error);
							break;
						}

						// Pinning holds the byte array in place while PtrToStructure copies the
						// packed fields out of it.
						GCHandle gcHandle = GCHandle.Alloc(configStructBytes, GCHandleType.Pinned);
						lClrRecord = (FirmwareSceneChannelAssignmentStruct) Marshal.PtrToStructure(
							gcHandle.AddrOfPinnedObject(), typeof (FirmwareSceneChannelAssignmentStruct));
						gcHandle.Free();

						// If record is valid
						if (lClrRecord.CRC16 != 0)
						{
							// Validate CRC
							if (lClrRecord.CRC16 != FrescoFileUtilities.GetCRC16(configStructBytes))
							{
								// Both the bad-CRC path and the good path bump validChannelId, so
								// it counts records with a nonzero CRC. The stored CRC must equal
								// GetCRC16 over the full record bytes.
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

								// A channel id the room does not hold is reported, that record is
								// skipped, and reading goes on with the next one.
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
								// Attribute is a bit set. A value of 5 sets MasterAffects (1) and
								// ShadeChannel (4) and clears the other three flags.
								channelAssignment.MasterAffects = (lClrRecord.Attribute & 1) > 0;
								channelAssignment.NonDimming = (lClrRecord.Attribute & 2) > 0;
								channelAssignment.ShadeChannel = (lClrRecord.Attribute & 4) > 0;
								channelAssignment.RaiseLower = (lClrRecord.Attribute & 8) > 0;
								channelAssignment.ShadeBlackout = (lClrRecord.Attribute & 16) > 0;
								channelAssignment.Name = (string) (FixedLengthString) lClrRecord.Name;
								channelAssignment.TargetId = lClrRecord.ControlId;

								// ControlType 1 targets a group and 2 a zone; any other value
								// leaves TargetType as it was.
								if (lClrRecord.ControlType == 1) // 1 = Group
								{
									// If no group with this id exists, one named like "Group 12"
									// is added to systemData so the channel has a target.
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
										// A referenced zone that is not defined yet is created
										// with a default name such as "Zone 7", and the warning
										// logs where it came from.
										Log.Warn(
											$"No zone with Id {channelAssignment.TargetId} was found for channel {channelAssignment.ChannelNumber}. Creating a new one");
										systemData.Zones
										          .AddZone(
											          new ZoneModel(channelAssignment.TargetId,
											                        "Zone " + channelAssignment.TargetId), true);
									}
								}

								channelAssignment.Type = Constants.ChannelRecType.Invalid;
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
				return false;
			}
			return true;
		}

		/// <summary>
		/// Pack = 1 with a 32-element char array. The record is CRC, control type, control id,
		/// name, a pad byte and the attribute byte, in that order, with no gaps.
		/// </summary>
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
		/// Writes one file per assigned channel in the rooms visited below, creating the area,
		/// Room, room-hex and Channels folders first. Returns -1 at the first failure, leaving any
		/// files already written in place.
		/// </summary>
		internal static int WriteBinary(
			string path,
			PC_Config_Software.App.SystemDataModel systemData)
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
					// skipped as well.
					for (int i = 1; i < area.RoomCount; i++)
					{
						PC_Config_Software.Room.RoomModel curRoom = area.GetRoomByIndex(i);
						if (curRoom.Id == 0)
						{
							continue; // Cluster Controller
						}

						// Room folders use the id in lowercase hex (26 becomes "1a"), which
						// ReadBinary parses back with base 16.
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
								// Channel numbers are 0-based in the model and 1-based in file
								// names: channel 0 is written to C1.bin. FileMode.Create replaces
								// any existing file.
								using (var writer = new BinaryWriter(File.Open(
									Path.Combine(path, area.Id.ToString(), "Room", string.Format("{0:x}", curRoom.Id),
									             "Channels\\C" + (channel.ChannelNumber + 1) + ".bin"), FileMode.Create)))
								{
									// One 0 byte heads the file with no size field after it,
									// matching the byte ReadBinary skips.
									writer.Write((byte) 0);

									// Sets the same bits ReadBinary tests; NonDimming and
									// RaiseLower together give 2 + 8 = 10.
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

									// The name is null-padded and cut to 32 characters so it
									// fits the 32-char field.
									sceneChannelAssignment.Name = channel.Name.PadRight(32, (char) 0x00).Substring(0, 32).ToCharArray(); // pad with Nulls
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

									// The struct is marshalled once to get the bytes the CRC
									// covers, then again so the buffer holds the new CRC before it
									// is written.
									byte[] lRawRecord = new byte[Marshal.SizeOf(sceneChannelAssignment.GetType())];
									GCHandle gcHandle = GCHandle.Alloc(lRawRecord, GCHandleType.Pinned);
									Marshal.StructureToPtr(sceneChannelAssignment, gcHandle.AddrOfPinnedObject(), true);

									sceneChannelAssignment.CRC16 = FrescoFileUtilities.GetCRC16(lRawRecord);

									Marshal.StructureToPtr(sceneChannelAssignment, gcHandle.AddrOfPinnedObject(), true);

									writer.Write(lRawRecord, 0, lRawRecord.Length);
									gcHandle.Free();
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
								// Any failure on one channel file ends the whole write here.
								return -1;
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				ErrorHandler.ErrorMessage(
					"Error loading scene channel files.",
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
