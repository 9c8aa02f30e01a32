using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using NLog;

namespace FrescoService.Utility
{
    /// <summary>
    /// A record led by its CRC16, as the binary files write them.
    /// </summary>
    public interface ICrc
    {
        ushort CRC { get; set; }
    }

    public static class FSUtility
    {
        /// <summary>
        /// The controllers' CRC definitions are not in the code. Chosen here, and used for every
        /// 16-bit CRC (file records, Zenrotro file checks): CRC-16/XMODEM, polynomial 0x1021, most
        /// significant bit first, no reflection, no final xor, starting from the seed (0 by
        /// default), so a running value can be passed back in to go on over the next chunk.
        /// "123456789" gives 0x31C3.
        /// </summary>
        private const ushort Crc16Polynomial = 0x1021;

        /// <summary>
        /// The legacy FILE_CHECK's 32-bit CRC, also chosen here: CRC-32 as zip uses it (reflected
        /// polynomial 0xEDB88320, start and final xor 0xFFFFFFFF). "123456789" gives 0xCBF43926.
        /// </summary>
        private const uint Crc32Polynomial = 0xEDB88320;

        private static Logger Log { get; } = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The text up to the first NUL.
        /// </summary>
        public static string AsciiBytesToString(byte[] bytes)
        {
            if (bytes == null)
            {
                return string.Empty;
            }

            var end = Array.IndexOf(bytes, (byte)0);
            return System.Text.Encoding.ASCII.GetString(bytes, 0, end < 0 ? bytes.Length : end);
        }

        /// <summary>
        /// CRC16 of data from offset on (a record's own CRC field is skipped with offset 2).
        /// </summary>
        public static ushort CRC16(byte[] data, ushort seed = 0, int offset = 0)
        {
            var crc = seed;
            for (var i = offset; i < data.Length; i++)
            {
                crc ^= (ushort)(data[i] << 8);
                for (var bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ Crc16Polynomial) : (ushort)(crc << 1);
                }
            }

            return crc;
        }

        public static uint CRC32(byte[] data)
        {
            var crc = 0xFFFFFFFF;
            foreach (var b in data)
            {
                crc ^= b;
                for (var bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ Crc32Polynomial : crc >> 1;
                }
            }

            return ~crc;
        }

        /// <summary>
        /// The CRC of a whole file: mode 0 the 16-bit CRC of the Zenrotro file checks, mode 2 the
        /// 32-bit CRC of the legacy FILE_CHECK. False for another mode or an unreadable file.
        /// </summary>
        public static bool FileCRC(string file, int mode, ref uint crc)
        {
            try
            {
                switch (mode)
                {
                    case 0:
                        crc = CRC16(File.ReadAllBytes(file));
                        return true;
                    case 2:
                        crc = CRC32(File.ReadAllBytes(file));
                        return true;
                    default:
                        Log.Warn($"Unknown CRC mode {mode}");
                        return false;
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                Log.Warn(e, $"Unable to read {file} for its CRC");
                return false;
            }
        }

        /// <summary>
        /// "0x0012AB34", "00-12-AB-34" or "0012ab34": an optional 0x, then hex digit pairs with any
        /// separators between them.
        /// </summary>
        public static byte[] HexStringToByteArray(string hex)
        {
            if (hex.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                hex = hex.Substring(2);
            }

            var digits = new string(hex.Where(Uri.IsHexDigit).ToArray());
            if (digits.Length % 2 != 0)
            {
                throw new FormatException($"An odd number of hex digits: {hex}");
            }

            return Enumerable.Range(0, digits.Length / 2)
                .Select(i => byte.Parse(digits.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture))
                .ToArray();
        }

        /// <summary>
        /// Marshals the start of bytes into T; bytes must hold at least its size.
        /// </summary>
        public static T StructFromBytes<T>(byte[] bytes) where T : struct
        {
            if (bytes.Length < Marshal.SizeOf(typeof(T)))
            {
                throw new ArgumentException($"{bytes.Length} bytes are too few for {typeof(T).Name}");
            }

            var handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try
            {
                return (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
            }
            finally
            {
                handle.Free();
            }
        }

        /// <summary>
        /// The record as the binary files hold it: the struct, then extraSize bytes of extra
        /// (cut or padded with zeros), with the CRC16 of everything after the first two bytes set
        /// in the struct's CRC.
        /// </summary>
        public static byte[] BytesFromStruct<T>(T record, byte[] extra, int extraSize) where T : struct, ICrc
        {
            var size = Marshal.SizeOf(typeof(T));
            var bytes = new byte[size + extraSize];
            record.CRC = 0;
            WriteStruct(record, bytes);
            Array.Copy(extra ?? new byte[0], 0, bytes, size, Math.Min(extra?.Length ?? 0, extraSize));
            record.CRC = CRC16(bytes, 0, 2);
            WriteStruct(record, bytes);
            return bytes;
        }

        private static void WriteStruct<T>(T record, byte[] bytes) where T : struct
        {
            var handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try
            {
                Marshal.StructureToPtr(record, handle.AddrOfPinnedObject(), false);
            }
            finally
            {
                handle.Free();
            }
        }

        /// <summary>
        /// A value of the uninstall entry whose DisplayName is displayName, in the 64-bit registry
        /// view; null when there is none.
        /// </summary>
        public static string TryFindingOn64Bit(string displayName, string valueName) => TryFinding(RegistryView.Registry64, displayName, valueName);

        public static string TryFindingOn32Bit(string displayName, string valueName) => TryFinding(RegistryView.Registry32, displayName, valueName);

        private static string TryFinding(RegistryView view, string displayName, string valueName)
        {
            try
            {
                using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                using (var uninstall = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall"))
                {
                    foreach (var name in uninstall?.GetSubKeyNames() ?? new string[0])
                    {
                        using (var entry = uninstall.OpenSubKey(name))
                        {
                            if (entry?.GetValue("DisplayName") as string == displayName)
                            {
                                return entry.GetValue(valueName)?.ToString();
                            }
                        }
                    }
                }
            }
            catch (Exception e) when (e is System.Security.SecurityException || e is UnauthorizedAccessException || e is IOException)
            {
                Log.Warn(e, $"Unable to read the uninstall entries of the {view} registry");
            }

            return null;
        }
    }
}
