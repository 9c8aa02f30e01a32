/*
 * Converts room scenes between the in-memory scene models and binary scene files laid out as the
 * firmware's packed scene record. WriteBinary walks every area, room and valid scene, builds a
 * FirmwareSceneStruct, marshals it into a byte buffer, stamps a CRC16 over that buffer, and writes
 * it after one version byte to <path>/<area>/Room/<room hex>/Scenes/S<id>.bin. ReadBinary handles
 * one such file: it reads the version byte, marshals fixed-size records back into the struct,
 * checks each CRC, and creates or updates the scene in the given room. Both methods share the
 * struct layout, the 72-slot channel array and the packing of a script id into ChannelCount and
 * FadeTime, so a change to one must be mirrored in the other.
 */
using System;
using System.Runtime.InteropServices;

using PC_Config_Software.Utility;
using PC_Config_Software.Room;
using PC_Config_Software.App;
using PC_Config_Software.Model;
using System.IO;
using PC_Config_Software.Scene;
using System.Diagnostics;
using System.Xaml;
using System.Text.RegularExpressions;
using System.Reflection;

using PC_Config_Software.Area;
using PC_Config_Software.LibraryLoaders.ViewModel;
using NLog;

namespace PC_Config_Software.BinaryConverters.Scenes
{
    /// <summary>
    /// Holds no state of its own; every method is static and works only on the models and paths
    /// passed in.
    /// </summary>
    public static class SceneBinaryVer0
    {
        /// <summary>
        /// Written as the first byte of every scene file; ReadBinary consumes this byte before the
        /// first record.
        /// </summary>
        private const byte ConverterVersion = 0;

        #region Binary Structs

        /// <summary>
        /// Scene Structure - matches C struct from firmware
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)] 
        internal struct FirmwareSceneStruct
        {
            /// <summary>
            /// Checksum of the packed record, computed by WriteBinary while this field is still
            /// zero; ReadBinary skips a record whose stored value is 0 without any message.
            /// </summary>
            public UInt16 CRC16; 
            public FrescoFileUtilities.FirmwareSceneType SceneType;
            /// <summary>
            /// Exactly 32 characters in the binary layout; WriteBinary pads the scene name with
            /// '\0' to fill it, and ReadBinary turns it back into a String through
            /// FixedLengthString.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public char[] Name;
            public Byte Pad1;
            /// <summary>
            /// For Static scenes this is the room's last assigned channel; for Script scenes it
            /// carries the low byte of ScriptId instead.
            /// </summary>
            public Byte ChannelCount;
            /// <summary>
            /// For Static scenes this is the model's fade time; for Script scenes it carries bits 8
            /// to 31 of ScriptId, shifted down by 8.
            /// </summary>
            public UInt32 FadeTime;
            /// <summary>
            /// Always 72 slots in the file, whatever the room's channel count; WriteBinary fills
            /// slots it has no data for through BuildEmptyRecord.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 72)] public FrescoFileUtilities.FirmwareSceneChannelAttributeStruct[] FirmwareSceneChannelAttributes;
        }
        #endregion Binary Structs

        /// <summary>
        /// Read in all scenes in a file
        /// </summary>
        /// <param name="fileAndPath"></param>
        /// <param name="room"></param>
        internal static Boolean ReadBinary(String fileAndPath, RoomModel room)
        {
            // Counts records with a nonzero CRC, whether they pass the check or not, so messages
            // can name the failing record; records with CRC 0 are not counted.
            UInt32 validOffset = 0;
            try
            {
                // The path is split into folders so ids can be taken from the layout WriteBinary
                // creates: .../<area>/Room/<room hex>/Scenes/S<id>.bin, with the file name as the
                // last element.
                String[] folderNames = fileAndPath.Split(new char[] { Path.DirectorySeparatorChar });

                // The area folder is fifth from the end and must be a decimal byte, e.g.
                // ".../3/Room/1a/Scenes/S5.bin" gives 3.
                Byte areaId = Convert.ToByte(folderNames[folderNames.Length - 5]);
                // The room folder is third from the end and is parsed as hexadecimal, matching the
                // "x" format used on write, so "1a" gives 26.
                UInt32 roomId = Convert.ToUInt32(folderNames[folderNames.Length - 3], 16);

                // Opened read-only; the using block closes the file on every exit, including the
                // break on an incomplete record.
                using (BinaryReader reader = new BinaryReader(File.Open(fileAndPath, FileMode.Open, FileAccess.Read)))
                {
                    // An empty file yields no scenes and the method still returns true.
                    if (reader.BaseStream.Length > 0)
                    {
                        // The scene id comes from the file name, not from the record: every
                        // character except digits and dots is stripped, so "S12" becomes "12" and
                        // then 12. A name with no digits or a number above 255 makes
                        // Convert.ToByte throw.
                        Byte sceneId = Convert.ToByte(Regex.Replace(Path.GetFileNameWithoutExtension(fileAndPath), "[^.0-9]", String.Empty));
                        // Consumes the version byte written from ConverterVersion; the bytes after
                        // it are whole scene records.
                        Byte versionNumber = reader.ReadByte(); // Read Version Number

                        // Each pass reads one packed record; all records in a file map to the same
                        // sceneId, so a later valid record overwrites what an earlier one loaded.
                        while (reader.BaseStream.Position != (reader.BaseStream.Length))
                        {
                            FirmwareSceneStruct sceneStruct;
                            // The marshalled size of the packed struct, the same size WriteBinary
                            // uses for its buffer, so reader and writer step through records
                            // alike.
                            Int32 readSize = Marshal.SizeOf(typeof(FirmwareSceneStruct));
                            Byte[] bytes = reader.ReadBytes(readSize);
                            // A short tail means the file was cut off; reading stops, scenes
                            // already loaded are kept and the method still returns true.
                            if (bytes.Length < readSize)
                            {
                                ErrorHandler.ErrorMessage("Incomplete record in scene file after scene #" + validOffset,
                                    ErrorTypes.CorruptedData,
                                    MethodInfo.GetCurrentMethod().Name,
                                    null,
                                    TraceEventType.Error);
                                break;
                            }
                            // The byte array is pinned so its address stays fixed while
                            // PtrToStructure copies the fields out; the handle is released right
                            // after.
                            GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
                            sceneStruct = (FirmwareSceneStruct)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(FirmwareSceneStruct));
                            handle.Free();

                            if (sceneStruct.CRC16 != 0)
                            {
                                // The stored checksum is compared with GetCRC16 over the raw
                                // record bytes; on mismatch the record is reported by its
                                // one-based number and its contents are not applied.
                                if (sceneStruct.CRC16 != FrescoFileUtilities.GetCRC16(bytes))
                                {
                                    ErrorHandler.ErrorMessage("Error in CRC calculation in scene file for scene #" + ++validOffset, 
                                        ErrorTypes.CorruptedData, 
                                        MethodInfo.GetCurrentMethod().Name,
                                        null, 
                                        TraceEventType.Error);
                                }
                                else
                                {
                                    validOffset++;
                                    // For a Deleted scene nothing is loaded, and the loop reads 72
                                    // further attribute-sized blocks past the record and discards
                                    // them.
                                    if (sceneStruct.SceneType == FrescoFileUtilities.FirmwareSceneType.Deleted)
                                    {
                                        for (Byte channels = 0; channels < 72; channels++)
                                        {
                                            readSize = Marshal.SizeOf(typeof(FrescoFileUtilities.FirmwareSceneChannelAttributeStruct));
                                            bytes = reader.ReadBytes(readSize);
                                        }

                                    }
                                    else if (sceneStruct.SceneType == FrescoFileUtilities.FirmwareSceneType.Static)
                                    {
                                        // Reuses the room's scene with this id if there is one;
                                        // otherwise a new scene is created and added to the room
                                        // with false as the second argument.
                                        SceneModel theScene = room.Scenes.GetScene(sceneId);
                                        if (theScene == null)
                                        {
                                            theScene = new SceneModel(sceneId);
                                            room.Scenes.Add(theScene, false);
                                        }
                                        theScene.Name = (String)(FixedLengthString)sceneStruct.Name;
                                        theScene.SceneType = sceneStruct.SceneType;
                                        theScene.FadeTime = (int)(sceneStruct.FadeTime / 1);
                                        theScene.NumberOfChannels = sceneStruct.ChannelCount;
                                        theScene.Valid = true;

                                        // Old attributes are cleared so the list ends up with
                                        // exactly one entry per room channel, all from this
                                        // record.
                                        theScene.ChannelAttributeCollection.Clear();

                                        // Builds one attribute model per room channel, indexes 0
                                        // to room.NumberOfChannels minus 1; the room's channel
                                        // count must not exceed the 72 slots of the array.
                                        for (Byte i = 0; i < room.NumberOfChannels; i++)
                                        {
                                            ChannelAttributeModel chan  = new ChannelAttributeModel(i, sceneStruct.FirmwareSceneChannelAttributes[i]);                                            
                                            theScene.ChannelAttributeCollection.Add(chan);
                                        }
                                    }
                                    else if (sceneStruct.SceneType == FrescoFileUtilities.FirmwareSceneType.Script)
                                    {
                                        SceneModel theScene = room.Scenes.GetScene(sceneId);
                                        if (theScene == null)
                                        {
                                            theScene = new SceneModel(sceneId);
                                            room.Scenes.Add(theScene, false);
                                        }
                                        theScene.Name = (String)(FixedLengthString)sceneStruct.Name;
                                        theScene.SceneType = sceneStruct.SceneType;

                                        // Rebuilds the 32-bit ScriptId that WriteBinary split up:
                                        // ChannelCount gives bits 0-7, the low byte of FadeTime
                                        // gives bits 8-15, and FadeTime bits 8-23 give bits 16-31.
                                        // Example: ChannelCount 0x78 and FadeTime 0x123456 give
                                        // 0x12345678.
                                        UInt32 value = (UInt32)(sceneStruct.ChannelCount);
                                        value += (UInt32)(sceneStruct.FadeTime & 0xff) << 8;
                                        value += (UInt32)((sceneStruct.FadeTime >> 8 & 0xffff)) << 16;
                                        theScene.ScriptId = value;
                                              
                                        theScene.Valid = true;

                                        theScene.ChannelAttributeCollection.Clear();

                                        // Attributes are loaded for script scenes as for static
                                        // ones; files from WriteBinary hold default zero values in
                                        // these slots for script scenes.
                                        for (Byte i = 0; i < room.NumberOfChannels; i++)
                                        {
                                            ChannelAttributeModel chan = new ChannelAttributeModel(i, sceneStruct.FirmwareSceneChannelAttributes[i]);
                                            theScene.ChannelAttributeCollection.Add(chan);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (IOException e)
            {
                // Only IOException is caught here, and it makes the method return false; any other
                // exception propagates to the caller.
                ErrorHandler.ErrorMessage("Error loading scene file (" + fileAndPath + ").",                     
                    ErrorTypes.FileError, 
                    MethodInfo.GetCurrentMethod().Name,
                    e, 
                    TraceEventType.Error);
                return false;
            }

            // True means the file was opened and read, even if single records failed the length or
            // CRC checks.
            return true;
        }

        /// <summary>
        /// Write all scenes to a binary file
        /// </summary>
        /// <param name="path"></param>
        /// <param name="systemData"></param>
        internal static int WriteBinary(String path, SystemDataModel systemData)
        {
            // Counts scene files written; it is returned unless a write fails.
            int count = 0;
            // The root folder is created first; CreateDirectory does nothing when the folder
            // already exists, so exporting again into the same path works.
            Directory.CreateDirectory(path);
            // Each scene written starts from a cleared struct, so no field keeps the previously
            // written scene's value.
            FirmwareSceneStruct sceneData = new FirmwareSceneStruct() { FirmwareSceneChannelAttributes = new FrescoFileUtilities.FirmwareSceneChannelAttributeStruct[72] };

            // The folder tree per area matches what ReadBinary expects when it splits a path: area
            // id in decimal, then Room, then room id in lowercase hex, then Scenes.
            for (int areaCount = 0; areaCount < systemData.Areas.Count; areaCount++)
            {
                AreaModel area = systemData.Areas[areaCount];
                Directory.CreateDirectory(Path.Combine(path, area.Id.ToString()));
                for (int roomCount = 0; roomCount < area.RoomCount; roomCount++)
                {
                    RoomModel room = area.GetRoomByIndex(roomCount);
                    // Rooms with Id 0 get no folder and no scene files.
                    if (room.Id != 0)
                    {
                        Directory.CreateDirectory(Path.Combine(path, area.Id.ToString(), "Room", room.Id.ToString("x")));
                        Directory.CreateDirectory(Path.Combine(path, area.Id.ToString(), "Room", room.Id.ToString("x"), "Scenes"));

                        if (room.Scenes != null)
                        {
                            if (room.Scenes.Count > 0)
                            {
                                for (int scenesCount = 0; scenesCount < room.Scenes.Count; scenesCount++)
                                {
                                    SceneModel scene = room.Scenes.GetSceneByIndex(scenesCount);     // Get a scene
                                    // Scenes that are not valid are skipped, so no file is written
                                    // for them and nothing here removes a file left by an earlier
                                    // export.
                                    if (scene.Valid)                                // If it's a valid scene to write..
                                    {

                                        try
                                        {
                                            // FileMode.Create replaces any existing file; each
                                            // scene gets its own S<id>.bin, holding one version
                                            // byte followed by one record.
                                            using (BinaryWriter writer = new BinaryWriter(File.Open(Path.Combine(path, area.Id.ToString(), "Room", room.Id.ToString("x"), @"Scenes\S" + scene.Id + ".bin"), FileMode.Create)))
                                            {
                                                writer.Write(ConverterVersion);                             // Version of binary converter

                                                // Because the struct is rebuilt here, its CRC16
                                                // field is zero when the checksum is computed below,
                                                // and Script and other non-Static scenes keep zeroed
                                                // channel slots.
                                                sceneData = new FirmwareSceneStruct() { FirmwareSceneChannelAttributes = new FrescoFileUtilities.FirmwareSceneChannelAttributeStruct[72] };
                                                sceneData.SceneType = scene.SceneType;
                                                // The name is padded with '\0' to the 32 characters
                                                // of the Name field; e.g. "Dinner" becomes six
                                                // letters followed by 26 nulls.
                                                sceneData.Name = scene.Name.PadRight(32, '\0').ToCharArray();

                                                if (scene.SceneType == FrescoFileUtilities.FirmwareSceneType.Static)
                                                {
                                                    // For static scenes ChannelCount is the room's last
                                                    // assigned channel, not the number of attribute
                                                    // records.
                                                    sceneData.ChannelCount = room.GetLastAssignedChannel();
                                                    sceneData.FadeTime = (UInt32) scene.FadeTime;

                                                    // All 72 slots are written; slot j takes the scene's
                                                    // j-th attribute record in list order, while the
                                                    // room assignment is looked up by that record's
                                                    // ChannelNumber.
                                                    for (int j = 0; j < 72; j++)
                                                    {
                                                        if (j < scene.ChannelAttributeCollection.Count)  // There may not be an attribute record for each channel in the room
                                                        {
                                                            ChannelAttributeModel sceneChannelModel = scene.ChannelAttributeCollection[j];
                                                            ChannelAssignmentModel assignment = room.GetChannelAssignment(sceneChannelModel.ChannelNumber);

                                                            if (assignment != null)
                                                            {
                                                                // The slot is flagged as included only when the
                                                                // scene includes the channel and the assignment has
                                                                // a target other than NA; the values below are
                                                                // filled either way.
                                                                if (!sceneChannelModel.Include || assignment.TargetType == Constants.ChannelTargetTypeEnum.NA)
                                                                {
                                                                    sceneData.FirmwareSceneChannelAttributes[j].Included = (byte)0;
                                                                }
                                                                else
                                                                {
                                                                    sceneData.FirmwareSceneChannelAttributes[j].Included = (byte)1;
                                                                }

                                                                // The capability decides the attribute flags and
                                                                // which values are copied; with no capability the
                                                                // slot falls back to an empty record.
                                                                OutputCapabilityViewModel capability = assignment.GetChannelCapability(systemData);
                                                                if (capability != null)
                                                                {
                                                                    sceneData.FirmwareSceneChannelAttributes[j].AttributeFlag = (UInt16)capability.GetBinaryAttributeFlags();

                                                                    // Each feature the capability supports copies the
                                                                    // model's value; each one it lacks is written as 0.
                                                                    if (capability.IntensitySupported)
                                                                    {
                                                                        sceneData.FirmwareSceneChannelAttributes[j].Intensity = sceneChannelModel.Intensity;
                                                                    }
                                                                    else
                                                                    {
                                                                        sceneData.FirmwareSceneChannelAttributes[j].Intensity = 0;
                                                                    }

                                                                    if (capability.ShadeSupported)
                                                                    {
                                                                        sceneData.FirmwareSceneChannelAttributes[j].Shade = sceneChannelModel.Shade;
                                                                    }
                                                                    else
                                                                    {
                                                                        sceneData.FirmwareSceneChannelAttributes[j].Shade = 0;
                                                                    }

                                                                    if (capability.ColorSupported)
                                                                    {
                                                                        // 8-bit colour components are widened to 16 bits by
                                                                        // repeating the byte, R * 256 + R, so 0x80 becomes
                                                                        // 0x8080, 255 becomes 0xFFFF and 0 stays 0.
                                                                        sceneData.FirmwareSceneChannelAttributes[j].Red = (UInt16)(sceneChannelModel.MyColor.R * 256 + sceneChannelModel.MyColor.R);
                                                                        sceneData.FirmwareSceneChannelAttributes[j].Green = (UInt16)(sceneChannelModel.MyColor.G * 256 + sceneChannelModel.MyColor.G);
                                                                        sceneData.FirmwareSceneChannelAttributes[j].Blue = (UInt16)(sceneChannelModel.MyColor.B * 256 + sceneChannelModel.MyColor.B);
                                                                        sceneData.FirmwareSceneChannelAttributes[j].Alpha = 0;
                                                                    }
                                                                    else
                                                                    {
                                                                        // Without colour support the channel gets all-ones
                                                                        // RGB, the same pattern BuildEmptyRecord writes.
                                                                        sceneData.FirmwareSceneChannelAttributes[j].Red = 0xffff;
                                                                        sceneData.FirmwareSceneChannelAttributes[j].Green = 0xffff;
                                                                        sceneData.FirmwareSceneChannelAttributes[j].Blue = 0xffff;
                                                                        sceneData.FirmwareSceneChannelAttributes[j].Alpha = 0;
                                                                    }

                                                                    if (capability.ColorTempSupported)
                                                                    {
                                                                        sceneData.FirmwareSceneChannelAttributes[j].ColorTemp = sceneChannelModel.ColorTemp;
                                                                    }
                                                                    else
                                                                    {
                                                                        sceneData.FirmwareSceneChannelAttributes[j].ColorTemp = 0;
                                                                    }

                                                                    if (capability.DeltaUVSupported)
                                                                    {
                                                                        sceneData.FirmwareSceneChannelAttributes[j].DeltaUV = sceneChannelModel.DeltaUV;
                                                                    }
                                                                    else
                                                                    {
                                                                        sceneData.FirmwareSceneChannelAttributes[j].DeltaUV = 0;
                                                                    }

                                                                    if (capability.FocusSupported)
                                                                    {
                                                                        sceneData.FirmwareSceneChannelAttributes[j].Focus = sceneChannelModel.Focus;
                                                                    }
                                                                    else
                                                                    {
                                                                        sceneData.FirmwareSceneChannelAttributes[j].Focus = 0;
                                                                    }

                                                                    if (capability.ZoomSupported)
                                                                    {
                                                                        sceneData.FirmwareSceneChannelAttributes[j].Zoom = sceneChannelModel.Zoom;
                                                                    }
                                                                    else
                                                                    {
                                                                        sceneData.FirmwareSceneChannelAttributes[j].Zoom = 0;
                                                                    }

                                                                    if (capability.PanSupported)
                                                                    {
                                                                        sceneData.FirmwareSceneChannelAttributes[j].Pan = sceneChannelModel.Pan;
                                                                    }
                                                                    else
                                                                    {
                                                                        sceneData.FirmwareSceneChannelAttributes[j].Pan = 0;
                                                                    }

                                                                    if (capability.TiltSupported)
                                                                    {
                                                                        sceneData.FirmwareSceneChannelAttributes[j].Tilt = sceneChannelModel.Tilt;
                                                                    }
                                                                    else
                                                                    {
                                                                        sceneData.FirmwareSceneChannelAttributes[j].Tilt = 0;
                                                                    }

                                                                    sceneData.FirmwareSceneChannelAttributes[j].InValid = (byte)0;
                                                                }
                                                                else
                                                                {
                                                                    // No capability for this assignment: the slot is
                                                                    // written as an empty record, which also resets
                                                                    // Included to 0.
                                                                    BuildEmptyRecord(ref sceneData.FirmwareSceneChannelAttributes[j]);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // The attribute refers to a channel number that has
                                                                // no assignment in the room.
                                                                BuildEmptyRecord(ref sceneData.FirmwareSceneChannelAttributes[j]);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Slot beyond the scene's attribute records; with 10
                                                            // records, slots 10 to 71 end up here.
                                                            BuildEmptyRecord(ref sceneData.FirmwareSceneChannelAttributes[j]);
                                                        }
                                                    }
                                                }
                                                else if (scene.SceneType == FrescoFileUtilities.FirmwareSceneType.Script)
                                                {
                                                    // Splits the 32-bit ScriptId across ChannelCount and
                                                    // FadeTime, the inverse of ReadBinary: ScriptId
                                                    // 0x12345678 gives ChannelCount 0x78 and FadeTime
                                                    // 0x56 + (0x1234 << 8) = 0x123456.
                                                    sceneData.ChannelCount = (Byte) (scene.ScriptId & 0xff);
                                                    sceneData.FadeTime = (Byte) ((scene.ScriptId >> 8) & 0xff);
                                                    sceneData.FadeTime += (UInt32) (scene.ScriptId >> 16 & 0xffff) << 8;
                                                }

                                                // The buffer is the marshalled struct size, the same
                                                // record size ReadBinary reads.
                                                Byte[] writeBuffer = new byte[Marshal.SizeOf(sceneData.GetType())];
                                                GCHandle handle = GCHandle.Alloc(writeBuffer, GCHandleType.Pinned);
                                                // The first marshal runs with CRC16 still 0, so the
                                                // checksum covers the record without its own CRC
                                                // value.
                                                Marshal.StructureToPtr(sceneData, handle.AddrOfPinnedObject(), true);

                                                sceneData.CRC16 = FrescoFileUtilities.GetCRC16(writeBuffer);
                                                // Marshals again so the buffer carries the computed
                                                // CRC16 before it is written.
                                                Marshal.StructureToPtr(sceneData, handle.AddrOfPinnedObject(), true);

                                                writer.Write(writeBuffer, 0, writeBuffer.Length);
                                                // Advanced only once the record has been written to
                                                // the file.
                                                count++;
                                                handle.Free();
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            ErrorHandler.ErrorMessage("Error writing scene file (" + Path.Combine(path, area.Id.ToString(), "Room", room.Id.ToString("x"), @"Scenes\S" + scene.Id + ".bin") + ").", 
                                                ErrorTypes.FileError, 
                                                MethodInfo.GetCurrentMethod().Name,
                                                e, 
                                                TraceEventType.Error);
                                            // Any failure stops the whole export and returns -1;
                                            // files written before it stay on disk.
                                            return -1;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The number of scene files written, 0 when no room has a valid scene.
            return count;
        }

        /// <summary>
        /// Fills one channel slot with the fixed pattern for an unused channel: not included,
        /// AttributeFlag 1, RGB all ones and every other value 0. WriteBinary uses it when a slot
        /// has no attribute record, no room assignment or no capability.
        /// </summary>
        private static void BuildEmptyRecord(ref FrescoFileUtilities.FirmwareSceneChannelAttributeStruct firmwareSceneChannelStruct)
        {
            firmwareSceneChannelStruct.Included = 0;
            firmwareSceneChannelStruct.AttributeFlag = 1;
            firmwareSceneChannelStruct.Intensity = 0;
            firmwareSceneChannelStruct.Shade = 0;
            // All-ones colour matches what a used channel without colour support gets, so both
            // cases look alike in the file.
            firmwareSceneChannelStruct.Red = 0xffff;
            firmwareSceneChannelStruct.Green = 0xffff;
            firmwareSceneChannelStruct.Blue = 0xffff;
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
