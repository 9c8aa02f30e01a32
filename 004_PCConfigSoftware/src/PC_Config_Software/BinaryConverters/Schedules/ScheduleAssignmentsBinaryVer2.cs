/*
 * Converts schedule assignments between the system data model and the version 2 ASSIGN.BIN format:
 * a one-byte version, a 16-bit record size, then fixed-size records that each start with a CRC16.
 * Reading checks the header and maps each record onto FirmwareScheduleAssignmentStruct through a
 * pinned buffer. Records with a matching nonzero CRC become ScheduleAssignmentViewModel entries,
 * and any bytes beyond the known struct are kept as UndefinedData. Writing reverses this for each
 * area: it marshals each assignment into a buffer sized for the struct plus the firmware's extra
 * bytes, appends the saved UndefinedData and stamps the CRC last.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using PC_Config_Software.App;
using PC_Config_Software.Schedule.Model;
using PC_Config_Software.Schedule.ViewModel;
using PC_Config_Software.Utility;

namespace PC_Config_Software.BinaryConverters.Schedules
{
    public static class ScheduleAssignmentsBinaryVer2
    {
        private const byte ConverterVersion = 2;

        /// <summary>
        /// Returns false when the file is missing, empty, of another version, declares records
        /// shorter than the struct, or throws. A truncated final record or a bad CRC is only
        /// reported, and the method returns true with the records read so far already added.
        /// </summary>
        internal static bool ReadBinary(string path, SystemDataModel systemData)
        {

            var count = 0;
            if (!File.Exists(Path.Combine(path, "ASSIGN.BIN")))
            {
                return false;
            }
            try
            {
                using (var fp = new BinaryReader(File.Open(Path.Combine(path, "ASSIGN.BIN"), FileMode.Open)))
                {
                    if (fp.BaseStream.Length < 1)
                    {
                        return false;
                    }

                    var version = fp.ReadByte();

	                if (version != ConverterVersion)
	                {
		                ErrorHandler.ErrorMessage("The schedule assignment file version is " + version + ", expecting " + ConverterVersion + ".",
			                ErrorTypes.IncompatibleVersion, MethodBase.GetCurrentMethod().Name, null);
		                return false;
	                }

	                // The stored record size excludes the 2-byte CRC, so the struct's own part of
	                // a record is scheduleSize - 2 bytes and anything above that is extra firmware
	                // data.
	                var recordSize = fp.ReadInt16();
                    var scheduleSize = Marshal.SizeOf(typeof(FirmwareScheduleAssignmentStruct));

                    if (recordSize < scheduleSize - 2)
                    {
                        ErrorHandler.ErrorMessage("The schedule assignment file record size is " + recordSize + ", expecting at least " + (scheduleSize - 2) + ".",
                            ErrorTypes.CorruptedData, MethodBase.GetCurrentMethod().Name, null);
                        return false;
                    }

                    // Each record is read as recordSize + 2 bytes. For example, if the struct
                    // marshals to 12 bytes and the header holds 14, each record takes 16 bytes.
                    while (fp.BaseStream.Position != fp.BaseStream.Length)
                    {
                        var readBuffer = fp.ReadBytes(recordSize + 2);
                        if (readBuffer.Length < recordSize + 2)
                        {
                            ErrorHandler.ErrorMessage("Incomplete record #" + (count + 1) + " in scheduler assignment file",
                                ErrorTypes.CorruptedData, MethodBase.GetCurrentMethod().Name, null);
                            break;
                        }
                        // The buffer is pinned so PtrToStructure can read the struct from its
                        // start. The handle is freed straight after, because the extra bytes are
                        // taken later from readBuffer itself.
                        var pinnedPacket = GCHandle.Alloc(readBuffer, GCHandleType.Pinned);
                        var assginmentStruct = (FirmwareScheduleAssignmentStruct)Marshal.
                            PtrToStructure(pinnedPacket.AddrOfPinnedObject(),
                                typeof(FirmwareScheduleAssignmentStruct));
                        pinnedPacket.Free();



                        // A record whose CRC field is zero is passed over with no error, and one
                        // whose CRC does not match is reported and skipped, so neither reaches the
                        // assignment list.
                        if (assginmentStruct.CRC16 != 0)
                        {
                            if (assginmentStruct.CRC16 != FrescoFileUtilities.GetCRC16(readBuffer))
                            {
                                ErrorHandler.ErrorMessage("Error in CRC calculation in scheduler assignment file for record #" + ++count,
                                            ErrorTypes.CorruptedData, MethodBase.GetCurrentMethod().Name, null);
                            }
                            else
                            {


                                // The schedule is looked up by the record's event list ID. The
                                // date fields are filled in below because which overlapping field
                                // at offset 8 is meaningful depends on the assignment type.
                                var assignment = new ScheduleAssignmentViewModel(assginmentStruct.ScheduleTypeAndID.ID)
                                {
                                    AssignmentType = assginmentStruct.ScheduleTypeAndID.ScheduleType,
                                    Schedule = systemData.Schedules.GetSchedule(assginmentStruct.EventListID),
                                    RecurrenceID = assginmentStruct.RecurrenceID
                                };

                                switch (assignment.AssignmentType)
                                {
                                    case ScheduleAssignmentModel.AssignmentTypes.Annual:
                                        // Month and Day are read through OneTime, which gives the
                                        // same bytes as Annual, because both structs place Month
                                        // and Day at offsets 0 and 1 of the shared field.
                                        assignment.Date = ScheduleAssignmentsBinaryVer0.AnnualDate(assginmentStruct.OneTime.Month, assginmentStruct.OneTime.Day);
                                        break;
                                    case ScheduleAssignmentModel.AssignmentTypes.OneTime:
                                        // The DateTime constructor throws on an impossible date.
                                        // The catch below handles it, and the read ends with
                                        // false.
                                        assignment.Date = new DateTime(assginmentStruct.OneTime.Year, assginmentStruct.OneTime.Month,
                                            assginmentStruct.OneTime.Day);
                                        break;
                                    case ScheduleAssignmentModel.AssignmentTypes.Weekly:
                                        assignment.WeekDay = assginmentStruct.Weekday;
                                        break;
                                }

                                // Extra bytes start right after the full struct, CRC included.
                                // With scheduleSize 12 and recordSize 14, unknownCount is 4 and
                                // bytes 12 to 15 of the 16-byte buffer are kept, so WriteBinary
                                // can write them back.
                                if (recordSize > (scheduleSize - 2))
                                {
                                    var unknownCount = recordSize - (scheduleSize - 2);
                                    assignment.UndefinedData = new byte[unknownCount];
                                    Buffer.BlockCopy(readBuffer, scheduleSize, assignment.UndefinedData, 0, unknownCount);
                                }
                                else if (Constants.CreatePhatFiles)
                                {
                                    // this is probably the behaviour that we need to recreate if we don't alter any settings, 
                                    // so allow users to generate these file to compare with 
                                    assignment.UndefinedData = new byte[] { 80, 104, 97, 116, 32, 70, 105, 108, 101 };


                                }

                                systemData.Schedules.Assignments.Add(assignment);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorMessage(
                    "Error loading schedule assignment file (" + Path.Combine(path, "ASSIGN.BIN") + ").",
                    ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the same ASSIGN.BIN content into each area's Schedule folder, since the
        /// assignments come from system-wide collections. The count adds up records over all areas,
        /// so 3 assignments in 2 areas give 6. An IOException gives -1, and other exception types
        /// are not caught here.
        /// </summary>
        internal static int WriteBinary(string path, SystemDataModel systemData, ushort extraDataSize)
        {
            Byte[] ifBytes;
            GCHandle packedStruct;
            var pkt = new FirmwareScheduleAssignmentStruct();
            var count = 0;

            try
            {
                // Create directories if they do not exist
                Directory.CreateDirectory(path);
                foreach (var area in systemData.Areas.Collection)
                {
                    Directory.CreateDirectory(Path.Combine(path, area.Id.ToString()));
                    Directory.CreateDirectory(Path.Combine(path, area.Id.ToString(), "Schedule"));

                    using (var fp = new BinaryWriter(File.Open(Path.Combine(path, area.Id.ToString(), "Schedule", "ASSIGN.BIN"), FileMode.Create)))
                    {
                        fp.Write(ConverterVersion);
                        // The header size leaves out the 2-byte CRC and adds the extra data size,
                        // which is what ReadBinary expects. A 12-byte struct with 4 extra bytes
                        // writes 14.
                        var scheduleSize = (short)(Marshal.SizeOf(typeof(FirmwareScheduleAssignmentStruct)) - 2);
                        fp.Write((short)(scheduleSize + extraDataSize));

                        foreach (var assignment in systemData.Schedules.Assignments.ExceptionAssignmentCollection)
                        {
                            // Assignments without a schedule are left out, because the event list
                            // ID comes from the schedule.
                            if (assignment.Schedule == null) continue;
                            pkt.ScheduleTypeAndID.ID = assignment.AssignmentID;
                            pkt.ScheduleTypeAndID.ScheduleType = assignment.AssignmentType;
                            pkt.EventListID = assignment.Schedule.ScheduleID;
                            pkt.RecurrenceID = assignment.RecurrenceID;
                            // Annual and OneTime overlap at offset 8, so setting Annual's month
                            // and day also sets OneTime's, and only Year has to be written through
                            // OneTime.
                            pkt.Annual.Month = assignment.Month;
                            pkt.Annual.Day = assignment.Day;
                            pkt.OneTime.Year = assignment.Year;

                            // The new buffer is zero-filled, so extra bytes that UndefinedData
                            // does not cover stay zero, and longer UndefinedData is cut to
                            // extraDataSize.
                            ifBytes = new byte[Marshal.SizeOf(pkt.GetType()) + extraDataSize];

                            packedStruct = GCHandle.Alloc(ifBytes, GCHandleType.Pinned);
                            Marshal.StructureToPtr(pkt, packedStruct.AddrOfPinnedObject(), true);
                            if (assignment.UndefinedData != null)
                            {
                                Buffer.BlockCopy(assignment.UndefinedData, 0, ifBytes, Marshal.SizeOf(pkt.GetType()),
                                    Math.Min(assignment.UndefinedData.Length, extraDataSize));
                            }
                            // The CRC is taken over the buffer once struct and extra data are in
                            // place. The struct is then marshalled again so the CRC lands in the
                            // first two bytes before the record is written.
                            pkt.CRC16 = FrescoFileUtilities.GetCRC16(ifBytes);
                            Marshal.StructureToPtr(pkt, packedStruct.AddrOfPinnedObject(), true);
                            fp.Write(ifBytes, 0, ifBytes.Length);
                            packedStruct.Free();
                            count++;
                        }

                        foreach (var assignment in systemData.Schedules.Assignments.WeeklyAssignmentCollection)
                        {
                            if (assignment.Schedule == null) continue;
                            pkt.ScheduleTypeAndID.ID = assignment.AssignmentID;
                            pkt.ScheduleTypeAndID.ScheduleType = assignment.AssignmentType;
                            pkt.EventListID = assignment.Schedule.ScheduleID;
                            pkt.RecurrenceID = assignment.RecurrenceID;
                            // Weekly records fill the shared offset-8 field with the weekday
                            // instead of a date.
                            pkt.Weekday = assignment.WeekDay;

                            ifBytes = new byte[Marshal.SizeOf(pkt.GetType()) + extraDataSize];

                            packedStruct = GCHandle.Alloc(ifBytes, GCHandleType.Pinned);
                            Marshal.StructureToPtr(pkt, packedStruct.AddrOfPinnedObject(), true);
                            if (assignment.UndefinedData != null)
                            {
                                Buffer.BlockCopy(assignment.UndefinedData, 0, ifBytes, Marshal.SizeOf(pkt.GetType()),
                                    Math.Min(assignment.UndefinedData.Length, extraDataSize));
                            }
                            pkt.CRC16 = FrescoFileUtilities.GetCRC16(ifBytes);
                            Marshal.StructureToPtr(pkt, packedStruct.AddrOfPinnedObject(), true);
                            fp.Write(ifBytes, 0, ifBytes.Length);

                            packedStruct.Free();
                            count++;
                        }
                    }
                }

                if (count == 0)
                {
                    File.Delete(Path.Combine(path, "ASSIGN.BIN"));
                }

            }
            catch (IOException ex)
            {
                ErrorHandler.ErrorMessage(
                    "Error writing binary device file (" + Path.Combine(path, "ASSIGN.BIN") + ").",
                    ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, ex);
                return -1;
            }

            return count;
        }

        /// <summary>
        /// Layout of one record: CRC16 at 0, type and ID at 2, event list ID at 5, recurrence ID at
        /// 6. Offset 8 holds one field, read as a one-time date, an annual date or a weekday
        /// depending on the assignment type.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Pack = 1)]
        internal struct FirmwareScheduleAssignmentStruct
        {
            [FieldOffset(0)]
            public UInt16 CRC16;
            [FieldOffset(2)]
            public FrescoScheduleTypeAndID ScheduleTypeAndID;
            [FieldOffset(5)]
            public Byte EventListID;       
            [FieldOffset(6)]
            public UInt16 RecurrenceID;

            [FieldOffset(8)]
            public FrescoOneTimeDate OneTime;
            [FieldOffset(8)]
            public FrescoAnnualDate Annual;
            [FieldOffset(8)]
            public ScheduleAssignmentModel.DaysOfWeek Weekday;

        }

        /// <summary>
        /// Sequential layout with Pack 1, so the 16-bit ID follows the type with no padding.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FrescoScheduleTypeAndID
        {

            public ScheduleAssignmentModel.AssignmentTypes ScheduleType;
            public UInt16 ID;

        }

        /// <summary>
        /// Date overlays Month and Day as one 16-bit value.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Pack = 1)]
        internal struct FrescoAnnualDate
        {
            [FieldOffset(0)]
            public Byte Month;
            [FieldOffset(1)]
            public Byte Day;

            [FieldOffset(0)]
            public UInt16 Date;
        }

        /// <summary>
        /// Four bytes: month, day, then a 16-bit year.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Pack = 1)]
        internal struct FrescoOneTimeDate
        {
            [FieldOffset(0)]
            public Byte Month;
            [FieldOffset(1)]
            public Byte Day;
            [FieldOffset(2)]
            public UInt16 Year;
        }
    }

}
