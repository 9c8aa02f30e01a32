/*
 * Converts a controller FrescoModel's astronomic and daylight-saving settings to and from
 * Astro.bin in the version 0 layout. The file holds a version byte, an optional record-size
 * header, then fixed-size records that map field by field onto FirmwareAstroStruct. Each record is
 * turned into a struct, or back into bytes, by pinning a byte array and marshalling through it,
 * and a CRC16 from FrescoFileUtilities guards each record. The reader and the writer convert
 * months in opposite directions, so a month that is written and read back returns to the model
 * unchanged.
 */
using PC_Config_Software.Frescos;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Model;
using PC_Config_Software.Utility;
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace PC_Config_Software.BinaryConverters.Astro
{
    // ReSharper disable once InconsistentNaming
    public static class AstroBinaryVer0
    {
        /// <summary>
        /// Written as the file's first byte. The dispatcher reads it to send version 0 files to
        /// this reader.
        /// </summary>
        private const byte ConverterVersion = 0;

        /// <summary>
        /// Returns false for a missing file, a mismatched record-size header or an I/O error. Short
        /// or CRC-failing records are reported but still end in true. controllerNode.DataObject
        /// must be a FrescoModel; the cast runs before the try, so a wrong type is not caught here.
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

                // A first byte of 2 or more means a 16-bit record size follows. For versions 0 and
                // 1 the records start right after the first byte. The stored size leaves out the
                // two CRC bytes, so it must equal the struct size minus 2.
                if (reader.ReadByte() is >= 2)
                {
                    var recordSize = reader.ReadInt16();
                    var struct_size = Marshal.SizeOf(typeof(FirmwareAstroStruct));

                    if (recordSize != struct_size - 2)
                    {
                        ErrorHandler.ErrorMessage(
                            $"The astronomic file record size is {recordSize}, expecting {struct_size - 2}.",
                            ErrorTypes.IncompatibleVersion, System.Reflection.MethodBase.GetCurrentMethod().Name);

                        return false;
                    }
                }

                // Every record is read, and each valid one overwrites the same model fields, so
                // with several records the last valid one wins.
                while (reader.BaseStream.Position != reader.BaseStream.Length)
                {
                    var len = Marshal.SizeOf(typeof(FirmwareAstroStruct));
                    var readBytes = reader.ReadBytes(len);

                    // ReadBytes returns fewer bytes at end of stream instead of throwing. A short
                    // tail is caught here and stops the loop without failing the read.
                    if (readBytes.Length != len)
                    {
                        ErrorHandler.ErrorMessage($"Incomplete record #{itemsRead + 1} in astronomic file",
                            ErrorTypes.CorruptedData, System.Reflection.MethodBase.GetCurrentMethod().Name);
                        break;
                    }

                    // Pinning holds the array at a fixed address while PtrToStructure copies its
                    // bytes into the 1-byte-packed struct. The handle is freed right after.
                    var pinnedPacket = GCHandle.Alloc(readBytes, GCHandleType.Pinned);
                    firmwareAstro = (FirmwareAstroStruct)Marshal.PtrToStructure(
                        pinnedPacket.AddrOfPinnedObject(), typeof(FirmwareAstroStruct));
                    pinnedPacket.Free();

                    //Not defined rows have CRC = 0, ignore these
                    if (firmwareAstro.CRC16 != 0)
                    {
                        // A mismatched record is still counted, so its number shows in the message
                        // and later records are numbered after it. None of its values reach the
                        // model.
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

                            // The file stores months one-based, with 0 meaning unset, while the
                            // model holds them zero-based: a stored 4 becomes 3. An unset begin
                            // month falls back to model value 2, and an unset end month falls back
                            // to 10.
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
                            // The 32-element name array is converted by FixedLengthString's cast
                            // operator.
                            frescoData.GeographicLocation = (FixedLengthString)firmwareAstro.Name;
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
        /// Writes exactly one record and returns 1. It returns -1 when the node is null, is not a
        /// controller, or anything throws while writing. FileMode.Create replaces any existing file
        /// at open time, so a failure after opening leaves only what was written so far.
        /// </summary>
        internal static int WriteBinary(string path, HardwareNode clusterControllerNode)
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
                using (var writer = new BinaryWriter(File.Open(filePath, FileMode.Create)))
                {
                    // Only the version byte goes in, with no record-size header. This matches the
                    // reader, which expects that header only for first bytes of 2 or more.
                    writer.Write(ConverterVersion);

                    var frescoData = (FrescoModel)clusterControllerNode.DataObject;

                    // Any mode other than Off sets bit 0, not only On.
                    if (frescoData.DSTActivationMode == DSTActivationMode.Off)
                    {
                        firmwareAstro.Flags = 0;
                    }
                    else
                    {
                        firmwareAstro.Flags = 1;
                    }

                    // Model months are zero-based and file months one-based, so model month 2 is
                    // written as 3.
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
                    // The name is padded with NUL characters to the 32 elements that the
                    // marshalling attribute declares.
                    firmwareAstro.Name = ((FixedLengthString)frescoData.GeographicLocation).Value.PadRight(32, '\0').ToCharArray();

                    // The struct is first marshalled with CRC16 still 0 from default, and the CRC
                    // is computed over those bytes. It is then marshalled again so the written
                    // bytes carry the CRC. Without the second StructureToPtr the record would keep
                    // a zero CRC, and the reader skips zero-CRC records as unset.
                    var readBytes = new byte[Marshal.SizeOf(firmwareAstro.GetType())];
                    var pinnedPacket = GCHandle.Alloc(readBytes, GCHandleType.Pinned);
                    Marshal.StructureToPtr(firmwareAstro, pinnedPacket.AddrOfPinnedObject(), true);
                    firmwareAstro.CRC16 = FrescoFileUtilities.GetCRC16(readBytes);
                    Marshal.StructureToPtr(firmwareAstro, pinnedPacket.AddrOfPinnedObject(), true);

                    writer.Write(readBytes, 0, readBytes.Length);
                    itemsWritten++;
                    pinnedPacket.Free();
                }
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
        /// Byte-exact image of one record. Pack = 1 removes padding, so the marshalled size is the
        /// sum of the field sizes. The header's record size is this size minus the two bytes of the
        /// leading CRC16.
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

            /// <summary>
            /// ByValArray stores Name inline as 32 elements instead of as a reference; the writer
            /// pads the name to this length.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public char[] Name;
        }
    }
}
