/*
 * Converts names.bin between the version 0 layout of NameBinaryVer0 and the version 2 layout.
 * Reading copies each version 2 record whose CRC checks into a temporary version 0 file, without
 * its extra bytes, and hands that folder to the version 0 reader. Saving lets the version 0 writer
 * create the file first; ToVersion2 then reads it back and rewrites it in place with the longer
 * header and zero-padded records. WithCrc stamps each record's checksum in both directions.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using PC_Config_Software.App;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Utility;

namespace PC_Config_Software.BinaryConverters.Names
{
    /// <summary>
    /// names.bin version 2: the name records of version 0 under the version 2 header (version
    /// byte, record length), each record followed by the extra bytes the firmware's record size
    /// asks for and its CRC taken over them too. The records are made and applied by the version 0
    /// converter.
    /// </summary>
    public static class NameBinaryVer2
    {
        private const byte ConverterVersion = 2;
        private const string NamesFileName = "names.bin";

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FirmwareNameStruct
        {
            public NameBinaryVer0.FirmwareNameStruct Record;
        }

        /// <summary>
        /// Length of a version 0 record, including its two CRC bytes; a version 2 record is this
        /// plus the extra bytes.
        /// </summary>
        private static int RecordSize => Marshal.SizeOf(typeof(NameBinaryVer0.FirmwareNameStruct));

        internal static bool ReadBinary(string path, HardwareNode clusterControllerNode, SystemDataModel systemData)
        {
            // Scratch folder for the converted file; finally removes it on success and on failure
            // alike.
            var temp = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(temp);
            try
            {
                var bytes = File.ReadAllBytes(Path.Combine(path, NamesFileName));
                // The header stores the record length without the CRC, so adding 2 gives the
                // stride: with a record size of, say, 40 and 8 extra bytes, the header holds 46
                // and each record is read as 48 bytes.
                var length = BitConverter.ToInt16(bytes, 1) + 2;
                using (var bw = new BinaryWriter(File.Create(Path.Combine(temp, NamesFileName))))
                {
                    // Version byte 0, so the temporary file has the layout that NameBinaryVer0
                    // reads.
                    bw.Write((byte)0);
                    // Stops at the last whole record; a header length shorter than a version 0
                    // record reads no records at all.
                    for (var offset = 3; offset + length <= bytes.Length && length >= RecordSize; offset += length)
                    {
                        var record = bytes.Skip(offset).Take(length).ToArray();
                        // A record that fails its check is reported and skipped, and reading goes
                        // on with the next one.
                        if (BitConverter.ToUInt16(record, 0) != FrescoFileUtilities.GetCRC16(record))
                        {
                            ErrorHandler.ErrorMessage("Error in CRC calculation in Names file for record at " + offset, ErrorTypes.CorruptedData, MethodBase.GetCurrentMethod().Name);
                            continue;
                        }
                        // Only the version 0 part is kept, and its CRC is recomputed, because the
                        // stored CRC also covered the extra bytes.
                        bw.Write(WithCrc(record.Take(RecordSize).ToArray()));
                    }
                }
                return NameBinaryVer0.ReadBinary(temp, clusterControllerNode, systemData);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorMessage("Error loading names file (" + path + ").", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, ex);
                return false;
            }
            finally
            {
                Directory.Delete(temp, true);
            }
        }

        internal static int SaveOtherControllerNamesToBinary(string path, HardwareNode clusterControllerNode, MainDocumentClass mainDocument, ushort extraDataSize) =>
            ToVersion2(path, NameBinaryVer0.SaveOtherControllerNamesToBinary(path, clusterControllerNode, mainDocument), extraDataSize);

        internal static int SaveGlobalNamesToBinary(string path, MainDocumentClass mainDocument, ushort extraDataSize) =>
            ToVersion2(path, NameBinaryVer0.SaveGlobalNamesToBinary(path, mainDocument), extraDataSize);

        internal static int SaveLocalNamesToBinary(string path, HardwareNode clusterControllerNode, ushort extraDataSize, SystemDataModel systemData) =>
            ToVersion2(path, NameBinaryVer0.SaveLocalNamesToBinary(path, clusterControllerNode, systemData), extraDataSize);

        /// <summary>Rewrites the version 0 file just written in path as version 2; passes on the writer's count.</summary>
        private static int ToVersion2(string path, int rowsSaved, ushort extraDataSize)
        {
            var file = Path.Combine(path, NamesFileName);
            // When nothing was written or there is no file, the count passes through and the file
            // is left as it is.
            if (rowsSaved < 1 || !File.Exists(file)) return rowsSaved;
            var bytes = File.ReadAllBytes(file);
            using (var bw = new BinaryWriter(File.Create(file)))
            {
                bw.Write(ConverterVersion);
                // The stored length leaves out the two CRC bytes, matching the +2 that the reader
                // adds back.
                bw.Write((short)(RecordSize - 2 + extraDataSize));
                // Records start after the version 0 byte, and trailing bytes shorter than a record
                // are dropped; each record gets extraDataSize zero bytes and a fresh CRC over the
                // longer record.
                for (var offset = 1; offset + RecordSize <= bytes.Length; offset += RecordSize)
                    bw.Write(WithCrc(bytes.Skip(offset).Take(RecordSize).Concat(new byte[extraDataSize]).ToArray()));
            }
            return rowsSaved;
        }

        /// <summary>
        /// Writes the CRC of the whole array into its first two bytes, low byte first, and returns
        /// the same array.
        /// </summary>
        private static byte[] WithCrc(byte[] record)
        {
            var crc = FrescoFileUtilities.GetCRC16(record);
            record[0] = (byte)crc;
            record[1] = (byte)(crc >> 8);
            return record;
        }
    }
}
