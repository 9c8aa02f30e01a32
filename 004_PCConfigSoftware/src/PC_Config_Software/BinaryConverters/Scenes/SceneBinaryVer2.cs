/*
 * Converts room scenes between the in-memory room and system models and version-2 firmware scene
 * files. WriteBinary walks each area, each room with a non-zero id and each valid scene. For each
 * scene it fills one packed FirmwareSceneStruct from the model and the channel's output
 * capabilities, appends optional extra bytes, stamps a CRC16 and writes S{id}.bin under
 * area/Room/{room id in hex}/Scenes. ReadBinary takes one such file, checks the version byte and
 * the record size, then marshals each fixed-size record back into the struct and updates or
 * creates the scene named by the file's digits. Both sides share the same header (a version byte
 * and an Int16 size that leaves out the CRC) and the same packing of a script id into the
 * ChannelCount and FadeTime fields.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using PC_Config_Software.App;
using PC_Config_Software.Area;
using PC_Config_Software.LibraryLoaders.ViewModel;
using PC_Config_Software.Model;
using PC_Config_Software.Room;
using PC_Config_Software.Scene;
using PC_Config_Software.Utility;

namespace PC_Config_Software.BinaryConverters.Scenes
{
  /// <summary>
  /// Holds no state of its own: everything lives in the caller's models and the files, and each
  /// call builds its own struct and buffers.
  /// </summary>
  public static class SceneBinaryVer2
  {
    /// <summary>
    /// Written as the first byte of every scene file; ReadBinary refuses a file whose first byte
    /// differs from this value.
    /// </summary>
    private const byte ConverterVersion = 2;


    /// <summary>
    /// Pack = 1 removes padding, so the fields sit in the file in exactly this order, and
    /// Marshal.SizeOf gives the record length, CRC included, that both reader and writer use as the
    /// base size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct FirmwareSceneStruct
    {
      /// <summary>
      /// Stored first in each record. ReadBinary treats 0 as "no CRC" and ignores the whole record;
      /// WriteBinary computes the CRC while this field is still 0 and then writes it in.
      /// </summary>
      public ushort CRC16;
      public FrescoFileUtilities.FirmwareSceneType SceneType;
      /// <summary>
      /// Exactly 32 characters on disk; WriteBinary pads shorter names with '\0'.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
      public Char[] Name;
      public byte Pad1;
      /// <summary>
      /// For Static scenes this is the channel count; for Script scenes it carries bits 0–7 of the
      /// script id.
      /// </summary>
      public byte ChannelCount;
      /// <summary>
      /// For Static scenes this is the fade time; for Script scenes its low 24 bits carry bits 8–31
      /// of the script id.
      /// </summary>
      public uint FadeTime;
      /// <summary>
      /// Always 72 slots in the record, however many channels the room uses; slots are addressed by
      /// index.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 72)]
      public FrescoFileUtilities.FirmwareSceneChannelAttributeStruct[] FirmwareSceneChannelAttributes;
    }

    /// <summary>
    /// Loads one scene file into room.Scenes. Returns false on a wrong version byte, a size field
    /// too small for the struct, a truncated record or an IOException. Returns true otherwise,
    /// including for an empty file or one whose records are all skipped. Other exceptions, such as
    /// those from the path checks below, reach the caller.
    /// </summary>
    internal static bool ReadBinary(string fileAndPath, RoomModel room)
    {
      // Counts records that carry a non-zero CRC, good or bad, so the error message can number the
      // failing record: a good first record makes it 1, and a bad second record is then reported
      // as scene #2.
      uint sceneChecksumError = 0;

      try
      {
        // In the layout WriteBinary produces (area/Room/roomHex/Scenes/S{id}.bin), the
        // fifth-from-last component is the area id and the third-from-last is the room id in hex.
        // A path with fewer than five components throws IndexOutOfRangeException here.
        string[] pathComponents = fileAndPath.Split(Path.DirectorySeparatorChar);
        string sceneRecord = pathComponents[pathComponents.Length - 5];
        string roomRecord = pathComponents[pathComponents.Length - 3];

        // The area component must parse as a decimal 0–255 and the room component as hex that fits
        // a uint. Otherwise FormatException or OverflowException is thrown, which the IOException
        // handler below does not catch.
        Convert.ToByte(sceneRecord); //Ensure scene record is valid, otherwise will throw an exception.
        Convert.ToUInt32(roomRecord, 16);

        using (BinaryReader binaryReader = new BinaryReader(File.Open(fileAndPath, FileMode.Open, FileAccess.Read)))
        {
          // A zero-length file adds nothing and the method still returns true.
          if (binaryReader.BaseStream.Length > 0)
          {
            // Keeps only the digits and dots of the file name, so "S12" gives scene 12. The index
            // is taken once, so every record in the file updates that same scene and the last
            // accepted record wins.
            byte sceneIndex = Convert.ToByte(Regex.Replace(Path.GetFileNameWithoutExtension(fileAndPath), "[^.0-9]", string.Empty));
            //Check Format Version
            byte loadVersion = binaryReader.ReadByte();
            if (loadVersion != ConverterVersion)
            {
              ErrorHandler.ErrorMessage("The scene file version is " + loadVersion + ", expecting " + ConverterVersion + ".", ErrorTypes.IncompatibleVersion, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
              return false;
            }

            // Record length without the 2-byte CRC; the same value is used for every record in the
            // file.
            short sizeOfData = binaryReader.ReadInt16();
            FirmwareSceneStruct firmwareSceneStruct;

            // baseSize includes the CRC, so each record is sizeOfData + 2 bytes and must be at
            // least baseSize long to hold the struct.
            int baseSize = Marshal.SizeOf(typeof(FirmwareSceneStruct));
            if (sizeOfData + 2 < baseSize)
            {
              ErrorHandler.ErrorMessage("The scene record size is " + sizeOfData + ", expecting at least " + (baseSize - 2) + ".", ErrorTypes.CorruptedData, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
              return false;
            }

            // Reads fixed-length records back to back until the stream position reaches its end
            // exactly.
            while (binaryReader.BaseStream.Position != binaryReader.BaseStream.Length)
            {
              // ReadBytes returns fewer bytes at the end of the stream instead of throwing, hence
              // the explicit length check.
              byte[] data = binaryReader.ReadBytes(sizeOfData + 2);
              if (data.Length < sizeOfData + 2)
              {
                ErrorHandler.ErrorMessage("The scene file (" + fileAndPath + ") ends inside a scene record.", ErrorTypes.CorruptedData, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
                return false;
              }
              // Pinning keeps the array from moving while PtrToStructure reads the first baseSize
              // bytes. Bytes past baseSize are not part of the struct and are kept below as extra
              // data.
              GCHandle pinnedStruct = GCHandle.Alloc(data, GCHandleType.Pinned);
              firmwareSceneStruct = (FirmwareSceneStruct)Marshal.PtrToStructure(pinnedStruct.AddrOfPinnedObject(), typeof(FirmwareSceneStruct));
              pinnedStruct.Free();

              //Check for an existing CRC
              if (firmwareSceneStruct.CRC16 != 0)
              {
                //Check the calculated CRC
                if (firmwareSceneStruct.CRC16 != FrescoFileUtilities.GetCRC16(data))
                {
                  // continue skips only this record; later records in the file are still read.
                  ErrorHandler.ErrorMessage("Error in CRC calculation in scene file for scene #" + ++sceneChecksumError, ErrorTypes.CorruptedData, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
                  continue;
                }

                // Counted here as well, so the numbering stays in step with records that passed
                // the check.
                sceneChecksumError++;

                // A deleted record changes nothing in room.Scenes; a scene loaded earlier keeps
                // its values.
                if (firmwareSceneStruct.SceneType == FrescoFileUtilities.FirmwareSceneType.Deleted)
                {
                  // The channel slots are part of the record already read, so nothing more is
                  // taken from the stream.
                }
                else if (firmwareSceneStruct.SceneType == FrescoFileUtilities.FirmwareSceneType.Static)
                {
                  // When GetScene returns null, a new scene with this index is created and added;
                  // otherwise the existing scene's fields are overwritten.
                  SceneModel theScene = room.Scenes.GetScene(sceneIndex);
                  if (theScene == null)
                  {
                    theScene = new SceneModel(sceneIndex);
                    room.Scenes.Add(theScene, false);
                  }
                  theScene.Name = (string)(FixedLengthString)firmwareSceneStruct.Name;
                  theScene.SceneType = firmwareSceneStruct.SceneType;
                  theScene.FadeTime = (int)firmwareSceneStruct.FadeTime / 1;
                  theScene.NumberOfChannels = firmwareSceneStruct.ChannelCount;
                  theScene.Valid = true;
                  // The channel list is rebuilt from scratch with one entry per room channel,
                  // taken from slots 0 to room.NumberOfChannels - 1. Because the slot array has 72
                  // entries, the room must not have more channels than that.
                  theScene.ChannelAttributeCollection.Clear();
                  for (byte i = 0; i < room.NumberOfChannels; i++)
                  {
                    //create a channel attribute object
                    ChannelAttributeModel channelAttribute = new ChannelAttributeModel(i, firmwareSceneStruct.FirmwareSceneChannelAttributes[i]);
                    theScene.ChannelAttributeCollection.Add(channelAttribute);
                  }
                  // Bytes beyond the struct are kept verbatim so WriteBinary can write them back.
                  // Example: if sizeOfData is baseSize - 2 + 10, size is 10 and data[baseSize] to
                  // data[baseSize + 9] are copied.
                  if (sizeOfData > baseSize - 2)
                  {
                    int size = sizeOfData - (baseSize - 2);
                    theScene.UndefinedData = new byte[size];
                    Buffer.BlockCopy(data, baseSize, theScene.UndefinedData, 0, size);
                  }
                  else if (Constants.CreatePhatFiles)
                  {
                    // With no extra bytes and CreatePhatFiles set, a fixed marker array is stored
                    // instead, so the scene still carries extra data on the next write.
                    theScene.UndefinedData = new byte[] { 80, 104, 97, 116, 32, 70, 105, 108, 101 }; //Phat File
                  }
                }
                else if (firmwareSceneStruct.SceneType == FrescoFileUtilities.FirmwareSceneType.Script)
                {
                  SceneModel theScene = room.Scenes.GetScene(sceneIndex);
                  if (theScene == null)
                  {
                    theScene = new SceneModel(sceneIndex);
                    room.Scenes.Add(theScene, false);
                  }
                  theScene.Name = (string)(FixedLengthString)firmwareSceneStruct.Name;
                  theScene.SceneType = firmwareSceneStruct.SceneType;
                  // Rebuilds the script id from three pieces. ChannelCount gives bits 0–7,
                  // FadeTime bits 0–7 become bits 8–15, and FadeTime bits 8–23 become bits 16–31.
                  // Example: ChannelCount 0x34 and FadeTime 0x5612 give 0x1200 and 0x560000, so
                  // ScriptId is 0x561234.
                  uint index = firmwareSceneStruct.ChannelCount;
                  index += (firmwareSceneStruct.FadeTime & 0xFF) << 8;
                  index += ((firmwareSceneStruct.FadeTime >> 8) & 0xffff) << 16;
                  theScene.ScriptId = index;
                  theScene.Valid = true;
                  theScene.ChannelAttributeCollection.Clear();
                  for (byte i = 0; i < room.NumberOfChannels; i++)
                  {
                    //create a channel attribute object
                    ChannelAttributeModel channelAttribute = new ChannelAttributeModel(i, firmwareSceneStruct.FirmwareSceneChannelAttributes[i]);
                  }
                  // Extra trailing bytes are kept the same way as for static scenes.
                  if (sizeOfData > baseSize - 2)
                  {
                    int size = sizeOfData - (baseSize - 2);
                    theScene.UndefinedData = new byte[size];
                    Buffer.BlockCopy(data, baseSize, theScene.UndefinedData, 0, size);
                  }
                  else if (Constants.CreatePhatFiles)
                  {
                    theScene.UndefinedData = new byte[] { 80, 104, 97, 116, 32, 70, 105, 108, 101 }; //Phat File
                  }
                }
              }
            }
          }
        }
      }
      catch (IOException ex)
      {
        // Only I/O failures are reported here, after which the method returns false.
        ErrorHandler.ErrorMessage("Error loading scene file (" + fileAndPath + ").", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, ex, TraceEventType.Error);
        return false;
      }

      return true;
    }

    /// <summary>
    /// Writes one file per valid scene and returns how many were written, or -1 after the first
    /// scene that fails; files written before the failure stay on disk. extraDataSize bytes are
    /// appended to every record and counted in the size field.
    /// </summary>
    internal static int WriteBinary(string path, SystemDataModel systemData, ushort extraDataSize)
    {
      int sceneCount = 0;

      // CreateDirectory does nothing when the folder already exists, so repeated runs reuse the
      // same tree.
      Directory.CreateDirectory(path);
      // One struct is reused for every scene, so each scene's record is built by clearing it and
      // setting the fields below.
      FirmwareSceneStruct sceneStruct = new FirmwareSceneStruct();
      sceneStruct.FirmwareSceneChannelAttributes = new FrescoFileUtilities.FirmwareSceneChannelAttributeStruct[72];

      //Loop on Areas
      for (int areaIndex = 0; areaIndex < systemData.Areas.Count; areaIndex++)
      {
        AreaModel area = systemData.Areas[areaIndex];
        Directory.CreateDirectory(Path.Combine(path, area.Id.ToString()));
        //Loop on Rooms

        for (int roomIndex = 0; roomIndex < area.RoomCount; roomIndex++)
        {
          RoomModel room = area.GetRoomByIndex(roomIndex);
          // Rooms with id 0 are skipped: no folders and no scene files are made for them.
          if (room.Id != 0)
          {
            //Build the directory structure of areas/rooms/Scenes
            Directory.CreateDirectory(Path.Combine(path, area.Id.ToString(), "Room", string.Format("{0:x}", room.Id)));
            Directory.CreateDirectory(Path.Combine(path, area.Id.ToString(), "Room", string.Format("{0:x}", room.Id), "Scenes"));

            //Loop on Scenes
            if (room.Scenes != null && room.Scenes.Count > 0)
            {
              for (int sceneIndex = 0; sceneIndex < room.Scenes.Count; sceneIndex++)
              {
                SceneModel scene = room.Scenes.GetSceneByIndex(sceneIndex);
                //We need to write all of the scenes for all of the scene modes defined, but only if the scene is active
                if (scene.Valid)
                {
                  try
                  {
                    // FileMode.Create replaces any existing file for this scene id.
                    using (BinaryWriter binaryWriter = new BinaryWriter(File.Open(Path.Combine(path, area.Id.ToString(), "Room", string.Format("{0:x}", room.Id), "Scenes\\S" + scene.Id + ".bin"), FileMode.Create)))
                    {
                      binaryWriter.Write(ConverterVersion);
                      // The size field leaves out the 2-byte CRC but includes the extra data. The
                      // sum must fit in an Int16, because it is written as one and read back as
                      // one.
                      short sizeOfData = (short)(Marshal.SizeOf(typeof(FirmwareSceneStruct)) - 2);
                      binaryWriter.Write((short)(sizeOfData + extraDataSize)); // CRC doesn't count in the size.

                      // A new struct leaves every field zero, CRC16 included. Fields not set below
                      // are written as zero; for a deleted scene that is everything except the
                      // type and the name.
                      sceneStruct = new FirmwareSceneStruct();
                      sceneStruct.FirmwareSceneChannelAttributes = new FrescoFileUtilities.FirmwareSceneChannelAttributeStruct[72];
                      sceneStruct.SceneType = scene.SceneType;
                      sceneStruct.Name = scene.Name.PadRight(32, '\0').ToCharArray();
                      if (scene.SceneType != FrescoFileUtilities.FirmwareSceneType.Deleted)
                      {
                        if (scene.SceneType == FrescoFileUtilities.FirmwareSceneType.Static)
                        {
                          // ChannelCount comes from the room's last assigned channel, not from the
                          // size of the attribute collection.
                          sceneStruct.ChannelCount = room.GetLastAssignedChannel();
                          sceneStruct.FadeTime = (uint)scene.FadeTime * 1;
                          // Slot i is filled from the i-th attribute in the collection, and the
                          // collection must not exceed 72 entries. Slots past the collection's
                          // count keep their all-zero default rather than the BuildEmptyRecord
                          // values.
                          for (int firmwareSceneChannelIndex = 0; firmwareSceneChannelIndex < scene.ChannelAttributeCollection.Count; firmwareSceneChannelIndex++)
                          {
                            if (firmwareSceneChannelIndex < scene.ChannelAttributeCollection.Count)
                            {
                              ChannelAttributeModel channelAttributes = scene.ChannelAttributeCollection[firmwareSceneChannelIndex];
                              // A channel with no assignment gets an empty slot.
                              ChannelAssignmentModel channelAssignment = room.GetChannelAssignment(channelAttributes.ChannelNumber);
                              if (channelAssignment != null)
                              {
                                // Included is 1 only when the user included the channel and its
                                // target type is not NA.
                                if (channelAttributes.Include && channelAssignment.TargetType != Constants.ChannelTargetTypeEnum.NA)
                                {
                                  sceneStruct.FirmwareSceneChannelAttributes[firmwareSceneChannelIndex].Included = 1;
                                }
                                else
                                {
                                  sceneStruct.FirmwareSceneChannelAttributes[firmwareSceneChannelIndex].Included = 0;
                                }

                                OutputCapabilityViewModel outputCapabilities = channelAssignment.GetChannelCapability(systemData);

                                // Without capability data the slot is written empty. Each value
                                // below is copied only when the output supports it and is 0
                                // otherwise.
                                if (outputCapabilities != null)
                                {
                                  sceneStruct.FirmwareSceneChannelAttributes[firmwareSceneChannelIndex].AttributeFlag =
                                      (ushort)outputCapabilities.GetBinaryAttributeFlags();

                                  if (outputCapabilities.IntensitySupported)
                                  {
                                    sceneStruct.FirmwareSceneChannelAttributes[firmwareSceneChannelIndex].Intensity =
                                        channelAttributes.Intensity;
                                  }
                                  else
                                  {
                                    sceneStruct.FirmwareSceneChannelAttributes[firmwareSceneChannelIndex].Intensity = 0;
                                  }

                                  if (outputCapabilities.ShadeSupported)
                                  {
                                    sceneStruct.FirmwareSceneChannelAttributes[firmwareSceneChannelIndex].Shade =
                                        channelAttributes.Shade;
                                  }
                                  else
                                  {
                                    sceneStruct.FirmwareSceneChannelAttributes[firmwareSceneChannelIndex].Shade = 0;
                                  }

                                  // Each 8-bit colour component is spread to 16 bits by repeating
                                  // the byte: R = 0x80 becomes 0x8080, 255 becomes 0xFFFF and 0
                                  // stays 0.
                                  if (outputCapabilities.ColorSupported)
                                  {
                                    //We may need to change the red. RR RR*256 Green(G) Green(G)*256 Blue(B) Blue(B)*256
                                    //Red
                                    sceneStruct.FirmwareSceneChannelAttributes[firmwareSceneChannelIndex].Red =
                                        (ushort)(channelAttributes.MyColor.R * 256 + channelAttributes.MyColor.R);
                                    //Green
                                    sceneStruct.FirmwareSceneChannelAttributes[firmwareSceneChannelIndex].Green =
                                        (ushort)(channelAttributes.MyColor.G * 256 + channelAttributes.MyColor.G);
                                    //Blue
                                    sceneStruct.FirmwareSceneChannelAttributes[firmwareSceneChannelIndex].Blue =
                                        (ushort)(channelAttributes.MyColor.B * 256 + channelAttributes.MyColor.B);
                                    sceneStruct.FirmwareSceneChannelAttributes[firmwareSceneChannelIndex].Alpha = 0;
                                  }
                                  else
                                  {
                                    // Outputs without colour support get 0xFFFF in all three
                                    // colour fields, the same values BuildEmptyRecord uses.
                                    sceneStruct.FirmwareSceneChannelAttributes[firmwareSceneChannelIndex].Red = 0xFFFF;
                                    sceneStruct.FirmwareSceneChannelAttributes[firmwareSceneChannelIndex].Green = 0xFFFF;
                                    sceneStruct.FirmwareSceneChannelAttributes[firmwareSceneChannelIndex].Blue = 0xFFFF;
                                    sceneStruct.FirmwareSceneChannelAttributes[firmwareSceneChannelIndex].Alpha = 0;
                                  }
                                  if (outputCapabilities.ColorTempSupported)
                                  {
                                    sceneStruct.FirmwareSceneChannelAttributes[firmwareSceneChannelIndex].ColorTemp =
                                        channelAttributes.ColorTemp;
                                  }
                                  else
                                  {
                                    sceneStruct.FirmwareSceneChannelAttributes[firmwareSceneChannelIndex].ColorTemp = 0;
                                  }

                                  if (outputCapabilities.DeltaUVSupported)
                                  {
                                    sceneStruct.FirmwareSceneChannelAttributes[firmwareSceneChannelIndex].DeltaUV =
                                        channelAttributes.DeltaUV;
                                  }
                                  else
                                  {
                                    sceneStruct.FirmwareSceneChannelAttributes[firmwareSceneChannelIndex].DeltaUV = 0;
                                  }

                                  if (outputCapabilities.FocusSupported)
                                  {
                                    sceneStruct.FirmwareSceneChannelAttributes[firmwareSceneChannelIndex].Focus =
                                        channelAttributes.Focus;
                                  }
                                  else
                                  {
                                    sceneStruct.FirmwareSceneChannelAttributes[firmwareSceneChannelIndex].Focus = 0;
                                  }

                                  if (outputCapabilities.ZoomSupported)
                                  {
                                    sceneStruct.FirmwareSceneChannelAttributes[firmwareSceneChannelIndex].Zoom =
                                        channelAttributes.Zoom;
                                  }
                                  else
                                  {
                                    sceneStruct.FirmwareSceneChannelAttributes[firmwareSceneChannelIndex].Zoom = 0;
                                  }

                                  if (outputCapabilities.PanSupported)
                                  {
                                    sceneStruct.FirmwareSceneChannelAttributes[firmwareSceneChannelIndex].Pan =
                                        channelAttributes.Pan;
                                  }
                                  else
                                  {
                                    sceneStruct.FirmwareSceneChannelAttributes[firmwareSceneChannelIndex].Pan = 0;
                                  }

                                  if (outputCapabilities.TiltSupported)
                                  {
                                    sceneStruct.FirmwareSceneChannelAttributes[firmwareSceneChannelIndex].Tilt =
                                        channelAttributes.Tilt;
                                  }
                                  else
                                  {
                                    sceneStruct.FirmwareSceneChannelAttributes[firmwareSceneChannelIndex].Tilt = 0;
                                  }

                                  sceneStruct.FirmwareSceneChannelAttributes[firmwareSceneChannelIndex].InValid = 0;
                                }
                                else
                                {
                                  BuildEmptyRecord(ref sceneStruct.FirmwareSceneChannelAttributes[firmwareSceneChannelIndex]);
                                }
                              }
                              else
                              {
                                BuildEmptyRecord(ref sceneStruct.FirmwareSceneChannelAttributes[firmwareSceneChannelIndex]);
                              }
                            }
                            else
                            {
                              BuildEmptyRecord(ref sceneStruct.FirmwareSceneChannelAttributes[firmwareSceneChannelIndex]);
                            }
                          }
                        }
                        else if (scene.SceneType == FrescoFileUtilities.FirmwareSceneType.Script)
                        {
                          // Inverse of the packing in ReadBinary. Bits 0–7 of ScriptId go to
                          // ChannelCount, bits 8–15 to FadeTime bits 0–7, and bits 16–31 to
                          // FadeTime bits 8–23. Example: ScriptId 0x561234 gives ChannelCount 0x34
                          // and FadeTime 0x12 | 0x5600 = 0x5612.
                          sceneStruct.ChannelCount = (byte)(scene.ScriptId & 0xFF);
                          sceneStruct.FadeTime = (byte)((byte)(scene.ScriptId >> 8) & 0xFF);
                          sceneStruct.FadeTime |= ((scene.ScriptId >> 16) & 0xFFFF) << 8;
                        }
                      }

                      //Try to cast the struct to an array
                      byte[] theArray = new byte[Marshal.SizeOf(sceneStruct.GetType()) + extraDataSize];
                      // The buffer holds the struct followed by extraDataSize bytes that start out
                      // zero. The first StructureToPtr lays out the struct with CRC16 still 0.
                      GCHandle pinnedPacket = GCHandle.Alloc(theArray, GCHandleType.Pinned);
                      Marshal.StructureToPtr(sceneStruct, pinnedPacket.AddrOfPinnedObject(), true);

                      // Extra data is cut to extraDataSize, and if it is shorter the rest of the
                      // tail stays zero. It is copied before the CRC is taken so the CRC covers
                      // it.
                      if (scene.UndefinedData != null)
                      {
                        //we copy the data back into the array in order to write it back out.
                        Buffer.BlockCopy(scene.UndefinedData, 0, theArray, Marshal.SizeOf(sceneStruct.GetType()),
                            Math.Min(scene.UndefinedData.Length, extraDataSize));
                      }

                      // The CRC is taken over the whole buffer, struct and tail, while the CRC
                      // field still holds 0.
                      sceneStruct.CRC16 = FrescoFileUtilities.GetCRC16(theArray);

                      // Marshalling again writes the CRC into the first two bytes. Only the
                      // struct's region is rewritten, so the copied tail bytes stay in place.
                      Marshal.StructureToPtr(sceneStruct, pinnedPacket.AddrOfPinnedObject(), true);

                      //Force everything out to the file
                      binaryWriter.Write(theArray, 0, theArray.Length);
                      pinnedPacket.Free();

                      // Counts only files written completely.
                      sceneCount++;
                    }
                  }
                  catch (Exception ex)
                  {
                    ErrorHandler.ErrorMessage("Error writing scene file (" + Path.Combine(path, area.Id.ToString(), "Room", string.Format("{0:x}", room.Id), "Scenes\\S" + scene.Id + ".bin") + ").", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, ex, TraceEventType.Error);
                    // Any exception for one scene ends the whole run with -1; later areas, rooms
                    // and scenes are not written.
                    return -1;
                  }
                }
              }
            }
          }
        }
      }

      return sceneCount;
    }

    //                         Included    0
    //                        AttributeFlag 0x0001
    //                        Intensity   0
    //                        Shade     0
    //                        Red       65535
    //                        Green     65535
    //                        Blue      65535
    //                        Alpha     0
    //                        ColorTemp 	0
    //                        DeltaUV 	0
    //                        Focus 		0
    //                        Zoom 		0
    //                        Pan 		0
    //                        Tilt 		0
    //                        InValid 	0
    private static void BuildEmptyRecord(ref FrescoFileUtilities.FirmwareSceneChannelAttributeStruct firmwareSceneChannelStruct)
    {
      // Used for slots whose channel has no assignment or no capability data; it sets every field
      // of the slot to the values listed above.
      firmwareSceneChannelStruct.Included = 0;
      firmwareSceneChannelStruct.AttributeFlag = 0x0001;
      firmwareSceneChannelStruct.Intensity = 0;
      firmwareSceneChannelStruct.Shade = 0;
      firmwareSceneChannelStruct.Red = 0xFFFF;
      firmwareSceneChannelStruct.Green = 0xFFFF;
      firmwareSceneChannelStruct.Blue = 0xFFFF;
      firmwareSceneChannelStruct.Alpha = 0;
      firmwareSceneChannelStruct.ColorTemp = 0;
      firmwareSceneChannelStruct.DeltaUV = 0;
      firmwareSceneChannelStruct.Focus = 0;
      firmwareSceneChannelStruct.Zoom = 0;
      firmwareSceneChannelStruct.Pan = 0;
      firmwareSceneChannelStruct.Tilt = 0;
      firmwareSceneChannelStruct.InValid = 0;
    }
  }
}
