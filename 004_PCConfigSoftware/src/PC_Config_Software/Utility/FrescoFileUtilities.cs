/*
 * Reads and writes the controller's binary record files, packs several kinds of ids into 32-bit
 * values, and declares byte-sized enums and packed structs that mirror firmware settings. Each
 * record file starts with one version byte, which GetVersionNumber reads. In version 0 the records
 * follow back to back. In version 2 an Int16 record size follows, and then records of that size
 * plus two bytes, each carrying its own CRC and any extra bytes. Loading goes ReadRecordFile, then
 * ReadRecords, then ReadStructs for version 2. Saving goes WriteRecordFile, then UnknownDataSize
 * and WriteRecords, then WriteBinary for any version other than 0.
 */
using System.Collections.Concurrent;
using FrescoService.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Diagnostics;
using FrescoUI.Utility;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace PC_Config_Software.Utility
{
    /// <summary>
    /// Utility functions for loading/saving bin files.
    /// </summary>
    public static class FrescoFileUtilities
    {
        /// <summary>
        /// Sets the element count of FirmwareNameStruct.Name through SizeConst, so changing it
        /// changes the marshalled size of that struct and every record built from it.
        /// </summary>
        public const int MaxNameLen = 32;

        /// <summary>
        /// Byte-sized limit on channels, so any value stored in it has to fit in 0 to 255.
        /// </summary>
        public const byte MaxChannels = 72;

        /// <summary>
        /// Each of these version constants is 0 or 2. Those are the two layouts ReadRecordFile
        /// accepts, and WriteRecords handles them differently: 0 is written directly and any other
        /// value goes through WriteBinary.
        /// </summary>
        public const byte SETTINGSVERSION = 2;
        public const byte SCENESVERSION   = 0;
        public const byte CHANNELSVERSION = 0;
        public const byte DMXOUTPUTSVERSION = 2;
        public const byte ROOMSVERSION        = 2;
        public const byte NAMESVERSION        = 2;
        public const byte USERSVERSION        = 2;
        public const byte GROUPSVERSION       = 2;
        public const byte ASTROVERSION        = 0;

        /// <summary>
        /// Version to bump for adding new props to Netowrked Input (ISFPM-842)
        /// Creates a distinction from prior versions.
        /// </summary>
        public const byte NINPUTVERSION = 2;

        /// <summary>
        /// Version to bump for adding new props to Networked Output (ISFPM-842)
        /// Creates a distinction from prior versions.
        /// </summary>
        public const byte NOUTPUTVERSION   = 2;

        /// <summary>
        /// These are bare file names with no folder; GetVersionNumber(path, file) joins one of them
        /// to a directory with Path.Combine.
        /// </summary>
        public const string SettingFileName           = "Settings.bin";
        public const string DalriRioDeviceFileName      = "nDevices.bin";
        public const string DMXDeviceFileName         = "Dmx.bin";
        public const string BACnetDeviceFileName      = "bacdev.bin";
        public const string BACNETFileName            = "BACMAP.bin";
        public const string BACnetInputsFileName      = "bacin.bin";
        public const string BACnetOutputsFileName     = "bacout.bin";
        public const string LocalInputsFileName       = "nInputs.bin";
        public const string LocalOutputsFileName      = "nOutputs.bin";
        public const string NetworkedControllerInputsFileName  = "Inputs.bin";
        public const string NetworkedControllerOutputsFileName = "Outputs.bin";
        public const string ROOMSFILENAME             = "rooms.bin";
        public const string NAMESFILENAME             = "names.bin";
        public const string USERSFILENAME             = "users.bin";
        public const string GROUPSFILENAME            = "groups.bin";
        public const string ZONESFILENAME             = "zones.bin";
        public const string AstroFileName             = "Astro.bin";
        public const string AdrConfigurationFileName  = "adrconfg.bin";
        public const string AdrObjectFileName         = "adrobjec.bin";
        /// <summary>
        /// A multiplier of 1 leaves any fade time it is applied to unchanged.
        /// </summary>
        public const int    SceneFadeTimeMultiplier   = 1;

        /// <summary>
        /// ReadCRC hashes the data after the stored CRC in chunks of this many bytes. The last
        /// chunk can be shorter because BinaryReader.ReadBytes returns only what is left.
        /// </summary>
        private const int BUFFERLENGTH = 256;

        /// <summary>
        /// Builds a pair from the key and the dictionary's indexer. A missing key makes the indexer
        /// throw KeyNotFoundException, so call this only with keys known to be present, such as
        /// those of FirmwareObjTypeFriendlyNames.
        /// </summary>
        public static KeyValuePair<T,U> KeyValue<T,U>(this IReadOnlyDictionary<T,U> pairs, T key)
        {
            return new KeyValuePair<T, U>(key, pairs[key]);
        }

        /// <summary>
        /// Get concrete description of a firmware button. Really only useful for ISFPM-317.
        /// </summary>
        /// <param name="firmwareButtonType">FirmwareButtonType of the input</param>
        /// <param name="hardwareNodeType">Filters descriptions by type of the hardware.</param>
        /// <param name="firmwareControlType">Inputs action in firmware</param>
        /// <returns>Concrete description based on hardware context for the input's action type.</returns>
        /// <see>ISFPM-317</see>
        public static string GetDescription(this FirmwareButtonType2 firmwareButtonType,
            Constants.HardwareNodeType hardwareNodeType = Constants.HardwareNodeType.Invalid, FirmwareControlType2 firmwareControlType = FirmwareControlType2.None)
        {
            // The hardware type is checked first. For a BACnet bus device every path returns
            // inside this case, so the Link labels below are never used for that hardware. For
            // example, On on a BACnet bus device gives "Ignore Offs" even when the control type is
            // Link.
            switch (hardwareNodeType)
            {
                case Constants.HardwareNodeType.BACnetBusDevice:
                    switch (firmwareButtonType)
                    {
                        case FirmwareButtonType2.On:
                            return "Ignore Offs";
                        case FirmwareButtonType2.Off:
                            return "Ignore Ons";
                        case FirmwareButtonType2.Toggle:
                            return "Normal";
                    }
                    // BACnet button types other than On, Off and Toggle fall back to the enum's
                    // Description text.
                    return Core.EnumUtils.GetDescription(firmwareButtonType);
            }

            // Only the Link control type changes the label, and only for On ("Link") and Off
            // ("Unlink"). Any other button type breaks out and reaches the plain Description at
            // the end. For example, Toggle with Link gives the same text as Toggle with None.
            switch (firmwareControlType)
            {
                case FirmwareControlType2.Link:
                    switch (firmwareButtonType)
                    {
                        case FirmwareButtonType2.On:
                            return "Link";
                        case FirmwareButtonType2.Off:
                            return "Unlink";
                    }
                    break;
            }

            // This is the default for every hardware type except BACnet bus devices, and for every
            // control type except the On and Off cases of Link.
            return Core.EnumUtils.GetDescription(firmwareButtonType);
        }

        /// <summary>
        /// Cuts a fixed-size char buffer at its first NUL, then removes each character outside
        /// U+0020 to U+00AF. For example, {'A','b','\0','x'} gives "Ab", and a tab or an accented
        /// letter above U+00AF is dropped. With no NUL the whole array is kept before filtering. A
        /// null array throws on value.Length.
        /// </summary>
        public static string CleanString(char[] value)
        {
            // remove anything after the first '\0' char
            int i;
            // When the loop ends, i is the index of the first '\0', or value.Length if there is
            // none. That makes it the length to keep.
            for (i = 0; i < value.Length; i++)
            {
                if (value[i] != '\0')
                    continue;

                break;
            }

            // The character class holds the actual characters 0x20 and 0xAF, because the C# string
            // escapes are resolved before the pattern reaches Regex. So the removed set is every
            // character outside that inclusive range, including control characters and everything
            // above U+00AF.
            return Regex.Replace(new string(value, 0, i), "[^\x20-\xaf]+", String.Empty);
        }

        public static byte DecodeTargetId(uint value)
        {
            // Reads the low byte, where EncodeDalriRioInputIdAndRoom puts targetId.
            return (byte)(value & 0xFF);
        }

        /// <summary>
        /// Extracts the area id from the AreaAndRoom for use in finding the matching Area.
        /// </summary>
        /// <param name="areaAndRoom"></param>
        /// <returns></returns>
        public static byte DecodeControllerArea(uint areaAndRoom)
        {
            // Inverse of the low byte of EncodeAreaAndRoom. For example, 0x00012305 gives area 5,
            // and the upper 24 bits are ignored.
            return (byte)(areaAndRoom & 0xFF);
        }

        /// <summary>
        /// Extracts the room id from the AreaAndRoom for use in displaying and storage.
        /// </summary>
        /// <param name="areaAndRoom"></param>
        /// <returns></returns>
        public static uint DecodeControllerRoom(uint areaAndRoom)
        {
            // The room sits in bits 8 to 31. Shifting right by 8 and masking to 24 bits returns
            // it, so 0x00012305 gives room 0x123.
            return (areaAndRoom >> 8) & 0x00FFFFFF;
        }

        public static uint EncodeAreaAndRoom(byte areaId, uint room)
        {
            // Puts the area in the low byte and the room, cut to 24 bits, above it. For example,
            // area 5 and room 0x123 give 0x00012305. A room of 0x01000001 is stored as room 1,
            // because bits above 23 are masked off before the shift.
            return (uint)((areaId & 0xFF) | ((room & 0x00FFFFFF) << 8));
        }

        public static uint EncodeDalriRioInputIdAndRoom(byte targetId, uint room)
        {
            // Same bit layout as EncodeAreaAndRoom, with the target id in the low byte.
            // DecodeTargetId and DecodeDalriRioInputIdAndRoom read that byte back.
            return (uint)((targetId & 0xFF) | ((room & 0x00FFFFFF) << 8));
        }

        public static (byte targetId, uint room) DecodeDalriRioInputIdAndRoom(uint id)
        {
            // Returns the low byte as the target id, together with the room taken from above it.
            // For example, 0x00012305 gives (5, 0x123).
            return ((byte)(id & 0xFF), (id & 0x00FFFF00) >> 8);
        }

        /// <summary>
        /// Decodes the device component of a dalriRio input/output id. Fresco IDs are
        /// constructed with Device in the upper 8 bits.
        /// </summary>
        /// <param name="encodedInputOutputId"></param>
        /// <returns></returns>
        public static byte DecodeDeviceId(uint encodedInputOutputId)
        {
            // The device is the top byte of the id built by EncodeInputOutputId. For example,
            // 0x0A000010 gives device 10.
            return (byte)((encodedInputOutputId >> 24) & 0xFF);
        }

        /// <summary>
        /// Decodes the object component of a dalriRio input/output id. Fresco IDs are
        /// constructed with object in the lower 24 bits.
        /// </summary>
        /// <param name="encodedInputOutputId"></param>
        /// <returns></returns>
        public static uint DecodeObjectId(uint encodedInputOutputId)
        {
            // Masks off the top byte. For example, 0x0A000010 gives object 0x10.
            return encodedInputOutputId & 0x00FFFFFF;
        }

        /// <summary>
        /// Decodes the DMX Universe component of a DMX input/output id. Fresco IDs are
        /// constructed with Universe in the upper 8 bits.
        /// </summary>
        /// <param name="encodedInputOutputId"></param>
        /// <returns></returns>
        public static byte DecodeDMXUniverseId(uint encodedInputOutputId)
        {
            // Reads the same top byte that EncodeDMXId fills from its universe argument.
            return (byte)((encodedInputOutputId >> 24) & 0xFF);
        }

        /// <summary>
        /// Decodes the object component of a DMX input/output id. Fresco IDs are
        /// constructed with object in the lower 24 bits.
        /// </summary>
        /// <param name="encodedInputOutputId"></param>
        /// <returns></returns>
        public static uint DecodeDMXObjectId(uint encodedInputOutputId)
        {
            // Reads the 24 bits that EncodeDMXId fills from its deviceId argument.
            return encodedInputOutputId & 0x00FFFFFF;
        }


        /// <summary>
        /// Like EncodeInputOutputId, but inverts the order of the encoding.
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="universe"></param>
        /// <returns></returns>
        public static uint EncodeDMXId(uint deviceId, byte universe)
        {
            // The universe goes in bits 24 to 31 and deviceId, cut to 24 bits, goes below it. For
            // example, universe 2 with deviceId 0x15 gives 0x02000015, and DecodeDMXUniverseId and
            // DecodeDMXObjectId split that back into 2 and 0x15.
            return (uint)((deviceId & 0x00FFFFFF) | ((uint)(universe & 0xFF) << 24));
        }

        /// <summary>
        /// Encodes the device and object information into a 32bit output id. Bits 0-23 are object
        /// id, bits 24-31 are device id.
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="objectId"></param>
        /// <returns></returns>
        public static uint EncodeInputOutputId(byte deviceId, uint objectId)
        {
            // Object ids above 24 bits lose their high bits. For example, device 3 and object
            // 0x100 give 0x03000100, while object 0x01000100 also gives 0x03000100.
            return (uint)((objectId & 0x00FFFFFF) | ((uint)(deviceId & 0xFF) << 24));
        }

        /// <summary>
        /// Decodes an input/output id into it sub components.  These ids are constructed by
        /// EncodeInputOutputId.
        /// </summary>
        /// <param name="encodedInputOutputId"></param>
        /// <returns></returns>
        public static (byte deviceId, uint objectId) DecodeInputOutputId(uint encodedInputOutputId)
        {
            // Reverses EncodeInputOutputId, so 0x03000100 gives (3, 0x100).
            return ((byte)((encodedInputOutputId >> 24) & 0xFF), encodedInputOutputId & 0x00FFFFFF);
        }

        public static uint EncodeFrescoId(byte networkId, byte controllerId, int deviceId, ushort inputIndex)
        {
            // Packs four fields: network in bits 24 to 31, controller in bits 16 to 23, device in
            // bits 9 to 15 (7 bits, 0 to 127), and input index in bits 0 to 8 (9 bits, 0 to 511).
            // Larger device or index values keep only their low bits, so device 128 encodes as 0.
            // For example, (1, 2, 3, 4) gives 0x01000000 | 0x00020000 | 0x600 | 4 = 0x01020604.
            return (uint)((((byte) (networkId & 0xFF)) << 24) |
                          (((byte) (controllerId & 0xFF)) << 16) |
                          ((deviceId & 0x7F         ) << 9) |
                          ((ushort) (inputIndex & 0x1FF))
                   );
        }

        public static (byte networkId, byte controllerId, byte deviceId, ushort inputIndex) DecodeFrescoId(uint id)
        {
            // Reverses EncodeFrescoId with the same masks, so 0x01020604 gives (1, 2, 3, 4). The
            // device field is 7 bits wide, so it always fits in the returned byte.
            return ((byte)((id & 0xFF000000) >> 24),
                    (byte)((id & 0x00FF0000) >> 16),
                    (byte)((id & 0x0000FE00) >> 9),
                    (ushort)(id & 0x000001FF));
        }

        /// <summary>
        /// Hashes everything after the stored CRC and returns whether the result matches it.
        /// Reading starts at the stream's current position, so the caller must place the stream at
        /// the stored CRC. In every case the stream is rewound to the start before returning.
        /// </summary>
        public static bool ReadCRC(BinaryReader br)
        {
            // the first two bytes hold the stored CRC.
            bool readingCRC = true;
            // Starting the two values different means an empty stream, where the loop never runs,
            // compares 0 with 1 and returns false.
            ushort runningCRC = 0;
            ushort storedCRC = 1;

            try
            {
                // A stream of one byte makes ReadUInt16 throw. The catch then reports the error
                // and returns false.
                while(br.BaseStream.Position != br.BaseStream.Length)
                {
                    if (readingCRC)
                    {
                        readingCRC = false;
                        storedCRC = br.ReadUInt16();
                    }
                    else
                    {
                        // Record data is hashed in 256-byte pieces rather than loaded in one
                        // array. The final piece holds whatever bytes remain.
                        byte[] tempRecord = br.ReadBytes(BUFFERLENGTH);

                        // Each piece is hashed starting from the running value, so the result
                        // carries on across pieces instead of restarting from zero.
                        runningCRC = FSUtility.CRC16(tempRecord, runningCRC, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorMessage("Error calculating CRC", ErrorTypes.FileError, MethodInfo.GetCurrentMethod().Name, ex, TraceEventType.Error);
                return false;
            }
            finally
            {
                // Runs after both success and failure, so the caller can read the file from its
                // first byte afterwards. This needs a seekable stream.
                br.BaseStream.Seek(0, SeekOrigin.Begin);
            }

            return runningCRC == storedCRC;
        }

        /// <summary>
        /// Reads a record file of version 0 or 2 and hands each valid record with its extra bytes to
        /// apply. A missing file is not an error; another version or a read error is reported (what
        /// names the file) and gives false.
        /// </summary>
        internal static bool ReadRecordFile<T>(string file, string what, Action<T, byte[]> apply) where T : struct, ICrc
        {
            // GetVersionNumber gives -100 for a missing or empty file. That counts as success with
            // no records, and apply is never called.
            var version = GetVersionNumber(file);
            if (version == -100) return true;
            // A -1 from GetVersionNumber, already reported there for a read error, also lands here
            // and is reported a second time as an unsupported version.
            if (version != 0 && version != 2)
            {
                ErrorHandler.ErrorMessage($"Unsupported file version ({version}), can not read {what} file", ErrorTypes.IncompatibleVersion, MethodBase.GetCurrentMethod().Name);
                return false;
            }
            try
            {
                // Records are read lazily, so apply runs on each record as it is read. If a later
                // record fails, for example on a CRC mismatch in version 2, the records before it
                // have already been applied and the method still returns false.
                foreach (var (record, extra) in ReadRecords<T>(file)) apply(record, extra);
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions thrown by apply are caught here too, and are reported as an error
                // loading the file.
                ErrorHandler.ErrorMessage($"Error loading {what} file ({file}).", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, ex);
                return false;
            }
        }

        /// <summary>
        /// Writes a record file in the layout INFO.TXT asks for (requested 0 or 1: version 0; 2:
        /// version 2, with the extra bytes that its record size leaves past T). Returns the number of
        /// records written; -1, reported, for another version or a write error.
        /// </summary>
        internal static int WriteRecordFile<T>(string file, string what, byte requested, ushort recordSize, IEnumerable<(T t, byte[] extraData)> records)
            where T : struct, ICrc
        {
            // Requested versions 0 and 1 both produce a version 0 file, and 2 produces version 2.
            // Anything above 2 is reported and gives -1 before any file is touched.
            if (requested > 2)
            {
                ErrorHandler.ErrorMessage($"Unsupported Firmware version ({requested}), can not write {what} file", ErrorTypes.IncompatibleVersion, MethodBase.GetCurrentMethod().Name);
                return -1;
            }
            try
            {
                // UnknownDataSize turns the record size the target asks for into the number of
                // extra bytes past T. WriteRecords uses that number only for version 2.
                return WriteRecords(file, (byte)(requested == 2 ? 2 : 0), records, UnknownDataSize<T>(recordSize));
            }
            catch (IOException ex)
            {
                // Only IOException is turned into -1. Other exceptions from creating the folder or
                // writing the file reach the caller.
                ErrorHandler.ErrorMessage($"Error writing the {what} file ({file}).", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, ex);
                return -1;
            }
        }

        /// <summary>
        /// Writes a record file in the layout of its version: version 0 holds the version byte and
        /// then the records back to back (no record size, no extra bytes); later versions are
        /// written by WriteBinary. Returns the number of records written.
        /// </summary>
        internal static int WriteRecords<T>(string path, byte version, IEnumerable<(T t, byte[] extraData)> ts, ushort extraDataSize = 0)
            where T : struct, ICrc
        {
            // Creates the folder first, because File.Open with FileMode.Create can make a file but
            // not a missing directory.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Every non-zero version goes to WriteBinary with the same version byte, so the record
            // size header and extra bytes are written only for those versions.
            if (version != 0) return WriteBinary(path, version, ts, extraDataSize);
            var count = 0;
            // FileMode.Create replaces an existing file, so a failure part way through leaves a
            // partly written file rather than the old one.
            using (var bw = new BinaryWriter(File.Open(path, FileMode.Create)))
            {
                bw.Write(version);
                foreach (var t in ts)
                {
                    // Version 0 records carry no extra bytes: each tuple's extraData is ignored,
                    // and only the struct's own bytes are written.
                    bw.Write(FSUtility.BytesFromStruct(t.t, null, 0));
                    count++;
                }
            }
            // The count is the number of tuples enumerated, which equals the number of records
            // written.
            return count;
        }

        /// <summary>
        /// Reads the records of a file written by WriteRecords, in the layout of the version byte it
        /// holds.
        /// </summary>
        internal static IEnumerable<(T, byte[] extraData)> ReadRecords<T>(string fullPath) where T : struct, ICrc
        {
            // A file of any version other than 0 is handed to ReadStructs with that version. For a
            // missing or empty file that version is -100, and ReadStructs then throws when
            // enumerated, so ReadRecordFile checks for -100 itself before calling this.
            var version = GetVersionNumber(fullPath);
            if (version != 0) return ReadStructs<T>(fullPath, version);
            // A version 0 file has no size header, so each record is exactly the marshalled size
            // of T.
            var size = Marshal.SizeOf(typeof(T));
            var bytes = File.ReadAllBytes(fullPath);
            // Integer division drops a trailing partial record. For example, with a 40-byte T and
            // an 85-byte file, (85 - 1) / 40 = 2 records, and the last 4 bytes are ignored.
            // Records whose CRC does not match are skipped silently rather than thrown, and each
            // record's extra data is an empty array.
            return Enumerable.Range(0, (bytes.Length - 1) / size)
                .Select(i => bytes.Skip(1 + i * size).Take(size).ToArray())
                .Where(b => GetCRC16(b) == FSUtility.StructFromBytes<T>(b).CRC)
                .Select(b => (FSUtility.StructFromBytes<T>(b), new byte[0]));
        }

        /// <summary>
        /// Writes the version 2 style header and then the records, returning how many were written.
        /// The caller has to make sure the folder exists; WriteRecords does this before calling.
        /// </summary>
        internal static int WriteBinary<T>(string path, byte converterVersion, IEnumerable<(T t, byte[] extraData)> ts, ushort extraDataSize = 0)
            where T : struct, ICrc
        {
            int count = 0;

            // FileMode.Create truncates any existing file at this path.
            using (var fs = File.Open(path, FileMode.Create))
            using (BinaryWriter bw = new BinaryWriter(fs))
            {
                // This first byte is what GetVersionNumber later returns and what ReadStructs
                // checks.
                bw.Write(converterVersion);

                // Marshal.SizeOf gives the unmanaged size of T, which follows its StructLayout
                // packing.
                int recSizeStruct = Marshal.SizeOf(typeof(T));

                // The stored size is two less than the struct. ReadStructs adds the 2 back when
                // reading, and UnknownDataSize subtracts the same 2.
                short recSize = (short)(recSizeStruct - 2);

                // The header counts the extra bytes too. For example, a 42-byte T with 6 extra
                // bytes stores 40 + 6 = 46, and ReadStructs then reads 48 bytes per record.
                bw.Write((short)(recSize + extraDataSize));

                foreach (var t in ts)
                {
                    // Every record has to come out at the struct size plus extraDataSize bytes,
                    // because ReadStructs reads a fixed size per record taken from the header.
                    bw.Write(FSUtility.BytesFromStruct(t.t, t.extraData, (int)extraDataSize));

                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// This is an iterator, so the file is opened and checked only when enumeration starts, and
        /// it stays open until enumeration ends or is disposed. It throws on an empty file, on a
        /// version other than desiredVersion, and at the first record whose CRC does not match.
        /// </summary>
        public static IEnumerable<(T, byte[] extraData)> ReadStructs<T>(string fullPath, int desiredVersion) where T : struct, ICrc
        {
            var recSizeStruct = Marshal.SizeOf(typeof(T));

            using (var fs = File.Open(fullPath, FileMode.Open, FileAccess.Read))
            using (BinaryReader br = new BinaryReader(fs))
            {
                // A zero-length file fails here, before any version byte is read.
                if (br.BaseStream.Length < 1)
                {
                    // The TryCreate result is not checked. The path is attached to the exception
                    // as a Uri only when it parses as one.
                    Uri.TryCreate(fullPath, UriKind.RelativeOrAbsolute, out var uri);
                    throw new FileFormatException(uri, "The file was empty");
                }

                var version = br.ReadByte();
                // ReadRecords passes the version byte it has just read from the same file, so for
                // that caller this check repeats the earlier read.
                if (version != desiredVersion)
                {
                    throw new InvalidOperationException($"The file version is {version}, expecting {desiredVersion}.");
                }

                // BinaryReader reads this Int16 little-endian, matching the short that WriteBinary
                // writes.
                var recSizeRead = br.ReadInt16();

                // Each pass takes one record. The loop ends when the stream position reaches the
                // file length.
                while (br.BaseStream.Position != br.BaseStream.Length)
                {
                    // Reads the stored size plus the two bytes WriteBinary subtracted. For
                    // example, 46 + 2 = 48 bytes.
                    byte[] tempData = br.ReadBytes(recSizeRead + 2);

                    var rec = FSUtility.StructFromBytes<T>(tempData);
                    // The CRC is computed over the record's raw bytes, and the result is compared
                    // with the CRC field that StructFromBytes read from those same bytes.
                    ushort crc16 = GetCRC16(tempData);

                    if (rec.CRC != crc16)
                    {
                        // The position reported is just past the bad record, not at its start.
                        throw new InvalidOperationException($"Error in CRC calculation for record at position {br.BaseStream.Position}");
                    }

                    // do we have extra memory?
                    if (recSizeRead > recSizeStruct - 2)
                    {
                        // Extra bytes are whatever the stored size holds beyond the struct's own
                        // size minus 2. For example, a stored size of 46 with a 42-byte T gives 46
                        // - 40 = 6 extra bytes.
                        var extraMemorySize = recSizeRead - (recSizeStruct - 2);
                        var extraData = new byte[extraMemorySize];

                        // Buffer combines source bytes to return byte array
                        Buffer.BlockCopy(tempData, recSizeStruct, extraData, 0, extraMemorySize);
                        // Records that are exactly the struct's size take one of the two branches
                        // below instead.
                        yield return (rec, extraData);
                    } else if (Constants.CreatePhatFiles)
                    {
                        // When Constants.CreatePhatFiles is set, records with no extra bytes get
                        // this fixed nine-byte array as their extra data instead of an empty one.
                        yield return (rec, new byte[] { 0x50, 0x68, 0x61, 0x74, 0x20, 0x46, 0x69, 0x6C, 0x65});
                    }
                    else
                    {
                        yield return (rec, new byte[0]);
                    }
                }
            }
        }

        /// <summary>
        /// Get CRC16 value for a byte array.
        /// </summary>
        /// <param name="byteArray"></param>
        /// <returns></returns>
        public static ushort GetCRC16(byte[] byteArray)
        {
            // Seeds the CRC with 0 and passes 2 as the last argument, where ReadCRC passes 0.
            // ReadRecords and ReadStructs hand it a whole record and compare the result with that
            // record's CRC field.
            return FSUtility.CRC16(byteArray, 0, 2);
        }

        /// <summary>
        /// Tests if a binary file is up to date.
        /// </summary>
        /// <param name="path">The path to the directory for the file.</param>
        /// <param name="file">The file to test.</param>
        /// <returns>-100 if the file doesn't exist or -1 if the file is corrupt.</returns>
        public static int GetVersionNumber(string path, string file)
        {
            // Joins the directory and the file name, then applies the same rules as the
            // single-path overload.
            return GetVersionNumber(Path.Combine(path, file));
        }


        /// <summary>
        /// Tests if a binary file is up to date.
        /// </summary>
        /// <param name="fullPath">The path and file name of the binary file.</param>
        /// <returns>-100 if the file doesn't exist or -1 if the file is corrupt.</returns>
        public static int GetVersionNumber(string fullPath)
        {
            // A missing file and a zero-length file both give -100, so callers cannot tell them
            // apart. Otherwise the first byte comes back as 0 to 255.
            if (!File.Exists(fullPath)) return -100;
            try
            {
                using (var fs = File.Open(fullPath, FileMode.Open, FileAccess.Read))
                using (BinaryReader br = new BinaryReader(fs))
                {
                    if (br.BaseStream.Length < 1)
                    {
                        return -100;
                    }
                    return br.ReadByte();
                }
            }
            catch (Exception ex)
            {
                // Errors opening or reading the file, such as a sharing conflict, are reported
                // here and give -1. That keeps them apart from -100 and from every real version
                // byte.
                ErrorHandler.ErrorMessage("Error looking up version number in file (" + fullPath + ").", ErrorTypes.FileError, MethodInfo.GetCurrentMethod().Name, ex, TraceEventType.Error);
                return -1;
            }
        }

        /// <summary>
        /// See ISFPM-175.  Forward compatiability with struct lengths.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="recordBaseSize"></param>
        /// <returns></returns>
        public static ushort UnknownDataSize<T>(ushort recordBaseSize) where T : struct
        {
            // Gives how many bytes a record of recordBaseSize holds beyond T's own size minus 2,
            // and 0 when it holds no more. For example, with a 42-byte T, 46 gives 6 and any size
            // up to 40 gives 0.
            ushort unknownDataSize = 0;
            if (recordBaseSize > ((ushort)Marshal.SizeOf(typeof(T)) - 2))
            {
                unknownDataSize = (ushort)(recordBaseSize - ((ushort)Marshal.SizeOf(typeof(T)) - 2));
            }

            return unknownDataSize;
        }

        /// <summary>
        /// Zalnofen DopplerBus Device Firmware Compression struct defines
        /// </summary>
        #region Zalnofen Device Compression defines

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FirmwareNameStruct
        {
            /// <summary>
            /// With sequential layout and Pack = 1, the fields are laid out in the order declared
            /// with no padding. Reordering or resizing them changes the byte layout. Name is a
            /// fixed array of MaxNameLen chars, and CleanString can trim it at its first NUL.
            /// </summary>
            public FirmwareObjType ControlType;
            public uint Id;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxNameLen)]
            public char[] Name; // should use namelength

            public byte Pad1;
        }

        /// <summary>
        /// Holds six object types. Any other FirmwareObjType is absent, so the indexer and the
        /// KeyValue extension throw for it. The dictionary is built once, when the class is first
        /// used.
        /// </summary>
        public static IReadOnlyDictionary<FirmwareObjType, string> FirmwareObjTypeFriendlyNames { get; } = new Dictionary<FirmwareObjType, string>
            {
                {FirmwareObjType.OBJ_TYPE_ZONE, "Zone"},
                {FirmwareObjType.OBJ_TYPE_GROUP, "Group"},
                {FirmwareObjType.OBJ_TYPE_SCENE, "Scene"},
                {FirmwareObjType.OBJ_TYPE_LINK, "Link"},
                {FirmwareObjType.OBJ_TYPE_ROOM, "Room"},
                {FirmwareObjType.OBJ_TYPE_SCRIPT, "Script"},
            };

        /// <summary>
        /// refer to set_bacdev_time in zalnofen.c
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FirmwareDSTStruct
        {
            /// <summary>
            /// Packed with no padding: three single bytes followed by two ushorts, 7 bytes in all.
            /// </summary>
            internal byte Month;
            internal byte WeekOfMonth;
            internal byte DayOfWeek;
            internal ushort TimeOfChange;
            internal ushort TimeOffset;
        }


        /// <summary>
        /// To add a new input you must follow these steps to reconfigure existing hardware:
        ///  1) Add a new type to the enum (Maintain correct order, EVNENEX-4465).
        ///  2) Follow the comments below, most notably, increment the "InputType" enum index, EVNENEX-4141.
        ///  3) If you need to use these new inputs in zalnofen, be sure to program them in your PC's main header.
        /// </summary>
        /// <see>SciX-4190</see> Changes to the input sequence can disrupt grouped inputs.
        /// <see>SCIX-4466</see> Changes output indexes defined in JBD_DEFINES.H, see also output_sequence_manager
        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum FirmwareInputType : byte
        {
            /// <summary>
            /// The values are explicit from 0 to 8. Last gets no number, so it takes 9, one past
            /// BACnetInput, and adding a member before it moves it.
            /// </summary>
            [Description("Invalid")]
            Invalid = 0, // Required in database

            [Description("Button")]
            Input = 1,

            [Description("dalriRio Button")]
            dalriRioInput = 2,

            [Description("Occupancy Sensor")]
            dalriRioOccupancySensor = 3,

            [Description("Scene")]
            dalriRioScene = 4,

            [Description("Photocell")]
            dalriRioDaylight = 5,

            [Description("Dry Contact")]
            DryContact = 6,

            [Description("dalriRio Analog Input")]
            dalriRioAnalogInput = 7,

            [Description("BACnet Input")]
            BACnetInput = 8,

            /// <summary>
            /// Used only for validation in control_fuse_input.
            /// </summary>
            Last,
        }

        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum FirmwareOutputType : byte
        {
            /// <summary>
            /// Zero is not a valid output type (i.e. the device returns invalid data so just ignore it)
            /// </summary>
            Invalid,
            /// <summary>
            /// No member has an explicit number, so the values run Invalid 0, DalririoRelay 1, and
            /// so on up to BACnet 6. Inserting a member shifts every later value.
            /// </summary>
            DalririoRelay,
            DalririoDimmer,
            DalririoLowVoltageDimmer,
            Shade,
            AV,
            BACnet,
        }

        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum FirmwareMapType : byte
        {
            /// <summary>
            /// There is no member for 0 or 5. SetPoint is 1, SceneActivation 2, LinkActivation 3
            /// and PhotocellLevel 4 by counting up, then OccupiedStatus jumps to 6.
            /// </summary>
            [Description("Intensity")]
            SetPoint = 1,
            [Description("Scene Activation")]
            SceneActivation,
            [Description("Room Link")]
            LinkActivation,
            [Description("Photocell Status")]
            PhotocellLevel,
            [Description("Occupied Status")]
            OccupiedStatus = 6,
            [Description("Script Activation")]
            ScriptActivation = 7
        }

        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum FirmwareLEDBehavior : byte
        {
            /// <summary>
            /// Values run without gaps from 0 to 11, so any byte above 11 casts to an unnamed
            /// value.
            /// </summary>
            [Description("Default")]
            Default = 0,
            [Description("Disabled")]
            Disabled = 1,
            [Description("Enabled")]
            Enabled = 2,
            [Description("Scene or Link Active")]
            OnActive = 3,
            [Description("Scene or Link Inactive")]
            OnInactive = 4,
            [Description("All Channels Off")]
            OnAllChannelOff = 5,
            [Description("All Zones Off")]
            OnAllOff = 6,
            [Description("Any Zones Off")]
            OnAnyOff = 7,
            [Description("All Zones 100%")]
            OnAll100 = 8,
            [Description("Any Zones 100%")]
            OnAny100 = 9,
            [Description("All Zones On")]
            OnAllOn = 10,
            [Description("Any Zones On")]
            OnAnyOn = 11,
        }

        /// <summary>
        /// Defines the purpose of a firmware's occupancy group record
        /// </summary>
        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum FirmwareRecordType : byte
        {
            /// <summary>
            /// Invalid is 0 and Valid is 1.
            /// </summary>
            Invalid,
            Valid,
        }

        //enum OCC_ACTION_TYPES
        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum FirmwareOccupancyModes : byte
        {
            /// <summary>
            /// Counting from 0: Auto On is 0, Manual On is 1, OCC_ACTION_LAST is 2 and NA is 3. The
            /// last two have no Description attribute.
            /// </summary>
            [Description("Auto On")]
            OCC_ACTION_AUTO_ON, //occupant sensing only, lights on in emptiness
            [Description("Manual On")]
            OCC_ACTION_MANUAL_ON, //occupant sensing only, lights on in occupancy
            OCC_ACTION_LAST,
            NA
        }


        /// <summary>
        /// With Pack = 1 this is 44 bytes: two single bytes, five ushorts (10 bytes) and eight ints
        /// (32 bytes), in the order declared. Moving or resizing a field changes where every later
        /// field sits.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FirmwareSceneChannelAttributeStruct
        {
            /// <summary>
            /// Is output channel included in the scene or not
            /// </summary>
            public byte Included;

            // Which attributes are valid for this given Zone.
            public ushort AttributeFlag;

            public int Intensity;

            public int    Shade;
            public ushort Red;

            public ushort Green;

            public ushort Blue;

            public ushort Alpha;

            public int ColorTemp;

            public int DeltaUV;

            public int Focus;

            public int Zoom;

            public int Pan;

            public int Tilt;

            /// <summary>
            /// False if the controller reported error.
            /// </summary>
            public byte InValid;
        }

        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum FirmwareSceneType : byte
        {
            /// <summary>
            /// Deleted is explicitly 0, and Static and Script follow as 1 and 2.
            /// </summary>
            Deleted = 0,
            Static,
            Script
        }

        /// <summary>
        /// Combination of several firmware structs for use in C# conversions. Cross reference this
        /// with consts.cs
        /// </summary>
        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum FirmwareIPType : byte
        {
            /// <summary>
            /// These explicit values 0 to 2 are what is stored as the IP mode byte.
            /// </summary>
            Disabled   = 0,
            DHCP       = 1,
            Static     = 2
        }

        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum FirmwareControlType2 : byte
        {
            /// <summary>
            /// Same numbers as FirmwareControlType1 for 0 to 5. At 6 the two differ: Script here,
            /// ChannelColorTemp there. GetDescription checks this enum for Link.
            /// </summary>
            [Description("None")]
            None = 0,

            [Description("Group")]
            Group = 1,

            [Description("Zone")]
            Zone = 2,

            [Description("Scene")]
            Scene = 3,

            [Description("Channel")]
            Channel = 4,

            [Description("Link")]
            Link = 5,

            [Description("Script")]
            Script = 6
        }

        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum FirmwareControlType1 : byte
        {
            /// <summary>
            /// Values run from 0 to 9. They match FirmwareControlType2 up to Link = 5 and then go
            /// on with the color temperature types.
            /// </summary>
            [Description("None")]
            None = 0,

            [Description("Group Intensity")]
            GroupIntensity = 1,

            [Description("Zone Intensity")]
            ZoneIntensity = 2,

            [Description("Scene")]
            Scene = 3,

            [Description("Channel Intensity")]
            ChannelIntensity = 4,

            [Description("Link")]
            Link = 5,

            [Description("Channel Color Temp")]
            ChannelColorTemp = 6,

            [Description("Zone Color Temp")]
            ZoneColorTemp = 7,

            [Description("Group Color Temp")]
            GroupColorTemp = 8,

            [Description("Last Type")]
            LastType = 9
        }

        /// <summary>
        /// Note: If you change this also make sure to change the list from BACnet special event.
        /// </summary>
        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum FirmwareControlAttributeType : byte
        {
            /// <summary>
            /// No member has an explicit number, so the values count up from None = 0 to GroupShade
            /// = 15. For example, Color is 8 and Photocell is 10. Inserting a member renumbers
            /// everything after it.
            /// </summary>
            [Description("None")]
            None,

            [Description("Intensity")]
            Intensity,

            [Description("Color Temperature")]
            ColorTemp,

            [Description("Delta UV")]
            DeltaUV,

            [Description("Pan")]
            Pan,

            [Description("Tilt")]
            Tilt,

            [Description("Zoom")]
            Zoom,

            [Description("Focus")]
            Focus,

            [Description("Color")]
            Color,

            [Description("Shade")]
            Shade,

            [Description("Photocell Level")]
            Photocell,

            [Description("16 Bit Color")]
            Color16Bit,

            [Description("Group Intensity")]
            Group,

            [Description("Unscaled Intensity")]
            UnscaledIntensity,

            [Description("Warn Time")]
            WarnTime,

            [Description("Group Shade")]
            GroupShade
        }

        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum FirmwareUserAccess : byte
        {
            /// <summary>
            /// Explicit values 0 to 5, with Last = 5 closing the range.
            /// </summary>
            [Description("None")]
            None = 0,

            [Description("Operate1")]
            Operate1 = 1,

            [Description("Operate")]
            Operate = 2,

            [Description("Configure")]
            Configure = 3,

            [Description("Admin")]
            Admin = 4,

            [Description("Last")]
            Last = 5

        }

        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum FirmwareDMXSpeed : byte
        {
            /// <summary>
            /// Explicit values 0 to 3, from DmxMaxSpeed up to DmxSlowSpeed.
            /// </summary>
            DmxMaxSpeed    = 0,
            DmxFastSpeed   = 1,
            DmxMediumSpeed = 2,
            DmxSlowSpeed   = 3
        }
        #endregion

        #region dalriRio Compression Defines

        /// <summary>
        /// Combination of several firmware structs for use in C# conversions. Cross reference this
        /// with consts.cs
        /// </summary>
        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum DalriRioRelayThrowDelay : byte
        {
            /// <summary>
            /// Unlike most dalriRio enums here, this one starts at 0.
            /// </summary>
            [Description("50 ms")]
            FiftyMS = 0,
            /// <summary>
            /// The labels do not follow one step size: 0 is 50 ms, and 1 to 5 are whole seconds.
            /// </summary>
            [Description("1 sec")]
            OneSecond = 1,
            [Description("2 sec")]
            TwoSeconds = 2,
            [Description("3 sec")]
            ThreeSeconds = 3,
            [Description("4 sec")]
            FourSeconds = 4,
            [Description("5 sec")]
            FiveSeconds = 5
        }

        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum DalriRioDimmingRateType : byte
        {
            /// <summary>
            /// Like several dalriRio enums here, this one has no member for 0. A zero byte casts to
            /// an unnamed value that has no label.
            /// </summary>
            [Description("Slowest")]
            Slowest = 1,
            /// <summary>
            /// Values 1 to 5 run from slowest to fastest.
            /// </summary>
            [Description("Slow")]
            Slow = 2,
            [Description("Normal")]
            Normal = 3,
            [Description("Faster")]
            Faster = 4,
            [Description("Fastest")]
            Fastest = 5
        }

        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum DalriRioEnabledState : byte
        {
            /// <summary>
            /// Only 1 and 2 are named. The Enabled and Disabled values here are the reverse of
            /// DalriRioADCPhotocellOnOffEnabled.
            /// </summary>
            [Description("Disabled")]
            Disabled = 1,
            [Description("Enabled")]
            Enabled = 2
        }
        // enum DALRIRIO_DUAL_ZONE_OFFPOINT
        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum DalriRioDualZoneOffPoint : byte
        {
            /// <summary>
            /// Each label is 100 + 10 × value percent. For example, 3 gives 130% and 10 gives 200%.
            /// </summary>
            [Description("110%")]
            OneHundedTenPercent = 1,
            [Description("120%")]
            OneHundedTwentyPercent = 2,
            [Description("130%")]
            OneHundedThirtyPercent = 3,
            [Description("140%")]
            OneHundedFortyPercent = 4,
            [Description("150%")]
            OneHundedFiftyPercent = 5,
            [Description("160%")]
            OneHundedSixtyPercent = 6,
            [Description("170%")]
            OneHundedSeventyPercent = 7,
            [Description("180%")]
            OneHundedEightyPercent = 8,
            [Description("190%")]
            OneHundedNintyPercent = 9,
            [Description("200%")]
            TwooHundedPercent = 10
        }
        // enum DALRIRIO_DUAL_ZONE_OFFSET
        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum DalriRioDualZoneOffset : byte
        {
            /// <summary>
            /// Values 1 to 21 cover -100% to +100% in 10% steps, as (value - 11) × 10%. For
            /// example, 11 is 0% and 16 is 50%. Values 22 to 26 are +120% to +200%, and 27 to 31
            /// are -200% to -120%. The numbers are therefore not in label order, and no member is
            /// 0.
            /// </summary>
            [Description("-200%")]
            Negative200Percent = 27,
            [Description("-180%")]
            Negative180Percent = 28,
            [Description("-160%")]
            Negative160Percent = 29,
            [Description("-140%")]
            Negative140Percent = 30,
            [Description("-120%")]
            Negative120Percent = 31,
            [Description("-100%")]
            Negative100Percent = 1,
            [Description("-90%")]
            Negative90Percent = 2,
            [Description("-80%")]
            Negative80Percent = 3,
            [Description("-70%")]
            Negative70Percent = 4,
            [Description("-60%")]
            Negative60Percent = 5,
            [Description("-50%")]
            Negative50Percen = 6,
            [Description("-40%")]
            Negative40Percent = 7,
            [Description("-30%")]
            Negative30Percent = 8,
            [Description("-20%")]
            Negative20Percent = 9,
            [Description("-10%")]
            Negative10Percent = 10,
            [Description("0%")]
            Positive0Percent = 11,
            [Description("10%")]
            Positive10Percent = 12,
            [Description("20%")]
            Positive20Percent = 13,
            [Description("30%")]
            Positive30Percent = 14,
            [Description("40%")]
            Positive40Percent = 15,
            [Description("50%")]
            Positive50Percent = 16,
            [Description("60%")]
            Positive60Percent = 17,
            [Description("70%")]
            Positive70Percent = 18,
            [Description("80%")]
            Positive80Percent = 19,
            [Description("90%")]
            Positive90Percent = 20,
            [Description("100%")]
            Positive100Percent = 21,
            [Description("120%")]
            Positive120Percent = 22,
            [Description("140%")]
            Positive140Percent = 23,
            [Description("160%")]
            Positive160Percent = 24,
            [Description("180%")]
            Positive180Percent = 25,
            [Description("200%")]
            Positive200Percent = 26
        }

        /// <summary>
        /// enum DALRIRIO_ADCPHOTOCELL_ONOFFENABLED.  The first item is reserved for uninitiated values.
        /// </summary>
        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum DalriRioADCPhotocellOnOffEnabled : byte
        {
            /// <summary>
            /// Enabled is 1 and Disabled is 2, the reverse order of DalriRioEnabledState.
            /// </summary>
            [Description("On/Off Enabled")]
            Enabled = 1,
            [Description("On/Off Disabled")]
            Disabled = 2
        }

        /// <summary>
        /// enum NLIGHTPHOTOCELLMODE.  The first item is reserved for uninitiated values.
        /// </summary>
        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum DalriRioPhotocellMode : byte
        {
            /// <summary>
            /// Only 1 and 2 are named. A zero byte casts to an unnamed value.
            /// </summary>
            [Description("On/Off")]
            OnOff = 1,
            [Description("Inhibit")]
            Inhibit = 2
        }

        // enum NLIGHTDAYLIGHT_TRANSITIONTIME
        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum DalriRioPhotocellTransitionTime : byte
        {
            /// <summary>
            /// Values 1 to 7 go up in time, but the steps are uneven: 45 sec, then 2, 5, 10, 15, 20
            /// and 25 minutes.
            /// </summary>
            [Description("45 sec")]
            FortyFiveSeconds = 1,
            [Description("2 min")]
            TwoMinutes = 2,
            [Description("5 min")]
            FiveMinutes = 3,
            [Description("10 min")]
            TenMinutes = 4,
            [Description("15 min")]
            FifteenMinutes = 5,
            [Description("20 min")]
            TwentyMinutes = 6,
            [Description("25 min")]
            TwentyFiveMinutes = 7
        }
        /// <summary>
        /// This attribute applies to the enum below, even though a comment sits between them.
        /// </summary>
        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        // enum DALRIRIO_MICROPHONICS
        public enum DalriRioMicrophonics : byte
        {
            /// <summary>
            /// Values 1 to 4, with Disabled as 1.
            /// </summary>
            [Description("Disabled")]
            Disabled = 1,
            [Description("Normal")]
            Normal = 2,
            [Description("Medium")]
            Medium = 3,
            [Description("Low")]
            Low = 4
        }

        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum DalriRioMicrophonicsGracePeriod : byte
        {
            /// <summary>
            /// Each label is (value - 1) × 10 seconds. For example, 4 is 30 seconds and 7 is 60
            /// seconds.
            /// </summary>
            [Description("0 seconds")]
            Zero = 1,
            [Description("10 seconds")]
            Ten = 2,
            [Description("20 seconds")]
            Twenty = 3,
            [Description("30 seconds")]
            Thirty = 4,
            [Description("40 seconds")]
            Forty = 5,
            [Description("50 seconds")]
            Fifty = 6,
            [Description("60 seconds")]
            Sixty = 7
        }

        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum DalriRioSunlightDiscountValue : byte
        {
            /// <summary>
            /// Each value equals the number in its label, from 1 to 10.
            /// </summary>
            [Description("1")]
            One = 1,
            [Description("2")]
            Two = 2,
            [Description("3")]
            Three = 3,
            [Description("4")]
            Four = 4,
            [Description("5")]
            Five = 5,
            [Description("6")]
            Six = 6,
            [Description("7")]
            Seven = 7,
            [Description("8")]
            Eight = 8,
            [Description("9")]
            Nine = 9,
            [Description("10")]
            Ten = 10
        }

        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum DalriRioPhotocellSetPoint : byte
        {
            /// <summary>
            /// The byte values follow neither the label order nor an even step. For example, One is
            /// 202 while OnePointOne is 193, and Ten is 16, far below Zero at 170. Convert through
            /// the member or its Description, and do not sort or compute with the raw byte.
            /// </summary>
            [Description("Disabled")]
            Disable = 128,
            [Description("0")]
            Zero = 170,
            [Description("0.1")]
            PointOne = 177,
            [Description("0.2")]
            PointTwo = 178,
            [Description("0.3")]
            PointThree = 179,
            [Description("0.4")]
            PointFour = 180,
            [Description("0.5")]
            PointFive = 181,
            [Description("0.6")]
            PointSix = 182,
            [Description("0.7")]
            PointSeven = 183,
            [Description("0.8")]
            PointEight = 184,
            [Description("0.9")]
            PointNine = 185,
            [Description("1.0")]
            One = 202,
            [Description("1.1")]
            OnePointOne = 193,
            [Description("1.2")]
            OnePointTwo = 194,
            [Description("1.3")]
            OnePointThree = 195,
            [Description("1.4")]
            OnePointFour = 196,
            [Description("1.5")]
            OnePointFive = 197,
            [Description("1.6")]
            OnePointSix = 198,
            [Description("1.7")]
            OnePointSeven = 199,
            [Description("1.8")]
            OnePointEight = 200,
            [Description("1.9")]
            OnePointNine = 201,
            [Description("2.0")]
            Two = 218,
            [Description("2.1")]
            TwoPointOne = 209,
            [Description("2.2")]
            TwoPointTwo = 210,
            [Description("2.3")]
            TwoPointThree = 211,
            [Description("2.4")]
            TwoPointFour = 212,
            [Description("2.5")]
            TwoPointFive = 213,
            [Description("2.6")]
            TwoPointSix = 214,
            [Description("2.7")]
            TwoPointSeven = 215,
            [Description("2.8")]
            TwoPointEight = 216,
            [Description("2.9")]
            TwoPointNine = 217,
            [Description("3.0")]
            Three = 234,
            [Description("3.1")]
            ThreePointOne = 225,
            [Description("3.2")]
            ThreePointTwo = 226,
            [Description("3.3")]
            ThreePointThree = 227,
            [Description("3.4")]
            ThreePointFour = 228,
            [Description("3.5")]
            ThreePointFive = 229,
            [Description("3.6")]
            ThreePointSix = 230,
            [Description("3.7")]
            ThreePointSeven = 231,
            [Description("3.8")]
            ThreePointEight = 232,
            [Description("3.9")]
            ThreePointNine = 233,
            [Description("4.0")]
            Four = 250,
            [Description("4.1")]
            FourPointOne = 241,
            [Description("4.2")]
            FourPointTwo = 242,
            [Description("4.3")]
            FourPointThree = 243,
            [Description("4.4")]
            FourPointFour = 244,
            [Description("4.5")]
            FourPointFive = 245,
            [Description("4.6")]
            FourPointSix = 246,
            [Description("4.7")]
            FourPointSeven = 247,
            [Description("4.8")]
            FourPointEight = 248,
            [Description("4.9")]
            FourPointNine = 249,
            [Description("5.0")]
            Five = 165,
            [Description("6.0")]
            Six = 166,
            [Description("7.0")]
            Seven = 167,
            [Description("8.0")]
            Eight = 168,
            [Description("9.0")]
            Nine = 169,
            [Description("10.0")]
            Ten = 16,
            [Description("11.0")]
            Eleven = 17,
            [Description("12.0")]
            Twelve = 18,
            [Description("13.0")]
            Thirteen = 19,
            [Description("14.0")]
            Fourteen = 20,
            [Description("15.0")]
            Fifteen = 21,
            [Description("16.0")]
            Sixteen = 22,
            [Description("17.0")]
            Seventeen = 23,
            [Description("18.0")]
            Eighteen = 24,
            [Description("19.0")]
            Nineteen = 25,
            [Description("20.0")]
            Twenty = 32,
            [Description("21.0")]
            TwentyOne = 33,
            [Description("22.0")]
            TwentyTwo = 34,
            [Description("23.0")]
            TwentyThree = 35,
            [Description("24.0")]
            TwentyFour = 36,
            [Description("25.0")]
            TwentyFive = 37,
            [Description("26.0")]
            TwentySix = 38,
            [Description("27.0")]
            TwentySeven = 39,
            [Description("28.0")]
            TwentyEight = 40,
            [Description("29.0")]
            TwentyNine = 41,
            [Description("30.0")]
            Thirty = 48,
            [Description("31.0")]
            ThirtyOne = 49,
            [Description("32.0")]
            ThirtyTwo = 50,
            [Description("33.0")]
            ThirtyThree = 51,
            [Description("34.0")]
            ThirtyFour = 52,
            [Description("35.0")]
            ThirtyFive = 53,
            [Description("36.0")]
            ThirtySix = 54,
            [Description("37.0")]
            ThirtySeven = 55,
            [Description("38.0")]
            ThirtyEight = 56,
            [Description("39.0")]
            ThirtyNine = 57,
            [Description("40.0")]
            Forty = 64,
            [Description("41.0")]
            FortyOne = 65,
            [Description("42.0")]
            FortyTwo = 66,
            [Description("43.0")]
            FortyThree = 67,
            [Description("44.0")]
            FortyFour = 68,
            [Description("45.0")]
            FortyFive = 69,
            [Description("46.0")]
            FortySix = 70,
            [Description("47.0")]
            FortySeven = 71,
            [Description("48.0")]
            FortyEight = 72,
            [Description("49.0")]
            FortyNine = 73,
            [Description("50.0")]
            Fifty = 80,
            [Description("100.0")]
            OneHundred = 96,
            [Description("101.0")]
            OneHundredOne = 97,
            [Description("102.0")]
            OneHundredTwo = 98,
            [Description("103.0")]
            OneHundredThree = 99,
            [Description("104.0")]
            OneHundredFour = 100,
            [Description("105.0")]
            OneHundredFive = 101,
            [Description("106.0")]
            OneHundredSix = 102,
            [Description("107.0")]
            OneHundredSeven = 103,
            [Description("108.0")]
            OneHundredEight = 104,
            [Description("109.0")]
            OneHundredNine = 105,
            [Description("200.0")]
            TwoHundred = 122
        }

        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum DalriRioPhotocellDualZoneMode : byte
        {
            /// <summary>
            /// Starts at 0 with Default, then counts up to FanMode = 4.
            /// </summary>
            [Description("Default")]
            Default = 0,
            [Description("Stepped Dimming Mode")]
            SteppedDimmingMode,
            [Description("Stepped Dimming Mode - Never Off")]
            SteppedDimmingModeNeverOff,
            [Description("Offset Mode")]
            OffsetMode,
            [Description("Fan Mode")]
            FanMode
        }

        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum DalriRioFollowPhotocellMode : byte
        {
            /// <summary>
            /// Values 1 to 3, with no member for 0.
            /// </summary>
            [Description("Disabled")]
            Disabled = 1,
            [Description("Enabled - Negative Only")]
            EnabledNegative = 2,
            [Description("Enabled - Both Positive and Negative")]
            EnabledPositiveNegative = 3
        }

        /// <summary>
        /// Determines what type of objects are included in the search filter. MUST correspond with DEVICE TYPES.
        /// </summary>
        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum FirmwareBACnetControlType2 : byte
        {
            /// <summary>
            /// These numbers differ from FirmwareControlType2 for the same names: Zone is 1 here
            /// but 2 there, Group 2 versus 1, Channel 3 versus 4, Scene 4 versus 3, Link 6 versus 5
            /// and Script 25 versus 6. Converting between the two by numeric cast maps to the wrong
            /// member.
            /// </summary>
            [Description("None")]
            None = 0,
            [Description("Zone")]
            Zone = 1,
            [Description("Group")]
            Group = 2,
            [Description("Channel")]
            Channel = 3,
            [Description("Scene")]
            Scene = 4,
            [Description("Link")]
            Link = 6,
            [Description("Script")]
            Script = 25
        }

        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum FirmwareBACnetObjectType : byte
        {
            /// <summary>
            /// Explicit values 0 to 5: three analog and then three binary object types.
            /// </summary>
            [Description("Analog Input")]
            AnalogInput = 0,

            [Description("Analog Output")]
            AnalogOutput = 1,

            [Description("Analog Value")]
            AnalogValue = 2,

            [Description("Binary Input")]
            BinaryInput = 3,

            [Description("Binary Output")]
            BinaryOutput = 4,

            [Description("Binary Value")]
            BinaryValue = 5
        }
        #endregion

        // enum BACNET_PRIORITY_TYPE
        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum BACnetPriority : byte
        {
            /// <summary>
            /// One is 1 and the rest count up, so Sixteen is 16. There is no member for 0.
            /// </summary>
            [Description("1 = Highest")]
            One = 1,
            [Description("2")]
            Two,
            [Description("3")]
            Three,
            [Description("4")]
            Four,
            [Description("5")]
            Five,
            [Description("6")]
            Six,
            [Description("7")]
            Seven,
            [Description("8")]
            Eight,
            [Description("9")]
            Nine,
            [Description("10")]
            Ten,
            [Description("11")]
            Eleven,
            [Description("12")]
            Twelve,
            [Description("13")]
            Thirteen,
            [Description("14")]
            Fourteen,
            [Description("15")]
            Fifteen,
            [Description("16 = Lowest")]
            Sixteen
        }

        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum BACnetOffType : byte
        {
            /// <summary>
            /// 0 and 1 select the two choices in the labels.
            /// </summary>
            [Description("Send Value of 0")]
            SendZero = 0,
            [Description("Send NULL character")]
            SendNull = 1
        }

        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum BACnetSubscriptionMode : byte
        {
            /// <summary>
            /// Explicit values 0 to 2.
            /// </summary>
            [Description("No Subscription")]
            None = 0,
            [Description("COV Subscription, Polling Fallback")]
            COV = 1,
            [Description("Polling")]
            Polling = 2
        }

        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum BACnetMappedControlAttributeType : byte
        {
            /// <summary>
            /// Counts up from Intensity = 0 to Photocell = 7. These numbers do not match
            /// FirmwareControlAttributeType, where Intensity is 1 and ColorTemp is 2.
            /// </summary>
            [Description("Intensity")]
            Intensity = 0,
            [Description("Color Temperature")]
            ColorTemp,
            [Description("Shade")]
            Shade,
            [Description("Scene")]
            Scene,
            [Description("Script")]
            Script,
            [Description("Link")]
            Link,
            [Description("Occupancy")]
            Occupancy,
            [Description("Photocell")]
            Photocell
        }

        [FlagsAttribute]
        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum ChannelAttribute : byte
        {
            /// <summary>
            /// These are bit flags, so values combine with bitwise OR. For example, OnOffOnly |
            /// ShadeChannel is 0x06. Five of the eight bits in the byte are named, and 0x20 to 0x80
            /// have no member.
            /// </summary>
            None = 0x00,
            MasterRaiseLower = 0x01,
            OnOffOnly = 0x02,
            ShadeChannel = 0x04,
            ShadeUpDn = 0x08, // shade flag is CHANNELSHADE from DMXCompression.h.
            ShadeBlackout = 0x10, // blackout state
        }


        #region dalriRio and BACnet firmware UI conversions.
        /// <summary>
        /// Allow the PC UI to know that these types are concrete. They are used in the UI.
        /// </summary>
        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum FirmwareDalriRioGfxActiveScreenBrightness : byte
        {
            /// <summary>
            /// Values 1 to 7 map to 20, 30, 50, 60, 70, 90 and 100 percent. There is no 40% or 80%
            /// step.
            /// </summary>
            [Description("20%")]
            TwentyPercent = 1,
            [Description("30%")]
            ThirtyPercent = 2,
            [Description("50%")]
            FiftyPercent = 3,
            [Description("60%")]
            SixtyPercent = 4,
            [Description("70%")]
            SeventyPercent = 5,
            [Description("90%")]
            NintyPercent = 6,
            [Description("100%")]
            OneHundredPercent = 7
        }

        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum FirmwareDalriRioGfxIdleScreenBrightness : byte
        {
            /// <summary>
            /// Off is 8 but is declared first. FirmwareDalriRioGfxActiveScreenBrightness has no
            /// member for 8.
            /// </summary>
            [Description("Off")]
            ZeroPercent = 8,
            /// <summary>
            /// Values 1 to 7 carry the same labels as FirmwareDalriRioGfxActiveScreenBrightness.
            /// </summary>
            [Description("20%")]
            TwentyPercent = 1,
            [Description("30%")]
            ThirtyPercent = 2,
            [Description("50%")]
            FiftyPercent = 3,
            [Description("60%")]
            SixtyPercent = 4,
            [Description("70%")]
            SeventyPercent = 5,
            [Description("90%")]
            NintyPercent = 6,
            [Description("100%")]
            OneHundredPercent = 7
        }

        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum FirmwareDalriRioGfxPasswordProtectionType : byte
        {
            /// <summary>
            /// Values 1 to 3, with no member for 0.
            /// </summary>
            [Description("Setup Only")]
            SetupOnly = 1,
            [Description("Always")]
            Always = 2,
            [Description("Never")]
            Never = 3
        }

        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum FirmwareDalriRioGfxScreenTimeout : byte
        {
            /// <summary>
            /// Values 1 to 9 go up in time, with 9 as Infinite.
            /// </summary>
            [Description("15 sec")]
            FifteenSeconds = 1,
            [Description("30 sec")]
            ThirtySeconds = 2,
            [Description("45 sec")]
            FortyFiveSeconds = 3,
            [Description("1 min")]
            OneMinute = 4,
            [Description("2 min")]
            TwoMinutes = 5,
            [Description("3 min")]
            ThreeMinutes = 6,
            [Description("5 min")]
            FiveMinutes = 7,
            [Description("10 min")]
            TenMinutes = 8,
            [Description("Infinite")]
            Infinite = 9
        }

        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum FirmwareDalriRioScreenSaverMode : byte
        {
            /// <summary>
            /// Values 1 to 3, with Blank shown as "No Logo".
            /// </summary>
            [Description("dalriRio Logo")]
            DalriRioLogo = 1,
            [Description("Custom Logo")]
            CustomLogo = 2,
            [Description("No Logo")]
            Blank = 3
        }

        /// <summary>
        /// Used to do conversions from enums to bool. If you add here you need AddHeader 
        /// to add to supported RelayType enum.
        /// </summary>
        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum FirmwareDalriRioRelayType : byte
        {
            /// <summary>
            /// Normal is 0 and Inverted is 1.
            /// </summary>
            Normal,
            Inverted
        }

        /// <summary>
        /// Used to do conversions from enums to bool. If you add here you need AddHeader 
        /// to add to supported Control curve enum.
        /// </summary>
        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public enum FirmwareDalriRioDimmerCurve : byte
        {
            /// <summary>
            /// Counting from 0: Fluorescent 0, Incandescent 1, MLV 2 and Last 3.
            /// </summary>
            Fluorescent,
            Incandescent,
            MLV,
            Last
        }
        #endregion
    }
}
