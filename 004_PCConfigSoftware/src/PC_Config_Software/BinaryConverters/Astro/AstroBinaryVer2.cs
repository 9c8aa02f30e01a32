/*
 * Reads and writes Astro.bin in the version 2 layout, which always has a record-size header and
 * may carry bytes beyond the known struct in each record. Known fields map onto
 * FirmwareAstroStruct with the same conversions as version 0. Bytes past the struct's end are kept
 * in FrescoModel.AstroUndefinedData on read and written back after the struct on write. The
 * writer's extraDataSize sets the record length, and the CRC16 covers the struct and the extra
 * bytes together.
 */
using PC_Config_Software.Frescos;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Model;
using PC_Config_Software.Utility;
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using static System.Buffer;

namespace PC_Config_Software.BinaryConverters.Astro
{
    // ReSharper disable once InconsistentNaming
    public static class AstroBinaryVer2
    {
        /// <summary>
        /// Written as the first byte of each file this class produces.
        /// </summary>
        private const byte ConverterVersion = 2;

        /// <summary>
        /// Returns false for a missing or empty file, a record size smaller than the struct's, or
        /// an I/O error. A file too short for the record-size header also returns false, because
        /// EndOfStreamException is an IOException. CRC failures and a cut-off last record are
        /// reported but still end in true.
        /// </summary>
        internal static bool ReadBinary(string path, HardwareNode controllerNode)
        {
            var filePath = Path.Combine(path, "Astro.bin");

            if (!File.Exists(filePath))
            {
                return false;
            }

            var itemsRead = 0;

            FirmwareAstroStruct firmwareAstro;

            var frescoData = (FrescoModel)controllerNode.DataObject;

            try
            {
                using var reader = new BinaryReader(File.Open(filePath, FileMode.Open, FileAccess.Read));

                if (reader.BaseStream.Length < 1)
                {
                    return false;
                }

                // The version byte is skipped, because the dispatcher has already chosen this
                // reader from it.
                reader.ReadByte();

                // The header gives the record length without the two CRC bytes. It may be larger
                // than the struct, in which case the surplus is kept as undefined data.
                var recordSize = reader.ReadInt16();
                var structSize = Marshal.SizeOf(typeof(FirmwareAstroStruct));

                if (recordSize < structSize - 2)
                {
                    ErrorHandler.ErrorMessage(
                        $"The astronomic file record size is {recordSize}, expecting at least {structSize - 2}.",
                        ErrorTypes.IncompatibleVersion, System.Reflection.MethodBase.GetCurrentMethod().Name);

                    return false;
                }

                while (reader.BaseStream.Position != reader.BaseStream.Length)
                {
                    // Each record is recordSize + 2 bytes long: a header of 60 means 62 bytes per
                    // record.
                    var readBytes = reader.ReadBytes(recordSize + 2);

                    if (readBytes.Length != recordSize + 2)
                    {
                        ErrorHandler.ErrorMessage($"Incomplete record #{itemsRead + 1} in astronomic file",
                            ErrorTypes.CorruptedData, System.Reflection.MethodBase.GetCurrentMethod().Name);
                        break;
                    }

                    // PtrToStructure consumes only the struct's own size from the start of the
                    // buffer. Extra trailing bytes are ignored here and kept further down.
                    var pinnedPacket = GCHandle.Alloc(readBytes, GCHandleType.Pinned);
                    firmwareAstro = (FirmwareAstroStruct)Marshal.PtrToStructure(pinnedPacket.AddrOfPinnedObject(),
                        typeof(FirmwareAstroStruct));
                    pinnedPacket.Free();

                    //Not defined rows have CRC = 0, ignore these
                    if (firmwareAstro.CRC16 != 0)
                    {
                        // A mismatched record is still counted for numbering, but none of its
                        // values reach the model.
                        if (firmwareAstro.CRC16 != FrescoFileUtilities.GetCRC16(readBytes))
                        {
                            ErrorHandler.ErrorMessage($"Error in CRC calculation in astronomic file for record #{++itemsRead}",
                                ErrorTypes.CorruptedData, System.Reflection.MethodBase.GetCurrentMethod().Name);
                        }
                        else
                        {
                            itemsRead++;

                            //Save data to fresco

                            if ((firmwareAstro.Flags & 1) == 1)
                            {
                                frescoData.DSTActivationMode = DSTActivationMode.On;
                            }
                            else
                            {
                                frescoData.DSTActivationMode = DSTActivationMode.Off;
                            }

                            // A stored month of 0 means unset and falls back to model value 2 for
                            // the begin month and 10 for the end month. Any other value is shifted
                            // down by one: a stored 4 becomes 3.
                            if (firmwareAstro.DSTBegin.Month > 0)
                            {
                                frescoData.SetDSTMonth(0, (byte)(firmwareAstro.DSTBegin.Month - 1));
                            }
                            else
                            {
                                frescoData.SetDSTMonth(0, 2);
                            }

                            if (firmwareAstro.DSTEnd.Month > 0)
                            {
                                frescoData.SetDSTMonth(1, (byte)(firmwareAstro.DSTEnd.Month - 1));
                            }
                            else
                            {
                                frescoData.SetDSTMonth(1, 10);
                            }

                            frescoData.SetDSTWeekOfMonth(0, firmwareAstro.DSTBegin.WeekOfMonth);
                            frescoData.SetDSTWeekOfMonth(1, firmwareAstro.DSTEnd.WeekOfMonth);
                            frescoData.SetDSTDayOfWeek(0, firmwareAstro.DSTBegin.DayOfWeek);
                            frescoData.SetDSTDayOfWeek(1, firmwareAstro.DSTEnd.DayOfWeek);
                            frescoData.DSTStartTime = firmwareAstro.DSTBegin.TimeOfChange;
                            frescoData.DSTEndTime = firmwareAstro.DSTEnd.TimeOfChange;
                            frescoData.SetDSTTimeOffset(0, firmwareAstro.DSTBegin.TimeOffset);
                            frescoData.SetDSTTimeOffset(1, firmwareAstro.DSTEnd.TimeOffset);

                            frescoData.LocationIndex = firmwareAstro.Index;
                            frescoData.Longitude = firmwareAstro.Longitude;
                            frescoData.Latitude = firmwareAstro.Latitude;
                            frescoData.TimeZone = firmwareAstro.TimeZone;
                            frescoData.GeographicLocation = (FixedLengthString)firmwareAstro.Name;

                            // Bytes after the struct are copied out unchanged. If the struct were
                            // 52 bytes and the header said 55, the record would be 57 bytes,
                            // extraLength 55 − 50 = 5, and bytes 52 to 56 would become
                            // AstroUndefinedData.
                            if (recordSize > structSize - 2)
                            {
                                var extraLength = recordSize - (structSize - 2);

                                frescoData.AstroUndefinedData = new byte[extraLength];
                                BlockCopy(readBytes, structSize, frescoData.AstroUndefinedData, 0, extraLength);
                            }
                            else
                            {
                                // When a record has no extra bytes, AstroUndefinedData keeps its
                                // previous value. The exception is when Constants.CreatePhatFiles
                                // is set; then a fixed byte sequence is stored instead.
                                if (Constants.CreatePhatFiles) frescoData.AstroUndefinedData = new byte[]
                                {
                                    80,
                                    104,
                                    97,
                                    116,
                                    32,
                                    70,
                                    105,
                                    108,
                                    101
                                };
                            }
                        }
                    }
                }
            }
            catch (IOException e)
            {
                ErrorHandler.ErrorMessage($"Error loading astronomic file ({filePath}).",
                    ErrorTypes.FileError, System.Reflection.MethodBase.GetCurrentMethod().Name, e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes one record and returns 1, or -1 for a null or non-controller node or any
        /// exception. extraDataSize is how many bytes follow the struct in the record, and it is
        /// added to the size stored in the header.
        /// </summary>
        internal static int WriteBinary(string path, HardwareNode clusterControllerNode, ushort extraDataSize)
        {
            var filePath = Path.Combine(path, "Astro.bin");

            var itemsWritten = 0;

            if (clusterControllerNode == null)
            {
                ErrorHandler.ErrorMessage("Error writing the astronomic file, Controller Node is null.",
                    ErrorTypes.InvalidData, System.Reflection.MethodBase.GetCurrentMethod().Name);

                return -1;
            }

            if (!clusterControllerNode.NodeType.IsController())
            {
                ErrorHandler.ErrorMessage("Error writing the astronomic file, Passed Node is not a controller.",
                    ErrorTypes.InvalidData, System.Reflection.MethodBase.GetCurrentMethod().Name);

                return -1;
            }

            FirmwareAstroStruct firmwareAstro = default(FirmwareAstroStruct);

            try
            {
                using var writer = new BinaryWriter(File.Open(filePath, FileMode.Create));
                var frescoData = (FrescoModel)clusterControllerNode.DataObject;

                writer.Write(ConverterVersion);
                // The header leaves out the two CRC bytes. With a 52-byte struct and extraDataSize
                // 4, the header holds 54 and the record is 56 bytes.
                var recordSize = (short)(Marshal.SizeOf(typeof(FirmwareAstroStruct)) - 2);
                writer.Write((short)(recordSize + extraDataSize));

                if (frescoData.DSTActivationMode == DSTActivationMode.Off)
                {
                    firmwareAstro.Flags = 0;
                }
                else
                {
                    firmwareAstro.Flags = 1;
                }

                firmwareAstro.DSTBegin.Month = (byte)(frescoData.GetDSTMonth(0) + 1);
                firmwareAstro.DSTEnd.Month = (byte)(frescoData.GetDSTMonth(1) + 1);
                firmwareAstro.DSTBegin.WeekOfMonth = frescoData.GetDSTWeekOfMonth(0);
                firmwareAstro.DSTEnd.WeekOfMonth = frescoData.GetDSTWeekOfMonth(1);
                firmwareAstro.DSTBegin.DayOfWeek = frescoData.GetDSTDayOfWeek(0);
                firmwareAstro.DSTEnd.DayOfWeek = frescoData.GetDSTDayOfWeek(1);
                firmwareAstro.DSTBegin.TimeOfChange = frescoData.DSTStartTime;
                firmwareAstro.DSTEnd.TimeOfChange = frescoData.DSTEndTime;
                firmwareAstro.DSTBegin.TimeOffset = frescoData.GetDSTTimeOffset(0);
                firmwareAstro.DSTEnd.TimeOffset = frescoData.GetDSTTimeOffset(1);

                firmwareAstro.Index = frescoData.LocationIndex;
                firmwareAstro.Longitude = frescoData.Longitude;
                firmwareAstro.Latitude = frescoData.Latitude;
                firmwareAstro.TimeZone = frescoData.TimeZone;
                firmwareAstro.Name = ((FixedLengthString)frescoData.GeographicLocation).Value.PadRight(32, '\0').ToCharArray();

                // The new array is zero-filled, so any extra byte not covered by
                // AstroUndefinedData is written as 0.
                var readBytes = new byte[Marshal.SizeOf(typeof(FirmwareAstroStruct)) + extraDataSize];
                var pinnedPacket = GCHandle.Alloc(readBytes, GCHandleType.Pinned);
                Marshal.StructureToPtr(firmwareAstro, pinnedPacket.AddrOfPinnedObject(), true);

                if (frescoData.AstroUndefinedData != null)
                {
                    // Undefined data longer than extraDataSize is cut to fit, and it is placed
                    // right after the struct's marshalled bytes.
                    BlockCopy(frescoData.AstroUndefinedData, 0, readBytes,
                        Marshal.SizeOf(firmwareAstro.GetType()), Math.Min(frescoData.AstroUndefinedData.Length, extraDataSize));
                }

                // The CRC is computed while the CRC field is still 0, and it also covers the extra
                // bytes. The second StructureToPtr writes only the struct's span, so the extra
                // bytes behind it stay as copied.
                firmwareAstro.CRC16 = FrescoFileUtilities.GetCRC16(readBytes);
                Marshal.StructureToPtr(firmwareAstro, pinnedPacket.AddrOfPinnedObject(), true);

                writer.Write(readBytes, 0, readBytes.Length);
                itemsWritten++;
                pinnedPacket.Free();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorMessage($"Error writing the astronomic file ({filePath}).",
                    ErrorTypes.FileError, System.Reflection.MethodBase.GetCurrentMethod().Name, e);

                return -1;
            }

            return itemsWritten;
        }


        /// <summary>
        /// Same field layout as the version 0 struct. A version 2 record is this struct followed by
        /// the number of extra bytes the header sets.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        // ReSharper disable once InconsistentNaming
        internal struct FirmwareAstroStruct
        {
            public ushort CRC16;
            public ushort Flags;

            public FrescoFileUtilities.FirmwareDSTStruct DSTBegin;
            public FrescoFileUtilities.FirmwareDSTStruct DSTEnd;

            public short Index;
            public short Longitude;
            public short Latitude;
            public short TimeZone;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public char[] Name;
        }
    }
}
